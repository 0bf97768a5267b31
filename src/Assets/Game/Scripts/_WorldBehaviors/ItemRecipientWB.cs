/*
 * Lets a character hand items to an object. Alt-interacting opens the inventory's item picker for
 * this recipient, optionally limited to the required item kinds. Receive is then called with the
 * chosen slots in Game.Session.Inventory.targetGiftSlotIndexes, totals them per item, checks the
 * requirements, and raises exactly one of the three events.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ItemRecipientWBItemInfo
{
	public ItemDefinition itemDefinition;
	public int count;
}

public class ItemRecipientWB : WorldBehavior 
{
	public delegate void ItemRecipientWBDelegate ();
	public event ItemRecipientWBDelegate ItemsReceivedEvent;
	public event ItemRecipientWBDelegate InvalidReceivedEvent;
	public event ItemRecipientWBDelegate NothingReceivedEvent;

	public bool doNotFaceToward;
	public int maxSlotCount;
	public ItemRecipientWBItemInfo[] requiredItems;
	public bool doNotCheckRequired;
	public bool removeRequired;
	/// <summary>
	/// When set, the object stops accepting items once its saved state is above 0.
	/// </summary>
	public bool inactivePastZero;

	/// <summary>
	/// The two lists are parallel: index i in the counts list is the total for the definition at
	/// index i.
	/// </summary>
	private List<ItemDefinition> _receivedItemDefs = new List<ItemDefinition>();
	public List<ItemDefinition> receivedItemDefs { get { return _receivedItemDefs; } }
	private List<int> _receivedItemCounts = new List<int>();
	public List<int> receivedItemCounts { get { return _receivedItemCounts; } }

	protected override void OnCharacterAltInteract (Character character)
	{
		if (inactivePastZero && worldObject.playerData.state > 0) return;

		if (requiredItems.Length > 0)
		{
			List<ItemDefinition> tItemDefs = new List<ItemDefinition> ();
			for (int i = 0; i < requiredItems.Length; i++) tItemDefs.Add (requiredItems [i].itemDefinition);
			// Passes the required item kinds as the picker's filter, or null when nothing is
			// required.
			Game.Session.Inventory.SelectItemsFor (this, maxSlotCount, tItemDefs);
		}
		else Game.Session.Inventory.SelectItemsFor (this, maxSlotCount, null);

		if (!doNotFaceToward) character.FaceTowards (transform.position, true);
	}

	public void Receive ()
	{
		if (Game.Session.Inventory.targetGiftSlotIndexes.Count > 0)
		{
			List<InventorySlotPlayerData> tItemSlots = Game.Session.Player.GetInventorySlotsByIndexes (Game.Session.Inventory.targetGiftSlotIndexes);
			for (int i = 0; i < tItemSlots.Count; i++)
			{
				// Slots holding the same definition are merged. For example, slots with 3 and 2
				// apples give one entry, apple, with count 5.
				if (_receivedItemDefs.Contains(tItemSlots[i].itemDefinition)) _receivedItemCounts[_receivedItemDefs.IndexOf(tItemSlots[i].itemDefinition)] += tItemSlots[i].itemCount;
				else
				{
					_receivedItemDefs.Add (tItemSlots[i].itemDefinition);
					_receivedItemCounts.Add (tItemSlots[i].itemCount);
				}
			}

			bool tHasRequired = true;
			if (!doNotCheckRequired)
			{
				for (int i = 0; i < requiredItems.Length; i++) 
				{
					// The check uses the player's whole inventory count, not just the amounts in
					// the selected slots.
					if (Game.Session.Player.GetInventoryItemCount(requiredItems[i].itemDefinition) < requiredItems[i].count) 
					{
						tHasRequired = false;
						break;
					}
				}
			}

			if (tHasRequired)
			{
				if (removeRequired)
				{
					for (int i = 0; i < requiredItems.Length; i++) Game.Session.Player.RemoveInventoryItem(requiredItems[i].itemDefinition, requiredItems[i].count);
				}
				if (ItemsReceivedEvent != null) ItemsReceivedEvent ();
			}
			else if (InvalidReceivedEvent != null) InvalidReceivedEvent ();
		}
		else if (NothingReceivedEvent != null) NothingReceivedEvent ();

		// The lists are cleared after the events fire, so the received items can only be read from
		// inside an event handler.
		_receivedItemDefs.Clear ();
		_receivedItemCounts.Clear ();
	}

	protected override void Destructor () 
	{
	}
}
