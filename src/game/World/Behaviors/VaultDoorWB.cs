/*
 * Controls the vault door that the levers turn and that a plot puzzle solves. On start it restores
 * the saved state: state 1 puts the door at the open x position and enables its waypoint, and
 * secondaryState sets the rotation. Until the puzzle is solved it listens to every plot. When all
 * plots match solutionLiftables, it locks both levers, enables the waypoint, saves state 1, sets
 * "vault_solved" and starts the cutscene. The "open_door" action slides the door aside while
 * spinning it.
 */
using DG.Tweening;
using UnityEngine;

public class VaultDoorWB : WorldBehavior
{
    // --- Private Variables ---
    // Constants

    private const string SCENE_FLAG_VAULT_SOLVED = "vault_solved";

    // Action constants

    private const string ACTION_NAME_OPEN_DOOR = "open_door";

    // --- Public Variables ---
    // Liftables

    public LiftablePlotWB[] liftablePlots;
    public VaultDoorLeverWB[] vaultDoorLevers;
    public LiftableWB[] solutionLiftables;

    // Waypoints

    public WaypointWB vaultDoorWaypoint;

    // Cutscenes

    public Cutscene solvedCutscene;

    // Sound

    public AudioClipVolPit sfxVaultDoorRotate;
    public AudioClipVolPit sfxVaultDoorOpen;

    // --- Private Variables ---
    // Misc

    private Sequence _openSequence = null;

    // ----------------------------------------------
    // Start
    // ----------------------------------------------

    protected override void OnStart()
    {
        // Actions
        actionList.Add(ACTION_NAME_OPEN_DOOR, OpenDoorAnimation);

        if (worldObject.playerData.state == 1)
        {
            transform.localPosition = new Vector3(3.65f, transform.localPosition.y, 0f);
            // The waypoint beyond the door can only be used once the door has been solved.
            vaultDoorWaypoint.canInteract = true;
        }
        else
        {
            vaultDoorWaypoint.canInteract = false;
        }

        // -1 is treated as no rotation recorded yet and becomes 0 before it is used.
        if (worldObject.playerData.secondaryState == -1)
            worldObject.playerData.secondaryState = 0;

        // Restores the lever turns, e.g. secondaryState 3 gives a z angle of -135 degrees.
        transform.localEulerAngles = new Vector3(0f, 0f, -45 * worldObject.playerData.secondaryState);

        // Once solved, plot placements are no longer listened to.
        if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_VAULT_SOLVED))
            return;

        for (var i = 0; i < liftablePlots.Length; i++)
        {
            liftablePlots[i].LiftablePlottedEvent += OnLiftablePlotted;
        }
    }

    // ----------------------------------------------
    // Misc
    // ----------------------------------------------

    private void OnLiftablePlotted()
    {
        var hasSolved = true;

        for (var i = 0; i < liftablePlots.Length; i++)
        {
            // Pairs plots and solutions by index, as the hidden door puzzle does; an empty plot
            // fails unless its solution entry is null.
            if (liftablePlots[i].liftable != solutionLiftables[i])
            {
                hasSolved = false;
                break;
            }
        }

        // The debug instantPuzzles setting makes any placement count as solving the puzzle.
        if (hasSolved || Game.Session.World.current.worldDebug.instantPuzzles)
        {
            for (var i = 0; i < liftablePlots.Length; i++)
            {
                liftablePlots[i].LiftablePlottedEvent -= OnLiftablePlotted;
            }
            
            for (var i = 0; i < vaultDoorLevers.Length; i++)
            {
                // LockLever disables both levers of each pair and saves them as locked.
                vaultDoorLevers[i].LockLever();
            }

            vaultDoorWaypoint.canInteract = true;

            // Saved state 1 makes the next start place the door at x 3.65 and enable the waypoint.
            worldObject.playerData.UpdateState(1, transform.position);

            Game.Session.Player.SetSceneFlag(null, SCENE_FLAG_VAULT_SOLVED);
            Game.Session.Cutscenes.StartCutscene(solvedCutscene);
        }
    }

    public void OpenDoorAnimation()
    {
        TweenUtils.KillSequence(_openSequence, false, true);

        _openSequence = DOTween.Sequence().OnComplete(OpenDoorAnimationComplete);
        // The slide to x 3.65 and an added half turn run together over 3.5s. The action stays
        // executing until OpenDoorAnimationComplete runs.
        _openSequence.Insert(0f, transform.DOLocalMoveX(3.65f, 3.5f).SetEase(Ease.InOutCubic));
        _openSequence.Insert(0f, transform.DOLocalRotate(new Vector3(0f, 0f, 180f), 3.5f, RotateMode.LocalAxisAdd).SetEase(Ease.InOutCubic));
        _openSequence.Play();

        Game.Session.Audio.Play(AudioCategory.SOUND, sfxVaultDoorOpen);
    }

    private void OpenDoorAnimationComplete()
    {
        executingAction = false;
    }

    // ----------------------------------------------
    // Destructor
    // ----------------------------------------------

    protected override void Destructor()
    {
        TweenUtils.KillSequence(_openSequence, false, true);

        for (var i = 0; i < liftablePlots.Length; i++)
        {
            liftablePlots[i].LiftablePlottedEvent -= OnLiftablePlotted;
        }
    }
}
