/*
 * Plays a building's door animation when a character enters or leaves it, swapping the door sprite
 * between openSprite and its starting sprite and squashing and stretching the building's scale
 * around building.origScale. Each direction runs as two chained DOTween sequences kept in the
 * shared sequence field. The first sequence's OnComplete starts the second, and the second's
 * OnComplete leads to AnimationComplete. AnimationHalfComplete is called as the second step
 * begins. On entry the character walks up, shrinks and fades out at the door; on exit it starts
 * hidden there and walks out.
 */
using UnityEngine;
using DG.Tweening;

public class BuildingWBAniSpriteChange : BuildingWBAni
{
	public WorldObject door;

	public Sprite openSprite;

	/// <summary>
	/// Fraction of origScale used for squash and stretch; with 0.2 the first squash targets x 1.2,
	/// y 0.9 (1 + b, 1 - b*0.5) times origScale.
	/// </summary>
	public float bounceFactor;

	/// <summary>
	/// Captured in OnStart and put back by DoorSpriteClose, so the door closes to the sprite it had
	/// in the scene.
	/// </summary>
	private Sprite _origDoorSprite;
	
	protected override void OnAwake()
	{
		
	}
	
	protected override void OnStart()
	{
		_origDoorSprite = this.door.spriteRenderer.sprite;
	}
	
	protected override void EnterAnimation()
	{
		TweenUtils.KillSequence(this.sequence, false, true);
		this.DoorSpriteOpen();
		// Three 0.15 s scale tweens at 0, 0.15 and 0.3 s form a 0.45 s bounce; with bounceFactor
		// 0.2 the building goes wide (1.2, 0.9), then tall (0.95, 1.1), then back to origScale,
		// after which EnterDoorOpened runs.
		this.sequence = DOTween.Sequence().OnComplete(new TweenCallback(this.EnterDoorOpened));
		this.sequence.Insert(0f, DOTween.To(() => base.transform.localScale, delegate(Vector3 x)
		{
			base.transform.localScale = x;
		}, Vector3.Scale(new Vector3(1f + this.bounceFactor, 1f - this.bounceFactor * 0.5f, 1f), this.building.origScale), 0.15f).SetEase(Ease.OutSine));
		this.sequence.Insert(0.15f, DOTween.To(() => base.transform.localScale, delegate(Vector3 x)
		{
			base.transform.localScale = x;
		}, Vector3.Scale(new Vector3(1f - this.bounceFactor * 0.25f, 1f + this.bounceFactor * 0.5f, 1f), this.building.origScale), 0.15f).SetEase(Ease.InOutSine));
		this.sequence.Insert(0.3f, DOTween.To(() => base.transform.localScale, delegate(Vector3 x)
		{
			base.transform.localScale = x;
		}, Vector3.Scale(Vector3.one, this.building.origScale), 0.15f).SetEase(Ease.InSine));
		this.sequence.Play<Sequence>();
	}
	
	protected override void EnterDoorOpened()
	{
		TweenUtils.KillSequence(this.sequence, false, true);
		// The walk-in sequence is built only when a character is set; AnimationHalfComplete runs
		// either way.
		if (this.character != null)
		{
			this.character.sortOrder = this.building.worldObject.sortOrder + 1;
			this.character.sortOrderLocked = true;
			this.character.AnimationBool("walk", true, null);
			this.sequence = DOTween.Sequence().OnComplete(new TweenCallback(this.EnterDoorClosed));
			// From 0.1 s over 0.5 s the character moves 0.2 units above the building's origin and
			// shrinks to 65%; the fade from 0.5 to 0.6 s hides it as it arrives.
			this.sequence.Insert(0.1f, DOTween.To(() => this.character.transform.position, delegate(Vector3 x)
			{
				this.character.transform.position = x;
			}, this.transform.position + Vector3.up * 0.2f, 0.5f).SetEase(Ease.InSine));
			this.sequence.Insert(0.1f, DOTween.To(() => this.character.transform.localScale, delegate(Vector3 x)
			{
				this.character.transform.localScale = x;
			}, new Vector3(this.character.transform.localScale.x * 0.65f, this.character.transform.localScale.y * 0.65f, 1f), 0.5f).SetEase(Ease.InCubic));
			this.sequence.Insert(0.5f, DOTween.To(() => this.character.alpha, delegate(float x)
			{
				this.character.alpha = x;
			}, 0f, 0.1f).SetEase(Ease.Linear));
			// The door closes at 0.85 s with a tall-then-wide bounce, the reverse of the opening
			// one; the sequence ends at 1.3 s and calls EnterDoorClosed.
			this.sequence.InsertCallback(0.85f, new TweenCallback(this.DoorSpriteClose));
			this.sequence.Insert(0.85f, DOTween.To(() => base.transform.localScale, delegate(Vector3 x)
			{
				base.transform.localScale = x;
			}, Vector3.Scale(new Vector3(1f - this.bounceFactor * 0.5f, 1f + this.bounceFactor, 1f), this.building.origScale), 0.15f).SetEase(Ease.OutSine));
			this.sequence.Insert(1f, DOTween.To(() => base.transform.localScale, delegate(Vector3 x)
			{
				base.transform.localScale = x;
			}, Vector3.Scale(new Vector3(1f + this.bounceFactor * 0.5f, 1f - this.bounceFactor * 0.25f, 1f), this.building.origScale), 0.15f).SetEase(Ease.InOutSine));
			this.sequence.Insert(1.15f, DOTween.To(() => base.transform.localScale, delegate(Vector3 x)
			{
				base.transform.localScale = x;
			}, Vector3.Scale(Vector3.one, this.building.origScale), 0.15f).SetEase(Ease.InSine));
			this.sequence.Play<Sequence>();
		}
		this.AnimationHalfComplete();
	}
	
	private void EnterDoorClosed()
	{
		this.character.AnimationBool("walk", false, null);
		this.character.sortOrderLocked = false;
		this.AnimationComplete();
	}
	
	private void DoorSpriteClose()
	{
		this.door.spriteRenderer.sprite = this._origDoorSprite;
		this.PlayDoorCloseSound();
	}
	
	private void DoorSpriteOpen()
	{
		this.door.spriteRenderer.sprite = this.openSprite;
		this.PlayDoorOpenSound();
	}
	
	protected override void ExitAnimation()
	{
		TweenUtils.KillSequence(this.sequence, false, true);
		// Unlike the enter path, the character is used here without a null check, so it must be
		// assigned first.
		this.character.sortOrder = this.building.worldObject.sortOrder + 1;
		this.character.sortOrderLocked = true;
		this.character.AnimationBool("walk", true, null);
		float delay = 0f;
		// The player's own avatar waits 0.5 s before the door opens; every later time in this
		// sequence is offset by delay.
		if (this.character == Game.Session.playerAvatar.character)
		{
			delay = 0.5f;
		}
		// Sets the character where the enter sequence leaves one: transparent, at 65% scale, 0.2
		// units above the building.
		this.character.alpha = 0f;
		this.character.transform.localScale = new Vector3(this.character.transform.localScale.x * 0.65f, this.character.transform.localScale.y * 0.65f, 1f);
		this.character.transform.position = this.transform.position + Vector3.up * 0.2f;
		this.sequence = DOTween.Sequence().OnComplete(new TweenCallback(this.ExitDoorOpened));
		this.sequence.InsertCallback(delay, new TweenCallback(this.DoorSpriteOpen));
		// From delay + 0.25 s the character walks to 0.25 units below the building, grows to unit
		// scale and fades in; the sequence ends at delay + 0.75 s and calls ExitDoorOpened.
		this.sequence.Insert(delay + 0.25f, DOTween.To(() => this.character.transform.position, delegate(Vector3 x)
		{
			this.character.transform.position = x;
		}, this.transform.position + Vector3.down * 0.25f, 0.5f).SetEase(Ease.OutSine));
		this.sequence.Insert(delay + 0.25f, DOTween.To(() => this.character.transform.localScale, delegate(Vector3 x)
		{
			this.character.transform.localScale = x;
		}, Vector3.one, 0.5f).SetEase(Ease.OutCubic));
		this.sequence.Insert(delay + 0.25f, DOTween.To(() => this.character.alpha, delegate(float x)
		{
			this.character.alpha = x;
		}, 1f, 0.1f).SetEase(Ease.Linear));
		this.sequence.Insert(delay, DOTween.To(() => base.transform.localScale, delegate(Vector3 x)
		{
			base.transform.localScale = x;
		}, Vector3.Scale(new Vector3(1f + this.bounceFactor, 1f - this.bounceFactor * 0.5f, 1f), this.building.origScale), 0.15f).SetEase(Ease.OutSine));
		this.sequence.Insert(delay + 0.15f, DOTween.To(() => base.transform.localScale, delegate(Vector3 x)
		{
			base.transform.localScale = x;
		}, Vector3.Scale(new Vector3(1f - this.bounceFactor * 0.25f, 1f + this.bounceFactor * 0.5f, 1f), this.building.origScale), 0.15f).SetEase(Ease.InOutSine));
		this.sequence.Insert(delay + 0.3f, DOTween.To(() => base.transform.localScale, delegate(Vector3 x)
		{
			base.transform.localScale = x;
		}, Vector3.Scale(Vector3.one, this.building.origScale), 0.15f).SetEase(Ease.InSine));
		this.sequence.Play<Sequence>();
	}
	
	protected override void ExitDoorOpened()
	{
		// Stops walking, unlocks sorting and closes the door at 0.35 s with the tall-then-wide
		// bounce; AnimationHalfComplete is reported at once, and ExitDoorClosed follows at 0.8 s.
		TweenUtils.KillSequence(this.sequence, false, true);
		this.character.AnimationBool("walk", false, null);
		this.character.sortOrderLocked = false;
		this.sequence = DOTween.Sequence().OnComplete(new TweenCallback(this.ExitDoorClosed));
		this.sequence.InsertCallback(0.35f, new TweenCallback(this.DoorSpriteClose));
		this.sequence.Insert(0.35f, DOTween.To(() => base.transform.localScale, delegate(Vector3 x)
		{
			base.transform.localScale = x;
		}, Vector3.Scale(new Vector3(1f - this.bounceFactor * 0.5f, 1f + this.bounceFactor, 1f), this.building.origScale), 0.15f).SetEase(Ease.OutSine));
		this.sequence.Insert(0.5f, DOTween.To(() => base.transform.localScale, delegate(Vector3 x)
		{
			base.transform.localScale = x;
		}, Vector3.Scale(new Vector3(1f + this.bounceFactor * 0.5f, 1f - this.bounceFactor * 0.25f, 1f), this.building.origScale), 0.15f).SetEase(Ease.InOutSine));
		this.sequence.Insert(0.65f, DOTween.To(() => base.transform.localScale, delegate(Vector3 x)
		{
			base.transform.localScale = x;
		}, Vector3.Scale(Vector3.one, this.building.origScale), 0.15f).SetEase(Ease.InSine));
		this.sequence.Play<Sequence>();
		this.AnimationHalfComplete();
	}
	
	private void ExitDoorClosed()
	{
		this.AnimationComplete();
	}
}
