/*
 * Watches two sets of tower switches and solves the puzzle when every onSwitch has state other
 * than 0 and every offSwitch has state other than 1. Solving saves state 1, stops interaction,
 * sets the tower-complete global flag to 0, which makes every tower switch and the grid ignore
 * further input, sets the scene flag and starts the solved cutscene. A separate action registered
 * as open_chest plays a squash-and-stretch on the chest and clears executingAction when it ends.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class SolTowerTreasureChestWB : WorldBehavior
{
// Constants
	const string SCENE_FLAG_TOWER_COMPLETE = "tower_complete";

	const string ACTION_NAME_OPEN_CHEST = "open_chest";

// Public
	public SolTowerFloorSwitchWB[] onSwitches;
	public SolTowerFloorSwitchWB[] offSwitches;

	public Cutscene solvedCutscene;
// Private
	Sequence _openSequence;

// Start
	protected override void OnStart ()
	{
		actionList.Add(ACTION_NAME_OPEN_CHEST, OpenChestAnimation);

		for (int i = 0; i < onSwitches.Length; i++)
		{
			onSwitches[i].TowerSwitchDownEvent += OnTowerSwitchChanged;
		}
		for (int i = 0; i < offSwitches.Length; i++)
		{
			offSwitches[i].TowerSwitchDownEvent += OnTowerSwitchChanged;
		}

		// Any saved state above 0 means the chest was already solved.
		if (worldObject.playerData.state > 0)
		{
			canInteract = false;
		}
	}

// Interaction
	void OnTowerSwitchChanged (SolTowerFloorSwitchWB towerSwitch)
	{
		// After the puzzle is solved, later switch events are ignored, so it cannot be solved
		// twice.
		if (Game.Session.Player.GetGlobalFlag(SolTowerFloorSwitchWB.GLOBAL_FLAG_SOLS_TOWER_COMPLETE) >= 0)
		{
			return;
		}

		bool allOn = true;
		for (int i = 0; i < onSwitches.Length; i++)
		{
			if (onSwitches[i].worldObject.playerData.state == 0)
			{
				allOn = false;
				break;
			}
		}
		for (int i = 0; i < offSwitches.Length; i++)
		{
			if (offSwitches[i].worldObject.playerData.state == 1)
			{
				allOn = false;
				break;
			}
		}

		if (allOn)
		{
			worldObject.playerData.UpdateState(1, transform.position);
			canInteract = false;
			
			// A value of 0 is what the other tower scripts read as complete, since they test for 0
			// or more.
			Game.Session.Player.SetGlobalFlag(SolTowerFloorSwitchWB.GLOBAL_FLAG_SOLS_TOWER_COMPLETE, 0);

			Game.Session.Player.SetGlobalFlag("meh_is_gone", -1);
			Game.Session.Player.SetSceneFlag("SolsTowerArea", SCENE_FLAG_TOWER_COMPLETE);

			Game.Session.Cutscenes.StartCutscene(solvedCutscene);
		}
	}

// Animate
	void OpenChestAnimation ()
	{
		_openSequence.KillSequence();
		// Squashes to 1.2 by 0.8 from 0.25s to 1s, then returns to normal scale over 0.25s with
		// overshoot, about 1.25s in total.
		_openSequence = DOTween.Sequence()
			.OnComplete(OpenChestAnimationComplete)
			.Insert(0.25f, transform.DOScale(new Vector3(1.2f, 0.8f, 1f), 0.75f).SetEase(Ease.OutCubic))
			.Insert(1f, transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack));
		_openSequence.Play();
	}
	void ChangeChestSprite ()
	{
	}

// Action complete
	void OpenChestAnimationComplete ()
	{
		// Clearing executingAction marks the open_chest action as finished.
		executingAction = false;
	}

// Destructor
	protected override void Destructor ()
	{
		_openSequence.KillSequence();

		for (int i = 0; i < onSwitches.Length; i++)
		{
			onSwitches[i].TowerSwitchDownEvent -= OnTowerSwitchChanged;
		}
		for (int i = 0; i < offSwitches.Length; i++)
		{
			offSwitches[i].TowerSwitchDownEvent -= OnTowerSwitchChanged;
		}
	}
}
