/*
 * Holds the item type and count of one inventory slot and converts it to and from
 * InventorySlotSaveData, with helpers to compare or copy slots.
 */
using UnityEngine;

public class InventorySlotPlayerData  {
	public ItemDefinition 	itemDefinition;
	public int				itemCount;
	
	public InventorySlotPlayerData (InventorySlotSaveData inventorySlotSaveData = null) {
		if (inventorySlotSaveData != null) {
			ReadData(inventorySlotSaveData);
		}
	}
	
	public void ReadData (InventorySlotSaveData inventorySlotSaveData) {
		if (inventorySlotSaveData.itemId != -1) {
			itemDefinition = Game.Data.Items.Get (inventorySlotSaveData.itemId);
		} else {
			itemDefinition = null;
		}

		itemCount = inventorySlotSaveData.itemCount;
	}
	
	/// <summary>
	/// The slot does not store its own position, so the caller passes slotIndex; a null item is
	/// saved as id -1.
	/// </summary>
	public InventorySlotSaveData WriteData (int slotIndex) {
		InventorySlotSaveData inventorySlotSaveData = new InventorySlotSaveData();
		inventorySlotSaveData.slotIndex = slotIndex;

		if (itemDefinition != null) {
			inventorySlotSaveData.itemId = itemDefinition.id;
		} else {
			inventorySlotSaveData.itemId = -1;
		}
		inventorySlotSaveData.itemCount = itemCount;
		
		return inventorySlotSaveData;
	}

	/// <summary>
	/// Item definitions are compared with ==, and a null other slot never matches.
	/// </summary>
	public bool IsIdenticalTo (InventorySlotPlayerData other) {
		if (other != null) {
			return (itemDefinition == other.itemDefinition && itemCount == other.itemCount);
		}
		return false;
	}
	
	/// <summary>
	/// Copying from null empties this slot, leaving no item and a count of 0.
	/// </summary>
	public void CopyFrom (InventorySlotPlayerData other) {
		if (other != null) {
			itemDefinition = other.itemDefinition;
			itemCount = other.itemCount;
		} else {
			itemDefinition = null;
			itemCount = 0;
		}
	}
}
