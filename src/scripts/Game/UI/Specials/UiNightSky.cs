using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UiNightSky : UiSpecial
{
    private const float Y_OFFSET = 1180f;
    public RectTransform maskRect;
    public Image moon;
    public Image[] stars;
    public UiNightSkyHourInfo[] hourInfos;
    public Sprite normalStarSprite;
    public Sprite normalStarInnerSprite;
    public Color normalStarColor;
    public Sprite spotStarSprite;
    public Sprite spotStarInnerSprite;
    public Color spotStarColor;
    public Color overlayColor;
    private Vector2 _origMaskSize;
    private Image _currentStar;
    private bool _isSkipping;
    private Tweener _starTweener;
    private Tweener _overlayTweener;

    private void Awake()
    {
        _origMaskSize = maskRect.sizeDelta;
        maskRect.sizeDelta = Vector2.zero;
    }

    private void Start()
    {
        Game.Session.gameCanvas.specialOverlay.color = ColorUtils.ColorAlpha(overlayColor, 0f);
        Refresh();
    }

    private void Refresh()
    {
        TweenUtils.KillTweener(_starTweener);
        if (_currentStar != null)
        {
            var innerStar = _currentStar.transform.GetChild(0).GetComponent<Image>();
            _currentStar.sprite = normalStarSprite;
            innerStar.sprite = normalStarInnerSprite;
            _currentStar.color = normalStarColor;
            innerStar.color = normalStarColor;
            _currentStar.transform.localScale = Vector3.one;
        }
        _currentStar = null;
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].transform.Rotate(new Vector3(0f, 0f, Random.Range(0f, 360f)));
        }
        int hour = Game.Session.Clock.MilitaryHour();
        int hourInfoIndex = -1;
        for (int i = 0; i < hourInfos.Length; i++)
        {
            if (hour == hourInfos[i].hour)
            {
                hourInfoIndex = i;
                break;
            }
        }
        if (hourInfoIndex >= 0)
        {
            moon.sprite = hourInfos[hourInfoIndex].moonSprite;
            _currentStar = hourInfos[hourInfoIndex].star;
            var innerStar = _currentStar.transform.GetChild(0).GetComponent<Image>();
            _currentStar.sprite = spotStarSprite;
            innerStar.sprite = spotStarInnerSprite;
            _currentStar.color = spotStarColor;
            innerStar.color = spotStarColor;
            _starTweener = _currentStar.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
        }
    }

    private void Update()
    {
        if (!isShowing)
        {
            return;
        }
        if (!_isSkipping)
        {
            bool skipPromptReady = !(Game.Session.Clock.DayMinutesElapsed() >= 240 && Game.Session.Clock.DayMinutesElapsed() < 1260);
            Game.Session.gameCanvas.statusContainer.ShowInputPrompts(aText: null, xText: "SKIP HOUR", yText: null, bText: "CLOSE");
            Game.Session.gameCanvas.statusContainer.FadeInputPrompts(aFade: false, xFade: !skipPromptReady);
            if (Game.Input.GetButtonDown("UiAltInteract") && skipPromptReady)
            {
                _isSkipping = true;
                TweenUtils.KillTweener(_overlayTweener);
                _overlayTweener = Game.Session.gameCanvas.specialOverlay.DOFade(1f, 0.5f).SetEase(Ease.InOutSine).OnComplete(OnOverlayShown);
            }
            else if (Game.Input.GetButtonDown("UiCancel"))
            {
                Game.Session.gameCanvas.DeactivateUi();
            }
        }
    }

    private void OnOverlayShown()
    {
        Game.Session.Player.clockMinutesElapsed += ClockUtils.MINUTES_PER_HOUR;
        Game.Session.Clock.DispatchTickEvents(true);
        Refresh();
        TweenUtils.KillTweener(_overlayTweener);
        _overlayTweener = Game.Session.gameCanvas.specialOverlay.DOFade(0f, 0.5f).SetDelay(0.5f).SetEase(Ease.InOutSine).OnComplete(OnOverlayHidden);
    }

    private void OnOverlayHidden()
    {
        _isSkipping = false;
    }

    public override void OpenAnimation(Sequence sequence)
    {
        sequence.Insert(0f, maskRect.DOSizeDelta(_origMaskSize, 0.75f).SetEase(Ease.OutSine));
        sequence.InsertCallback(0.05f, delegate
        {
            PlayOpenSound();
        });
    }

    public override void CloseAnimation(Sequence sequence)
    {
        sequence.Insert(0f, maskRect.DOSizeDelta(Vector2.zero, 0.75f).SetEase(Ease.InSine));
        sequence.InsertCallback(0.25f, delegate
        {
            PlayCloseSound();
        });
    }

    private void OnDestroy()
    {
        TweenUtils.KillTweener(_starTweener);
        TweenUtils.KillTweener(_overlayTweener);
    }
}
