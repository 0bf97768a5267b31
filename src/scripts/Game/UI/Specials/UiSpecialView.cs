using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UiSpecialView : UiSpecial
{
    public Image background;
    public CanvasGroup canvasGroup;
    public Image parentImage;
    public Image viewImage;
    private Vector3 _viewPos;

    private void Awake()
    {
        _viewPos = canvasGroup.transform.localPosition;
    }

    private void Start()
    {
        Refresh();
    }

    private void Refresh()
    {
        if (parentImage != null)
        {
            parentImage.SetNativeSize();
        }
        viewImage.SetNativeSize();
    }

    private void Update()
    {
        if (!isShowing)
        {
            return;
        }
        Game.Session.gameCanvas.statusContainer.ShowInputPrompts(aText: null, xText: null, yText: null, bText: "CLOSE");
        if (Game.Input.GetButtonDown("UiCancel"))
        {
            Game.Session.gameCanvas.DeactivateUi();
        }
    }

    public override void OpenAnimation(Sequence sequence)
    {
        background.color = ColorUtils.ColorAlpha(Game.Session.gameCamera.camera.backgroundColor, 0f);
        canvasGroup.transform.localPosition = _viewPos + Vector3.down * 150f;
        sequence.Insert(0f, background.DOColor(ColorUtils.ColorAlpha(background.color, 0.5f), 0.5f).SetEase(Ease.OutSine));
        sequence.Insert(0f, canvasGroup.DOFade(1f, 0.5f).SetEase(Ease.OutSine));
        sequence.Insert(0f, canvasGroup.transform.DOLocalMove(_viewPos, 0.5f).SetEase(Ease.OutBack));
        PlayOpenSound();
    }

    public override void CloseAnimation(Sequence sequence)
    {
        sequence.Insert(0f, background.DOColor(ColorUtils.ColorAlpha(background.color, 0f), 0.5f).SetEase(Ease.InSine));
        sequence.Insert(0f, canvasGroup.DOFade(0f, 0.5f).SetEase(Ease.InSine));
        sequence.Insert(0f, canvasGroup.transform.DOLocalMove(_viewPos + Vector3.down * 150f, 0.5f).SetEase(Ease.InBack));
        PlayCloseSound();
    }

    private void OnDestroy()
    {
    }
}
