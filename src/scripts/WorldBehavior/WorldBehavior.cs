/*
 * The base component for interactive world objects. Awake finds the sibling WorldObject, records
 * the scale, opens interaction, then runs the subclass OnAwake. Start subscribes to the
 * WorldObject's character events, runs OnStart, and can then disable itself. Events reach the
 * virtual hooks only while the component is enabled, and interactions also have to pass the
 * condition list. Named handlers in actionList run through ExecuteAction, which sets
 * executingAction until the handler clears it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Chooses whose interactions the condition list applies to; the rest skip it.
/// </summary>
public enum WorldBehaviorConditionsType
{
	ALL,
	PLAYER,
	CHARACTERS
}

public class WorldBehavior : MonoBehaviour
{
	#region Fields

	[HideInInspector] public WorldBehaviorConditionsType conditionsType;
	[HideInInspector] public bool orCheck;

	[HideInInspector] public bool autoDisable;
	[HideInInspector] public bool canInteract;

	public bool isExecutingAction { get { return executingAction; } }

	[HideInInspector] public WorldObject worldObject;
	
	[HideInInspector] public Vector3 origScale;

	protected bool executingAction;

	[HideInInspector] public List<GameCondition> conditions = new List<GameCondition>();

	protected Dictionary<string, System.Action> actionList = new Dictionary<string, System.Action>();

	#endregion
	
	#region Logic

	// Awake is called immediately after this object activates
	private void Awake()
	{
		// Set before OnAwake so subclasses can override it, as the warp pad does.
		canInteract = true;

		// Reference the world object component
		worldObject = GetComponent<WorldObject>();
		
		origScale = transform.localScale;

		OnAwake();
	}
	
	// Start is called when the object enabled for the first time
	private void Start()
	{
		// Linking waits for Start, after every Awake has run.
		LinkToWorldObject();
		// With autoDisable, the component turns off after OnStart and then ignores events and
		// actions while still linked.
		OnStart();

		// Auto-disable?
		if (autoDisable)
			enabled = false;
	}
	
	protected void LinkToWorldObject()
	{
		// Link the components
		worldObject.LinkWorldBehavior(this);
		worldObject.CharacterEnterEvent += CharacterEnter;
		worldObject.CharacterExitEvent += CharacterExit;
		worldObject.CharacterInteractEvent += CharacterInteract;
		worldObject.CharacterAltInteractEvent += CharacterAltInteract;
	}
	
	protected void UnlinkFromWorldObject()
	{
		worldObject.CharacterEnterEvent -= CharacterEnter;
		worldObject.CharacterExitEvent -= CharacterExit;
		worldObject.CharacterInteractEvent -= CharacterInteract;
		worldObject.CharacterAltInteractEvent -= CharacterAltInteract;
	}

	private void CharacterEnter(Character character)
	{
		if (!enabled)
			return;

		OnCharacterEnter(character);
	}

	private void CharacterExit(Character character)
	{
		if (!enabled)
			return;

		OnCharacterExit(character);
	}

	private void CharacterInteract(Character character)
	{
		if (!enabled)
			return;

		// Conditions gate interact and alt-interact only, not enter or exit.
		if (ConditionsAreMet(character))
			OnCharacterInteract(character);
	}
		
	private void CharacterAltInteract(Character character)
	{
		if (!enabled)
			return;

		if (ConditionsAreMet(character))
			OnCharacterAltInteract(character);
	}

	public void ExecuteAction(string actionName)
	{
		// While one action runs, others are ignored. A handler that never resets executingAction
		// blocks every later action.
		if (!enabled || executingAction)
			return;

		// An unknown name leaves the flag false and does nothing.
		if (actionList.ContainsKey(actionName))
		{
			executingAction = true;
			actionList[actionName]();
		}
		else
			executingAction = false;
	}

	private bool ConditionsAreMet(Character character)
	{
		// Passes without checking when the list is empty or the character is outside
		// conditionsType. For example, under PLAYER an NPC always passes.
		if (conditions.Count <= 0 ||
			(conditionsType == WorldBehaviorConditionsType.PLAYER && character != Game.Session.playerAvatar.character) ||
			(conditionsType == WorldBehaviorConditionsType.CHARACTERS && character == Game.Session.playerAvatar.character))
			return true;

		// Check conditions
		return Game.Session.Logic.IsConditionListMet(conditions, orCheck);
	}
		
	private void OnDestroy()
	{
		// Subclass cleanup runs before the event handlers are removed.
		Destructor();
		UnlinkFromWorldObject();
	}
	
	protected virtual void OnAwake() { }
	protected virtual void OnStart() { }

	protected virtual void OnCharacterEnter(Character character) { }
	protected virtual void OnCharacterExit(Character character) { }
	protected virtual void OnCharacterInteract(Character character) { }
	protected virtual void OnCharacterAltInteract(Character character) { }
	
	protected virtual void Destructor() { }
	
	#endregion
}
