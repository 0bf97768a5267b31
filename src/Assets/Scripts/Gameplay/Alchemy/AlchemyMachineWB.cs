using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the alchemy puzzle. The session is paused while the machine animates. Inserted items and
/// lever states are matched against the recipes, and one result collectable is spawned. The
/// result's item id is kept in secondaryState, where -1 means no result is waiting.
/// </summary>
public class AlchemyMachineWB : WorldBehavior {

	private const string RESULT_COLLECTABLE_NAME = "ResultCollectable";
	private const float LIFT_Y_POS_UP = 1.32f;
	private const float LIFT_Y_POS_DOWN = 0.545f;
	
	
	//----------------------------------------------
	// Attributes
	//----------------------------------------------
	
	public ItemRecipientWB itemRecipient;
	public WorldObject resultMachine;
	public WorldObject resultLift;
	public ParticleEmitter2D resultEmitter;
	public CollectableWB resultCollectablePrefab;
	public List<AlchemyLeverWB> levers;
	public List<SpriteRenderer> lights;
	public AudioGroup waves;
	public Cutscene failureCutscene;
	public AlchemyMachineWBRecipe[] recipes;
	public AudioClipVolPit sfxResultMove;
	public AudioClipVolPit sfxMachineRunning;
	public AudioClipVolPit sfxSteam;
	private CollectableWB _resultCollectable;
	private int _pauseLevel;
	private int _lightIndex;
	private int _alchemizedRecipeIndex;
	private List<ItemDefinition> _insertedItems = new List<ItemDefinition>();
	private AudioLink _waveAudioLink;
	private Sequence _machineSequence;
	
	
	//----------------------------------------------
	// Core
	//----------------------------------------------
	
	protected override void OnStart() {
		// Alchemize to the correct output item (e.g. Loaded back world after startup)
		if (worldObject.playerData.secondaryState != -1) {
			// A non-negative secondaryState is an item id, so the waiting result is recreated on
			// load.
			AlchemizeItem(Game.Data.Items.Get(worldObject.playerData.secondaryState));
		}
		
		// Lever event handlers
		for (int i = 0; i < levers.Count; i++) {
			levers[i].AlchemyLeverPulledEvent += OnAlchemyLeverPulled;
		}
		itemRecipient.ItemsReceivedEvent += OnItemsReceived;
	}
	
	
	//----------------------------------------------
	// Alchemizing
	//----------------------------------------------
	
	private void AlchemizeItem(ItemDefinition itemDef) {
		// Only one result can wait at a time. Further calls do nothing and keep the first result's
		// id.
		if (itemDef == null || _resultCollectable != null) {
			return;
		}
		
		// IMPORTANT: Save the definition id to the playerData for loading back to on startup
		worldObject.playerData.secondaryState = itemDef.id;
		
		// Create new collectable prefab
		_resultCollectable = Instantiate(resultCollectablePrefab);
		_resultCollectable.name = RESULT_COLLECTABLE_NAME;
		_resultCollectable.worldObject.AttachToParent(resultMachine, 1);
		// Reapply the prefab's local offset after attaching, so the result sits at that spot
		// relative to resultMachine.
		_resultCollectable.transform.localPosition = resultCollectablePrefab.transform.localPosition;
		
		// Config new collectable
		_resultCollectable.itemDefinition = itemDef;
		
		// Listen for collect event, so we know when we are finished
		_resultCollectable.CollectEvent += OnResultCollected;
	}
	
	/// <summary>
	/// Clearing the saved id stops a reload from respawning an item that was already collected.
	/// </summary>
	private void OnResultCollected(bool characterIsPlayer) {
		_resultCollectable.CollectEvent -= OnResultCollected;
		_resultCollectable = null;
		
		// IMPORTANT: Clear the definition id from the playerData
		worldObject.playerData.secondaryState = -1;
	}
	
	
	//----------------------------------------------
	// Machine Animation
	//----------------------------------------------
	
	private void OnAlchemyLeverPulled(AlchemyLeverWB alchemyLever) {
		// lights must have an entry at the same index as each lever.
		int leverIndex = levers.IndexOf(alchemyLever);
		
		// Kill old sqeuence if necessary
		TweenUtils.KillSequence(_machineSequence, true, true);
		
		// Create new sequence
		_machineSequence = DOTween.Sequence();
		// Light fades in over 0.25s, holds until 1.0s, and is dark again by 1.25s.
		_machineSequence.Insert(0.0f, lights[leverIndex].DOFade(1, 0.25f).SetEase(Ease.OutCubic));
		_machineSequence.Insert(1.0f, lights[leverIndex].DOFade(0, 0.25f).SetEase(Ease.InCubic));
		_machineSequence.Play();
		
		// Play wave audio link and fade out old ones
		if (_waveAudioLink != null) {
			// Fade time 0 stops the previous wave at once, so only one wave plays.
			_waveAudioLink.FadeOut(0.0f);
		}
		// The lever's saved state selects which sound in the waves group plays.
		_waveAudioLink = Game.Session.Audio.Play(AudioCategory.SOUND, waves, alchemyLever.worldObject.playerData.state);
	}
	
	/// <summary>
	/// Unpausing happens only in OnMachineAnimationComplete, so this sequence has to reach
	/// completion.
	/// </summary>
	private void OnItemsReceived() {
		// Pause while animating
		_pauseLevel = Game.Session.Pause();
		
		// Play audio on each step
		_lightIndex = 0;
		
		// Copy inserted items, so they can be given back after fail
		_insertedItems = ListUtils.CopyList<ItemDefinition>(itemRecipient.receivedItemDefs);
		
		// Remove items from inventory immediately (so you can't hold down d-pad drop)
		for (int i = 0; i < Game.Session.Inventory.targetGiftSlotIndexes.Count; i++) {
			// Takes one item from each target gift slot.
			Game.Session.Player.RemoveInventoryItem(Game.Session.Inventory.targetGiftSlotIndexes[i], 1);
		}
		
		// Check for a successful alchemy recipe
		_alchemizedRecipeIndex = -1;
		for (int i = 0; i < recipes.Length; i++) {
			AlchemyMachineWBRecipe recipe = recipes[i];
			bool recipeIsCorrect = true;
			
			// First check item/wave counts
			if (itemRecipient.receivedItemDefs.Count != recipe.itemDefs.Length || levers.Count != recipe.waveSignature.Length) {
				recipeIsCorrect = false;
			}
			
			// Next check item types/wave lines
			if (recipeIsCorrect) {
				for (int j = 0; j < recipe.itemDefs.Length; j++) {
					// Contains is order-free and tests membership only, not how many times an item
					// was inserted.
					if (!itemRecipient.receivedItemDefs.Contains(recipe.itemDefs[j])) {
						recipeIsCorrect = false;
					}
				}
				for (int j = 0; j < recipe.waveSignature.Length; j++) {
					// The signature is ordered: lever j's state must equal waveSignature[j].
					if (levers[j].worldObject.playerData.state != recipe.waveSignature[j]) {
						recipeIsCorrect = false;
					}
				}
			}
			
			// If correct, and no earlier result still waits in the machine, stop checking
			if (recipeIsCorrect && _resultCollectable == null) {
				_alchemizedRecipeIndex = i;
				break;
			}
		}
		
		// If alchemy was successful, create new collectable for the resulting item
		if (_alchemizedRecipeIndex != -1) {
			AlchemizeItem(recipes[_alchemizedRecipeIndex].resultItemDefinition);
			
			// Make result collectable transparent, so it can be seen through fan and animated
			_resultCollectable.worldObject.spriteRenderer.color = _resultCollectable.worldObject.spriteRenderer.color.ColorAlpha(0);
		}
		
		// Kill old sqeuence if necessary
		TweenUtils.KillSequence(_machineSequence, true, true);
		
		// Create new sequence
		_machineSequence = DOTween.Sequence();
		_machineSequence.OnComplete(OnMachineAnimationComplete);
		// Timeline: lift goes down over 0-2s. Lights and waves come on at 2.5s, 4.5s and 6.5s,
		// with shaking from 2.5s to 8.5s. The lift rises and the result appears at 8.5s. Lights go
		// out at 11s, and the sequence ends at 12s.
		_machineSequence.Insert(0.0f, resultLift.transform.DOLocalMoveY(LIFT_Y_POS_DOWN, 2.0f).SetEase(Ease.InOutCubic));
		_machineSequence.Insert(2.5f, lights[0].DOFade(1, 0.5f).SetEase(Ease.OutCubic));
		_machineSequence.Insert(4.5f, lights[1].DOFade(1, 0.5f).SetEase(Ease.OutCubic));
		_machineSequence.Insert(6.5f, lights[2].DOFade(1, 0.5f).SetEase(Ease.OutCubic));
		// This moves the whole local position, so x and z are set to 0, not only y.
		_machineSequence.Insert(8.5f, resultLift.transform.DOLocalMove(new Vector3(0, LIFT_Y_POS_UP, 0), 2.0f).SetEase(Ease.InOutCubic));
		_machineSequence.Insert(11.0f, lights[0].DOFade(0, 0.5f).SetEase(Ease.InCubic));
		_machineSequence.Insert(11.0f, lights[1].DOFade(0, 0.5f).SetEase(Ease.InCubic));
		_machineSequence.Insert(11.0f, lights[2].DOFade(0, 0.5f).SetEase(Ease.InCubic));
		_machineSequence.Insert(11.5f, resultLift.transform.DOLocalMoveY(LIFT_Y_POS_UP, 0.5f).SetEase(Ease.Linear));
		_machineSequence.Insert(2.5f, resultLift.transform.DOShakePosition(6.0f, 0.025f, 100, 100.0f, false, false).SetEase(Ease.Linear));
		if (_alchemizedRecipeIndex != -1) _machineSequence.Insert(8.5f, _resultCollectable.worldObject.spriteRenderer.DOFade(1, 0.0f).SetEase(Ease.Linear));
		_machineSequence.InsertCallback(0.0f, PlayResultMoveSound);
		_machineSequence.InsertCallback(2.5f, PlayMachineRunningSound);
		_machineSequence.InsertCallback(8.5f, PlayResultMoveSound);
		_machineSequence.InsertCallback(8.5f, PlaySteamSound);
		// The three calls read levers[0..2] through _lightIndex. There must be at least three
		// levers and three lights.
		_machineSequence.InsertCallback(2.5f, PlayMachineAnimationWaveAudio);
		_machineSequence.InsertCallback(4.5f, PlayMachineAnimationWaveAudio);
		_machineSequence.InsertCallback(6.5f, PlayMachineAnimationWaveAudio);
		_machineSequence.InsertCallback(8.625f, InitMachineAnimationSteamEmitter);
		_machineSequence.Play();
	}
	
	private void PlayMachineAnimationWaveAudio() {
		if (_waveAudioLink != null) {
			_waveAudioLink.FadeOut(0.0f);
		}
		_waveAudioLink = Game.Session.Audio.Play(AudioCategory.SOUND, waves, levers[_lightIndex].worldObject.playerData.state);
		// Reset to 0 in OnItemsReceived before each run.
		_lightIndex++;
	}
	
	private void InitMachineAnimationSteamEmitter() {
		resultEmitter.Init(false);
	}
	
	
	//----------------------------------------------
	// After Effects
	//----------------------------------------------
	
	private void OnMachineAnimationComplete() {
		// Drop items back into player's inventory on fail
		if (_alchemizedRecipeIndex == -1) {
			for (int i = 0; i < _insertedItems.Count; i++) {
				Game.Session.Player.AddInventoryItem(_insertedItems[i], 1, false);
			}
		}
		_insertedItems.Clear();
		
		// Unpause after animation
		_pauseLevel = Game.Session.Unpause(_pauseLevel);
		
		if (_alchemizedRecipeIndex == -1) {
			// Trigger failure fanfare
			Game.Session.Cutscenes.StartCutscene(failureCutscene);
		} else {
			// Mark successful alchemy scene flag
			Game.Session.Player.SetSceneFlag(null, recipes[_alchemizedRecipeIndex].resultSceneFlag);
			
			// Optionally play cutscene
			if (recipes[_alchemizedRecipeIndex].resultCutscene != null) {
				Game.Session.Cutscenes.StartCutscene(recipes[_alchemizedRecipeIndex].resultCutscene);
			}
		}
		// Reset so a later run starts from "no match".
		_alchemizedRecipeIndex = -1;
	}
	
	
	//----------------------------------------------
	// Destructor / Sound Calls
	//----------------------------------------------
	
	protected override void Destructor() {
		// Sequence and sound are stopped before unsubscribing from every event source.
		TweenUtils.KillSequence(_machineSequence, false, true);
		if (_waveAudioLink != null) {
			_waveAudioLink.FadeOut(0.0f);
		}
		
		for (int i = 0; i < levers.Count; i++) {
			levers[i].AlchemyLeverPulledEvent -= OnAlchemyLeverPulled;
		}
		itemRecipient.ItemsReceivedEvent -= OnItemsReceived;
		if (_resultCollectable != null) {
			_resultCollectable.CollectEvent -= OnResultCollected;
		}
	}
	
	private void PlayResultMoveSound() {
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxResultMove, false);
	}
	
	private void PlayMachineRunningSound() {
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxMachineRunning, false);
	}
	
	private void PlaySteamSound() {
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxSteam, false);
	}
}
