/*
 * Represents one inventory grid cell, showing the player's item at the cell's position offset by
 * the inventory's scrolled rows. Refresh reads that item and draws its icon and label: an "E"
 * mark, a stack count or nothing. When given a sequence, Refresh also adds a pop animation if the
 * contents or equipped state changed since the last call, judged against a snapshot copied at the
 * end of each call. Selecting the cell makes it the inventory's active slot. isInvalid reports
 * whether the held item breaks the current world's rules.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class UiInventorySlot : MonoBehaviour, ISelectHandler
{
    public UiInventory inventory;

    public int slotIndex;
    public Image itemIcon;
    public Image indicator;
    public Text countLabel;

    private Button _button;
    private CanvasGroup _canvasGroup;
    private Vector2 _countLabelOrigPos;
    private Outline _countLabelOutline;

    /// <summary>
    /// Snapshot of the data and equipped flag from the previous Refresh, used to detect changes. It
    /// is allocated once in Awake and then overwritten through CopyFrom.
    /// </summary>
    private InventorySlotPlayerData _storedPlayerData;
    private bool _isEquipped;

    private InventorySlotPlayerData _playerData;

    public Button button
    {
        get { return _button; }
    }

    public CanvasGroup canvasGroup
    {
        get { return _canvasGroup; }
    }

    public InventorySlotPlayerData playerData
    {
        get { return _playerData; }
    }

    private void Awake()
    {
        _button = GetComponent<Button>();
        _canvasGroup = GetComponent<CanvasGroup>();
        _countLabelOrigPos = countLabel.rectTransform.anchoredPosition;
        _countLabelOutline = countLabel.GetComponent<Outline>();

        _storedPlayerData = new InventorySlotPlayerData();
    }

    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

    public void Refresh(Sequence sequence = null)
    {
        _playerData = Game.Session.Player.GetInventorySlotByIndex(GetOffsetSlotIndex());

        bool isEquipped = GetOffsetSlotIndex() == Game.Session.Player.equippedSlotIndex;

        // Resetting to defaults on every call keeps the smaller font and left shift of a two-digit
        // count from sticking after the count drops.
        countLabel.fontSize = 34;
        countLabel.rectTransform.anchoredPosition = _countLabelOrigPos;

        if (_playerData != null)
        {
            itemIcon.sprite = _playerData.itemDefinition.uiSprite;
            itemIcon.color = itemIcon.color.ColorAlpha(1f);
            itemIcon.SetNativeSize();

            // The equipped mark takes priority over any stack count.
            if (isEquipped)
            {
                countLabel.text = "E";
                countLabel.transform.localScale = new Vector3(1.125f, 1.125f, 1f);
                countLabel.color = inventory.altTextColor;
                _countLabelOutline.effectColor = inventory.altOutlineColor;
            }
            else if (_playerData.itemDefinition.stackable)
            {
                countLabel.text = _playerData.itemCount.ToString();
                // Counts of 10 or more switch to font size 30 and shift 15 units left to fit.
                if (_playerData.itemCount > 9)
                {
                    countLabel.fontSize = 30;
                    countLabel.rectTransform.anchoredPosition = _countLabelOrigPos + (Vector2.left * 15f);
                }

                // Below the stack limit the count uses normal colours; at or above it, the label
                // is enlarged and uses the max colours. With a limit of 5, a count of 5 shows as
                // max.
                if (_playerData.itemCount < _playerData.itemDefinition.stackLimit)
                {
                    countLabel.transform.localScale = Vector3.one;
                    countLabel.color = inventory.textColor;
                    _countLabelOutline.effectColor = inventory.outlineColor;
                }
                else
                {
                    countLabel.transform.localScale = new Vector3(1.125f, 1.125f, 1f);
                    countLabel.color = inventory.maxTextColor;
                    _countLabelOutline.effectColor = inventory.maxOutlineColor;
                }
            }
            else
            {
                countLabel.text = string.Empty;
            }

            if (sequence != null)
            {
                if (!_playerData.IsIdenticalTo(_storedPlayerData) || isEquipped != _isEquipped)
                {
                    // The icon pops to 1.32 by default. It dips to 0.75 when the same item's count
                    // fell, or when the only change is becoming unequipped. Example: 5 of an item
                    // dropping to 4 gives 0.75, while gaining a new item gives 1.32.
                    float scale = 1.32f;
                    if (!_playerData.IsIdenticalTo(_storedPlayerData) &&
                        _storedPlayerData != null &&
                        _playerData.itemDefinition == _storedPlayerData.itemDefinition &&
                        _playerData.itemCount < _storedPlayerData.itemCount)
                    {
                        scale = 0.75f;
                    }
                    else if (_playerData.IsIdenticalTo(_storedPlayerData) &&
                        isEquipped != _isEquipped && !isEquipped)
                    {
                        scale = 0.75f;
                    }

                    // The icon scales for 0.15 s and returns to 1 over the next 0.15 s. Both
                    // tweens go into the caller's sequence, so all slots refreshed with it animate
                    // together.
                    sequence.Insert(0f, DOTween.To(
                        () => itemIcon.transform.localScale,
                        x => itemIcon.transform.localScale = x,
                        new Vector3(scale, scale, 1f), 0.15f).SetEase(Ease.OutSine));

                    sequence.Insert(0.15f, DOTween.To(
                        () => itemIcon.transform.localScale,
                        x => itemIcon.transform.localScale = x,
                        Vector3.one, 0.15f).SetEase(Ease.InSine));
                }
            }
        }
        else
        {
            itemIcon.sprite = null;
            itemIcon.color = itemIcon.color.ColorAlpha(0f);
            countLabel.text = string.Empty;
        }

        // The snapshot is updated on every call, including for empty slots, so the next Refresh
        // compares against this state.
        _storedPlayerData.CopyFrom(_playerData);
        _isEquipped = isEquipped;
    }

    /// <summary>
    /// A shown indicator uses 0.8 alpha; a hidden one uses 0.
    /// </summary>
    public void ToggleIndicator(bool show)
    {
        if (show)
        {
            indicator.color = indicator.color.ColorAlpha(0.8f);
        }
        else
        {
            indicator.color = indicator.color.ColorAlpha(0f);
        }
    }

    /// <summary>
    /// Does nothing when this slot is empty or when swapping with itself. Otherwise it swaps the
    /// two entries at their offset indices and asks the inventory to refresh.
    /// </summary>
    public void SwapWithSlot(UiInventorySlot otherSlot)
    {
        if (_playerData == null || this == otherSlot)
        {
            return;
        }

        Game.Session.Player.SwapInventorySlots(GetOffsetSlotIndex(), otherSlot.GetOffsetSlotIndex());
        inventory.Refresh();
    }

    /// <summary>
    /// Example: with rowOffset 2, slot 3 maps to 2 * INVENTORY_COLUMN_COUNT + 3 in the player's
    /// inventory.
    /// </summary>
    public int GetOffsetSlotIndex()
    {
        return ((inventory.rowOffset * UiInventory.INVENTORY_COLUMN_COUNT) + slotIndex);
    }

    /// <summary>
    /// An empty slot is never invalid. For a held item, the rules are checked in order against the
    /// current world's info, and the first match returns true.
    /// </summary>
    public bool isInvalid()
    {
        if (_playerData != null)
        {
            // Item is equipable, but ground is not diggable.
            if (_playerData.itemDefinition.useType == ItemUseType.EQUIP &&
                !Game.Session.World.current.worldInfoDefinition.digableGround)
            {
                return true;
            }

            // Scene has VOID item realm, but slot item is not VOID.
            if (_playerData.itemDefinition.exclusiveRealmType == ItemRealmType.NON_VOID &&
                Game.Session.World.current.worldInfoDefinition.itemRealmType == ItemRealmType.VOID)
            {
                return true;
            }
            // Item is exclusive, but not to the current realm.
            else if (_playerData.itemDefinition.exclusiveRealmType != ItemRealmType.NONE &&
                _playerData.itemDefinition.exclusiveRealmType != ItemRealmType.NON_VOID &&
                _playerData.itemDefinition.exclusiveRealmType != Game.Session.World.current.worldInfoDefinition.itemRealmType)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Fired by the event system when navigation or the pointer selects this slot's selectable.
    /// </summary>
    public void OnSelect(BaseEventData eventData)
    {
        inventory.SetActiveSlot(this);
    }

    private void OnDestroy()
    {
        
    }
}
