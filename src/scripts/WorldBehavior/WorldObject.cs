/*
 * Base component for objects in the world. It sorts its sprite by position, tilts itself, tracks
 * the characters inside its trigger and passes interactions on as events. An object nested under
 * another world object records the topmost world-object ancestor as rootParent and sorts after it
 * by childSortIndex. Linked world behaviors decide canInteract. Saved state is fetched on first
 * use from the player manager by unique id.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldObject : MonoBehaviour
{
	#region Fields

	public delegate void WorldObjectDelegate(Character character);

	public event WorldObjectDelegate CharacterEnterEvent;
	public event WorldObjectDelegate CharacterExitEvent;
	public event WorldObjectDelegate CharacterInteractEvent;
	public event WorldObjectDelegate CharacterAltInteractEvent;

	public string displayName;
	public string interactionName;
	public string altInteractionName;

	public SpriteRenderer spriteRenderer;
	public int childSortIndex;
	public bool shouldForceRotation; // Children keep their parent's rotation unless forced
	public bool underLayer; // Lies flat on an under layer, never rotated

	/// <summary>
	/// Recomputed from position on every LateUpdate unless sortOrderLocked is set; a locked value
	/// is kept and still pushed to the renderer.
	/// </summary>
	[HideInInspector] public int sortOrder;
	[HideInInspector] public bool sortOrderLocked;
	[HideInInspector] public int litterId = -1;
	[HideInInspector] public float defaultAlpha = 1.0f;
	[HideInInspector] public bool isChild;
	[HideInInspector] public WorldObject rootParent;

	private WorldObjectPlayerData _playerData;
	private List<WorldBehavior> _worldBehaviors = new List<WorldBehavior>();
	private List<Character> _charactersInTrigger = new List<Character>();

	#endregion

	#region Properties

	// Saved state, kept in the player's world objects by unique id (unsaved if the object has none)
	public WorldObjectPlayerData playerData
	{
		get
		{
			// Cached on first access. Without a UniqueId holding a non-empty id, the data is a new
			// object that is not stored with the player.
			if (_playerData == null)
			{
				UniqueId uniqueId = GetComponent<UniqueId>();
				_playerData = (uniqueId != null && !StringUtils.IsEmpty(uniqueId.uId)) ? Game.Session.Player.GetWorldObjectPlayerDataByString(uniqueId.uId) : new WorldObjectPlayerData();
			}
			return _playerData;
		}
	}

	// Interactable while every active linked behavior allows it
	public bool canInteract
	{
		get
		{
			// Example: A is enabled and allows interaction, B is disabled, C is null, so the
			// result is true. With nothing linked, or nothing enabled, the result is false.
			bool linked = false;
			for (int i = 0; i < _worldBehaviors.Count; i++)
			{
				if (_worldBehaviors[i] == null || !_worldBehaviors[i].enabled)
					continue;
				if (!_worldBehaviors[i].canInteract)
					return false;
				linked = true;
			}
			return linked;
		}
	}

	#endregion

	#region Logic

	private void Awake()
	{
		if (spriteRenderer == null)
			spriteRenderer = GetComponent<SpriteRenderer>();
		// Records the sprite's starting alpha as defaultAlpha.
		if (spriteRenderer != null)
			defaultAlpha = spriteRenderer.color.a;

		// Nested under another world object?
		rootParent = GetRoot();
		// isChild is true when any ancestor transform carries a WorldObject.
		isChild = rootParent != this;
	}

	private void Start()
	{
		RefreshRotation(false);
		// Applies the tilt and sort order once before the first LateUpdate.
		RefreshSortingOrder();
	}

	private void LateUpdate()
	{
		RefreshSortingOrder();
	}

	private WorldObject GetRoot()
	{
		// GetComponentInParent starts at the parent transform itself. The recursion keeps climbing
		// until no world object is found above, and that last one is the root.
		WorldObject parent = transform.parent != null ? transform.parent.GetComponentInParent<WorldObject>() : null;
		return parent != null ? parent.GetRoot() : this;
	}

	private void RefreshRotation(bool resetChild)
	{
		// Under-layer objects keep their current rotation.
		if (underLayer)
			return;

		// Roots, and children forced to rotate, tilt -45 degrees on X in world space. Other
		// children go back to their parent's rotation only when resetChild is set.
		if (!isChild || shouldForceRotation)
			transform.rotation = Quaternion.Euler(new Vector3(-45.0f, 0.0f, 0.0f));
		else if (resetChild)
			transform.localRotation = Quaternion.identity;
	}

	public void RefreshSortingOrder()
	{
		if (!sortOrderLocked)
		{
			if (isChild && rootParent != null)
				sortOrder = (rootParent.sortOrderLocked ? rootParent.sortOrder : World.GetSortOrderByPos(rootParent.transform.position)) + childSortIndex;
			else
				sortOrder = World.GetSortOrderByPos(transform.position);
		}

		// Applied even while locked, so a value set from outside still reaches the renderer.
		if (spriteRenderer != null)
			spriteRenderer.sortingOrder = sortOrder;
	}

	public void AttachToParent(WorldObject parent, int childSortIndex)
	{
		transform.SetParent(parent.transform);
		this.childSortIndex = childSortIndex;
		isChild = true;
		// Points at the topmost root, so deep nesting sorts against a single object. When
		// parent.rootParent is null, the parent itself is used.
		rootParent = parent.rootParent != null ? parent.rootParent : parent;
		RefreshRotation(true);
		RefreshSortingOrder();
	}

	public void DetachFromParent()
	{
		if (!isChild)
			return;

		// Moves the object under the root's own parent, beside the root it was nested in; with no
		// root it goes to the top of the scene.
		transform.SetParent(rootParent != null ? rootParent.transform.parent : null);
		isChild = false;
		rootParent = this;
		// Now a root, the object takes the -45 degree tilt unless it is on an under layer.
		RefreshRotation(false);
	}

	public void LinkWorldBehavior(WorldBehavior worldBehavior)
	{
		// A behavior already linked is not added again.
		if (!_worldBehaviors.Contains(worldBehavior))
			_worldBehaviors.Add(worldBehavior);
	}

	#endregion

	#region Characters

	private void OnTriggerEnter2D(Collider2D other)
	{
		Character character = other.GetComponent<Character>();
		if (character != null)
			PutCharacterInTrigger(character);
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		Character character = other.GetComponent<Character>();
		if (character != null)
			PullCharacterOutTrigger(character);
	}

	public bool IsCharacterInTrigger(Character character)
	{
		return _charactersInTrigger.Contains(character);
	}

	public void PutCharacterInTrigger(Character character)
	{
		// Repeated enter calls are ignored, so CharacterEnterEvent fires once per stay.
		if (_charactersInTrigger.Contains(character))
			return;

		_charactersInTrigger.Add(character);
		if (CharacterEnterEvent != null)
			CharacterEnterEvent(character);
	}

	// Stop tracking a character still standing in the trigger (it must leave and come back to re-enter)
	public void PullCharacterOutTrigger(Character character)
	{
		// Remove returns false for a character that is not tracked. So no exit event fires for it,
		// including the trigger exit that follows a PullCharacterOutTrigger call.
		if (!_charactersInTrigger.Remove(character))
			return;

		if (CharacterExitEvent != null)
			CharacterExitEvent(character);
	}

	// Forced interactions (cutscenes) skip the canInteract check
	public void CharacterInteract(Character character, bool alt = false, bool force = false)
	{
		if (!force && !canInteract)
			return;

		// alt raises only the alt event, otherwise only the main event fires; with no subscribers
		// nothing happens.
		if (alt)
		{
			if (CharacterAltInteractEvent != null)
				CharacterAltInteractEvent(character);
		}
		else if (CharacterInteractEvent != null)
		{
			CharacterInteractEvent(character);
		}
	}

	#endregion
}
