/// <summary>
/// Four option kinds: music, sound, resolution and fullscreen.
/// </summary>
public enum UiOptionType
{
    MUSIC,
    SOUND,
    RESOLUTION,
    FULLSCREEN
}
