/*
 * Opens a wall door when its floor switches are pressed and released in the order held by
 * plateOrder. Each switch's down and up events pass direction 0 or 1 and the switch's list index
 * to PlateStep, which keeps a short history and, on a match, locks every switch, saves state 1 and
 * starts solvedCutscene, which can run the open_door action to slide the doors apart.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class RatioPlateWallWB : WorldBehavior {
    //
    // CONSTANT
    //
    private const string ACTION_NAME_OPEN_DOOR="open_door";

    //
    // FIELDS
    //
    public BoxCollider2D doorCollider;
    public WorldObject doorLeft;
    public WorldObject doorRight;
    public int[] plateOrder;
    public Cutscene solvedCutscene;
    public AudioClipVolPit sfxDoorSlide;

    public List<FloorSwitchWB> floorSwitches=new List<FloorSwitchWB>();

    /// <summary>
    /// Starts at 0 and holds the direction of the last recorded event, so only the first up after a
    /// down, or the first down after an up, is added.
    /// </summary>
    private int _plateDirection;
    private Sequence _doorSequence;
    private List<int> _currentOrder=new List<int>();

    //
    // METHODS
    //
    protected override void OnStart() {
        actionList.Add(ACTION_NAME_OPEN_DOOR, OpenDoorAnimation);

        // A solved wall is restored open: doors at the slide's end positions and the collider made
        // a trigger so it no longer blocks.
        if (worldObject.playerData.state == 1) {
            doorCollider.isTrigger = true;
            doorLeft.transform.localPosition = new Vector3(-1.35f, doorLeft.transform.localPosition.y, 0f);
            doorRight.transform.localPosition = new Vector3(1.35f, doorRight.transform.localPosition.y, 0f);

            for (int i=0;i<floorSwitches.Count;i++) {
                floorSwitches[i].Lock(true);
            }
        }

        // Handlers are attached even when solved; they return early on state 1.
        for (int i=0;i<floorSwitches.Count;i++) {
            floorSwitches[i].FloorSwitchDownEvent+=OnFloorSwitchDownEvent;
            floorSwitches[i].FloorSwitchUpEvent+=OnFloorSwitchUpEvent;
        }
    }

    //
    // EVENT HANDLERS
    //
    private void OnFloorSwitchDownEvent(FloorSwitchWB floorSwitch) {
        if (worldObject.playerData.state == 1) {
            return;
        }

        PlateStep(0, floorSwitches.IndexOf(floorSwitch));
    }

    private void OnFloorSwitchUpEvent(FloorSwitchWB floorSwitch) {
        if (worldObject.playerData.state == 1) {
            return;
        }

        PlateStep(1, floorSwitches.IndexOf(floorSwitch));
    }

    private void PlateStep(int direction, int plateIndex) {
        if (direction == 0) {
            if (_plateDirection != direction) {
                _plateDirection = 0;
                // A down records plateIndex-1 and an up on switch k>0 records k. E.g. plateOrder
                // {3,1,2}: an up on switch 3 gives [3]; a down on switch 2 adds 1 for [3,1],
                // matching the first two entries, and 2 equals the last, so it solves.
                _currentOrder.Add(plateIndex-1);
            }
        }
        else {
            // Releasing switch 0 clears the history.
            if (plateIndex == 0) {
                _plateDirection = 0;
                _currentOrder.Clear();
            }
            else {
                if (_plateDirection != direction) {
                    _plateDirection = 1;
                    _currentOrder.Add(plateIndex);
                }
            }
        }

        // Only the latest plateOrder.Length-1 entries are kept; older ones drop from the front.
        while (_currentOrder.Count > plateOrder.Length-1) {
            _currentOrder.RemoveAt(0);
        }

        bool isOpen = true;

        if (_currentOrder.Count != plateOrder.Length-1) {
            isOpen = false;
        }

        for (int i=0;i<_currentOrder.Count;i++) {
            if (_currentOrder[i] != plateOrder[i]) {
                isOpen = false;

                break;
            }
        }

        // The triggering event must be a press on the switch whose index equals plateOrder's last
        // value.
        if (direction != 0 || plateIndex != plateOrder[plateOrder.Length-1]) {
            isOpen = false;
        }

        if (isOpen || Game.Session.World.current.worldDebug.instantPuzzles) {
            for (int i=0;i<floorSwitches.Count;i++) {
                floorSwitches[i].Lock(true);
            }

            worldObject.playerData.UpdateState(1, transform.position);
            Game.Session.Cutscenes.StartCutscene(solvedCutscene);
        }
    }

    //
    // ACTION METHODS
    //
    private void OpenDoorAnimation() {
        // The collider stops blocking as the slide begins, while executingAction stays set until
        // the 2.5 s slide completes.
        doorCollider.isTrigger = true;

        TweenUtils.KillSequence(_doorSequence);

        _doorSequence = DOTween.Sequence().OnComplete(OpenDoorAnimationComplete);
        _doorSequence.Insert(0f, doorLeft.transform.DOLocalMoveX(-1.35f, 2.5f).SetEase(Ease.InOutSine));
        _doorSequence.Insert(0f, doorRight.transform.DOLocalMoveX(1.35f, 2.5f).SetEase(Ease.InOutSine));

        _doorSequence.Play();

        Game.Session.Audio.Play(AudioCategory.SOUND, sfxDoorSlide);
    }

    private void OpenDoorAnimationComplete() {
        executingAction = false;
    }

    protected override void Destructor() {
        TweenUtils.KillSequence(_doorSequence);

        for (int i=0;i<floorSwitches.Count;i++) {
            floorSwitches[i].FloorSwitchDownEvent-=OnFloorSwitchDownEvent;
            floorSwitches[i].FloorSwitchUpEvent-=OnFloorSwitchUpEvent;
        }
    }
}
