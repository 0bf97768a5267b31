using UnityEngine;
using DG.Tweening;

/// <summary>
/// Complex interactive object that allows the player to pull a lever and turn two time gears.
/// Which can be used to activate liftable blocking for puzzle solving in a dungeon
/// </summary>
public class TimeGearLeverWB : WorldBehavior
{
	public WorldObject lever;
	public LiftableWB[] liftables;
	public TimeGearWB[] timeGears;
	/// <summary>
	/// One target index per gear, matched by position; it must be at least as long as timeGears
	/// because the check indexes it with the gear index.
	/// </summary>
	public int[] rotationCode;
	public Cutscene solvedCutscene;

	public AudioClipVolPit sfxGearTurn;

	const string SCENE_FLAG_GEARS_SOLVED = "gears_solved";

	const string GRAB_ANIM_TRIGGER = "grab";
	const float LEVER_ROTATION_FROM = 32f;
	const float LEVER_ROTATION_TO = -32f;
	DG.Tweening.Sequence _gearSequence;

	protected override void OnStart()
	{
		// Solved state sync
		if( worldObject.playerData.state == 1 ) {
			// Snaps the lever to its pulled angle with no tween, because the puzzle was already
			// solved in saved data.
			lever.transform.localEulerAngles = new Vector3( 0f, 0f, LEVER_ROTATION_TO );

			canInteract = false;

			// Once solved, the completion handler replays this animation, so the gears keep
			// turning for good.
			PlayGearAnimation( false );
		}
	}

	protected override void OnCharacterInteract( Character character )
	{
		// Prevent further interaction
		canInteract = false;

		// Orient towards player
		character.FaceTowards( transform.position );

		// Animation
		character.AnimationTrigger( GRAB_ANIM_TRIGGER );

		// Rotate the gears
		for( int i = 0; i < timeGears.Length; i++ ) { // Rotate each gear
			TimeGearWB timeGear = timeGears[i];
			// Stops at the first disconnected gear, so no gear after it turns either.
			if( timeGear.disconnected ) break;
			// Alternating direction - evens rotate R-wise, odds rotate L-wise
			timeGear.worldObject.playerData.secondaryState = MathUtils.Wrap( timeGear.worldObject.playerData.secondaryState + ( i % 2 == 0 ? 1 : -1 ), 0, 7 );
		}

		// Check code
		bool isCorrect = true;
		for( int i = 0; i < timeGears.Length; i++ ) {
			TimeGearWB timeGear = timeGears[i];
			// Any disconnected gear fails the code, even if the turned gears already match.
			if( timeGear.disconnected || timeGear.worldObject.playerData.secondaryState != rotationCode[i] ) {
				isCorrect = false;
				break;
			}
		}

		// The debug instant-puzzles flag solves on any pull, whatever the gear positions.
		if( isCorrect || Game.Session.World.current.worldDebug.instantPuzzles ) { // Solved
			// Update state
			worldObject.playerData.UpdateState( 1, transform.position );

			// Activate liftables
			for( int i = 0; i < liftables.Length; i++ ) {
				liftables[i].LockLifting();
			}

			for( int i = 0; i < timeGears.Length; i++ ) {
				timeGears[i].worldObject.playerData.UpdateState( 1, timeGears[i].transform.position );
			}
			
			// Set a scene flag to prevent the player from restarting the scene
			Game.Session.Player.SetSceneFlag( null, SCENE_FLAG_GEARS_SOLVED ); 

			// Automatically cue up a response cutscene if we have one
			Game.Session.Cutscenes.StartCutscene( solvedCutscene );
		}

		// Animation
		PlayGearAnimation( true );
	}

	void OnGearAnimationComplete()
	{
		// State 0 means unsolved. Interaction comes back only after the animation ends, so the
		// lever cannot be pulled again mid-turn.
		if( worldObject.playerData.state == 0 ) { // Unlocked - reset for another round
			canInteract = true;
		} else { // Locked - replay gear animation
			PlayGearAnimation();
		}
	}

	void PlayGearAnimation( bool withLever = false )
	{
		// Kills the previous sequence first so its completion callback cannot fire and stack a
		// second loop.
		TweenUtils.KillSequence( _gearSequence, false, true );
		_gearSequence = DOTween.Sequence()
			.OnComplete( OnGearAnimationComplete );

		for( int i = 0; i < timeGears.Length; i++ ) { // Rotate each gear
			TimeGearWB timeGear = timeGears[i];
			if( timeGear.disconnected ) break;
			// Each gear turns 45 degrees per pull. Even gears go -45 and odd gears +45, matching
			// the +1/-1 index step and the -45-per-index angle in TimeGearWB.Refresh.
			_gearSequence.Insert( 0.375f, timeGear.innerGear.transform.DOLocalRotate( new Vector3( 0f, 0f, i % 2 == 0 ? -45 : 45 ), 1f, RotateMode.LocalAxisAdd ).SetEase( Ease.OutBack ) );
		}

		if( withLever ) {
			// The lever rotation is absolute, while the gear rotations add to their current angle.
			_gearSequence.Insert( 0.125f, lever.transform.DOLocalRotate( new Vector3( 0f, 0f, LEVER_ROTATION_TO ), 0.5f ).SetEase( Ease.InOutSine ) ); // Rotate lever
			_gearSequence.InsertCallback( 0.125f, PlayLeverPullSound );
			// De-engage lever for failing condition
			if( worldObject.playerData.state == 0 ) {
				// The state is read after OnCharacterInteract has updated it, so only an unsolved
				// pull swings back. The lever finishes pulling at 0.625s and starts returning at
				// 0.875s.
				_gearSequence.Insert( 0.875f, lever.transform.DOLocalRotate( new Vector3( 0f, 0f, LEVER_ROTATION_FROM ), 0.5f ).SetEase( Ease.InOutSine ) ); // Rotate lever back
				_gearSequence.InsertCallback( 0.875f, PlayLeverFailSound );
			}
		}

		_gearSequence.InsertCallback( 0.325f, PlayGearTurnSound );

		_gearSequence.Play();
	}

	void PlayGearTurnSound()
	{
		Game.Session.Audio.Play( AudioCategory.SOUND, sfxGearTurn );
	}

	void PlayLeverPullSound()
	{
		Game.Session.Audio.Play( AudioCategory.SOUND, Game.Session.soundLibrary.sfxLeverPull );
	}

	void PlayLeverFailSound()
	{
		Game.Session.Audio.Play( AudioCategory.SOUND, Game.Session.soundLibrary.sfxLeverFail );
	}

	/// <summary>
	/// Terminate pending tweens
	/// </summary>
	protected override void Destructor()
	{
		TweenUtils.KillSequence( _gearSequence, false, true );
	}
}
