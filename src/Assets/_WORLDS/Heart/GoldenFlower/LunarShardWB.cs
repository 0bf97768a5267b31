/*
 * Makes a shard that is active only at night, from hour 21 through hour 4. It checks this once at
 * start and again on every clock hour tick. Activation fades the shard and glow sprites up to dim
 * alphas, starts the sparkles and allows interaction. Deactivation fades both to zero and stops
 * the sparkles. Each raises an event. A touch plays a grab animation and a brighten-then-settle
 * glow, with interaction blocked until it ends. ChainGlowUp and ChainGlowDown let other code
 * brighten or dim the shard after a delay. All fades share one sequence field, which is killed
 * before each new one.
 */
using UnityEngine;
using DG.Tweening;

public class LunarShardWB : WorldBehavior
{
	//. Const
	private const string GRAB_ANIM_TRIGGER = "grab";
	/// <summary>
	/// These are the resting lit alphas. The TOUCHED values are the brighter peak used by a touch
	/// and by ChainGlowUp.
	/// </summary>
	private const float ALPHA_SHARD_ACTIVE = 0.32f;
	private const float ALPHA_GLOW_ACTIVE = 0.125f;
	private const float ALPHA_SHARD_TOUCHED = 1f;
	private const float ALPHA_GLOW_TOUCHED = 0.5f;

	//. Public
	public UnityEngine.SpriteRenderer glowShard;
	public UnityEngine.SpriteRenderer glow;
	public ParticleEmitter2D sparkleEmitter;
	public AudioClipVolPit sfxTouch;

	//. Events
	public event LunarShardWBDelegate LunarShardActivatedEvent;
	public event LunarShardWBDelegate LunarShardDeactivatedEvent;
	public event LunarShardWBDelegate LunarShardTouchedEvent;

	//. Private
	private bool _active;
	private DG.Tweening.Sequence _glowSequence;

	//=============================================================================================
	//.
	//=============================================================================================
	protected override void OnStart()
	{
		// Interaction stays off unless the start check finds it is night. In daytime the sprite
		// alphas are left as set in the scene.
		canInteract = false;

		Game.Session.Clock.HourTickEvent += OnClockHourTick;

		// Passing true snaps the alphas instead of fading them, so a shard loaded at night is lit
		// at once.
		CheckShardActivation(true);
	}
	private void OnClockHourTick()
	{
		CheckShardActivation();
	}

	//=============================================================================================
	//.
	//=============================================================================================
	private void CheckShardActivation(bool instant = false)
	{
		// Night means an hour below 5 or at least 21. For example, 23 or 3 activates the shard,
		// while 5 or 20 deactivates it. The two tests exclude each other, so at most one branch
		// runs.
		if (!_active && (Game.Session.Clock.MilitaryHour(0) < 5 || Game.Session.Clock.MilitaryHour(0) >= 21))
		{
			ActivateShard(instant);
		}
		if (_active && Game.Session.Clock.MilitaryHour(0) >= 5 && Game.Session.Clock.MilitaryHour(0) < 21)
		{
			DeactivateShard(instant);
		}
	}

	//=============================================================================================
	//.
	//=============================================================================================
	private void ActivateShard(bool instant = false)
	{
		if (_active) return;
		
		// Stops any fade still running so it cannot fight the new one.
		TweenUtils.KillSequence(_glowSequence);

		_active = true;
		canInteract = true;

		if (instant)
		{
			glowShard.color = ColorUtils.ColorAlpha(glowShard.color, ALPHA_SHARD_ACTIVE);
			glow.color = ColorUtils.ColorAlpha(glow.color, ALPHA_GLOW_ACTIVE);
		}
		else
		{
			_glowSequence = DG.Tweening.DOTween.Sequence();
			_glowSequence.Insert(0f, glowShard.DOFade(LunarShardWB.ALPHA_SHARD_ACTIVE, 1f).SetEase(DG.Tweening.Ease.InOutSine));
			_glowSequence.Insert(0f, glow.DOFade(LunarShardWB.ALPHA_GLOW_ACTIVE, 1f).SetEase(DG.Tweening.Ease.InOutSine));
			_glowSequence.Play();
		}
		
		// Sparkles start on both the instant and the faded path.
		sparkleEmitter.Init();

		// The null check skips raising the event when nothing has subscribed.
		if (LunarShardActivatedEvent != null) LunarShardActivatedEvent(this);
	}

	//=============================================================================================
	//.
	//=============================================================================================
	private void DeactivateShard(bool instant = false)
	{
		if (!_active) return;
		
		TweenUtils.KillSequence(_glowSequence);

		_active = false;
		canInteract = false;

		if (instant)
		{
			glowShard.color = ColorUtils.ColorAlpha(glowShard.color, 0f);
			glow.color = ColorUtils.ColorAlpha(glow.color, 0f);
		}
		else
		{
			_glowSequence = DG.Tweening.DOTween.Sequence();
			_glowSequence.Insert(0f, glowShard.DOFade(0f, 1f).SetEase(DG.Tweening.Ease.InOutSine));
			_glowSequence.Insert(0f, glow.DOFade(0f, 1f).SetEase(DG.Tweening.Ease.InOutSine));
			_glowSequence.Play();
		}

		sparkleEmitter.Stop();

		if (LunarShardDeactivatedEvent != null) LunarShardDeactivatedEvent(this);
	}

	//=============================================================================================
	//.
	//=============================================================================================
	protected override void OnCharacterInteract(Character character)
	{
		// Interaction stays off for the whole touch sequence. OnTouchAnimationComplete turns it
		// back on.
		canInteract = false;
		character.FaceTowards(transform.position, true, true);
		character.AnimationTrigger(GRAB_ANIM_TRIGGER, true);

		TweenUtils.KillSequence(_glowSequence);

		// Timeline: at 0.25s both sprites brighten to the touched alphas over 0.5s, peaking at
		// 0.75s. They hold until 1s, then settle back to the active alphas by 1.75s. The sound
		// fires at 0.35s, during the brighten.
		_glowSequence = DG.Tweening.DOTween.Sequence().OnComplete(OnTouchAnimationComplete);
		_glowSequence.Insert(0.25f, glowShard.DOFade(LunarShardWB.ALPHA_SHARD_TOUCHED, 0.5f).SetEase(DG.Tweening.Ease.OutCubic));
		_glowSequence.Insert(0.25f, glow.DOFade(LunarShardWB.ALPHA_GLOW_TOUCHED, 0.5f).SetEase(DG.Tweening.Ease.OutCubic));
		_glowSequence.Insert(1f, glowShard.DOFade(LunarShardWB.ALPHA_SHARD_ACTIVE, 0.75f).SetEase(DG.Tweening.Ease.InCubic));
		_glowSequence.Insert(1f, glow.DOFade(LunarShardWB.ALPHA_GLOW_ACTIVE, 0.75f).SetEase(DG.Tweening.Ease.InCubic));
		_glowSequence.InsertCallback(0.35f, PlayTouchSound);
		_glowSequence.Play();

		// Listeners hear about the touch right away, not when the sequence ends.
		if (LunarShardTouchedEvent != null) LunarShardTouchedEvent(this);
	}

	//=============================================================================================
	//.
	//=============================================================================================
	private void OnTouchAnimationComplete()
	{
		// Restores interaction once the glow has settled back to the active alphas.
		canInteract = true;
	}

	//=============================================================================================
	//.
	//=============================================================================================
	public void ChainGlowUp(float delay)
	{
		// Killing the sequence below also drops a touch sequence's completion callback.
		// Interaction is therefore turned back on here, but only while the shard is active.
		if (_active)
		{
			canInteract = true;
		}

		TweenUtils.KillSequence(_glowSequence);

		_glowSequence = DG.Tweening.DOTween.Sequence();
		// Both fades wait delay seconds, then run for 3s from the current alpha. For example, a
		// delay of 1 finishes at 4s.
		_glowSequence.Insert(delay, glowShard.DOFade(LunarShardWB.ALPHA_SHARD_TOUCHED, 3f).SetEase(DG.Tweening.Ease.InCubic));
		_glowSequence.Insert(delay, glow.DOFade(LunarShardWB.ALPHA_GLOW_TOUCHED, 3f).SetEase(DG.Tweening.Ease.InCubic));
		_glowSequence.Play();
	}
	public void ChainGlowDown(float delay)
	{
		if (_active)
		{
			canInteract = true;
		}

		TweenUtils.KillSequence(_glowSequence);
		
		_glowSequence = DG.Tweening.DOTween.Sequence();
		// Dims back to the active alphas, not to zero, whether or not the shard is active.
		_glowSequence.Insert(delay, glowShard.DOFade(LunarShardWB.ALPHA_SHARD_ACTIVE, 3f).SetEase(DG.Tweening.Ease.OutCubic));
		_glowSequence.Insert(delay, glow.DOFade(LunarShardWB.ALPHA_GLOW_ACTIVE, 3f).SetEase(DG.Tweening.Ease.OutCubic));
		_glowSequence.Play();
	}

	//=============================================================================================
	//.
	//=============================================================================================
	private void PlayTouchSound()
	{
		// Pitch is random within 0.1 of the clip's pitch. For example, 1.0 gives 0.9 to 1.1, so
		// repeated touches vary.
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxTouch.clip, sfxTouch.volume, UnityEngine.Random.Range(sfxTouch.pitch - 0.1f, sfxTouch.pitch + 0.1f), false, false);
	}

	//.	Clean Up	=========================================================================


	//------------------
	protected override void Destructor()
	{
		TweenUtils.KillSequence(_glowSequence);
		// Unsubscribing stops the session clock from calling OnClockHourTick on this destroyed
		// object.
		Game.Session.Clock.HourTickEvent -= OnClockHourTick;
	}


	/// <summary>
	/// Shared signature of the three shard events. The shard that raised the event is passed as the
	/// argument.
	/// </summary>
	public delegate void LunarShardWBDelegate(LunarShardWB lunarShard);
}
