/*
 * Serializable orb colour entry: one orb sprite and its glow colour.
 */
using UnityEngine;

[System.Serializable]
public struct SummoningSoulTabletWBOrbColorInfo
{
    public Sprite orbSprite;

    public Color glowColor;
}
