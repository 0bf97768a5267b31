using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Eye panel whose sprite follows the current clock hour. Lets the player skip ahead one hour at a
/// time, but only outside the day-minute range 240 to 1259.
/// </summary>
public class UiEyeSky : UiSpecial
{
    // PUBLIC

    public RectTransform maskRect;
    public Image eye;
    public Sprite closedSprite;
    public Sprite openSprite;
    public UiEyeSkyHourInfo[] hourInfos;
    public Color overlayColor;
    
    // PRIVATE

    private const float Y_OFFSET = 1180f;
    private Vector2 _origMaskSize;
    private bool _isSkipping;
    private Tweener _eyeTweener;
    private Tweener _overlayTweener;
    
    // MONOBEHAVIOUR

    private void Awake()
    {
        // Remember the authored mask size, then collapse it to zero so OpenAnimation can grow it
        // back from nothing.
        _origMaskSize = maskRect.sizeDelta;
        maskRect.sizeDelta = Vector2.zero;
    }

    // MONOBEHAVIOUR

    private void Start()
    {
        // Keep the overlay's colour but start it transparent, so the skip fade only animates
        // alpha.
        Game.Session.gameCanvas.specialOverlay.color = overlayColor.ColorAlpha(0f);
        
        Refresh();

        _eyeTweener = eye.transform
            .DOLocalMoveY(eye.transform.localPosition.y - 50f, 2.5f)
            .SetLoops(-1, LoopType.Yoyo)
            .SetEase(Ease.InOutSine);
    }

    // PRIVATE

    private void Refresh()
    {
        var hour = Game.Session.Clock.MilitaryHour();
        var index = -1;

        // The first matching entry wins. If no entry matches the hour, the sprite is left as it
        // was.
        for (int i = 0; i < hourInfos.Length; i++)
        {
            if (hour == hourInfos[i].hour) {
                index = i;
                break;
            }
        }

        if (index >= 0)
        {
            if (hourInfos[index].eyeOpen)
                eye.sprite = openSprite;
            else
                eye.sprite = closedSprite;
        }
    }

    // MONOBEHAVIOUR

    private void Update()
    {
        if (!isShowing || _isSkipping)
            return;

        // True when elapsed day minutes are below 240 or at least 1260; skipping is allowed only
        // then.
        var noInteractWindow = !(Game.Session.Clock.DayMinutesElapsed() >= 240 &&
            Game.Session.Clock.DayMinutesElapsed() < 1260);

        Game.Session.gameCanvas.statusContainer.ShowInputPrompts(null, "SKIP HOUR", null, "CLOSE");
        Game.Session.gameCanvas.statusContainer.FadeInputPrompts(false, !noInteractWindow);
                
        if (Game.Input.GetButtonDown("UiAltInteract") && noInteractWindow)
        {
            // Set before the fade starts so Update ignores input until OnOverlayHidden. Without
            // it, repeated presses would skip several hours.
            _isSkipping = true;
            
            // Fade to a blackout overlay, update clock :)
            TweenUtils.KillTweener(_overlayTweener, false, true);
            _overlayTweener = Game.Session.gameCanvas.specialOverlay.DOFade(1f, 0.5f)
                .SetEase(Ease.InOutSine)
                .OnComplete(OnOverlayShown);
        }
        else if (Game.Input.GetButtonDown("UiCancel"))
        {
            Game.Session.gameCanvas.DeactivateUi();
        }
    }

    // PRIVATE

    private void OnOverlayShown()
    {
        // Advance the clock while the screen is fully covered, then Refresh so the new hour's
        // sprite is already in place when it fades back in.
        Game.Session.Player.clockMinutesElapsed += 60;
        Game.Session.Clock.DispatchTickEvents(true);

        Refresh();

        TweenUtils.KillTweener(_overlayTweener, false, true);
        // Hold black for 0.5 s before fading out, so one skip takes about 1.5 s in total.
        _overlayTweener = Game.Session.gameCanvas.specialOverlay.DOFade(0f, 0.5f)
            .SetDelay(0.5f)
            .SetEase(Ease.InOutSine)
            .OnComplete(OnOverlayHidden);
    }

    // PRIVATE

    private void OnOverlayHidden()
    {
        _isSkipping = false;
    }

    // PUBLIC

    public override void OpenAnimation(Sequence sequence)
    {
        sequence.Insert(0f, maskRect.DOSizeDelta(_origMaskSize, 0.75f)
            .SetEase(Ease.OutSine));
        sequence.InsertCallback(0.05f, PlayOpenSound);
    }

    // PUBLIC

    public override void CloseAnimation(Sequence sequence)
    {
        sequence.Insert(0f, maskRect.DOSizeDelta(Vector2.zero, 0.75f)
            .SetEase(Ease.InSine));
        sequence.InsertCallback(0.25f, PlayCloseSound);
    }

    // MONOBEHAVIOUR

    private void OnDestroy()
    {
        // The eye bob loops forever (-1), so it has to be killed here or it would outlive this
        // object.
        TweenUtils.KillTweener(_eyeTweener, false, true);
        TweenUtils.KillTweener(_overlayTweener, false, true);
    }
}
