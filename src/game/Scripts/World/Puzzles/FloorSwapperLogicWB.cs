/*
 * Listens for floor swapper switch presses and counts the puzzle solved once every swapper's
 * secondaryState is 0. On solve, each switch is set to state 1 and made non-interactive, a scene
 * flag is recorded and the solved cutscene starts. The flag stops later checks and means no
 * switches are subscribed on the next load.
 */
using UnityEngine;

public class FloorSwapperLogicWB : WorldBehavior
{
    private const string SCENE_FLAG_SWAPPERS_SOLVED = "swappers_solved";

    public FloorSwapperSwitchWB[] swapperSwitches;
    public FloorSwapperWB[] swappers;
    public Cutscene solvedCutscene; // Cutscene ran when puzzle is complete

    protected override void OnStart()
    {
        if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_SWAPPERS_SOLVED))
            return;

        for (int i = 0; i < swapperSwitches.Length; i++)
            swapperSwitches[i].FloorSwapperSwitchPressedEvent += OnSwapperSwitchChanged;
    }

    private void OnSwapperSwitchChanged(FloorSwapperSwitchWB floorSwapperSwitch)
    {
        if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_SWAPPERS_SOLVED))
            return;

        bool solved = true;
        for (int i = 0; i < swappers.Length; i++)
        {
            // Any swapper with a nonzero secondaryState keeps the puzzle unsolved; an empty
            // swappers array counts as solved.
            if (swappers[i].worldObject.playerData.secondaryState != 0)
            {
                solved = false;
                break;
            }
        }

        if (solved || Game.Session.World.current.worldDebug.instantPuzzles)
        {
            // It is the switches, not the swappers, that are locked and given a new state.
            for (int i = 0; i < swapperSwitches.Length; i++)
            {
                swapperSwitches[i].worldObject.playerData.UpdateState(1, swapperSwitches[i].transform.position);
                swapperSwitches[i].canInteract = false;
            }

            Game.Session.Player.SetSceneFlag(null, SCENE_FLAG_SWAPPERS_SOLVED);

            Game.Session.Cutscenes.StartCutscene(solvedCutscene);
        }
    }

    protected override void Destructor()
    {
        for (int i = 0; i < swapperSwitches.Length; i++)
            swapperSwitches[i].FloorSwapperSwitchPressedEvent -= OnSwapperSwitchChanged;
    }
}
