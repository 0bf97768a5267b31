/*
 * One wheel of a glyph combination lock whose sprites, starting combo and solution live in
 * tabletsBase. Interacting advances the code index at once, plays the character's grab animation
 * and waits for its animation step event; that event starts a one-second tween rolling the next
 * glyph into place. Completion snaps the wheel back, redraws, raises GlyphComboTabletFlippedEvent
 * so the base can check the combo, and re-enables interaction unless solved.
 */
using UnityEngine;
using DG.Tweening;

public class GlyphComboTabletWB : WorldBehavior {
    //
    // CONSTANTS
    //
    private const string GRAB_ANIM_TRIGGER="grab";

    //
    // DELEGATES
    //
    public delegate void GlyphComboTabletWBDelegate(GlyphComboTabletWB glyphComboTablet);

    //
    // FIELDS
    //
    public GlyphComboTabletsBaseWB tabletsBase;
    public WorldObject tabletWheel;
    public WorldObject currentTablet;
    public SpriteRenderer currentGlyph;
    public SpriteRenderer currentGlow;
    public WorldObject nextTablet;
    public SpriteRenderer nextGlyph;
    public SpriteRenderer nextGlow;
    public SpriteRenderer tabletButton;
    public Sprite tabletButtonDownSprite;

    private Vector3 _origWheelPos;
    private Sprite _tabletButtonUpSprite;
    private int _tabletIndex;
    private int _currentCodeIndex;
    private bool _flipping;
    private Sequence _flipSequence;

    //
    // ACCESSORS
    //
    public int currentCodeIndex {
        get {
            return _currentCodeIndex;
        }
    }

    public bool flipping {
        get {
            return _flipping;
        }
    }

    //
    // EVENTS
    //
    public event GlyphComboTabletWBDelegate GlyphComboTabletFlippedEvent;

    //
    // METHODS
    //
    protected override void OnStart() {
        // The rest pose and the button's up sprite are cached before anything moves, since Refresh
        // and flip completion restore them.
        _origWheelPos = tabletWheel.transform.localPosition;
        _tabletButtonUpSprite = tabletButton.sprite;

        // The tablet must be listed in tabletsBase.tablets; its position there picks its entries
        // in initialCombo and codeCombo.
        _tabletIndex = tabletsBase.tablets.IndexOf(this);
        _currentCodeIndex = tabletsBase.initialCombo[_tabletIndex];

        if (tabletsBase.autoSolved) {
            tabletButton.color = ColorUtils.ColorAlpha(tabletButton.color, 0f);
        }

        // Solve runs before Refresh so an already solved puzzle shows its solution glyph.
        Solve();
        Refresh();
    }

    private void Refresh() {
        tabletWheel.transform.localPosition = _origWheelPos;
        currentTablet.transform.localScale = new Vector3(1f, 1f, 1f);
        nextTablet.transform.localScale = new Vector3(1f, 0.25f, 1f);

        // Current shows glyph index i and next shows i+1, each wrapped with bounds 0 and its own
        // array's length minus one; e.g. index 2 selects 2 and 3 before wrapping.
        currentGlyph.sprite = tabletsBase.glyphSprites[MathUtils.Wrap(_currentCodeIndex, 0, tabletsBase.glyphSprites.Length-1)];
        currentGlow.sprite = tabletsBase.glowSprites[MathUtils.Wrap(_currentCodeIndex, 0, tabletsBase.glowSprites.Length-1)];
        nextGlyph.sprite = tabletsBase.glyphSprites[MathUtils.Wrap(_currentCodeIndex+1, 0, tabletsBase.glyphSprites.Length-1)];
        nextGlow.sprite = tabletsBase.glowSprites[MathUtils.Wrap(_currentCodeIndex+1, 0, tabletsBase.glowSprites.Length-1)];
    }

    public void Solve() {
        if (!tabletsBase.isSolved) {
            return;
        }

        _currentCodeIndex = tabletsBase.codeCombo[_tabletIndex];

        canInteract = false;
    }

    protected override void OnCharacterInteract(Character character) {
        if (tabletsBase.isSolved) {
            return;
        }

        // flipping stays true from here until the tween completes.
        _flipping = true;
        canInteract = false;

        // The index changes before the animation, so the base can read the new value while
        // flipping is still true.
        _currentCodeIndex = MathUtils.Wrap(_currentCodeIndex+1, 0, tabletsBase.glyphSprites.Length-1);

        character.FaceTowards(transform.position, true, true);
        character.AnimationTrigger(GRAB_ANIM_TRIGGER, true, false);
        // The handler removes itself on the first step event, so one interaction starts one flip.
        character.AnimationStepEvent += OnAnimationStepEvent;
    }

    //
    // EVENT HANDLERS
    //
    private void OnAnimationStepEvent(Character character) {
        character.AnimationStepEvent -= OnAnimationStepEvent;

        tabletButton.sprite = tabletButtonDownSprite;

        TweenUtils.KillSequence(_flipSequence);

        _flipSequence = DOTween.Sequence().OnComplete(OnFlipAnimationComplete);
        // Over 1 s the wheel rises 0.1775 units while the current tablet squashes to 0.25 and the
        // next grows to full height; Refresh then resets these and swaps sprites, so next becomes
        // current.
        _flipSequence.Insert(0f, tabletWheel.transform.DOLocalMove(_origWheelPos+Vector3.up*0.1775f, 1f).SetEase(Ease.OutSine));
        _flipSequence.Insert(0f, currentTablet.transform.DOScaleY(0.25f, 1f).SetEase(Ease.OutSine));
        _flipSequence.Insert(0f, nextTablet.transform.DOScaleY(1f, 1f).SetEase(Ease.OutSine));

        _flipSequence.Play();

        Game.Session.Audio.Play(AudioCategory.SOUND, tabletsBase.sfxPress);
        Game.Session.Audio.Play(AudioCategory.SOUND, tabletsBase.sfxTurn);
    }

    private void OnFlipAnimationComplete() {
        tabletButton.sprite = _tabletButtonUpSprite;
        _flipping = false;

        Refresh();

        if (GlyphComboTabletFlippedEvent != null) {
            GlyphComboTabletFlippedEvent(this);
        }

        if (!tabletsBase.isSolved) {
            canInteract = true;
        }
    }

    protected override void Destructor() {
        TweenUtils.KillSequence(_flipSequence);
    }
}
