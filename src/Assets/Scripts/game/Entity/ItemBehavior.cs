/*
 * AddItemBehaviorComponent attaches this to a character's object. On Start it fires an animation
 * trigger named after the item's behavior type. For SPRINKLE it sprinkles every enabled target
 * within 0.75 units at each animation step.
 */
using UnityEngine;

// What a character does while using a BEHAVIOR item; the animation's end calls Character.EndItemBehavior
public class ItemBehavior : MonoBehaviour
{
	private const float SPRINKLE_RADIUS = 0.75f;

	public ItemDefinition itemDefinition;

	private Character _character;

	private void Awake()
	{
		_character = GetComponent<Character>();
		// Subscribed in Awake and unsubscribed in OnDestroy, so a destroyed component stops
		// receiving steps.
		_character.AnimationStepEvent += OnAnimationStep;
	}

	private void Start()
	{
		// Animation trigger named after the behavior ("toot", "sprinkle")
		_character.AnimationTrigger(itemDefinition.behaviorType.ToString().ToLower());
	}

	private void OnAnimationStep(Character character)
	{
		if (itemDefinition.behaviorType != ItemBehaviorType.SPRINKLE)
		{
			return;
		}

		Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, SPRINKLE_RADIUS);
		for (int i = 0; i < colliders.Length; i++)
		{
			SprinkleTargetWB sprinkleTarget = colliders[i].GetComponent<SprinkleTargetWB>();
			if (sprinkleTarget != null && sprinkleTarget.enabled)
			{
				sprinkleTarget.Sprinkle();
			}
		}
	}

	private void OnDestroy()
	{
		_character.AnimationStepEvent -= OnAnimationStep;
	}

	public static ItemBehavior AddItemBehaviorComponent(GameObject gameObj, ItemDefinition itemDef)
	{
		ItemBehavior itemBehavior = gameObj.AddComponent<ItemBehavior>();
		// Awake has already run inside AddComponent, but Start, which reads the definition, runs
		// later, so setting it here is in time.
		itemBehavior.itemDefinition = itemDef;

		return itemBehavior;
	}
}
