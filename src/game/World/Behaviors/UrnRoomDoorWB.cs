/*
 * Opens a pair of door halves by sliding them to local x 4.8 and 7.2, run as the "open_door"
 * action. On start, the halves snap straight to those positions if openSceneFlag is already set.
 */
using DG.Tweening;
using UnityEngine;

public class UrnRoomDoorWB : WorldBehavior
{
    // --- Public Variables ---
    // Objects

    public WorldObject doorLeft;

    public WorldObject doorRight;

    // Misc

    public string openSceneFlag;

    // Sound
    
    public AudioClipVolPit sfxOpenDoor;

    // --- Private Variables ---
    // Action constants

    private const string ACTION_NAME_OPEN_DOOR = "open_door";

    // Misc

    private Sequence _openSequence = null;

    // ----------------------------------------------
    // Start
    // ----------------------------------------------

    protected override void OnStart()
    {
        // Actions
        actionList.Add(ACTION_NAME_OPEN_DOOR, OpenDoorAnimation);

        if (Game.Session.Player.IsSceneFlagSet(null, openSceneFlag))
        {
            // Keeps each half's y, sets z to 0, and uses the same x targets the open tween ends
            // at.
            doorLeft.transform.localPosition = new Vector3(4.8f, doorLeft.transform.localPosition.y, 0f);
            doorRight.transform.localPosition = new Vector3(7.2f, doorRight.transform.localPosition.y, 0f);
        }
    }

    // ----------------------------------------------
    // Misc
    // ----------------------------------------------

    public void OpenDoorAnimation()
    {
        TweenUtils.KillSequence(_openSequence, false, true);

        _openSequence = DOTween.Sequence().OnComplete(OpenDoorAnimationComplete);
        // Both halves slide together over 4 seconds with the same easing.
        _openSequence.Insert(0f, doorLeft.transform.DOLocalMoveX(4.8f, 4f).SetEase(Ease.InOutSine));
        _openSequence.Insert(0f, doorRight.transform.DOLocalMoveX(7.2f, 4f).SetEase(Ease.InOutSine));
        _openSequence.Play();

        Game.Session.Audio.Play(AudioCategory.SOUND, sfxOpenDoor);
    }

    private void OpenDoorAnimationComplete()
    {
        // The "open_door" action counts as running until the slide finishes.
        executingAction = false;
    }

    // ----------------------------------------------
    // Destructor
    // ----------------------------------------------

    protected override void Destructor()
    {
        TweenUtils.KillSequence(_openSequence, false, true);
    }
}
