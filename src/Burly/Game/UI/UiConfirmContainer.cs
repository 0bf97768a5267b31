/*
 * A yes/no confirm dialog. Activate selects No and clears the result. While active, Update shows
 * prompts on the title canvas or the game canvas, depending on whether gameplay is initialised,
 * and UiInteract or UiCancel closes the dialog by deactivating that canvas's UI. confirmed is true
 * only when UiInteract is pressed with the Yes button selected. The open and close animations
 * insert their tweens into the caller's sequence, and Deactivate clears the selection.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UiConfirmContainer : MonoBehaviour
{
    // PUBLIC

    public Image overlay;
    public CanvasGroup canvasGroup;
    public CanvasGroup paperCanvasGroup;
    public Button yesButton;
    public Button noButton;
    public AudioClipVol sfxConfirmOpen;
    public AudioClipVol sfxConfirmClose;

    public bool confirmed { get { return _confirmed; } }

    // PRIVATE

    private bool _isActive;
    private bool _confirmed;

    // MONOBEHAVIOUR

    private void Start()
    {
        paperCanvasGroup.alpha = 0;
        // The paper starts invisible and at half height, which gives the open fade and scale-up
        // their starting values.
        paperCanvasGroup.transform.localScale = new Vector3(1, 0.5f, 1);
    }

    // MONOBEHAVIOUR

    private void Update()
    {
        if (!_isActive)
            return;

        if (!Game.Session.gameplayInited)
            Game.Session.titleCanvas.statusContainer.ShowInputPrompts("SELECT", null, null, "CANCEL");
        else
            Game.Session.gameCanvas.statusContainer.ShowInputPrompts("SELECT", null, null, "CANCEL");

        if (Game.Input.GetButtonDown("UiInteract"))
            Close(Game.Session.eventSystem.currentSelectedGameObject == yesButton.gameObject);
        else if (Game.Input.GetButtonDown("UiCancel"))
            Close(false);
    }

    // PRIVATE

    private void Close(bool confirm)
    {
        // Close does not clear _isActive itself; only Deactivate does.
        _confirmed = confirm;

        if (!Game.Session.gameplayInited)
            Game.Session.titleCanvas.DeactivateUi();
        else
            Game.Session.gameCanvas.DeactivateUi();
    }

    // PUBLIC

    public void Activate()
    {
        // A second Activate returns early and does not reset an answer that is still pending.
        if (_isActive)
            return;

        canvasGroup.interactable = true;

        // Default to the safe answer
        noButton.Select();
        _confirmed = false;
        _isActive = true;
    }

    // PUBLIC

    public void Deactivate()
    {
        if (!_isActive)
            return;

        Game.Session.eventSystem.SetSelectedGameObject(null);
        canvasGroup.interactable = false;
        _isActive = false;
    }

    // PUBLIC

    public void OpenAnimation(DG.Tweening.Sequence sequence)
    {
        // Set overlay back to default state
        overlay.color = Game.Session.gameCamera.camera.backgroundColor.ColorAlpha(0f);

        // Animate paper visible, overlay grey
        sequence.Insert(0f, overlay.DOColor(overlay.color.ColorAlpha(0.5f), 0.25f)
            .SetEase(DG.Tweening.Ease.Linear));
        sequence.Insert(0f, paperCanvasGroup.DOFade(1f, 0.25f)
            .SetEase(DG.Tweening.Ease.Linear));
        // The OutBack scale runs for 0.375 s and so outlasts the 0.25 s fades.
        sequence.Insert(0f, paperCanvasGroup.transform.DOScaleY(1f, 0.375f)
            .SetEase(DG.Tweening.Ease.OutBack));

        Game.Session.Audio.Play(AudioCategory.SOUND, sfxConfirmOpen.clip, sfxConfirmOpen.volume, 0.75f);
    }

    // PUBLIC

    public void CloseAnimation(DG.Tweening.Sequence sequence)
    {
        // Fade out
        sequence.Insert(0.125f, overlay.DOColor(overlay.color.ColorAlpha(0f), 0.25f)
            .SetEase(DG.Tweening.Ease.Linear));
        // The fades start at 0.125 s while the scale-down starts at 0, so the paper shrinks before
        // it fades; both end at 0.375 s.
        sequence.Insert(0.125f, paperCanvasGroup.DOFade(0f, 0.25f)
            .SetEase(DG.Tweening.Ease.Linear));
        sequence.Insert(0f, paperCanvasGroup.transform.DOScaleY(0.5f, 0.375f)
            .SetEase(DG.Tweening.Ease.InBack));

        Game.Session.Audio.Play(AudioCategory.SOUND, sfxConfirmClose.clip, sfxConfirmClose.volume, 0.75f);
    }
}
