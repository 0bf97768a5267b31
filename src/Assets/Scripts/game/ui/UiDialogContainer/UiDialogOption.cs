/*
 * Routes a button's selection to its option list, recording this option as the active choice.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiDialogOption : MonoBehaviour, ISelectHandler
{
    public UiDialogOptions dialogOptions;

    public int optionIndex;
    public Text dialogLabel;

    private Button _button;
    private CanvasGroup _canvasGroup;
    public Button button { get { return _button; } }
    public CanvasGroup canvasGroup { get { return _canvasGroup; } }

    void Awake()
    {
        _button = GetComponent<Button>();
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// Runs on keyboard, pad or code selection; the move sound plays only once the list has
    /// finished showing.
    /// </summary>
    public void OnSelect(BaseEventData eventData)
    {
        dialogOptions.activeOptionIndex = optionIndex;

        if (dialogOptions.isShowing)
        {
            Game.Session.Audio.Play(AudioCategory.SOUND, dialogOptions.sfxDialogOptionMove.clip, dialogOptions.sfxDialogOptionMove.volume, 1f, false, false, 0f);
        }
    }
}
