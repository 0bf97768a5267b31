/// <summary>
/// Spread shapes: none, circular or rectangular, with NONE at ordinal 0.
/// </summary>
public enum SpreadShapeType
{
    NONE,
    CIRCULAR,
    RECTANGULAR
}
