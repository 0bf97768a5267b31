/*
 * A puzzle lever that, when pulled, checks whether every power plate holds its correct battery. If
 * so, or if the debug instant-puzzles switch is on, it marks itself and every plate solved, locks
 * the solution batteries, sets a scene flag and starts a cutscene. The lever swings to its pulled
 * angle on every pull. While the lever is still unsolved it swings back with a fail sound, and
 * interaction returns only when that swing ends. A saved state of 1 means solved and is restored
 * in OnStart.
 */
using DG.Tweening;
using UnityEngine;

public class BatteryPowerLeverWB : WorldBehavior
{
	#region Constants

	private const string SCENE_FLAG_BATTERIES_SOLVED = "batteries_solved";

	private const string GRAB_ANIM_TRIGGER = "grab";

	private const string ACTION_NAME_REFRESH_PLATES = "refresh_plates";
		
	/// <summary>
	/// Z angles in degrees: FROM is the resting pose and TO is the pulled pose, which is also kept
	/// once solved.
	/// </summary>
	private const float LEVER_ROTATION_FROM = 32f;
	private const float LEVER_ROTATION_TO = -32f;

	#endregion

	#region Fields

	public WorldObject lever;

	public BatteryPowerPlateWB[] powerPlates;
	public PushPullWB[] solutionBatteries;

	public Cutscene solvedCutscene;
	public MusicEmitter musicEmitterPulse;

	// Sequences
	private Sequence _leverSequence;

	#endregion

	#region Logic

	protected override void OnStart()
	{
		// Lets ExecuteAction("refresh_plates") from the base class reach RefreshPlates.
		actionList.Add(ACTION_NAME_REFRESH_PLATES, RefreshPlates);

		// Already solved?
		if (worldObject.playerData.state == 1)
		{
			// Lever state
			lever.transform.localEulerAngles = new Vector3(0f, 0f, LEVER_ROTATION_TO);

			// Interaction state
			canInteract = false;
			for (var i = 0; i < solutionBatteries.Length; i++)
				solutionBatteries[i].canInteract = false;

			// Music state
			musicEmitterPulse.Activate(true);
		}
	}
	
	protected override void OnCharacterInteract(Character character)
	{
		// Blocked at once so repeated interacts can't stack lever sequences;
		// OnLeverAnimationComplete turns it back on only if the puzzle is still unsolved.
		canInteract = false;

		// Pull lever animation from perspective of character
		character.FaceTowards(transform.position);
		character.AnimationTrigger(GRAB_ANIM_TRIGGER);

		// Do the batteries match the symbols?
		var correct = true;

		// Stops at the first plate without its correct battery; an empty plate array counts as
		// correct.
		for (var i = 0; i < powerPlates.Length; i++)
		{
			if (!powerPlates[i].HasCorrectBattery())
			{
				correct = false;
				break;
			}
		}

		// All of the battery symbols match
		if (correct || Game.Session.World.current.worldDebug.instantPuzzles)
		{
			// Update state to solved
			worldObject.playerData.UpdateState(1, transform.position);

			// Update power plates state to solved
			for (var i = 0; i < powerPlates.Length; i++)
				powerPlates[i].worldObject.playerData.UpdateState(1, powerPlates[i].transform.position);

			// Make batteries uninteractable
			for (var i = 0; i < solutionBatteries.Length; i++)
				solutionBatteries[i].canInteract = false;

			// Turn off all the forcefields
			Game.Session.Player.SetSceneFlag(null, SCENE_FLAG_BATTERIES_SOLVED);

			// Kick off a cutscene
			Game.Session.Cutscenes.StartCutscene(solvedCutscene);
		}

		// Lever animation
		TweenUtils.KillSequence(_leverSequence);
		_leverSequence = DOTween.Sequence().OnComplete(OnLeverAnimationComplete);

		_leverSequence.Insert(0.125f, lever.transform.DOLocalRotate(new Vector3(0f, 0f, LEVER_ROTATION_TO), 0.5f).SetEase(Ease.InOutSine));
		_leverSequence.InsertCallback(0.125f, PlayLeverPullSound);

		// Reads state after the solve branch above has called UpdateState(1, ...), so only an
		// unsolved pull gets the swing back. Timing: the pull runs 0.125 to 0.625 s and the return
		// runs 0.625 to 1.125 s.
		if (worldObject.playerData.state == 0)
		{
			_leverSequence.Insert(0.625f, lever.transform.DOLocalRotate(new Vector3(0f, 0f, LEVER_ROTATION_FROM), 0.5f).SetEase(Ease.InOutSine));
			_leverSequence.InsertCallback(0.625f, PlayLeverFailSound);
		}

		_leverSequence.Play();
	}

	private void OnLeverAnimationComplete()
	{
		// Still not solved? Reset interaction ability
		if (worldObject.playerData.state == 0)
			canInteract = true;
	}

	#region Action Handlers

	private void RefreshPlates()
	{
		// Refresh each plate
		for (var i = 0; i < powerPlates.Length; i++)
			powerPlates[i].Refresh();

		// Reset pulse music
		musicEmitterPulse.Activate(true);

		// Clears the flag that ExecuteAction set, so later actions are not blocked.
		executingAction = false;
	}

	#endregion

	#endregion

	#region Sound Effects

	private void PlayLeverPullSound()
	{
		Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxLeverPull);
	}

	private void PlayLeverFailSound()
	{
		Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxLeverFail);
	}

	#endregion

	#region Destruction

	protected override void Destructor()
	{
		// Stops the lever sequence so its completion callback can't run on a destroyed object.
		TweenUtils.KillSequence(_leverSequence);
	}

	#endregion
}
