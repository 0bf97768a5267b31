/*
 * Turns the pattern of tower switches into a solved-group index and lights floors from it. After
 * each switch press it checks groupInfos in order and stores the index of the first group that is
 * satisfied, or -1 if none is, in this grid's global flag. Every floor is then relit, and a floor
 * glows when some (floor, group) pair it lists matches that floor's stored flag. A single shared
 * tween sequence carries all the floor fades. The good waypoint is enabled only when every floor
 * flag is 0 and the key item requirement is met.
 */
using UnityEngine;
using DG.Tweening;

public class SolTowerSwitchGridWB : WorldBehavior
{
// Public
	public string globalFlag;

	public SolTowerSwitchGridWBFloorInfo[] floorInfos;
	public SolTowerSwitchGridWBGroupInfo[] groupInfos;
	public SolTowerFloorSwitchWB[] allSwitches;

	public WaypointWB badWaypoint;
	public WaypointWB goodWaypoint;

	public ItemDefinition topFloorKeyItemDefinition;
// Private
	Sequence _glowSequence;

// Start
	protected override void OnStart ()
	{
		for (int i = 0; i < allSwitches.Length; i++)
		{
			allSwitches[i].TowerSwitchDownEvent += OnTowerSwitchChanged;
		}
		// Instant at start, so saved flags show without a fade.
		RefreshAll(true);

		RefreshWaypoints();
	}
	void OnTowerSwitchChanged (SolTowerFloorSwitchWB towerSwitch)
	{
		if (Game.Session.Player.GetGlobalFlag(SolTowerFloorSwitchWB.GLOBAL_FLAG_SOLS_TOWER_COMPLETE) >= 0)
		{
			return;
		}

		// A group is satisfied when every onSwitch has state other than 0 and every offSwitch has
		// state other than 1.
		bool groupSolved = true;
		int solvedIndex = -1;
		for (int i = 0; i < groupInfos.Length; i++)
		{
			SolTowerSwitchGridWBGroupInfo groupInfo = groupInfos[i];
			// Reset for each group; otherwise a failure in an earlier group would carry into the
			// next check.
			groupSolved = true;
			for (int j = 0; j < groupInfo.onSwitches.Length; j++)
			{
				if (groupInfo.onSwitches[j].worldObject.playerData.state == 0)
				{
					groupSolved = false;
					break;
				}
			}
			for (int j = 0; j < groupInfo.offSwitches.Length; j++)
			{
				if (groupInfo.offSwitches[j].worldObject.playerData.state == 1)
				{
					groupSolved = false;
					break;
				}
			}

			if (groupSolved)
			{
				solvedIndex = i;
				break;
			}
		}
		// The flag is always written, so a press that breaks a solved group stores -1.
		Game.Session.Player.SetGlobalFlag(globalFlag, solvedIndex);

		RefreshAll();
		RefreshWaypoints();
	}

// Refresh
	void RefreshAll (bool instant = false)
	{
		// RefreshFloor appends fades to _glowSequence, so the old one is killed and a new one
		// created before the floor loop, and played only after every floor has added its tweens.
		_glowSequence.KillSequence(true);
		if (!instant)
		{
			_glowSequence = DOTween.Sequence();
		}
		for (int i = 0; i < floorInfos.Length; i++)
		{
			RefreshFloor(i, instant);
		}
		if (!instant)
		{
			_glowSequence.Play();
		}
	}
	/// <summary>
	/// Floors are lit or dimmed through the alpha of glows and lights, which are parallel arrays of
	/// the same length.
	/// </summary>
	void RefreshFloor (int floorIndex, bool instant = false)
	{
		SolTowerSwitchGridWBFloorInfo info = floorInfos[floorIndex];

		bool onAbove = false;
		for (int i = 0; i < info.floorIndexes.Length; i++)
		{
			// floorIndexes and groupIndexes are parallel. For example, floorIndexes [2] with
			// groupIndexes [1] lights this floor when floor 2's flag equals 1.
			if (Game.Session.Player.GetGlobalFlag(floorInfos[info.floorIndexes[i]].globalFlag) == info.groupIndexes[i])
			{
				onAbove = true;
				break;
			}
		}

		if (!onAbove)
		{
			if (!instant)
			{
				for (int i = 0; i < info.glows.Length; i++)
				{
					// All fades are inserted at time 0, so every floor fades together over 0.5s
					// when dimming.
					_glowSequence.Insert(0f, info.glows[i].DOFade(0f, 0.5f).SetEase(Ease.InOutSine));
					_glowSequence.Insert(0f, info.lights[i].DOFade(0f, 0.5f).SetEase(Ease.InOutSine));
				}
			}
			else
			{
				for (int i = 0; i < info.glows.Length; i++)
				{
					info.glows[i].color = info.glows[i].color.ColorAlpha(0f);
					info.lights[i].color = info.lights[i].color.ColorAlpha(0f);
				}
			}
		}
		else
		{
			if (!instant)
			{
				for (int i = 0; i < info.glows.Length; i++)
				{
					// Lighting takes 1s and ends at glow 0.75 and light 0.4.
					_glowSequence.Insert(0f, info.glows[i].DOFade(0.75f, 1f).SetEase(Ease.InOutSine));
					_glowSequence.Insert(0f, info.lights[i].DOFade(0.4f, 1f).SetEase(Ease.InOutSine));
				}
			}
			else
			{
				for (int i = 0; i < info.glows.Length; i++)
				{
					info.glows[i].color = info.glows[i].color.ColorAlpha(0.75f);
					info.lights[i].color = info.lights[i].color.ColorAlpha(0.4f);
				}
			}
		}
	}
	void RefreshWaypoints ()
	{
		// Without both waypoints there is nothing to toggle.
		if (badWaypoint == null || goodWaypoint == null)
		{
			return;
		}

		bool allOnTarget = true;
		for (int i = 0; i < floorInfos.Length; i++)
		{
			if (Game.Session.Player.GetGlobalFlag(floorInfos[i].globalFlag) != 0)
			{
				allOnTarget = false;
				break;
			}
		}

		// A null key definition means no key is required; otherwise the key must appear in the
		// player's inventory history. Exactly one waypoint is interactable at any time.
		if (allOnTarget && (topFloorKeyItemDefinition == null || Game.Session.Player.inventoryHistory.ContainsKey(topFloorKeyItemDefinition)))
		{
			badWaypoint.canInteract = false;
			goodWaypoint.canInteract = true;
		}
		else
		{
			badWaypoint.canInteract = true;
			goodWaypoint.canInteract = false;
		}
	}

// Destructor
	protected override void Destructor ()
	{
		_glowSequence.KillSequence();

		for (int i = 0; i < allSwitches.Length; i++)
		{
			allSwitches[i].TowerSwitchDownEvent -= OnTowerSwitchChanged;
		}
	}
}
