/*
 * A floating crystal switch. A press locks every switch listed on the logic, plays the grab
 * animation, and at the animation step calls Swap on each of its floor swappers, raises
 * FloorSwapperSwitchPressedEvent and pulses the glow. When the glow ends, only switches whose
 * state is still 0 become interactive again. The bobbing float loop runs from OnStart until
 * destruction.
 */
using UnityEngine;
using DG.Tweening;

public class FloorSwapperSwitchWB : WorldBehavior 
{
	// Events ------------------------------------------
	public event FloorSwapperSwitchWBDelegate FloorSwapperSwitchPressedEvent;

	// Constants ---------------------------------------
	private const string GRAB_ANIM_TRIGGER = "grab";

	// Public props -------------------------------------
	public FloorSwapperLogicWB logic;
	public WorldObject shadow;
	public WorldObject crystal;
	public WorldObject light;
	public WorldObject glow;
	public float glowAlpha;
	public FloorSwapperWB[] floorSwappers;
	public AudioClipVolPit sfxTouch;

	// Props ----------------------------------------------
	private Sequence _floatSequence;
	private Sequence _glowSequence;

	// Init ---------------------------------------------
	protected override void OnStart()
	{
		// State 1 switches start and stay disabled.
		if(this.worldObject.playerData.state==1)
		{
			canInteract = false;
		}

		// Animate
		_floatSequence = DOTween.Sequence().SetLoops(-1, LoopType.Yoyo);

		// Shadow shrinks as the crystal rises, looping forever back and forth over 1.5s each way.
		_floatSequence.Insert(0f, this.shadow.transform.DOScale(new Vector3(0.8f, 0.4f, 1f), 1.5f).SetEase(Ease.InOutSine));
		_floatSequence.Insert(0f, this.crystal.transform.DOLocalMoveY(0.15f, 1.5f).SetEase(Ease.InOutSine));
		
		// Starting at a random point keeps several switches from bobbing in sync.
		_floatSequence.Goto(UnityEngine.Random.Range(0f, _floatSequence.Duration()), true);
	}

	protected override void OnCharacterInteract(Character character)
	{
		// Make sure others can't be pressed
		for(int i=0; i<this.logic.swapperSwitches.Length; ++i)
		{
			// Every switch in the logic's list is locked, so no other press can start while this
			// one plays out.
			this.logic.swapperSwitches[i].canInteract = false;
		}

		character.FaceTowards(this.transform.position, true, true);
		character.AnimationTrigger(GRAB_ANIM_TRIGGER, true);
		character.AnimationStepEvent += OnAnimationStepEvent;
	}

	private void OnAnimationStepEvent(Character character)
	{
		character.AnimationStepEvent -= OnAnimationStepEvent;

		// Swap floors
		for(int i=0; i<this.floorSwappers.Length; ++i)
		{
			// Arguments grow with index, so the third swapper (i=2) gets 0.16 and 0.2.
			this.floorSwappers[i].Swap(i*0.08f, i*0.1f);
		}
		if(this.FloorSwapperSwitchPressedEvent!=null)
		{
			// Raised after every Swap call has been made.
			this.FloorSwapperSwitchPressedEvent(this);
		}

		// Animate
		TweenUtils.KillSequence(_glowSequence);
		_glowSequence = DOTween.Sequence().OnComplete(OnGlowAnimationComplete);
		
		// Glow fades up to glowAlpha over 0.5s, then back to 0 over the next 0.5s, about 1s in
		// all.
		_glowSequence.Insert(0f, this.glow.spriteRenderer.DOFade(this.glowAlpha, 0.5f).SetEase(Ease.OutSine));
		_glowSequence.Insert(0.5f, this.glow.spriteRenderer.DOFade(0f, 0.5f).SetEase(Ease.InSine));
		
		_glowSequence.Play();

		// Sound
		Game.Session.Audio.Play(AudioCategory.SOUND, this.sfxTouch.clip, this.sfxTouch.volume, UnityEngine.Random.Range(this.sfxTouch.pitch-0.2f, this.sfxTouch.pitch+0.2f));
	}

	private void OnGlowAnimationComplete()
	{
		for(int i=0; i<this.logic.swapperSwitches.Length; ++i)
		{
			// Only state-0 switches are re-enabled, so a switch moved to state 1 during the press
			// stays locked.
			if(this.logic.swapperSwitches[i].worldObject.playerData.state==0)
			{
				this.logic.swapperSwitches[i].canInteract = true;
			}
		}
	}

	protected override void Destructor()
	{
		// The float loop never ends on its own and must be killed here.
		TweenUtils.KillSequence(_floatSequence);
		TweenUtils.KillSequence(_glowSequence);
	}

	// Types -------------------------------------------
	public delegate void FloorSwapperSwitchWBDelegate(FloorSwapperSwitchWB floorSwapperSwitch);
}
