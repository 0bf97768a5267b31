using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UiSolTowerSwitchGrid : UiSpecial
{
    public Image background;
    public CanvasGroup canvasGroup;
    public string flagName;
    public UiSolTowerSwitchGridFloorInfo[] floorInfos;
    private Vector3 _origPos;

    private void Awake()
    {
        _origPos = canvasGroup.transform.localPosition;
    }

    private void Start()
    {
        Refresh();
    }

    private void Refresh()
    {
        for (int i = 0; i < floorInfos.Length; i++)
        {
            var floorInfo = floorInfos[i];
            bool inPos = false;
            for (int j = 0; j < floorInfo.floorIndexes.Length; j++)
            {
                if (Game.Session.Player.GetGlobalFlag(floorInfos[floorInfo.floorIndexes[j]].globalFlag) == floorInfo.groupIndexes[j])
                {
                    inPos = true;
                    break;
                }
            }
            if (!inPos)
            {
                for (int j = 0; j < floorInfo.glowLights.Length; j++)
                {
                    floorInfo.glowLights[j].color = ColorUtils.ColorAlpha(floorInfo.glowLights[j].color, 0f);
                }
            }
            else
            {
                for (int j = 0; j < floorInfo.glowLights.Length; j++)
                {
                    floorInfo.glowLights[j].color = ColorUtils.ColorAlpha(floorInfo.glowLights[j].color, 1f);
                }
            }
        }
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
        canvasGroup.transform.localPosition = _origPos + Vector3.down * 100f;
        sequence.Insert(0f, background.DOColor(ColorUtils.ColorAlpha(background.color, 0.5f), 0.5f).SetEase(Ease.OutSine));
        sequence.Insert(0f, canvasGroup.DOFade(1f, 0.5f).SetEase(Ease.OutSine));
        sequence.Insert(0f, canvasGroup.transform.DOLocalMove(_origPos, 0.5f).SetEase(Ease.OutBack));
        PlayOpenSound();
    }

    public override void CloseAnimation(Sequence sequence)
    {
        sequence.Insert(0f, background.DOColor(ColorUtils.ColorAlpha(background.color, 0f), 0.5f).SetEase(Ease.InSine));
        sequence.Insert(0f, canvasGroup.DOFade(0f, 0.5f).SetEase(Ease.InSine));
        sequence.Insert(0f, canvasGroup.transform.DOLocalMove(_origPos + Vector3.down * 100f, 0.5f).SetEase(Ease.InBack));
        PlayCloseSound();
    }

    private void OnDestroy()
    {
    }
}
