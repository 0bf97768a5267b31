/*
 * Plays a portal's time-travel and arrival effects as two named cutscene actions. Travel restarts
 * the glow pulse, ramps the particle emitter, shakes the camera and fades the screen overlay to
 * opaque; arrival fades the overlay back out. Both actions share one sequence field that is killed
 * before reuse, and each clears executingAction only in its completion callback.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

/// <summary>
/// Portal device that plays the time travel and arrival animations
/// </summary>
public class TimePortalWB : WorldBehavior
{
	const string ACTION_NAME_ARRIVE = "arrive";
	const string ACTION_NAME_TIME_TRAVEL = "time_travel";

	public FadePulseGroupFX glowPulseGroup;
	public ParticleEmitter2D emitter;

	public AudioClipVolPit sfxTimeTravel;

	DG.Tweening.Sequence _travelSequence;

	protected override void OnStart()
	{
		actionList.Add( ACTION_NAME_ARRIVE, Arrive );
		actionList.Add( ACTION_NAME_TIME_TRAVEL, TimeTravel );
	}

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

	void TimeTravel()
	{
		// Activate pulser
		glowPulseGroup.Deactivate( 0f );
		glowPulseGroup.pulseDuration = 1f;
		// Only the pulse duration changes here; the alpha range stays whatever the group already
		// had.
		glowPulseGroup.Activate( 0f );

		// Animate emitter and screen fade
		TweenUtils.KillSequence( _travelSequence, false, true );
		_travelSequence = DOTween.Sequence()
			.OnComplete( OnTravelAnimationComplete );

		// The emitter ramps run for 4 seconds, except force, which takes 6 and so ends as the
		// screen fade begins.
		_travelSequence.Insert( 0f, DOTween.To( () => { return emitter.particleDelay; }, x => { emitter.particleDelay = x; }, 0.075f, 4f ).SetEase( Ease.Linear ) );
		_travelSequence.Insert( 0f, DOTween.To( () => { return emitter.particleMultiplier; }, x => { emitter.particleMultiplier = x; }, 3, 4f ).SetEase( Ease.Linear ) );
		_travelSequence.Insert( 0f, DOTween.To( () => { return emitter.force; }, x => { emitter.force = x; }, 1.25f, 6f ).SetEase( Ease.Linear ) );

		_travelSequence.Insert( 6f, Game.Session.gameCanvas.altHighOverlay.DOFade( 1f, 3f ).SetEase( Ease.InSine ) );
		// Holds the overlay opaque after the 3-second fade, so the sequence and its completion
		// callback end at 10 seconds.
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
		// After the finished sequence is killed, the pulser and emitter are stopped as well.
		TweenUtils.KillSequence( _travelSequence, false, true );

		// Deactivate pulser
		glowPulseGroup.Deactivate( 0f );

		// Deactivate emitter
		emitter.Stop();

		// Unlock cutscene
		executingAction = false;
	}

	/// <summary>
	/// Terminate pending tweens
	/// </summary>
	protected override void Destructor()
	{
		TweenUtils.KillSequence( _travelSequence, false, true );
	}
}
