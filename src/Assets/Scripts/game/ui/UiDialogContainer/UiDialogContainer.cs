/*
 * Drives a dialogue scene built from two character portraits, the dialogue box and a list of
 * choices. Each public call kills the previous shared sequence, queues the tweens of all parts on
 * a new one and plays it. Update reads player input: the interact button first skips a line's
 * reveal, then raises UiInputProceedEvent. For choices, it hides them and raises
 * UiDialogOptionSelectedEvent once the hide finishes; the chosen index is left in
 * dialogOptions.activeOptionIndex, or -1 after a cancel. Speaker numbers follow one rule
 * throughout: -1 is the main portrait, 1 the alt portrait, anything else neither.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UiDialogContainer : MonoBehaviour
{
    public delegate void UiDialogContainerDelegate();
    /// <summary>
    /// Raised only when a sequence built by the first DialogWith overload completes.
    /// </summary>
    public event UiDialogContainerDelegate UiAnimationCompleteEvent;
    public event UiDialogContainerDelegate UiInputProceedEvent;
    public event UiDialogContainerDelegate UiDialogOptionSelectedEvent;

    public Image dialogOverlay;

    public UiCharacterPortrait mainPortrait;
    public UiCharacterPortrait altPortrait;
    public UiDialogBox dialogBox;
    public UiDialogOptions dialogOptions;

    public AudioClipVol sfxDialogOptionSelect;
    public AudioClipVol sfxDialogOptionCancel;

    /// <summary>
    /// Set by DialogLine, cleared when the player proceeds past a fully shown line.
    /// </summary>
    private bool _proceedOnInput;
    /// <summary>
    /// Set only after the options' show animation completes, so input during the fade-in is
    /// ignored.
    /// </summary>
    private bool _optionSelectionOnInput;
    /// <summary>
    /// Remembered so HideDialogOptions slides back the same portrait ShowDialogOptions brought
    /// forward.
    /// </summary>
    private int _optionsSpeaker;

    private Sequence _uiSequence;
    
    void Start()
    {
    }

    void Update()
    {
        // Prompts follow the same order as the input checks below: choice selection wins over
        // proceeding.
        if (_optionSelectionOnInput && dialogOptions.cancellable)
        {
            Game.Session.gameCanvas.statusContainer.ShowInputPrompts("SELECT", null, null, "CANCEL");
        }
        else if (_optionSelectionOnInput)
        {
            Game.Session.gameCanvas.statusContainer.ShowInputPrompts("SELECT", null, null, null);
        }
        else if (_proceedOnInput && dialogBox.isSpeaking)
        {
            Game.Session.gameCanvas.statusContainer.ShowInputPrompts("PROCEED", null, null, null);
        }
        else if (_proceedOnInput)
        {
            Game.Session.gameCanvas.statusContainer.ShowInputPrompts("PROCEED", null, null, null);
        }

        if (Game.Input.GetButtonDown("UiInteract"))
        {
            // Proceeding waits until the current sequence has stopped playing. A press while the
            // line is still being revealed only finishes the reveal, so it takes a second press to
            // raise the event.
            if (_proceedOnInput && (_uiSequence == null || !_uiSequence.IsPlaying()))
            {
                if (dialogBox.isSpeaking)
                {
                    dialogBox.SkipSpeaking();
                }
                else
                {
                    _proceedOnInput = false;

                    if (UiInputProceedEvent != null)
                    {
                        UiInputProceedEvent();
                    }
                }
            }
            else if (_optionSelectionOnInput)
            {
                _optionSelectionOnInput = false;

                HideDialogOptions();

                Game.Session.Audio.Play(AudioCategory.SOUND, sfxDialogOptionSelect.clip, sfxDialogOptionSelect.volume, 1f, false, false, 0f);
            }
        }

        if (Game.Input.GetButtonDown("UiCancel") && _optionSelectionOnInput && dialogOptions.cancellable)
        {
            _optionSelectionOnInput = false;

            HideDialogOptions();

            // Set after HideDialogOptions so listeners of UiDialogOptionSelectedEvent see -1 for a
            // cancel.
            dialogOptions.activeOptionIndex = -1;

            Game.Session.Audio.Play(AudioCategory.SOUND, sfxDialogOptionCancel.clip, sfxDialogOptionCancel.volume, 1f, false, false, 0f);
        }
    }

    public void DialogWith(CharacterDefinition mainCharacter, int mainExpressionIndex, CharacterDefinition altCharacter, int altExpressionIndex, bool forceReset = false)
    {
        TweenUtils.KillSequence(_uiSequence, true, true);
        _uiSequence = DOTween.Sequence().OnComplete(OnUiAnimationComplete);

        DialogWith(mainCharacter, mainExpressionIndex, altCharacter, altExpressionIndex, _uiSequence, forceReset);

        _uiSequence.Play();
    }

    /// <summary>
    /// Adds to the caller's sequence without playing it. When both portraits already show these
    /// characters, nothing happens unless forceReset, which slides both back and hides the box;
    /// otherwise both portraits are replaced and the box is hidden.
    /// </summary>
    public void DialogWith(CharacterDefinition mainCharacter, int mainExpressionIndex, CharacterDefinition altCharacter, int altExpressionIndex, Sequence sequence, bool forceReset = false)
    {
        if (mainPortrait.isShowing && mainPortrait.characterDefinition == mainCharacter && 
            altPortrait.isShowing && altPortrait.characterDefinition == altCharacter)
        {
            if (forceReset)
            {
                mainPortrait.SlideBackward(sequence, mainExpressionIndex);
                altPortrait.SlideBackward(sequence, altExpressionIndex);

                dialogBox.HideDialog(sequence);
            }
        }
        else
        {
            mainPortrait.ShowCharacter(mainCharacter, mainExpressionIndex, sequence);
            altPortrait.ShowCharacter(altCharacter, altExpressionIndex, sequence);
            dialogBox.HideDialog(sequence);
        }
    }

    /// <summary>
    /// The speaking portrait slides forward with the given expression while the other slides back;
    /// with any other value of alt both slide back and the line has no speaker, so the box uses its
    /// style's voice. This sequence has no completion callback, so no event fires when it ends.
    /// </summary>
    public void DialogLine(int alt, string textContent, int expressionIndex, UiDialogBoxStyleType styleType = UiDialogBoxStyleType.PAPER)
    {
        TweenUtils.KillSequence(_uiSequence, true, true);
        _uiSequence = DOTween.Sequence();

        CharacterDefinition speaker = null;
        if (alt == -1)
        {
            mainPortrait.SlideForward(_uiSequence, expressionIndex);
            altPortrait.SlideBackward(_uiSequence, -1);

            speaker = mainPortrait.characterDefinition;
        }
        else if (alt == 1)
        {
            mainPortrait.SlideBackward(_uiSequence, -1);
            altPortrait.SlideForward(_uiSequence, expressionIndex);

            speaker = altPortrait.characterDefinition;
        }
        else
        {
            mainPortrait.SlideBackward(_uiSequence, -1);
            altPortrait.SlideBackward(_uiSequence, -1);
        }

        dialogBox.ShowDialog(speaker, textContent, _uiSequence, styleType);

        _uiSequence.Play();

        // Set after Play, so the next Update can accept a proceed press once the sequence stops
        // playing.
        _proceedOnInput = true;
    }

    public void ShowDialogOptions(int speaker, List<string> options, bool canCancel)
    {
        TweenUtils.KillSequence(_uiSequence, true, true);
        _optionsSpeaker = speaker;
        _uiSequence = DOTween.Sequence().OnComplete(OnShowDialogOptionsAnimationComplete);

        if (_optionsSpeaker == -1)
        {
            // The speaker comes forward with expression 0.
            mainPortrait.SlideForward(_uiSequence, 0);
            altPortrait.SlideBackward(_uiSequence, -1);
        }
        else if (_optionsSpeaker == 1)
        {
            mainPortrait.SlideBackward(_uiSequence, -1);
            altPortrait.SlideForward(_uiSequence, 0);
        }
        else
        {
            mainPortrait.SlideBackward(_uiSequence, -1);
            altPortrait.SlideBackward(_uiSequence, -1);
        }

        dialogOptions.ShowOptions(options, canCancel, _uiSequence);

        _uiSequence.Play();
    }

    private void OnShowDialogOptionsAnimationComplete()
    {
        // Assumes at least one option was shown. Button.Select runs UiDialogOption.OnSelect while
        // isShowing is still false, so the initial highlight plays no move sound.
        dialogOptions.activeOptionIndex = dialogOptions.dialogOptions[0].optionIndex;
        dialogOptions.dialogOptions[0].button.Select();

        _optionSelectionOnInput = true;

        dialogOptions.isShowing = true;
    }

    public void HideDialogOptions()
    {
        TweenUtils.KillSequence(_uiSequence, true, true);

        // Clears the highlighted button so it does not keep focus after the options fade.
        Game.Session.eventSystem.SetSelectedGameObject(null);

        _uiSequence = DOTween.Sequence().OnComplete(OnHideDialogOptionsAnimationComplete);

        if (_optionsSpeaker == -1)
        {
            mainPortrait.SlideBackward(_uiSequence, -1);
        }
        else if (_optionsSpeaker == 1)
        {
            altPortrait.SlideBackward(_uiSequence, -1);
        }

        dialogOptions.HideOptions(_uiSequence);

        _uiSequence.Play();

        // Cleared at once rather than after the fade, so selection changes during the fade play no
        // sound.
        dialogOptions.isShowing = false;
    }

    private void OnHideDialogOptionsAnimationComplete()
    {
        if (UiDialogOptionSelectedEvent != null)
        {
            UiDialogOptionSelectedEvent();
        }
    }

    private void OnUiAnimationComplete()
    {
        if (UiAnimationCompleteEvent != null)
        {
            UiAnimationCompleteEvent();
        }
    }

    void OnDestroy()
    {
        TweenUtils.KillSequence(_uiSequence, false, true);
    }
}
