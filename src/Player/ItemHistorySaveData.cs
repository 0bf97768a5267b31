/// <summary>
/// Serializable save record of the running totals added and removed for one item id.
/// </summary>
[System.Serializable]
public class ItemHistorySaveData
{
	public int itemId;
	public int totalAdded;
	public int totalRemoved;
}
