/// <summary>
/// The two views a character can be shown in: front or back.
/// </summary>
public enum CharacterViewType
{
	FRONT,
	BACK
}
