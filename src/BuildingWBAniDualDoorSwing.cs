/*
 * Animates a character entering and leaving a building through a pair of doors. Each door's swing
 * is faked by tweening its localScale.x from 1 to a negative value and back. Entry runs
 * EnterAnimation, then EnterDoorOpened from that sequence's OnComplete, then EnterDoorClosed. Exit
 * runs ExitAnimation, ExitDoorOpened and ExitDoorClosed the same way, and each stage kills and
 * replaces the shared sequence field. The two sort flags hand work to OnUpdate, which swaps the
 * doors' childSortIndex when the left door's scale crosses zero, while each stage also squashes
 * and stretches the building around its origScale.
 */
using DG.Tweening;
using UnityEngine;

public class BuildingWBAniDualDoorSwing : BuildingWBAni
{
	public WorldObject leftDoor;

	public WorldObject rightDoor;

	/// <summary>
	/// Used only when greater than zero; otherwise the doors take 0.5 seconds to open or close.
	/// </summary>
	public float doorDurationOverride;

	/// <summary>
	/// Target localScale.x of each door when open. Any nonzero value replaces the default -0.75, so
	/// a negative value mirrors the door and a positive one only narrows it.
	/// </summary>
	public float doorAngleOverride;

	/// <summary>
	/// Amount of squash and stretch on the building; zero keeps it at origScale throughout. With
	/// 0.1, entry scales it to (1.1, 0.95), then (0.975, 1.05), then back to 1 times origScale.
	/// </summary>
	public float bounceFactor;

	/// <summary>
	/// Sort indices captured in OnAwake so every stage can put the doors back after raising them
	/// above the character.
	/// </summary>
	private int _origLeftDoorSortIndex;

	private int _origRightDoorSortIndex;

	/// <summary>
	/// Set while the doors close after entry; OnUpdate clears it once the doors have swung back
	/// past zero.
	/// </summary>
	private bool _sortDoorOnTop;

	/// <summary>
	/// Set while the doors open on exit; OnUpdate clears it once their swing passes zero.
	/// </summary>
	private bool _sortDoorOnBottom;

	private float _doorDuration;

	private float _doorAngle;

	protected override void OnAwake()
	{
		this._origLeftDoorSortIndex = this.leftDoor.childSortIndex;
		this._origRightDoorSortIndex = this.rightDoor.childSortIndex;
		this._sortDoorOnTop = false;
		this._sortDoorOnBottom = false;
		this._doorDuration = 0.5f;
		if (this.doorDurationOverride > 0f)
		{
			this._doorDuration = this.doorDurationOverride;
		}
		this._doorAngle = -0.75f;
		if (this.doorAngleOverride != 0f)
		{
			this._doorAngle = this.doorAngleOverride;
		}
	}

	protected override void OnStart()
	{
	}

	protected override void OnUpdate()
	{
		// With the default angle the closing doors start at -0.75, so this fires when they cross
		// zero on the way to 1. From then on they draw above every part of the character, hiding
		// it inside. Only the left door is checked because both doors are tweened with identical
		// timing.
		if (this._sortDoorOnTop && this.leftDoor.transform.localScale.x >= 0f)
		{
			this._sortDoorOnTop = false;
			this.leftDoor.childSortIndex = this.character.greatestPartSortIndex + 1;
			this.rightDoor.childSortIndex = this.character.greatestPartSortIndex + 1;
		}
		else
		{
			// On exit the doors begin sorted above the character. Once their opening swing passes
			// zero they return to their original indices, so the character stepping out is drawn
			// in front.
			if (this._sortDoorOnBottom && this.leftDoor.transform.localScale.x <= 0f)
			{
				this._sortDoorOnBottom = false;
				this.leftDoor.childSortIndex = this._origLeftDoorSortIndex;
				this.rightDoor.childSortIndex = this._origRightDoorSortIndex;
			}
		}
	}

	protected override void EnterAnimation()
	{
		// Stops any sequence still running so two sequences never drive the same transforms.
		TweenUtils.KillSequence(this.sequence, false, true);
		// When the doors finish opening, OnComplete moves on to the walking-in stage.
		this.sequence = DOTween.Sequence().OnComplete(new TweenCallback(this.EnterDoorOpened));
		this.sequence.Insert(0f, DOTween.To(() => this.leftDoor.transform.localScale, delegate(Vector3 x)
		{
			this.leftDoor.transform.localScale = x;
		}, new Vector3(this._doorAngle, 1f, 1f), this._doorDuration).SetEase(Ease.OutCubic));
		this.sequence.Insert(0f, DOTween.To(() => this.rightDoor.transform.localScale, delegate(Vector3 x)
		{
			this.rightDoor.transform.localScale = x;
		}, new Vector3(this._doorAngle, 1f, 1f), this._doorDuration).SetEase(Ease.OutCubic));
		// Three 0.15 second steps at 0, 0.15 and 0.3 make a 0.45 second squash, stretch and settle
		// of the building, independent of the door duration.
		this.sequence.Insert(0f, DOTween.To(() => base.transform.localScale, delegate(Vector3 x)
		{
			base.transform.localScale = x;
		}, Vector3.Scale(new Vector3(1f + this.bounceFactor, 1f - this.bounceFactor * 0.5f, 1f), this.building.origScale), 0.15f).SetEase(Ease.OutSine));
		this.sequence.Insert(0.15f, DOTween.To(() => base.transform.localScale, delegate(Vector3 x)
		{
			base.transform.localScale = x;
		}, Vector3.Scale(new Vector3(1f - this.bounceFactor * 0.25f, 1f + this.bounceFactor * 0.5f, 1f), this.building.origScale), 0.15f).SetEase(Ease.InOutSine));
		this.sequence.Insert(0.3f, DOTween.To(() => this.transform.localScale, delegate(Vector3 x)
		{
			this.transform.localScale = x;
		}, Vector3.Scale(Vector3.one, this.building.origScale), 0.15f).SetEase(Ease.InSine));
		this.sequence.Play<Sequence>();
		this.PlayDoorOpenSound();
	}

	protected override void EnterDoorOpened()
	{
		TweenUtils.KillSequence(this.sequence, false, true);
		// Without a character no closing sequence is built, so only AnimationHalfComplete runs and
		// EnterDoorClosed is not reached from here.
		if (this.character != null)
		{
			// Drawn one above the building and locked, so the character stays in front of the
			// building while it walks in.
			this.character.sortOrder = this.building.worldObject.sortOrder + 1;
			this.character.sortOrderLocked = true;
			this.character.AnimationBool("walk", true, null);
			this._sortDoorOnTop = true;
			this.sequence = DOTween.Sequence().OnComplete(new TweenCallback(this.EnterDoorClosed));
			this.sequence.Insert(0.1f, DOTween.To(() => this.leftDoor.transform.localScale, delegate(Vector3 x)
			{
				this.leftDoor.transform.localScale = x;
			}, Vector3.one, this._doorDuration).SetEase(Ease.InCubic));
			this.sequence.Insert(0.1f, DOTween.To(() => this.rightDoor.transform.localScale, delegate(Vector3 x)
			{
				this.rightDoor.transform.localScale = x;
			}, Vector3.one, this._doorDuration).SetEase(Ease.InCubic));
			// Over 0.5 seconds the character moves to 0.2 units above the building and shrinks to
			// 65 percent of its scale at this moment, e.g. (1, 1) becomes (0.65, 0.65). It then
			// fades out between 0.5 and 0.6 seconds.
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
			// The landing bounce reverses the entry shape, stretching tall first, and ends at 1.0
			// second. The sequence lasts until this or until the door close at 0.1 plus the door
			// duration, whichever is later.
			this.sequence.Insert(0.55f, DOTween.To(() => this.transform.localScale, delegate(Vector3 x)
			{
				this.transform.localScale = x;
			}, Vector3.Scale(new Vector3(1f - this.bounceFactor * 0.5f, 1f + this.bounceFactor, 1f), this.building.origScale), 0.15f).SetEase(Ease.OutSine));
			this.sequence.Insert(0.7f, DOTween.To(() => this.transform.localScale, delegate(Vector3 x)
			{
				this.transform.localScale = x;
			}, Vector3.Scale(new Vector3(1f + this.bounceFactor * 0.5f, 1f - this.bounceFactor * 0.25f, 1f), this.building.origScale), 0.15f).SetEase(Ease.InOutSine));
			this.sequence.Insert(0.85f, DOTween.To(() => this.transform.localScale, delegate(Vector3 x)
			{
				this.transform.localScale = x;
			}, Vector3.Scale(Vector3.one, this.building.origScale), 0.15f).SetEase(Ease.InSine));
			this.sequence.InsertCallback(0.1f, new TweenCallback(this.PlayDoorCloseSound));
			this.sequence.Play<Sequence>();
		}
		// Called right after the closing sequence starts, before it finishes.
		this.AnimationHalfComplete();
	}

	private void EnterDoorClosed()
	{
		// Clears the flag and restores the indices in case OnUpdate raised the doors, so the next
		// animation starts from the stored order.
		this._sortDoorOnTop = false;
		this.leftDoor.childSortIndex = this._origLeftDoorSortIndex;
		this.rightDoor.childSortIndex = this._origRightDoorSortIndex;
		this.character.AnimationBool("walk", false, null);
		this.character.sortOrderLocked = false;
		this.AnimationComplete();
	}

	protected override void ExitAnimation()
	{
		TweenUtils.KillSequence(this.sequence, false, true);
		// The character begins inside: sorted above the building, invisible, at 65 percent scale
		// and 0.2 units above the building, matching where entry leaves it.
		this.character.sortOrder = this.building.worldObject.sortOrder + 1;
		this.character.sortOrderLocked = true;
		this.character.AnimationBool("walk", true, null);
		// The doors start above every character part, so the hidden character stays covered until
		// OnUpdate lowers them mid-swing.
		this.leftDoor.childSortIndex = this.character.greatestPartSortIndex + 1;
		this.rightDoor.childSortIndex = this.character.greatestPartSortIndex + 1;
		this._sortDoorOnBottom = true;
		float delay = 0f;
		// The player's own avatar waits 0.5 seconds before the doors open; other characters start
		// at once.
		if (this.character == Game.Session.playerAvatar.character)
		{
			delay = 0.5f;
		}
		this.character.alpha = 0f;
		this.character.transform.localScale = new Vector3(this.character.transform.localScale.x * 0.65f, this.character.transform.localScale.y * 0.65f, 1f);
		this.character.transform.position = this.transform.position + Vector3.up * 0.2f;
		this.sequence = DOTween.Sequence().OnComplete(new TweenCallback(this.ExitDoorOpened));
		this.sequence.Insert(delay, DOTween.To(() => this.leftDoor.transform.localScale, delegate(Vector3 x)
		{
			this.leftDoor.transform.localScale = x;
		}, new Vector3(this._doorAngle, 1f, 1f), this._doorDuration).SetEase(Ease.OutCubic));
		this.sequence.Insert(delay, DOTween.To(() => this.rightDoor.transform.localScale, delegate(Vector3 x)
		{
			this.rightDoor.transform.localScale = x;
		}, new Vector3(this._doorAngle, 1f, 1f), this._doorDuration).SetEase(Ease.OutCubic));
		// The walk-out starts 0.5 seconds before the doors finish opening. With the default 0.5
		// duration it starts with the doors, and with a 1.0 duration it waits 0.5 seconds; either
		// way it ends when the doors are fully open. The character moves to 0.25 units below the
		// building, grows to scale one and fades in over the first 0.1 seconds.
		this.sequence.Insert(delay + (this._doorDuration - 0.5f), DOTween.To(() => this.character.transform.position, delegate(Vector3 x)
		{
			this.character.transform.position = x;
		}, this.transform.position + Vector3.down * 0.25f, 0.5f).SetEase(Ease.OutSine));
		this.sequence.Insert(delay + (this._doorDuration - 0.5f), DOTween.To(() => this.character.transform.localScale, delegate(Vector3 x)
		{
			this.character.transform.localScale = x;
		}, Vector3.one, 0.5f).SetEase(Ease.OutCubic));
		this.sequence.Insert(delay + (this._doorDuration - 0.5f), DOTween.To(() => this.character.alpha, delegate(float x)
		{
			this.character.alpha = x;
		}, 1f, 0.1f).SetEase(Ease.Linear));
		this.sequence.Insert(delay, DOTween.To(() => this.transform.localScale, delegate(Vector3 x)
		{
			this.transform.localScale = x;
		}, Vector3.Scale(new Vector3(1f + this.bounceFactor, 1f - this.bounceFactor * 0.5f, 1f), this.building.origScale), 0.15f).SetEase(Ease.OutSine));
		this.sequence.Insert(delay + 0.15f, DOTween.To(() => this.transform.localScale, delegate(Vector3 x)
		{
			this.transform.localScale = x;
		}, Vector3.Scale(new Vector3(1f - this.bounceFactor * 0.25f, 1f + this.bounceFactor * 0.5f, 1f), this.building.origScale), 0.15f).SetEase(Ease.InOutSine));
		this.sequence.Insert(delay + 0.3f, DOTween.To(() => this.transform.localScale, delegate(Vector3 x)
		{
			this.transform.localScale = x;
		}, Vector3.Scale(Vector3.one, this.building.origScale), 0.15f).SetEase(Ease.InSine));
		this.sequence.InsertCallback(delay, new TweenCallback(this.PlayDoorOpenSound));
		this.sequence.Play<Sequence>();
	}

	protected override void ExitDoorOpened()
	{
		// Sort order and door indices are restored before closing, because the character is
		// already outside and in front of the building.
		TweenUtils.KillSequence(this.sequence, false, true);
		this.character.AnimationBool("walk", false, null);
		this.character.sortOrderLocked = false;
		this._sortDoorOnBottom = false;
		this.leftDoor.childSortIndex = this._origLeftDoorSortIndex;
		this.rightDoor.childSortIndex = this._origRightDoorSortIndex;
		this.sequence = DOTween.Sequence().OnComplete(new TweenCallback(this.ExitDoorClosed));
		this.sequence.Insert(0.1f, DOTween.To(() => this.leftDoor.transform.localScale, delegate(Vector3 x)
		{
			this.leftDoor.transform.localScale = x;
		}, Vector3.one, this._doorDuration).SetEase(Ease.InCubic));
		this.sequence.Insert(0.1f, DOTween.To(() => this.rightDoor.transform.localScale, delegate(Vector3 x)
		{
			this.rightDoor.transform.localScale = x;
		}, Vector3.one, this._doorDuration).SetEase(Ease.InCubic));
		this.sequence.Insert(0.55f, DOTween.To(() => this.transform.localScale, delegate(Vector3 x)
		{
			this.transform.localScale = x;
		}, Vector3.Scale(new Vector3(1f - this.bounceFactor * 0.5f, 1f + this.bounceFactor, 1f), this.building.origScale), 0.15f).SetEase(Ease.OutSine));
		this.sequence.Insert(0.7f, DOTween.To(() => this.transform.localScale, delegate(Vector3 x)
		{
			this.transform.localScale = x;
		}, Vector3.Scale(new Vector3(1f + this.bounceFactor * 0.5f, 1f - this.bounceFactor * 0.25f, 1f), this.building.origScale), 0.15f).SetEase(Ease.InOutSine));
		this.sequence.Insert(0.85f, DOTween.To(() => this.transform.localScale, delegate(Vector3 x)
		{
			this.transform.localScale = x;
		}, Vector3.Scale(Vector3.one, this.building.origScale), 0.15f).SetEase(Ease.InSine));
		this.sequence.InsertCallback(0.1f, new TweenCallback(this.PlayDoorCloseSound));
		this.sequence.Play<Sequence>();
		// Reported as soon as the doors start closing; AnimationComplete follows when the sequence
		// ends.
		this.AnimationHalfComplete();
	}

	private void ExitDoorClosed()
	{
		this.AnimationComplete();
	}
}
