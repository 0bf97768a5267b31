/*
 * Keeps one pig npc in a pen and lets the player swap a following pig into it. On the first load,
 * OnAwake saves initialPigIndex in secondaryState and sets state to 1. On each load, a
 * non-negative secondaryState picks the pig from pigPenLogic.npcPigs and places it here, facing
 * west or east by pigFlipped. OnCharacterEnter offers "Pen" or "Swap" only while a pig follows the
 * player. OnCharacterInteract stores the new index, puts the penned pig in the follow group,
 * reloads the scene so OnAwake runs again, and raises PigPenChangedEvent.
 */
using System;
using FullInspector;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PigPenWB : WorldBehavior {	
	public delegate void PigPenWBDelegate(PigPenWB pigPen);
	public event PigPenWBDelegate PigPenChangedEvent = null;
	private const string INTERACTION_NAME_PEN  = "Pen";
	private const string INTERACTION_NAME_SWAP = "Swap";
	private const string NPC_FLAG_MEANDER = "meander";

	public CharacterDefinition pigBoyDefinition;
	public CharacterDefinition pigGirlDefinition;

	public LocalState localState;
	public PigPenLogic pigPenLogic;

	public int initialPigIndex;
	public bool pigFlipped;

	private Npc _pigNpc;
	public Npc pigNpc
	{
		get { return _pigNpc; }
	}

	// Lifecycle

	protected override void OnAwake() {
		// Store initial npc index for scene refresh/customization
		if (worldObject.playerData.state == 0) {
			// State 0 means not yet set up; moving to state 1 keeps later loads from overwriting a
			// swapped-in index with initialPigIndex.
			worldObject.playerData.secondaryState = initialPigIndex;
			worldObject.playerData.UpdateState(1, transform.position);
		}
		
		// Pen - Spawn npc
		if (worldObject.playerData.secondaryState >= 0) {
			// secondaryState indexes pigPenLogic.npcPigs; a negative value leaves _pigNpc null, so
			// the pen offers "Pen" instead of "Swap".
			_pigNpc = pigPenLogic.npcPigs[worldObject.playerData.secondaryState];
			_pigNpc.transform.position = transform.position;
			_pigNpc.randomDirection = false;
			_pigNpc.spawnSpreadType = SpreadShapeType.NONE;
			if (pigFlipped) {
				_pigNpc.horizontalDirection = WorldDirection.WEST;
			} else {
				_pigNpc.horizontalDirection = WorldDirection.EAST;
			}
		}
	}
	
	protected override void OnStart() {
		if (_pigNpc != null) {
			// Clears the meander flag on the penned pig.
			_pigNpc.SetFlag(NPC_FLAG_MEANDER, false);
		}

	    // State 2 switches the pen off; OnCharacterEnter checks the same value, so it stays off
	    // when the player comes near.
	    if (worldObject.playerData.state == 2)
	    {
	        canInteract = false;
	    }
		
	}
		
	protected override void OnCharacterEnter(Character character) {
		// Either pig definition following is enough; state 2 blocks interaction even then.
		if ((Game.Session.Player.IsFollowCharacter(pigBoyDefinition) == false &&
		     Game.Session.Player.IsFollowCharacter(pigGirlDefinition) == false)
		    || worldObject.playerData.state == 2) {
			worldObject.interactionName = string.Empty;
			canInteract = false;
		}
		else {
			if (_pigNpc != null) {
				worldObject.interactionName = INTERACTION_NAME_SWAP;
			}
			else {
				worldObject.interactionName = INTERACTION_NAME_PEN;
			}
			canInteract = true;
		}
	}
	
	protected override void OnCharacterInteract(Character character) {
		if (Game.Session.Player.IsFollowCharacter(pigBoyDefinition) == false && 
		    Game.Session.Player.IsFollowCharacter(pigGirlDefinition) == false) {
			return;
		}
		
		// Clear prev npc
		pigPenLogic.ClearPigPen(localState.state);
		
		// Store new npc index for customization/refresh
		worldObject.playerData.secondaryState = localState.state;
		
		// Clear pig from follow
		character.FreezeMovement(false);
		Game.Session.Player.ClearFollowCharacters(true);
		
		// Add back to player group
		if (_pigNpc != null) {
			// The index of the pig leaving the pen goes into the global flag before it becomes the
			// follower.
			Game.Session.Player.SetGlobalFlag("nosepig_follow_flag", pigPenLogic.npcPigs.IndexOf(_pigNpc));
			Game.Session.Player.AddFollowCharacter(_pigNpc.character.definition);
		}
		// Reloading the current scene reruns OnAwake, which spawns the pig for the newly stored
		// secondaryState.
		Game.Session.World.TravelToScene(Game.Session.World.GetCurrentSceneName(), "*", false, true);
		
		if (PigPenChangedEvent != null) {
			PigPenChangedEvent(this);
		}
	}

	protected override void Destructor() {
	}
}
