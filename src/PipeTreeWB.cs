/*
 * Runs a puzzle tree that takes items, checks them against a list of recipes, and then either
 * returns them or turns them into a result item. State is stored on the world object: state 0
 * means empty and state 1 means loaded. Each insert slot stores its item id in its secondaryState,
 * and the tree's own secondaryState stores the id of a pending result. Inserting items, moving a
 * piston or entering a hotspot all lead to CheckTreeStatus and SyncEyePos. These move the eye
 * toward the side whose pistons are wrong, and start the success or failure cutscene. The failure,
 * success and cancel animations are registered as named actions, and each one clears the loaded
 * items before it plays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PipeTreeWB : WorldBehavior
{
    /// <summary>
    /// Used as the GameObject name of the spawned result collectable.
    /// </summary>
    private const string RESULT_COLLECTABLE_NAME = "ResultCollectable";
    /// <summary>
    /// These action names are the keys under which the three animations are registered in
    /// actionList.
    /// </summary>
    private const string ACTION_NAME_TREE_FAILURE = "tree_failure";
    private const string ACTION_NAME_TREE_SUCCESS = "tree_success";
    private const string ACTION_NAME_TREE_CANCEL = "tree_cancel";

    public ItemRecipientWB itemRecipient;
    /// <summary>
    /// Persistent insert slots: each slot's secondaryState holds an inserted item id, or -1 when
    /// the slot is empty.
    /// </summary>
    public WorldObject[] insertedItemObjs;
    public WorldObject eye;
    public WorldObject innerEye;
    public WorldObject mouthOpen;
    public WorldObject mouthClosed;
    public WorldObject pipeLeft;
    public WorldObject pipeRight;
    public ParticleEmitter2D pipeLeftEmitter;
    public ParticleEmitter2D pipeRightEmitter;
    public WorldObject pipeGroundLeft;
    public WorldObject pipeGroundRight;
    public ParticleEmitter2D pipeGroundLeftEmitter;
    public ParticleEmitter2D pipeGroundRightEmitter;
    /// <summary>
    /// Indices from 0 are the left-side pistons; CheckRecipePistons reads the right-side pistons
    /// starting at index 3.
    /// </summary>
    public List<PipeTreePistonWB> pistons;
    public Hotspot leftHotspot;
    public Hotspot rightHotspot;
    public Cutscene failureCutscene;
    public Cutscene successCutscene;
    public Cutscene cancelCutscene;
    /// <summary>
    /// Searched in order, and the first recipe that matches the items wins.
    /// </summary>
    public PipeTreeWBRecipe[] recipes;
    public AudioClipVolPit sfxPistonMove;
    public AudioClipVolPit sfxMouthOpen;
    public AudioClipVolPit sfxMouthClose;
    public MusicEmitter musicEmitterSqueaks;

    private CollectableWB _resultCollectable;
    /// <summary>
    /// Eye direction: -1 means look left (left pistons wrong), 1 means look right (right pistons
    /// wrong), 0 means centred.
    /// </summary>
    private int _eyePos;
    /// <summary>
    /// Side of the hotspot the player is standing in: -1 left, 1 right, 0 none.
    /// </summary>
    private int _hotspotPos;
    /// <summary>
    /// Last eye direction that was tweened to, so SyncEyePos starts a new X tween only when the
    /// direction changes.
    /// </summary>
    private int _eyePosPre;
    /// <summary>
    /// Which side's hint loop the inner eye is playing (-1, 0 or 1); paired with
    /// _eyeTwitchStatusPre so a running loop is not restarted on every call.
    /// </summary>
    private int _eyeTwitchStatus;
    private int _eyeTwitchStatusPre;
    /// <summary>
    /// Index of the recipe that matched the items on the last check, or -1; SyncEyePos reads the
    /// recipe at this index when it plays hints.
    /// </summary>
    private int _recipeIndex;
    private List<ItemDefinition> _insertedItems = new List<ItemDefinition>();
    /// <summary>
    /// Holds the current body or action animation; it is killed before each new one is built, so
    /// only one runs at a time.
    /// </summary>
    private Sequence _treeSequence;
    private Tweener _treeEyeXTweener;
    private Sequence _treeEyeYSequence;

    protected override void OnStart()
    {
        // Registers the three animations so they can be triggered by name through actionList.
        actionList.Add(ACTION_NAME_TREE_FAILURE, TreeFailure);
        actionList.Add(ACTION_NAME_TREE_SUCCESS, TreeSuccess);
        actionList.Add(ACTION_NAME_TREE_CANCEL, TreeCancel);

        // Rebuilds runtime state from saved data. In state 1 the mouth is shown closed, and the
        // item list is rebuilt from the non-empty slots. CheckTreeStatus runs without canFail, so
        // a wrong load cannot start the failure cutscene, although a full match can still start
        // the success cutscene.
        switch (worldObject.playerData.state)
        {
            case 0:
                break;
            case 1:
                mouthOpen.spriteRenderer.color = ColorUtils.ColorAlpha(mouthOpen.spriteRenderer.color, 0f);
                mouthClosed.spriteRenderer.color = ColorUtils.ColorAlpha(mouthClosed.spriteRenderer.color, 1f);

                for (int i = 0; i < insertedItemObjs.Length; i++)
                {
                    if (insertedItemObjs[i].playerData.secondaryState != -1)
                    {
                        _insertedItems.Add(Game.Data.Items.Get(insertedItemObjs[i].playerData.secondaryState));
                    }
                }

                CheckTreeStatus();
                break;
        }

        // Until the scene flag is set the tree cannot be interacted with, and the return skips the
        // result respawn and every event subscription below.
        if (!Game.Session.Player.IsSceneFlagSet("TheHole", "rave_dj_met"))
        {
            canInteract = false;
            return;
        }

        // A stored result id means a result was made but not yet collected, so it is spawned again
        // at rest, without the drop animation.
        if (worldObject.playerData.secondaryState != -1)
        {
            AlchemizeItem(Game.Data.Items.Get(worldObject.playerData.secondaryState));
        }

        Refresh();

        // Register Pistons
        for (int i = 0; i < pistons.Count; i++)
        {
            // Any piston movement re-runs the recipe check, which can turn the eye or complete a
            // recipe.
            pistons[i].PistonMovedEvent += OnPistonMoved;
        }

        leftHotspot.HotspotEnterEvent += OnHotspotEnter;
        leftHotspot.HotspotExitEvent += OnHotspotExit;
        rightHotspot.HotspotEnterEvent += OnHotspotEnter;
        rightHotspot.HotspotExitEvent += OnHotspotExit;
        itemRecipient.ItemsReceivedEvent += OnItemsReceived;
    }

    /// <summary>
    /// Maps state to interaction labels: an empty tree offers only the alternate INSERT, and a
    /// loaded tree offers only OPEN.
    /// </summary>
    private void Refresh()
    {
        switch (worldObject.playerData.state)
        {
            case 0:
                worldObject.interactionName = string.Empty;
                worldObject.altInteractionName = "INSERT";
                break;
            case 1:
                worldObject.interactionName = "OPEN";
                worldObject.altInteractionName = string.Empty;
                break;
        }
    }

    /// <summary>
    /// Spawns the result collectable from the prefab library under the world's object root. The
    /// guard keeps one result at a time, and a null definition spawns nothing.
    /// </summary>
    private void AlchemizeItem(ItemDefinition itemDef, bool spawnAnim = false)
    {
        if (itemDef == null || _resultCollectable != null) return;

        _resultCollectable = Instantiate(Game.Session.prefabLibrary.collectable);
        _resultCollectable.name = RESULT_COLLECTABLE_NAME;
        _resultCollectable.transform.SetParent(Game.Session.World.current.worldObjects.transform);
        _resultCollectable.itemDefinition = itemDef;
        // With the animation, the item starts 0.25 below the tree and drops; without it, the item
        // is placed 1 below the tree.
        if (spawnAnim)
        {
            _resultCollectable.transform.position = transform.position + Vector3.down * 0.25f;
            var droppableWb = _resultCollectable.gameObject.AddComponent<DroppableWB>();
            // Rotating up by 180 degrees about the z axis gives straight down, so the preferred
            // drop direction is downward, with 0.75 passed alongside it.
            droppableWb.AttemptPreferred(Quaternion.AngleAxis(180, Vector3.back) * Vector3.up, 0.75f);
            droppableWb.dropHeightOffset = 1.5f;
        }
        else
        {
            _resultCollectable.transform.position = transform.position + Vector3.down * 1f;
        }

        _resultCollectable.CollectEvent += OnResultCollected;
    }

    /// <summary>
    /// After pickup, the handler and the reference are cleared so a new result can be spawned
    /// later.
    /// </summary>
    private void OnResultCollected(bool characterIsPlayer)
    {
        _resultCollectable.CollectEvent -= OnResultCollected;
        _resultCollectable = null;

        // Clearing the stored id keeps the next OnStart from spawning the result again.
        worldObject.playerData.secondaryState = -1;

        Refresh();
    }

    /// <summary>
    /// The primary interaction is labelled OPEN only in state 1, and it starts the cancel cutscene.
    /// </summary>
    protected override void OnCharacterInteract(Character character)
    {
        character.FaceTowards(transform.position);

        Game.Session.Cutscenes.StartCutscene(cancelCutscene);
    }

    /// <summary>
    /// Handles items given to the recipient. It saves them into the slots, removes them from the
    /// player's inventory, sets state 1, plays a closing squash, and finally checks the recipe with
    /// canFail true, so unmatched items start the failure cutscene.
    /// </summary>
    private void OnItemsReceived()
    {
        // Works on a copy, so later changes to the recipient's list do not alter the loaded items.
        _insertedItems = ListUtils.CopyList(itemRecipient.receivedItemDefs);
        // Slots beyond the number of received items are reset to -1; for example, two items in
        // three slots store ids in slots 0 and 1 and -1 in slot 2.
        for (int i = 0; i < insertedItemObjs.Length; i++)
        {
            if (i < _insertedItems.Count)
            {
                insertedItemObjs[i].playerData.secondaryState = _insertedItems[i].id;
            }
            else
            {
                insertedItemObjs[i].playerData.secondaryState = -1;
            }
        }

        // Consume Item
        for (int i = 0; i < Game.Session.Inventory.targetGiftSlotIndexes.Count; i++)
        {
            // Removes each item from the inventory slot it was given from.
            Game.Session.Player.RemoveInventoryItem(Game.Session.Inventory.targetGiftSlotIndexes[i]);
        }

        // State
        worldObject.playerData.UpdateState(1, transform.position);

        Refresh();

        // The mouth is swapped by alpha: the open sprite is hidden and the closed one shown.
        mouthOpen.spriteRenderer.color = ColorUtils.ColorAlpha(mouthOpen.spriteRenderer.color, 0f);
        mouthClosed.spriteRenderer.color = ColorUtils.ColorAlpha(mouthClosed.spriteRenderer.color, 1f);
        PlayMouthCloseSound();

        // This squash-and-stretch runs 0.3 seconds in total: narrow and tall, then wide and short,
        // then back to origScale.
        TweenUtils.KillSequence(_treeSequence);
        _treeSequence = DOTween.Sequence();
        _treeSequence.Insert(0f, transform.DOScale(Vector3.Scale(new Vector3(0.975f, 1.05f, 1f), origScale), 0.1f).SetEase(Ease.OutSine));
        _treeSequence.Insert(0.1f, transform.DOScale(Vector3.Scale(new Vector3(1.025f, 0.9875f, 1f), origScale), 0.1f).SetEase(Ease.InOutSine));
        _treeSequence.Insert(0.2f, transform.DOScale(Vector3.Scale(Vector3.one, origScale), 0.1f).SetEase(Ease.InSine));
        _treeSequence.Play();

        // Check Recipe
        CheckTreeStatus(true);
    }

    /// <summary>
    /// Does nothing unless the tree is loaded. With a matching recipe it checks the left pistons
    /// first and then the right, and turns the eye toward the first side that is wrong. When both
    /// sides match it saves the result id and starts the success cutscene.
    /// </summary>
    private void CheckTreeStatus(bool canFail = false)
    {
        if (worldObject.playerData.state != 1) return;

        _recipeIndex = CheckRecipeItems();
        if (_recipeIndex != -1)
        {
            if (!CheckRecipePistons(_recipeIndex, false))
            {
                // Left side wrong: the eye looks left, even if the right side is also wrong.
                _eyePos = -1;
            }
            else if (!CheckRecipePistons(_recipeIndex, true))
            {
                // Only the right side is wrong, so the eye looks right.
                _eyePos = 1;
            }
            else
            {
                // Both sides match; the result id is stored before the cutscene so that
                // SpawnResultItem can read it later.
                _eyePos = 0;

                // Save Result Data
                worldObject.playerData.secondaryState = recipes[_recipeIndex].resultItemDefinition.id;

                Game.Session.Cutscenes.StartCutscene(successCutscene);
            }
            // The eye turns after 0.25 seconds when items were just inserted, and after 0.5
            // seconds for piston moves and loads.
            SyncEyePos(canFail ? 0.25f : 0.5f);
        }
        else
        {
            // Unmatched items count as a failure only straight after insertion; piston moves on an
            // unmatched load do nothing.
            if (canFail)
            {
                Game.Session.Cutscenes.StartCutscene(failureCutscene);
            }
        }
    }

    /// <summary>
    /// Returns the index of the first recipe that matches, or -1. A recipe matches when its item
    /// count equals the inserted count, its total piston pattern length equals the piston count,
    /// and each of its items is present in the inserted list. The order of insertion does not
    /// matter: inserted [B, A] matches a recipe [A, B].
    /// </summary>
    private int CheckRecipeItems()
    {
        if (worldObject.playerData.state != 1) return -1;

        int result = -1;
        for (int i = 0; i < recipes.Length; i++)
        {
            PipeTreeWBRecipe recipe = recipes[i];
            bool matches = true;

            if (_insertedItems.Count != recipe.itemDefs.Length
                || pistons.Count != recipe.leftPistons.Length + recipe.rightPistons.Length)
                matches = false;

            if (matches)
            {
                for (int j = 0; j < recipe.itemDefs.Length; j++)
                {
                    // This is a membership test against the inserted list, and it checks every
                    // item even after one has already failed.
                    if (!_insertedItems.Contains(recipe.itemDefs[j])) matches = false;
                }
            }

            if (matches)
            {
                result = i;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Compares one side's saved piston states with the recipe's pattern for that side and returns
    /// true only if every position matches; it returns false when the tree is not loaded.
    /// </summary>
    private bool CheckRecipePistons(int recipeIndex, bool right)
    {
        if (worldObject.playerData.state != 1) return false;

        PipeTreeWBRecipe recipe = recipes[recipeIndex];
        bool result = true;

        if (!right)
        {
            // Left pattern entry i is compared with piston i.
            for (int i = 0; i < recipe.leftPistons.Length; i++)
            {
                if (pistons[i].worldObject.playerData.state != recipe.leftPistons[i]) result = false;
            }
        }
        else
        {
            for (int i = 0; i < recipe.rightPistons.Length; i++)
            {
                // Right pattern entry i is compared with piston i + 3, so right entry 0 checks
                // piston 3.
                if (pistons[i + 3].worldObject.playerData.state != recipe.rightPistons[i]) result = false;
            }
        }

        return result;
    }

    private void OnPistonMoved(PipeTreePistonWB piston)
    {
        CheckTreeStatus();
    }

    /// <summary>
    /// Any hotspot other than the left one counts as the right side.
    /// </summary>
    private void OnHotspotEnter(Hotspot hotspot)
    {
        if (hotspot == leftHotspot)
            _hotspotPos = -1;
        else
            _hotspotPos = 1;

        SyncEyePos();
    }

    /// <summary>
    /// Leaving either hotspot centres the position, which stops any hint loop that is playing.
    /// </summary>
    private void OnHotspotExit(Hotspot hotspot)
    {
        _hotspotPos = 0;

        SyncEyePos();
    }

    /// <summary>
    /// Returns the items to the inventory and then plays a failure animation: the eye shakes for
    /// one second, the body squashes, the mouth opens at 1.1 seconds, and the completion handler
    /// ends the action.
    /// </summary>
    private void TreeFailure()
    {
        ClearInsertedItems(true);

        TweenUtils.KillSequence(_treeSequence);
        _treeSequence = DOTween.Sequence().OnComplete(OnActionAnimationComplete);
        _treeSequence.Insert(0f, eye.transform.DOShakePosition(1f, 0.1f, 20, 100, false, false).SetEase(Ease.InOutSine));
        _treeSequence.Insert(1f, transform.DOScale(Vector3.Scale(new Vector3(0.975f, 1.05f, 1f), origScale), 0.1f).SetEase(Ease.OutSine));
        _treeSequence.Insert(1.1f, transform.DOScale(Vector3.Scale(new Vector3(1.025f, 0.9875f, 1f), origScale), 0.1f).SetEase(Ease.InOutSine));
        _treeSequence.Insert(1.2f, transform.DOScale(Vector3.Scale(Vector3.one, origScale), 0.1f).SetEase(Ease.InSine));
        _treeSequence.InsertCallback(1.1f, TreeMouthOpen);
        _treeSequence.Play();
    }

    /// <summary>
    /// Items are cleared without being returned, since they are used up to make the result.
    /// </summary>
    private void TreeSuccess()
    {
        ClearInsertedItems();

        // Init is called while particleDelay is 1, and the delay is lowered to 0.5 only
        // afterwards, so Init sees the longer value.
        pipeLeftEmitter.particleDelay = 1f;
        pipeRightEmitter.particleDelay = 1f;
        pipeLeftEmitter.Init(false);
        pipeRightEmitter.Init(false);
        pipeGroundLeftEmitter.Init(false);
        pipeGroundRightEmitter.Init(false);
        pipeLeftEmitter.particleDelay = 0.5f;
        pipeRightEmitter.particleDelay = 0.5f;

        TweenUtils.KillSequence(_treeSequence);
        _treeSequence = DOTween.Sequence().OnComplete(OnActionAnimationComplete);
        // Every piston bobs to 0.6 if its state is 1 and to 1.33 otherwise. Each loop lasts 0.5
        // seconds and runs 24 yoyo loops, about 12 seconds of sequence time before time scaling.
        for (int i = 0; i < pistons.Count; i++)
        {
            // Only the first piston plays a sound on each step, so the sound fires once per bob
            // rather than once per piston.
            if (i == 0)
            {
                _treeSequence.Insert(0, pistons[i].piston.transform.DOLocalMoveY(pistons[i].worldObject.playerData.state == 1 ? 0.6f : 1.33f, 0.5f).SetEase(Ease.InOutSine).SetLoops(24, LoopType.Yoyo).OnStepComplete(PlayPistonMoveSound));
            }
            else
            {
                _treeSequence.Insert(0, pistons[i].piston.transform.DOLocalMoveY(pistons[i].worldObject.playerData.state == 1 ? 0.6f : 1.33f, 0.5f).SetEase(Ease.InOutSine).SetLoops(24, LoopType.Yoyo));
            }
        }
        // Ground pipes pulse from 0.5 for 26 loops of 0.375 seconds, ending at 10.25.
        _treeSequence.Insert(0.5f, pipeGroundLeft.transform.DOScaleY(1.2f, 0.375f).SetEase(Ease.InOutSine).SetLoops(26, LoopType.Yoyo));
        _treeSequence.Insert(0.5f, pipeGroundRight.transform.DOScaleY(1.2f, 0.375f).SetEase(Ease.InOutSine).SetLoops(26, LoopType.Yoyo));
        // Side pipes scale and swing from 1 for 24 loops of 0.375 seconds, ending near the result
        // spawn at 10.
        _treeSequence.Insert(1f, pipeLeft.transform.DOScaleX(1.2f, 0.375f).SetEase(Ease.InOutSine).SetLoops(24, LoopType.Yoyo));
        _treeSequence.Insert(1f, pipeRight.transform.DOScaleX(1.2f, 0.375f).SetEase(Ease.InOutSine).SetLoops(24, LoopType.Yoyo));
        _treeSequence.Insert(1f, pipeLeft.transform.DOLocalRotate(new Vector3(0f, 0f, -20f), 0.375f).SetEase(Ease.InOutSine).SetLoops(24, LoopType.Yoyo));
        _treeSequence.Insert(1f, pipeRight.transform.DOLocalRotate(new Vector3(0f, 0f, 20f), 0.375f).SetEase(Ease.InOutSine).SetLoops(24, LoopType.Yoyo));
        // The eye shake doubles in four 2-second steps, from 0.0125 to 0.1, which builds toward
        // the burst at 10.
        _treeSequence.Insert(2f, eye.transform.DOShakePosition(2f, 0.0125f, 20, 100, false, false).SetEase(Ease.InOutSine));
        _treeSequence.Insert(4f, eye.transform.DOShakePosition(2f, 0.025f, 20, 100, false, false).SetEase(Ease.InOutSine));
        _treeSequence.Insert(6f, eye.transform.DOShakePosition(2f, 0.05f, 20, 100, false, false).SetEase(Ease.InOutSine));
        _treeSequence.Insert(8f, eye.transform.DOShakePosition(2f, 0.1f, 20, 100, false, false).SetEase(Ease.InOutSine));
        // Breathing squash: 16 yoyo loops of 0.5 seconds fill the span from 2 to 10.
        _treeSequence.Insert(2f, transform.DOScale(Vector3.Scale(new Vector3(0.9875f, 1.025f, 1f), origScale), 0.5f).SetEase(Ease.InOutSine).SetLoops(16, LoopType.Yoyo));
        _treeSequence.Insert(10f, transform.DOScale(Vector3.Scale(new Vector3(0.95f, 1.1f, 1f), origScale), 0.1f).SetEase(Ease.OutSine));
        _treeSequence.Insert(10.1f, transform.DOScale(Vector3.Scale(new Vector3(1.05f, 0.975f, 1f), origScale), 0.1f).SetEase(Ease.InOutSine));
        _treeSequence.Insert(10.2f, transform.DOScale(Vector3.Scale(Vector3.one, origScale), 0.1f).SetEase(Ease.InSine));
        // These tweens sit inside the sequence whose timeScale they change. The speed ramps from
        // its current value (reset to 1 on completion) up to 2.5 over 10 seconds of sequence time,
        // snaps back to 1 at 10, and then slows to 0.25 over 2 seconds.
        _treeSequence.Insert(0f, DOTween.To(() => _treeSequence.timeScale, x => _treeSequence.timeScale = x, 2.5f, 10).SetEase(Ease.InOutCubic));
        _treeSequence.Insert(10f, DOTween.To(() => _treeSequence.timeScale, x => _treeSequence.timeScale = x, 1f, 0).SetEase(Ease.Linear));
        _treeSequence.Insert(10.1f, DOTween.To(() => _treeSequence.timeScale, x => _treeSequence.timeScale = x, 0.25f, 2).SetEase(Ease.Linear));
        // The squeak pitch rises to 1.15 over 7.5 seconds; SpawnResultItem and the completion
        // handler put it back to 1.
        _treeSequence.Insert(2f, musicEmitterSqueaks.audioLink.audioSource.DOPitch(1.15f, 7.5f).SetEase(Ease.InCubic));

        // Callback
        _treeSequence.InsertCallback(0, PlayPistonMoveSound);
        _treeSequence.InsertCallback(0.5f, ActiveMusicEmitterSqueaks);
        // At 10.1 the result drops out and the mouth opens, together with the final squash.
        _treeSequence.InsertCallback(10.1f, SpawnResultItem);
        _treeSequence.InsertCallback(10.1f, TreeMouthOpen);

        _treeSequence.Play();
    }

    /// <summary>
    /// Returns the items and plays a short squash, with the mouth opening at 0.1 seconds.
    /// </summary>
    private void TreeCancel()
    {
        ClearInsertedItems(true);

        TweenUtils.KillSequence(_treeSequence);
        _treeSequence = DOTween.Sequence().OnComplete(OnActionAnimationComplete);
        _treeSequence.Insert(0f, transform.DOScale(Vector3.Scale(new Vector3(0.975f, 1.05f, 1f), origScale), 0.1f).SetEase(Ease.OutSine));
        _treeSequence.Insert(0.1f, transform.DOScale(Vector3.Scale(new Vector3(1.025f, 0.9875f, 1f), origScale), 0.1f).SetEase(Ease.InOutSine));
        _treeSequence.Insert(0.2f, transform.DOScale(Vector3.Scale(Vector3.one, origScale), 0.1f).SetEase(Ease.InSine));
        _treeSequence.InsertCallback(0.1f, TreeMouthOpen);
        _treeSequence.Play();
    }

    private void TreeMouthOpen()
    {
        mouthOpen.spriteRenderer.color = ColorUtils.ColorAlpha(mouthOpen.spriteRenderer.color, 1f);
        mouthClosed.spriteRenderer.color = ColorUtils.ColorAlpha(mouthClosed.spriteRenderer.color, 0f);
        PlayMouthOpenSound();
    }

    /// <summary>
    /// Stops every effect started by the success animation and spawns the stored result with the
    /// drop animation.
    /// </summary>
    private void SpawnResultItem()
    {
        pipeLeftEmitter.Stop();
        pipeRightEmitter.Stop();
        pipeGroundLeftEmitter.Stop();
        pipeGroundRightEmitter.Stop();
        musicEmitterSqueaks.Deactivate();
        musicEmitterSqueaks.audioLink.audioSource.pitch = 1f;
        AlchemizeItem(Game.Data.Items.Get(worldObject.playerData.secondaryState), true);
    }

    /// <summary>
    /// Restores the speed and pitch values changed by the success animation, and clears
    /// executingAction.
    /// </summary>
    private void OnActionAnimationComplete()
    {
        _treeSequence.timeScale = 1f;
        musicEmitterSqueaks.audioLink.audioSource.pitch = 1f;
        executingAction = false;
    }

    /// <summary>
    /// Returns the loaded items to the inventory only when asked. In every case it empties the list
    /// and the slots, sets state 0 and centres the eye.
    /// </summary>
    private void ClearInsertedItems(bool addToInventory = false)
    {
        if (addToInventory && _insertedItems.Count > 0)
        {
            for (int i = 0; i < _insertedItems.Count; i++)
            {
                Game.Session.Player.AddInventoryItem(_insertedItems[i]);
            }
        }

        _insertedItems.Clear();
        for (int i = 0; i < insertedItemObjs.Length; i++)
        {
            insertedItemObjs[i].playerData.secondaryState = -1;
        }

        // State
        worldObject.playerData.UpdateState(0, transform.position);

        Refresh();

        _eyePos = 0;
        SyncEyePos();
    }

    /// <summary>
    /// Moves the eye horizontally to -0.2, 0 or 0.2 when the direction changes. When the eye points
    /// at the side where the player stands, it plays a looping hint of that side's piston pattern
    /// on the inner eye; otherwise it recentres the inner eye once.
    /// </summary>
    private void SyncEyePos(float animDelay = 0)
    {
        if (_eyePos != _eyePosPre)
        {
            TweenUtils.KillTweener(_treeEyeXTweener, false);
            float eyeX = _eyePos == 0 ? 0f : _eyePos == -1 ? -0.2f : 0.2f;
            _treeEyeXTweener = eye.transform.DOLocalMoveX(eyeX, 0.5f).SetDelay(animDelay).SetEase(Ease.InOutSine);
            _eyePosPre = _eyePos;
        }

        // A hint plays only when the eye and the hotspot are on the same side, so the player sees
        // the pattern of the side that is wrong.
        if (_eyePos == -1 && _hotspotPos == -1 || _eyePos == 1 && _hotspotPos == 1)
        {
            int[] recipe = recipes[_recipeIndex].leftPistons;
            _eyeTwitchStatus = -1;
            if (_eyePos == 1)
            {
                recipe = recipes[_recipeIndex].rightPistons;
                _eyeTwitchStatus = 1;
            }

            if (_eyeTwitchStatus != _eyeTwitchStatusPre)
            {
                TweenUtils.KillSequence(_treeEyeYSequence, false);
                _treeEyeYSequence = DOTween.Sequence().SetLoops(-1);
                for (int i = 0; i < recipe.Length; i++)
                {
                    // For each entry, the inner eye moves down 0.15 for a 0 and up 0.15 for any
                    // other value, then returns 0.25 seconds later. For a pattern [1,0,1] that
                    // gives up at 0.6, down at 1.2 and up at 1.8, with the loop ending at 2.3.
                    _treeEyeYSequence.Insert(0f + 0.6f * i + 0.6f, innerEye.transform.DOLocalMoveY(recipe[i] == 0 ? -0.15f : 0.15f, 0.25f).SetEase(Ease.InOutSine));
                    _treeEyeYSequence.Insert(0.25f + 0.6f * i + 0.6f, innerEye.transform.DOLocalMoveY(0f, 0.25f).SetEase(Ease.InOutSine));
                }
                _treeEyeYSequence.Play();
                _eyeTwitchStatusPre = _eyeTwitchStatus;
            }
        }
        else
        {
            _eyeTwitchStatus = 0;

            if (_eyeTwitchStatus != _eyeTwitchStatusPre)
            {
                TweenUtils.KillSequence(_treeEyeYSequence, false);
                _treeEyeYSequence = DOTween.Sequence();
                _treeEyeYSequence.Insert(0f, innerEye.transform.DOLocalMoveY(0f, 0.25f).SetEase(Ease.InOutSine));
                _treeEyeYSequence.Play();
                _eyeTwitchStatusPre = _eyeTwitchStatus;
            }
        }
    }

    private void PlayPistonMoveSound()
    {
        // Pitch follows the sequence speed: at a timeScale of 2.5 it is 0.15 above the clip's base
        // pitch.
        Game.Session.Audio.Play(AudioCategory.SOUND, sfxPistonMove.clip, sfxPistonMove.volume, sfxPistonMove.pitch + (_treeSequence.timeScale - 1) * 0.1f);
    }

    private void PlayMouthOpenSound()
    {
        Game.Session.Audio.Play(AudioCategory.SOUND, sfxMouthOpen, false);
    }

    private void PlayMouthCloseSound()
    {
        Game.Session.Audio.Play(AudioCategory.SOUND, sfxMouthClose, false);
    }

    private void ActiveMusicEmitterSqueaks()
    {
        musicEmitterSqueaks.Activate();
    }

    /// <summary>
    /// Kills all tweens and removes every subscription made in OnStart, including the handler on
    /// any result that is still uncollected.
    /// </summary>
    protected override void Destructor()
    {
        TweenUtils.KillSequence(_treeSequence, false);
        TweenUtils.KillTweener(_treeEyeXTweener, false);
        TweenUtils.KillSequence(_treeEyeYSequence, false);

        for (int i = 0; i < pistons.Count; i++)
        {
            pistons[i].PistonMovedEvent -= OnPistonMoved;
        }

        leftHotspot.HotspotEnterEvent -= OnHotspotEnter;
        leftHotspot.HotspotExitEvent -= OnHotspotExit;
        rightHotspot.HotspotEnterEvent -= OnHotspotEnter;
        rightHotspot.HotspotExitEvent -= OnHotspotExit;
        itemRecipient.ItemsReceivedEvent -= OnItemsReceived;

        if (_resultCollectable != null) _resultCollectable.CollectEvent -= OnResultCollected;
    }
}
