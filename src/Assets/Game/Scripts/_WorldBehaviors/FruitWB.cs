/*
 * Drives fruit that hangs on a tree, drops as a collectable when the tree shakes, and can regrow
 * after a delay. worldObject.playerData.state records the phase: 0 on the tree, 1 dropped and
 * still on the ground, 2 collected. OnStart restores the look for the saved phase and subscribes
 * to the tree's shake and the clock's minute tick. OnTreeShake spawns and animates the
 * collectable, OnCollected moves to state 2, and Update polls CheckRegrowth to return to state 0.
 * An optional ItemTimeSwapWB changes which item the fruit is, depending on the time of day.
 */
using UnityEngine;
using DG.Tweening;

public class FruitWB : WorldBehavior 
{
	public ItemDefinition itemDefinition;
	public ItemTimeSwapWB itemTimeSwap;
	public TreeWB tree;
	public Vector2 dropPosition;
	public Vector2 dropPositionVariance;
	public bool stayOnGround;
	public bool regrowth;
	public int regrowthClockMins;
	public bool isSecret;
	public ParticleEmitter2D secretEmitterPrefab;

	private SpriteRenderer _spriteRenderer;
	private Vector3 _origScale;
	private float _regrowthDuration;
	private float _collectedTimestamp;
	private ParticleEmitter2D _secretEmitter;
	private CollectableWB _collectable;
	private Sequence _dropSequence;
	private Sequence _regrowSequence;

	protected override void OnStart() 
	{
		_spriteRenderer = GetComponent<SpriteRenderer> ();
		_origScale = transform.localScale;
		// Scales regrowthClockMins into the units of Game.Session.Lifetime(true). For example, 40
		// gives 10.
		_regrowthDuration = regrowthClockMins * 0.25f;
		canInteract = false;

		CheckTimeSwap ();

		if (isSecret) worldObject.childSortIndex = 1;
		else if (itemDefinition != null && itemTimeSwap == null) tree.worldObject.displayName = itemDefinition.itemName + " Tree";

		// Unless stayOnGround is set, the saved phase is reset to 0 on every start, so only
		// stayOnGround fruit comes back as dropped or collected.
		if (!stayOnGround) worldObject.playerData.UpdateState (0, transform.position);

		switch (worldObject.playerData.state) 
		{
		case 0:
			if (tree.leaves != null && isSecret && secretEmitterPrefab != null)
			{
				_secretEmitter = Instantiate<ParticleEmitter2D> (secretEmitterPrefab);
				_secretEmitter.worldObject.AttachToParent (tree.worldObject, 0);
				_secretEmitter.worldObject.childSortIndex = tree.leaves.childSortIndex + 1;
				_secretEmitter.transform.localPosition = secretEmitterPrefab.transform.localPosition;
				_secretEmitter.transform.localScale = secretEmitterPrefab.transform.localScale;
			}
			break;
		// A fruit saved as dropped is hidden on the tree at quarter scale, and a fresh collectable
		// is placed at the saved ground position.
		case 1:
			_spriteRenderer.color = ColorUtils.ColorAlpha (_spriteRenderer.color, 0f);
			transform.localScale = _origScale * 0.25f;

			_collectable = CreateCollectable ();
			_collectable.transform.position = worldObject.playerData.position;
			_collectable.CollectedEvent += OnCollected;
			break;
		case 2:
			_spriteRenderer.color = ColorUtils.ColorAlpha (_spriteRenderer.color, 0f);
			transform.localScale = _origScale * 0.25f;

			// _collectedTimestamp is only set in OnCollected, so at this point it is 0 and the
			// check compares the whole lifetime value.
			if (regrowth) CheckRegrowth ();
			break;
		}

		tree.TreeShakeEvent += OnTreeShake;
		Game.Session.Clock.MinuteTickEvent += OnClockMinuteTick;
	}

	private void Update ()
	{
		// Polled every frame, with animation on; it returns at once unless regrowth is enabled,
		// the fruit is collected, and no collectable is live.
		CheckRegrowth (true);
	}

	private CollectableWB CreateCollectable ()
	{
		CollectableWB newCollectable = Instantiate (Game.Session.prefabLibrary.collectable);
		newCollectable.itemDefinition = itemDefinition;
		newCollectable.transform.SetParent (Game.Session.World.current.worldObjects.transform);

		return newCollectable;
	}

	private void OnTreeShake ()
	{
		// Shaking only drops fruit that is still on the tree and has no live collectable, so
		// repeated shakes spawn at most one.
		if (worldObject.playerData.state != 0 || _collectable != null) return;

		tree.fruitDropping = true;

		if (_secretEmitter != null) _secretEmitter.Complete (false);
		_secretEmitter = null;

		// tPosA is a point 0.32 units up along the fruit's own up axis, used as the top of the
		// hop. tPosB is a random point within ±half the variance around dropPosition in the tree's
		// local space, converted into the tree parent's space.
		Vector3 tPosA = transform.position + transform.TransformVector (Vector3.up * 0.32f);
		Vector2 tPosB = new Vector2 (Random.Range (dropPosition.x - dropPositionVariance.x / 2, dropPosition.x + dropPositionVariance.x / 2), 
									Random.Range (dropPosition.y - dropPositionVariance.y / 2, dropPosition.y + dropPositionVariance.y / 2));
		tPosB = tree.transform.parent.InverseTransformPoint (tree.transform.TransformPoint (tPosB));

		TweenUtils.KillSequence (_regrowSequence, false);

		_spriteRenderer.color = ColorUtils.ColorAlpha (_spriteRenderer.color, 0f);
		transform.localScale = _origScale * 0.25f;
		
		_collectable = CreateCollectable ();
		_collectable.transform.position = transform.position;
		// The collectable cannot be picked up until DropComplete runs at the end of the fall.
		_collectable.canInteract = false;
		_collectable.CollectedEvent += OnCollected;

		// The draw order is the later of the landing spot's order and the tree's order plus this
		// fruit's child index. It is locked so the order cannot change mid-flight.
		int tOrder = Mathf.Max (World.GetSortOrderByPos (tPosB), World.GetSortOrderByPos (tree.transform.position) + worldObject.childSortIndex);
		_collectable.worldObject.sortOrder = tOrder;
		_collectable.worldObject.sortOrderLocked = true;

		// With shakeDuration 0.8, tDuration is 1.0. The X move starts at 0.125 and ends at 1.0,
		// and both Y/Z branches also end at 1.0.
		float tDuration = tree.shakeDuration * 1.25f;

		TweenUtils.KillSequence (_dropSequence, false);
		_dropSequence = DOTween.Sequence ().OnComplete (DropComplete);

		_dropSequence.Insert (tDuration * 0.125f, _collectable.transform.DOMoveX (tPosB.x, tDuration * 0.875f).SetEase (Ease.InSine));

		if (!isSecret)
		{
			// A normal fruit first eases up to tPosA, then bounces down to the landing point from
			// 0.375. A secret fruit just falls from 0.3.
			_dropSequence.Insert (tDuration * 0.125f, _collectable.transform.DOMoveY (tPosA.y, tDuration * 0.25f).SetEase (Ease.OutCubic));
			_dropSequence.Insert (tDuration * 0.125f, _collectable.transform.DOMoveZ (tPosA.z, tDuration * 0.25f).SetEase (Ease.OutCubic));
			_dropSequence.Insert (tDuration * 0.375f, _collectable.transform.DOMoveY (tPosB.y, tDuration * 0.625f).SetEase (Ease.OutBounce));
			_dropSequence.Insert (tDuration * 0.375f, _collectable.transform.DOMoveZ (0f, tDuration * 0.625f).SetEase (Ease.OutBounce));
		}
		else
		{
			_dropSequence.Insert (tDuration * 0.3f, _collectable.transform.DOMoveY (tPosB.y, tDuration * 0.7f).SetEase (Ease.OutBounce));
			_dropSequence.Insert (tDuration * 0.3f, _collectable.transform.DOMoveZ (0f, tDuration * 0.7f).SetEase (Ease.OutBounce));
		}

		_dropSequence.Play ();

		// secondaryState keeps the item id, so CheckTimeSwap can show the same kind of fruit while
		// it sits on the ground.
		if (stayOnGround) worldObject.playerData.UpdateState (1, tPosB);
		worldObject.playerData.secondaryState = itemDefinition.id;
	}

	private void DropComplete ()
	{
		_collectable.worldObject.sortOrderLocked = false;
		_collectable.canInteract = true;
	}

	private void OnCollected (bool characterIsPlayer)
	{
		_collectable.CollectedEvent -= OnCollected;

		// The collectable's last position is stored with state 2, and the timestamp starts the
		// regrowth wait.
		worldObject.playerData.UpdateState (2, _collectable.transform.position);
		_collectedTimestamp = Game.Session.Lifetime(true);
		_collectable = null;
	}

	private void OnClockMinuteTick ()
	{
		CheckTimeSwap (true);
	}

	private void CheckTimeSwap (bool animate = false)
	{
		if (itemTimeSwap == null) return;

		ItemDefinition tItemDefinition = itemTimeSwap.GetCurrentItem ();
		// A dropped fruit keeps the item it fell as, not the current time-of-day item.
		if (worldObject.playerData.state == 1) tItemDefinition = Game.Data.Items.Get (worldObject.playerData.secondaryState);

		if (tItemDefinition != itemDefinition)
		{
			itemDefinition = tItemDefinition;
			_spriteRenderer.sprite = itemDefinition.worldSprite;

			if (animate && worldObject.playerData.state == 0)
			{
				// The pulse (1.2× over 0.2 s, then back over 0.2 s) only plays on fruit still on
				// the tree and never overrides a regrow animation already running.
				if (_regrowSequence == null || !_regrowSequence.IsPlaying ())
				{
					TweenUtils.KillSequence (_regrowSequence, false);
					_regrowSequence = DOTween.Sequence ();

					_regrowSequence.Insert (0f, transform.DOScale (_origScale * 1.2f, 0.2f).SetEase (Ease.OutSine));
					_regrowSequence.Insert (0.2f, transform.DOScale (_origScale, 0.2f).SetEase (Ease.InSine));

					_regrowSequence.Play ();
				}
			}
		}
	}

	private void CheckRegrowth (bool animate = false)
	{
		if (!regrowth || worldObject.playerData.state != 2 || _collectable != null) return;
		
		if (Game.Session.Lifetime(true) - _collectedTimestamp >= _regrowthDuration)
		{
			worldObject.playerData.UpdateState (0, transform.position);
			TweenUtils.KillSequence (_regrowSequence, false);

			if (animate)
			{
				// The animated regrow grows from the hidden quarter scale back to full with an
				// overshoot ease and fades in over 0.1 s. The non-animated path sets both at once.
				_regrowSequence = DOTween.Sequence ();
				_regrowSequence.Insert (0f, transform.DOScale (_origScale, 0.4f).SetEase (Ease.OutBack));
				_regrowSequence.Insert (0f, _spriteRenderer.DOFade (1f, 0.1f).SetEase (Ease.Linear));
				_regrowSequence.Play ();
			}
			else
			{
				_spriteRenderer.color = ColorUtils.ColorAlpha (_spriteRenderer.color, 1f);
				transform.localScale = _origScale;
			}
		}
	}

	protected override void Destructor ()
	{
		TweenUtils.KillSequence (_dropSequence, false);
		TweenUtils.KillSequence (_regrowSequence, false);

		// Every subscription made in OnStart and OnTreeShake is removed here.
		if (_collectable != null) _collectable.CollectedEvent -= OnCollected;
		tree.TreeShakeEvent -= OnTreeShake;
		Game.Session.Clock.MinuteTickEvent -= OnClockMinuteTick;
	}
}
