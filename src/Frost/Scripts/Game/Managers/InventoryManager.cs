/*
 * Handles the player's inventory: using or dropping the item in a slot, and picking items to hand
 * to a character or an item recipient. Gift and item selection each set GIFT mode, subscribe a
 * one-shot handler to the canvas's UI-deactivated event, and open the inventory UI. The handler
 * then acts on the slot indexes that SetGiftSlots collected and resets the mode to NORMAL. Pause
 * level and a tween sequence are kept between calls so the pause taken after gifting can be
 * released when the sequence completes. Destructor kills that sequence and removes all three
 * handlers.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;
using Frost;

public class InventoryManager
{
	//--Constants------------------------------------

	public const bool ITEM_DROPPING_ENABLED = false;
	/// <summary>
	/// Cap used twice when dropping: for colliders near the player and for matching collectables
	/// already in the world.
	/// </summary>
	public const int ITEM_COLLECTABLE_LIMIT = 9;
	/// <summary>
	/// Cap on the total number of collectables in the scene; a drop is refused at or above it.
	/// </summary>
	public const int WORLD_COLLECTABLE_LIMIT = 50;

	//--Properties-----------------------------------

	private InventoryModeType _modeType;
	/// <summary>
	/// Set by SelectGiftsFor and cleared in OnGiftsSelected.
	/// </summary>
	private Character _targetGiftRecipient;
	private ItemRecipientWB _targetItemRecipient;
	/// <summary>
	/// 0 unless SelectItemsFor passes a value; it is reset to 0 after item selection.
	/// </summary>
	private int _maxGiftSlotCount;
	private List<ItemDefinition> _desiredGiftItems;
	/// <summary>
	/// Filled by SetGiftSlots, read by GetTargetGiftSlotIndexWithItem, and cleared by both
	/// selection handlers. The public getter returns this same list instance.
	/// </summary>
	private List<int> _targetGiftSlotIndexes;
	/// <summary>
	/// Holds a behavior item from UseItemInSlot until the UI has closed, when OnUiDeactivated
	/// starts its behavior.
	/// </summary>
	private ItemDefinition _behaviorItem;
	/// <summary>
	/// Value returned by Pause, handed back to Unpause when the gift sequence completes.
	/// </summary>
	private int _pauseLevel;
	private Sequence _invSequence;

	public InventoryModeType modeType { get { return _modeType; } }
	public Character targetGiftRecipient { get { return _targetGiftRecipient; } }
	public int maxGiftSlotCount { get { return _maxGiftSlotCount; } }
	public List<int> targetGiftSlotIndexes { get { return _targetGiftSlotIndexes; } }

	//-----------------------------------------------
	// Creation
	//-----------------------------------------------

	public InventoryManager()
	{
		_modeType = InventoryModeType.NORMAL;
		_targetGiftRecipient = null;
		_targetItemRecipient = null;
		_maxGiftSlotCount = 0;
		_desiredGiftItems = new List<ItemDefinition>();
		_targetGiftSlotIndexes = new List<int>();
	}

	//-----------------------------------------------
	// General
	//-----------------------------------------------

	public bool UseItemInSlot(int slotIndex)
	{
		// Returns whether the caller should close the UI: an empty slot or a NONE item gives true.
		// BEHAVIOR gives false because it has already started closing the UI itself.
		InventorySlotPlayerData inventorySlotPlayerData = Game.Session.Player.GetInventorySlotByIndex(slotIndex);
		if (inventorySlotPlayerData == null || inventorySlotPlayerData.itemDefinition.useType == ItemUseType.NONE)
		{
			return true;
		}
		bool deactivateAfterUse = true;
		switch (inventorySlotPlayerData.itemDefinition.useType)
		{
			case ItemUseType.EQUIP:
			{
				// Equipping is ignored unless the current world's ground is diggable. Using the
				// already-equipped slot toggles it off and stores -1.
				if (Game.Session.World.current.worldInfoDefinition.digableGround)
				{
					if (slotIndex == Game.Session.Player.equippedSlotIndex)
					{
						Game.Session.Player.equippedSlotIndex = -1;
						Game.Session.playerAvatar.character.UnequipItem();
						Game.Session.Audio.Play(AudioCategory.SOUND, inventorySlotPlayerData.itemDefinition.sfxUnequip);
					}
					else
					{
						Game.Session.Player.equippedSlotIndex = slotIndex;
						Game.Session.playerAvatar.character.EquipItem(inventorySlotPlayerData.itemDefinition);
						Game.Session.Audio.Play(AudioCategory.SOUND, inventorySlotPlayerData.itemDefinition.sfxEquip);
					}
				}
				break;
			}
			case ItemUseType.VIEW:
			{
				Game.Session.gameCanvas.inventoryContainer.ViewItem(inventorySlotPlayerData.itemDefinition);
				break;
			}
			case ItemUseType.DEVOLVE:
			{
				// Replaces the slot's item in place with its base item; the slot keeps its count.
				inventorySlotPlayerData.itemDefinition = inventorySlotPlayerData.itemDefinition.baseItem;
				break;
			}
			case ItemUseType.BEHAVIOR:
			{
				// One unit is removed now if the item is consumed on use. The behavior itself
				// starts only after the UI finishes closing.
				_behaviorItem = inventorySlotPlayerData.itemDefinition;
				if (_behaviorItem.consumeOnUse)
				{
					Game.Session.Player.RemoveInventoryItem(slotIndex, 1);
				}
				Game.Session.Audio.Play(AudioCategory.SOUND, inventorySlotPlayerData.itemDefinition.sfxEquip);
				Game.Session.gameCanvas.UiDeactivatedEvent += OnUiDeactivated;
				Game.Session.gameCanvas.DeactivateUi();
				deactivateAfterUse = false;
				break;
			}
		}
		return deactivateAfterUse;
	}

	public void DropItemInSlot(int slotIndex)
	{
		InventorySlotPlayerData inventorySlotPlayerData = Game.Session.Player.GetInventorySlotByIndex(slotIndex);
		if (inventorySlotPlayerData == null || inventorySlotPlayerData.itemDefinition.droppable == false)
		{
			return;
		}
		// The bit shift builds a layer mask, so only colliders on the collectable layer within
		// radius 2 of the player are counted. If 9 or more are found, the drop is refused.
		Collider2D[] nearbyColliders = Physics2D.OverlapCircleAll(Game.Session.playerAvatar.character.transform.position, 2f, 1 << World.COLLECTABLE_PHYS_LAYER);
		if (nearbyColliders.Length >= ITEM_COLLECTABLE_LIMIT)
		{
			return;
		}
		CollectableWB[] worldCollectables = GameObject.FindObjectsOfType<CollectableWB>();
		int relatedCollectableCount = 0;
		for (int i = 0; i < worldCollectables.Length; i++)
		{
			// Counts collectables of the same item that are either interactable or already
			// droppables.
			if (worldCollectables[i].itemDefinition == inventorySlotPlayerData.itemDefinition && (worldCollectables[i].worldObject.canInteract || worldCollectables[i].GetComponent<DroppableWB>() != null))
			{
				relatedCollectableCount++;
			}
		}
		if (worldCollectables.Length >= WORLD_COLLECTABLE_LIMIT || relatedCollectableCount >= ITEM_COLLECTABLE_LIMIT)
		{
			return;
		}
		// The item is spawned at the player's position before one unit is removed from the slot.
		DroppableWB droppableWB = DropItem(inventorySlotPlayerData.itemDefinition, Game.Session.playerAvatar.character.transform.position);
		droppableWB.dropHeightOffset = 0.5f;
		Game.Session.Player.RemoveInventoryItem(slotIndex, 1);
	}

	/// <summary>
	/// Spawns a collectable prefab under the current world's object root and returns the added
	/// DroppableWB so the caller can adjust it.
	/// </summary>
	public DroppableWB DropItem(ItemDefinition itemDef, Vector3 pos)
	{
		CollectableWB item = GameObject.Instantiate(Game.Session.prefabLibrary.collectable);
		item.itemDefinition = itemDef;
		item.transform.SetParent(Game.Session.World.current.worldObjects.transform);
		item.transform.position = pos;
		return item.gameObject.AddComponent<DroppableWB>();
	}

	/// <summary>
	/// The inventory opens in GIFT mode; OnGiftsSelected runs once the UI deactivates.
	/// </summary>
	public void SelectGiftsFor(Character giftRecipient)
	{
		if (Game.Session.paused || giftRecipient == null)
		{
			return;
		}
		_modeType = InventoryModeType.GIFT;
		_targetGiftRecipient = giftRecipient;
		Game.Session.gameCanvas.UiDeactivatedEvent += OnGiftsSelected;
		Game.Session.gameCanvas.ActivateUi(UiMode.INVENTORY);
		_targetGiftRecipient.AttemptCharacterPause();
	}

	/// <summary>
	/// Only accepted in GIFT mode. Indexes are appended, so repeated calls add to the list until a
	/// selection handler clears it.
	/// </summary>
	public void SetGiftSlots(List<UiInventorySlot> giftSlots)
	{
		if (_modeType != InventoryModeType.GIFT || giftSlots.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < giftSlots.Count; i++)
		{
			_targetGiftSlotIndexes.Add(giftSlots[i].GetOffsetSlotIndex());
		}
	}

	/// <summary>
	/// If slots were chosen, the recipient interacts with the player. If the game is not already
	/// paused, it pauses and a sequence hides the dialog characters and slides the inventory to
	/// local Y -300 over 0.25 s; completion unpauses. Gift state is reset whether or not anything
	/// was chosen.
	/// </summary>
	private void OnGiftsSelected()
	{
		Game.Session.gameCanvas.UiDeactivatedEvent -= OnGiftsSelected;
		if (_targetGiftSlotIndexes.Count > 0)
		{
			_targetGiftRecipient.PlayerInteract();
			if (Game.Session.paused == false)
			{
				_pauseLevel = Game.Session.Pause();
				TweenUtils.KillSequence(_invSequence, false, true);
				_invSequence = DOTween.Sequence().OnComplete(OnHideDialogCharactersComplete);
				Game.Session.gameCanvas.dialogContainer.DialogWith(null, -1, null, -1, _invSequence);
				if (Game.Session.gameCanvas.inventoryContainer.inventory.isShowing == false)
				{
					// Inserting at the sequence's current duration places the slide after the
					// tweens DialogWith added; for example, 0.5 s of hide tweens means the slide
					// starts at 0.5 s.
					_invSequence.Insert(_invSequence.Duration(true), Game.Session.gameCanvas.inventoryContainer.inventory.transform.DOLocalMoveY(-300f, 0.25f).SetEase(Ease.OutSine));
					Game.Session.gameCanvas.inventoryContainer.inventory.isShowing = true;
				}
				_invSequence.Play();
			}
		}
		_targetGiftSlotIndexes.Clear();
		_targetGiftRecipient = null;
		_modeType = InventoryModeType.NORMAL;
	}

	/// <summary>
	/// desiredItems are appended to the stored list and stay there until OnItemsSelected clears
	/// them.
	/// </summary>
	public void SelectItemsFor(ItemRecipientWB itemRecipient, int maxSlotCount = 0, List<ItemDefinition> desiredItems = null)
	{
		if (Game.Session.paused || itemRecipient == null)
		{
			return;
		}
		_modeType = InventoryModeType.GIFT;
		_targetItemRecipient = itemRecipient;
		_maxGiftSlotCount = maxSlotCount;
		if (desiredItems != null)
		{
			_desiredGiftItems.AddRange(desiredItems);
		}
		Game.Session.gameCanvas.UiDeactivatedEvent += OnItemsSelected;
		Game.Session.gameCanvas.ActivateUi(UiMode.INVENTORY);
	}

	/// <summary>
	/// Receive is called even when no slot was selected, then all item-selection state is reset.
	/// </summary>
	private void OnItemsSelected()
	{
		Game.Session.gameCanvas.UiDeactivatedEvent -= OnItemsSelected;
		_targetItemRecipient.Receive();
		_targetGiftSlotIndexes.Clear();
		_targetItemRecipient = null;
		_maxGiftSlotCount = 0;
		_desiredGiftItems.Clear();
		_modeType = InventoryModeType.NORMAL;
	}

	/// <summary>
	/// An empty desired list means any item is accepted.
	/// </summary>
	public bool IsDesiredGiftItem(ItemDefinition itemDef)
	{
		if (_desiredGiftItems.Count == 0 || _desiredGiftItems.Contains(itemDef) == true)
		{
			return true;
		}
		return false;
	}

	private void OnHideDialogCharactersComplete()
	{
		_pauseLevel = Game.Session.Unpause(_pauseLevel);
	}

	/// <summary>
	/// Relies on the returned slot list lining up by position with _targetGiftSlotIndexes. An
	/// itemCount of 0 or less matches any count. For example, with indexes [4, 7] where slot 7
	/// holds three of the item, a count of 3 returns 7, a count of 2 returns -1, and 0 returns 7.
	/// </summary>
	public int GetTargetGiftSlotIndexWithItem(ItemDefinition itemDef, int itemCount = 0)
	{
		List<InventorySlotPlayerData> inventorySlotsPlayerData = Game.Session.Player.GetInventorySlotsByIndexes(_targetGiftSlotIndexes);
		int foundTargetGiftSlotIndex = -1;
		for (int i = 0; i < inventorySlotsPlayerData.Count; i++)
		{
			if (inventorySlotsPlayerData[i] != null && inventorySlotsPlayerData[i].itemDefinition == itemDef)
			{
				if (itemCount <= 0 || inventorySlotsPlayerData[i].itemCount == itemCount)
				{
					foundTargetGiftSlotIndex = _targetGiftSlotIndexes[i];
					break;
				}
			}
		}
		return foundTargetGiftSlotIndex;
	}

	/// <summary>
	/// One-shot: it unsubscribes and then starts the behavior held by UseItemInSlot.
	/// </summary>
	private void OnUiDeactivated()
	{
		Game.Session.gameCanvas.UiDeactivatedEvent -= OnUiDeactivated;
		if (_behaviorItem != null)
		{
			Game.Session.playerAvatar.character.StartItemBehavior(_behaviorItem);
			_behaviorItem = null;
		}
	}

	/// <summary>
	/// Removing a handler that is not subscribed does nothing, so all three can be removed
	/// unconditionally.
	/// </summary>
	public void Destructor()
	{
		TweenUtils.KillSequence(_invSequence, false, true);
		Game.Session.gameCanvas.UiDeactivatedEvent -= OnUiDeactivated;
		Game.Session.gameCanvas.UiDeactivatedEvent -= OnGiftsSelected;
		Game.Session.gameCanvas.UiDeactivatedEvent -= OnItemsSelected;
	}
}
