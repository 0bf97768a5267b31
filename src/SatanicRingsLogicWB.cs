/*
 * Solves a ring puzzle when every ring reports HasCorrectCage, and provides a burn_cages action.
 * Ring change events trigger the check, and success puts each ring in state 1, locks the cages,
 * sets the completion flag and starts solvedCutscene. BurnCages starts every cage burning, and
 * Update polls the cages each frame, clearing executingAction once none is still burning.
 */
using UnityEngine;

public class SatanicRingsLogicWB : WorldBehavior
{
    public const string SCENE_FLAG_RINGS_COMPLETE = "rings_complete";

    private const string ACTION_NAME_BURN_CAGES = "burn_cages";

    public SatanicRingWB[] rings;
    public SatanicCageWB[] cages;

    public Cutscene solvedCutscene;

    /// <summary>
    /// True from BurnCages until Update sees no burning cage.
    /// </summary>
    private bool _isBurning;

    protected override void OnStart()
    {
        // The action is registered before the solved check, so it stays available after
        // completion.
        actionList.Add(ACTION_NAME_BURN_CAGES, BurnCages);

        if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_RINGS_COMPLETE))
        {
            return;
        }

        for (int i = 0; i < rings.Length; i++)
        {
            rings[i].SatanicRingChangedEvent += OnSatanicRingChanged;
        }
    }

    private void Update()
    {
        if (_isBurning)
        {
            for (int i = 0; i < cages.Length; i++)
            {
                // A single burning cage keeps the action running for another frame.
                if (cages[i].isBurning)
                {
                    return;
                }
            }

            _isBurning = false;
            // With no cages, this runs on the first Update after BurnCages.
            executingAction = false;
        }
    }

    private void OnSatanicRingChanged(SatanicRingWB satanicRing)
    {
        if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_RINGS_COMPLETE))
        {
            return;
        }

        bool isComplete = true;
        for (int i = 0; i < rings.Length; i++)
        {
            // Stops at the first ring whose cage is wrong.
            if (!rings[i].HasCorrectCage())
            {
                isComplete = false;
                break;
            }
        }

        if (isComplete || Game.Session.World.current.worldDebug.instantPuzzles)
        {
            for (int i = 0; i < rings.Length; i++)
            {
                // Rings are put in state 1 and cages stop accepting interaction, so the solved
                // layout can no longer be changed.
                rings[i].worldObject.playerData.UpdateState(1, rings[i].transform.position);
            }

            for (int i = 0; i < cages.Length; i++)
            {
                cages[i].canInteract = false;
            }

            Game.Session.Player.SetSceneFlag(null, SCENE_FLAG_RINGS_COMPLETE);
            Game.Session.Cutscenes.StartCutscene(solvedCutscene);
        }
    }

    public void BurnCages()
    {
        _isBurning = true;

        for (int i = 0; i < cages.Length; i++)
        {
            cages[i].BurnCage();
        }
    }

    protected override void Destructor()
    {
        for (int i = 0; i < rings.Length; i++)
        {
            rings[i].SatanicRingChangedEvent -= OnSatanicRingChanged;
        }
    }
}
