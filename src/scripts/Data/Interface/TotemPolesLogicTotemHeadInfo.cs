/*
 * Serializable totem head pairing an item definition with its totem sprite.
 */
using UnityEngine;

[System.Serializable]
public struct TotemPolesLogicTotemHeadInfo
{
    public ItemDefinition totemItemDefinition;

    public Sprite totemSprite;
}
