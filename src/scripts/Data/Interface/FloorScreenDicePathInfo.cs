/// <summary>
/// Serializable dice path: dice objects, integer operation codes and a result integer.
/// </summary>
[System.Serializable]
public struct FloorScreenDicePathInfo
{
    public FloorScreenDiceWB[] pathDice;
    public int[] mathOperations;
    public int mathResult;
}
