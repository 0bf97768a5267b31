/// <summary>
/// Serializable save record of one inventory slot: its index, item id and count.
/// </summary>
[System.Serializable]
public class InventorySlotSaveData
{
	public int slotIndex;
	public int itemId;
	public int itemCount;
}
