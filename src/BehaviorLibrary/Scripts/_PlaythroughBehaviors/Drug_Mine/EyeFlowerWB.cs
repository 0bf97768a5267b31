/*
 * Runs an eye flower that blinks on a timed pattern, shrinks into hiding when the player moves
 * near it while its eye is open, and grows back once the player is more than 3 units away. Update
 * drives this from the _closed and _hidden flags and does nothing while _animating is set; the
 * hide and show tween completion callbacks clear that flag. Vending the item from the linked
 * vendor stores state 1 (plucked), which shows the plucked sprite and stops Update from then on,
 * including after a reload.
 */
using DG.Tweening;
using UnityEngine;
public class EyeFlowerWB : WorldBehavior
{
	// Constants.
	private const string GRAB_ANIM_TRIGGER = "grab";
	
	// Public.
	public ItemVendorWB itemVendor;
	public Sprite openSprite;
	public Sprite closedSprite;
	public Sprite hiddenSprite;
	public Sprite pluckedSprite;
	/// <summary>
	/// Comma-separated durations in seconds, parsed in OnStart; each entry is how long the current
	/// open or closed phase lasts before the next toggle.
	/// </summary>
	public string blinkPattern;
	public SoundEmitter sfxOpenEmitter;
	public SoundEmitter sfxCloseEmitter;
	public SoundEmitter sfxShrinkEmitter;
	public SoundEmitter sfxGrowEmitter;
	
	private float[] _pattern;
	private float _blinkTimestamp;
	private int _patternIndex;
	/// <summary>
	/// True while the eye sprite is closed; a closed eye cannot trigger hiding.
	/// </summary>
	private bool _closed;
	private bool _hidden;
	private bool _animating;
	/// <summary>
	/// Player position from the last completed Update, compared with the current one so that only a
	/// player who is moving makes the flower hide.
	/// </summary>
	private Vector3 _previousPlayerPos;
	/// <summary>
	/// Single tween slot shared by the blink, hide and show animations, so starting one stops
	/// whichever was running.
	/// </summary>
	private Sequence _animSequence;
	
	
	// ----------------------------------------------
	// Init
	// ----------------------------------------------
	protected override void OnStart()
	{
		_pattern = StringUtils.ParseFloatValue(blinkPattern.Split(','));
		_blinkTimestamp = Game.Session.Lifetime(true);
		_previousPlayerPos = Game.Session.playerAvatar.character.transform.position;
		
		// State 1 is the persisted plucked state, restored here without animation.
		if (worldObject.playerData.state == 1)
		{
			worldObject.spriteRenderer.sprite = pluckedSprite;
			canInteract = false;
		}
		
		itemVendor.ItemVendingEvent += OnItemVending;
	}
	
	private void Update()
	{
		// Plucked flowers stay still, and nothing new starts while a hide or show tween is still
		// running.
		if (worldObject.playerData.state == 1 || _animating)
			return;
		
		if (!_hidden)
		{
			// Check if it's blinking time.
			if (Game.Session.Lifetime(true) - _blinkTimestamp >= _pattern[_patternIndex])
			{
				_blinkTimestamp = Game.Session.Lifetime(true);
				// MathUtils.Wrap keeps the index inside 0..Length-1 so the pattern repeats.
				_patternIndex = MathUtils.Wrap(_patternIndex + 1, 0, _pattern.Length - 1);
				_closed = !_closed;
				
				if (!_closed)
				{
					worldObject.spriteRenderer.sprite = openSprite;
					sfxOpenEmitter.EmitSound();
				}
				else
				{
					worldObject.spriteRenderer.sprite = closedSprite;
					sfxCloseEmitter.EmitSound();
				}
				
				// The running sequence is stopped first so the new squash-and-stretch does not
				// fight an older tween over the scale.
				TweenUtils.KillSequence(_animSequence, false, true);
				
				_animSequence = DOTween.Sequence();
				// Scales are multiples of origScale, so the blink wobble of about 0.3 s always
				// settles back at the object's own size.
				_animSequence.Insert(0f, transform.DOScale(Vector3.Scale(new Vector3(0.95f, 1.1f, 1f), origScale), 0.1f).SetEase(Ease.OutSine));
				_animSequence.Insert(0.1f, transform.DOScale(Vector3.Scale(new Vector3(1.05f, 0.975f, 1f), origScale), 0.1f).SetEase(Ease.InOutSine));
				_animSequence.Insert(0.2f, transform.DOScale(Vector3.Scale(Vector3.one, origScale), 0.1f).SetEase(Ease.InSine));
				_animSequence.Play();
			}
			
			// Check if can hide.
			if (!_closed && Vector3.Distance(transform.position, Game.Session.playerAvatar.character.transform.position) <= 3f
				&& Game.Session.playerAvatar.character.transform.position != _previousPlayerPos)
			{
				_hidden = true;
				_animating = true;
				// Interaction stays off until OnShowAnimationComplete turns it back on.
				canInteract = false;
				
				TweenUtils.KillSequence(_animSequence, false, true);
				_animSequence = DOTween.Sequence().OnComplete(OnHideAnimationComplete);
				_animSequence.Insert(0f, transform.DOScale(Vector3.Scale(new Vector3(0.75f, 1.2f, 1f), origScale), 0.1f).SetEase(Ease.OutSine));
				_animSequence.Insert(0.1f, transform.DOScale(Vector3.Scale(new Vector3(0.375f, 1.25f, 1f), origScale), 0.1f).SetEase(Ease.InOutSine));
				// By 0.3 s the flower is squashed to 0.25 x 0.1 of its size, and at 0.31 s
				// SwapSpriteToHidden swaps the sprite and resets the scale before the hidden
				// sprite bounces in.
				_animSequence.Insert(0.2f, transform.DOScale(Vector3.Scale(new Vector3(0.25f, 0.1f, 1f), origScale), 0.1f).SetEase(Ease.InSine));
				_animSequence.InsertCallback(0.31f, SwapSpriteToHidden);
				_animSequence.Insert(0.32f, transform.DOScale(Vector3.Scale(new Vector3(1.2f, 0.9f, 1f), origScale), 0.08f).SetEase(Ease.OutSine));
				_animSequence.Insert(0.4f, transform.DOScale(Vector3.Scale(new Vector3(0.95f, 1.1f, 1f), origScale), 0.1f).SetEase(Ease.InOutSine));
				_animSequence.Insert(0.5f, transform.DOScale(Vector3.Scale(Vector3.one, origScale), 0.1f).SetEase(Ease.InSine));
				_animSequence.Play();
				
				sfxShrinkEmitter.EmitSound();
			}
		}
		else
		{
			// Check if can show.
			if (Vector3.Distance(transform.position, Game.Session.playerAvatar.character.transform.position) > 3f)
			{
				_animating = true;
				
				TweenUtils.KillSequence(_animSequence, false, true);
				_animSequence = DOTween.Sequence().OnComplete(OnShowAnimationComplete);
				_animSequence.Insert(0f, transform.DOScale(Vector3.Scale(new Vector3(0.9f, 1.25f, 1f), origScale), 0.1f).SetEase(Ease.OutSine));
				_animSequence.Insert(0.1f, transform.DOScale(Vector3.Scale(new Vector3(1.125f, 0.95f, 1f), origScale), 0.1f).SetEase(Ease.InOutSine));
				_animSequence.Insert(0.2f, transform.DOScale(Vector3.Scale(Vector3.one, origScale), 0.1f).SetEase(Ease.InSine));
				// At 0.31 s the sprite becomes the open eye at the squashed 0.25 x 0.1 scale, then
				// it stretches and settles with an OutBack overshoot by 0.6 s.
				_animSequence.InsertCallback(0.31f, SwapSpriteToOpen);
				_animSequence.Insert(0.32f, transform.DOScale(Vector3.Scale(new Vector3(0.375f, 1.25f, 1f), origScale), 0.13f).SetEase(Ease.OutSine));
				_animSequence.Insert(0.45f, transform.DOScale(Vector3.Scale(Vector3.one, origScale), 0.15f).SetEase(Ease.OutBack));
				_animSequence.Play();
			}
		}
		
		// Only reached when Update did not return early, so this is the position from the last
		// frame the flower was active.
		_previousPlayerPos = Game.Session.playerAvatar.character.transform.position;
	}
	
	private void SwapSpriteToHidden()
	{
		worldObject.spriteRenderer.sprite = hiddenSprite;
		// Resets the squashed scale so the hidden sprite starts its bounce from full size.
		transform.localScale = origScale;
	}
	
	private void SwapSpriteToOpen()
	{
		worldObject.spriteRenderer.sprite = openSprite;
		// Matches the scale the hide animation ended on, so the open eye appears to grow out of
		// the same small shape.
		transform.localScale = Vector3.Scale(new Vector3(0.25f, 0.1f, 1f), origScale);
		sfxGrowEmitter.EmitSound();
	}
	
	
	// ----------------------------------------------
	// Events
	// ----------------------------------------------
	private void OnHideAnimationComplete()
	{
		_animating = false;
	}
	
	/// <summary>
	/// Restarts the blink cycle from the first pattern entry with the eye open, as on a fresh
	/// start.
	/// </summary>
	private void OnShowAnimationComplete()
	{
		_hidden = false;
		_animating = false;
		canInteract = true;
		_blinkTimestamp = Game.Session.Lifetime(true);
		_patternIndex = 0;
		_closed = false;
	}
	
	private void OnItemVending()
	{
		// Persisting state 1 makes OnStart show the plucked sprite on later loads and makes Update
		// return early at once.
		worldObject.playerData.UpdateState(1, transform.position);
		worldObject.spriteRenderer.sprite = pluckedSprite;
		canInteract = false;
	}
	
	
	// ----------------------------------------------
	// Destroy
	// ----------------------------------------------
	protected override void Destructor()
	{
		TweenUtils.KillSequence(_animSequence, false, true);
		itemVendor.ItemVendingEvent -= OnItemVending;
	}
}
