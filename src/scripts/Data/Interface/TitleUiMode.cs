/// <summary>
/// Title screen UI modes, with NONE last at ordinal 4 rather than first.
/// </summary>
public enum TitleUiMode
{
    MENU,
    OPTIONS,
    LOADGAME,
    CONFIRM,
    NONE
}
