/*
 * Runs a bell puzzle whose answer is a sequence of bell-state snapshots. Each bell change appends
 * a comma-joined string of every bell's state to a rolling history trimmed to goalOrder's length.
 * The puzzle is solved when that history matches goalOrder entry by entry, provided the pianist
 * flag from another scene is set. Interacting with this object resets all bells to state 0, clears
 * the history and plays a grab animation whose step event refreshes the bells. The method
 * registered as light_torches also refreshes the bells.
 */
using System.Collections.Generic;
using UnityEngine;

public class GraveBellsLogicWB : WorldBehavior
{
    private const string GRAB_ANIM_TRIGGER = "grab";
    private const string SCENE_FLAG_PIANIST_MET = "pianist_met";
    private const string SCENE_FLAG_GRAVE_BELLS_SOLVED = "grave_bells_solved";
    private const string ACTION_NAME_LIGHT_TORCHES = "light_torches";

    public GraveBellWB[] graveBells;
    public string[] goalOrder; // Correct order of all bell colors
    public Cutscene solvedCutscene;

    private List<string> _currentOrder = new List<string>();
    private bool _hasLitTorch; // Did we light a torch this interaction?

    protected override void OnStart()
    {
        actionList.Add(ACTION_NAME_LIGHT_TORCHES, LightTorches);

        // State 1 is what a solve writes here, so a solved puzzle stays non-interactive on load.
        if (worldObject.playerData.state == 1)
            canInteract = false;

        // Bell events are subscribed even when solved; OnGraveBellChanged returns early once the
        // solved flag is set.
        for (int i = 0; i < graveBells.Length; i++)
            graveBells[i].GraveBellChangedEvent += OnGraveBellChanged;
    }

    protected override void OnCharacterInteract(Character character)
    {
        _hasLitTorch = false;

        for (int i = 0; i < graveBells.Length; i++)
        {
            // Any bell not already at state 0 sets _hasLitTorch, which makes the step handler play
            // the extinguish sound.
            if (graveBells[i].worldObject.playerData.state != 0)
                _hasLitTorch = true;

            graveBells[i].worldObject.playerData.UpdateState(0, graveBells[i].transform.position);
        }

        _currentOrder.Clear();
        character.FaceTowards(transform.position);
        character.AnimationTrigger(GRAB_ANIM_TRIGGER);
        // The handler unsubscribes itself on its first call, so each interaction refreshes the
        // bells once.
        character.AnimationStepEvent += OnAnimationStepEvent;
    }

    private void OnAnimationStepEvent(Character character)
    {
        character.AnimationStepEvent -= OnAnimationStepEvent;

        for (int i = 0; i < graveBells.Length; i++)
            graveBells[i].Refresh(false);

        if (_hasLitTorch)
            Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxTorchExtinguished, false);

        _hasLitTorch = false;
    }

    private void OnGraveBellChanged(GraveBellWB graveBell)
    {
        if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_GRAVE_BELLS_SOLVED))
            return;

        string testString = string.Empty;
        for (int i = 0; i < graveBells.Length; i++)
        {
            if (i > 0)
                testString += ",";

            // Example: three bells in states 1, 0 and 2 give "1,0,2"; goalOrder holds one such
            // string per step.
            testString += graveBells[i].worldObject.playerData.state.ToString();
        }
        _currentOrder.Add(testString);

        // Only the last goalOrder.Length snapshots are kept, so a correct sequence still counts
        // after wrong changes before it.
        while (_currentOrder.Count > goalOrder.Length)
            _currentOrder.RemoveAt(0);

        bool solved = true;
        if (_currentOrder.Count != goalOrder.Length)
            solved = false;
        else
        {
            for (int i = 0; i < _currentOrder.Count; i++)
            {
                if (_currentOrder[i] != goalOrder[i])
                {
                    solved = false;
                    break;
                }
            }
        }

        if (solved || Game.Session.World.current.worldDebug.instantPuzzles)
        {
            // A correct sequence does nothing until that other scene's pianist_met flag is set;
            // the history keeps rolling meanwhile.
            if (Game.Session.Player.IsSceneFlagSet("GasilsLivingRoom", SCENE_FLAG_PIANIST_MET))
            {
                for (int i = 0; i < graveBells.Length; i++)
                {
                    graveBells[i].worldObject.playerData.UpdateState(3, graveBells[i].transform.position);
                    graveBells[i].canInteract = false;
                }

                // State 1 on this object is what OnStart reads on a later load to keep it
                // non-interactive.
                worldObject.playerData.UpdateState(1, transform.position);
                canInteract = false;

                Game.Session.Player.SetSceneFlag(null, SCENE_FLAG_GRAVE_BELLS_SOLVED);

                Game.Session.Cutscenes.StartCutscene(solvedCutscene);
            }
        }
    }

    private void LightTorches()
    {
        for (int i = 0; i < graveBells.Length; i++)
            graveBells[i].Refresh(false);

        executingAction = false;
    }

    protected override void Destructor()
    {
        for (int i = 0; i < graveBells.Length; i++)
            graveBells[i].GraveBellChangedEvent -= OnGraveBellChanged;
    }
}
