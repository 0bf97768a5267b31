/*
 * Shows one line of dialogue in a styled box and reveals it a character at a time. ShowDialog
 * picks a style, queues the box's scale and fade tweens on the caller's sequence, and strips the
 * color tags from the localized text while recording where they were. Each Update while speaking
 * rebuilds the label from the revealed prefix with those tags put back, plus the hidden remainder,
 * and plays a voice blip at a fixed interval. SkipSpeaking or the end of the reveal swaps in the
 * full tagged text. HideDialog shrinks and fades the box back to the state Start sets up.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UiDialogBox : MonoBehaviour
{
    /// <summary>
    /// A color tag of fully transparent white, 17 characters long, the same length as the color
    /// tags the parser cuts out, so it can stand in for their length when shifting indices.
    /// </summary>
    private const string DIALOG_PRINTER_PRE = "<color=#FFFFFF00>";
    private const string DIALOG_PRINTER_POST = "</color>";

    public CanvasGroup canvasGroup;

    public Image image;
    public Text dialogLabel;

    /// <summary>
    /// Indexed by the integer value of UiDialogBoxStyleType, so the array order must follow the
    /// enum order.
    /// </summary>
    public UiDialogBoxStyleInfo[] styleInfos;

    public bool isSpeaking { get { return _isSpeaking; } }

    /// <summary>
    /// Localized text with its color tags, shown once the reveal ends or is skipped.
    /// </summary>
    private string _rawTextContent;
    /// <summary>
    /// The same text with every color tag removed; reveal lengths and timing count only these
    /// characters.
    /// </summary>
    private string _textContent;

    private bool _isShowing;

    private bool _isSpeaking;
    private float _startTimestamp;

    private CharacterDefinition _characterDef;

    private AudioClipVolPit _noCharacterVoice;
    private float _voiceTimestamp;

    // ========================================
    // Text-type Scripting
    //
    // Explicit color tag like:
    //
    // "normal line<color=#FFFF00FF>colored line</color><color=#FFA500FF>multi-lined\nmulti-colored line</color>normal line"
    //
    // multi-line is supported
    //
    private List<TextContentColorTagInfo> _colorTags = new List<TextContentColorTagInfo>();

    void Start()
    {
        // Make it invisible on scene..
        transform.localScale = new Vector3(0.2f, 0.8f, 1.0f);
        canvasGroup.alpha = 0.0f;
    }

    void Update()
    {
        if (_isSpeaking)
        {
            var diffTimestamp = Game.Session.Lifetime(true) - _startTimestamp;
            // Reveal takes 0.03 s per visible character: 100 characters take 3 s, and 1.5 s in
            // gives t = 0.5 and a cutoff of 50.
            var timeDelta = _textContent.Length * 0.03f;
            var t = Mathf.Clamp(diffTimestamp / timeDelta, 0.0f, 1.0f);
            if (t < 1.0f)
            {
                var currLen = Mathf.FloorToInt(_textContent.Length * t);
                var txt = _textContent.Substring(0, currLen);
                if (_colorTags.Count > 0)
                {
                    var currTxtIndex = currLen;
                    // Tags are stored last-in-text first, so walking from the end reinserts them
                    // in text order, and each stored index already counts the tags before it.
                    // currTxtIndex moves the cutoff right by each inserted tag's length.
                    for (int i = _colorTags.Count - 1; i >= 0; i--)
                    {
                        if (currTxtIndex > _colorTags[i].openTagIndex)
                        {
                            txt = txt.Insert(_colorTags[i].openTagIndex, _colorTags[i].openTag);
                            currTxtIndex += DIALOG_PRINTER_PRE.Length;

                            if (currTxtIndex > _colorTags[i].closeTagIndex)
                            {
                                txt = txt.Insert(_colorTags[i].closeTagIndex, _colorTags[i].closeTag);
                                currTxtIndex += DIALOG_PRINTER_POST.Length;
                            }
                            else
                            {
                                // The cutoff falls inside this colored span, so the span is closed
                                // at the end of the revealed text and no later tag can be reached.
                                txt += _colorTags[i].closeTag;
                                currTxtIndex += DIALOG_PRINTER_POST.Length;
                                break;
                            }
                        }
                        else break;
                    }
                }

                // The unrevealed rest is still laid out but drawn with zero alpha, so the revealed
                // characters keep the positions they will have when the line is complete.
                txt += DIALOG_PRINTER_PRE;
                txt += _textContent.Substring(currLen);
                txt += DIALOG_PRINTER_POST;
                dialogLabel.text = txt;

                // A blip every 0.1 s for a character's voice, or every 0.05 s for the style's
                // voice, with pitch jittered by ±0.1 or ±0.05.
                float voiceTimeDelta = _characterDef != null ? 0.1f : 0.05f;
                if (Game.Session.Lifetime(true) - _voiceTimestamp >= voiceTimeDelta)
                {
                    _voiceTimestamp = Game.Session.Lifetime(true);
                    if (_characterDef != null)
                    {
                        Game.Session.Audio.Play(AudioCategory.SOUND, _characterDef.sfxVoice.clip, _characterDef.sfxVoice.volume, Random.Range(_characterDef.sfxVoice.pitch - 0.1f, _characterDef.sfxVoice.pitch + 0.1f), false, false, 0f);
                    }
                    else
                    {
                        Game.Session.Audio.Play(AudioCategory.SOUND, _noCharacterVoice.clip, _noCharacterVoice.volume, Random.Range(_noCharacterVoice.pitch - 0.05f, _noCharacterVoice.pitch + 0.05f), false, false, 0f);
                    }
                }
            }
            else
            {
                _isSpeaking = false;

                dialogLabel.text = _rawTextContent;
            }
        }
    }

    /// <summary>
    /// Ends the reveal at once and shows the full tagged text; does nothing when no line is being
    /// revealed.
    /// </summary>
    public void SkipSpeaking()
    {
        if (!_isSpeaking) return;

        _isSpeaking = false;

        dialogLabel.text = _rawTextContent;
    }

    public void ShowDialog(CharacterDefinition characterDef, string textContent, Sequence sequence, UiDialogBoxStyleType styleType)
    {
        var styleInfo = styleInfos[(int)styleType];
        _characterDef = characterDef;
        _noCharacterVoice = GetNoCharacterVoice(styleInfo.type);
        // Zero makes the first blip of the new line play on the first Update once session lifetime
        // passes the blip interval.
        _voiceTimestamp = 0.0f;

        dialogLabel.text = string.Empty;

        image.sprite = styleInfo.backgroundSprite;
        image.SetNativeSize();

        dialogLabel.color = styleInfo.textColor;


        if (styleInfo.type == UiDialogBoxStyleType.NARRATOR)
        {
            image.color = ColorUtils.ColorAlpha(image.color, 0.85f);
        }
        else
        {
            image.color = ColorUtils.ColorAlpha(image.color, 1.0f);
        }

        // Already on screen: a short pulse to 1.1 and back over 0.4 s. Otherwise it grows from the
        // hidden scale and fades in over 0.5 s.
        if (_isShowing)
        {
            sequence.Insert(0.0f, DOTween.To(() => transform.localScale, x => transform.localScale = x, new Vector3(1.1f, 1.1f, 1.0f), 0.2f).SetEase(Ease.InSine));
            sequence.Insert(0.2f, DOTween.To(() => transform.localScale, x => transform.localScale = x, new Vector3(1.0f, 1.0f, 1.0f), 0.2f).SetEase(Ease.OutSine));
        }
        else
        {
            sequence.Insert(0.0f, DOTween.To(() => transform.localScale, x => transform.localScale = x, new Vector3(1.0f, 1.0f, 1.0f), 0.5f).SetEase(Ease.OutBack));

            sequence.Insert(0.0f, DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, 1.0f, 0.5f).SetEase(Ease.Linear));
        }

        _rawTextContent = Game.Session.Localization.Localize(textContent);

        _colorTags.Clear();
        string str = _rawTextContent;
        // Takes the last open tag each time, so removing it and its close tag leaves every earlier
        // index unchanged. The fixed 17 and 8 are the lengths of "<color=#RRGGBBAA>" and
        // "</color>"; the close tag is removed first because it lies after the open tag.
        while (str.LastIndexOf("<color=#") > -1)
        {
            var info = new TextContentColorTagInfo();
            info.openTagIndex = str.LastIndexOf("<color=#");
            info.closeTagIndex = str.IndexOf(DIALOG_PRINTER_POST, info.openTagIndex);
            info.openTag = str.Substring(info.openTagIndex, 17);
            info.closeTag = str.Substring(info.closeTagIndex, 8);
            _colorTags.Add(info);

            str = str.Remove(info.closeTagIndex, 8);
            str = str.Remove(info.openTagIndex, 17);
        }

        _textContent = str;
        
        _isShowing = true;
        _isSpeaking = true;
        // Reveal timing starts now, not when the box's tweens finish.
        _startTimestamp = Game.Session.Lifetime(true);
    }

    public void HideDialog(Sequence sequence)
    {
        // Only turns off the showing flag; a line still being revealed keeps updating.
        if (!_isShowing) return;

        sequence.Insert(0.0f, DOTween.To(() => transform.localScale, x => transform.localScale = x, new Vector3(0.2f, 0.8f, 1.0f), 0.5f).SetEase(Ease.InBack));
        sequence.Insert(0.0f, DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, 0.0f, 0.5f).SetEase(Ease.Linear));

        _isShowing = false;
    }

    private AudioClipVolPit GetNoCharacterVoice(UiDialogBoxStyleType dialogBoxStyleTyle)
    {
        switch (dialogBoxStyleTyle)
        {
            case UiDialogBoxStyleType.PAPER:
                return Game.Session.soundLibrary.voicePaper;
            case UiDialogBoxStyleType.NARRATOR:
                return Game.Session.soundLibrary.voiceNarrator;
            case UiDialogBoxStyleType.WOOD:
                return Game.Session.soundLibrary.voiceWood;
            case UiDialogBoxStyleType.STONE:
            // Both stone styles share one voice, and any unlisted style falls back to the narrator
            // voice.
            case UiDialogBoxStyleType.WHITE_STONE:
                return Game.Session.soundLibrary.voiceStone;
            case UiDialogBoxStyleType.PLAQUE:
                return Game.Session.soundLibrary.voicePlaque;
            default:
                return Game.Session.soundLibrary.voiceNarrator;
        }
    }
}
