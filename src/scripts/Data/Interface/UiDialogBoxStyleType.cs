/// <summary>
/// Six dialog box styles, from PAPER at ordinal 0 through PLAQUE at 5.
/// </summary>
public enum UiDialogBoxStyleType
{
    PAPER,
    NARRATOR,
    WOOD,
    STONE,
    WHITE_STONE,
    PLAQUE
}
