/*
 * Drives a clock-style time machine through three cutscene actions registered by name. Turning on
 * starts endlessly spinning clock hands and a glow pulse; time travel speeds everything up, bursts
 * particles, shakes the camera and fades the screen overlay to opaque; arrival fades the overlay
 * back out. TimeTravel reuses the hand tweeners created by TurnOn, so the actions must run in that
 * order. Travel and arrival share one sequence field, and each kills the previous sequence before
 * building its own. Both clear executingAction only from their completion callbacks.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Autonomous cutscene device that plays an animation, then fades the screen out to move the player through time
/// </summary>
public class TimeMachineWB : WorldBehavior
{
	/// <summary>
	/// These names are the keys under which OnStart registers the three action methods.
	/// </summary>
	const string ACTION_NAME_TURN_ON = "turn_on";
	const string ACTION_NAME_TIME_TRAVEL = "time_travel";
	const string ACTION_NAME_ARRIVE = "arrive";

	public WorldObject minuteHand;
	public WorldObject hourHand;
	public FadePulseGroupFX glowPulseGroup;
	public ParticleEmitter2D emitter;

	public AudioClipVolPit sfxTimeTravel;

	Tweener _minuteTweener;
	Tweener _hourTweener;
	DG.Tweening.Sequence _travelSequence;

	protected override void OnStart()
	{
		actionList.Add( ACTION_NAME_TURN_ON, TurnOn );
		actionList.Add( ACTION_NAME_TIME_TRAVEL, TimeTravel );
		actionList.Add( ACTION_NAME_ARRIVE, Arrive );
	}

	void TurnOn()
	{
		// Each loop adds another relative 360-degree turn, so the minute hand turns once every 8
		// seconds and the hour hand once every 80, and they keep going until the tweeners are
		// killed.
		_minuteTweener = minuteHand.transform.DOLocalRotate( new Vector3( 0f, 0f, 360f ), 8f, RotateMode.LocalAxisAdd ).SetEase( Ease.Linear ).SetLoops( -1, LoopType.Incremental );
		_hourTweener = hourHand.transform.DOLocalRotate( new Vector3( 0f, 0f, 360f ), 80f, RotateMode.LocalAxisAdd ).SetEase( Ease.Linear ).SetLoops( -1, LoopType.Incremental );

		glowPulseGroup.Activate( 0f );

		// Cleared right away because the infinite loops never complete, so the action ends as soon
		// as the motion has started.
		executingAction = false;
	}

	void TimeTravel()
	{
		// Speed up clocks
		_minuteTweener.timeScale = 2.5f;
		// At 2.5x the minute hand takes 3.2 seconds per turn and the hour hand 32. The sequence
		// below then ramps both to 40x, where they take 0.2 and 2 seconds.
		_hourTweener.timeScale = 2.5f;

		// Activate pulser
		glowPulseGroup.Deactivate( 0f );
		// Pulse timing and alpha range are replaced while the group is inactive, and the group is
		// then restarted with them.
		glowPulseGroup.pulseDuration = 1f;
		glowPulseGroup.minAlpha = 0.32f;
		glowPulseGroup.maxAlpha = 0.64f;
		glowPulseGroup.Activate( 0f );

		// Activate emitter
		emitter.Init( false );

		// Animate clocks, emitter and screen fade
		TweenUtils.KillSequence( _travelSequence, false, true );
		_travelSequence = DOTween.Sequence()
			.OnComplete( OnTravelAnimationComplete );
		_travelSequence.Insert( 0f, DOTween.To( () => { return _minuteTweener.timeScale; }, x => { _minuteTweener.timeScale = x; }, 40f, 6f ).SetEase( Ease.Linear ) );
		_travelSequence.Insert( 0f, DOTween.To( () => { return _hourTweener.timeScale; }, x => { _hourTweener.timeScale = x; }, 40f, 6f ).SetEase( Ease.Linear ) );

		_travelSequence.Insert( 0f, DOTween.To( () => { return emitter.particleDelay; }, x => { emitter.particleDelay = x; }, 0.05f, 4f ).SetEase( Ease.Linear ) );
		_travelSequence.Insert( 0f, DOTween.To( () => { return emitter.particleMultiplier; }, x => { emitter.particleMultiplier = x; }, 6, 4f ).SetEase( Ease.Linear ) );
		_travelSequence.Insert( 0f, DOTween.To( () => { return emitter.particleLifetime; }, x => { emitter.particleLifetime = x; }, 2f, 4f ).SetEase( Ease.Linear ) );
		_travelSequence.Insert( 0f, DOTween.To( () => { return emitter.force; }, x => { emitter.force = x; }, 1.25f, 6f ).SetEase( Ease.Linear ) );

		// The overlay reaches full opacity at 9 seconds. The second fade to the same alpha holds
		// it opaque until 10 seconds, which is when the sequence completes.
		_travelSequence.Insert( 6f, Game.Session.gameCanvas.altHighOverlay.DOFade( 1f, 3f ).SetEase( Ease.InSine ) );
		_travelSequence.Insert( 9f, Game.Session.gameCanvas.altHighOverlay.DOFade( 1f, 1f ).SetEase( Ease.Linear ) );

		_travelSequence.InsertCallback( 2f, ShakeScreen );
		_travelSequence.InsertCallback( 5f, ShakeScreenMore );

		_travelSequence.Play();

		Game.Session.Audio.Play( AudioCategory.SOUND, sfxTimeTravel );
	}

	void ShakeScreen()
	{
		Game.Session.gameCamera.ShakeCamera( 3f, 0.01f );
	}

	void ShakeScreenMore()
	{
		Game.Session.gameCamera.ShakeCamera( 4f, 0.025f );
	}

	void OnTravelAnimationComplete()
	{
		// Killing the looping hand tweeners stops the clocks here, and Arrive does not restart
		// them.
		TweenUtils.KillTweener( _minuteTweener, false, true );
		TweenUtils.KillTweener( _hourTweener, false, true );
		TweenUtils.KillSequence( _travelSequence, false, true );

		// Deactivate pulser
		glowPulseGroup.Deactivate( 0f );

		// Deactivate emitter
		emitter.Stop();

		// Unlock cutscene
		executingAction = false;
	}

	/// <summary>
	/// Only fades the overlay back out over 3 seconds; executingAction stays set until that fade
	/// completes.
	/// </summary>
	void Arrive()
	{
		// Reset animation
		TweenUtils.KillSequence( _travelSequence, false, true );
		_travelSequence = DOTween.Sequence()
			.OnComplete( OnArrivalAnimationComplete );

		_travelSequence.Insert( 0f, Game.Session.gameCanvas.altHighOverlay.DOFade( 0f, 3f ).SetEase( Ease.OutSine ) );

		_travelSequence.Play();
	}

	void OnArrivalAnimationComplete()
	{
		// Unlock cutscene
		executingAction = false;
	}

	/// <summary>
	/// Terminate pending tweens
	/// </summary>
	protected override void Destructor()
	{
		// Any of the three tweens may still be running if the object is destroyed mid-cutscene.
		TweenUtils.KillTweener( _minuteTweener, false, true );
		TweenUtils.KillTweener( _hourTweener, false, true );
		TweenUtils.KillSequence( _travelSequence, false, true );
	}
}
