/*
 * Drives an inventory grid of slot widgets: it reads per-frame input, shows matching button
 * prompts and applies use, move/swap, and gift-selection actions to the slots. Activate and
 * Deactivate gate all input handling through _isActive, and Update does nothing until Activate has
 * chosen an active slot. The visible row is kept in a player global flag rather than a field, so
 * it survives between sessions. Activate, Deactivate, Start and SetActiveSlot all read or write
 * that flag and scroll the slot container to match. Inventory-change events trigger an animated
 * Refresh, and scene arrival resets slot alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class UiInventory : MonoBehaviour
{
	public const int INVENTORY_COLUMN_COUNT = 9;
	/// <summary>
	/// Alpha for dimmed slots. Invalid slots always get this value in SetSlotsAlpha, whatever alpha
	/// is requested.
	/// </summary>
	public const float SLOT_FADE_ALPHA = 0.375f;
	public const string GLOBAL_FLAG_INVENTORY_ROW = "ui_inventory_row";
	
	private const string PROMPT_LABEL_USE = "USE";
	private const string PROMPT_LABEL_UNEQUIP = "UNEQUIP";
	private const string PROMPT_LABEL_MOVE = "MOVE";
	private const string PROMPT_LABEL_PLACE = "PLACE";
	private const string PROMPT_LABEL_SWAP = "SWAP";
	private const string PROMPT_LABEL_COMBINE = "COMBINE";
	private const string PROMPT_LABEL_DROP = "DROP";
	private const string PROMPT_LABEL_CANCEL = "CANCEL";
	private const string PROMPT_LABEL_SELECT = "SELECT";
	private const string PROMPT_LABEL_UNSELECT = "UNSELECT";
	private const string PROMPT_LABEL_CONFIRM = "CONFIRM";
	private const string PROMPT_LABEL_CLOSE = "CLOSE";
	
	public CanvasGroup canvasGroup;
	public UiInventoryContainer inventoryContainer;
	public RectTransform inventorySlotsContainer;
	public List<UiInventorySlot> inventorySlots;
	public Color textColor;
	public Color outlineColor;
	public Color maxTextColor;
	public Color maxOutlineColor;
	public Color altTextColor;
	public Color altOutlineColor;
	public AudioClipVol sfxOpenInv;
	public AudioClipVol sfxCloseInv;
	public AudioClipVol sfxMoveInvSlot;
	public AudioClipVol sfxSelectInvSlot;
	public AudioClipVol sfxUnselectInvSlot;
	public AudioClipVol sfxSwapInvSlot;
	public AudioClipVol sfxCancel;

	/// <summary>
	/// Anchored position with row 0 showing; every row scroll is computed as an offset from this
	/// base.
	/// </summary>
	private Vector3 _inventorySlotsContainerOrigPos;
	private bool _isShowing;
	private bool _isActive;
	private int _rowOffset;
	/// <summary>
	/// Slot the cursor is on. Update reads it every frame while active, so it must be set before
	/// activation completes.
	/// </summary>
	private UiInventorySlot _activeSlot;
	/// <summary>
	/// Non-null only while a slot has been picked up in move mode; cleared on swap, cancel or
	/// Deactivate.
	/// </summary>
	private UiInventorySlot _moveSlot;
	/// <summary>
	/// Slots chosen in gift mode, in selection order; handed to the inventory on confirm and
	/// cleared on Deactivate.
	/// </summary>
	private List<UiInventorySlot> _giftSlots;
	
	private Sequence _inventorySequence;
	private Tweener _rowTweener;

	public int rowOffset
	{
		get { return _rowOffset; }
	}

	public UiInventorySlot activeSlot
	{
		get { return _activeSlot; }
		set { _activeSlot = value; }
	}

	public bool isShowing
	{
		get { return _isShowing; }
		set { _isShowing = value; }
	}

	public bool isActive
	{
		get { return _isActive; }
	}

	void Awake()
	{
		// Captured before Start applies any row offset, so it stays the row-0 base.
		_inventorySlotsContainerOrigPos = inventorySlotsContainer.anchoredPosition;
		
		_isShowing = true;

		_giftSlots = new List<UiInventorySlot>();
	}

	void Start()
	{
		Game.Session.Player.InventoryChangeEvent += OnInventoryChange;
		Game.Session.World.SceneArriveEvent += OnSceneArrive;
		
		// Seeds the row flag with 0 on first run, so the arithmetic below and in Activate never
		// sees the unset value.
		if(Game.Session.Player.GetGlobalFlag(GLOBAL_FLAG_INVENTORY_ROW) == GameFlag.VALUE_NOT_SET)
		{
			Game.Session.Player.SetGlobalFlag(GLOBAL_FLAG_INVENTORY_ROW, 0);
		}
		
		// Jumps straight to the stored row without a tween: the container moves up 92 units per
		// row, so row 2 gives an offset of 184.
		inventorySlotsContainer.anchoredPosition = _inventorySlotsContainerOrigPos + Vector3.up * (Game.Session.Player.GetGlobalFlag(GLOBAL_FLAG_INVENTORY_ROW) * 92);
		
		Refresh();
		
		SetSlotsAlpha(1.0f);
	}
	
	void Update()
	{
		// Update also assumes _activeSlot is non-null, which Activate guarantees before setting
		// _isActive.
		if(!_isActive)
		{
			return;
		}
		
		// -----------------------------------------------------
		// SHOW INPUT TARGET NAME AND DESCRIPTION
		// -----------------------------------------------------
		if(_activeSlot.playerData != null)
		{
			// For a non-simple item view only the name is shown; otherwise the description is
			// passed as well.
			if(inventoryContainer.isViewingItem && inventoryContainer.viewingItem.viewType != ItemViewType.SIMPLE)
			{
				inventoryContainer.ShowInputTargetName(_activeSlot.playerData.itemDefinition.itemName);
			}
			else
			{
				inventoryContainer.ShowInputTargetName(_activeSlot.playerData.itemDefinition.itemName, _activeSlot.playerData.itemDefinition.itemDescription);
			}
		}
		
		// -----------------------------------------------------
		// IF WE'RE VIEWING AN ITEM DON'T SHOW INPUT PROMPTS
		// -----------------------------------------------------
		if(inventoryContainer.isViewingItem)
		{
			return;
		}

		switch(Game.Session.Inventory.modeType)
		{
			case InventoryModeType.NORMAL :
				if(_moveSlot == null)
				{
					if(_activeSlot.playerData != null)
					{
						// Prompt text priority: a non-empty useLabel wins; otherwise NONE hides
						// the prompt; otherwise an equip item sitting in the equipped slot shows
						// UNEQUIP; otherwise the enum name is used.
						string item1Input = _activeSlot.playerData.itemDefinition.useType.ToString();
						if(!StringUtils.IsEmpty(_activeSlot.playerData.itemDefinition.useLabel))
						{
							item1Input = _activeSlot.playerData.itemDefinition.useLabel;
						}
						else if(_activeSlot.playerData.itemDefinition.useType == ItemUseType.NONE)
						{
							item1Input = null;
						}
						else if(_activeSlot.playerData.itemDefinition.useType == ItemUseType.EQUIP && _activeSlot.GetOffsetSlotIndex() == Game.Session.Player.equippedSlotIndex)
						{
							item1Input = PROMPT_LABEL_UNEQUIP;
						}

						Game.Session.gameCanvas.statusContainer.ShowInputPrompts(item1Input, PROMPT_LABEL_MOVE, null, PROMPT_LABEL_CLOSE);
						// Same test as the use branch below, so the prompt looks dimmed exactly
						// when pressing it would do nothing.
						Game.Session.gameCanvas.statusContainer.FadeInputPrompts(_activeSlot.playerData.itemDefinition.useType == ItemUseType.NONE || _activeSlot.isInvalid());

						// -----------------------------------------------------
						// USE / EQUIP ITEM
						// -----------------------------------------------------
						if(Game.Input.GetButtonDown("UiInteract") && _activeSlot.playerData.itemDefinition.useType != ItemUseType.NONE && !_activeSlot.isInvalid())
						{
							if(Game.Session.Inventory.UseItemInSlot(_activeSlot.GetOffsetSlotIndex()))
							{
								Refresh(true);
							}
						}
						// -----------------------------------------------------
						// MOVE MODE WITH SLOT CONTAINING ITEM
						// -----------------------------------------------------
						else if(Game.Input.GetButtonDown("UiAltInteract"))
						{
							// Enters move mode. The item stays in place until a target is
							// confirmed with the same button.
							_moveSlot = _activeSlot;
							_moveSlot.ToggleIndicator(true);
						
							// SFX
							Game.Session.Audio.Play(AudioCategory.SOUND, sfxSelectInvSlot.clip, sfxSelectInvSlot.volume, 0.75f);
						}
						// -----------------------------------------------------
						// DEACTIVATE UI WITH ITEM IN SLOT
						// -----------------------------------------------------
						else if(Game.Input.GetButtonDown("UiCancel") && !Game.Session.gameCanvas.locked)
						{
							Game.Session.gameCanvas.DeactivateUi();
						}
					}
					else
					{
						Game.Session.gameCanvas.statusContainer.ShowInputPrompts(null, null, null, PROMPT_LABEL_CLOSE);

						// -----------------------------------------------------
						// DEACTIVATE UI WITHOUT ITEM IN SLOT
						// -----------------------------------------------------
						if(Game.Input.GetButtonDown("UiCancel") && !Game.Session.gameCanvas.locked)
						{
							Game.Session.gameCanvas.DeactivateUi();
						}
					}
				}
				else
				{
					// Default target action is SWAP. An empty target reads PLACE, and a different
					// slot holding the same stackable item reads COMBINE.
					string item2Input = PROMPT_LABEL_SWAP;
					if(_activeSlot.playerData == null)
					{
						item2Input = PROMPT_LABEL_PLACE;
					}
					// -----------------------------------------------------
					// SUPPORT STACKABLE ITEMS
					// -----------------------------------------------------
					else if(_activeSlot.playerData.itemDefinition == _moveSlot.playerData.itemDefinition && _moveSlot.playerData.itemDefinition.stackable && _activeSlot != _moveSlot)
					{
						item2Input = PROMPT_LABEL_COMBINE;
					}
					
					Game.Session.gameCanvas.statusContainer.ShowInputPrompts(null, item2Input, null, PROMPT_LABEL_CANCEL);
					// The second prompt dims when the target is the picked slot itself, or holds
					// the same stackable item already at stackLimit. This mirrors the swap guard
					// below.
					Game.Session.gameCanvas.statusContainer.FadeInputPrompts(false, _activeSlot == _moveSlot || (_activeSlot.playerData != null && _activeSlot.playerData.itemDefinition == _moveSlot.playerData.itemDefinition && _moveSlot.playerData.itemDefinition.stackable && _activeSlot.playerData.itemCount == _activeSlot.playerData.itemDefinition.stackLimit));

					// -----------------------------------------------------
					// SWAP INVENTORY SLOTS
					// -----------------------------------------------------
					if(Game.Input.GetButtonDown("UiAltInteract") && _activeSlot != _moveSlot && (_activeSlot.playerData == null || _activeSlot.playerData.itemDefinition != _moveSlot.playerData.itemDefinition || !_moveSlot.playerData.itemDefinition.stackable || _activeSlot.playerData.itemCount != _activeSlot.playerData.itemDefinition.stackLimit))
					{
						_moveSlot.SwapWithSlot(_activeSlot);
						_moveSlot.ToggleIndicator(false);
						_moveSlot = null;
						SetSlotsAlpha(1.0f);

						// SFX
						Game.Session.Audio.Play(AudioCategory.SOUND, sfxSwapInvSlot.clip, sfxSwapInvSlot.volume);
					}
					// -----------------------------------------------------
					// CANCEL MOVE
					// -----------------------------------------------------
					else if(Game.Input.GetButtonDown("UiCancel"))
					{
						_moveSlot.ToggleIndicator(false);
						// Returns focus to the slot the item was picked from.
						_moveSlot.button.Select();
						_moveSlot = null;
						
						// SFX
						Game.Session.Audio.Play(AudioCategory.SOUND, sfxCancel.clip, sfxCancel.volume);
					}
				}

				// -----------------------------------------------------
				// OPEN INVENTORY (CLOSE UI)
				// -----------------------------------------------------
				if(!Game.Session.gameCanvas.locked && Game.Input.GetButtonDown("UiMenu"))
				{
					Game.Session.gameCanvas.DeactivateUi();
				}
				break;
			
			case InventoryModeType.GIFT :
				string selectInput = PROMPT_LABEL_SELECT;
				if(_giftSlots.Contains(_activeSlot))
				{
					selectInput = PROMPT_LABEL_UNSELECT;
				}
				
				Game.Session.gameCanvas.statusContainer.ShowInputPrompts(PROMPT_LABEL_CONFIRM, selectInput, null, PROMPT_LABEL_CANCEL);
				// The first prompt dims with no selections. The second dims when the active slot
				// cannot be toggled, using the same conditions as the selection branch below.
				Game.Session.gameCanvas.statusContainer.FadeInputPrompts(_giftSlots.Count <= 0, _activeSlot.playerData == null || !_activeSlot.playerData.itemDefinition.giftable || _activeSlot.isInvalid() || !Game.Session.Inventory.IsDesiredGiftItem(_activeSlot.playerData.itemDefinition) || (Game.Session.Inventory.maxGiftSlotCount > 0 && _giftSlots.Count >= Game.Session.Inventory.maxGiftSlotCount && !_giftSlots.Contains(_activeSlot)));

				// -----------------------------------------------------
				// CONFIRM GIFT
				// -----------------------------------------------------
				if(Game.Input.GetButtonDown("UiInteract") && _giftSlots.Count > 0)
				{
					Game.Session.Inventory.SetGiftSlots(_giftSlots);
					Game.Session.gameCanvas.DeactivateUi();
				}
				// -----------------------------------------------------
				// SELECT / UNSELECT GIFT ITEM
				// -----------------------------------------------------
				else if(Game.Input.GetButtonDown("UiAltInteract") && _activeSlot.playerData != null && !_activeSlot.isInvalid() && _activeSlot.playerData.itemDefinition.giftable && Game.Session.Inventory.IsDesiredGiftItem(_activeSlot.playerData.itemDefinition) && (Game.Session.Inventory.maxGiftSlotCount <= 0 || _giftSlots.Count < Game.Session.Inventory.maxGiftSlotCount || _giftSlots.Contains(_activeSlot)))
				{
					if(!_giftSlots.Contains(_activeSlot))
					{
						_giftSlots.Add(_activeSlot);
						_activeSlot.ToggleIndicator(true);
						
						// SFX
						Game.Session.Audio.Play(AudioCategory.SOUND, sfxSelectInvSlot.clip, sfxSelectInvSlot.volume, 0.75f);
					}
					else
					{
						_activeSlot.ToggleIndicator(false);
						_giftSlots.Remove(_activeSlot);
						
						// SFX
						Game.Session.Audio.Play(AudioCategory.SOUND, sfxUnselectInvSlot.clip, sfxUnselectInvSlot.volume, 0.75f);
					}
					
					// Re-dims the grid after every toggle, since reaching or leaving the cap
					// changes which slots are still eligible.
					SetSlotsAlpha(SLOT_FADE_ALPHA, true);
				}
				// -----------------------------------------------------
				// CANCEL GIFT
				// -----------------------------------------------------
				else if(Game.Input.GetButtonDown("UiCancel"))
				{
					Game.Session.gameCanvas.DeactivateUi();

					// SFX
					Game.Session.Audio.Play(AudioCategory.SOUND, sfxCancel.clip, sfxCancel.volume);
				}
				break;
		}
	}
	
	public void Activate()
	{
		if(_isActive)
		{
			return;
		}
		
		// Makes the grid interactable again, since Deactivate turns interactable off.
		canvasGroup.interactable = true;
		
		if(_activeSlot == null)
		{
			// First use picks the leftmost slot of the stored row: row 1 gives index 9.
			_activeSlot = inventorySlots[Game.Session.Player.GetGlobalFlag(GLOBAL_FLAG_INVENTORY_ROW) * INVENTORY_COLUMN_COUNT];
		}
		
		_activeSlot.button.Select();
		
		_isActive = true;
	}
	
	public void Deactivate()
	{
		if(!_isActive)
		{
			return;
		}
		
		// -----------------------------------------------------
		// MOVE MODE
		// -----------------------------------------------------
		if(_moveSlot != null)
		{
			_moveSlot.ToggleIndicator(false);
			_moveSlot.button.Select();
			_moveSlot = null;
		}
		
		// -----------------------------------------------------
		// GIFT MODE
		// -----------------------------------------------------
		for(int i = 0; i < _giftSlots.Count; i++)
		{
			_giftSlots[i].ToggleIndicator(false);
		}
		
		_giftSlots.Clear();
		
		// Clears UI focus so no slot stays highlighted while inactive.
		Game.Session.eventSystem.SetSelectedGameObject(null);
		
		canvasGroup.interactable = false;
		
		// Row 0 is the resting row; a nonzero stored row is collapsed back to 0 only when it holds
		// no items.
		if(Game.Session.Player.GetGlobalFlag(GLOBAL_FLAG_INVENTORY_ROW) != 0)
		{
			// -----------------------------------------------------
			// DETERMINE IF TO CLOSE OFF BOTTOM ROW
			// -----------------------------------------------------
			int firstIndexOfRow = Game.Session.Player.GetGlobalFlag(GLOBAL_FLAG_INVENTORY_ROW) * INVENTORY_COLUMN_COUNT;
			bool shouldClose = true;
			
			// Scans the nine slots of the stored row; row 2 covers indices 18 to 26.
			for(int i = firstIndexOfRow; i < firstIndexOfRow + INVENTORY_COLUMN_COUNT; i++)
			{
				if(inventorySlots[i].playerData != null)
				{
					// FOUND ITEM IN SLOT, DONT CLOSE OFF BOTTOM ROW
					shouldClose = false;
					break;
				}
			}
			
			if(shouldClose)
			{
				Game.Session.Player.SetGlobalFlag(GLOBAL_FLAG_INVENTORY_ROW, 0);
				
				if(_activeSlot != null)
				{
					// Steps the cursor up one row at a time until it reaches row 0: index 13
					// becomes 4. Mathf.Max keeps the index from going negative.
					while(_activeSlot.slotIndex >= INVENTORY_COLUMN_COUNT)
					{
						_activeSlot = inventorySlots[Mathf.Max(0, _activeSlot.slotIndex - INVENTORY_COLUMN_COUNT)];
					}
				}
				
				// Kills any running scroll first so two tweens never drive the container at once.
				TweenUtils.KillTweener(_rowTweener);
				_rowTweener = inventorySlotsContainer.DOAnchorPos3D(_inventorySlotsContainerOrigPos + Vector3.up * (Game.Session.Player.GetGlobalFlag(GLOBAL_FLAG_INVENTORY_ROW) * 92), 0.2f).SetEase(Ease.OutSine);
			}
		}
		
		_isActive = false;
	}

	public void Refresh(bool animate = false)
	{
		// Any running refresh animation is killed first. Without animate, the sequence stays null
		// and each slot receives null.
		TweenUtils.KillSequence(_inventorySequence, true);
		_inventorySequence = null;
		if(animate)
		{
			_inventorySequence = DOTween.Sequence();
		}
		
		for(int i = 0; i < inventorySlots.Count; i++)
		{
			// Each slot refreshes against the shared sequence, which is played only after every
			// slot has been handled.
			inventorySlots[i].Refresh(_inventorySequence);
		}
		
		if(animate)
		{
			_inventorySequence.Play();
		}
	}
	
	/// <summary>
	/// Inventory data changes always refresh with animation.
	/// </summary>
	private void OnInventoryChange()
	{
		Refresh(true);
	}
	
	private void OnSceneArrive()
	{
		SetSlotsAlpha(1.0f);
	}
	
	/// <summary>
	/// With onlyNonGifts, slots that cannot currently be gifted get the requested alpha and
	/// eligible ones stay at 1.0. The eligibility test matches the gift-mode checks in Update.
	/// Without it, every valid slot gets alpha.
	/// </summary>
	public void SetSlotsAlpha(float alpha, bool onlyNonGifts = false)
	{
		if(onlyNonGifts)
		{
			for(int i = 0; i < inventorySlots.Count; i++)
			{
				if(inventorySlots[i].playerData == null || !inventorySlots[i].playerData.itemDefinition.giftable || !Game.Session.Inventory.IsDesiredGiftItem(inventorySlots[i].playerData.itemDefinition) || (Game.Session.Inventory.maxGiftSlotCount > 0 && _giftSlots.Count >= Game.Session.Inventory.maxGiftSlotCount && !_giftSlots.Contains(inventorySlots[i])))
				{
					inventorySlots[i].canvasGroup.alpha = inventorySlots[i].isInvalid() ? SLOT_FADE_ALPHA : alpha;
				}
				else
				{
					inventorySlots[i].canvasGroup.alpha = inventorySlots[i].isInvalid() ? SLOT_FADE_ALPHA : 1.0f;
				}
			}
		}
		else
		{
			for(int i = 0; i < inventorySlots.Count; i++)
			{
				inventorySlots[i].canvasGroup.alpha = inventorySlots[i].isInvalid() ? SLOT_FADE_ALPHA : alpha;
			}
		}
	}

	public void SetActiveSlot(UiInventorySlot inventorySlot)
	{
		_activeSlot = inventorySlot;
		// Stores the row of the newly focused slot: index 20 divided by 9 gives row 2. The
		// division is already integer, and the clamp bounds the row by slot count over 9.
		Game.Session.Player.SetGlobalFlag(GLOBAL_FLAG_INVENTORY_ROW, Mathf.Clamp(Mathf.FloorToInt(_activeSlot.slotIndex / INVENTORY_COLUMN_COUNT), 0, Mathf.FloorToInt(inventorySlots.Count / INVENTORY_COLUMN_COUNT)));
		
		TweenUtils.KillTweener(_rowTweener);
		// Scrolls to that row over 0.2 seconds, replacing any scroll tween still in progress.
		_rowTweener = inventorySlotsContainer.DOAnchorPos3D(_inventorySlotsContainerOrigPos + Vector3.up * (Game.Session.Player.GetGlobalFlag(GLOBAL_FLAG_INVENTORY_ROW) * 92), 0.2f).SetEase(Ease.OutSine);
		
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxMoveInvSlot.clip, sfxMoveInvSlot.volume);
	}

	/// <summary>
	/// Kills both tweens and removes the two handlers added in Start, so no events reach this
	/// destroyed component.
	/// </summary>
	void OnDestroy()
	{
		TweenUtils.KillSequence(_inventorySequence);
		TweenUtils.KillTweener(_rowTweener);

		Game.Session.Player.InventoryChangeEvent -= OnInventoryChange;
		Game.Session.World.SceneArriveEvent -= OnSceneArrive;
	}
}
