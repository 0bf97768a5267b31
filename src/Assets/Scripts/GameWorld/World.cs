/*
 * Runs a loaded world scene. Awake turns the perimeter edge collider, when one is found, into a
 * polygon collider and a PolyNav2D component. Start settles the world definition, an optional time
 * jump, the scene visit, saved litter and the boot conditions. Update then builds the navigation
 * map and runs delayed conditions, once each. A minute-tick listener recolours the tint material
 * and camera background for the time of day. The static helpers map directions to unit vectors and
 * heights to sort orders.
 */
using UnityEngine;
using System.Collections.Generic;


public class World : MonoBehaviour
{
	public const string MATERIAL_RESOURCE_DIRECTORY = "Materials";
	public const string MATERIAL_NAME_DIFFUSE = "Sprites-Diffuse";
	public const string MATERIAL_NAME_PARTICLES = "Sprites-Particles";
	public const string MATERIAL_NAME_LIGHTS = "Sprites-Lights";

	// Sorting Layers
	public const string MAPS_SORTING_LAYER = "Maps";
	/// <summary>
	/// These names must match sorting layers set up in the project to take effect.
	/// </summary>
	public const string WORLD_SHADOW_SORTING_LAYER = "WorldShadow";
	public const string WORLD_UNDER3_SORTING_LAYER = "WorldUnder3";
	public const string WORLD_UNDER2_SORTING_LAYER = "WorldUnder2";
	public const string WORLD_UNDER_SORTING_LAYER = "WorldUnder";
	public const string WORLD_SORTING_LAYER = "World";
	public const string WORLD_OVER_SORTING_LAYER = "WorldOver";

	// Physics layers
	public const int DEFAULT_PHYS_LAYER = 0;
	/// <summary>
	/// Indices 8 to 15 lie in Unity's user-defined layer range and must match the project's layer
	/// settings.
	/// </summary>
	public const int CONTROL_PHYS_LAYER = 8;
	public const int CHARACTER_PHYS_LAYER = 9;
	public const int PLAYER_PHYS_LAYER = 10;
	public const int COLLECTABLE_PHYS_LAYER = 11;
	public const int GOAL_PHYS_LAYER = 12;
	public const int LIFTABLEPLOT_PHYS_LAYER = 13;
	public const int DIGABLE_PHYS_LAYER = 14;
	public const int BEHAVIOR_PHYS_LAYER = 15;

	// Time-of-day minutes definitions
	public const int START_MINS_MORNING = 300;
	/// <summary>
	/// Day-minute marks read by RefreshDaytimeTint; each starts a 60-minute blend into the next
	/// period's colours.
	/// </summary>
	public const int START_MINS_AFTERNOON = 480;
	public const int START_MINS_EVENING = 1020;
	public const int START_MINS_NIGHT = 1200;

	// Properties
	public WorldInfoDefinition worldInfoDefinition;
	public EdgeCollider2D polyNavCollider; // Playable area perimeter used to generate PolyNav2D and to check if player has fallen into the abyss
	public float abyssEdgeNorth; 
	public float abyssEdgeSouth;
	public float abyssEdgeWest;
	public float abyssEdgeEast;
	public bool jumpToTime;
	public int jumpToMins;
	/// <summary>
	/// This list runs once, in Start or on the first Update when delayConditionsActions is set.
	/// </summary>
	public List<GameConditionsActions> conditionsActionsList = new List<GameConditionsActions>();
	public bool noFollowersToggle;
	public bool delayConditionsActions;
	public bool executeAllConditionsActions;

	// References
	private WorldDebug _worldDebug;
	private PolygonCollider2D _polygonCollider;
	private PolyNav2D _polyNav;
	private bool _polyNavMapBuilt;
	private bool _conditionsActionsComplete;
	private WorldObjects _worldObjects;
	private List<DigHoleWB> _digHoles = new List<DigHoleWB>();
	
	
	public WorldDebug worldDebug
	{
		get { return _worldDebug; }
	}


	public PolyNav2D polyNav
	{
		get { return _polyNav; }
	}


	public bool polyNavMapBuilt
	{
		get { return _polyNavMapBuilt; }
	}


	public WorldObjects worldObjects
	{
		get { return _worldObjects; }
	}


	public List<DigHoleWB> digHoles
	{
		get { return _digHoles; }
	}
	

	void Awake()
	{
		// Create debugger
		_worldDebug = GetComponent<WorldDebug>();
		if (_worldDebug == null)
		{
			_worldDebug = gameObject.AddComponent<WorldDebug>();
		}

		// Attempt to automatically find world components
		if (polyNavCollider == null)
		{
			// Falls back to whichever EdgeCollider2D FindObjectOfType returns, so scenes with
			// several edge colliders should assign this field.
			polyNavCollider = FindObjectOfType<EdgeCollider2D>();
		}

		// Set up poygon and polynav collider components
		if (polyNavCollider != null)
		{
			// Build collider path using edge collider's points
			Vector2[] polyPoints = new Vector2[polyNavCollider.points.Length - 1];
			// Copies every edge point except the last; for a closed loop whose final point repeats
			// the first, this avoids a duplicate vertex. Four edge points give a three-vertex
			// path.
			for (int i = 0; i < polyNavCollider.points.Length - 1; i++)
			{
				polyPoints[i] = polyNavCollider.points[i];
			}
			
			// Add polygon collider
			_polygonCollider = gameObject.AddComponent<PolygonCollider2D>();
			_polygonCollider.pathCount = 1;
			_polygonCollider.SetPath(0, polyPoints);
			
			// Add poly nav component
			_polyNav = gameObject.AddComponent<PolyNav2D>();
			// The map is not regenerated per frame; Update generates it once, using the 0.2
			// inflate radius set here.
			_polyNav.generateOnUpdate = false;
			_polyNav.inflateRadius = 0.2f;
		}
	}


	// Use this for initialization
	void Start()
	{
		// Force default world info definition if none assigned
		if (worldInfoDefinition == null)
		{
			// Done first so every step below can dereference the definition.
			worldInfoDefinition = Game.Session.prefabLibrary.defaultWorldInfoDefinition;
		}

		// Check if world has a defined hotswap
		if (worldInfoDefinition.hotSwapDefinition != null && Game.Session.Logic.IsConditionListMet(worldInfoDefinition.hotSwapConditions))
		{
			// The swapped definition supplies the tint colours and material for the rest of this
			// visit.
			worldInfoDefinition = worldInfoDefinition.hotSwapDefinition;
		}

		// Cache reference to world objects component
		_worldObjects = gameObject.GetComponentInChildren<WorldObjects>();

		// Jump to specified time
		if (jumpToTime && !Game.Session.Player.HasVisitedScene() && (Game.Session.Clock.DayMinutesElapsed() != jumpToMins))
		{
			// HasVisitedScene is checked before VisitScene is called below, so the jump applies
			// only on first arrival; tick events are then dispatched for the new time.
			Game.Session.Player.clockMinutesElapsed += Game.Session.Clock.GetSkipMins(jumpToMins);
			Game.Session.Clock.DispatchTickEvents(true);
		}

		// Create player scene data for this world
		ScenePlayerData sceneData = Game.Session.Player.VisitScene();

		// Update game state for world arrival
		Game.Session.World.SceneArrival(this);       
        
		// Spawn scene litter
		SpawnSceneLitter(sceneData);

		// Execute boot conditions
		if (!delayConditionsActions)
		{
			// The flag is set first so Update does not run the list again.
			_conditionsActionsComplete = true;
			Game.Session.Logic.ExecuteConditionsActionsList(conditionsActionsList, executeAllConditionsActions);
		}

		// Listen for clock
		Game.Session.Clock.MinuteTickEvent += OnClockMinuteTick;
		OnClockMinuteTick();
	}


	void Update()
	{
		// Generate polynav map
		if (!_polyNavMapBuilt && _polyNav != null)
		{
			// Runs on the first Update where a PolyNav2D exists; worlds without a perimeter
			// collider never build a map.
			_polyNav.GenerateMap(true);
			_polyNavMapBuilt = true;
		}

		// Execute boot conditions
		if (!_conditionsActionsComplete)
		{
			// Reached only when delayConditionsActions kept Start from running the list.
			_conditionsActionsComplete = true;
			Game.Session.Logic.ExecuteConditionsActionsList(conditionsActionsList, executeAllConditionsActions);
		}
	}


	void OnClockMinuteTick()
	{
		RefreshDaytimeTint();
	}


	void RefreshDaytimeTint()
	{
		// Bands: night up to 300, then a blend to morning until 360, morning to 480, a blend to
		// afternoon until 540, afternoon to 1020, a blend to evening until 1080, evening to 1200,
		// a blend to night until 1260, then night. For example, 330 gives InverseLerp(300, 360,
		// 330) = 0.5, halfway from night to morning.
		int mins = Game.Session.Clock.DayMinutesElapsed();
		Color worldProjColor = Color.white;
		Color bgColor = Color.white;

		if (mins <= START_MINS_MORNING)
		{
			worldProjColor = worldInfoDefinition.tintColorNight;
			bgColor = worldInfoDefinition.bgColorNight;
		}
		else if ((mins > START_MINS_MORNING) && (mins <= 360))
		{
			worldProjColor = Color.Lerp(worldInfoDefinition.tintColorNight , worldInfoDefinition.tintColorMorning , Mathf.InverseLerp(START_MINS_MORNING , 360 , mins));
			bgColor = Color.Lerp(worldInfoDefinition.bgColorNight , worldInfoDefinition.bgColorMorning , Mathf.InverseLerp(START_MINS_MORNING , 360 , mins));
		}
		else if (mins <= START_MINS_AFTERNOON)
		{
			worldProjColor = worldInfoDefinition.tintColorMorning;
			bgColor = worldInfoDefinition.bgColorMorning;
		}
		else if ((mins > START_MINS_AFTERNOON) && (mins <= 540))
		{
			worldProjColor = Color.Lerp(worldInfoDefinition.tintColorMorning , worldInfoDefinition.tintColorAfternoon , Mathf.InverseLerp(START_MINS_AFTERNOON , 540 , mins));
			bgColor = Color.Lerp(worldInfoDefinition.bgColorMorning , worldInfoDefinition.bgColorAfternoon , Mathf.InverseLerp(START_MINS_AFTERNOON , 540 , mins));
		}
		else if (mins <= START_MINS_EVENING)
		{
			worldProjColor = worldInfoDefinition.tintColorAfternoon;
			bgColor = worldInfoDefinition.bgColorAfternoon;
		}
		else if ((mins > START_MINS_EVENING) && (mins <= 1080))
		{
			worldProjColor = Color.Lerp(worldInfoDefinition.tintColorAfternoon , worldInfoDefinition.tintColorEvening , Mathf.InverseLerp(START_MINS_EVENING , 1080 , mins));
			bgColor = Color.Lerp(worldInfoDefinition.bgColorAfternoon , worldInfoDefinition.bgColorEvening , Mathf.InverseLerp(START_MINS_EVENING , 1080 , mins));
		}
		else if (mins <= START_MINS_NIGHT)
		{
			worldProjColor = worldInfoDefinition.tintColorEvening;
			bgColor = worldInfoDefinition.bgColorEvening;
		}
		else if ((mins > START_MINS_NIGHT) && (mins <= 1260))
		{
			worldProjColor = Color.Lerp(worldInfoDefinition.tintColorEvening , worldInfoDefinition.tintColorNight , Mathf.InverseLerp(START_MINS_NIGHT , 1260 , mins));
			bgColor = Color.Lerp(worldInfoDefinition.bgColorEvening , worldInfoDefinition.bgColorNight , Mathf.InverseLerp(START_MINS_NIGHT , 1260 , mins));
		}
		else
		{
			worldProjColor = worldInfoDefinition.tintColorNight;
			bgColor = worldInfoDefinition.bgColorNight;
		}

		// Tint day/night cycle layers
		worldInfoDefinition.tintMaterial.SetColor("_Color", worldProjColor);

		// Change background color
		Game.Session.gameCamera.camera.backgroundColor = bgColor;
	}



	void SpawnSceneLitter(ScenePlayerData scenePlayerData)
	{
		// If no data to load, return
		if (scenePlayerData == null)
		{
			return;
		}

		// Only COLLECTABLE entries produce an object; other litter types are skipped.
		foreach (int litterId in scenePlayerData.litter.Keys)
		{
			// Gather entry
			SceneLitterPlayerData litter = scenePlayerData.litter[litterId];
		
			// Build litter based on type
			WorldObject newObject = null;
			switch (litter.type)
			{
				case SceneLitterType.COLLECTABLE:
					CollectableWB newCollectable = Instantiate(Game.Session.prefabLibrary.collectable);
					newCollectable.itemDefinition = litter.itemDefinition;
					newObject = newCollectable.worldObject;
					break;
			}
		
			// Place new object into scene
			if (newObject != null)
			{
				newObject.litterId = litterId;
				// Relies on the WorldObjects child cached in Start before this method is called.
				newObject.transform.SetParent(worldObjects.transform);
				newObject.transform.position = litter.position;
			}
		}
	}

	
	/// <summary>
	/// Also resets the tint to white so the material no longer carries this world's last colour.
	/// </summary>
	void OnDestroy()
	{
		// Remove listeners
		Game.Session.Clock.MinuteTickEvent -= OnClockMinuteTick;

		// Untint world
		worldInfoDefinition.tintMaterial.SetColor("_Color", Color.white);
	}


	/// <summary>
	/// Returns tile normal for specified world direction.
	/// </summary>
	/// <returns>The direction vector.</returns>
	/// <param name="direction">Direction.</param>
	public static Vector2 GetDirectionVector(WorldDirection direction)
	{
		switch (direction)
		{
			case WorldDirection.NORTH:
				return Vector2.up;

			case WorldDirection.EAST:
				return Vector2.right;

			case WorldDirection.SOUTH:
				return Vector2.down;

			case WorldDirection.WEST:
				return Vector2.left;
		}
		
		// Any value other than the four cardinal directions yields Vector2.zero.
		return Vector2.zero;
	}


	/// <summary>
	/// Returns integer representing sort order given a provided world position.
	/// </summary>
	/// <returns>The sort order by position.</returns>
	/// <param name="pos">Position.</param>
	public static int GetSortOrderByPos(Vector3 pos)
	{
		// Scales y by 1000, rounds up, then negates: y = 1.2345 gives -1235, and y = -0.5 gives
		// 500. Lower positions therefore get higher orders and draw in front.
		return Mathf.CeilToInt(pos.y * 1000) * -1;
	}
}
