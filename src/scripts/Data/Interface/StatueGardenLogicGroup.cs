/// <summary>
/// Serializable group pairing liftable soil plots with an array of liftable definitions.
/// </summary>
[System.Serializable]
public struct StatueGardenLogicGroup
{
    public LiftablePlotWB[] soilPlots;

    public LiftableDefinition[] liftableDefs;
}
