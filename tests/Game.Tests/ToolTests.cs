/*
 * Builds small world scenes in code and plays them through the shared harness to check tools and
 * world actions: digging, filling and sprinkling bottles, the valve and fountain puzzles, torches,
 * lifting and pushing, and trees. The static helpers assemble GameObjects with the components each
 * behaviour reads and wire their fields. Each test hands a builder to NewGame, then walks, presses
 * and waits frames. It asserts on saved object state, inventory and scene flags. Positions,
 * trigger radii and walk targets are chosen together, so moving one object means checking the
 * walks and triggers that reach it.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Tools and world actions (shovel, bottle, torches, carry and push, trees), played with the example's world scene.
public class ToolTests : Play
{
	// a world object with a sprite, a saved id, a trigger of the given radius (0: none) and the behaviour T
	static T Wo<T>(string name, Transform parent, float x, float y, float radius = 0f, params Type[] more) where T : Component
	{
		// The order is SpriteRenderer, UniqueId and WorldObject first, then the extra types, then
		// T. Distinct drops repeats, so T may be WorldObject itself, as Part uses it, without the
		// type being added twice.
		var go = Scenes.Obj(name, parent, new[] { typeof(SpriteRenderer), typeof(UniqueId), typeof(WorldObject) }.Concat(more).Append(typeof(T)).Distinct().ToArray());
		go.transform.position = new Vector3(x, y, 0f);
		// The id is the scene name, a slash and the object name, so names must differ within one
		// test for ids to stay distinct.
		go.GetComponent<UniqueId>().uId = Scenes.WORLD + "/" + name;
		// A radius of zero or below adds no collider, so such an object is reached only through
		// another object's trigger or a cutscene step.
		if (radius > 0f) Trigger(go, radius);
		return go.GetComponent<T>();
	}

	// a world object part at its owner's place
	static WorldObject Part(string name, Component owner) { return Wo<WorldObject>(name, owner.transform, owner.transform.position.x, owner.transform.position.y); }

	/// <summary>
	/// Adds only the listed types plus T, without the sprite, id and WorldObject set that Wo adds.
	/// Logic holders, cutscenes, lights and hotspots are built this way.
	/// </summary>
	static T Comp<T>(string name, Transform parent, params Type[] more) where T : Component { return Scenes.Obj(name, parent, more.Append(typeof(T)).ToArray()).GetComponent<T>(); }

	/// <summary>
	/// Like Comp, but placed at x, y with a trigger circle. It gives no UniqueId, which is why the
	/// dig zone's id is set by hand.
	/// </summary>
	static T Trigger<T>(string name, Transform parent, float x, float y, float radius) where T : Component
	{
		var c = Comp<T>(name, parent);
		c.transform.position = new Vector3(x, y, 0f);
		Trigger(c.gameObject, radius);
		return c;
	}

	static CircleCollider2D Trigger(GameObject go, float radius)
	{
		var c = go.AddComponent<CircleCollider2D>();
		// As a trigger, the circle reports overlaps without blocking movement, so the player can
		// walk into it.
		c.isTrigger = true;
		c.radius = radius;
		return c;
	}

	static T Named<T>(T c, string interaction, string altInteraction = null) where T : Component
	{
		// Sets the prompts for the main and alt interactions. The tests pass null as the main
		// prompt for objects they use only with AltInteract (PLACE, LIFT, GRAB).
		c.GetComponent<WorldObject>().interactionName = interaction;
		c.GetComponent<WorldObject>().altInteractionName = altInteraction;
		return c;
	}

	static ItemDefinition Tool(int id, string name, EquipType type)
	{
		// Scenes.Def takes the id and name. The UI, world and use sprites are then set to one
		// shared Sprite named after the item.
		var item = Scenes.Def<ItemDefinition>(id, name);
		item.itemName = name;
		item.useType = ItemUseType.EQUIP;
		item.equipType = type;
		item.uiSprite = item.worldSprite = item.useSprite = new Sprite { name = name };
		return item;
	}

	// equips the item in the first inventory slot from the inventory screen
	static void EquipFirstSlot()
	{
		// The frame counts after each press give the menu time to open, equip and close before the
		// next input arrives.
		Press("Menu", 60);
		Press("UiInteract", 30);
		Press("UiCancel", 60);
	}

	static Cutscene Scene(Transform parent, params CutsceneStep[] steps)
	{
		var cutscene = Comp<Cutscene>("Cutscene", parent);
		// Steps are appended in argument order, which is the order the altar tests list their
		// actions.
		cutscene.steps.AddRange(steps);
		return cutscene;
	}

	/// <summary>
	/// A cutscene step that calls the named action string on a world behaviour, such as pollinate,
	/// activate_torches, heal, heal_tree or summon_treasure.
	/// </summary>
	static CutsceneStep Act(WorldBehavior behaviour, string action) { return new CutsceneStep { type = CutsceneStepType.WORLD_BEHAVIOR_ACTION, worldBehavior = behaviour, stringValue = action }; }

	// an altar whose prayer starts a cutscene
	static Cutscene Altar(Transform objects, params CutsceneStep[] steps)
	{
		// The altar stands at (4, 0) with a 0.5 trigger. Tests reach it from (4, 0.3) and pray
		// with Interact.
		var altar = Named(Wo<StartCutsceneWB>("Altar", objects, 4f, 0f, 0.5f), "PRAY");
		// The cutscene is a child of the altar and is stored on it in the same expression, so the
		// altar and the caller hold the same instance.
		return altar.cutscene = Scene(altar.transform, steps);
	}

	static WorldLightFX Light(string name, Transform parent) { return Comp<WorldLightFX>(name, parent, typeof(SpriteRenderer)); }

	static TorchWB Torch(string name, Transform parent, float x, float y, float radius, bool lit)
	{
		var torch = Wo<TorchWB>(name, parent, x, y, radius);
		// Each torch gets one light child and no particle emitters. Lit sets onByDefault, which
		// the tests read back through lightsOn.
		torch.worldLights = new[] { Light(name + "Light", torch.transform) };
		torch.particleEmitters = new ParticleEmitter2D[0];
		torch.onByDefault = lit;
		return torch;
	}

	static MusicEmitter Music(Transform parent)
	{
		// The skull torch and the spiral tree both use this for their music emitter fields. The
		// clip is created in code and named flame.
		var music = Comp<MusicEmitter>("Music", parent);
		music.musicClip = new AudioClip { name = "flame" };
		music.ignoreClock = true;
		return music;
	}

	[Fact]
	public void DigWithTheShovel()
	{
		var shovel = Tool(20, "Shovel", EquipType.SHOVEL);
		DigZone zone = null;
		MineCrackHoleWB crackHole = null;
		DirtPileShovelWB pile = null;
		NewGame(objects =>
		{
			Scenes.lobbyInfo.digableGround = true;

			// The pile has a solid box, which the test checks is disabled once the shovel is
			// collected.
			pile = Wo<DirtPileShovelWB>("DirtPile", objects, 0f, -3.5f, 0f, typeof(BoxCollider2D));
			pile.boxCollider = pile.GetComponent<BoxCollider2D>();
			pile.shadow = Part("Shadow", pile);
			// The shovel collectable is a child of the pile, so taking it is what flattens the
			// pile.
			pile.shovelCollectable = Scenes.Collectable("PileShovel", pile.transform, shovel).GetComponent<CollectableWB>();

			// The dig zone and the crack hole share (3, 2), and the popper sits 0.1 east of them.
			// Digging there must complete the zone, set the crack hole's state to 1 and remove the
			// popper.
			zone = Trigger<DigZone>("DigZone", objects, 3f, 2f, 0.5f);
			// Trigger gives no saved id, so the zone gets one here in the same scene/name form
			// that Wo uses.
			zone.GetComponent<UniqueId>().uId = Scenes.WORLD + "/DigZone";
			zone.itemDefinition = Scenes.apple;
			crackHole = Wo<MineCrackHoleWB>("CrackHole", objects, 3f, 2f);
			crackHole.crack = Part("Crack", crackHole);
			crackHole.hole = Part("Hole", crackHole);
			crackHole.darkness = Part("Darkness", crackHole);
			crackHole.digZone = zone;
			Wo<DigPopperWB>("Popper", objects, 3.1f, 2f, 0.2f);
		});

		// the shovel sticks out of a dirt pile: picking it up flattens the pile
		WalkTo(new Vector2(0f, -3f));
		Press("Interact", 60);
		Assert.Equal(1, Player.GetInventoryItemCount(shovel));
		Assert.False(pile.boxCollider.enabled);

		EquipFirstSlot();
		Assert.True(Game.Session.playerAvatar.character.IsEquipped());

		WalkTo(new Vector2(3f, 2f));
		// The 90-frame wait lets the dig finish before its results are checked.
		Press("Interact", 90);
		Assert.True(Player.IsDigZoneComplete(zone));
		Assert.Equal(1, crackHole.worldObject.playerData.state);
		Assert.Single(Game.Session.World.current.digHoles);
		Assert.Null(GameObject.Find("Popper"));
		// No popper and no spawned dig pile remain. The apple instead appears as a droppable
		// collectable.
		Assert.Null(GameObject.Find("DigPile(Clone)"));
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<DroppableWB>(), d => d.GetComponent<CollectableWB>().itemDefinition == Scenes.apple);

		// the hole blocks another dig on the same spot
		Press("Interact", 90);
		// A second dig on the same spot must leave the hole count at 1, not 2.
		Assert.Single(Game.Session.World.current.digHoles);
	}

	[Fact]
	public void FillSprinkleAndTheFountainCode()
	{
		var bottle = Tool(21, "Bottle", EquipType.BOTTLE);
		var water = Tool(22, "Water", EquipType.BOTTLE);
		// Water names the empty bottle as its base item. After sprinkling, the held slot turns
		// back into a bottle, and the later check for 2 bottles relies on that.
		water.baseItem = bottle;
		var seed = Scenes.Def<ItemDefinition>(23, "Seed");
		SeedBulbWB bulb = null;
		WaterValveWB[] valves = null;
		NewGame(objects =>
		{
			Scenes.lobbyInfo.digableGround = true;
			var source = Trigger<BottleableSource>("Pond", objects, -5f, 3f, 0.5f);
			// The pond's own trigger circle is handed to the source as its collider.
			source.collider = source.GetComponent<CircleCollider2D>();
			source.itemDefinition = water;

			// SprinkleTargetWB sits on the bulb's object, so sprinkling the bulb reaches it there.
			bulb = Wo<SeedBulbWB>("SeedBulb", objects, -1f, 4f, 0.5f, typeof(SprinkleTargetWB));
			bulb.sprinkleTarget = bulb.GetComponent<SprinkleTargetWB>();
			bulb.bulb = Part("Bulb", bulb);
			bulb.bulbInner = Part("Inner", bulb);
			bulb.bulbDeepInner = Part("DeepInner", bulb);
			bulb.seedCollectable = Scenes.Collectable("BulbSeed", bulb.transform, seed).GetComponent<CollectableWB>();
			// The seed lies 0.2 below the bulb, inside the bulb's 0.5 trigger.
			bulb.seedCollectable.transform.position = new Vector3(-1f, 3.8f, 0f);
			bulb.pollinateEmitter = Scenes.Burst("Pollen", bulb.transform);
			bulb.bulbOpenSprite = new Sprite { name = "bulb_open" };
			// Pollinating runs a cutscene whose single step calls back into the bulb's pollinate
			// action.
			bulb.pollinateCutscene = Scene(bulb.transform, Act(bulb, "pollinate"));

			var logic = Comp<WaterValveLogic>("ValveLogic", objects);
			// Valve0 stands at x 2 and Valve1 at x 4, both at y 4 with TURN prompts.
			logic.valves = valves = new[] { 2f, 4f }.Select((x, i) => Named(Wo<WaterValveWB>("Valve" + i, objects, x, 4f, 0.5f), "TURN")).ToArray();
			foreach (var valve in valves)
			{
				valve.valveWheel = Part(valve.name + "Wheel", valve);
				valve.sfxValveTurn = Scenes.SfxPit("valve");
				valve.disableLogic = logic;
			}
			// The order names the index-1 valve (x 4) first, then index 0 (x 2). The test turns 0,
			// 1, 0: the wrong first turn resets, and the last two turns match the order and set
			// water_on.
			logic.valveOrder = new[] { 1, 0 };
			logic.sceneName = Scenes.WORLD;
			// The flag is set in the world scene, and the fountain names this same flag as its
			// prerequisite.
			logic.sceneFlagName = "water_on";

			var fountain = Wo<WaterFountainWB>("Fountain", objects, 6f, -5f);
			fountain.slabSprites = Enumerable.Range(1, 4).Select(n => new Sprite { name = "slab" + n }).ToArray();
			// Four slab sprites, and three combo slabs at x 5, 6 and 7 under the fountain.
			fountain.comboSlabs = Enumerable.Range(0, 3).Select(i => Wo<WorldObject>("Slab" + i, fountain.transform, 5f + i, -5f)).ToArray();
			fountain.waterEmitters = new ParticleEmitter2D[0];
			// The floor switches are at x 5 and x 7, both at y -4. The player steps onto each and
			// then off to y -3 or y -2.
			fountain.floorSwitchLeft = Wo<FloorSwitchWB>("SwitchLeft", objects, 5f, -4f, 0.3f);
			fountain.floorSwitchRight = Wo<FloorSwitchWB>("SwitchRight", objects, 7f, -4f, 0.3f);
			// Each code entry pairs a number with a spin direction: 2 at -1, then 1 at +1. The
			// test uses the left switch first and the right second to match.
			fountain.numberCode = new[] { new WaterFountainWBCodeNumberInfo { number = 2, spinValue = -1 }, new WaterFountainWBCodeNumberInfo { number = 1, spinValue = 1 } };
			fountain.prerequisiteSceneFlag = "water_on";
			fountain.solvedCutscene = Scene(fountain.transform);
		});
		// Two empty bottles go into slots 0 and 1. The menu steps below move right to equip slot
		// 1.
		Player.AddInventoryItem(bottle);
		Player.AddInventoryItem(bottle);
		EquipFirstSlot();
		Press("Menu", 60); // the second bottle in hand instead of the first
		Hold("Horizontal", 1f);
		Press("UiInteract", 30);
		Press("UiCancel", 60);
		Assert.Equal(1, Player.equippedSlotIndex);
		// Before filling, the avatar's bottle component holds the empty bottle.
		Assert.Equal(bottle, Game.Session.playerAvatar.GetComponent<EquipBottle>().itemDefinition);

		// fill the held bottle at the pond, sprinkle the bulb: it blooms and gives its seed
		WalkTo(new Vector2(-5f, 3f));
		Press("Interact", 60);
		// Filling changes only the held slot 1 to water, and slot 0 keeps its empty bottle.
		Assert.Equal(water, Player.GetInventorySlotByIndex(1).itemDefinition);
		Assert.Equal(bottle, Player.GetInventorySlotByIndex(0).itemDefinition);
		WalkTo(new Vector2(-1f, 4f));
		// Sprinkling moves the bulb's state from 0 to 1 within these 300 frames. The next Interact
		// takes the seed and moves it to 2.
		Press("Interact", 300);
		Assert.Equal(1, bulb.worldObject.playerData.state);
		Assert.Equal(2, Player.GetInventoryItemCount(bottle));
		Press("Interact", 60);
		Assert.Equal(2, bulb.worldObject.playerData.state);
		Assert.Equal(1, Player.GetInventoryItemCount(seed));

		// the valves turn in their order (a wrong first turn starts over), then the water flows
		WalkTo(new Vector2(2f, 4f));
		Press("Interact", 60);
		WalkTo(new Vector2(4f, 4f));
		Press("Interact", 60);
		Assert.False(Player.IsSceneFlagSet(Scenes.WORLD, "water_on"));
		WalkTo(new Vector2(2f, 4f));
		Press("Interact", 60);
		Assert.True(Player.IsSceneFlagSet(Scenes.WORLD, "water_on"));
		// With the order solved, valve 0 no longer offers an interaction.
		Assert.False(valves[0].worldObject.canInteract);

		// the fountain code: spin left past one slab, then right past one
		WalkTo(new Vector2(5f, -4f));
		// Standing on the left switch for 42 frames spins past one slab. Walking off to (6, -3)
		// leaves the switch before the right one is used.
		Frames(42);
		WalkTo(new Vector2(6f, -3f));
		// One code entry alone must not set the global solved flag, which uses a null scene.
		Assert.False(Player.IsSceneFlagSet(null, WaterFountainWB.SCENE_FLAG_FOUNTAIN_SOLVED));
		WalkTo(new Vector2(7f, -4f));
		Frames(42);
		WalkTo(new Vector2(7f, -2f));
		Assert.True(Player.IsSceneFlagSet(null, WaterFountainWB.SCENE_FLAG_FOUNTAIN_SOLVED));
	}

	[Fact]
	public void LightAndPutOutTorches()
	{
		// The red definition is the colour key. The carry torch's liftable and the skull logic's
		// only colour entry share it.
		var red = Scenes.Def<LiftableDefinition>(1, "RedTorch");
		TorchWB unlit = null, lighted = null, gated = null;
		LocalState maze = null;
		ColoredCarryTorchWB carry = null;
		ColoredSkullTorchWB skull = null;
		NewGame(objects =>
		{
			Scenes.lobbyInfo.digableGround = true;
			// TorchA starts lit and TorchB unlit. Both have 0.4 triggers that the player reaches
			// with the equipped torch.
			Torch("TorchA", objects, -6f, 3f, 0.4f, true);
			unlit = Torch("TorchB", objects, -3f, 4f, 0.4f, false);

			var watcher = Wo<TombWatcherWB>("Watcher", objects, 0f, 5f);
			watcher.sightHotspot = Trigger<Hotspot>("WatcherSight", objects, 0f, 4f, 0.4f);
			watcher.sfxDetected = watcher.sfxLaugh = Scenes.SfxPit("laugh");
			// The watcher's sight hotspot at (0, 4) and the maze reset at (2, 4) both act on
			// TorchB.
			watcher.torches = new[] { unlit };

			var reset = Trigger<Hotspot>("MazeStart", objects, 2f, 4f, 0.4f).gameObject.AddComponent<HeadMazeResetLogic>();
			reset.hotspot = reset.GetComponent<Hotspot>();
			reset.localState = maze = reset.gameObject.AddComponent<LocalState>();
			// The maze starts at state 1, and the maze flag is set after NewGame. Entering the
			// reset hotspot must clear both and relight TorchB.
			maze.state = 1;
			reset.sceneFlag = "maze";
			reset.torches = new[] { unlit };

			var lighter = Wo<TorchHotspotLighterWB>("Lighter", objects, 4f, 5.5f);
			lighter.hotspot = Trigger<Hotspot>("LighterSpot", objects, 4f, 4f, 0.4f);
			lighter.hotspot.onBoth = lighter.temporary = true;
			// TorchC has radius 0, so only the lighter's hotspot at (4, 4) can light it, not the
			// player's torch.
			lighter.torches = new[] { lighted = Torch("TorchC", objects, 4f, 5.5f, 0f, false) };

			var gate = Wo<OriginGateTorchesWB>("Gate", objects, 5f, 0f);
			// TorchD also has no trigger. Only the altar cutscene's activate_torches step lights
			// it.
			gate.torches = new[] { gated = Torch("TorchD", objects, 5f, 0.5f, 0f, false) };
			Altar(objects, Act(gate, "activate_torches"));

			var plot = Named(Wo<LiftablePlotWB>("Plot", objects, 6f, -3f, 0.5f), null, "PLACE");
			carry = Named(Wo<ColoredCarryTorchWB>("CarryTorch", objects, 6f, -3f, 0.5f, typeof(LiftableWB)), null, "LIFT");
			carry.GetComponent<LiftableWB>().definition = red;
			// The carry torch starts at the plot's position (6, -3) and is linked to that plot.
			carry.liftablePlot = plot;
			carry.innerTorch = Part("Inner", carry);
			carry.lightSpread = Part("Spread", carry);
			carry.emitter = Scenes.Burst("Flame", carry.transform);
			carry.emitterSprites = new Sprite[0];

			var logic = Comp<ColoredSkullTorchLogic>("SkullLogic", objects);
			// There is one colour entry, keyed by red. Lighting the skull from the red carry torch
			// sets colorInfoIndex to 0, and putting it out sets -1.
			logic.colorInfos = new[] { new ColoredSkullTorchLogicColorInfo { liftableDefinitionOne = red, emitterSprites = new[] { new Sprite { name = "red_flame" } }, glowColor = Color.white, spreadColor = Color.white } };
			logic.skullTorches = new[] { skull = Wo<ColoredSkullTorchWB>("Skull", objects, 6f, 2f, 0.5f) };
			skull.skullTorchLogic = logic;
			skull.emitter = Scenes.Burst("SkullFlame", skull.transform);
			skull.lightGlow = Light("Glow", skull.transform);
			skull.lightSpread = Light("Spread", skull.transform);
			skull.musicEmitterFlame = Music(skull.transform);
		});
		// The maze flag is set before walking, so the reset hotspot has a flag to clear.
		Player.SetSceneFlag(null, "maze");
		// The player's own torch is item 24, equipped from the first slot.
		Player.AddInventoryItem(Tool(24, "Torch", EquipType.TORCH));
		EquipFirstSlot();

		// the carried torch takes fire from a lit one and lights an unlit one
		WalkTo(new Vector2(-6f, 3f));
		Press("Interact", 60);
		WalkTo(new Vector2(-3f, 4f));
		Press("Interact", 60);
		Assert.True(unlit.lightsOn);

		// the tomb watcher's sight puts it out, the maze start lights it again
		WalkTo(new Vector2(0f, 4f));
		Assert.False(unlit.lightsOn);
		WalkTo(new Vector2(2f, 4f));
		Assert.True(unlit.lightsOn);
		Assert.Equal(0, maze.state);
		Assert.False(Player.IsSceneFlagSet(null, "maze"));

		// a temporary hotspot lighter: lit while the player stands in it
		WalkTo(new Vector2(4f, 4f));
		Assert.True(lighted.lightsOn);
		WalkTo(new Vector2(4f, 2f));
		Assert.False(lighted.lightsOn);

		// the origin gate's torches light from a cutscene
		WalkTo(new Vector2(4f, 0.3f));
		Press("Interact", 60);
		Assert.True(gated.lightsOn);

		// a coloured carry torch lights the skull torch in its colour; with empty hands it goes out
		WalkTo(new Vector2(6f, -2.6f));
		// Lifting the carry torch at (6, -2.6) hides its inner flame. Lighting the skull from it
		// then sets colour 0.
		Press("AltInteract", 60);
		Assert.False(carry.innerTorch.gameObject.activeInHierarchy);
		WalkTo(new Vector2(6f, 1.6f));
		Press("Interact", 60);
		Assert.Equal(0, skull.colorInfoIndex);
		// Setting the carry torch back on its plot shows the inner flame again and empties the
		// hands, so the skull offers EXTINGUISH.
		WalkTo(new Vector2(6f, -2.6f));
		Press("AltInteract", 60);
		Assert.True(carry.innerTorch.gameObject.activeInHierarchy);
		WalkTo(new Vector2(6f, 1.6f));
		Assert.Equal("EXTINGUISH", skull.worldObject.interactionName);
		Press("Interact", 60);
		Assert.Equal(-1, skull.colorInfoIndex);
	}

	[Fact]
	public void CarryAndPush()
	{
		LiftablePlotWB plotA = null, plotB = null;
		LiftableWB pot = null;
		PushPullWB block = null;
		GoalZone goal = null;
		NewGame(objects =>
		{
			plotA = Named(Wo<LiftablePlotWB>("PlotA", objects, -5f, 3f, 0.5f), null, "PLACE");
			plotB = Named(Wo<LiftablePlotWB>("PlotB", objects, -2f, 3f, 0.5f), null, "PLACE");
			// The pot starts at PlotA's position (-5, 3).
			pot = Named(Wo<LiftableWB>("Pot", objects, -5f, 3f, 0.5f), null, "LIFT");
			pot.definition = Scenes.Def<LiftableDefinition>(2, "Pot");

			// GoalZoneBall on the block lets the goal zone count it as one of its target balls.
			block = Named(Wo<PushPullWB>("Block", objects, 5f, -4f, 0.9f, typeof(BoxCollider2D), typeof(GoalZoneBall)), null, "GRAB");
			block.solidCollider = block.GetComponent<BoxCollider2D>();
			block.horizontalHeight = 1f;
			block.movementSpeedScaler = 0.5f;
			block.sfxDrag = Scenes.SfxPit("drag");

			goal = Trigger<GoalZone>("Goal", objects, 7.5f, -4f, 0.5f);
			goal.targetBalls.Add(block.GetComponent<GoalZoneBall>());
			goal.enterList.Add(new GameConditionsActions());
			// Entering the goal with the ball runs the enter list, whose single action sets
			// ball_in. The test reads that flag with a null scene.
			goal.enterList[0].actions.Add(new GameAction { type = GameActionType.SET_SCENE_FLAG, flagName = "ball_in" });
		});

		// lift the pot off one plot and set it down on the other
		WalkTo(new Vector2(-5f, 2.6f));
		Press("AltInteract", 60);
		Assert.Same(pot, Game.Session.playerAvatar.character.liftable);
		Assert.Null(plotA.liftable);
		WalkTo(new Vector2(-2f, 2.6f));
		Press("AltInteract", 60);
		Assert.Null(Game.Session.playerAvatar.character.liftable);
		Assert.Same(pot, plotB.liftable);
		// Placing records state 1 and the plot's position (-2, 3), not the player's spot (-2,
		// 2.6).
		Assert.Equal(1, pot.worldObject.playerData.state);
		Assert.Equal(new Vector2(-2f, 3f), pot.worldObject.playerData.position);

		// grab the block (held), push it east into the goal zone, let go
		WalkTo(new Vector2(4.1f, -4f));
		// The button is held with SetButton instead of Press, so the grab lasts through both Hold
		// calls. Releasing it ends the grab.
		Input.SetButton("AltInteract", true);
		Frames(2);
		// The row is read once the grab has settled, and after the vertical hold it must match to
		// 3 decimal places.
		float row = PlayerPosition.y;
		Hold("Vertical", 1f, 20); // the grab locks the player to the block's row
		// At movementSpeedScaler 0.5, 75 frames east must bring the block from x 5 into 7 to 8,
		// which covers the goal at 7.5.
		Hold("Horizontal", 1f, 75);
		Input.SetButton("AltInteract", false);
		Frames(2);
		Assert.Equal(row, PlayerPosition.y, 3);
		Assert.InRange(block.transform.position.x, 7f, 8f);
		Assert.Contains(block.GetComponent<GoalZoneBall>(), goal.inBalls);
		Assert.True(Player.IsSceneFlagSet(null, "ball_in"));
		Assert.Equal(1, block.worldObject.playerData.state);
		// Letting go must clear the avatar's direction lock.
		Assert.Equal(0, Game.Session.playerAvatar.moveDirectionLock);
	}

	[Fact]
	public void TreesAndPlants()
	{
		var pear = Scenes.Def<ItemDefinition>(30, "Pear");
		pear.worldSprite = new Sprite { name = "pear" };
		FruitWB fruit = null;
		FoliageTuffleWB bush = null;
		TreeHealingEffectWB healing = null;
		SpiralTreeWB spiral = null;
		TreasurePileWB treasure = null;
		Cutscene heal = null;
		NewGame(objects =>
		{
			// Five points close the rectangle by repeating the first corner.
			Comp<EdgeCollider2D>("Perimeter", objects).points = new[] { new Vector2(-8f, -6f), new Vector2(8f, -6f), new Vector2(8f, 6f), new Vector2(-8f, 6f), new Vector2(-8f, -6f) };

			var tree = Named(Wo<TreeWB>("Tree", objects, -5f, 3f, 0.6f), "SHAKE");
			tree.leaves = Wo<WorldObject>("Leaves", tree.transform, -5f, 4f);
			tree.trunkShakeDegrees = tree.leavesShakeDegrees = 5f;
			tree.shakeDuration = 0.5f;
			tree.sfxShake = tree.sfxFruitDrop = Scenes.SfxPit("shake");
			fruit = Wo<FruitWB>("Fruit", tree.transform, -5f, 4f, 0f, typeof(ItemTimeSwapWB));
			fruit.tree = tree;
			fruit.dropPosition = new Vector2(1f, -1f);
			fruit.stayOnGround = fruit.regrowth = true;
			// Regrowth comes 8 clock minutes after pick-up. The 120-frame wait is what brings the
			// fruit's state back to 0.
			fruit.regrowthClockMins = 8;
			fruit.itemTimeSwap = fruit.GetComponent<ItemTimeSwapWB>();
			// This list is replaced after NewGame with one keyed to the current clock.
			fruit.itemTimeSwap.swapInfos = new[] { new ItemTimeSwapWBSwapInfo { itemDefinition = pear, clockMins = 1439 } };

			bush = Wo<FoliageTuffleWB>("Bush", objects, -2f, 4f, 0.4f);
			bush.bounceFactor = 0.2f;
			bush.tuffleDuration = 0.6f;

			// The sick tree is a Character with a collider, rigidbody, nav agent and animator. The
			// healing effect is pointed at it through healCharacterDef.
			var sick = Comp<Character>("SickTree", objects, typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(PolyNavAgent), typeof(Animator));
			sick.definition = Scenes.Def<CharacterDefinition>(3, "SickTree");
			sick.viewFront = Comp<CharacterView>("ViewFront", sick.transform);
			sick.viewBack = Comp<CharacterView>("ViewBack", sick.transform);
			sick.viewFront.character = sick.viewBack.character = sick;
			healing = Wo<TreeHealingEffectWB>("Healing", objects, 4f, 5f);
			healing.healingEmitter = Scenes.Burst("HealSparks", healing.transform);
			healing.healingGlow = Comp<SpriteRenderer>("Glow", healing.transform);
			healing.healingGlowUnder = Comp<SpriteRenderer>("GlowUnder", healing.transform);
			// Both glows start transparent, so the 0.4 alpha checked mid-cutscene comes from the
			// heal action.
			healing.healingGlow.color = healing.healingGlowUnder.color = Color.clear;
			healing.healCharacterDef = sick.definition;

			spiral = Wo<SpiralTreeWB>("SpiralTree", objects, 6f, 5f);
			spiral.healedSpriteGroup = Comp<SpriteGroupFX>("Healed", spiral.transform);
			spiral.healedSpriteGroup.spriteRenderers = new SpriteRenderer[0];
			spiral.healedGlow = Comp<FadePulseGroupFX>("HealedGlow", spiral.transform);
			spiral.healedGlow.spriteRenderers = new SpriteRenderer[0];
			spiral.musicEmitterPulse = Music(spiral.transform);
			spiral.healingGlow = Part("SpiralGlow", spiral);
			spiral.healingEmitter = Scenes.Burst("SpiralSparks", spiral.transform);

			treasure = Wo<TreasurePileWB>("Treasure", objects, 6f, -4f);
			treasure.totemEmitters = new[] { Scenes.Burst("Totem", treasure.transform) };
			treasure.treasureEmitter = Scenes.Burst("Glitter", treasure.transform);
			treasure.treasureSprites = new[] { treasure.GetComponent<SpriteRenderer>() };
			treasure.treasureColliders = new[] { Comp<BoxCollider2D>("Gold", treasure.transform) };
			treasure.treasureColliders[0].transform.position = new Vector3(6f, -4f, 0f);
			treasure.sfxFadeIn = Scenes.SfxPit("treasure");

			heal = Altar(objects, Act(healing, "heal"), Act(spiral, "heal_tree"), Act(treasure, "summon_treasure"));
		});
		// the tree bears pears until two clock minutes from now, apples after
		fruit.itemTimeSwap.swapInfos = new[] { new ItemTimeSwapWBSwapInfo { itemDefinition = pear, clockMins = Game.Session.Clock.DayMinutesElapsed(0) + 2 }, new ItemTimeSwapWBSwapInfo { itemDefinition = Scenes.apple, clockMins = 1439 } };
		// No frames have passed yet, so the clock is still under the +2 cutoff and the fruit is a
		// pear. After 60 frames it is past the cutoff and the fruit is an apple.
		Assert.Same(pear, fruit.itemDefinition);
		Frames(60);
		Assert.Same(Scenes.apple, fruit.itemDefinition);

		// shake the tree: the fruit drops, is picked up, and grows back
		WalkTo(new Vector2(-5f, 2.5f));
		Press("Interact", 60);
		// The fruit's state goes to 1 when shaken loose, 2 once picked up, and 0 once it has grown
		// back.
		Assert.Equal(1, fruit.worldObject.playerData.state);
		WalkTo(new Vector2(-4f, 2f));
		Press("Interact", 40);
		Assert.Equal(1, Player.GetInventoryItemCount(Scenes.apple));
		Assert.Equal(2, fruit.worldObject.playerData.state);
		Frames(120);
		Assert.Equal(0, fruit.worldObject.playerData.state);

		// the bush tuffles as the player brushes through it
		WalkTo(new Vector2(-2f, 3.6f), 60);
		// Walking through the bush for 60 frames must move its scale away from 1.
		Assert.NotEqual(Vector3.one, bush.transform.localScale);

		// a cutscene heals the sick tree, heals the spiral tree and summons the treasure
		WalkTo(new Vector2(4f, 0.3f));
		// 180 frames into the cutscene the healing glow stands at 0.4 alpha. 1320 frames later the
		// cutscene has ended and the glow has faded to 0.
		Press("Interact", 180);
		Assert.Equal(0.4f, healing.healingGlow.color.a, 2);
		Frames(1320);
		Assert.False(Game.Session.Cutscenes.IsCutsceneActive(heal));
		Assert.Equal(0f, healing.healingGlow.color.a, 2);
		Assert.Equal(1, spiral.worldObject.playerData.state);
		Assert.Equal(1f, spiral.healedSpriteGroup.alpha);
		Assert.Equal(1, treasure.worldObject.playerData.state);
		// The gold collider is still at the treasure's place, and the treasure sprite is fully
		// opaque.
		Assert.Equal(new Vector3(6f, -4f, 0f), treasure.treasureColliders[0].transform.position);
		Assert.Equal(1f, treasure.treasureSprites[0].color.a);
	}
}
