using UnityEngine;
using System;


/// <summary>
/// Enterable building. It plays the enter and exit animations through buildingAnimation, and it
/// sends the player to destinationSceneName/destinationTargetName. At most one character uses it at
/// a time.
/// </summary>
public class BuildingWB : WorldBehavior {
	private const string ACTION_NAME_OPEN_DOOR = "open_door";

	public delegate void BuildingWBDelegate(BuildingWB building);
	public event BuildingWBDelegate BuildingEnterEvent;
	public event BuildingWBDelegate BuildingExitedEvent;

	public string					destinationSceneName;
	public string					destinationTargetName;
	public bool						fadeBgMusic;
	public string					displayNameOverwrite;
	public bool						musicDelayer;

	public ItemRecipientWB			itemRecipient;
	public Cutscene					itemsReceivedCutscene;
	
	public BuildingWBAni			buildingAnimation;	//BuildingWBAni should always exist, but is only assigned to buildings that have implemented the class yet.

	private ObscurantWB				_obscurantWB;
	private string					_origAltInteractionName;

	private Character				_character;

	private float					_fadeDuration;		//fadeDuration may be overwritten via the fadeDuration property.
	private float					_travelDelay;		//travelDelay may be overwritten via the travelDelay property.
	
	//===========================================
	// Properties
	//===========================================
	public Character character {
		get { return _character; }
	}

	public float fadeDuration {
		set { _fadeDuration = value; }
	}

	public float travelDelay {
		set { _travelDelay = value; }
	}


	//===========================================
	// MonoBehaviour Functions
	//===========================================
	protected override void OnAwake() {
		//A building whose BuildingWBAni is not assigned uses its own, or opens without an animation.
		if(buildingAnimation==null) {
			buildingAnimation = GetComponent<BuildingWBAni>();
		}
		if(buildingAnimation==null) {
			// This fallback leaves buildingAnimation always assigned, and the rest of the class
			// calls it without null checks.
			buildingAnimation = gameObject.AddComponent<BuildingWBAniNone>();
		}
	}

	protected override void OnStart() {
		actionList.Add(ACTION_NAME_OPEN_DOOR, new Action(OpenDoor));
		
		_obscurantWB = worldObject.GetComponent<ObscurantWB>();

		if(itemRecipient!=null) {
			itemRecipient.ItemsReceivedEvent += OnItemsReceived;
		}

		if(!StringUtils.IsEmpty(displayNameOverwrite)) {
			worldObject.displayName = displayNameOverwrite;
		}

		// Captured before Refresh, which may clear altInteractionName; later Refresh calls restore
		// from this copy.
		_origAltInteractionName = worldObject.altInteractionName;
		Refresh();
	}

	public void Refresh() {
		// The item-giving interaction is offered only while the state is still default and the
		// recipient's conditions are met.
		if(itemRecipient!=null && worldObject.playerData.state==WBP.DEFAULT && Game.Session.Logic.IsConditionListMet(itemRecipient.conditions,false)) {
			worldObject.altInteractionName = _origAltInteractionName;
		} else {
			worldObject.altInteractionName = null;
		}
	}


	//===========================================
	// BuildingWB Functions
	//===========================================
	protected override void OnCharacterInteract(Character character) {
		//Don't do anything if one character has already begun the entering sequence. This is possible despite the WorldObject exit request canceling check.
		if(_character!=null) {
			return;
		}

		// Locked until the animation completes. After the player enters, nothing here unlocks it,
		// because the scene changes.
		canInteract = false;
		_character = character;
		_character.FaceTowards(transform.position, true, true);
		_character.FreezeMovement(false);

		if(_character==Game.Session.playerAvatar.character) {
			// The player's collider stays a trigger for the animation; on exit it is restored at
			// the halfway point.
			_character.circleCollider.isTrigger = true;
		}

		if(_obscurantWB!=null) {
			_obscurantWB.unobscureable = false;
		}

		// Raised before the animation starts, so listeners can still change the destination that
		// OnEnterAnimationComplete reads.
		if(BuildingEnterEvent!=null) {
			BuildingEnterEvent(this);
		}
		
		// Handlers are added for each use and removed on completion, so repeated entries never
		// stack callbacks.
		buildingAnimation.AnimationHalfCompleteEvent += OnEnterAnimationHalfComplete;
		buildingAnimation.AnimationCompleteEvent += OnEnterAnimationComplete;
		buildingAnimation.Enter();
	}

	private void OnEnterAnimationHalfComplete() {
	}

	private void OnEnterAnimationComplete() {
		buildingAnimation.AnimationHalfCompleteEvent -= OnEnterAnimationHalfComplete;
		buildingAnimation.AnimationCompleteEvent -= OnEnterAnimationComplete;

		//Everything in this function relates to who the character was who entered this building.
		if(_character==Game.Session.playerAvatar.character) {
			// For the player, _character and canInteract are left set; the scene travel takes
			// over.
			Game.Session.World.TravelToScene(destinationSceneName, destinationTargetName, fadeBgMusic, true, _fadeDuration, _travelDelay);
		} else {
			if(_obscurantWB!=null) {
				_obscurantWB.unobscureable = true;
			}
			
			_character = null;
			canInteract = true;
		}
	}

	public void CharacterExit(Character character) {
		//Don't do anything if one character has already begun the exiting sequence. Extremely unlikely with crowds of three characters.
		if(_character!=null) {
			return;
		}
		
		canInteract = false;
		_character = character;
		_character.FreezeMovement(false);
		_character.SetVerticalDirection(WorldDirection.SOUTH);
		_character.SetHorizontalDirection(WorldDirection.EAST, true);

		if(_character==Game.Session.playerAvatar.character) {
			_character.circleCollider.isTrigger = true;
		}

		if(_obscurantWB!=null) {
			_obscurantWB.unobscureable = false;
		}

		buildingAnimation.AnimationHalfCompleteEvent += OnExitAnimationHalfComplete;
		buildingAnimation.AnimationCompleteEvent += OnExitAnimationComplete;
		buildingAnimation.Exit();
	}

	private void OnExitAnimationHalfComplete() {
		//Everything in this function relates to who the character was who entered this building.
		if(_character==Game.Session.playerAvatar.character) {
			_character.circleCollider.isTrigger = false;
		}

		// At the halfway point the character is placed back in this object's trigger.
		worldObject.PutCharacterInTrigger(_character);
	}

	private void OnExitAnimationComplete() {
		buildingAnimation.AnimationHalfCompleteEvent -= OnExitAnimationHalfComplete;
		buildingAnimation.AnimationCompleteEvent -= OnExitAnimationComplete;

		// Unfreeze before clearing _character, since it is the only reference to who exited.
		_character.UnfreezeMovement();

		if(_obscurantWB!=null) {
			_obscurantWB.unobscureable = true;
		}
		
		_character = null;
		canInteract = true;

		if(musicDelayer) {
			Game.Session.World.PlayDelayedBackgroundMusic();
		}

		if(BuildingExitedEvent!=null) {
			BuildingExitedEvent(this);
		}
	}

	//This would ideally be invoked within BuildingWBAni, and not the controlling BuildingWB.
	//But it's simpler for the sake of balance.
	public void OpenDoor() {
		//If the door is already open, do nothing.
		if(buildingAnimation.isOpen) {
			// The action must still be marked finished, or the action list would wait on it.
			executingAction = false;
			return;
		}

		canInteract = false;

		// Listens for half-complete because the doors are open at that point. In
		// BuildingWBAniDualDoorSwing, with no character the enter animation never signals
		// complete.
		buildingAnimation.AnimationHalfCompleteEvent += OnDoorOpenAnimationComplete;
		// noAmbSound is true only for the duration of the Enter call.
		buildingAnimation.noAmbSound = true;
		buildingAnimation.Enter(); //Yes, "Enter". Because this function is based on entering animations.
		buildingAnimation.noAmbSound = false;
	}

	private void OnDoorOpenAnimationComplete() {			
		buildingAnimation.AnimationHalfCompleteEvent -= OnDoorOpenAnimationComplete;
		canInteract = true;
		executingAction = false;
	}

	private void OnItemsReceived() {
		//Return from function if the player data state is anything but 0.
		if(worldObject.playerData.state!=WBP.DEFAULT) {
			// This guard, with the state change below, makes the cutscene run at most once.
			return;
		}

		// State 1 marks the items as received, and Refresh then removes the alternative
		// interaction.
		worldObject.playerData.UpdateState(1, Vector2.zero);
		Refresh();
		
		if(itemsReceivedCutscene!=null) {
			Game.Session.Cutscenes.StartCutscene(itemsReceivedCutscene);
		}
	}


	//===========================================
	// Character Spawning
	//===========================================
	public Vector3 GetSpawnPosition(bool secondary = false) {
		//Characters should appear just in front of the door.
		Vector3 spawnPosition = transform.position + Vector3.down * 0.25f;

		if(secondary) {
			spawnPosition += new Vector3(-0.5f, -0.25f, 0f);
		}

		return spawnPosition;
	}


	//===========================================
	// Destruction
	//===========================================
	protected override void Destructor() {
		if(itemRecipient!=null) {
			itemRecipient.ItemsReceivedEvent -= OnItemsReceived;
		}
	}
}
