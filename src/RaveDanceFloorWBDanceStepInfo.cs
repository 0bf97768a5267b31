/// <summary>
/// Serializable dance step holding an array of integer tile values.
/// </summary>
[System.Serializable]
public struct RaveDanceFloorWBDanceStepInfo
{
    public int[] tiles;
}
