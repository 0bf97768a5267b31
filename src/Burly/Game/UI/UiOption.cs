using Rewired;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// One row of the options menu. It reads and writes the saveData field chosen by optionType.
/// </summary>
public class UiOption : MonoBehaviour, ISelectHandler
{
    // PUBLIC

    public UiOptionsContainer container;
    public UiOptionType optionType;
    public Image image;
    public Button button;
    public Text label;
    public UiOption linkedOption;

    public bool locked { get { return _locked; } }

    // PRIVATE

    private Color _labelOrigColor;
    private Color _labelFadeColor;
    private List<string> _optionTexts;
    private bool _locked;

    // MONOBEHAVIOUR

    private void Start()
    {
        // Setup references
        _labelOrigColor = label.color;
        // Half-alpha label colour, used while the resolution row is locked.
        _labelFadeColor = new Color(_labelOrigColor.r, _labelOrigColor.g, _labelOrigColor.b, 0.5f);

        // Setup defaults
        switch (optionType)
        {
            // Only RESOLUTION and FULLSCREEN fill _optionTexts; for the other types it stays null.
            case UiOptionType.RESOLUTION:
                _optionTexts = Game.Session.gameCamera.GetScreenResolutionOptions();
                break;
            case UiOptionType.FULLSCREEN:
                // windowMode is used directly as the index into this list, so the order must match
                // the stored values.
                _optionTexts = new List<string>()
                {
                    "Nah",
                    "Sure"
                };
                break;
        }
    }

    // PUBLIC

    public void Refresh(bool soft = false)
    {
        switch (optionType)
        {
            case UiOptionType.MUSIC:
                // Volumes are stored as 0..1 and shown as whole percents, e.g. 0.37 shows as
                // "37%".
                label.text = Mathf.RoundToInt(Game.Persistence.saveData.musicVol * 100f) + "%";
                Game.Session.Audio.Refresh();
                break;

            case UiOptionType.SOUND:
                label.text = Mathf.RoundToInt(Game.Persistence.saveData.soundVol * 100f) + "%";
                Game.Session.Audio.Refresh();
                break;

            case UiOptionType.FULLSCREEN:
                label.text = _optionTexts[Game.Persistence.saveData.windowMode];
                Game.Session.gameCamera.Refresh();
                break;

            case UiOptionType.RESOLUTION:
                // The resolution choice only applies when windowMode is 0. In any other mode the
                // row shows a fixed label and refuses changes.
                if (Game.Persistence.saveData.windowMode == 0)
                {
                    label.text = _optionTexts[Game.Persistence.saveData.resolutionIndex];
                    label.color = _labelOrigColor;
                    _locked = false;
                }
                else
                {
                    label.text = "Max Resolution";
                    label.color = _labelFadeColor;
                    _locked = true;
                }
                // Apply resolution if not set to refresh softly
                if (!soft)
                    Game.Session.gameCamera.Refresh();
                break;
        }
    }

    // PUBLIC

    public void ChangeValue(int direction)
    {
        // Returning early at a limit also skips the refresh and the change sound.
        if (IsAtValueLimit(direction))
            return;

        switch (optionType)
        {
            case UiOptionType.MUSIC:
                // Each step moves the volume by 0.01; the clamp keeps float drift inside 0..1.
                Game.Persistence.saveData.musicVol = Mathf.Clamp(Game.Persistence.saveData.musicVol + direction / 100f, 0f, 1f);
                break;

            case UiOptionType.SOUND:
                Game.Persistence.saveData.soundVol = Mathf.Clamp(Game.Persistence.saveData.soundVol + direction / 100f, 0f, 1f);
                break;

            case UiOptionType.FULLSCREEN:
                Game.Persistence.saveData.windowMode = Mathf.Clamp(Game.Persistence.saveData.windowMode + direction, 0, _optionTexts.Count - 1);
                break;

            case UiOptionType.RESOLUTION:
                Game.Persistence.saveData.resolutionIndex = Mathf.Clamp(Game.Persistence.saveData.resolutionIndex + direction, 0, _optionTexts.Count - 1);
                break;
        }

        // Refresh the linked row first (e.g. the resolution lock after a window-mode change), then
        // this one.
        if (linkedOption != null)
            linkedOption.Refresh(true);

        Refresh();

        Game.Session.Audio.Play(AudioCategory.SOUND, container.sfxChangeOption.clip, container.sfxChangeOption.volume);
    }

    // PUBLIC

    public bool IsAtValueLimit(int direction)
    {
        switch (optionType)
        {
            case UiOptionType.MUSIC:
                return direction < 0 ? Game.Persistence.saveData.musicVol <= 0f :
                    Game.Persistence.saveData.musicVol >= 1f;
            case UiOptionType.SOUND:
                return direction < 0 ? Game.Persistence.saveData.soundVol <= 0f :
                    Game.Persistence.saveData.soundVol >= 1f;
            case UiOptionType.FULLSCREEN:
                return direction < 0 ? Game.Persistence.saveData.windowMode <= 0 :
                    Game.Persistence.saveData.windowMode >= _optionTexts.Count - 1;
            case UiOptionType.RESOLUTION:
                return direction < 0 ? Game.Persistence.saveData.resolutionIndex <= 0 :
                    Game.Persistence.saveData.resolutionIndex >= _optionTexts.Count - 1;
            // Unknown types count as at-limit both ways, so they never change and their arrows
            // stay dimmed.
            default:
                return true;
        }
    }

    // INTERFACE

    public void OnSelect(BaseEventData eventData)
    {
        container.activeOption = this;
        container.Refresh();

        // Activate selects a button before setting isActive, so opening the menu plays no move
        // sound.
        if (container.isActive)
            Game.Session.Audio.Play(AudioCategory.SOUND, container.sfxMoveOption.clip, container.sfxMoveOption.volume);
    }
}
