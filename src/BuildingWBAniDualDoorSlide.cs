/*
 * Animates a pair of sliding doors as a character enters or leaves a building, using DOTween
 * sequences chained through OnComplete callbacks. Entering runs EnterAnimation, which opens the
 * doors, then EnterDoorOpened, which closes them while the character shrinks and fades into the
 * doorway, then EnterDoorClosed. Exiting runs ExitAnimation, which opens the doors as the
 * character grows and fades back in, then ExitDoorOpened, which closes them, then ExitDoorClosed.
 * The shared sequence field is passed to TweenUtils.KillSequence before each new sequence is
 * assigned. Door rest positions captured on awake are the reference for every slide.
 */
using DG.Tweening;
using UnityEngine;

public class BuildingWBAniDualDoorSlide : BuildingWBAni
{
    /// <summary>
    /// Each door needs a WorldObject on its first child, cached on awake as the inner part that
    /// shakes while the outer transform slides.
    /// </summary>
    public WorldObject leftDoor;
    public WorldObject rightDoor;
    /// <summary>
    /// Seconds for each door slide and shake; ExitAnimation starts the character's 0.5 s emergence
    /// at stepDuration minus 0.5 after the delay.
    /// </summary>
    public float stepDuration;
    public float slideDistance;
    public float shakeFactor;
    private WorldObject _leftDoorInner;
    private WorldObject _rightDoorInner;
    /// <summary>
    /// Local rest positions recorded once; open targets are offsets from these and close targets
    /// return to them, so interrupted or repeated runs don't drift.
    /// </summary>
    private Vector3 _leftDoorOrigPos;
    private Vector3 _rightDoorOrigPos;

    protected override void OnAwake()
    {
        // GetChild(0) requires each door to have at least one child.
        _leftDoorInner = leftDoor.transform.GetChild(0).GetComponent<WorldObject>();
        _rightDoorInner = rightDoor.transform.GetChild(0).GetComponent<WorldObject>();
        _leftDoorOrigPos = leftDoor.transform.localPosition;
        _rightDoorOrigPos = rightDoor.transform.localPosition;
    }

    protected override void OnStart()
    {
    }

    protected override void OnUpdate()
    {
    }

    protected override void EnterAnimation()
    {
        TweenUtils.KillSequence(sequence, false, true);
        // Closing is chained through OnComplete, so it starts only after both doors have fully
        // opened.
        sequence = DOTween.Sequence().OnComplete(EnterDoorOpened);
        sequence.Insert(0f, DOTween.To(() =>
        {
            return leftDoor.transform.localPosition;
        }, x =>
        {
            leftDoor.transform.localPosition = x;
        }, _leftDoorOrigPos + Vector3.left * slideDistance, stepDuration).SetEase(Ease.InOutSine));
        sequence.Insert(0f, DOTween.To(() =>
        {
            return rightDoor.transform.localPosition;
        }, x =>
        {
            rightDoor.transform.localPosition = x;
        }, _rightDoorOrigPos + Vector3.right * slideDistance, stepDuration).SetEase(Ease.InOutSine));
        // Shaking the inner child rather than the door itself keeps it from competing with the
        // slide tween on the outer transform; 25 vibrato and 100 randomness over the slide
        // duration.
        sequence.Insert(0f, _leftDoorInner.transform.DOShakePosition(stepDuration, shakeFactor, 25, 100f).SetEase(Ease.Linear));
        sequence.Insert(0f, _rightDoorInner.transform.DOShakePosition(stepDuration, shakeFactor, 25, 100f).SetEase(Ease.Linear));
        sequence.Play();
        PlayDoorOpenSound();
    }

    protected override void EnterDoorOpened()
    {
        TweenUtils.KillSequence(sequence, false, true);
        // Without a character no close sequence is built, so the doors stay open, EnterDoorClosed
        // is not reached from here, and only the half-complete call and close sound run.
        if (character != null)
        {
            // One above the building's order keeps the character drawn in front of it while
            // walking in; the lock is cleared in EnterDoorClosed.
            character.sortOrder = building.worldObject.sortOrder + 1;
            character.sortOrderLocked = true;
            character.AnimationBool("walk", true);
            sequence = DOTween.Sequence().OnComplete(EnterDoorClosed);
            sequence.Insert(0f, DOTween.To(() =>
            {
                return leftDoor.transform.localPosition;
            }, x =>
            {
                leftDoor.transform.localPosition = x;
            }, _leftDoorOrigPos, stepDuration).SetEase(Ease.InOutSine));
            sequence.Insert(0f, DOTween.To(() =>
            {
                return rightDoor.transform.localPosition;
            }, x =>
            {
                rightDoor.transform.localPosition = x;
            }, _rightDoorOrigPos, stepDuration).SetEase(Ease.InOutSine));
            sequence.Insert(0f, _leftDoorInner.transform.DOShakePosition(stepDuration, shakeFactor, 25, 100f).SetEase(Ease.Linear));
            sequence.Insert(0f, _rightDoorInner.transform.DOShakePosition(stepDuration, shakeFactor, 25, 100f).SetEase(Ease.Linear));
            // The character tweens run 0.5 s regardless of stepDuration, moving to 0.32 units
            // above this object's position.
            sequence.Insert(0f, DOTween.To(() =>
            {
                return character.transform.position;
            }, x =>
            {
                character.transform.position = x;
            }, base.transform.position + Vector3.up * 0.32f, 0.5f).SetEase(Ease.InSine));
            sequence.Insert(0f, DOTween.To(() =>
            {
                return character.transform.localScale;
            }, x =>
            {
                // Scales x and y to 65% and z to 1, for example (1,1,1) becomes (0.65,0.65,1).
                character.transform.localScale = x;
            }, new Vector3(character.transform.localScale.x * 0.65f, character.transform.localScale.y * 0.65f, 1f), 0.5f).SetEase(Ease.InCubic));
            // Fading from 0.4 s over 0.1 s makes the character vanish exactly as its move and
            // shrink end at 0.5 s.
            sequence.Insert(0.4f, DOTween.To(() =>
            {
                return character.alpha;
            }, x =>
            {
                character.alpha = x;
            }, 0f, 0.1f).SetEase(Ease.Linear));
            sequence.Play();
        }
        AnimationHalfComplete();
        PlayDoorCloseSound();
    }

    private void EnterDoorClosed()
    {
        // Reached only through the sequence built when a character was present.
        character.AnimationBool("walk", false);
        character.sortOrderLocked = false;
        AnimationComplete();
    }

    protected override void ExitAnimation()
    {
        TweenUtils.KillSequence(sequence, false, true);
        character.sortOrder = building.worldObject.sortOrder + 1;
        character.sortOrderLocked = true;
        character.AnimationBool("walk", true);
        float delay = 0f;
        // The player's own avatar waits 0.5 s before the doors open; every insert below is shifted
        // by this delay.
        if (character == Game.Session.playerAvatar.character)
        {
            delay = 0.5f;
        }
        // Puts the character into the shrunken, invisible doorway state that entering leaves it
        // in, so exiting plays the entry in reverse.
        character.alpha = 0f;
        character.transform.localScale = new Vector3(character.transform.localScale.x * 0.65f, character.transform.localScale.y * 0.65f, 1f);
        character.transform.position = base.transform.position + Vector3.up * 0.32f;
        sequence = DOTween.Sequence().OnComplete(ExitDoorOpened);
        sequence.Insert(delay, DOTween.To(() =>
        {
            return leftDoor.transform.localPosition;
        }, x =>
        {
            leftDoor.transform.localPosition = x;
        }, _leftDoorOrigPos + Vector3.left * slideDistance, stepDuration).SetEase(Ease.InOutSine));
        sequence.Insert(delay, DOTween.To(() =>
        {
            return rightDoor.transform.localPosition;
        }, x =>
        {
            rightDoor.transform.localPosition = x;
        }, _rightDoorOrigPos + Vector3.right * slideDistance, stepDuration).SetEase(Ease.InOutSine));
        sequence.Insert(delay, _leftDoorInner.transform.DOShakePosition(stepDuration, shakeFactor, 25, 100f).SetEase(Ease.Linear));
        sequence.Insert(delay, _rightDoorInner.transform.DOShakePosition(stepDuration, shakeFactor, 25, 100f).SetEase(Ease.Linear));
        // With delay 0.5 and stepDuration 1, the character starts at 1.0 s and reaches 0.25 below
        // this object's position by 1.5 s, as the doors finish opening; it fades in during the
        // first 0.1 s.
        sequence.Insert(delay + (stepDuration - 0.5f), DOTween.To(() =>
        {
            return character.transform.position;
        }, x =>
        {
            character.transform.position = x;
        }, base.transform.position + Vector3.down * 0.25f, 0.5f).SetEase(Ease.OutSine));
        sequence.Insert(delay + (stepDuration - 0.5f), DOTween.To(() =>
        {
            return character.transform.localScale;
        }, x =>
        {
            // Grows to Vector3.one rather than to the scale it had before shrinking.
            character.transform.localScale = x;
        }, Vector3.one, 0.5f).SetEase(Ease.OutCubic));
        sequence.Insert(delay + (stepDuration - 0.5f), DOTween.To(() =>
        {
            return character.alpha;
        }, x =>
        {
            character.alpha = x;
        }, 1f, 0.1f).SetEase(Ease.Linear));
        // A callback plays the sound when the doors start moving, after any delay, rather than at
        // once.
        sequence.InsertCallback(delay, PlayDoorOpenSound);
        sequence.Play();
    }

    protected override void ExitDoorOpened()
    {
        TweenUtils.KillSequence(sequence, false, true);
        // Walking and the sort lock end as the doors begin closing, whereas entering releases them
        // only after closing.
        character.AnimationBool("walk", false);
        character.sortOrderLocked = false;
        sequence = DOTween.Sequence().OnComplete(ExitDoorClosed);
        sequence.Insert(0f, DOTween.To(() =>
        {
            return leftDoor.transform.localPosition;
        }, x =>
        {
            leftDoor.transform.localPosition = x;
        }, _leftDoorOrigPos, stepDuration).SetEase(Ease.InOutSine));
        sequence.Insert(0f, DOTween.To(() =>
        {
            return rightDoor.transform.localPosition;
        }, x =>
        {
            rightDoor.transform.localPosition = x;
        }, _rightDoorOrigPos, stepDuration).SetEase(Ease.InOutSine));
        sequence.Insert(0f, _leftDoorInner.transform.DOShakePosition(stepDuration, shakeFactor, 25, 100f).SetEase(Ease.Linear));
        sequence.Insert(0f, _rightDoorInner.transform.DOShakePosition(stepDuration, shakeFactor, 25, 100f).SetEase(Ease.Linear));
        sequence.Play();
        AnimationHalfComplete();
        PlayDoorCloseSound();
    }

    private void ExitDoorClosed()
    {
        AnimationComplete();
    }
}
