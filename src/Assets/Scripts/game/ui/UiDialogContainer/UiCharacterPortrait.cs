/*
 * A dialog portrait that starts out of view at hiddenOffset and slides in to its resting position.
 * SlideForward moves it toward the centre and brightens it to white; SlideBackward returns it to
 * rest tinted backwardColor. Every tween is inserted at time 0 into the caller's sequence, so it
 * plays alongside the rest of that sequence. Start records the resting position, so the other
 * calls depend on Start having run.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UiCharacterPortrait : MonoBehaviour
{
    private const float SLIDE_DURATION = 0.25f;

    public Image image;
    public Vector3 hiddenOffset = new Vector3(-600f, 0f, 0f);
    public float forwardDistance = 50f; // Toward the screen's centre, away from hiddenOffset
    public Color backwardColor = Color.gray;

    public bool isShowing { get { return _isShowing; } }
    public CharacterDefinition characterDefinition { get { return _characterDefinition; } }

    private bool _isShowing;
    private CharacterDefinition _characterDefinition;
    private Vector3 _origPos;

    void Start()
    {
        // Start out of view
        _origPos = transform.localPosition;
        transform.localPosition = _origPos + hiddenOffset;
    }

    public void ShowCharacter(CharacterDefinition characterDef, int expressionIndex, Sequence sequence)
    {
        // A null definition hides the portrait, sliding it out only if it was showing, then clears
        // its state.
        if (characterDef == null)
        {
            if (_isShowing)
            {
                sequence.Insert(0.0f, transform.DOLocalMove(_origPos + hiddenOffset, SLIDE_DURATION).SetEase(Ease.InSine));
            }

            _isShowing = false;
            _characterDefinition = null;
            return;
        }

        // If the same character is already showing, it only goes back to rest with the new
        // expression.
        if (_isShowing && _characterDefinition == characterDef)
        {
            SlideBackward(sequence, expressionIndex);
            return;
        }

        _characterDefinition = characterDef;
        // A new character never keeps an old expression, because a negative index becomes 0.
        SetExpression(Mathf.Max(expressionIndex, 0));

        image.color = backwardColor;
        // It jumps to the hidden spot first, so switching characters restarts the slide-in.
        transform.localPosition = _origPos + hiddenOffset;
        sequence.Insert(0.0f, transform.DOLocalMove(_origPos, SLIDE_DURATION).SetEase(Ease.OutSine));

        _isShowing = true;
    }

    public void SlideForward(Sequence sequence, int expressionIndex)
    {
        if (!_isShowing)
        {
            return;
        }

        SetExpression(expressionIndex);

        // With an offset of (-600, 0, 0) and a distance of 50, the normalized offset is (-1, 0,
        // 0), so the forward spot is the resting position plus (50, 0, 0).
        sequence.Insert(0.0f, transform.DOLocalMove(_origPos - hiddenOffset.normalized * forwardDistance, SLIDE_DURATION).SetEase(Ease.OutSine));
        sequence.Insert(0.0f, image.DOColor(Color.white, SLIDE_DURATION).SetEase(Ease.Linear));
    }

    public void SlideBackward(Sequence sequence, int expressionIndex)
    {
        if (!_isShowing)
        {
            return;
        }

        SetExpression(expressionIndex);

        sequence.Insert(0.0f, transform.DOLocalMove(_origPos, SLIDE_DURATION).SetEase(Ease.OutSine));
        sequence.Insert(0.0f, image.DOColor(backwardColor, SLIDE_DURATION).SetEase(Ease.Linear));
    }

    // An index below zero keeps the current expression
    private void SetExpression(int expressionIndex)
    {
        if (expressionIndex < 0 || _characterDefinition.portraitSprites.Count == 0)
        {
            return;
        }

        // An index past the list clamps to the last sprite: index 5 with three sprites picks index
        // 2.
        image.sprite = _characterDefinition.portraitSprites[Mathf.Min(expressionIndex, _characterDefinition.portraitSprites.Count - 1)];
    }
}
