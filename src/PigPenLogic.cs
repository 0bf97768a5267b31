/*
 * Checks once, at scene start, whether every pig pen is occupied and whether the pigs in each pair
 * of adjacent pens follow pigPairOrder. If so, or with instantPuzzles on, it locks the pens,
 * places and turns the player avatar, sets the completion flag and plays solvedCutscene. Awake
 * first moves a one-shot global flag value into localState. ClearPigPen lets other code empty the
 * pen recorded for a given pig index.
 */
using System.Collections.Generic;
using UnityEngine;

public class PigPenLogic : MonoBehaviour
{
    private const string SCENE_FLAG_PIGS_COMPLETE = "pigs_complete";

    public const string GLOBAL_FLAG_NOSEPIG_FOLLOW = "nosepig_follow_flag";

    public LocalState localState;

    public List<Npc> npcPigs;
    
    public PigPenWB[] pigPens;
    public int[] pigPairOrder;

    public Cutscene solvedCutscene;

    private void Awake()
    {
        // A value of -1 means nothing is pending. Any value of 0 or more is copied once and then
        // reset to -1, so it only applies on the next load.
        if (Game.Session.Player.GetGlobalFlag(GLOBAL_FLAG_NOSEPIG_FOLLOW) >= 0)
        {
            localState.state = Game.Session.Player.GetGlobalFlag(GLOBAL_FLAG_NOSEPIG_FOLLOW);
            Game.Session.Player.SetGlobalFlag(GLOBAL_FLAG_NOSEPIG_FOLLOW, -1);
        }
    }

    private void Start()
    {
        if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_PIGS_COMPLETE))
        {
            return;
        }

        bool isComplete = true;
        for (int i = 0; i < pigPens.Length; i++)
        {
            // A pen counts as filled only when its secondaryState is not -1 and it has a pigNpc.
            if (pigPens[i].worldObject.playerData.secondaryState == -1 || pigPens[i].pigNpc == null)
            {
                isComplete = false;
                break;
            }
        }

        if (isComplete)
        {
            // Pens are read as pairs (0,1), (2,3) and so on, with j indexing pigPairOrder. So the
            // code expects an even pen count and at least half as many pigPairOrder entries.
            int j = 0;
            for (int i = 0; i < pigPens.Length; i++)
            {
                if (i % 2 != 0)
                {
                    continue;
                }

                // An entry of 0 needs the two pigs to differ, and 1 needs them to match. With
                // pigPairOrder {1,0}, pens 0 and 1 need the same characterDefinition and pens 2
                // and 3 different ones.
                if ((pigPairOrder[j] == 0 && pigPens[i].pigNpc.characterDefinition == pigPens[i + 1].pigNpc.characterDefinition) ||
                   (pigPairOrder[j] == 1 && pigPens[i].pigNpc.characterDefinition != pigPens[i + 1].pigNpc.characterDefinition))
                {
                    isComplete = false;
                    break;
                }
                j++;
            }
        }

        if (isComplete || Game.Session.World.current.worldDebug.instantPuzzles)
        {
            for (int i = 0; i < pigPens.Length; i++)
            {
                // Every pen moves to state 2 and stops taking interaction.
                pigPens[i].worldObject.playerData.UpdateState(2, pigPens[i].transform.position);
                pigPens[i].canInteract = false;
            }

            Game.Session.playerAvatar.transform.position = new Vector3(1, 2, 0);
            Game.Session.playerAvatar.character.SetHorizontalDirection(WorldDirection.EAST);
            Game.Session.playerAvatar.character.SetVerticalDirection(WorldDirection.SOUTH);
            Game.Session.Player.SetSceneFlag(null, SCENE_FLAG_PIGS_COMPLETE);
            Game.Session.Cutscenes.StartCutscene(solvedCutscene);
        }
    }
    public void ClearPigPen(int withPigIndex)
    {
        for (int i = 0; i < pigPens.Length; i++)
        {
            // Only the first pen holding this pig index is cleared.
            if (pigPens[i].worldObject.playerData.secondaryState == withPigIndex)
            {
                pigPens[i].worldObject.playerData.secondaryState = -1;
                break;
            }
        }
    }


    private void OnDestroy()
    {

    }
}
