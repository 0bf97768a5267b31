/*
 * Records how many of one item the player has ever gained and lost. This is what retroactive
 * inventory conditions read through totalAdded.
 */
using UnityEngine;
public class ItemHistoryPlayerData  {
	public int	totalAdded;
	public int	totalRemoved;
	
	public ItemHistoryPlayerData (ItemHistorySaveData itemHistorySaveData = null) {
		if (itemHistorySaveData != null) {
			ReadData(itemHistorySaveData);
		}
	}
	
	public void ReadData (ItemHistorySaveData itemHistorySaveData) {
		totalAdded = itemHistorySaveData.totalAdded;
		totalRemoved = itemHistorySaveData.totalRemoved;
	}
	
	/// <summary>
	/// The record does not know which item it belongs to, so the caller supplies the definition,
	/// whose id is written as itemId.
	/// </summary>
	public ItemHistorySaveData WriteData (ItemDefinition itemDef) {
		ItemHistorySaveData itemHistorySaveData = new ItemHistorySaveData ();
		itemHistorySaveData.itemId = itemDef.id;
		itemHistorySaveData.totalAdded = totalAdded;
		itemHistorySaveData.totalRemoved = totalRemoved;
		
		return itemHistorySaveData;
	}
}
