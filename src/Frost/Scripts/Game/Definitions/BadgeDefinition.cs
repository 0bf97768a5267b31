/*
 * Asset data for one badge: texts, achievement name, sprite and type.
 */
using UnityEngine;

public class BadgeDefinition : Definition
{
	public string badgeName;
	public string questName;
	public string badgeDescription;
	public string badgeHint;
	public string achievementName;
	public Sprite badgeSprite;
	public BadgeType badgeType;
}
