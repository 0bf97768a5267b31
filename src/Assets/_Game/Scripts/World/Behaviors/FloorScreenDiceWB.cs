/*
 * A floor die whose face is kept in secondaryState, and whose state means 0 unset, 1 active, 2
 * locked. Interacting plays the character's pickup animation. At the animation step the face
 * advances, a flash tween plays, the sprite is swapped midway through the flash, and
 * FloorScreenDiceChangedEvent tells listeners the new value. Interaction comes back only when the
 * flash completes and the die has not been locked.
 */
using UnityEngine;
using DG.Tweening;

public class FloorScreenDiceWB : WorldBehavior 
{
	// Events -------------------------------------------
	public event FloorScreenDiceWBDelegate FloorScreenDiceChangedEvent;

	// Constants ---------------------------------------
	private const string PICKUP_ANIM_TRIGGER = "pickup";

	// Public props ------------------------------------
	public WorldObject flash;
	public WorldObject dots;
	public Sprite[] diceSprites;
	public int initialIndex;
	public AudioClipVolPit sfxTouch;

	// Private vars --------------------------------
	private Sequence _changeSequence;

	// Init ---------------------------------------------
	protected override void OnStart()
	{
		// First load seeds the face from initialIndex and marks the die active, so later loads
		// keep the player's value instead of resetting it.
		if(this.worldObject.playerData.state==0)
		{
			this.worldObject.playerData.UpdateState(1, this.transform.position);
			this.worldObject.playerData.secondaryState = this.initialIndex;
		}
		
		this.Refresh();
	}
	
	// Refresh -----------------------------------------
	public void Refresh()
	{
		// secondaryState indexes diceSprites directly.
		this.dots.spriteRenderer.sprite = this.diceSprites[this.worldObject.playerData.secondaryState]; 

		if(this.worldObject.playerData.state==2)
		{
			this.canInteract = false;
		}
	}

	protected override void OnCharacterInteract(Character character)
	{
		// Disabled until the flash completes, so repeated presses cannot stack animations.
		this.canInteract = false;

		character.FaceTowards(this.transform.position, true, true);
		character.AnimationTrigger(PICKUP_ANIM_TRIGGER, true);
		// The handler removes itself, so each interaction changes the face once.
		character.AnimationStepEvent += OnAnimationStepEvent;
	}

	private void OnAnimationStepEvent(Character character)
	{
		character.AnimationStepEvent -= OnAnimationStepEvent;

		// Change value
		this.worldObject.playerData.secondaryState = MathUtils.Wrap(this.worldObject.playerData.secondaryState+1, 0, this.diceSprites.Length-1);
	
		// Kills a running flash so its earlier Refresh callback and completion do not overlap the
		// new one.
		TweenUtils.KillSequence(_changeSequence); 

		// Animate
		this.flash.transform.localScale = new Vector3(0.1f, 0.05f, 1f);
		// The flash starts thin and transparent each time, so every change looks the same.
		this.flash.spriteRenderer.color = ColorUtils.ColorAlpha(this.flash.spriteRenderer.color, 0f);

		_changeSequence = DOTween.Sequence().OnComplete(OnChangeAnimationComplete);
		
		// The flash widens over 0.1s, then grows taller from 0.1s to 0.2s.
		_changeSequence.Insert(0f, this.flash.transform.DOScaleX(1f, 0.1f).SetEase(Ease.Linear));
		_changeSequence.Insert(0.1f, this.flash.transform.DOScaleY(1.75f, 0.1f).SetEase(Ease.Linear));
		
		_changeSequence.Insert(0f, this.flash.spriteRenderer.DOFade(1f, 0.2f).SetEase(Ease.OutCubic));
		_changeSequence.Insert(0.2f, this.flash.spriteRenderer.DOFade(0f, 0.2f).SetEase(Ease.InSine));
		
		// The sprite swap runs at 0.2s, when the flash is fully opaque, so the change is hidden
		// under it.
		_changeSequence.InsertCallback(0.2f, Refresh);
		
		_changeSequence.Play();

		// Notify
		if(this.FloorScreenDiceChangedEvent!=null)
		{
			// Raised right away with the new face already saved, before the tween ends.
			this.FloorScreenDiceChangedEvent(this);
		}
		// Pitch is randomized by ±0.1 around the configured pitch.
		Game.Session.Audio.Play(AudioCategory.SOUND, this.sfxTouch.clip, this.sfxTouch.volume, UnityEngine.Random.Range(this.sfxTouch.pitch-0.1f, this.sfxTouch.pitch+0.1f));
	}

	private void OnChangeAnimationComplete()
	{
		// A listener that locked the die (state 2) during the event keeps it non-interactive.
		if(this.worldObject.playerData.state!=2)
		{
			this.canInteract = true;
		}
	}

	protected override void Destructor()
	{
		TweenUtils.KillSequence(_changeSequence); 
	}

	// Types ---------------------------------------------
	public delegate void FloorScreenDiceWBDelegate(FloorScreenDiceWB floorScreenDice);
}
