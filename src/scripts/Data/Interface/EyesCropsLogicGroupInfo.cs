/// <summary>
/// Serializable group of EyesCropWB objects paired with one integer sum.
/// </summary>
[System.Serializable]
public struct EyesCropsLogicGroupInfo
{
    public EyesCropWB[] crops;
    public int sum;
}
