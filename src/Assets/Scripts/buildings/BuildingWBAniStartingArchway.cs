/*
 * Runs a starting archway's exit effect; its enter methods do nothing. On exit the character is
 * put invisible at the archway while a 15-second timeline starts eye glow, particle emitters and a
 * looping ambience before fading the character in. When it ends, ExitDoorOpened stops the effects
 * and reports half and full completion together.
 */
using UnityEngine;
using DG.Tweening;

public class BuildingWBAniStartingArchway : BuildingWBAni
{
	public FadePulseGroupFX eyeGlow;

	public ParticleEmitter2D ringEmitter;

	public ParticleEmitter2D emitter;
	
	public AudioClipVolPit sfxInnerAmb;
	private AudioLink _innerAmbAudioLink;
	
	protected override void OnAwake()
	{
		
	}
	
	protected override void OnStart()
	{
		
	}
	
	protected override void OnUpdate()
	{
		
	}
	
	protected override void EnterAnimation()
	{
		
	}
	
	protected override void EnterDoorOpened()
	{
		
	}
	
	private void EnterDoorClosed()
	{
		
	}
	
	protected override void ExitAnimation()
	{
		TweenUtils.KillSequence(this.sequence, false, true);
		this.character.alpha = 0f;
		this.character.transform.position = this.transform.position;
		this.sequence = DOTween.Sequence().OnComplete(new TweenCallback(this.ExitDoorOpened));
		// Timeline: glow at 4 s, emitter and door sound at 6 s, ring emitter and ambience at 7 s,
		// then the character fades in from 10 to 15 s, when ExitDoorOpened runs.
		this.sequence.Insert(10f, DOTween.To(() => this.character.alpha, delegate(float x)
		{
			this.character.alpha = x;
		}, 1f, 5f).SetEase(Ease.Linear));
		this.sequence.InsertCallback(4f, new TweenCallback(this.StartFadePulse));
		this.sequence.InsertCallback(6f, new TweenCallback(this.StartEmitters));
		this.sequence.InsertCallback(7f, new TweenCallback(this.StartRingEmitters));
		this.sequence.Play<Sequence>();
	}
	
	private void StartFadePulse()
	{
		this.eyeGlow.Activate(0f);
	}
	
	private void StartEmitters()
	{
		this.emitter.Init(false);
		Game.Session.Audio.Play(AudioCategory.SOUND, this.sfxDoorOpen, false);
	}
	
	private void StartRingEmitters()
	{
		this.ringEmitter.Init(false);
		this.PlayInnerAmbSound();
	}
	
	protected override void ExitDoorOpened()
	{
		TweenUtils.KillSequence(this.sequence, false, true);
		this.eyeGlow.Deactivate(0f);
		this.ringEmitter.Stop();
		this.emitter.Stop();
		this.AnimationHalfComplete();
		this.ExitDoorClosed();
		this.StopInnerAmbSound();
	}
	
	private void ExitDoorClosed()
	{
		this.AnimationComplete();
	}
	
	private void PlayInnerAmbSound()
	{
		// Skips when a link is already held and the clip is set; otherwise starts the clip and
		// ramps it to sfxInnerAmb.volume over 2 s.
		if (this._innerAmbAudioLink != null && this.sfxInnerAmb.clip != null)
		{
			return;
		}
		this._innerAmbAudioLink = Game.Session.Audio.Play(AudioCategory.SOUND, this.sfxInnerAmb.clip, 0f, this.sfxInnerAmb.pitch, false, true, 0f);
		this._innerAmbAudioLink.VolumeTo(this.sfxInnerAmb.volume, 2f);
	}
	
	private void StopInnerAmbSound()
	{
		if (this._innerAmbAudioLink == null)
		{
			return;
		}
		// Fades over 1 s and clears the link so a later PlayInnerAmbSound starts a new one.
		this._innerAmbAudioLink.FadeOut(1f);
		this._innerAmbAudioLink = null;
	}
}
