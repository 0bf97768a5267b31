/// <summary>
/// Serializable switch group, split into arrays of on switches and off switches.
/// </summary>
[System.Serializable]
public struct SolTowerSwitchGridWBGroupInfo
{
    public SolTowerFloorSwitchWB[] onSwitches;

    public SolTowerFloorSwitchWB[] offSwitches;
}
