/*
 * Evaluates data-driven game conditions against the current session and runs lists of game actions
 * when those conditions hold. Entry points take a GameConditionsActions entry or a list of them;
 * each entry's conditions go through IsConditionListMet, which calls IsConditionMet for each one,
 * and on success PerformActionList dispatches each chosen GameAction through PerformAction. The
 * class keeps no state of its own; every check and effect reads or writes the shared Game.Session
 * objects (player data, world, characters, clock, audio).
 */
using UnityEngine;
using System.Collections.Generic;

public class LogicManager  {

	/// <summary>
	/// Walks the entries in order and runs the actions of each entry whose conditions pass. By
	/// default it stops after the first match; with all set to true it keeps going, and because an
	/// entry's actions run before the next entry is checked, those actions can change the result of
	/// later checks. Returns true if any entry ran, so an empty list gives false.
	/// </summary>
	public bool ExecuteConditionsActionsList (List<GameConditionsActions> conditionsActionsList, bool all = false) {
		bool executed = false;
		for (int i = 0; i < conditionsActionsList.Count; i++) {
			bool conditionsMet = IsConditionListMet (conditionsActionsList[i].conditions, conditionsActionsList[i].orCheck);
			if (conditionsMet) {
				PerformActionList (conditionsActionsList[i].actions, conditionsActionsList[i].singleRandom, conditionsActionsList[i].randomCycleFlag);
				executed = true;
				
				if (all == false) {
					return executed;
				}
			}
		}
		
		return executed;
	}
	
	/// <summary>
	/// Returns the condition result rather than whether any action did something, so callers can
	/// tell a passed check even when the action list is empty.
	/// </summary>
	public bool ExecuteConditionsActions (GameConditionsActions conditionsActions) {
		bool conditionsMet = IsConditionListMet (conditionsActions.conditions, conditionsActions.orCheck);
		
		if (conditionsMet) {
			PerformActionList (conditionsActions.actions, conditionsActions.singleRandom, conditionsActions.randomCycleFlag);
		}
		
		return conditionsMet;
	}
	
	/// <summary>
	/// Every condition is evaluated, with no early exit, and the passes are counted. In AND mode
	/// all must pass, so an empty list passes (0 == 0); in OR mode at least one must pass, so an
	/// empty list fails. Example: 3 conditions with 2 met is false in AND mode and true in OR mode.
	/// </summary>
	public bool IsConditionListMet (List<GameCondition> conditions, bool orCheck = false) {
		int conditionsMet = 0;
		for (int j = 0; j < conditions.Count; j++) {
			if (IsConditionMet(conditions[j])) {
				conditionsMet += 1;
			}
		}
		
		if ((orCheck == false && conditions.Count == conditionsMet) || (orCheck == true && conditionsMet > 0)) {
			return true;
		} 
		
		return false;
	}
	
	public bool IsConditionMet (GameCondition condition) {
		bool conditionMet = false;
		
		// When a uniqueId is attached, its uId replaces stringValue as the key for the cutscene
		// and world-object lookups below; the other cases still read stringValue directly.
		string otherStringValue = condition.stringValue;
		if (condition.uniqueId != null) {
			otherStringValue = condition.uniqueId.uId;
		}
		// A type with no case here leaves conditionMet false, which the inverse flag at the end
		// then turns into true.
		switch (condition.type) {
			case GameConditionType.NONE:
				conditionMet = true;
				break;
			case GameConditionType.CLOCKTIME:
				conditionMet = MathUtils.CompareNumbers (condition.comparison, Game.Session.Player.clockMinutesElapsed, condition.intValue);
				break;
			case GameConditionType.IN_SCENE:
				// Retroactive means the scene has ever been visited; otherwise only the scene
				// loaded right now counts.
				if (condition.retroactive) {
					conditionMet = Game.Session.Player.HasVisitedScene(condition.stringValue);
				}
				else {
					conditionMet = condition.stringValue == Game.Session.World.GetCurrentSceneName();
				}
				break;
			case GameConditionType.SCENE_FLAG:
				conditionMet = Game.Session.Player.IsSceneFlagSet(condition.stringValue, condition.flagName);
				break;
			case GameConditionType.CUTSCENE_COMPLETE:
				conditionMet = Game.Session.Player.cutscenesComplete.Contains(otherStringValue);
				break;
			case GameConditionType.WORLDOBJECT_STATE:
				if (Game.Session.Player.worldObjects.ContainsKey(otherStringValue)) {
					conditionMet = MathUtils.CompareNumbers (condition.comparison, Game.Session.Player.worldObjects[otherStringValue].state, condition.intValue);
				} else {
					conditionMet = MathUtils.CompareNumbers (condition.comparison, 0f, condition.intValue);
				}
				break;
			case GameConditionType.ITEM_IN_INVENTORY:
				// Retroactive checks compare the total ever added from the inventory history, so
				// items used or removed since still count; a missing history entry counts as 0.
				// The non-retroactive branch compares the current count instead.
				if (condition.retroactive) {
					if (Game.Session.Player.inventoryHistory.ContainsKey(condition.itemDefinition)) {
						conditionMet = MathUtils.CompareNumbers (condition.comparison, Game.Session.Player.inventoryHistory[condition.itemDefinition].totalAdded, condition.intValue);
					} else {
						conditionMet = MathUtils.CompareNumbers (condition.comparison, 0f, condition.intValue);
					}
				} else {
					conditionMet = MathUtils.CompareNumbers (condition.comparison, Game.Session.Player.GetInventoryItemCount(condition.itemDefinition), condition.intValue);
				}
				break;
			case GameConditionType.ITEM_GIFTED:
				List<ItemDefinition> giftItemDefinitions = Game.Session.Player.GetInventoryItemsBySlotIndexes(Game.Session.Inventory.targetGiftSlotIndexes);
				// && binds tighter than ||, so this reads (any gift slot filled and no item
				// required) or (the required item is among the gift items).
				conditionMet = (giftItemDefinitions.Count > 0 && condition.itemDefinition == null || giftItemDefinitions.Contains(condition.itemDefinition));
			break;	
			case GameConditionType.ITEM_GIFT_COUNT:
				conditionMet = MathUtils.CompareNumbers (condition.comparison, Game.Session.Player.GetInventoryItemsBySlotIndexes(Game.Session.Inventory.targetGiftSlotIndexes).Count, condition.intValue);
				break;
			case GameConditionType.NPC_FLAG:
				conditionMet = condition.npc.IsFlagSet(condition.stringValue);
				break;	
			case GameConditionType.BEHAVIOR_ITEM:	
				// With an item set, the player's current behavior item must be exactly that item;
				// with none set, holding any behavior item passes.
				conditionMet = (condition.itemDefinition != null && condition.itemDefinition == Game.Session.playerAvatar.character.behaviorItem || condition.itemDefinition == null && Game.Session.playerAvatar.character.behaviorItem != null);
				break;
			case GameConditionType.LOCAL_STATE:
				// A directly referenced LocalState is preferred; otherwise the component is looked
				// up on the scene object named by stringValue.
				LocalState localState = (condition.localState != null ? condition.localState : GameObject.Find (condition.stringValue).GetComponent<LocalState>());
				conditionMet = MathUtils.CompareNumbers (condition.comparison, localState.state, condition.intValue);
				break;
			case GameConditionType.WORLDOBJECT_SECONDARY_STATE:
				if (Game.Session.Player.worldObjects.ContainsKey(otherStringValue)) {
					conditionMet = MathUtils.CompareNumbers (condition.comparison, Game.Session.Player.worldObjects[otherStringValue].secondaryState, condition.intValue);
				} else {
					// A missing world-object record is compared as secondary state -1, unlike the
					// primary state above, which uses 0.
					conditionMet = MathUtils.CompareNumbers (condition.comparison, -1, condition.intValue);
				}
				break;	
			case GameConditionType.DAY_MINS_ELAPSED:
				conditionMet = MathUtils.CompareNumbers(condition.comparison, Game.Session.Clock.DayMinutesElapsed(), condition.intValue);
				break;	
			case GameConditionType.DAY_HOURS_ELAPSED:
				conditionMet = MathUtils.CompareNumbers(condition.comparison, Game.Session.Clock.MilitaryHour(), condition.intValue);
				break;	
			case GameConditionType.CHARACTER_FOLLOWING:
				// A null character definition turns this into "anyone is following the player".
				if (condition.characterDefinition != null){
					conditionMet = Game.Session.Player.followCharacterDefinitions.Contains(condition.characterDefinition);
				} else {
					conditionMet = Game.Session.Player.followCharacterDefinitions.Count > 0;
				}
				break;
			case GameConditionType.GLOBAL_FLAG:
				conditionMet = MathUtils.CompareNumbers(condition.comparison, Game.Session.Player.GetGlobalFlag(condition.flagName), condition.intValue);		
				break;
			case GameConditionType.HOLDING_LIFTABLE:
				if (condition.liftableDefinition != null){
					conditionMet = Game.Session.playerAvatar.character.liftable != null && Game.Session.playerAvatar.character.liftable.definition == condition.liftableDefinition;
				} else {
					conditionMet = Game.Session.playerAvatar.character.liftable != null;
				}
				break;
			case GameConditionType.HAS_BADGE:
				// Passes only when a badge record is returned and it is fully earned; a record
				// that exists but is not fully earned fails.
				BadgePlayerData badgePlayerData = Game.Session.Player.GetBadgePlayerData (condition.badgeDefinition, true);
				if (badgePlayerData != null && badgePlayerData.fullyEarned) {
					conditionMet = true;
				} else {
					conditionMet = false;
				}
				break;
			case GameConditionType.BADGE_COUNT:
				// boolValue picks the total badge count; otherwise only badges of badgeType are
				// counted.
				if (condition.boolValue) {
					conditionMet = MathUtils.CompareNumbers (condition.comparison, Game.Session.Player.GetTotalBadgeCount(), condition.intValue);
				} else {
					conditionMet = MathUtils.CompareNumbers (condition.comparison, Game.Session.Player.GetBadgeCountOfType(condition.badgeType), condition.intValue);
				}
				break;
			case GameConditionType.PLAYER_BEHIND_CHARACTER:
				// True when the player's y position is greater than the named character's.
				conditionMet = Game.Session.playerAvatar.character.transform.position.y  > Game.Session.Characters.GetCharacter (condition.characterDefinition).transform.position.y;
				break;			
		}
		
		// Inversion is applied after the type check, so every condition type, including NONE, can
		// be negated.
		if (condition.inverse) {
			conditionMet = !conditionMet;	
		}
		
		return conditionMet;
	}
	
	/// <summary>
	/// Without singleRandom every action runs in list order. With singleRandom exactly one action
	/// runs, and an empty list does nothing.
	/// </summary>
	public void PerformActionList (List<GameAction> actions, bool singleRandom = false, string randomCycleFlag = null) {
		if (singleRandom == false) {
			for (int i = 0; i < actions.Count; i++) {
				PerformAction (actions[i]);
			}
		} else {
			if (actions.Count > 0) {
				if (StringUtils.IsEmpty(randomCycleFlag) == false) {
					// With a cycle flag the choice is not random: the stored global flag is
					// advanced by one, passed through MathUtils.Wrap with bounds 0 and Count-1,
					// stored, and then read back as the index. The flag therefore records which
					// action ran last, and the next call picks up from that value.
					Game.Session.Player.SetGlobalFlag (randomCycleFlag, MathUtils.Wrap(Game.Session.Player.GetGlobalFlag(randomCycleFlag)+1, 0, actions.Count-1));
					PerformAction (actions[Game.Session.Player.GetGlobalFlag(randomCycleFlag)]);
				} else {
					// Unity's integer Random.Range excludes the upper bound, so this picks an
					// index from 0 to Count-1.
					PerformAction (actions[UnityEngine.Random.Range (0,actions.Count)]);
				}
			}
		}
	}
	
	public void PerformAction (GameAction action) {
		switch (action.type) {
			case GameActionType.NONE:
				break;
			case GameActionType.DIALOG_LINES:
				Game.Session.Dialog.PlayLines (action.leftCharacterDefinition, action.intValue, action.rightCharacterDefinition, action.intValue2, action.dialogLines);
				break;	
			case GameActionType.CUTSCENE_START:
				Game.Session.Cutscenes.StartCutscene (action.cutscene);
				break;
			case GameActionType.SET_SCENE_FLAG:
				Game.Session.Player.SetSceneFlag (action.stringValue, action.flagName);
				break;
			case GameActionType.ADD_INVENTORY_ITEM:
				Game.Session.Player.AddInventoryItem (action.itemDefinition, action.intValue, action.boolValue);
				break;	
			case GameActionType.REMOVE_INVENTORY_ITEM:
				Game.Session.Player.RemoveInventoryItem(action.itemDefinition, action.intValue);
				break;
			case GameActionType.CHARACTER_FOLLOW:
				// A direct NPC reference takes priority over leftCharacterDefinition. The follower
				// is recorded in the player's follow list only when the character being followed
				// is the player's own avatar.
				if (action.npc != null) {
					action.npc.character.followCharacter = Game.Session.Characters.GetCharacter (action.rightCharacterDefinition);
					if (action.rightCharacterDefinition == Game.Session.playerAvatar.character.definition) {
						Game.Session.Player.AddFollowCharacter(action.npc.character.definition);
					}
				} else {
					Game.Session.Characters.GetCharacter (action.leftCharacterDefinition).followCharacter = Game.Session.Characters.GetCharacter (action.rightCharacterDefinition);
					if (action.rightCharacterDefinition == Game.Session.playerAvatar.character.definition) {
						Game.Session.Player.AddFollowCharacter(action.leftCharacterDefinition);
					}
				}
				break;	
			case GameActionType.CHARACTER_UNFOLLOW:
				if (action.npc != null) {
					// Clearing followCharacter and removing the follow record happen together so
					// the live character and the saved follow list stay in step.
					action.npc.character.followCharacter = null;
					Game.Session.Player.RemoveFollowCharacter(action.npc.character.definition, false);
				} else {
					Game.Session.Characters.GetCharacter (action.leftCharacterDefinition).followCharacter = null;
					Game.Session.Player.RemoveFollowCharacter(action.leftCharacterDefinition, false);
				}
				break;
			case GameActionType.NPC_FLAG:
				action.npc.SetFlag (action.stringValue, action.boolValue);
				break;
			case GameActionType.BEHAVIOR_TOGGLE:
				action.monoBehaviour.enabled = action.boolValue;
				break;
			case GameActionType.SET_WORLD_OBJECT_STATE:
				action.worldObject.playerData.UpdateState (action.intValue);
				break;
			case GameActionType.SET_LOCAL_STATE:
				LocalState localState = (action.localState != null ? action.localState : GameObject.Find (action.stringValue).GetComponent<LocalState>());
				localState.state = action.intValue;
				break;
			case GameActionType.LOAD_SCENE:
				// While the game is paused or a scene change is already in progress, the action is
				// stored on the world instead of being run now.
				if (Game.Session.paused || Game.Session.World.traveling) {
					Game.Session.World.reloadSceneGameAction = action;
				}
				else {
					// boolValue drops all followers before leaving the scene.
					if (action.boolValue) {
						Game.Session.Player.ClearFollowCharacters(true);
					}
					// An empty scene name reloads the current scene, and an empty second string
					// falls back to "*" as the target passed to TravelToScene.
					Game.Session.World.TravelToScene (StringUtils.IsEmpty(action.stringValue) ? Game.Session.World.GetCurrentSceneName() : action.stringValue, StringUtils.IsEmpty(action.stringValue2) ? "*" : action.stringValue2, action.boolValue2, true, action.floatValue, action.floatValue2, action.intValue, action.audioClipVolPit);
				}
				break;
			case GameActionType.SET_GLOBAL_FLAG:
				Game.Session.Player.SetGlobalFlag (action.stringValue, action.intValue);
				break;
			case GameActionType.CHARACTER_ANIM_BOOL:
				if (action.npc != null) {
					action.npc.character.AnimationBool (action.stringValue, action.boolValue, action.stringValue2);
				} else {
					Game.Session.Characters.GetCharacter (action.leftCharacterDefinition).AnimationBool (action.stringValue, action.boolValue, action.stringValue2);
				}
				break;
			case GameActionType.CHARACTER_ANIM_TRIGGER:
				if (action.npc != null) {
					action.npc.character.AnimationTrigger (action.stringValue, true, false);
				} else {
					Game.Session.Characters.GetCharacter (action.leftCharacterDefinition).AnimationTrigger (action.stringValue, true, false);
				}
				break;
			case GameActionType.ACTIVATE_NPC:
				action.npc.Activate (action.boolValue);
				break;
			case GameActionType.UNSET_SCENE_FLAG:
				Game.Session.Player.UnsetSceneFlag (action.stringValue, action.flagName);
				break;
			case GameActionType.REPOSITION_NPC:
				MeanderAI meanderAI = action.npc.GetComponent<MeanderAI>();
				if (meanderAI != null) {
					// The meander offset is taken from the old position, so it has to be computed
					// before the position is overwritten on the next line.
					meanderAI.spreadOffset = action.npc.transform.position - new Vector3(action.floatValue,action.floatValue2,0);
				}
				action.npc.transform.position = new Vector3(action.floatValue,action.floatValue2,0);
				// boolValue flips the NPC's current randomDirection rather than setting it to a
				// fixed value.
				if (action.boolValue) {
					action.npc.randomDirection = !action.npc.randomDirection;
				}
				// The spread shape is cleared after the move.
				action.npc.spawnSpreadType = SpreadShapeType.NONE;
				break;
			case GameActionType.EARN_BADGE:
				Game.Session.Player.EarnBadge (action.badgeDefinition, action.boolValue, action.intValue);
				break;
			case GameActionType.SPAWN_WORLDOBJECT:
				WorldObject worldObjectInstance = MonoBehaviour.Instantiate (action.worldObject);
				// The new instance is parented under the current world's worldObjects container.
				worldObjectInstance.transform.SetParent (Game.Session.World.current.worldObjects.transform);	
				break;
			case GameActionType.REPOSITION_WORLDOBJECT:
				if (action.leftCharacterDefinition != null) {
					action.worldObject.transform.position = Game.Session.Characters.GetCharacter (action.leftCharacterDefinition).transform.position;
				} else {
					action.worldObject.transform.position = new Vector3(action.floatValue,action.floatValue2,0);
				}
				break;		
			case GameActionType.DESTROY_COLLECTABLE:
				// Every collectable in the loaded scene that holds the action's item is removed,
				// not just the first one found.
				CollectableWB[] collectables = MonoBehaviour.FindObjectsOfType<CollectableWB>();
				for (int i = 0; i < collectables.Length; i++) {
					if (collectables[i].itemDefinition == action.itemDefinition) {
						// Each match has its saved state set to -1 at its position and its litter
						// record removed before its GameObject is destroyed, so the save data
						// changes along with the scene.
						collectables[i].worldObject.playerData.UpdateState (-1, collectables[i].worldObject.transform.position);
						Game.Session.Player.DestroySceneLitter(collectables[i].worldObject.litterId);
						MonoBehaviour.Destroy (collectables[i].gameObject);
					}
				}
				break;		
			case GameActionType.SET_HOT_STRING:
				Game.Session.Localization.hotString = action.stringValue;
				break;
			case GameActionType.PLAY_SFX:
				Game.Session.Audio.Play (AudioCategory.SOUND, action.audioClip);
				break;
			case GameActionType.PLAY_SFX_VOLPIT:
				Game.Session.Audio.Play (AudioCategory.SOUND, action.audioClipVolPit);
				break;
		}
	}
}
