/*
 * Serializable floor setup: global flag name, glow and light renderers, and floor and group index
 * arrays.
 */
using UnityEngine;

[System.Serializable]
public struct SolTowerSwitchGridWBFloorInfo
{
    public string globalFlag;

    public SpriteRenderer[] glows;

    public SpriteRenderer[] lights;

    public int[] floorIndexes;

    public int[] groupIndexes;
}
