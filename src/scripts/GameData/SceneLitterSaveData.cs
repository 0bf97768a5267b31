/// <summary>
/// Serializable record of one litter piece in a scene: its id, type index, clock timestamp,
/// position and item.
/// </summary>
[System.Serializable]
public class SceneLitterSaveData
{
	public int litterId;
	public int typeIndex;
	public int clockTimestamp;
	public float posX;
	public float posY;
	public int itemId;
}
