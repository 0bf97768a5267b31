/*
 * Serializable struct wrapping a single list of text strings.
 */
using System.Collections.Generic;

[System.Serializable]
public struct ReadWBTextList
{
    public List<string> textList;
}
