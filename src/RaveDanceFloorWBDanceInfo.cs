/// <summary>
/// Serializable dance routine held as an array of step entries.
/// </summary>
[System.Serializable]
public struct RaveDanceFloorWBDanceInfo
{
    public RaveDanceFloorWBDanceStepInfo[] steps;
}
