/*
 * Animates a character entering or leaving a building through a swinging door, built from chained
 * DOTween sequences stored in the shared `sequence` field. Entering opens the door by tweening its
 * x scale to -0.75, which mirrors it. Then EnterDoorOpened closes the door while the character
 * walks in, shrinks and fades out, and EnterDoorClosed ends the animation. Exiting reverses this:
 * ExitAnimation places the character faded and shrunk at the door and opens it, then
 * ExitDoorOpened closes it and ExitDoorClosed ends the animation. Each step kills the running
 * sequence before building its own. OnUpdate watches the sign of the door's x scale to move the
 * door in front of or behind the character as it passes edge-on.
 */
using DG.Tweening;
using UnityEngine;

public class BuildingWBAniDoorSwing : BuildingWBAni
{
    public WorldObject door = null;
    /// <summary>
    /// Strength of the building's squash and stretch around origScale; 0 gives no bounce. For
    /// example, 0.2 makes the first entry keyframe (1.2, 0.9, 1) times origScale.
    /// </summary>
    public float bounceFactor = 0f;

    /// <summary>
    /// Read in OnAwake and restored whenever the door must be drawn behind the character again.
    /// </summary>
    private int _origDoorSortIndex = 0;
    /// <summary>
    /// Set while the entry door closes; OnUpdate then lifts the door above the character once its x
    /// scale is no longer negative.
    /// </summary>
    private bool _sortDoorOnTop = false;
    /// <summary>
    /// Set while the exit door opens; OnUpdate then restores the original index once its x scale is
    /// no longer positive.
    /// </summary>
    private bool _sortDoorOnBottom = false;

    public BuildingWBAniDoorSwing()
    {
    }

    protected override void OnAwake()
    {
        // Dereferences door, so it must be assigned before Awake runs.
        _origDoorSortIndex = door.childSortIndex;
        _sortDoorOnTop = false;
        _sortDoorOnBottom = false;
    }

    protected override void OnStart()
    {
    }

    protected override void OnUpdate()
    {
        if(_sortDoorOnTop == true)
        {
            // During closing the x scale runs from -0.75 to 1, so crossing 0 is when the door
            // faces front again. The return skips the bottom check for this frame.
            if(door.transform.localScale.x >= 0)
            {
                _sortDoorOnTop = false;
                door.childSortIndex = character.greatestPartSortIndex + 1;
                return;
            }
        }

        if(_sortDoorOnBottom == true)
        {
            // During the exit opening the x scale runs from 1 to -0.75, and crossing 0 sends the
            // door back to its original index.
            if(door.transform.localScale.x <= 0)
            {
                _sortDoorOnBottom = false;
                door.childSortIndex = _origDoorSortIndex;
            }
        }
    }

    protected override void EnterAnimation()
    {
        TweenUtils.KillSequence(sequence);
        // The door opens over 0.5s, and the three 0.15s bounce keys end back at origScale at
        // 0.45s. So OnComplete fires after 0.5s.
        sequence = DOTween.Sequence().OnComplete(EnterDoorOpened);
        sequence.Insert(0f, DOTween.To(() => door.transform.localScale, x => door.transform.localScale = x, new Vector3(-0.75f, 1f, 1f), 0.5f).SetEase(Ease.OutCubic));
        sequence.Insert(0f, DOTween.To(() => transform.localScale, x => transform.localScale = x, Vector3.Scale(new Vector3(1f + bounceFactor, 1f - (bounceFactor * 0.5f), 1f), building.origScale), 0.15f).SetEase(Ease.OutSine));
        sequence.Insert(0.15f, DOTween.To(() => transform.localScale, x => transform.localScale = x, Vector3.Scale(new Vector3(1f - (bounceFactor * 0.25f), 1f + (bounceFactor * 0.5f), 1f), building.origScale), 0.15f).SetEase(Ease.InOutSine));
        sequence.Insert(0.3f, DOTween.To(() => transform.localScale, x => transform.localScale = x, Vector3.Scale(Vector3.one, building.origScale), 0.15f).SetEase(Ease.InSine));
        sequence.Play();

        PlayDoorOpenSound();
    }

    override protected void EnterDoorOpened()
    {
        TweenUtils.KillSequence(sequence);

        // With no character, no closing sequence is built and this method only reports
        // AnimationHalfComplete.
        if(character != null)
        {
            // Locks the character one step above the building so it draws in front of it while
            // walking in.
            character.sortOrder = building.worldObject.sortOrder + 1;
            character.sortOrderLocked = true;
            character.AnimationBool("walk", true);

            _sortDoorOnTop = true;

            sequence = DOTween.Sequence().OnComplete(EnterDoorClosed);
            // The door closes from 0.1s to 0.6s. The character moves to 0.2 above this object,
            // shrinks to 65% and fades from 0.5s to 0.6s. The bounce ends at 1.0s.
            sequence.Insert(0.1f, DOTween.To(() => door.transform.localScale, x => door.transform.localScale = x, Vector3.one, 0.5f).SetEase(Ease.InCubic));
            sequence.Insert(0.1f, DOTween.To(() => character.transform.position, x => character.transform.position = x, transform.position + (Vector3.up * 0.2f), 0.5f).SetEase(Ease.InSine));
            sequence.Insert(0.1f, DOTween.To(() => character.transform.localScale, x => character.transform.localScale = x, new Vector3(character.transform.localScale.x * 0.65f, character.transform.localScale.y * 0.65f, 1f), 0.5f).SetEase(Ease.InCubic));
            sequence.Insert(0.5f, DOTween.To(() => character.alpha, x => character.alpha = x, 0f, 0.1f).SetEase(Ease.Linear));
            sequence.Insert(0.55f, DOTween.To(() => transform.localScale, x => transform.localScale = x, Vector3.Scale(new Vector3(1f - (bounceFactor * 0.5f), 1f + bounceFactor, 1f), building.origScale), 0.15f).SetEase(Ease.OutSine));
            sequence.Insert(0.7f, DOTween.To(() => transform.localScale, x => transform.localScale = x, Vector3.Scale(new Vector3(1f + (bounceFactor * 0.5f), 1f - (bounceFactor * 0.25f), 1f), building.origScale), 0.15f).SetEase(Ease.InOutSine));
            sequence.Insert(0.85f, DOTween.To(() => transform.localScale, x => transform.localScale = x, Vector3.Scale(Vector3.one, building.origScale), 0.15f).SetEase(Ease.InSine));
            sequence.InsertCallback(0.1f, PlayDoorCloseSound);
            sequence.Play();
        }

        AnimationHalfComplete();
    }

    private void EnterDoorClosed()
    {
        _sortDoorOnTop = false;
        door.childSortIndex = _origDoorSortIndex;

        // Uses character without a null check; this is reached only through the sequence built
        // when character was set.
        character.AnimationBool("walk", false);
        character.sortOrderLocked = false;

        AnimationComplete();
    }

    protected override void ExitAnimation()
    {
        TweenUtils.KillSequence(sequence);

        character.sortOrder = building.worldObject.sortOrder + 1;
        character.sortOrderLocked = true;
        character.AnimationBool("walk", true);

        // The door starts at x scale 1, so it begins in front of the character.
        door.childSortIndex = character.greatestPartSortIndex + 1;

        _sortDoorOnBottom = true;

        float delay = 0f;
        // Only the player's avatar waits 0.5s before the door opens.
        if(character == Game.Session.playerAvatar.character)
        {
            delay = 0.5f;
        }

        // Starts the character in the end state of entering, invisible and at 65% size, 0.2 above
        // this object, so the exit retraces that path.
        character.alpha = 0f;
        character.transform.localScale = new Vector3(character.transform.localScale.x * 0.65f, character.transform.localScale.y * 0.65f, 1f);
        character.transform.position = transform.position + (Vector3.up * 0.2f);

        sequence = DOTween.Sequence().OnComplete(ExitDoorOpened);
        sequence.Insert(delay, DOTween.To(() => door.transform.localScale, x => door.transform.localScale = x, new Vector3(-0.75f, 1f, 1f), 0.5f).SetEase(Ease.OutCubic));
        sequence.Insert(delay, DOTween.To(() => character.transform.position, x => character.transform.position = x, transform.position + (Vector3.down * 0.25f), 0.5f).SetEase(Ease.OutSine));
        // The character grows to unit scale, not to a multiple of its earlier scale.
        sequence.Insert(delay, DOTween.To(() => character.transform.localScale, x => character.transform.localScale = x, Vector3.one, 0.5f).SetEase(Ease.OutCubic));
        sequence.Insert(delay, DOTween.To(() => character.alpha, x => character.alpha = x, 1f, 0.1f).SetEase(Ease.Linear));
        sequence.Insert(delay, DOTween.To(() => transform.localScale, x => transform.localScale = x, Vector3.Scale(new Vector3(1f + bounceFactor, 1f - (bounceFactor * 0.5f), 1f), building.origScale), 0.15f).SetEase(Ease.OutSine));
        sequence.Insert(delay + 0.15f, DOTween.To(() => transform.localScale, x => transform.localScale = x, Vector3.Scale(new Vector3(1f - (bounceFactor * 0.25f), 1f + (bounceFactor * 0.5f), 1f), building.origScale), 0.15f).SetEase(Ease.InOutSine));
        sequence.Insert(delay + 0.3f, DOTween.To(() => transform.localScale, x => transform.localScale = x, Vector3.Scale(Vector3.one, building.origScale), 0.15f).SetEase(Ease.InSine));
        sequence.InsertCallback(delay, PlayDoorOpenSound);
        sequence.Play();
    }

    protected override void ExitDoorOpened()
    {
        TweenUtils.KillSequence(sequence);

        character.AnimationBool("walk", false);
        character.sortOrderLocked = false;

        // Resets the door index directly so the door is behind the character before it swings
        // shut.
        _sortDoorOnBottom = false;
        door.childSortIndex = _origDoorSortIndex;

        // AnimationHalfComplete is reported as soon as this sequence starts. The door closes from
        // 0.1s to 0.6s and the bounce ends at 1.0s.
        sequence = DOTween.Sequence().OnComplete(ExitDoorClosed);
        sequence.Insert(0.1f,  DOTween.To(() => door.transform.localScale, x => door.transform.localScale = x, Vector3.one, 0.5f).SetEase(Ease.InCubic));
        sequence.Insert(0.55f, DOTween.To(() => transform.localScale, x => transform.localScale = x, Vector3.Scale(new Vector3(1f - (bounceFactor * 0.5f), 1f + bounceFactor, 1f), building.origScale), 0.15f).SetEase(Ease.OutSine));
        sequence.Insert(0.7f,  DOTween.To(() => transform.localScale, x => transform.localScale = x, Vector3.Scale(new Vector3(1f + (bounceFactor * 0.5f), 1f - (bounceFactor * 0.25f), 1f), building.origScale), 0.15f).SetEase(Ease.InOutSine));
        sequence.Insert(0.85f, DOTween.To(() => transform.localScale, x => transform.localScale = x, Vector3.Scale(Vector3.one, building.origScale), 0.15f).SetEase(Ease.InSine));
        sequence.InsertCallback(0.1f, PlayDoorCloseSound);
        sequence.Play();

        AnimationHalfComplete();
    }

    private void ExitDoorClosed()
    {
        // The exit reports completion only after the door has closed and the bounce has finished.
        AnimationComplete();
    }
}
