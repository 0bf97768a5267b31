/*
 * Solves an urn-placement puzzle when each liftable plot holds the liftable at the same index in
 * liftables. Each plot's LiftablePlottedEvent triggers a full re-check. On success it can lock the
 * placed liftables, then sets sceneFlag and starts solvedCutscene.
 */
using UnityEngine;

public class PriestUrnsSolutionLogic : MonoBehaviour
{
    public LiftablePlotWB[] liftablePlots;
    public LiftableWB[] liftables;
    public bool lockLiftablesWhenSolved;

    public string prerequisiteSceneFlag;
    public string sceneFlag;

    public Cutscene solvedCutscene;

    private void Start()
    {
        if (Game.Session.Player.IsSceneFlagSet(null, sceneFlag))
        {
            return;
        }

        for (int i = 0; i < liftablePlots.Length; i++)
        {
            liftablePlots[i].LiftablePlottedEvent += OnLiftablePlotted;
        }
    }

    private void OnLiftablePlotted()
    {
        // && binds tighter than ||, so an empty prerequisiteSceneFlag means no prerequisite is
        // needed.
        if (Game.Session.Player.IsSceneFlagSet(null, sceneFlag) || !StringUtils.IsEmpty(prerequisiteSceneFlag) && !Game.Session.Player.IsSceneFlagSet(null, prerequisiteSceneFlag))
        {
            return;
        }

        bool isComplete = true;
        for (int i = 0; i < liftablePlots.Length; i++)
        {
            // The check compares object references, so plot i must hold exactly liftables[i] and
            // not just a similar object.
            if (liftablePlots[i].liftable != liftables[i])
            {
                isComplete = false;
                break;
            }
        }

        if (isComplete || Game.Session.World.current.worldDebug.instantPuzzles)
        {

            if (lockLiftablesWhenSolved)
            {
                for (int j = 0; j < liftablePlots.Length; j++)
                {
                    // Empty plots are skipped, which matters when instantPuzzles forces a solve.
                    if (liftablePlots[j].liftable != null)
                    {
                        liftablePlots[j].liftable.LockLifting();
                    }
                }
            }

            // The handler stays subscribed after this, and the sceneFlag check at its top makes
            // later placements return early.
            Game.Session.Player.SetSceneFlag(null, sceneFlag);
            Game.Session.Cutscenes.StartCutscene(solvedCutscene);
        }
    }

    private void OnDestroy()
    {
        for (int i = 0; i < liftablePlots.Length; i++)
        {
            liftablePlots[i].LiftablePlottedEvent -= OnLiftablePlotted;
        }
    }
}
