/*
 * Solves a garden puzzle when the soil plots hold liftables whose definitions match liftableDefs,
 * in either forward or reversed order. Each plot's LiftablePlottedEvent triggers a re-check. On
 * success the handler unsubscribes itself, locks the placed items, makes rainbowFlower
 * interactable in state 1, sets the solved flag and starts solvedCutscene.
 */
using UnityEngine;

public class RainbowGardenLogic : MonoBehaviour
{
    private const string SCENE_FLAG_RAINBOW_SOLVED = "rainbow_solved";

    public LiftablePlotWB[] soilPlots;
    public LiftableDefinition[] liftableDefs;
    public GoldenFlowerWB rainbowFlower;

    public Cutscene solvedCutscene;

    private void Start()
    {
        if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_RAINBOW_SOLVED))
        {
            return;
        }

        for (int i = 0; i < soilPlots.Length; i++)
        {
            soilPlots[i].LiftablePlottedEvent += OnLiftablePlotted;
        }
    }

    public void OnLiftablePlotted()
    {
        // Check regular order;
        bool isComplete = true;
        for (int i = 0; i < soilPlots.Length; i++)
        {
            // Definitions are compared rather than instances, so any liftable of the right kind
            // fits. An empty plot fails both orders.
            if (soilPlots[i].liftable == null || soilPlots[i].liftable.definition != liftableDefs[i])
            {
                isComplete = false;
                break;
            }
        }

        // Check reversed order
        bool isCompleteReversed = true;
        int reverseIndex = soilPlots.Length;
        for (int i = 0; i < soilPlots.Length; i++)
        {
            // Decrementing before each use gives index Length-1-i. With defs {R,G,B}, plots
            // holding R,G,B or B,G,R both pass.
            reverseIndex = reverseIndex - 1;
            if (soilPlots[i].liftable == null || soilPlots[i].liftable.definition != liftableDefs[reverseIndex])
            {
                isCompleteReversed = false;
                break;
            }
        }

        if (isComplete || isCompleteReversed || Game.Session.World.current.worldDebug.instantPuzzles)
        {
            for (int j = 0; j < soilPlots.Length; j++)
            {
                // The handler has no solved-flag check of its own. Unsubscribing here is what
                // stops it from solving the puzzle twice.
                soilPlots[j].LiftablePlottedEvent -= OnLiftablePlotted;
                if (soilPlots[j].liftable != null)
                {
                    soilPlots[j].liftable.LockLifting();
                }
            }

            rainbowFlower.worldObject.playerData.UpdateState(1, rainbowFlower.transform.position);
            rainbowFlower.canInteract = true;

            Game.Session.Player.SetSceneFlag(null, SCENE_FLAG_RAINBOW_SOLVED);
            Game.Session.Cutscenes.StartCutscene(solvedCutscene);
        }
    }

    private void OnDestroy()
    {
        for (int i = 0; i < soilPlots.Length; i++)
        {
            soilPlots[i].LiftablePlottedEvent -= OnLiftablePlotted;
        }
    }
}
