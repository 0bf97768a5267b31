/*
 * Plays the pickup of a world item: when a character interacts, the object is detached and
 * re-sorted, then tweened shrinking and fading toward that character, the item is given to the
 * player halfway through, and the object is destroyed at the end. The saved state of the world
 * object decides at start whether it appears at all, and a preset character makes it collect
 * itself at once. When flagged as being spawned it first fades and grows in from a small scale,
 * and the character neither turns to face it nor plays a pickup animation.
 */
using UnityEngine;
using DG.Tweening;

public class CollectableWB : WorldBehavior
{
	public delegate void CollectableWBDelegate(bool characterIsPlayer);


	private const string PICKUP_ANIM_TRIGGER = "pickup";
	private const string GRAB_ANIM_TRIGGER = "grab";


	public event CollectableWBDelegate CollectEvent;
	public event CollectableWBDelegate CollectedEvent;


	public ItemDefinition itemDefinition;
	public WorldObject shadow;
	public bool useAltAnimation;
	public AudioClipVolPit sfxCollect;


	private Character _presetCharacter;
	private bool _beingSpawned;
	private bool _collected;
	private bool _characterIsPlayer;

	private Sequence _collectSequence;
	/// <summary>
	/// Starting scale for the spawned case; the spawned tween grows from it to full size before
	/// shrinking away.
	/// </summary>
	private float _beingSpawnedScale = 0.1f;


	public Character presetCharacter { set { _presetCharacter = value; } }
	public bool beingSpawned { set { _beingSpawned = value; } }
	public float beingSpawnedScale { set { _beingSpawnedScale = value; } }


	protected override void OnStart()
	{
		ChangeItem(itemDefinition);

		gameObject.layer = World.COLLECTABLE_PHYS_LAYER;

		// State 0 means not yet collected and -1 means already collected, which is the value
		// written on pickup, so a collected item is removed when the scene loads again.
		switch (worldObject.playerData.state)
		{
		case 0:
			_collected = false;

			if (_presetCharacter != null)
			{
				worldObject.CharacterInteract(_presetCharacter);
			}
			break;
		case -1:
			_collected = true;
			canInteract = false;
			Destroy(gameObject);
			break;
		}
	}

	protected override void OnCharacterInteract(Character character)
	{
		if (_collected) return;

		_characterIsPlayer = (character == Game.Session.playerAvatar.character);
		_collected = true;
		canInteract = false;

		if (!_beingSpawned)
		{
			character.FaceTowards(transform.position, true);
		}

		// The item is drawn at the character's centre depth; a child picked up normally keeps the
		// lower of that and its old order, and locking stops re-sorting during the tween.
		int originalSortOrder = worldObject.sortOrder;
		bool attachedToParent = worldObject.isChild;
		if (attachedToParent) worldObject.DetachFromParent();
		worldObject.sortOrder = character.GetCenterSortIndex();
		if (attachedToParent && !_beingSpawned)
		{
			worldObject.sortOrder = Mathf.Min(worldObject.sortOrder, originalSortOrder);
		}
		worldObject.sortOrderLocked = true;

		if (shadow != null)
		{
			if (!_beingSpawned)
			{
				shadow.DetachFromParent();
			}
			else
			{
				Destroy(shadow.gameObject);
				shadow = null;
			}
		}

		if (_beingSpawned)
		{
			worldObject.spriteRenderer.color = ColorUtils.ColorAlpha(worldObject.spriteRenderer.color, 0);
			transform.localScale = new Vector3(_beingSpawnedScale, _beingSpawnedScale, 1);
		}

		TweenUtils.KillSequence(_collectSequence);
		// Normal timeline: shrink to 0.1 scale from 0.1s to 0.5s while moving onto the character,
		// fade out from 0.4s to 0.5s, and award the item at 0.25s. The spawned case adds a fade in
		// over 0 to 0.1s and growth to full scale over 0 to 0.2s, then shrinks from 0.2s to 0.5s.
		_collectSequence = DOTween.Sequence().OnComplete(CollectComplete);

		if (_beingSpawned)
		{
			_collectSequence
				.Insert(0, worldObject.spriteRenderer.DOFade(1, 0.1f).SetEase(Ease.Linear))
				.Insert(0, transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.Linear))
				.Insert(0.2f, transform.DOScale(new Vector3(0.1f, 0.1f, 1), 0.3f).SetEase(Ease.Linear))
			;
		}
		else
		{
			_collectSequence.Insert(0.1f, transform.DOScale(new Vector3(0.1f, 0.1f, 1), 0.4f).SetEase(Ease.Linear));
		}

		_collectSequence
			.Insert(0.4f, worldObject.spriteRenderer.DOFade(0, 0.1f).SetEase(Ease.Linear))
			.Insert(0.1f, transform.DOMove(transform.position + (character.transform.position - transform.position) + Vector3.up*1f*0.25f, 0.4f).SetEase(Ease.Linear))
		;

		if (shadow != null)
		{
			_collectSequence.Insert(0.05f, shadow.spriteRenderer.DOFade(0, 0.2f).SetEase(Ease.Linear));
			_collectSequence.Insert(0.05f, shadow.transform.DOScale(Vector2.zero, 0.2f).SetEase(Ease.Linear));
		}

		_collectSequence.InsertCallback(0.25f, CollectHalfway);

		_collectSequence.Play();

		if (!_beingSpawned)
		{
			character.AnimationTrigger((useAltAnimation ? GRAB_ANIM_TRIGGER : PICKUP_ANIM_TRIGGER), true, false);
		}

		// Saved as collected at the start of the tween rather than at its end, and the scene
		// litter record is dropped at the same time.
		worldObject.playerData.UpdateState(-1, transform.position);
		Game.Session.Player.DestroySceneLitter(worldObject.litterId);

		if (CollectEvent != null) CollectEvent(_characterIsPlayer);
	}

	private void CollectHalfway()
	{
		// Only the player's pickups reach the inventory; a stackable item already at its stack
		// limit is discarded with a narrator line instead. The sound plays in every case.
		if (_characterIsPlayer && itemDefinition != null)
		{
			if (itemDefinition.stackable && Game.Session.Player.GetInventoryItemCount(itemDefinition) >= itemDefinition.stackLimit)
			{
				Game.Session.Dialog.PlaySimpleLine("You can't carry anymore {item." + StringUtils.Pluralize(itemDefinition.itemName, 2) + "} so it's been discarded.", UiDialogBoxStyleType.NARRATOR);
			}
			else
			{
				Game.Session.Player.AddInventoryItem(itemDefinition, 1, false);
			}
		}

		Game.Session.Audio.Play(AudioCategory.SOUND, sfxCollect, false);
	}

	private void CollectComplete()
	{
		if (CollectedEvent != null) CollectedEvent(_characterIsPlayer);

		if (shadow != null) Destroy(shadow.gameObject);
		Destroy(gameObject);
	}

	public void ChangeItem(ItemDefinition itemDef)
	{
		// Once collected the item can't be swapped; a null definition blanks the name and sprite
		// and disables interaction.
		if (_collected) return;

		itemDefinition = itemDef;
		if (itemDefinition != null)
		{
			worldObject.displayName = itemDefinition.itemName;
			worldObject.spriteRenderer.sprite = itemDefinition.worldSprite;
			canInteract = true;
		}
		else
		{
			worldObject.displayName = string.Empty;
			worldObject.spriteRenderer.sprite = null;
			canInteract = false;
		}
	}

	protected override void Destructor()
	{
		TweenUtils.KillSequence(_collectSequence);
	}
}
