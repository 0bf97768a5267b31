/*
 * Toggles a chest between closed (saved state 0) and open (saved state 1) when a character
 * interacts with it. An interaction flips the saved state at once, but the sprite, interaction
 * label, sound and squash tween wait for the character's next animation step event. After that
 * update, EmptyChestChangedEvent is raised. Interaction is re-enabled when the tween completes,
 * unless the scene flag "chests_solved" has been set by then.
 */
using DG.Tweening;
using UnityEngine;

public class EmptyChestWB : WorldBehavior
{
    // --- Private Variables ---
    // Animation constants

    private const string GRAB_ANIM_TRIGGER = "grab";

    // --- Public Variables ---
    // Images

    public Sprite closedSprite;
    public Sprite openSprite;

    // Sounds

    public AudioClipVolPit sfxChestOpen;
    public AudioClipVolPit sfxChestClose;

    // --- Private Variables ---
    // Misc

    private Sequence _chestSequence = null;

    // Events

    public event EmptyChestWBDelegate EmptyChestChangedEvent;

    // ----------------------------------------------
    // Start
    // ----------------------------------------------

    protected override void OnStart()
    {
        // Refresh runs without sound here, so restoring the saved look on load stays silent.
        Refresh();
    }

    // ----------------------------------------------
    // Misc
    // ----------------------------------------------

    private void Refresh(bool playSound = false)
    {
        // Any state other than 0 or 1 leaves the sprite and label as they were.
        switch (worldObject.playerData.state)
        {
            case 0:
                worldObject.spriteRenderer.sprite = closedSprite;
                worldObject.interactionName = "OPEN";

                if (playSound)
                    Game.Session.Audio.Play(AudioCategory.SOUND, sfxChestClose);
                break;

            case 1:
                worldObject.spriteRenderer.sprite = openSprite;
                worldObject.interactionName = "CLOSE";

                if (playSound)
                    Game.Session.Audio.Play(AudioCategory.SOUND, sfxChestOpen);
                break;
        }
    }

    protected override void OnCharacterInteract(Character character)
    {
        // Blocks further interaction until OnChestAnimationComplete runs at the end of the squash
        // tween.
        canInteract = false;

        if (worldObject.playerData.state == 0)
            worldObject.playerData.UpdateState(1, transform.position);
        else
            worldObject.playerData.UpdateState(0, transform.position);

        character.FaceTowards(transform.position);

        character.AnimationTrigger(GRAB_ANIM_TRIGGER, true);
        // The handler is subscribed on each interaction and removes itself on its first call, so
        // each grab triggers exactly one visual update.
        character.AnimationStepEvent += OnAnimationStepEvent;
    }

    private void OnAnimationStepEvent(Character character)
    {
        character.AnimationStepEvent -= OnAnimationStepEvent;

        // By now the saved state was already flipped in OnCharacterInteract, so Refresh shows the
        // new state and plays the matching sound.
        Refresh(true);

        // Stops the previous squash tween before a new one is built, so two scale tweens never
        // drive the transform at once.
        TweenUtils.KillSequence(_chestSequence, false, true);

        _chestSequence = DOTween.Sequence().OnComplete(OnChestAnimationComplete);
        // Squash and stretch relative to origScale: with origScale (1,1,1) the chest goes to
        // (0.95,1.1,1), then (1.05,0.975,1), then back to (1,1,1), each step 0.1s, 0.3s in all.
        _chestSequence.Insert(0f, transform.DOScale(Vector3.Scale(new Vector3(.95f, 1.1f, 1f), origScale), .1f).SetEase(Ease.OutSine));
        _chestSequence.Insert(.1f, transform.DOScale(Vector3.Scale(new Vector3(1.05f, .975f, 1f), origScale), .1f).SetEase(Ease.InOutSine));
        _chestSequence.Insert(.2f, transform.DOScale(Vector3.Scale(Vector3.one, origScale), .1f).SetEase(Ease.InSine));
        _chestSequence.Play();

        // Raised after Refresh, so listeners already see the chest's new state.
        if (EmptyChestChangedEvent != null) EmptyChestChangedEvent.Invoke(this);
    }

    private void OnChestAnimationComplete()
    {
        // Once the puzzle's solved flag is set, the chest stays non-interactable for good.
        if (!Game.Session.Player.IsSceneFlagSet(null, "chests_solved"))
            canInteract = true;
    }

    // ----------------------------------------------
    // Destructor
    // ----------------------------------------------

    protected override void Destructor()
    {
        TweenUtils.KillSequence(_chestSequence, false, true);
    }

    // ----------------------------------------------
    // Class
    // ----------------------------------------------

    public delegate void EmptyChestWBDelegate(EmptyChestWB emptyChest);
}
