/*
 * Watches a set of chest objects and, once each chest's saved state equals the value at the same
 * index of chestOrder, locks every chest, records a scene flag and starts the solved cutscene. The
 * flag is checked at Start, so a scene that is already solved keeps its chests locked and never
 * subscribes. It is checked again in the handler, so the solve happens only once. A debug setting
 * can force the solve on any chest change.
 */
using UnityEngine;

public class EmptyChestsLogic : MonoBehaviour
{
    public const string SCENE_FLAG_CHESTS_SOLVED = "chests_solved";

    public EmptyChestWB[] chests;
    public int[] chestOrder; // chestOrder.Length must equal chests.Length 
    public Cutscene solvedCutscene; // Cutscene ran when puzzle is complete

    private void Start()
    {
        if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_CHESTS_SOLVED))
        {
            for (int i = 0; i < chests.Length; i++)
                chests[i].canInteract = false;
        }
        else
        {
            for (int i = 0; i < chests.Length; i++)
                chests[i].EmptyChestChangedEvent += OnEmptyChestChanged;
        }
    }

    private void OnEmptyChestChanged(EmptyChestWB emptyChest)
    {
        if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_CHESTS_SOLVED))
            return;

        bool solved = true;
        // Mismatched lengths count as unsolved, so the index loop below never reads past either
        // array.
        if (chests.Length != chestOrder.Length)
            solved = false;
        else
        {
            for (int i = 0; i < chests.Length; i++)
            {
                // Example: chestOrder {2,0,1} is met only when chests[0] has state 2, chests[1]
                // has state 0 and chests[2] has state 1; the first mismatch ends the check.
                if (chests[i].worldObject.playerData.state != chestOrder[i])
                {
                    solved = false;
                    break;
                }
            }
        }

        if (solved || Game.Session.World.current.worldDebug.instantPuzzles)
        {
            for (int i = 0; i < chests.Length; i++)
                chests[i].canInteract = false;

            Game.Session.Player.SetSceneFlag(null, SCENE_FLAG_CHESTS_SOLVED);

            Game.Session.Cutscenes.StartCutscene(solvedCutscene);
        }
    }

    private void OnDestroy()
    {
        for (int i = 0; i < chests.Length; i++)
            chests[i].EmptyChestChangedEvent -= OnEmptyChestChanged;
    }
}
