/*
 * Serializable cauldron recipe: ingredient definitions, one result item and emitter sprites.
 */
using UnityEngine;

[System.Serializable]
public struct WitchsCauldronWBRecipeInfo
{
    public ItemDefinition[] ingredients;

    public ItemDefinition resultItem;

    public Sprite[] emitterSprites;
}
