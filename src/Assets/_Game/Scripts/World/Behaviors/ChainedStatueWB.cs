/*
 * A chained statue with three actions registered by name: light all torches, break the chain, and
 * switch warp pads. State 1 means the chain is broken. OnStart restores that look at once, with
 * the chain hidden, torches lit, the warp pad on and the other pad off. Each action clears
 * executingAction when it finishes. Breaking the chain does this only when its tween completes, so
 * whatever waits on the action waits for the animation.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class ChainedStatueWB : WorldBehavior
{
	// Constants ---------------------------------------
	private const string ACTION_NAME_ACTIVATE_TORCHES = "activate_torches";
	private const string ACTION_NAME_BREAK_CHAIN = "break_chain";
	private const string ACTION_NAME_ACTIVATE_PAD = "activate_pad";
	
	// Public props -------------------------------------
	public WorldObject chain;
	public ParticleEmitter2D emitter;
	public TorchWB[] torches;
	public WarpPadWB warpPad;
	public WarpPadWB offPad;
	public string globalFlag;
	public AudioClipVolPit sfxChainBreak;
	public AudioClipVolPit sfxSparkle;

	// Private props ---------------------------------
	private Sequence _breakSequence;

	// Init ---------------------------------------------
	protected override void OnStart()
	{
		// Action callbacks
		actionList.Add(ACTION_NAME_ACTIVATE_TORCHES, ActivateTorches);
		// Breaking the chain saves state 1 and the global flag before animating, so the result
		// persists even if the scene ends mid-tween.
		actionList.Add(ACTION_NAME_BREAK_CHAIN, BreakChainAnimation);
		actionList.Add(ACTION_NAME_ACTIVATE_PAD, ActivatePad);

		// Refresh visual state
		if(this.worldObject.playerData.state==1)
		{
			// Hide chain				
			this.chain.spriteRenderer.color = ColorUtils.ColorAlpha(this.chain.spriteRenderer.color, 0f);

			// Show lights
			for(int i=0; i<this.torches.Length; ++i)
			{
				// State 1 restore lights every torch without the lighting sound that
				// ActivateTorches plays.
				this.torches[i].ToggleLights(true);
			}

			// Show warp pad
			this.warpPad.ActivatePad(true, true);
			this.offPad.DeactivatePad();
		}
	}

	// Methods -----------------------------------------
	private void ActivateTorches()
	{
		// Show lights
		for(int i=0; i<this.torches.Length; ++i)
		{
			this.torches[i].ToggleLights(true);
		}
		Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxTorchLit);
		
		// Done
		this.executingAction = false;		
	}

	private void ActivatePad()
	{
		// Passes false as the first argument, where the state-1 restore in OnStart passes true.
		this.warpPad.ActivatePad(false, true);
		this.offPad.DeactivatePad();
		
		// Done
		this.executingAction = false;		
	}

	private void BreakChainAnimation()
	{
		// Kills any earlier break tween so two sequences never drive the chain at once.
		TweenUtils.KillSequence(_breakSequence);
		
		// Ensure visual state is correct
		this.worldObject.playerData.UpdateState(1, this.transform.position);

		// Save to current session
		Game.Session.Player.SetGlobalFlag(this.globalFlag, 0);

		// Particles
		this.emitter.Init(false);

		// Animate
		_breakSequence = DOTween.Sequence().OnComplete(BreakChainAnimationComplete);
		
		// Both tweens start at 0.05s and run 0.32s, so the chain grows to 1.5 scale while fading
		// out, and the sequence ends at about 0.37s.
		_breakSequence.Insert(0.05f, this.chain.transform.DOScale(1.5f, 0.32f).SetEase(Ease.InSine));
		_breakSequence.Insert(0.05f, this.chain.spriteRenderer.DOFade(0f, 0.32f).SetEase(Ease.Linear));

		_breakSequence.Play();

		// Audio
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxChainBreak);
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxSparkle);
	}

	/// <summary>
	/// The only place the break action finishes.
	/// </summary>
	private void BreakChainAnimationComplete()
	{
		// Done
		this.executingAction = false;
	}

	protected override void Destructor()
	{
		// Killing the sequence stops its OnComplete from running after the behavior is destroyed.
		TweenUtils.KillSequence(_breakSequence);
	}
}
