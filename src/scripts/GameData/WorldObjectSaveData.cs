/// <summary>
/// Serializable record of one world object by unique id: its two states, clock timestamp and
/// position.
/// </summary>
[System.Serializable]
public class WorldObjectSaveData
{
	public string uId;
	public int state;
	public int secondaryState;
	public int clockTimestamp;
	public float posX;
	public float posY;
}
