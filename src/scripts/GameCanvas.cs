/*
 * Runs one modal UI mode at a time on the canvas. ActivateUi and DeactivateUi each build a DOTween
 * sequence of open or close animations, and that sequence's completion callback (UiActivated or
 * UiDeactivated) finishes the mode change. Both calls lock the canvas until the next Update clears
 * the lock and raises UiActivatedEvent or UiDeactivatedEvent. On deactivation, Update also resets
 * the mode to INACTIVE and undoes the game pause taken on activation. Closing OPTIONS while
 * exiting opens CONFIRM, and a confirmed CONFIRM opens EXITGAME, whose completion loads the title
 * scene.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rewired;

public class GameCanvas : MonoBehaviour
{
    public delegate void GameCanvasDelegate();
    /// <summary>
    /// Raised from Update on the frame after an open or close sequence completes, not from inside
    /// the tween callback.
    /// </summary>
    public event GameCanvasDelegate UiActivatedEvent;
    public event GameCanvasDelegate UiDeactivatedEvent;

    public Image atmosphereOverlay;

    public Image lowOverlay;
    public Image lowCutsceneOverlay;

    public UiDialogContainer dialogContainer;
    public UiInventoryContainer inventoryContainer;
    public UiBadgeContainer badgeContainer;

    public UiSpecialContainer specialContainer;
    public UiClock clock;
    public UiOptionsContainer optionsContainer;
    public UiConfirmContainer confirmContainer;
    public UiStatusContainer statusContainer;

    public Image specialOverlay;
    public Image cutsceneOverlay;

    public Image highOverlay;
    public Image altHighOverlay;
    
    #region Properties

    public UiMode uiMode { get { return _uiMode; } }
    /// <summary>
    /// Stays true while a close sequence plays, because the mode is reset to INACTIVE only in
    /// Update after UiDeactivated has run.
    /// </summary>
    public bool uiActive { get { return !(_uiMode == UiMode.INACTIVE); } }
    public bool locked { get { return _locked; } }

    #endregion

    #region Fields

    UiMode _uiMode = UiMode.INACTIVE;
    /// <summary>
    /// Value returned by Game.Session.Pause on activation and handed back to Unpause when the UI
    /// closes or EXITGAME completes.
    /// </summary>
    int _pauseLevel = 0;

    /// <summary>
    /// True from the start of ActivateUi or DeactivateUi until Update handles the completion flag;
    /// both calls refuse while it is set.
    /// </summary>
    bool _locked = false;

    /// <summary>
    /// Clone of the prefab passed for SPECIAL mode; UiDeactivated destroys it and clears this
    /// field.
    /// </summary>
    UiSpecial _specialUi;

    #endregion

    #region Internal fields

    /// <summary>
    /// Set to 1 when an open sequence completes and -1 when a close completes; Update acts on it
    /// and resets it to 0.
    /// </summary>
    int _modeEventFlag = 0;

    /// <summary>
    /// The running open or close sequence; it is killed before a new one is built and when the
    /// canvas is destroyed.
    /// </summary>
    Sequence _uiSequence;

    #endregion

    #region Unity callbacks

    void Start()
    {
        // Navigation stays off until a UI has finished opening.
        Game.Session.eventSystem.sendNavigationEvents = false;
    }

    void Update()
    {
        // Completion callbacks only set the flag, so the chained ActivateUi calls below run after
        // _locked is cleared; ActivateUi would refuse while locked.
        if (_modeEventFlag != 0)
        {
            _locked = false;

            if (_modeEventFlag == 1)
            {
                if (UiActivatedEvent != null)
                    UiActivatedEvent();
            }
            else if (_modeEventFlag == -1)
            {
                var previousMode = _uiMode;

                // The mode must be INACTIVE before the chained ActivateUi calls, because
                // ActivateUi refuses while uiActive is true.
                _uiMode = UiMode.INACTIVE;

                _pauseLevel = Game.Session.Unpause(_pauseLevel);

                if (UiDeactivatedEvent != null)
                    UiDeactivatedEvent();

                if (previousMode == UiMode.OPTIONS)
                {
                    if (optionsContainer.exiting)
                        ActivateUi(UiMode.CONFIRM);
                }
                else if (previousMode == UiMode.CONFIRM)
                {
                    if (confirmContainer.confirmed)
                        ActivateUi(UiMode.EXITGAME);
                }
            }

            _modeEventFlag = 0;
        }
    }

    #endregion

    #region Methods

    public bool ActivateUi(UiMode mode, UiSpecial specialUi = null)
    {
        // Refuses if a mode is already active, INACTIVE was requested, a transition is running, or
        // SPECIAL was requested without a prefab.
        if (uiActive || mode == UiMode.INACTIVE || _locked || (mode == UiMode.SPECIAL && specialUi == null))
            return false;

        _uiMode = mode;
        _locked = true;

        if (_uiMode == UiMode.SPECIAL)
        {
            _specialUi = Instantiate(specialUi);

            // The clone is placed under specialContainer, with unit scale and zero local position,
            // so it sits at the container's origin.
            _specialUi.transform.SetParent(specialContainer.transform);

            _specialUi.transform.localScale = Vector3.one;
            _specialUi.transform.localPosition = Vector3.zero;
        }

        TweenUtils.KillSequence(_uiSequence);

        // Both overlays take the camera's background colour. The low overlay starts fully
        // transparent, and the dialog overlay keeps its current alpha unless the inventory is
        // showing, in which case it is reset to 0.
        lowOverlay.color = ColorUtils.ColorAlpha(Game.Session.gameCamera.camera.backgroundColor, 0f);

        if (inventoryContainer.inventory.isShowing)
            dialogContainer.dialogOverlay.color = ColorUtils.ColorAlpha(Game.Session.gameCamera.camera.backgroundColor, 0f);
        else
            dialogContainer.dialogOverlay.color = ColorUtils.ColorAlpha(Game.Session.gameCamera.camera.backgroundColor, dialogContainer.dialogOverlay.color.a);

        _uiSequence = DOTween.Sequence().OnComplete(UiActivated);

        switch (_uiMode)
        {
            case UiMode.DIALOG:

                // If the inventory is showing, it slides down to -500 over 0.25 s while the dialog
                // overlay fades to 0.25 alpha; otherwise both tweens have zero duration and snap.
                _uiSequence.Insert(0.0f, inventoryContainer.inventory.transform.DOLocalMoveY(-500, (inventoryContainer.inventory.isShowing) ? 0.25f : 0.0f).SetEase(Ease.InSine));
                _uiSequence.Insert(0.0f, dialogContainer.dialogOverlay.DOColor(ColorUtils.ColorAlpha(dialogContainer.dialogOverlay.color, 0.25f), (inventoryContainer.inventory.isShowing) ? 0.25f : 0.0f).SetEase(Ease.Linear));

                inventoryContainer.inventory.isShowing = false;

                break;

            case UiMode.INVENTORY:

                // When a gift has a recipient, the dialog opens first and the inventory slide,
                // overlay fade and open sound all start 0.75 s later; otherwise they start at 0.
                float overlayDelay = 0f;

                if (Game.Session.Inventory.modeType == InventoryModeType.GIFT)
                {
                    // Slots are dimmed for gift selection; UiDeactivated restores them to full
                    // alpha.
                    inventoryContainer.inventory.SetSlotsAlpha(0.375f, true);

                    if (Game.Session.Inventory.targetGiftRecipient != null)
                    {
                        dialogContainer.DialogWith(Game.Session.playerAvatar.character.definition, -1, Game.Session.Inventory.targetGiftRecipient.definition, -1, _uiSequence);
                        overlayDelay = 0.75f;
                    }
                }

                _uiSequence.Insert(overlayDelay, inventoryContainer.inventory.transform.DOLocalMoveY(-100, 0.25f).SetEase(Ease.OutSine));
                _uiSequence.Insert(overlayDelay, lowOverlay.DOColor(ColorUtils.ColorAlpha(lowOverlay.color, 0.5f), 0.25f).SetEase(Ease.Linear));

                _uiSequence.InsertCallback(overlayDelay, PlayInvOpenSound);

                break;

            case UiMode.SPECIAL:

                _specialUi.OpenAnimation(_uiSequence);

                break;

            case UiMode.BADGES:

                badgeContainer.Refresh();

                _uiSequence.Insert(0.0f, lowOverlay.DOColor(ColorUtils.ColorAlpha(lowOverlay.color, 0.5f), 0.25f).SetEase(Ease.Linear));

                badgeContainer.OpenAnimation(_uiSequence);

                break;

            case UiMode.OPTIONS:

                optionsContainer.Refresh(false);
                optionsContainer.OpenAnimation(_uiSequence);

                break;

            case UiMode.CONFIRM:

                confirmContainer.OpenAnimation(_uiSequence);

                break;

            case UiMode.EXITGAME:

                // The high overlay starts as transparent white and fades to opaque over 1 s; the
                // second fade holds it at 1 and stretches the sequence to 2 s before completion.
                Game.Session.gameCanvas.highOverlay.color = ColorUtils.ColorAlpha(Color.white, 0f);

                _uiSequence.Insert(0.0f, highOverlay.DOFade(1, 1).SetEase(Ease.InSine));
                _uiSequence.Insert(1.0f, highOverlay.DOFade(1, 1).SetEase(Ease.Linear));

                Game.Session.World.KillBackgroundMusic();

                break;
        }

        _uiSequence.Play();

        // Pausing happens after the sequence starts, and the returned level is kept for Unpause.
        _pauseLevel = Game.Session.Pause();

        return true;
    }

    void PlayInvOpenSound()
    {
        Game.Session.Audio.Play(AudioCategory.SOUND, inventoryContainer.inventory.sfxOpenInv.clip, inventoryContainer.inventory.sfxOpenInv.volume);
    }

    void PlayInvCloseSound()
    {
        Game.Session.Audio.Play(AudioCategory.SOUND, inventoryContainer.inventory.sfxCloseInv.clip, inventoryContainer.inventory.sfxCloseInv.volume);
    }

    public void UiActivated()
    {
        Game.Session.eventSystem.sendNavigationEvents = true;

        switch (_uiMode)
        {
            case UiMode.DIALOG:

                break;

            case UiMode.INVENTORY:

                inventoryContainer.inventory.Activate();

                break;

            case UiMode.SPECIAL:

                _specialUi.isShowing = true;

                break;

            case UiMode.BADGES:

                badgeContainer.Activate();

                break;

            case UiMode.OPTIONS:

                optionsContainer.Activate();

                break;

            case UiMode.CONFIRM:

                confirmContainer.Activate();

                break;

            case UiMode.EXITGAME:

                // EXITGAME never goes through DeactivateUi, so the pause is undone here.
                Game.Session.Unpause(_pauseLevel);

                // The canvas and prefab library are moved to the scene root before the title scene
                // is loaded.
                transform.SetParent(null);
                Game.Session.prefabLibrary.transform.SetParent(null);

                SceneManager.LoadScene("TitleScene");

                break;
        }

        _modeEventFlag = 1;
    }

    public bool DeactivateUi()
    {
        // Closing is allowed only while a UI is active and no transition is running; EXITGAME has
        // no case below, so its close sequence would be empty.
        if (!uiActive || _locked)
            return false;

        Game.Session.eventSystem.sendNavigationEvents = false;

        TweenUtils.KillSequence(_uiSequence);

        _uiSequence = DOTween.Sequence().OnComplete(UiDeactivated);

        switch (_uiMode)
        {
            case UiMode.DIALOG:

                // The inventory slides back to -300, the dialog overlay fades out, and the
                // inventory is marked as showing again.
                _uiSequence.Insert(0.0f, inventoryContainer.inventory.transform.DOLocalMoveY(-300, 0.25f).SetEase(Ease.OutSine));
                _uiSequence.Insert(0.0f, dialogContainer.dialogOverlay.DOColor(ColorUtils.ColorAlpha(dialogContainer.dialogOverlay.color, 0.0f), 0.25f).SetEase(Ease.Linear));

                inventoryContainer.inventory.isShowing = true;

                break;

            case UiMode.INVENTORY:

                inventoryContainer.inventory.Deactivate();

                // A gift with a recipient and at least one chosen slot keeps the inventory hidden
                // at -500 and raises the dialog overlay to 0.25 alpha. With no chosen slots, the
                // dialog is closed by calling DialogWith with nulls on this sequence.
                bool showDialog = false;

                if (Game.Session.Inventory.modeType == InventoryModeType.GIFT && Game.Session.Inventory.targetGiftRecipient != null)
                {
                    if (Game.Session.Inventory.targetGiftSlotIndexes.Count <= 0)
                    {
                        dialogContainer.DialogWith(null, -1, null, -1, _uiSequence);
                    }
                    else
                    {
                        showDialog = true;
                        inventoryContainer.inventory.isShowing = false;
                    }
                }

                _uiSequence.Insert(0.0f, inventoryContainer.inventory.transform.DOLocalMoveY((showDialog) ? -500 : -300, 0.25f).SetEase(Ease.InSine));
                _uiSequence.Insert(0.0f, lowOverlay.DOColor(ColorUtils.ColorAlpha(lowOverlay.color, 0.0f), 0.25f).SetEase(Ease.Linear));

                if (showDialog)
                    _uiSequence.Insert(0.0f, dialogContainer.dialogOverlay.DOColor(ColorUtils.ColorAlpha(dialogContainer.dialogOverlay.color, 0.25f), 0.25f).SetEase(Ease.Linear));

                _uiSequence.InsertCallback(0.0f, PlayInvCloseSound);

                break;

            case UiMode.SPECIAL:

                _specialUi.isShowing = false;

                _specialUi.CloseAnimation(_uiSequence);

                break;

            case UiMode.BADGES:

                badgeContainer.Deactivate();

                badgeContainer.CloseAnimation(_uiSequence);

                // Duration(true) includes loops, so the overlay fade covers the last 0.25 s of the
                // badge close animation; for a 0.6 s close, it starts at 0.35 s.
                _uiSequence.Insert(_uiSequence.Duration(true) - 0.25f, lowOverlay.DOColor(ColorUtils.ColorAlpha(lowOverlay.color, 0.0f), 0.25f).SetEase(Ease.Linear));

                break;

            case UiMode.OPTIONS:

                optionsContainer.Deactivate();
                optionsContainer.CloseAnimation(_uiSequence);

                break;

            case UiMode.CONFIRM:

                confirmContainer.Deactivate();
                confirmContainer.CloseAnimation(_uiSequence);

                break;
        }

        _uiSequence.Play();

        // The lock is set after Play and released in Update once UiDeactivated has set the flag.
        _locked = true;

        return true;
    }

    public void UiDeactivated()
    {
        switch (_uiMode)
        {
            case UiMode.DIALOG:

                break;

            case UiMode.INVENTORY:

                inventoryContainer.inventory.SetSlotsAlpha(1f, false);

                break;

            case UiMode.SPECIAL:

                Destroy(_specialUi.gameObject);

                _specialUi = null;

                break;

            case UiMode.BADGES:

                break;

            case UiMode.OPTIONS:

                // Options are persisted each time the options screen finishes closing.
                Game.Persistence.Save();

                break;

            case UiMode.CONFIRM:

                break;
        }

        _modeEventFlag = -1;
    }

    void OnDestroy()
    {
        // Stops any running open or close sequence when the canvas is destroyed.
        TweenUtils.KillSequence(_uiSequence);
    }

    #endregion
}
