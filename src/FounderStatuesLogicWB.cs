/*
 * Runs a statue-placement puzzle. Platforms report changes, and when every platform holds its
 * correct statue, each platform is set to state 1, a scene flag is recorded and the solved
 * cutscene starts. Two named actions, registered in actionList, then light the torches and switch
 * on the warp pad; each one clears executingAction when it is done. On a later scene load after
 * the solve, OnStart applies the same end state directly (statues locked, torches lit, pad active)
 * instead of subscribing to platform events.
 */
using UnityEngine;

public class FounderStatuesLogicWB : WorldBehavior
{
    private const string SCENE_FLAG_STATUES_SOLVED = "statues_solved";

    private const string ACTION_NAME_ACTIVATE_TORCHES = "activate_torches";
    private const string ACTION_NAME_ACTIVATE_PAD = "activate_pad";

    public PushPullWB[] statues;
    public FounderStatuePlatformWB[] statuePlatforms;
    public TorchWB[] torches;
    public WarpPadWB warpPad;
    public Cutscene solvedCutscene;

    private bool _isActivating;

    protected override void OnStart()
    {
        // The actions are registered whether or not the puzzle is already solved.
        actionList.Add(ACTION_NAME_ACTIVATE_TORCHES, ActivateTorches);
        actionList.Add(ACTION_NAME_ACTIVATE_PAD, ActivatePad);

        if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_STATUES_SOLVED))
        {
            for (int i = 0; i < statues.Length; i++)
            {
                // Clearing the alternate interaction name and setting locked matches what
                // ActivateTorches does at solve time, so a reloaded solved scene looks the same as
                // a freshly solved one.
                statues[i].worldObject.altInteractionName = string.Empty;
                statues[i].locked = true;
            }
            for (int i = 0; i < torches.Length; i++)
                torches[i].ToggleLights(true);
            warpPad.ActivatePad(true, true);
        }
        else
        {
            for (int i = 0; i < statuePlatforms.Length; i++)
                statuePlatforms[i].FounderStatuePlatformChangedEvent += OnStatuePlatformChanged;
        }
    }

    private void OnStatuePlatformChanged(FounderStatuePlatformWB statuePlatform)
    {
        if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_STATUES_SOLVED))
            return;

        // Any platform without its correct statue stops the check; an empty platform list counts
        // as solved.
        bool solved = true;
        for (int i = 0; i < statuePlatforms.Length; i++)
        {
            if (!statuePlatforms[i].HasCorrectStatue())
            {
                solved = false;
                break;
            }
        }

        if (solved || Game.Session.World.current.worldDebug.instantPuzzles)
        {
            for (int i = 0; i < statuePlatforms.Length; i++)
                statuePlatforms[i].worldObject.playerData.UpdateState(1, statuePlatforms[i].transform.position);

            Game.Session.Player.SetSceneFlag(null, SCENE_FLAG_STATUES_SOLVED);

            Game.Session.Cutscenes.StartCutscene(solvedCutscene);
        }
    }

    private void ActivateTorches()
    {
        // Each platform's target statue object is set to state 2 before the statues are locked.
        for (int i = 0; i < statuePlatforms.Length; i++)
            statuePlatforms[i].targetStatue.playerData.UpdateState(2, statuePlatforms[i].transform.position);

        for (int i = 0; i < statues.Length; i++)
        {
            statues[i].worldObject.altInteractionName = string.Empty;
            statues[i].locked = true;
        }

        for (int i = 0; i < torches.Length; i++)
            torches[i].ToggleLights(true);

        Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxTorchLit, false);

        // Clearing executingAction marks this action as finished; ActivatePad does the same.
        executingAction = false;
    }

    private void ActivatePad()
    {
        warpPad.ActivatePad(false, true);

        executingAction = false;
    }

    protected override void Destructor()
    {
        // Only platform events were subscribed, so only those are removed.
        for (int i = 0; i < statuePlatforms.Length; i++)
            statuePlatforms[i].FounderStatuePlatformChangedEvent -= OnStatuePlatformChanged;
    }
}
