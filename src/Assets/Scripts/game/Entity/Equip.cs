using UnityEngine;

/// <summary>
/// Base class for equipped items, whose subclasses override Use, Step and Destructor. beingUsed is
/// only read here, so steps reach Step only after a subclass sets it.
/// </summary>
[DisallowMultipleComponent]
public class Equip : MonoBehaviour
{
	public ItemDefinition itemDefinition;

	protected Character character;
	protected bool beingUsed;
	protected int stepIndex;

	// Event handler
	private void Awake()
	{
		character = GetComponent<Character>();
		character.AnimationStepEvent += OnAnimationStep;
	}

	// Public methods
	public void UseEquip()
	{
		if (beingUsed)
		{
			return;
		}

		// Steps are counted from 0 here, so the first Step sees 1.
		stepIndex = 0;
		Use();
	}

	// OnAnimationStep only called if beingUsed is true, stepIndex is incremented before calling Step
	public void OnAnimationStep(Character character)
	{
		if (!beingUsed)
		{
			return;
		}

		++stepIndex;
		Step();
	}

	private void OnDestroy()
	{
		// Subclass cleanup runs while still subscribed to the character.
		Destructor();
		character.AnimationStepEvent -= OnAnimationStep;
	}

	// These methods are to created by subclasses as needed
	protected virtual void Use()
	{
		
	}

	protected virtual void Step()
	{

	}

	protected virtual void Destructor()
	{

	}

	// Static methods
	public static Equip AddEquipComponent(GameObject gameObj, ItemDefinition itemDef)
	{
		// Items that are not EQUIP get no component and return null.
		if (itemDef.useType != ItemUseType.EQUIP)
		{
			return null;
		}

		Equip equipComp = null;

		switch (itemDef.equipType)
		{
		case EquipType.SHOVEL:
			equipComp = gameObj.AddComponent<EquipShovel>();
			break;
		case EquipType.BOTTLE:
			equipComp = gameObj.AddComponent<EquipBottle>();
			break;
		case EquipType.TORCH:
			equipComp = gameObj.AddComponent<EquipTorch>();
			break;
		}

		equipComp.itemDefinition = itemDef;

		return equipComp;
	}
}
