/*
 * Each frame, unless paused, showing UI, traveling or frozen, this turns movement input into the
 * character's rigidbody velocity and clamps the position inside the world's abyss edges. It then
 * finds the nearest interactable world object, tracked through trigger enter and exit, and the
 * nearest character, rescanned by overlap each frame. Prompts go to whichever of the two is
 * closer. The Interact, AltInteract, Menu, Select and Start buttons go to that target, the
 * equipped tool, gifting or a UI screen. ClearNearbys empties both lists.
 */
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
public class PlayerAvatar : MonoBehaviour
{
	private const float INPUT_DEAD_ZONE = 0.2f;
	private const float NEARBY_CHARACTER_RADIUS = 0.75f;

	private const string PROMPT_LABEL_TALK = "TALK";
	private const string PROMPT_LABEL_GIFT = "GIFT";
	private const string PROMPT_LABEL_USE = "USE";

	public int moveDirectionLock; // 1 horizontal only, -1 vertical only, 0 free

	private Character _character;
	private bool _walking;
	private List<WorldObject> _nearbyWorldObjects = new List<WorldObject>();
	private List<Character> _nearbyCharacters = new List<Character>();

	// Properties
	public Character character
	{
		get { return _character; }
	}

	// Event handlers
	private void Awake()
	{
		_character = GetComponent<Character>();
	}

	private void Update()
	{
		// Blocked frames also stop the walk, so the character does not keep its last velocity
		// while a menu is open or a travel runs.
		if (Game.Session.paused || Game.Session.gameCanvas.uiActive || Game.Session.World.traveling || _character.movementFrozen)
		{
			StopWalking();
			return;
		}

		Walk();
		KeepInsideAbyssEdges();
		RefreshNearbyCharacters();

		WorldObject nearbyWorldObject = GetNearestWorldObject();
		Character nearbyCharacter = GetNearestCharacter();

		// A character only counts when no world object is closer
		if (nearbyWorldObject != null && nearbyCharacter != null)
		{
			// Ties go to the world object: equal distances fail this test and the character is
			// dropped.
			if (Vector2.Distance(transform.position, nearbyCharacter.transform.position) < Vector2.Distance(transform.position, nearbyWorldObject.transform.position))
			{
				nearbyWorldObject = null;
			}
			else
			{
				nearbyCharacter = null;
			}
		}

		bool canGift = nearbyCharacter != null && Game.Session.Player.HasGiftableInventoryItem();

		// Prompts
		if (nearbyWorldObject != null)
		{
			Game.Session.gameCanvas.statusContainer.ShowInputPrompts(nearbyWorldObject.interactionName, nearbyWorldObject.altInteractionName);
			Game.Session.gameCanvas.inventoryContainer.ShowInputTargetName(nearbyWorldObject.displayName);
		}
		else if (nearbyCharacter != null)
		{
			Game.Session.gameCanvas.statusContainer.ShowInputPrompts(PROMPT_LABEL_TALK, canGift ? PROMPT_LABEL_GIFT : null);
			Game.Session.gameCanvas.inventoryContainer.ShowInputTargetName(nearbyCharacter.definition != null ? nearbyCharacter.definition.characterName : null);
		}
		else if (_character.IsEquipped())
		{
			// With no target nearby, the use prompt shows only when something is equipped.
			Game.Session.gameCanvas.statusContainer.ShowInputPrompts(PROMPT_LABEL_USE);
		}

		// Actions
		if (Game.Input.GetButtonDown("Interact"))
		{
			// A world object without an interaction (a dig popper) leaves the tool usable
			if (nearbyWorldObject != null && !StringUtils.IsEmpty(nearbyWorldObject.interactionName))
			{
				nearbyWorldObject.CharacterInteract(_character);
			}
			else if (nearbyCharacter != null)
			{
				nearbyCharacter.PlayerInteract();
			}
			else
			{
				// Interact with no target, or with a nearest world object that has no interaction
				// name, falls through to the equipped item.
				_character.UseEquip();
			}
		}
		else if (Game.Input.GetButtonDown("AltInteract"))
		{
			// When a world object is nearest, AltInteract does nothing unless it has an alt
			// interaction; gifting is reached only when no world object was chosen.
			if (nearbyWorldObject != null)
			{
				if (!StringUtils.IsEmpty(nearbyWorldObject.altInteractionName))
				{
					nearbyWorldObject.CharacterInteract(_character, true);
				}
			}
			else if (canGift)
			{
				Game.Session.Inventory.SelectGiftsFor(nearbyCharacter);
			}
		}
		else if (Game.Input.GetButtonDown("Menu"))
		{
			Game.Session.gameCanvas.ActivateUi(UiMode.INVENTORY);
		}
		else if (Game.Input.GetButtonDown("Select"))
		{
			Game.Session.gameCanvas.ActivateUi(UiMode.BADGES);
		}
		else if (Game.Input.GetButtonDown("Start"))
		{
			Game.Session.gameCanvas.ActivateUi(UiMode.OPTIONS);
		}
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		WorldObject worldObject = other.GetComponent<WorldObject>();
		// The Contains check keeps each object listed once even when several of its triggers are
		// entered.
		if (worldObject != null && !_nearbyWorldObjects.Contains(worldObject))
		{
			_nearbyWorldObjects.Add(worldObject);
		}
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		WorldObject worldObject = other.GetComponent<WorldObject>();
		if (worldObject != null)
		{
			_nearbyWorldObjects.Remove(worldObject);
		}
	}

	// Movement
	private void Walk()
	{
		Vector2 input = new Vector2(Game.Input.GetAxis("Horizontal"), Game.Input.GetAxis("Vertical"));

		if (moveDirectionLock == 1)
		{
			input.y = 0.0f;
		}
		else if (moveDirectionLock == -1)
		{
			input.x = 0.0f;
		}

		// Dead zone: an input of (0.1, 0.15) has a magnitude of about 0.18, under 0.2, so the
		// character stops.
		if (input.magnitude < INPUT_DEAD_ZONE)
		{
			StopWalking();
			return;
		}

		if (input.magnitude > 1.0f)
		{
			// A full diagonal of (1, 1) has a magnitude of about 1.41 and is scaled down to 1, so
			// diagonals are not faster; weaker analog input keeps its partial speed.
			input.Normalize();
		}

		// A character without a definition moves at speed 1, and the speed is always multiplied by
		// movementSpeedScaler.
		float movementSpeed = _character.definition != null ? _character.definition.movementSpeed : 1.0f;
		_character.rigidBody.velocity = input * movementSpeed * _character.movementSpeedScaler;
		_character.FaceTowards((Vector2)transform.position + input, true, true, INPUT_DEAD_ZONE, INPUT_DEAD_ZONE);

		// The walk animation bool is set only on a change, not every frame.
		if (!_walking)
		{
			_walking = true;
			_character.AnimationBool("walk", true);
		}
	}

	private void StopWalking()
	{
		if (!_walking)
		{
			return;
		}

		_walking = false;
		_character.rigidBody.velocity = Vector2.zero;
		_character.AnimationBool("walk", false);
	}

	private void KeepInsideAbyssEdges()
	{
		World world = Game.Session.World.current;
		if (world == null)
		{
			return;
		}

		Vector3 position = transform.position;

		// Edges left at their defaults don't bound
		if (world.abyssEdgeWest < world.abyssEdgeEast)
		{
			// With west -10 and east 10, an x of 12 becomes 10.
			position.x = Mathf.Clamp(position.x, world.abyssEdgeWest, world.abyssEdgeEast);
		}

		if (world.abyssEdgeSouth < world.abyssEdgeNorth)
		{
			position.y = Mathf.Clamp(position.y, world.abyssEdgeSouth, world.abyssEdgeNorth);
		}

		transform.position = position;
	}

	// Nearby world objects and characters
	private void RefreshNearbyCharacters()
	{
		_nearbyCharacters.Clear();

		// Only the character physics layer is scanned, and the avatar's own character is skipped.
		Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, NEARBY_CHARACTER_RADIUS, 1 << World.CHARACTER_PHYS_LAYER);
		for (int i = 0; i < colliders.Length; i++)
		{
			Character nearbyCharacter = colliders[i].GetComponent<Character>();
			if (nearbyCharacter != null && nearbyCharacter != _character && !_nearbyCharacters.Contains(nearbyCharacter))
			{
				_nearbyCharacters.Add(nearbyCharacter);
			}
		}
	}

	private WorldObject GetNearestWorldObject()
	{
		// Entries destroyed while listed are pruned before the loop reads them.
		_nearbyWorldObjects.RemoveAll(worldObject => worldObject == null);

		WorldObject nearest = null;
		float nearestDistance = float.MaxValue;

		for (int i = 0; i < _nearbyWorldObjects.Count; i++)
		{
			WorldObject worldObject = _nearbyWorldObjects[i];
			// Inactive or non-interactable entries stay in the list and are only skipped, so they
			// can be chosen again later.
			if (!worldObject.gameObject.activeInHierarchy || !worldObject.canInteract || !worldObject.IsCharacterInTrigger(_character))
			{
				continue;
			}

			float distance = Vector2.Distance(transform.position, worldObject.transform.position);
			if (distance < nearestDistance)
			{
				nearest = worldObject;
				nearestDistance = distance;
			}
		}

		return nearest;
	}

	private Character GetNearestCharacter()
	{
		Character nearest = null;
		float nearestDistance = float.MaxValue;

		for (int i = 0; i < _nearbyCharacters.Count; i++)
		{
			float distance = Vector2.Distance(transform.position, _nearbyCharacters[i].transform.position);
			if (distance < nearestDistance)
			{
				nearest = _nearbyCharacters[i];
				nearestDistance = distance;
			}
		}

		return nearest;
	}

	/// <summary>
	/// The next Update rebuilds the character list, but a world object comes back only on a new
	/// trigger enter.
	/// </summary>
	public void ClearNearbys()
	{
		_nearbyWorldObjects.Clear();
		_nearbyCharacters.Clear();
	}
}
