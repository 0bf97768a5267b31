/*
 * Serializable orb appearance: display name, sprite, base colour and glow colour.
 */
using UnityEngine;

[System.Serializable]
public struct OrbPedestalWBOrbInfo
{
    public string displayName;

    public Sprite sprite;

    public Color color;

    public Color glowColor;
}
