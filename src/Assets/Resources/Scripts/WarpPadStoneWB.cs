/*
 * Runs a touchable warp-pad stone. Touching it plays a glow pulse, particles and a grab animation,
 * raises WarpPadStoneTouchedEvent, and blocks interaction until the pulse ends. Lock keeps the
 * pulse's end from re-enabling touches. PadActivated replaces any pulse with a looping glow.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Rewired;
using DG.Tweening;

public class WarpPadStoneWB : WorldBehavior {
	public delegate void WarpPadStoneWBDelegate(WarpPadStoneWB warpPadStone);
	public event WarpPadStoneWBDelegate WarpPadStoneTouchedEvent;

	private const string GRAB_ANIM_TRIGGER = "grab";

	public SpriteRenderer glow;
	public SpriteRenderer extraGlow;
	public ParticleEmitter2D ballEmitter;
	public ParticleEmitter2D ringEmitter;
	public AudioClipVolPit sfxTouch;

	private bool _locked;
	private Sequence _glowSequence;

	protected override void OnStart() {
		// When the stone's conditions are not met, its interaction prompt is cleared.
		if(!Game.Session.Logic.IsConditionListMet(conditions, orCheck)) worldObject.interactionName = string.Empty;
	}

	protected override void OnCharacterInteract(Character character) {
		TweenUtils.KillSequence(_glowSequence);
		canInteract = false;
		_glowSequence = DOTween.Sequence().OnComplete(OnTouchAnimationComplete);
		// Both glows fade to 0.75 between 0.25 s and 0.75 s and back to 0 by 1.25 s, with the
		// touch sound at 0.25 s. Completion then re-enables touching.
		_glowSequence.Insert(0.25f, glow.DOFade(0.75f, 0.5f).SetEase(Ease.OutCubic));
		_glowSequence.Insert(0.25f, extraGlow.DOFade(0.75f, 0.5f).SetEase(Ease.OutCubic));
		_glowSequence.Insert(0.75f, glow.DOFade(0f, 0.5f).SetEase(Ease.InCubic));
		_glowSequence.Insert(0.75f, extraGlow.DOFade(0f, 0.5f).SetEase(Ease.InCubic));
		_glowSequence.InsertCallback(0.25f, PlayTouchSound);
		_glowSequence.Play();
		ballEmitter.Init(false);
		ringEmitter.Init(false);
		character.FaceTowards(transform.position);
		character.AnimationTrigger(GRAB_ANIM_TRIGGER);
		if(WarpPadStoneTouchedEvent != null) WarpPadStoneTouchedEvent(this);
	}

	private void OnTouchAnimationComplete() {
		// A Lock made during the pulse takes priority, so the stone stays untouchable.
		if(!_locked) canInteract = true;
	}

	public void Lock() {
		if(_locked) return;
		_locked = true;
		canInteract = false;
	}

	public void PadActivated() {
		TweenUtils.KillSequence(_glowSequence);
		canInteract = false;
		_glowSequence = DOTween.Sequence().OnComplete(OnPadActivationAnimationComplete);
		_glowSequence.Insert(0f, glow.DOFade(0.75f, 1f).SetEase(Ease.OutSine));
		_glowSequence.Insert(0f, extraGlow.DOFade(0.75f, 1f).SetEase(Ease.OutSine));
		_glowSequence.Play();
	}

	private void OnPadActivationAnimationComplete() {
		TweenUtils.KillSequence(_glowSequence);
		// After fading up to 0.75 over 1 s, both glows loop forever between 0.75 and 0.25, taking
		// one second each way.
		_glowSequence = DOTween.Sequence().SetLoops(-1, LoopType.Yoyo);
		_glowSequence.Insert(0f, glow.DOFade(0.25f, 1f).SetEase(Ease.InOutSine));
		_glowSequence.Insert(0f, extraGlow.DOFade(0.25f, 1f).SetEase(Ease.InOutSine));
		_glowSequence.Play();
	}

	protected override void Destructor() {
		TweenUtils.KillSequence(_glowSequence);
	}

	private void PlayTouchSound() {
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxTouch);
	}
}
