using DG.Tweening;
using UnityEngine;

public class UiStatusContainer : MonoBehaviour
{
    public CanvasGroup inputPromptsCanvasGroup;
    public UiInputPrompt[] inputPrompts;
    private float _promptsYPos;

    public float promptsYPos
    {
        get { return _promptsYPos; }
        set { _promptsYPos = value; }
    }

    private string[] _promptsText;
    private bool[] _promptsFade;
    private int _promptCount;
    private bool _promptsShowing;
    private Sequence _promptsSequence;

    private void Awake()
    {
        _promptsYPos = inputPromptsCanvasGroup.transform.localPosition.y;
        _promptsText = new string[4];
        _promptsFade = new bool[4];
        _promptCount = 0;
        _promptsShowing = false;
    }

    private void Start()
    {
        inputPromptsCanvasGroup.transform.localScale = new Vector3(1f, 0.25f, 1f);
        inputPromptsCanvasGroup.alpha = 0f;
        Game.Session.Localization.ActiveControllerChangedEvent += OnActiveControllerChanged;
        OnActiveControllerChanged(Game.Session.Localization.GetLastActiveInputDefinition());
    }

    private void OnActiveControllerChanged(InputDefinition inputDef)
    {
        inputPrompts[0].background.sprite = inputDef.interactPromptSprite;
        inputPrompts[0].label.color = ColorUtils.ColorAlpha(inputDef.interactPromptLabelColor, inputPrompts[0].label.color.a);
        inputPrompts[0].outlineTwo.effectColor = inputPrompts[0].outlineOne.effectColor = ColorUtils.ColorAlpha(inputDef.interactPromptOutlineColor, inputPrompts[0].outlineOne.effectColor.a);
        inputPrompts[0].Refresh();

        inputPrompts[1].background.sprite = inputDef.altInteractPromptSprite;
        inputPrompts[1].label.color = ColorUtils.ColorAlpha(inputDef.altInteractPromptLabelColor, inputPrompts[1].label.color.a);
        inputPrompts[1].outlineTwo.effectColor = inputPrompts[1].outlineOne.effectColor = ColorUtils.ColorAlpha(inputDef.altInteractPromptOutlineColor, inputPrompts[1].outlineOne.effectColor.a);
        inputPrompts[1].Refresh();

        inputPrompts[2].background.sprite = inputDef.menuPromptSprite;
        inputPrompts[2].label.color = ColorUtils.ColorAlpha(inputDef.menuPromptLabelColor, inputPrompts[2].label.color.a);
        inputPrompts[2].outlineTwo.effectColor = inputPrompts[2].outlineOne.effectColor = ColorUtils.ColorAlpha(inputDef.menuPromptOutlineColor, inputPrompts[2].outlineOne.effectColor.a);
        inputPrompts[2].Refresh();

        inputPrompts[3].background.sprite = inputDef.cancelPromptSprite;
        inputPrompts[3].label.color = ColorUtils.ColorAlpha(inputDef.cancelPromptLabelColor, inputPrompts[3].label.color.a);
        inputPrompts[3].outlineTwo.effectColor = inputPrompts[3].outlineOne.effectColor = ColorUtils.ColorAlpha(inputDef.cancelPromptOutlineColor, inputPrompts[3].outlineOne.effectColor.a);
        inputPrompts[3].Refresh();
    }

    private void LateUpdate()
    {
        if (_promptCount > 0)
        {
            int promptsShowing = 0;
            float xPos = 0f;
            for (int i = 0; i < inputPrompts.Length; i++)
            {
                if (!StringUtils.IsEmpty(_promptsText[i]))
                {
                    inputPrompts[i].label.text = _promptsText[i].ToUpper();
                    inputPrompts[i].background.rectTransform.sizeDelta = new Vector2(inputPrompts[i].label.preferredWidth + 140f, inputPrompts[i].background.rectTransform.sizeDelta.y);
                    inputPrompts[i].transform.localPosition = new Vector3(xPos, 0f, 0f);
                    inputPrompts[i].SetAlpha(true, _promptsFade[i]);
                    promptsShowing++;
                    xPos += inputPrompts[i].background.rectTransform.sizeDelta.x;
                }
                else
                {
                    inputPrompts[i].SetAlpha(false);
                }
            }
            inputPromptsCanvasGroup.transform.localPosition = new Vector3(960f - (xPos / 2f) - 2f, _promptsYPos, 0f);
            if (!_promptsShowing)
            {
                TweenUtils.KillSequence(_promptsSequence);
                _promptsSequence = DOTween.Sequence();
                _promptsSequence.Insert(0f, inputPromptsCanvasGroup.transform.DOScale(Vector3.one, 0.16f).SetEase(Ease.OutCubic));
                _promptsSequence.Insert(0f, inputPromptsCanvasGroup.DOFade(1f, 0.16f).SetEase(Ease.Linear));
                _promptsSequence.Play();
                _promptsShowing = true;
            }
            _promptCount = 0;
            for (int i = 0; i < _promptsText.Length; i++)
            {
                _promptsText[i] = null;
                _promptsFade[i] = false;
            }
        }
        else if (_promptsShowing)
        {
            TweenUtils.KillSequence(_promptsSequence);
            _promptsSequence = DOTween.Sequence();
            _promptsSequence.Insert(0f, inputPromptsCanvasGroup.transform.DOScale(new Vector3(1f, 0.25f, 1f), 0.16f).SetEase(Ease.InCubic));
            _promptsSequence.Insert(0f, inputPromptsCanvasGroup.DOFade(0f, 0.16f).SetEase(Ease.Linear));
            _promptsSequence.Play();
            _promptsShowing = false;
        }
    }

    public void ShowInputPrompts(string aText = null, string xText = null, string yText = null, string bText = null)
    {
        _promptsText[0] = aText;
        _promptsText[1] = xText;
        _promptsText[2] = yText;
        _promptsText[3] = bText;
        _promptCount = 0;
        for (int i = 0; i < _promptsText.Length; i++)
        {
            if (!StringUtils.IsEmpty(_promptsText[i]))
            {
                _promptCount++;
            }
        }
    }

    public void FadeInputPrompts(bool aFade = false, bool xFade = false, bool yFade = false, bool bFade = false)
    {
        if (_promptCount == 0)
        {
            return;
        }
        _promptsFade[0] = aFade;
        _promptsFade[1] = xFade;
        _promptsFade[2] = yFade;
        _promptsFade[3] = bFade;
    }

    private void OnDestroy()
    {
        TweenUtils.KillSequence(_promptsSequence);
        Game.Session.Localization.ActiveControllerChangedEvent -= OnActiveControllerChanged;
    }
}
