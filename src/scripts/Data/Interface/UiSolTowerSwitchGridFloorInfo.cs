/*
 * Same fields as SolTowerSwitchGridWBFloorInfo, except the glow lights are UI Images and there are
 * no light renderers.
 */
using UnityEngine.UI;

[System.Serializable]
public struct UiSolTowerSwitchGridFloorInfo
{
    public string globalFlag;

    public Image[] glowLights;

    public int[] floorIndexes;

    public int[] groupIndexes;
}
