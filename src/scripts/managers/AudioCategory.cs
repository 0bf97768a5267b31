/// <summary>
/// Tags a clip so AudioLink scales it by the saved music or sound volume.
/// </summary>
public enum AudioCategory
{
	SOUND,
	MUSIC
}
