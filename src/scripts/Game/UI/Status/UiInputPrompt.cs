using UnityEngine;
using UnityEngine.UI;

public class UiInputPrompt : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public Image background;
    public Text label;
    public Outline outlineOne;
    public Outline outlineTwo;
    private Color _labelColor;
    private Color _labelColorFade;
    private Color _outlineColor;
    private Color _outlineColorFade;

    private void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        _labelColor = ColorUtils.ColorAlpha(label.color, 1f);
        _labelColorFade = ColorUtils.ColorAlpha(label.color, 0.64f);
        _outlineColor = ColorUtils.ColorAlpha(outlineOne.effectColor, 1f);
        _outlineColorFade = ColorUtils.ColorAlpha(outlineOne.effectColor, 0f);
    }

    public void SetAlpha(bool show, bool fade = false)
    {
        if (show)
        {
            if (!fade)
            {
                canvasGroup.alpha = 1f;
                label.color = _labelColor;
                outlineTwo.effectColor = outlineOne.effectColor = _outlineColor;
            }
            else
            {
                canvasGroup.alpha = 0.32f;
                label.color = _labelColorFade;
                outlineTwo.effectColor = outlineOne.effectColor = _outlineColorFade;
            }
        }
        else
        {
            canvasGroup.alpha = 0f;
        }
    }
}
