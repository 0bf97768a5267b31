/// <summary>
/// Serializable save record of one badge: its id, its status, and whether it is fully earned.
/// </summary>
[System.Serializable]
public class BadgeSaveData
{
	public int badgeId;
	public int badgeStatus;
	public bool fullyEarned;
}
