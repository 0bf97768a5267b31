/// <summary>
/// Non-serialized record of an opening and a closing tag string, each with its integer index.
/// </summary>
public struct TextContentColorTagInfo
{
    public int openTagIndex;

    public int closeTagIndex;

    public string openTag;

    public string closeTag;
}
