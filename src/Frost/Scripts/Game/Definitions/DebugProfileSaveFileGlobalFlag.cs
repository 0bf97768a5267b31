/// <summary>
/// One named global flag and its integer value for a debug save.
/// </summary>
[System.Serializable]
public class DebugProfileSaveFileGlobalFlag
{
	public string flagName;
	public int flagValue;
}
