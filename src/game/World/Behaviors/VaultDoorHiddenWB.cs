/*
 * Watches a row of plots for a hidden door puzzle. After each placement it checks whether every
 * plot holds the liftable at the same index in solutionLiftables. On a match it stops listening,
 * locks the placed liftables, sets sceneFlag and starts solvedCutscene. If the flag is already set
 * at start, nothing is subscribed.
 */
using UnityEngine;

public class VaultDoorHiddenWB : WorldBehavior
{
    // --- Public Variables ---
    // Liftables

    public LiftablePlotWB[] liftablePlots;
    public LiftableWB[] solutionLiftables;

    // Misc

    public string sceneFlag;

    // Cutscenes

    public Cutscene solvedCutscene;

    // ----------------------------------------------
    // Start
    // ----------------------------------------------

    protected override void OnStart()
    {
        if (Game.Session.Player.IsSceneFlagSet(null, sceneFlag))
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
        // Checked again on each placement, so nothing happens once the puzzle has been solved.
        if (Game.Session.Player.IsSceneFlagSet(null, sceneFlag))
            return;

        var hasSolved = true;

        for (var i = 0; i < liftablePlots.Length; i++)
        {
            // Plots and solutions pair by index, so solutionLiftables needs at least as many
            // entries as liftablePlots. An empty plot only matches a null solution entry.
            if (liftablePlots[i].liftable != solutionLiftables[i])
            {
                hasSolved = false;
                break;
            }
        }

        if (hasSolved)
        {
            for (var i = 0; i < liftablePlots.Length; i++)
            {
                liftablePlots[i].LiftablePlottedEvent -= OnLiftablePlotted;

                // Placed liftables are locked so the solved arrangement cannot be taken apart;
                // empty plots are skipped.
                if (liftablePlots[i].liftable != null)
                    liftablePlots[i].liftable.LockLifting();
            }

            // The flag is set before the cutscene, so later starts and placements see the puzzle
            // as solved.
            Game.Session.Player.SetSceneFlag(null, sceneFlag);
            Game.Session.Cutscenes.StartCutscene(solvedCutscene);
            return;
        }
    }

    // ----------------------------------------------
    // Destructor
    // ----------------------------------------------

    protected override void Destructor()
    {
        for (var i = 0; i < liftablePlots.Length; i++)
        {
            liftablePlots[i].LiftablePlottedEvent -= OnLiftablePlotted;
        }
    }
}
