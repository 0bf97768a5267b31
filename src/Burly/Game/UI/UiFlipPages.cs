using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Book viewer that steps through pageSprites, one flip animation at a time.
/// </summary>
public class UiFlipPages : UiSpecial
{
    // PUBLIC

    public Image background;
    public CanvasGroup bookCanvasGroup;
    public Image page;
    public Sprite[] pageSprites;
    
    // PRIVATE

    private int _pageIndex;
    private Vector3 _bookPos;
    private bool _isFlipping;
    private Sequence _flipSequence;
    
    // MONOBEHAVIOUR

    private void Awake()
    {
        // Cache the rest position, because the open and close animations offset the book 150 units
        // below it.
        _bookPos = bookCanvasGroup.transform.localPosition;
    }

    // MONOBEHAVIOUR

    private void Start()
    {
        Refresh();
    }

    // PRIVATE

    private void Refresh()
    {
        // _pageIndex must stay inside pageSprites. An empty array throws here on Start.
        page.sprite = pageSprites[_pageIndex];
        page.SetNativeSize();
    }

    // MONOBEHAVIOUR

    private void Update()
    {
        if (!isShowing || _isFlipping)
            return;

        Game.Session.gameCanvas.statusContainer.ShowInputPrompts("NEXT", "PREV", null, "CLOSE");
        Game.Session.gameCanvas.statusContainer.FadeInputPrompts(
            _pageIndex >= pageSprites.Length - 1, _pageIndex <= 0);

        // A held stick keeps flipping, but _isFlipping blocks input for the 0.3 s flip, so pages
        // turn at most once per flip.
        if ((Game.Input.GetButtonDown("UiInteract") || Game.Input.GetAxis("Horizontal") > 0.5f) &&
            _pageIndex < pageSprites.Length - 1)
        {
            FlipPage(true);
        }
        else if ((Game.Input.GetButtonDown("UiAltInteract") || Game.Input.GetAxis("Horizontal") < -0.5f) &&
            _pageIndex > 0)
        {
            FlipPage(false);
        }
        else if (Game.Input.GetButtonDown("UiCancel"))
        {
            Game.Session.gameCanvas.DeactivateUi();
        }
    }

    // PRIVATE

    private void FlipPage(bool next)
    {
        // The index changes now, but the sprite only swaps at 0.15 s, when the scale pulse peaks
        // and hides the change.
        _isFlipping = true;

        if (next)
        {
            _pageIndex++;
        }
        else
        {
            _pageIndex--;
        }

        TweenUtils.KillSequence(_flipSequence, true, true);
        _flipSequence = DOTween.Sequence()
            .OnComplete(OnFlipAnimationComplete);
        _flipSequence.Insert(0f, page.transform.DOScale(next ? 1.1f : 0.9f, 0.15f)
            .SetEase(Ease.OutSine));
        _flipSequence.Insert(0.15f, page.transform.DOScale(1f, 0.15f)
            .SetEase(Ease.InSine));
        _flipSequence.InsertCallback(0.15f, Refresh);
        _flipSequence.Play();
    }

    // PRIVATE

    private void OnFlipAnimationComplete()
    {
        // Reapply the sprite for the final index before input is accepted again.
        Refresh();
        _isFlipping = false;
    }

    // PUBLIC

    public override void OpenAnimation(Sequence sequence)
    {
        // Background takes the camera's clear colour and fades it from alpha 0 to 0.5.
        background.color = Game.Session.gameCamera.camera.backgroundColor.ColorAlpha(0f);
        // Start 150 units low so OutBack overshoots into place; CloseAnimation mirrors this with
        // InBack.
        bookCanvasGroup.transform.localPosition = _bookPos + Vector3.down * 150f;

        sequence.Insert(0f, background.DOColor(background.color.ColorAlpha(0.5f), 0.5f)
            .SetEase(Ease.OutSine));
        sequence.Insert(0f, bookCanvasGroup.DOFade(1f, 0.5f)
            .SetEase(Ease.OutSine));
        sequence.Insert(0f, bookCanvasGroup.transform.DOLocalMove(_bookPos, 0.5f)
            .SetEase(Ease.OutBack));
    }

    // PUBLIC

    public override void CloseAnimation(Sequence sequence)
    {
        sequence.Insert(0f, background.DOColor(background.color.ColorAlpha(0f), 0.5f)
            .SetEase(Ease.InSine));
        sequence.Insert(0f, bookCanvasGroup.DOFade(0f, 0.5f)
            .SetEase(Ease.InSine));
        sequence.Insert(0f, bookCanvasGroup.transform.DOLocalMove(_bookPos + Vector3.down * 150f, 0.5f)
            .SetEase(Ease.InBack));
    }

    // MONOBEHAVIOUR

    private void OnDestroy()
    {
        TweenUtils.KillSequence(_flipSequence, false, true);
    }
}
