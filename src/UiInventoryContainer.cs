/*
 * Drives the inventory screen's overlay panels: a title scroll and a description box that callers
 * must request every frame, and a full-screen viewer for chart, simple and page items. During the
 * frame, callers store text through ShowInputTargetName. LateUpdate then tweens each panel in or
 * out, depending on whether text arrived, and clears the requests. ViewItem and CloseView share
 * one DOTween sequence, switch off event-system navigation while an item is open, and switch it
 * back on only when the close animation finishes. The whole container stays transparent until the
 * player has visited the scene checked in OnSceneArrive.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UiInventoryContainer : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public UiInventory inventory;
    public CanvasGroup titleScrollCanvasGroup;
    public Image titleScroll;
    public Text titleScrollLabel;
    public CanvasGroup descriptionBoxCanvasGroup;
    public Text descriptionBoxLabel;

    public Image inventoryOverlay;
    public CanvasGroup viewChartCanvasGroup;
    public Image viewChartContent;
    public CanvasGroup viewPageCanvasGroup;
    public Image viewPageContent;
    public Image viewItemContent;

    public AudioClipVol sfxChartOpen;
    public AudioClipVol sfxChartClose;
    public AudioClipVol sfxExamineOpen;
    public AudioClipVol sfxExamineClose;
    public AudioClipVol sfxPageOpen;
    public AudioClipVol sfxPageClose;

    /// <summary>
    /// Resting transform values, captured in Start before the panels are moved into their hidden
    /// poses. The hidden poses are derived from them; for example, the title scroll hides at half
    /// its resting width.
    /// </summary>
    public Vector3 _titleScrollOrigScale;
    public Vector3 _descriptionBoxOrigScale;
    public Vector3 _descriptionBoxOrigPos;
    public Vector3 _viewItemContentOrigPos;
    
    /// <summary>
    /// Requests for the current frame. ShowInputTargetName sets them and every LateUpdate clears
    /// them.
    /// </summary>
    private string _inputTargetName;
    private string _inputTargetDescription;

    /// <summary>
    /// Tracks whether each panel is shown or animating in, so LateUpdate starts a tween only when
    /// the request state changes instead of on every frame.
    /// </summary>
    private bool _inputTargetNameShowing;
    private bool _inputTargetDescriptionShowing;

    private Sequence _titleScrollSequence;
    private Sequence _descriptionBoxSequence;

    /// <summary>
    /// Stays non-null from ViewItem until the close sequence completes, not merely until CloseView
    /// is called, so isViewingItem stays true throughout the close animation.
    /// </summary>
    private ItemDefinition _viewingItem;
    private Sequence _viewSequence;

    public bool isViewingItem
    {
        get { return _viewingItem != null; }
    }

    public ItemDefinition viewingItem
    {
        get { return _viewingItem; }
    }

    /// <summary>
    /// Records resting scales and positions, then puts every panel into its hidden pose at zero
    /// alpha so the show tweens have a start point. It subscribes to scene arrivals and applies the
    /// visibility rule once for the current scene.
    /// </summary>
    private void Start()
    {
        _titleScrollOrigScale = titleScrollCanvasGroup.transform.localScale;
        titleScrollCanvasGroup.transform.localScale = new Vector3(_titleScrollOrigScale.x * 0.5f, _titleScrollOrigScale.y, 1f);
        titleScrollCanvasGroup.alpha = 0f;

        _descriptionBoxOrigScale = descriptionBoxCanvasGroup.transform.localScale;
        _descriptionBoxOrigPos = descriptionBoxCanvasGroup.transform.localPosition;
        descriptionBoxCanvasGroup.transform.localScale = new Vector3(_descriptionBoxOrigScale.x * 0.75f, _descriptionBoxOrigScale.y * 0.5f, 1f);
        descriptionBoxCanvasGroup.transform.localPosition = _descriptionBoxOrigPos + Vector3.down * 50f;
        descriptionBoxCanvasGroup.alpha = 0f;

        _viewItemContentOrigPos = viewItemContent.transform.localPosition;
        // The chart hides squeezed to 0.32 width and the page to half height; CloseView tweens
        // back to these same literals.
        viewChartCanvasGroup.transform.localScale = new Vector3(0.32f, 1f, 1f);
        viewChartCanvasGroup.alpha = 0f;
        viewPageCanvasGroup.transform.localScale = new Vector3(1f, 0.5f, 1f);
        viewPageCanvasGroup.alpha = 0f;

        Game.Session.World.SceneArriveEvent += OnSceneArrive;
        OnSceneArrive();
    }

    /// <summary>
    /// Acts only while the inventory is active, an item is open and the view sequence has stopped.
    /// During the close animation the sequence is still playing, so UiCancel is ignored and
    /// CloseView cannot restart mid-close.
    /// </summary>
    private void Update()
    {
        if (!inventory.isActive)
        {
            return;
        }

        if (isViewingItem)
        {
            if (_viewSequence == null || !_viewSequence.IsPlaying())
            {
                Game.Session.gameCanvas.statusContainer.ShowInputPrompts(null, null, null, "CLOSE");
                if (Game.Input.GetButtonDown("UiCancel"))
                {
                    CloseView();
                }
            }
        }
    }

    /// <summary>
    /// Runs after every Update, so all requests made this frame are already stored. Example: a
    /// caller sets a name on frames 1 to 3 and then stops; the scroll tweens in on frame 1, only
    /// updates its text on frames 2 and 3, and tweens out on frame 4.
    /// </summary>
    private void LateUpdate()
    {
        if (!StringUtils.IsEmpty(_inputTargetName))
        {
            titleScrollLabel.text = _inputTargetName;
            // The width is the label's preferred width plus 200, with a floor of 324. A label 100
            // wide gives 324; a label 300 wide gives 500.
            titleScroll.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Max(titleScrollLabel.preferredWidth + 200f, 324f));
            if (!_inputTargetNameShowing)
            {
                // Killing the previous sequence first lets a show interrupt an unfinished hide;
                // the new tweens start from the current scale and alpha.
                TweenUtils.KillSequence(_titleScrollSequence);
                _titleScrollSequence = DOTween.Sequence();
                _titleScrollSequence.Insert(0f, titleScrollCanvasGroup.transform.DOScale(_titleScrollOrigScale, 0.16f).SetEase(Ease.OutCubic));
                _titleScrollSequence.Insert(0f, titleScrollCanvasGroup.DOFade(1f, 0.16f).SetEase(Ease.Linear));
                _titleScrollSequence.Play();
                _inputTargetNameShowing = true;
            }
        }
        else if (_inputTargetNameShowing)
        {
            TweenUtils.KillSequence(_titleScrollSequence);
            _titleScrollSequence = DOTween.Sequence();
            _titleScrollSequence.Insert(0f, titleScrollCanvasGroup.transform.DOScale(new Vector3(_titleScrollOrigScale.x * 0.5f, _titleScrollOrigScale.y, 1f), 0.16f).SetEase(Ease.InCubic));
            _titleScrollSequence.Insert(0f, titleScrollCanvasGroup.DOFade(0f, 0.16f).SetEase(Ease.Linear));
            _titleScrollSequence.Play();
            _inputTargetNameShowing = false;
        }

        // Same logic as the title scroll, but the box also rises 50 units from below while growing
        // from 75% width and half height.
        if (!StringUtils.IsEmpty(_inputTargetDescription))
        {
            descriptionBoxLabel.text = _inputTargetDescription;
            if (!_inputTargetDescriptionShowing)
            {
                TweenUtils.KillSequence(_descriptionBoxSequence);
                _descriptionBoxSequence = DOTween.Sequence();
                _descriptionBoxSequence.Insert(0f, descriptionBoxCanvasGroup.transform.DOScale(_descriptionBoxOrigScale, 0.16f).SetEase(Ease.OutCubic));
                _descriptionBoxSequence.Insert(0f, descriptionBoxCanvasGroup.transform.DOLocalMove(_descriptionBoxOrigPos, 0.16f).SetEase(Ease.OutCubic));
                _descriptionBoxSequence.Insert(0f, descriptionBoxCanvasGroup.DOFade(1f, 0.16f).SetEase(Ease.Linear));
                _descriptionBoxSequence.Play();
                _inputTargetDescriptionShowing = true;
            }
        }
        else if (_inputTargetDescriptionShowing)
        {
            TweenUtils.KillSequence(_descriptionBoxSequence);
            _descriptionBoxSequence = DOTween.Sequence();
            _descriptionBoxSequence.Insert(0f, descriptionBoxCanvasGroup.transform.DOScale(new Vector3(_descriptionBoxOrigScale.x * 0.75f, _descriptionBoxOrigScale.y * 0.5f, 1f), 0.16f).SetEase(Ease.InCubic));
            _descriptionBoxSequence.Insert(0f, descriptionBoxCanvasGroup.transform.DOLocalMove(_descriptionBoxOrigPos + Vector3.down * 50f, 0.16f).SetEase(Ease.InCubic));
            _descriptionBoxSequence.Insert(0f, descriptionBoxCanvasGroup.DOFade(0f, 0.16f).SetEase(Ease.Linear));
            _descriptionBoxSequence.Play();
            _inputTargetDescriptionShowing = false;
        }

        // Clearing the requests makes both panels hide next frame unless a caller asks again.
        _inputTargetName = null;
        _inputTargetDescription = null;
    }

    /// <summary>
    /// Must be called every frame the panels should stay up. The name is shown as given, while a
    /// non-empty description goes through localization first; a null or empty description hides the
    /// box.
    /// </summary>
    public void ShowInputTargetName(string inputTargetName, string inputTargetDescription = null)
    {
        _inputTargetName = inputTargetName;
        _inputTargetDescription = !StringUtils.IsEmpty(inputTargetDescription) ? Game.Session.Localization.Localize(inputTargetDescription) : null;
    }

    /// <summary>
    /// Ignored when the inventory is closed, when an item is already open (including during its
    /// close animation), or when the item's use type is not VIEW. Otherwise navigation is disabled
    /// so the slots underneath stop reacting, and one sequence brings in the panel for the view
    /// type, plays its sound and dims the overlay.
    /// </summary>
    public void ViewItem(ItemDefinition itemDef)
    {
        if (!inventory.isActive || isViewingItem || itemDef.useType != ItemUseType.VIEW)
        {
            return;
        }

        _viewingItem = itemDef;
        Game.Session.eventSystem.sendNavigationEvents = false;
        TweenUtils.KillSequence(_viewSequence);

        // The overlay takes the camera's background colour at zero alpha, then fades to 0.32 alpha
        // alongside the panel.
        inventoryOverlay.color = Game.Session.gameCamera.camera.backgroundColor.ColorAlpha(0f);
        _viewSequence = DOTween.Sequence();
        switch(_viewingItem.viewType)
        {
            case ItemViewType.CHART:
                viewChartContent.sprite = _viewingItem.useSprite;
                viewChartContent.SetNativeSize();
                _viewSequence.Insert(0f, viewChartCanvasGroup.transform.DOScale(Vector3.one, 0.375f).SetEase(Ease.OutBack));
                _viewSequence.Insert(0f, viewChartCanvasGroup.DOFade(1f, 0.25f).SetEase(Ease.Linear));
                Game.Session.Audio.Play(AudioCategory.SOUND, sfxChartOpen.clip, sfxChartOpen.volume);
                break;
            case ItemViewType.SIMPLE:
                viewItemContent.sprite = _viewingItem.useSprite;
                viewItemContent.SetNativeSize();
                // The simple item starts 100 units below its resting position and rises back with
                // an overshooting ease.
                viewItemContent.transform.localPosition = _viewItemContentOrigPos + Vector3.down * 100f;
                _viewSequence.Insert(0f, viewItemContent.transform.DOLocalMove(_viewItemContentOrigPos, 0.375f).SetEase(Ease.OutBack));
                _viewSequence.Insert(0f, viewItemContent.DOFade(1f, 0.25f).SetEase(Ease.Linear));
                Game.Session.Audio.Play(AudioCategory.SOUND, sfxExamineOpen.clip, sfxExamineOpen.volume);
                break;
            case ItemViewType.PAGE:
                viewPageContent.sprite = _viewingItem.useSprite;
                viewPageContent.SetNativeSize();
                _viewSequence.Insert(0f, viewPageCanvasGroup.transform.DOScaleY(1f, 0.375f).SetEase(Ease.OutBack));
                _viewSequence.Insert(0f, viewPageCanvasGroup.DOFade(1f, 0.25f).SetEase(Ease.Linear));
                Game.Session.Audio.Play(AudioCategory.SOUND, sfxPageOpen.clip, sfxPageOpen.volume);
                break;
            // Other view types get no panel tween and no sound; only the overlay fades in.
            default:
                break;
        }
        _viewSequence.Insert(0f, inventoryOverlay.DOFade(0.32f, 0.25f).SetEase(Ease.Linear));
        _viewSequence.Play();
    }

    /// <summary>
    /// Reverses the panel for the open item's view type. The fades start 0.125 s in so the shrink
    /// leads, and the sequence ends at 0.375 s, when OnCloseViewComplete clears the state. Because
    /// the open sequence is killed first, closing during the open animation starts from the current
    /// pose.
    /// </summary>
    public void CloseView()
    {
        if (!inventory.isActive || !isViewingItem)
        {
            return;
        }

        TweenUtils.KillSequence(_viewSequence);
        _viewSequence = DOTween.Sequence().OnComplete(OnCloseViewComplete);
        switch (_viewingItem.viewType)
        {
            case ItemViewType.CHART:
                _viewSequence.Insert(0f, viewChartCanvasGroup.transform.DOScale(new Vector3(0.32f, 1f, 1f), 0.375f).SetEase(Ease.InBack));
                _viewSequence.Insert(0.125f, viewChartCanvasGroup.DOFade(0f, 0.25f).SetEase(Ease.Linear));
                Game.Session.Audio.Play(AudioCategory.SOUND, sfxChartClose.clip, sfxChartClose.volume);
                break;
            case ItemViewType.SIMPLE:
                _viewSequence.Insert(0f, viewItemContent.transform.DOLocalMove(_viewItemContentOrigPos + Vector3.down * 100f, 0.375f).SetEase(Ease.InBack));
                _viewSequence.Insert(0.125f, viewItemContent.DOFade(0f, 0.25f).SetEase(Ease.Linear));
                Game.Session.Audio.Play(AudioCategory.SOUND, sfxExamineClose.clip, sfxExamineClose.volume);
                break;
            case ItemViewType.PAGE:
                _viewSequence.Insert(0f, viewPageCanvasGroup.transform.DOScaleY(0.5f, 0.375f).SetEase(Ease.InBack));
                _viewSequence.Insert(0.125f, viewPageCanvasGroup.DOFade(0f, 0.25f).SetEase(Ease.Linear));
                Game.Session.Audio.Play(AudioCategory.SOUND, sfxPageClose.clip, sfxPageClose.volume);
                break;
            default:
                break;
        }
        _viewSequence.Insert(0.125f, inventoryOverlay.DOFade(0f, 0.25f).SetEase(Ease.Linear));
        _viewSequence.Play();
    }

    /// <summary>
    /// Clearing the item here, rather than in CloseView, is what lets ViewItem accept a new item
    /// only after the close animation.
    /// </summary>
    private void OnCloseViewComplete()
    {
        Game.Session.eventSystem.sendNavigationEvents = true;
        _viewingItem = null;
    }

    /// <summary>
    /// Checked at Start and on every scene arrival, so the container appears as soon as the player
    /// has visited that scene.
    /// </summary>
    private void OnSceneArrive()
    {
        if (Game.Session.Player.HasVisitedScene("WaterFountain"))
        {
            canvasGroup.alpha = 1f;
        }
        else
        {
            canvasGroup.alpha = 0f;
        }
    }

    /// <summary>
    /// Kills all three sequences so no tween keeps driving destroyed components, and unsubscribes
    /// from the world event.
    /// </summary>
    private void OnDestroy()
    {
        TweenUtils.KillSequence(_titleScrollSequence);
        TweenUtils.KillSequence(_descriptionBoxSequence);
        TweenUtils.KillSequence(_viewSequence);
        Game.Session.World.SceneArriveEvent -= OnSceneArrive;
    }
}
