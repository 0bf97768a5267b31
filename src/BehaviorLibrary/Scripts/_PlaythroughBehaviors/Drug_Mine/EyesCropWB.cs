/*
 * Runs a crop whose look cycles through a list of sprite and color pairs each time the player
 * grabs it. The chosen index lives in the persisted secondaryState, and the new sprite appears on
 * the grab animation's step event, followed by a squash-and-stretch and the EyesCropChangedEvent
 * notification.
 */
using DG.Tweening;
using UnityEngine;
public class EyesCropWB : WorldBehavior
{
	// Public delegates.
	public delegate void EyesCropWBDelegate(EyesCropWB eyesCrop);
	
	// Public events.
	public event EyesCropWBDelegate EyesCropChangedEvent;
	
	// Constants.
	private const string GRAB_ANIM_TRIGGER = "grab";
	
	// Public.
	public Sprite[] sprites;
	/// <summary>
	/// Indexed in parallel with sprites, so it needs at least as many entries.
	/// </summary>
	public Color[] colors;
	public int initialState;
	
	private Sequence _animSequence;
	
	
	// ----------------------------------------------
	// Init
	// ----------------------------------------------
	protected override void OnStart()
	{
		switch (worldObject.playerData.state)
		{
			// Initialize.
			case 0:
				// A crop seen for the first time moves to idle (1) and starts from the configured
				// initialState.
				worldObject.playerData.UpdateState(1, transform.position);
				worldObject.playerData.secondaryState = initialState;
				break;
			
			// idle.
			case 1:
				break;
			
			// done.
			case 2:
				canInteract = false;
				break;
		}
		
		worldObject.spriteRenderer.sprite = sprites[worldObject.playerData.secondaryState];
		worldObject.spriteRenderer.color = colors[worldObject.playerData.secondaryState];
	}
	
	protected override void OnCharacterInteract(Character character)
	{
		canInteract = false;
		// The index is saved at once, but the visuals only change at the animation step; with 3
		// sprites it runs 0, 1, 2 and back to 0.
		worldObject.playerData.secondaryState = MathUtils.Wrap(worldObject.playerData.secondaryState + 1, 0, sprites.Length - 1);
		character.FaceTowards(transform.position);
		character.AnimationTrigger(GRAB_ANIM_TRIGGER);
		// The handler unsubscribes itself on its first call, so each grab updates the crop once.
		character.AnimationStepEvent += OnAnimationStepEvent;
	}
	
	private void OnAnimationStepEvent(Character character)
	{
		character.AnimationStepEvent -= OnAnimationStepEvent;
		
		worldObject.spriteRenderer.sprite = sprites[worldObject.playerData.secondaryState];
		worldObject.spriteRenderer.color = colors[worldObject.playerData.secondaryState];
		
		TweenUtils.KillSequence(_animSequence, false, true);
		
		_animSequence = DOTween.Sequence().OnComplete(OnAnimationComplete);
		_animSequence.Insert(0f, transform.DOScale(Vector3.Scale(new Vector3(0.95f, 1.1f, 1f), origScale), 0.1f).SetEase(Ease.OutSine));
		_animSequence.Insert(0.1f, transform.DOScale(Vector3.Scale(new Vector3(1.05f, 0.975f, 1f), origScale), 0.1f).SetEase(Ease.InOutSine));
		_animSequence.Insert(0.2f, transform.DOScale(Vector3.Scale(Vector3.one, origScale), 0.1f).SetEase(Ease.InSine));
		_animSequence.Play();
		
		// Raised after the new sprite and color are in place, so listeners read the updated
		// secondaryState.
		if (EyesCropChangedEvent != null)
			EyesCropChangedEvent.Invoke(this);
	}
	
	private void OnAnimationComplete()
	{
		// Re-enables grabbing after the wobble only while the crop is not done.
		if (worldObject.playerData.state < 2)
			canInteract = true;
	}
	
	
	// ----------------------------------------------
	// Destroy
	// ----------------------------------------------
	protected override void Destructor()
	{
		TweenUtils.KillSequence(_animSequence, false, true);
	}
}
