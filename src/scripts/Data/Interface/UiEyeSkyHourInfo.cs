/// <summary>
/// Serializable hour entry recording whether the eye is open at that hour.
/// </summary>
[System.Serializable]
public struct UiEyeSkyHourInfo
{
    public int hour;

    public bool eyeOpen;
}
