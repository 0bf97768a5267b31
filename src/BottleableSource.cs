/*
 * Holds a collider, an item definition and a filled equip sprite, with no behaviour of its own.
 */
using UnityEngine;

public class BottleableSource : MonoBehaviour {
    public Collider2D collider;
    public ItemDefinition itemDefinition;
    public Sprite filledEquipSprite;
}
