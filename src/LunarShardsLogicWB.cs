/*
 * Runs a code puzzle in which the shards listed in codeShards must be touched in order, and
 * provides two chain-glow actions. Shard touch and deactivation events feed one shared progress
 * counter, _codeIndex. Reaching the end of the code sets the solved flag and starts
 * solvedCutscene. The glow actions are registered by name in actionList, and each one clears
 * executingAction when its tween sequence completes.
 */
using DG.Tweening;
using UnityEngine;

public class LunarShardsLogicWB : WorldBehavior
{
    private const string SCENE_FLAG_SHARDS_SOLVED = "shards_solved";

    private const string ACTION_NAME_CHAIN_GLOW_UP = "chain_glow_up";
    private const string ACTION_NAME_CHAIN_GLOW_DOWN = "chain_glow_down";

    public LunarShardWB[] allShards;
    public LunarShardWB[] codeShards;
    public SpriteRenderer lunarGlow;

    public string prerequisiteSceneFlag;

    public Cutscene solvedCutscene;

    /// <summary>
    /// Position in codeShards of the next shard expected; a wrong touch or any shard deactivation
    /// sets it back to 0.
    /// </summary>
    private int _codeIndex = 0;

    // Chain glow animations
    private Sequence _chainGlowSequence;

    protected override void OnStart()
    {

        // The actions are registered before the solved check, so they stay callable by name after
        // the puzzle is solved.
        actionList.Add(ACTION_NAME_CHAIN_GLOW_UP, ChainGlowUp);
        actionList.Add(ACTION_NAME_CHAIN_GLOW_DOWN, ChainGlowDown);

        // Once solved, shard events are never subscribed, so touches no longer affect anything.
        if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_SHARDS_SOLVED))
        {
            return;
        }

        for (int i = 0; i < allShards.Length; i++)
        {
            allShards[i].LunarShardDeactivatedEvent += OnLunarShardDeactivated;
            allShards[i].LunarShardTouchedEvent += OnLunarShardTouched;
        }
    }

    /// <summary>
    /// Deactivating any shard, not only a code shard, throws away all progress.
    /// </summary>
    private void OnLunarShardDeactivated(LunarShardWB lunarShard)
    {
        _codeIndex = 0;
    }

    private void OnLunarShardTouched(LunarShardWB lunarShard)
    {
        // Touches do nothing until prerequisiteSceneFlag is set, and nothing once the puzzle is
        // solved or the code is used up.
        if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_SHARDS_SOLVED) || _codeIndex >= codeShards.Length || !Game.Session.Player.IsSceneFlagSet(null, prerequisiteSceneFlag))
        {
            return;
        }

        if (lunarShard == codeShards[_codeIndex])
        {
            _codeIndex++;
        }
        else
        {
            // A wrong shard resets the counter without being counted itself. With code A,B,C,
            // touching A then A leaves the counter at 0, because the second A is compared with B.
            _codeIndex = 0;
        }

        // With instantPuzzles on, any touch that gets past the guard solves the puzzle.
        if (_codeIndex >= codeShards.Length || Game.Session.World.current.worldDebug.instantPuzzles)
        {
            Game.Session.Player.SetSceneFlag(null, SCENE_FLAG_SHARDS_SOLVED);
            Game.Session.Cutscenes.StartCutscene(solvedCutscene);
        }
    }

    public void ChainGlowUp()
    {
        for (int i = 0; i < allShards.Length; i++)
        {
            allShards[i].ChainGlowUp(0f);
        }

        // Killing the previous sequence first keeps one live sequence, so only the newest one can
        // clear executingAction.
        TweenUtils.KillSequence(_chainGlowSequence);

        _chainGlowSequence = DOTween.Sequence().OnComplete(ChainGlowAnimationComplete);
        _chainGlowSequence.Play();
    }

    public void ChainGlowDown()
    {
        for (int i = 0; i < allShards.Length; i++)
        {
            allShards[i].ChainGlowDown(1f);
        }

        TweenUtils.KillSequence(_chainGlowSequence);

        _chainGlowSequence = DOTween.Sequence().OnComplete(ChainGlowAnimationComplete);
        _chainGlowSequence.Play();
    }

    private void ChainGlowAnimationComplete()
    {
        executingAction = false;
    }

    protected override void Destructor()
    {
        // The sequence is killed so its completion callback cannot run after teardown.
        TweenUtils.KillSequence(_chainGlowSequence);

        for (int i = 0; i < allShards.Length; i++)
        {
            allShards[i].LunarShardDeactivatedEvent -= OnLunarShardDeactivated;
            allShards[i].LunarShardTouchedEvent -= OnLunarShardTouched;
        }
    }
}
