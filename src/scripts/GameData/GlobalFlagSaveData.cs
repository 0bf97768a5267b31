/// <summary>
/// Serializable save record that pairs a global flag name with an integer value.
/// </summary>
[System.Serializable]
public class GlobalFlagSaveData
{
	public string flagName;
	public int flagValue;
}
