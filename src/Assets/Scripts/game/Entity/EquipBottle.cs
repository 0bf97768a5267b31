/*
 * Use scans colliders within reach of the character. An empty bottle looks for a collider owned by
 * a BottleableSource, and a filled bottle looks for an enabled SprinkleTargetWB; if it finds one,
 * it starts the fill or sprinkle animation. Step, called by the animation, swaps the bottle's item
 * definition to the source's item or back to its base item, changes the equip sprite, and writes
 * the new definition into the equipped inventory slot. Both targets are cleared at the start of
 * Use and again after Step.
 */
using UnityEngine;

// Empty: fills at a bottleable source (the bottle evolves into the source's item). Filled: sprinkles a target and empties.
public class EquipBottle : Equip
{
	private const string FILL_ANIM_TRIGGER = "fill";
	private const string SPRINKLE_ANIM_TRIGGER = "sprinkle";
	private const float REACH_RADIUS = 0.75f;

	private BottleableSource _source;
	private SprinkleTargetWB _sprinkleTarget;

	private bool isFilled
	{
		// A bottle counts as filled when its definition has a base item to go back to.
		get { return itemDefinition.baseItem != null; }
	}

	protected override void Use()
	{
		_source = null;
		_sprinkleTarget = null;

		Collider2D[] colliders = Physics2D.OverlapCircleAll(character.transform.position, REACH_RADIUS);
		for (int i = 0; i < colliders.Length; i++)
		{
			// One pass keeps the first enabled target or the first source, and only the kind that
			// matches the fill state is sought.
			if (isFilled && _sprinkleTarget == null)
			{
				SprinkleTargetWB sprinkleTarget = colliders[i].GetComponent<SprinkleTargetWB>();
				if (sprinkleTarget != null && sprinkleTarget.enabled)
				{
					_sprinkleTarget = sprinkleTarget;
				}
			}
			else if (!isFilled && _source == null)
			{
				_source = FindSource(colliders[i]);
			}
		}

		if (_sprinkleTarget == null && _source == null)
		{
			return;
		}

		beingUsed = true;
		if (_sprinkleTarget != null)
		{
			character.FaceTowards(_sprinkleTarget.transform.position, true, false);
		}
		character.AnimationTrigger(isFilled ? SPRINKLE_ANIM_TRIGGER : FILL_ANIM_TRIGGER);
	}

	protected override void Step()
	{
		beingUsed = false;

		InventorySlotPlayerData slot = Game.Session.Player.GetInventorySlotByIndex(Game.Session.Player.equippedSlotIndex);

		if (_source != null)
		{
			itemDefinition = _source.itemDefinition;
			character.ChangeEquipItemSprite(_source.filledEquipSprite);
		}
		else if (_sprinkleTarget != null)
		{
			_sprinkleTarget.Sprinkle();

			// Emptying reverts to the base item and shows that item's use sprite.
			itemDefinition = itemDefinition.baseItem;
			character.ChangeEquipItemSprite(itemDefinition.useSprite);
		}

		// the held bottle is the one that fills or empties
		if (slot != null)
		{
			slot.itemDefinition = itemDefinition;
			Game.Session.Player._inventoryChanged = true;
		}

		_source = null;
		_sprinkleTarget = null;
	}

	private BottleableSource FindSource(Collider2D collider)
	{
		// Each collider is matched against every BottleableSource in the scene through its
		// collider field.
		BottleableSource[] sources = FindObjectsOfType<BottleableSource>();
		for (int i = 0; i < sources.Length; i++)
		{
			if (sources[i].collider == collider)
			{
				return sources[i];
			}
		}
		return null;
	}
}
