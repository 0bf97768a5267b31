/*
 * Drives one game character through a PolyNavAgent: Update steers it, optionally after another
 * character, and FixedUpdate copies the agent's velocity onto the Rigidbody2D. Facing is held as
 * two separate values: a horizontal one, shown by mirroring X scale, and a vertical one, shown by
 * activating either the front or the back CharacterView. sortOrder is recomputed from world
 * position unless locked, and each CharacterPart reads it, together with alpha, to sort and fade
 * its sprite. Equipped items and lifted objects draw on the same equip parts, so lifting unequips
 * first, and equipping or starting an item behavior is refused while something is lifted. Awake
 * caches components, Start subscribes to navigation events and OnDestroy unsubscribes them.
 */
using DG.Tweening;
using System;
using UnityEngine;

[DisallowMultipleComponent]
public class Character : MonoBehaviour
{
	public CharacterDefinition definition;
	/// <summary>
	/// Base sorting order that every CharacterPart adds its bumped index to. It is overwritten from
	/// position every Update and on each vertical turn unless _sortOrderLocked is set.
	/// </summary>
	public int sortOrder;
	public bool notAffectedByLight;
	/// <summary>
	/// When true, both SetHorizontalDirection and SetVerticalDirection return at once, so neither
	/// the scale nor the front/back view ever changes.
	/// </summary>
	public bool doesNotFlip;
	/// <summary>
	/// Makes SetVerticalDirection store SOUTH whatever is asked, so the front view stays active.
	/// </summary>
	public bool southFaceOnly;
	/// <summary>
	/// When false, Start tilts the transform -45 degrees about X; when true the rotation is left as
	/// authored.
	/// </summary>
	public bool underLayer;

	public CharacterView viewFront;
	public CharacterView viewBack;

	private CircleCollider2D _circleCollider;
	private Rigidbody2D _rigidBody;
	private PolyNavAgent _polyNavAgent;
	private WorldDirection _horizontalDirection = WorldDirection.EAST;
	private WorldDirection _verticalDirection = WorldDirection.SOUTH;
	private bool _directionLocked;
	private bool _directionFocused;
	private Animator _animator;
	private Character _followCharacter;
	/// <summary>
	/// Session lifetime of the last follow-driven SetDestination, used to allow at most one path
	/// request per 0.1 s.
	/// </summary>
	private float _followTimestamp;
	/// <summary>
	/// Multiplies the nav agent velocity in FixedUpdate. The animator speed is max(scaler, 1), so a
	/// scaler below 1 slows movement but not animation.
	/// </summary>
	private float _movementSpeedScaler;
	private bool _movementFrozen;
	private bool _softFrozen;
	private bool _sortOrderLocked;
	/// <summary>
	/// Largest bumpedSortIndex among child parts, computed once in Start; it stays 0 if there are
	/// no parts or all are negative.
	/// </summary>
	private int _greatestPartSortIndex;
	/// <summary>
	/// Opacity factor that CharacterPart multiplies into each non-light part's original alpha;
	/// Awake sets it to 1.
	/// </summary>
	private float _alpha;
	private Equip _equip;
	private LiftableWB _liftable;
	private ItemBehavior _itemBehavior;

	/// <summary>
	/// Scale tween of a horizontal turn. It is killed before every new turn and in OnDestroy so two
	/// flips never write localScale.x at once.
	/// </summary>
	private Tweener _flipTweener;
	private Tweener _fadeTweener;

	public event CharacterDelegate MovementFrozenEvent;
	public event CharacterDelegate MovementUnfrozenEvent;
	public event CharacterDelegate PlayerInteractEvent;
	public event CharacterDelegate CharacterPauseEvent;
	public event CharacterDelegate FaceDirectionChangeEvent;
	public event CharacterDelegate CharacterDestroyEvent;
	public event CharacterAnimationDelegate AnimationStepEvent;

	// Properties
	public CircleCollider2D circleCollider
	{
		get { return _circleCollider; }
	}

	public Rigidbody2D rigidBody
	{
		get { return _rigidBody; }
	}

	public PolyNavAgent polyNavAgent
	{
		get { return _polyNavAgent; }
	}

	public WorldDirection horizontalDirection
	{
		get { return _horizontalDirection; }
	}

	public WorldDirection verticalDirection
	{
		get { return _verticalDirection; }
	}

	public bool directionLocked
	{
		get { return _directionLocked; }
		set { _directionLocked = value; }
	}

	public bool directionFocused
	{
		get { return _directionFocused; }
		set { _directionFocused = value; }
	}

	public Character followCharacter
	{
		get { return _followCharacter; }
		set
		{
			// Copying the leader's scaler here makes speed match before the next Update; clearing
			// the leader resets it to 1.
			_followCharacter = value;

			if (_followCharacter != null)
			{
				_movementSpeedScaler = _followCharacter.movementSpeedScaler;
			}
			else
			{
				_movementSpeedScaler = 1.0f;
			}
		}
	}

	public bool isFollowing
	{
		get { return _followCharacter != null; }
	}

	public float movementSpeedScaler
	{
		get { return _movementSpeedScaler; }
		set { _movementSpeedScaler = value; }
	}

	public bool movementFrozen
	{
		get { return _movementFrozen; }
	}

	public bool softFrozen
	{
		get { return _softFrozen; }
	}

	public bool sortOrderLocked
	{
		get { return _sortOrderLocked; }
		set { _sortOrderLocked = value; }
	}

	public int greatestPartSortIndex
	{
		get { return _greatestPartSortIndex; }
	}

	public float alpha
	{
		get { return _alpha; }
		set { _alpha = value; }
	}

	public bool isFading
	{
		get { return _fadeTweener != null && _fadeTweener.IsPlaying(); }
	}

	public LiftableWB liftable
	{
		get { return _liftable; }
	}

	public ItemDefinition behaviorItem
	{
		// Null when no item behavior component is running.
		get { return _itemBehavior != null ? _itemBehavior.itemDefinition : null; }
	}

	// Event handlers
	private void Awake()
	{
		_circleCollider = GetComponent<CircleCollider2D>();
		_rigidBody = GetComponent<Rigidbody2D>();
		_polyNavAgent = GetComponent<PolyNavAgent>();
		_animator = GetComponent<Animator>();

		_polyNavAgent.closerPointOnInvalid = true;
		_alpha = 1.0f;

		gameObject.layer = World.CHARACTER_PHYS_LAYER;
	}

	private void Start()
	{
		// Overwrites any scaler set between Awake and Start; a followed character's scaler is
		// re-copied every Update anyway.
		_movementSpeedScaler = 1.0f;
		_greatestPartSortIndex = 0;

		// Get the greatest character part sort index so we can determine the correct sort order
		CharacterPart[] parts = transform.GetComponentsInChildren<CharacterPart>();

		for (int i = 0; i < parts.Length; ++i)
		{
			if (parts[i].bumpedSortIndex > _greatestPartSortIndex)
			{
				_greatestPartSortIndex = parts[i].bumpedSortIndex;
			}
		}

		// Don't set directions in character preview mode
		if (Game.Session.World.current == null || !Game.Session.World.current.worldDebug.IsCharacterPreviewMode(this))
		{
			// Applying the stored EAST/SOUTH defaults instantly makes scale and the active view
			// agree with the fields from the first frame.
			SetHorizontalDirection(_horizontalDirection, true);
			SetVerticalDirection(_verticalDirection);
		}

		if (!underLayer)
		{
			transform.localRotation = Quaternion.Euler(new Vector3(-45.0f, 0.0f, 0.0f));
		}

		// Navigation start, each reached point and arrival all route to OnNavigationEvent, which
		// either faces the next point or stops.
		_polyNavAgent.OnNavigationStarted += OnNavigationEvent;
		_polyNavAgent.OnNavigationPointReached += OnNavigationStep;
		_polyNavAgent.OnDestinationReached += OnNavigationEvent;
	}

	private void Update()
	{
		_animator.speed = Mathf.Max(_movementSpeedScaler, 1.0f);

		// If sort order isn't locked, update sort order
		if (!_sortOrderLocked)
		{
			sortOrder = World.GetSortOrderByPos(transform.position);
		}

		// Sort order keeps updating while frozen; only following is skipped.
		if (_movementFrozen)
		{
			return;
		}

		// If following
		if (_followCharacter != null)
		{
			_movementSpeedScaler = _followCharacter.movementSpeedScaler;

			// Calculate a position a tiny bit behind the character being followed (for effect)
			Vector3 followPoint = Vector3.Lerp(_followCharacter.transform.position, transform.position, ((_followCharacter.definition == Game.Session.playerAvatar.character.definition) ? 1.0f : 0.2f) / Vector3.Distance(_followCharacter.transform.position, transform.position));
			float followDistance = Vector3.Distance(followPoint, transform.position);

			// Inside 0.25 units the character counts as arrived and stops, which avoids jitter
			// around the point.
			if (followDistance > 0.25f)
			{
				// Make sure to give some space between poly nav path update calls
				if ((Game.Session.Lifetime(true) - _followTimestamp) >= 0.1f)
				{
					// Speed ramps from 5% to 100% of the definition speed as the gap grows from
					// 0.25 to 1.25. Example: followDistance 0.75 gives t 0.5, so 0.525 x
					// movementSpeed.
					SetDestination(followPoint, Mathf.Lerp(definition.movementSpeed * 0.05f, definition.movementSpeed, Mathf.Clamp(followDistance - 0.25f, 0.0f, 1.0f)));
					_followTimestamp = Game.Session.Lifetime(true);
				}
			}
			else
			{
				StopDestination();
			}
		}
	}

	private void FixedUpdate()
	{
		// Velocity is written only while a path exists; with no path the last value remains until
		// StopDestination zeroes it.
		if (polyNavAgent.hasPath)
		{
			_rigidBody.velocity = polyNavAgent.agentVelocity * _movementSpeedScaler;
		}
	}

	// Public methods
	public void SetDirection(WorldDirection direction, bool instant = false)
	{
		// East and west go to the horizontal setter; every other value goes to the vertical one.
		if (direction == WorldDirection.EAST || direction == WorldDirection.WEST)
		{
			SetHorizontalDirection(direction, instant);
		}
		else
		{
			SetVerticalDirection(direction);
		}
	}

	public void SetHorizontalDirection(WorldDirection direction, bool instant = false)
	{
		if (_directionLocked || direction == WorldDirection.NORTH || direction == WorldDirection.SOUTH || doesNotFlip)
		{
			return;
		}

		// Re-setting the current direction snaps scale instead of tweening, which also restores a
		// scale left halfway by a killed flip.
		if (direction == _horizontalDirection)
		{
			instant = true;
		}

		_horizontalDirection = direction;

		TweenUtils.KillTweener(_flipTweener, false, true);

		if (!instant)
		{
			if (_horizontalDirection == WorldDirection.EAST)
			{
				// Tweening X scale through 0 over 0.15 s makes the sprite appear to turn rather
				// than snap.
				_flipTweener = transform.DOScaleX(1.0f, 0.15f).SetEase(Ease.Linear);
			}
			else
			{
				_flipTweener = transform.DOScaleX(-1.0f, 0.15f).SetEase(Ease.Linear);
			}
		}
		else
		{
			if (_horizontalDirection == WorldDirection.EAST)
			{
				// The instant path also resets Y and Z scale to 1.
				transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
			else
			{
				transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
			}
		}

		// If there's flipped sprites available, swap them in as needed for held items
		if (_liftable != null && _liftable.definition.hasFlippedSprites)
		{
			if (_horizontalDirection == WorldDirection.WEST)
			{
				// Lifted objects draw on the front main part and the back alt part, hence
				// frontMain true and backMain false.
				ChangeEquipItemSprite(_liftable.definition.liftedSpriteFlipped, _liftable.definition.liftedSpriteAltFlipped, true, false);
			}
			else
			{
				ChangeEquipItemSprite(_liftable.definition.liftedSprite, _liftable.definition.liftedSpriteAlt, true, false);
			}
		}
	}

	public void SetVerticalDirection(WorldDirection direction)
	{
		if (_directionLocked || direction == WorldDirection.EAST || direction == WorldDirection.WEST || doesNotFlip)
		{
			return;
		}

		_verticalDirection = (southFaceOnly ? WorldDirection.SOUTH : direction);

		if (_verticalDirection == WorldDirection.SOUTH)
		{
			viewBack.gameObject.SetActive(false);
			viewFront.gameObject.SetActive(true);
		}
		else
		{
			viewFront.gameObject.SetActive(false);
			viewBack.gameObject.SetActive(true);
		}

		// Updating sortOrder here means parts refreshed by the event below already use the new
		// value.
		if (!_sortOrderLocked)
		{
			sortOrder = World.GetSortOrderByPos(transform.position);
		}

		// Fires on every accepted call, even if the vertical direction did not change.
		if (FaceDirectionChangeEvent != null)
		{
			FaceDirectionChangeEvent();
		}
	}

	/// <summary>
	/// With both axes requested, only the dominant axis is tested, and horizontal wins ties.
	/// Example: self (0,0), target (2,1): |dy| 1 &lt;= |dx| 2, so the result is true only when
	/// facing EAST. An equal x requires EAST and an equal y requires SOUTH.
	/// </summary>
	public bool IsFacing(Vector2 position, bool horizontal = true, bool vertical = true)
	{
		if (horizontal && vertical)
		{
			if (Mathf.Abs(transform.position.y - position.y) <= Mathf.Abs(transform.position.x - position.x))
			{
				vertical = false;
			}
			else
			{
				horizontal = false;
			}
		}

		if (horizontal)
		{
			if ((transform.position.x <= position.x && _horizontalDirection != WorldDirection.EAST) ||
			    (transform.position.x > position.x && _horizontalDirection != WorldDirection.WEST))
			{
				return false;
			}
		}

		if (vertical)
		{
			if ((transform.position.y >= position.y && _verticalDirection != WorldDirection.SOUTH) ||
				(transform.position.y < position.y && _verticalDirection != WorldDirection.NORTH))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// negligibleX/Y skip an axis whose gap is not greater than the value; the default -1 lets
	/// every gap through. An equal x then changes nothing because both tests are strict, while an
	/// equal y turns SOUTH because of the &gt;=.
	/// </summary>
	public void FaceTowards(Vector2 position, bool horizontal = true, bool vertical = true, float negligibleX = -1, float negligibleY = -1, bool instant = false)
	{
		if (horizontal)
		{
			if (Mathf.Abs(transform.position.x - position.x) > negligibleX)
			{
				if (transform.position.x < position.x && _horizontalDirection != WorldDirection.EAST)
				{
					SetHorizontalDirection(WorldDirection.EAST, instant);
				}
				else if (transform.position.x > position.x && _horizontalDirection != WorldDirection.WEST)
				{
					SetHorizontalDirection(WorldDirection.WEST, instant);
				}
			}
		}

		if (vertical)
		{
			if (Mathf.Abs(transform.position.y - position.y) > negligibleY)
			{
				if (transform.position.y >= position.y && _verticalDirection != WorldDirection.SOUTH)
				{
					SetVerticalDirection(WorldDirection.SOUTH);
				}
				else if (transform.position.y < position.y && _verticalDirection != WorldDirection.NORTH)
				{
					SetVerticalDirection(WorldDirection.NORTH);
				}
			}
		}
	}

	public void SetDestination(Vector2 destination, float movementSpeed = 0)
	{
		// Ignored while frozen; a zero or negative speed falls back to the definition speed, or to
		// 1 without a definition.
		if (_movementFrozen)
		{
			return;
		}

		if (movementSpeed <= 0.0f)
		{
			if (definition != null)
			{
				movementSpeed = definition.movementSpeed;
			}
			else
			{
				movementSpeed = 1.0f;
			}
		}

		_polyNavAgent.maxSpeed = movementSpeed;
		_polyNavAgent.SetDestination(destination);

		// The walk flag is set as soon as a destination is requested; OnNavigationEvent clears it
		// if no path results.
		AnimationBool("walk", true);
	}

	public void StopDestination()
	{
		_polyNavAgent.Stop();
		// Zeroed here because FixedUpdate stops writing velocity once the agent has no path.
		_rigidBody.velocity = Vector2.zero;

		AnimationBool("walk", false);
	}

	/// <summary>
	/// Adapts the point-reached signature to the parameterless handler.
	/// </summary>
	private void OnNavigationStep(Vector2 point)
	{
		OnNavigationEvent();
	}

	private void OnNavigationEvent()
	{
		if (_polyNavAgent.hasPath)
		{
			// Aiming 0.1 below the next point makes level or downward moves show the front view;
			// only points more than 0.1 higher turn north. negligibleX 0.1 stops near-vertical
			// steps from flipping horizontally.
			FaceTowards(new Vector2(_polyNavAgent.nextPoint.x, _polyNavAgent.nextPoint.y - 0.1f), true, true, 0.1f, -1.0f);
		}
		else if (!_polyNavAgent.pathPending)
		{
			StopDestination();
		}
	}

	public void FreezeMovement(bool softFrozen = false)
	{
		// A second freeze is ignored, so the softFrozen value of the first call is kept.
		if (_movementFrozen)
		{
			return;
		}

		StopDestination();

		// The event fires before the flags are set, so handlers still see movementFrozen as false.
		if (MovementFrozenEvent != null)
		{
			MovementFrozenEvent();
		}

		_movementFrozen = true;
		_softFrozen = softFrozen;
	}

	public void UnfreezeMovement()
	{
		if (!_movementFrozen)
		{
			return;
		}

		// Flags are cleared before the event so handlers see the character as free.
		_movementFrozen = false;
		_softFrozen = false;

		if (MovementUnfrozenEvent != null)
		{
			MovementUnfrozenEvent();
		}
	}

	public void AnimationTrigger(string triggerName, bool freezeMovement = true, bool softFrozen = false)
	{
		if (freezeMovement)
		{
			// Freezes by default; unfreezing is left to whoever handles the animation's end.
			FreezeMovement(softFrozen);
		}

		_animator.SetTrigger(triggerName);
	}

	public void ResetAnimationTrigger(string triggerName)
	{
		_animator.ResetTrigger(triggerName);
	}

	public void AnimationBool(string boolName, bool boolValue, string skipAnimName = null)
	{
		_animator.SetBool(boolName, boolValue);

		// This prevents two characters with the same animation controller (such as NPCs) to always be synced
		if (skipAnimName != null && !StringUtils.IsEmpty(skipAnimName))
		{
			// Starting the named state at a random normalized time desynchronises characters that
			// share a controller. Layer -1 plays the first state with that name.
			_animator.Play(skipAnimName, -1, UnityEngine.Random.Range(0.0f, 1.0f));
		}
	}

	/// <summary>
	/// Front view returns one above the center part's index and back view one below it, both from
	/// the position-based order, ignoring _sortOrderLocked. Example: position order 100, center
	/// index 3: 104 facing south, 102 facing north. Returns 0 if the matching view has no center
	/// part.
	/// </summary>
	public int GetCenterSortIndex()
	{
		if (_verticalDirection == WorldDirection.SOUTH && viewFront.centerPart != null)
		{
			return World.GetSortOrderByPos(transform.position) + viewFront.centerPart.characterSortIndex + 1;
		}
		else if (_verticalDirection == WorldDirection.NORTH && viewBack.centerPart != null)
		{
			return World.GetSortOrderByPos(transform.position) + viewBack.centerPart.characterSortIndex - 1;
		}

		return 0;
	}

	// Combat related methods
	public void EquipItem(ItemDefinition itemDef)
	{
		// Refused for non-equip items and while an object is lifted, because both use the same
		// equip parts.
		if (itemDef == null || itemDef.useType != ItemUseType.EQUIP || _liftable != null)
		{
			return;
		}

		UnequipItem();
		_equip = Equip.AddEquipComponent(gameObject, itemDef);
		// Default flags put the sprite on the main part of both views.
		ChangeEquipItemSprite(itemDef.useSprite);

		if (viewFront.mainEquipPart != null)
		{
			// Equip parts are shown by scaling them up and hidden by UnequipItem scaling them to
			// zero.
			viewFront.mainEquipPart.transform.localScale = new Vector3(itemDef.equipScale.x, itemDef.equipScale.y, 1.0f);
		}

		if (viewBack.mainEquipPart != null)
		{
			viewBack.mainEquipPart.transform.localScale = new Vector3(itemDef.equipScale.x, itemDef.equipScale.y, 1.0f);
		}
	}

	public void UnequipItem()
	{
		if (_equip == null)
		{
			return;
		}

		ChangeEquipItemSprite(null);

		if (viewFront.mainEquipPart != null)
		{
			viewFront.mainEquipPart.transform.localScale = Vector3.zero;
		}

		if (viewBack.mainEquipPart != null)
		{
			viewBack.mainEquipPart.transform.localScale = Vector3.zero;
		}

		// _equip is cleared immediately so IsEquipped reports false before the deferred Destroy
		// runs.
		Destroy(_equip);
		_equip = null;
	}

	public void ChangeEquipItemSprite(Sprite sprite, Sprite altSprite = null, bool frontMain = true, bool backMain = true)
	{
		// No-op unless something is equipped or lifted, so callers must assign _equip or _liftable
		// first.
		if (_equip == null && _liftable == null)
		{
			return;
		}

		if (altSprite == null)
		{
			// A null altSprite means the back view reuses the front sprite.
			altSprite = sprite;
		}

		// The front view gets sprite and the back view gets altSprite. A view uses its alt part
		// only when its flag is false, so a true flag with a missing main part sets nothing.
		if (viewFront.mainEquipPart != null && frontMain)
		{
			viewFront.mainEquipPart.spriteRenderer.sprite = sprite;
		}
		else if (viewFront.altEquipPart != null && !frontMain)
		{
			viewFront.altEquipPart.spriteRenderer.sprite = sprite;
		}

		if (viewBack.mainEquipPart != null && backMain)
		{
			viewBack.mainEquipPart.spriteRenderer.sprite = altSprite;
		}
		else if (viewBack.altEquipPart != null && !backMain)
		{
			viewBack.altEquipPart.spriteRenderer.sprite = altSprite;
		}
	}

	public void UseEquip()
	{
		// Use is blocked while the session is paused or movement is frozen.
		if (Game.Session.paused || _movementFrozen || _equip == null)
		{
			return;
		}

		_equip.UseEquip();
	}

	public bool IsEquipped()
	{
		return _equip != null;
	}

	// Carriable related methods
	public void LiftObject(LiftableWB liftableObj)
	{
		if (_liftable != null || liftableObj == null)
		{
			return;
		}

		// Lifting replaces any equipped item, since both share the equip parts.
		UnequipItem();
		_liftable = liftableObj;

		if (_liftable.definition.hasFlippedSprites && _horizontalDirection == WorldDirection.WEST)
		{
			ChangeEquipItemSprite(_liftable.definition.liftedSpriteFlipped, _liftable.definition.liftedSpriteAltFlipped, true, false);
		}
		else
		{
			ChangeEquipItemSprite(_liftable.definition.liftedSprite, _liftable.definition.liftedSpriteAlt, true, false);
		}
		
		if (viewFront.mainEquipPart != null)
		{
			viewFront.mainEquipPart.transform.localScale = new Vector3(_liftable.definition.liftedScale, _liftable.definition.liftedScale, 1.0f);
		}

		if (viewBack.altEquipPart != null)
		{
			viewBack.altEquipPart.transform.localScale = new Vector3(_liftable.definition.liftedScale, _liftable.definition.liftedScale, 1.0f);
		}

		if (_liftable.definition.emitterOn)
		{
			viewFront.particleEmitter.sprites = ListUtils.CopyList(_liftable.definition.emitterSprites);
			viewBack.particleEmitter.sprites = ListUtils.CopyList(_liftable.definition.emitterSprites);
			viewFront.particleEmitter.SetAlphas(0.0f, _liftable.definition.emitterAlpha, 0.0f);
			viewBack.particleEmitter.SetAlphas(0.0f, _liftable.definition.emitterAlpha, 0.0f);
			viewFront.particleEmitter.smart = true;
			viewBack.particleEmitter.smart = true;
			viewFront.particleEmitter.Init(false);
			viewBack.particleEmitter.Init(false);
		}

		// Center parts take the spread color and the equip parts take the glow color.
		if (_liftable.definition.lightsOn)
		{
			viewFront.centerPart.glowLightPart.Recolor(_liftable.definition.spreadColor, true);
			viewBack.centerPart.glowLightPart.Recolor(_liftable.definition.spreadColor, true);
			viewFront.mainEquipPart.glowLightPart.Recolor(_liftable.definition.glowColor, true);
			viewBack.altEquipPart.glowLightPart.Recolor(_liftable.definition.glowColor, true);
		}

		AnimationBool("lifting", true);
	}

	public void UnliftObject()
	{
		if (_liftable == null)
		{
			return;
		}

		// Clears only the front main and back alt sprites that lifting filled.
		ChangeEquipItemSprite(null, null, true, false);

		if (viewFront.mainEquipPart != null)
		{
			viewFront.mainEquipPart.transform.localScale = Vector3.zero;
		}

		if (viewBack.altEquipPart != null)
		{
			viewBack.altEquipPart.transform.localScale = Vector3.zero;
		}

		if (_liftable.definition.emitterOn)
		{
			viewFront.particleEmitter.Disable();
			viewBack.particleEmitter.Disable();
			viewFront.particleEmitter.smart = false;
			viewBack.particleEmitter.smart = false;
		}

		if (_liftable.definition.lightsOn)
		{
			viewFront.centerPart.glowLightPart.Recolor(Color.clear, false);
			viewBack.centerPart.glowLightPart.Recolor(Color.clear, false);
			viewFront.mainEquipPart.glowLightPart.Recolor(Color.clear, false);
			viewBack.altEquipPart.glowLightPart.Recolor(Color.clear, false);
		}

		// Cleared last because the steps above still read its definition.
		_liftable = null;

		AnimationBool("lifting", false);
	}

	public void StartItemBehavior(ItemDefinition itemDef)
	{
		// Refused for non-behavior items and while something is lifted.
		if (itemDef == null || itemDef.useType != ItemUseType.BEHAVIOR || _liftable != null)
		{
			return;
		}

		_itemBehavior = ItemBehavior.AddItemBehaviorComponent(gameObject, itemDef);
	}

	public void EndItemBehavior()
	{
		if (_itemBehavior == null)
		{
			return;
		}

		Destroy(_itemBehavior);
		_itemBehavior = null;
	}

	// Animation step invocation
	public void AnimationStep()
	{
		// Trigger animation step event, if subscribed
		if (AnimationStepEvent != null)
		{
			// Equip instances subscribe here and advance their step counter while in use.
			AnimationStepEvent(this);
		}
	}

	// Character-based environment interaction methods
	public void PlayerInteract()
	{
		if (PlayerInteractEvent != null)
		{
			// Any subscriber replaces the definition's interaction lists entirely.
			PlayerInteractEvent();
		}
		else if (definition != null)
		{
			// If interactions based on definition are present
			// - Fire before level action
			if (!Game.Session.Logic.ExecuteConditionsActionsList(definition.preInteractions, false))
			{
				// - Then fire after level action
				Game.Session.Logic.ExecuteConditionsActionsList(definition.postInteractions, false);
			}
		}

		// Runs after either branch, so a pause requested by an interaction also stops movement.
		AttemptCharacterPause();
	}

	public void AttemptCharacterPause()
	{
		if (CharacterPauseEvent != null)
		{
			CharacterPauseEvent();
		}

		if (Game.Session.paused)
		{
			StopDestination();
		}
	}

	public void FadeAlpha(float toAlpha, float duration = 0.25f, Ease easeType = Ease.Linear)
	{
		TweenUtils.KillTweener(_fadeTweener, false, true);

		if (duration > 0.0f)
		{
			// The tween writes _alpha through the setter lambda, and parts pick up the new value
			// in their next LateUpdate.
			_fadeTweener = DOTween.To(() => _alpha, x => _alpha = x, toAlpha, duration).SetEase(easeType);
		}
		else
		{
			// A zero or negative duration sets alpha at once, with no tween left running.
			_alpha = toAlpha;
		}
	}

	// Cleanup
	public void Defaultify()
	{
		// Returns the character to its initial state: stopped, unfrozen, empty-handed, facing
		// east/south and fully opaque. directionLocked is not cleared, so a locked character keeps
		// its facing.
		StopDestination();
		UnfreezeMovement();
		UnequipItem();
		UnliftObject();

		SetHorizontalDirection(WorldDirection.EAST, true);
		SetVerticalDirection(WorldDirection.SOUTH);

		FadeAlpha(1.0f, 0.0f);
	}

	private void OnDestroy()
	{
		if (CharacterDestroyEvent != null)
		{
			// Subscribers are notified before the tweens and navigation handlers are torn down.
			CharacterDestroyEvent();
		}

		TweenUtils.KillTweener(_flipTweener, false, true);
		TweenUtils.KillTweener(_fadeTweener, false, true);

		_polyNavAgent.OnNavigationStarted -= OnNavigationEvent;
		_polyNavAgent.OnNavigationPointReached -= OnNavigationStep;
		_polyNavAgent.OnDestinationReached -= OnNavigationEvent;

		// Drops every remaining animation step subscriber in one assignment.
		AnimationStepEvent = null;
	}

	// Delegate definitions
	public delegate void CharacterDelegate();
	public delegate void CharacterAnimationDelegate(Character character);
}
