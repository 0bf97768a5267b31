using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Options menu. Handles arrow feedback, hold-to-repeat value changes and the open and close
/// animations.
/// </summary>
public class UiOptionsContainer : MonoBehaviour
{
    // PUBLIC

    public Image overlay;
    public CanvasGroup canvasGroup;
    public CanvasGroup paperCanvasGroup;
    public UiOption[] options;
    public Image arrowLeft;
    public Image arrowRight;
    public Sprite arrowLeftSelectedSprite;
    public Sprite arrowRightSelectedSprite;
    public AudioClipVol sfxOptionsOpen;
    public AudioClipVol sfxOptionsClose;
    public AudioClipVol sfxMoveOption;
    public AudioClipVol sfxChangeOption;

    /// <summary>
    /// Write-only. UiOption.OnSelect sets this whenever a row gains selection.
    /// </summary>
    public UiOption activeOption { set { _activeOption = value; } }
    public bool isActive { get { return _isActive; } }
    public bool exiting { get { return _exiting; } }

    // PRIVATE

    private Sprite _arrowLeftSprite;
    private Sprite _arrowRightSprite;
    private bool _isActive;
    private UiOption _activeOption;
    private bool _exiting;
    private int _changeDirection;
    private int _lastChangeDirection;
    private bool _firstChangeDone;
    private float _firstChangeTimestamp;
    private float _changeTimestamp;

    // MONOBEHAVIOUR

    private void Start()
    {
        // Start invisible and at half height; OpenAnimation scales the paper back to 1.
        paperCanvasGroup.alpha = 0;
        paperCanvasGroup.transform.localScale = new Vector3(1, 0.5f, 1);

        // Keep the unselected arrow sprites so they can be restored when the stick is released.
        _arrowLeftSprite = arrowLeft.sprite;
        _arrowRightSprite = arrowRight.sprite;

        Refresh(true);
    }

    // MONOBEHAVIOUR

    private void Update()
    {
        if (!_isActive || _activeOption == null)
            return;

        // Before gameplay starts, the title canvas owns the menu and there is no exit option.
        if (!Game.Session.gameplayInited)
        {
            Game.Session.titleCanvas.statusContainer.ShowInputPrompts(null, null, null, "CLOSE");

            if (Game.Input.GetButtonDown("UiCancel") ||
                Game.Input.GetButtonDown("UiSelect") ||
                Game.Input.GetButtonDown("UiStart"))
                Game.Session.titleCanvas.DeactivateUi();
        }
        else
        {
            Game.Session.gameCanvas.statusContainer.ShowInputPrompts(null, "EXIT GAME", null, "CLOSE");

            if (Game.Input.GetButtonDown("UiAltInteract"))
            {
                // Set before DeactivateUi so whatever reads exiting during deactivation sees the
                // player's choice.
                _exiting = true;
                Game.Session.gameCanvas.DeactivateUi();
            }

            if (Game.Input.GetButtonDown("UiCancel") ||
                Game.Input.GetButtonDown("UiSelect") ||
                Game.Input.GetButtonDown("UiStart"))
            {
                _exiting = false;
                Game.Session.gameCanvas.DeactivateUi();
            }
        }

        // Recomputed every frame. It stays 0 at a limit, on a locked row, or with the stick below
        // 0.75 either way.
        _changeDirection = 0;

        if (Game.Input.GetAxis("Horizontal") < -0.75f &&
            !_activeOption.IsAtValueLimit(-1) && !_activeOption.locked)
        {
            arrowLeft.sprite = arrowLeftSelectedSprite;
            arrowLeft.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
            _changeDirection = -1;
        }
        else
        {
            arrowLeft.sprite = _arrowLeftSprite;
            arrowLeft.rectTransform.localScale = Vector3.one;
        }

        if (Game.Input.GetAxis("Horizontal") > 0.75f &&
            !_activeOption.IsAtValueLimit(1) && !_activeOption.locked)
        {
            arrowRight.sprite = arrowRightSelectedSprite;
            arrowRight.rectTransform.localScale = new Vector3(1.2f, 1.2f, 1f);
            _changeDirection = 1;
        }
        else
        {
            arrowRight.sprite = _arrowRightSprite;
            arrowRight.rectTransform.localScale = Vector3.one;
        }

        // Reversing or releasing the stick resets the repeat, so the next push changes the value
        // once before the 0.5 s delay applies again.
        if (_lastChangeDirection != 0 && _changeDirection != _lastChangeDirection)
            _firstChangeDone = false;

        // The first push changes the value immediately. After 0.5 s held, it repeats at most every
        // 0.025 s; at 60 fps that is every second frame, about 30 steps per second.
        if (_changeDirection != 0)
        {
            if (!_firstChangeDone)
            {
                _activeOption.ChangeValue(_changeDirection);
                Refresh();
                _firstChangeDone = true;
                _firstChangeTimestamp = Game.Session.Lifetime(true);
                _changeTimestamp = Game.Session.Lifetime(true);
            }
            else if (Game.Session.Lifetime(true) - _firstChangeTimestamp >= 0.5f &&
                Game.Session.Lifetime(true) - _changeTimestamp >= 0.025f)
            {
                _activeOption.ChangeValue(_changeDirection);
                Refresh();
                _changeTimestamp = Game.Session.Lifetime(true);
            }
        }

        _lastChangeDirection = _changeDirection;
    }

    // PUBLIC

    public void Refresh(bool forceHide = false)
    {
        if (_activeOption == null || forceHide)
        {
            arrowLeft.color = arrowLeft.color.ColorAlpha(0f);
            arrowRight.color = arrowRight.color.ColorAlpha(0f);
        }
        else
        {
            // Arrows dim to 0.25 when that direction is at its limit or the row is locked, and
            // track the active row's height.
            arrowLeft.color = arrowLeft.color.ColorAlpha(_activeOption.IsAtValueLimit(-1) || _activeOption.locked ? 0.25f : 1f);
            arrowRight.color = arrowRight.color.ColorAlpha(_activeOption.IsAtValueLimit(1) || _activeOption.locked ? 0.25f : 1f);

            arrowLeft.rectTransform.anchoredPosition = new Vector2(
                arrowLeft.rectTransform.anchoredPosition.x,
                _activeOption.image.rectTransform.anchoredPosition.y
            );
            arrowRight.rectTransform.anchoredPosition = new Vector2(
                arrowRight.rectTransform.anchoredPosition.x,
                _activeOption.image.rectTransform.anchoredPosition.y
            );
        }
    }
    
    // PUBLIC

    public void Activate()
    {
        if (_isActive)
            return;

        canvasGroup.interactable = true;

        // Fall back to the first option when nothing has been selected yet.
        if (_activeOption == null)
            _activeOption = options[0];

        _activeOption.button.Select();
        _exiting = false;
        _isActive = true;

        Refresh();
    }

    // PUBLIC

    public void Deactivate()
    {
        if (!_isActive)
            return;

        // Clear the UI selection so no option keeps taking navigation while the menu is hidden.
        Game.Session.eventSystem.SetSelectedGameObject(null);
        canvasGroup.interactable = false;
        _isActive = false;

        Refresh(true);
    }

    // PUBLIC

    public void OpenAnimation(DG.Tweening.Sequence sequence)
    {
        // Arrows stay hidden during the open animation. A non-soft option Refresh can also refresh
        // the camera.
        Refresh(true);

        // Update each option with current values
        for (int i = 0; i < options.Length; i++)
            options[i].Refresh();

        // Set overlay back to default state
        overlay.color = Game.Session.gameCamera.camera.backgroundColor.ColorAlpha(0f);

        // Animate paper visible, overlay grey
        sequence.Insert(0f, overlay.DOColor(overlay.color.ColorAlpha(0.5f), 0.25f)
            .SetEase(DG.Tweening.Ease.Linear));
        sequence.Insert(0f, paperCanvasGroup.DOFade(1f, 0.25f)
            .SetEase(DG.Tweening.Ease.Linear));
        sequence.Insert(0f, paperCanvasGroup.transform.DOScaleY(1f, 0.375f)
            .SetEase(DG.Tweening.Ease.OutBack));

        // Play an open sound
        Game.Session.Audio.Play(AudioCategory.SOUND, sfxOptionsOpen.clip, sfxOptionsOpen.volume, 0.75f);
    }

    // PUBLIC

    public void CloseAnimation(DG.Tweening.Sequence sequence)
    {
        // Fade out
        sequence.Insert(0.125f, overlay.DOColor(overlay.color.ColorAlpha(0f), 0.25f)
            .SetEase(DG.Tweening.Ease.Linear));
        sequence.Insert(0.125f, paperCanvasGroup.DOFade(0f, 0.25f)
            .SetEase(DG.Tweening.Ease.Linear));
        sequence.Insert(0f, paperCanvasGroup.transform.DOScaleY(0.5f, 0.375f)
            .SetEase(DG.Tweening.Ease.InBack));

        // Play a close sound
        Game.Session.Audio.Play(AudioCategory.SOUND, sfxOptionsClose.clip, sfxOptionsClose.volume, 0.75f);
    }
}
