/*
 * Asset data for an item: texts, sprites, use, equip and behavior types, stacking, flags and equip
 * sounds.
 */
using UnityEngine;

public class ItemDefinition : Definition
{
	public string itemName;
	public string itemDescription;
	public string useLabel;
	public Sprite worldSprite;
	public Sprite uiSprite;
	public Sprite useSprite;
	public ItemUseType useType;
	public EquipType equipType;
	public ItemBehaviorType behaviorType;
	public ItemViewType viewType;
	public ItemRealmType exclusiveRealmType;
	public bool stackable;
	public int stackLimit;
	public Vector2 equipScale = Vector2.one;
	public bool perishable;
	public bool consumeOnUse;
	public bool droppable;
	public bool giftable;
	public bool devolveOnRemove;
	/// <summary>
	/// EquipBottle treats a non-null base item as filled and reverts to this item when the bottle
	/// is emptied.
	/// </summary>
	public ItemDefinition baseItem;
	public AudioClipVolPit sfxEquip;
	public AudioClipVolPit sfxUnequip;
}
