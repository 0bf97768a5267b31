/*
 * Data for one world: a replacement definition with its conditions, a tint and a background color
 * for morning, afternoon, evening and night plus a tint material, switches for digging, followers,
 * atmosphere overlay, item realm type and a frozen clock, and a list of day entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldInfoDefinition : Definition
{
	public WorldInfoDefinition hotSwapDefinition;
	public List<GameCondition> hotSwapConditions = new List<GameCondition>();

	public Color tintColorMorning;
	public Color tintColorAfternoon;
	public Color tintColorEvening;
	public Color tintColorNight;
	public Color bgColorMorning;
	public Color bgColorAfternoon;
	public Color bgColorEvening;
	public Color bgColorNight;
	public Material tintMaterial;

	public bool digableGround;
	public bool noFollowersAllowed;
	public bool clearFollowers;
	public bool atmosphereOverlay;
	public Color atmosphereOverlayColor;
	public ItemRealmType itemRealmType;
	public bool freezeGameClock;

	public List<WorldInfoDaySubDefinition> days = new List<WorldInfoDaySubDefinition>();
}
