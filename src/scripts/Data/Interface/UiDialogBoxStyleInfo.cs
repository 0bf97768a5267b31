/*
 * Serializable dialog box style: style type, background sprite and text colour.
 */
using UnityEngine;

[System.Serializable]
public struct UiDialogBoxStyleInfo
{
    public UiDialogBoxStyleType type;

    public Sprite backgroundSprite;

    public Color textColor;
}
