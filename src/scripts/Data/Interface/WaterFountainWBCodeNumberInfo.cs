/// <summary>
/// Serializable code entry: a number, a spin value and a full pass flag.
/// </summary>
[System.Serializable]
public struct WaterFountainWBCodeNumberInfo
{
    public int number;

    public int spinValue;

    public bool fullPass;
}
