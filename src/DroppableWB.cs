/*
 * Drops an item that is also collectable onto a nearby free spot: at start it searches for an
 * unblocked landing point, then tweens the item in a bouncing arc from a raised position while
 * growing it and fading in its shadow. Interaction stays off until the drop ends, and
 * non-perishable items are recorded as scene litter at the landing point.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

[RequireComponent(typeof(CollectableWB))]
public class DroppableWB : WorldBehavior
{
	private const float DROP_DURATION = 1;


	public float dropHeightOffset;


	private CollectableWB _collectable;
	private CircleCollider2D _circleCollider;
	private Vector3 _origScale;

	private bool _attemptPreferred;
	private Vector2 _preferredDirection;
	private float _preferredDistance;
	private bool _forcePreferred;
	private bool _altSound;

	private Sequence _dropSequence;


	/// <summary>
	/// Takes effect only if called before OnStart, which reads these values; the direction is
	/// normalised, and force skips the blocking checks entirely.
	/// </summary>
	public void AttemptPreferred(Vector2 direction, float distance, bool force = false, bool altSound = false)
	{
		_attemptPreferred = true;
		_preferredDirection = direction.normalized;
		_preferredDistance = distance;
		_forcePreferred = force;
		_altSound = altSound;
	}

	protected override void OnStart()
	{
		_collectable = GetComponent<CollectableWB>();
		_circleCollider = GetComponent<CircleCollider2D>();
		_origScale = transform.localScale;

		// Apply pop-off effect
		canInteract = false;
		transform.localScale = Vector3.zero*0.25f;
		if (_collectable.shadow != null)
		{
			_collectable.shadow.spriteRenderer.color = ColorUtils.ColorAlpha(_collectable.shadow.spriteRenderer.color, 0);
		}

		Vector2 endPos = transform.position;

		Vector3 checkDir = Vector3.zero;
		float checkDist = 0;
		bool blocked = false;

		if (!_forcePreferred)
		{
			// Check if end position of drop is valid (is there anything blocking the item?)
			List<Collider2D> checkColliders = new List<Collider2D>();
			// Up to 20 tries: the first uses the preferred direction if one was set, and the rest
			// pick a random direction at 0.5 to 1 units. A try is blocked by any non-trigger
			// collider on layer mask 1 along the path or within 1.5 times the item's collider
			// radius of the end.
			int tries = 20;
			do
			{
				if (_attemptPreferred)
				{
					_attemptPreferred = false;
					checkDir = _preferredDirection;
					checkDist = _preferredDistance;
				}
				else
				{
					checkDir = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized;
					checkDist = UnityEngine.Random.Range(0.5f, 1f);
				}

				endPos = transform.position + checkDir*checkDist;

				checkColliders.Clear();
				checkColliders.AddRangeUnique(PhysicsUtils.ConvertRaycastHitsToColliders(Physics2D.LinecastAll(transform.position, endPos, 1)));
				checkColliders.AddRangeUnique(Physics2D.OverlapCircleAll(endPos, _circleCollider.radius*1.5f, 1));
					
				blocked = false;
				for (int i=0; i<checkColliders.Count; i++)
				{
					if (!checkColliders[i].isTrigger)
					{
						blocked = true;
						break;
					}
				}

				tries--;
			}
			while (blocked && tries > 0);
		}
		else
		{
			_attemptPreferred = false;
			checkDir = _preferredDirection;
			checkDist = _preferredDistance;
		}

		// If every try was blocked, the item lands where it started.
		if (!blocked)
		{
			endPos = transform.position + checkDir*checkDist;
		}
		else
		{
			endPos = transform.position;
		}

		// Sort order comes from the landing spot and stays locked through the flight, so the item
		// draws at its final depth.
		worldObject.sortOrder = World.GetSortOrderByPos(endPos);
		worldObject.sortOrderLocked = true;

		transform.position += Vector3.up*dropHeightOffset;

		TweenUtils.KillSequence(_dropSequence);
		// Y rises to endPos.y + 1 + dropHeightOffset over 0.4s, and from 0.25s falls to endPos.y
		// with a bounce over 0.75s; with an offset of 0.5 the peak is 1.5 above the landing point.
		// X moves for 1s and scale grows for 0.5s.
		_dropSequence = DOTween.Sequence().OnComplete(DropComplete);

		// Apply drop effect
		_dropSequence
			.Insert(0, transform.DOLocalMoveX(endPos.x, DROP_DURATION).SetEase(Ease.Linear))
			.Insert(0, transform.DOLocalMoveY(endPos.y + (DROP_DURATION+dropHeightOffset), DROP_DURATION*0.4f).SetEase(Ease.OutCubic))
			.Insert(DROP_DURATION*0.25f, transform.DOLocalMoveY(endPos.y, DROP_DURATION*0.75f).SetEase(Ease.OutBounce))
			.Insert(0, transform.DOScale(_origScale, DROP_DURATION*0.5f).SetEase(Ease.Linear))
		;
			
		if (_collectable.shadow != null)
		{
			_dropSequence.Insert(DROP_DURATION*0.5f, _collectable.shadow.spriteRenderer.DOColor(ColorUtils.ColorAlpha(_collectable.shadow.spriteRenderer.color, _collectable.shadow.defaultAlpha), DROP_DURATION*0.5f).SetEase(Ease.Linear));
		}

		_dropSequence.Play();

		// Requires the collectable to have an item definition.
		if (!_collectable.itemDefinition.perishable)
		{
			worldObject.litterId = Game.Session.Player.CreateSceneLitter(SceneLitterType.COLLECTABLE, endPos, _collectable.itemDefinition.id);
		}

		if (!_altSound)
		{
			Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxItemDrop);
		}
		else
		{
			Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxItemDigUp);
		}
	}

	private void DropComplete()
	{
		// Unlocking lets normal depth sorting resume now the item is at rest.
		worldObject.sortOrderLocked = false;
		canInteract = true;
	}

	protected override void Destructor()
	{
		TweenUtils.KillSequence(_dropSequence);
	}
}
