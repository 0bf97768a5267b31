/// <summary>
/// Two award kinds; BADGE, listed first, is the enum's default value (0).
/// </summary>
public enum BadgeType
{
	BADGE,
	TROPHY
}
