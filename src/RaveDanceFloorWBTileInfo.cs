/*
 * Serializable tile appearance: a Unity sprite, a glow toggle and a glow colour.
 */
using UnityEngine;

[System.Serializable]
public struct RaveDanceFloorWBTileInfo
{
    public Sprite sprite;
    public bool glow;
    public Color glowColor;
}
