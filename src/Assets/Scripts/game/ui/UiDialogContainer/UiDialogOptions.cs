/*
 * Fills a fixed set of option buttons with localized labels, hides the unused ones, positions the
 * panel by how many are shown and fades the whole panel in or out on the caller's sequence. The
 * active index and the showing flag are kept here, but the container and each option set them.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UiDialogOptions : MonoBehaviour
{
    public List<UiDialogOption> dialogOptions;

    public AudioClipVol sfxDialogOptionMove;

    public CanvasGroup canvasGroup { get { return _canvasGroup; } }
    public bool cancellable { get { return _cancellable; } }

    public int activeOptionIndex
    {
        get { return _activeOptionIndex; }
        set { _activeOptionIndex = value; }
    }

    public bool isShowing
    {
        get { return _isShowing; }
        set { _isShowing = value; }
    }

    private CanvasGroup _canvasGroup;
    private Vector3 _origPos;
    private bool _cancellable;

    private int _activeOptionIndex;

    private bool _isShowing;

    void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        _origPos = transform.localPosition;

        // -1 means no choice, and is also the value the container sets on cancel.
        _activeOptionIndex = -1;
    }

    void Start()
    {
        _canvasGroup.alpha = 0.0f;
        // Hidden and not clickable until ShowOptions runs.
        _canvasGroup.interactable = false;
    }

    public void ShowOptions(List<string> options, bool canCancel, Sequence sequence)
    {
        _cancellable = canCancel;

        canvasGroup.interactable = true;

        // Options beyond the number of buttons are ignored; spare buttons are made invisible and
        // not interactable.
        for (int i = 0; i < dialogOptions.Count; i++)
        {
            if (options.Count > i)
            {
                dialogOptions[i].dialogLabel.text = Game.Session.Localization.Localize(options[i]);
                dialogOptions[i].canvasGroup.alpha = 1.0f;
                dialogOptions[i].canvasGroup.interactable = true;
            }
            else
            {
                dialogOptions[i].canvasGroup.alpha = 0.0f;
                dialogOptions[i].canvasGroup.interactable = false;
            }
        }

        // Moves down 75 units for each option fewer than half the buttons: with 8 buttons and 2
        // options it is 75 × (4 − 2) = 150 down, while 4 or more options give no offset.
        transform.localPosition = _origPos + Vector3.down * (75.0f *  (((dialogOptions.Count * 0.5f) - Mathf.Clamp(options.Count, 0, dialogOptions.Count * 0.5f))));

        // More than four options also shift the panel 340 units left.
        if (options.Count > 4)
        {
            transform.localPosition += Vector3.left * 340.0f;
        }

        sequence.Insert(0.0f, DOTween.To(() => _canvasGroup.alpha, x => _canvasGroup.alpha = x, 1.0f, 0.5f).SetEase(Ease.Linear));
    }

    public void HideOptions(Sequence sequence)
    {
        // Input is blocked at once while the fade takes 0.5 s.
        canvasGroup.interactable = false;

        sequence.Insert(0.0f, DOTween.To(() => _canvasGroup.alpha, x => _canvasGroup.alpha = x, 0.0f, 0.5f).SetEase(Ease.Linear));
    }
}
