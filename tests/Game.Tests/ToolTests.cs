using System;
using System.Linq;
using UnityEngine;
using Xunit;

// J21-J25: tools and world actions (shovel, bottle, torches, carry and push, trees), played with the example's world scene.
public class ToolTests : Play
{
	// a world object with a sprite, a saved id and a trigger of the given radius (0: none)
	static GameObject Wo(string name, Transform parent, float x, float y, float radius, params Type[] more)
	{
		var go = Scenes.Obj(name, parent, new[] { typeof(SpriteRenderer), typeof(UniqueId), typeof(WorldObject) }.Concat(more).ToArray());
		go.transform.position = new Vector3(x, y, 0f);
		go.GetComponent<UniqueId>().uId = Scenes.WORLD + "/" + name;
		if (radius > 0f)
		{
			var c = go.AddComponent<CircleCollider2D>();
			c.isTrigger = true;
			c.radius = radius;
		}
		return go;
	}

	static ItemDefinition Tool(int id, string name, EquipType type)
	{
		var item = Scenes.Def<ItemDefinition>(id, name);
		item.itemName = name;
		item.useType = ItemUseType.EQUIP;
		item.equipType = type;
		item.uiSprite = item.worldSprite = item.useSprite = new Sprite { name = name };
		return item;
	}

	// the clip events of the tool animations: the tool reaches its target (steps), then the clip ends
	static void ToolClips(string clip, params float[] steps)
	{
		var animator = Game.Session.playerAvatar.GetComponent<Animator>();
		foreach (float t in steps) animator.AddClipEvent(clip, t, "AnimationStep");
		animator.AddClipEvent(clip, steps.Last() + 0.1f, "UnfreezeMovement");
	}

	// equips the item in the first inventory slot from the inventory screen
	static void EquipFirstSlot()
	{
		Press("Menu", 60);
		Press("UiInteract", 30);
		Press("UiCancel", 60);
	}

	static Cutscene Scene(Transform parent, params CutsceneStep[] steps)
	{
		var cutscene = Scenes.Obj("Cutscene", parent, typeof(Cutscene)).GetComponent<Cutscene>();
		cutscene.steps.AddRange(steps);
		return cutscene;
	}

	static FloorSwitchWB Switch(string name, Transform parent, float x, float y)
	{
		return Wo(name, parent, x, y, 0.3f, typeof(FloorSwitchWB)).GetComponent<FloorSwitchWB>();
	}

	static TorchWB Torch(string name, Transform parent, float x, float y, float radius, bool lit)
	{
		var torch = Wo(name, parent, x, y, radius, typeof(TorchWB)).GetComponent<TorchWB>();
		torch.worldLights = new[] { Scenes.Obj(name + "Light", torch.transform, typeof(SpriteRenderer), typeof(WorldLightFX)).GetComponent<WorldLightFX>() };
		torch.particleEmitters = new ParticleEmitter2D[0];
		torch.onByDefault = lit;
		return torch;
	}

	static Hotspot Spot(string name, Transform parent, float x, float y)
	{
		var spot = Scenes.Obj(name, parent, typeof(CircleCollider2D), typeof(Hotspot)).GetComponent<Hotspot>();
		spot.transform.position = new Vector3(x, y, 0f);
		spot.GetComponent<CircleCollider2D>().isTrigger = true;
		spot.GetComponent<CircleCollider2D>().radius = 0.4f;
		return spot;
	}

	static MusicEmitter Music(Transform parent)
	{
		var music = Scenes.Obj("Music", parent, typeof(MusicEmitter)).GetComponent<MusicEmitter>();
		music.musicClip = new AudioClip { name = "flame" };
		music.ignoreClock = true;
		return music;
	}

	[Fact]
	public void J21_DigWithTheShovel()
	{
		var shovel = Tool(20, "Shovel", EquipType.SHOVEL);
		DigZone zone = null;
		MineCrackHoleWB crackHole = null;
		DirtPileShovelWB pile = null;
		NewGame(objects =>
		{
			Scenes.lobbyInfo.digableGround = true;
			var hole = Engine.MakePrefab(Wo("DigHole", null, 0f, 0f, 0f, typeof(DigHoleWB))).GetComponent<DigHoleWB>();
			var digPile = Engine.MakePrefab(Wo("DigPile", null, 0f, 0f, 0f, typeof(DigPileWB))).GetComponent<DigPileWB>();
			digPile.digHolePrefab = hole;
			Game.Session.prefabLibrary.digPile = digPile;

			pile = Wo("DirtPile", objects, 0f, -3.5f, 0f, typeof(BoxCollider2D), typeof(DirtPileShovelWB)).GetComponent<DirtPileShovelWB>();
			pile.boxCollider = pile.GetComponent<BoxCollider2D>();
			pile.shadow = Wo("Shadow", pile.transform, 0f, -3.5f, 0f).GetComponent<WorldObject>();
			pile.shovelCollectable = Scenes.Collectable("PileShovel", pile.transform, shovel).GetComponent<CollectableWB>();
			pile.shovelCollectable.GetComponent<UniqueId>().uId = Scenes.WORLD + "/PileShovel";

			zone = Scenes.Obj("DigZone", objects, typeof(BoxCollider2D), typeof(UniqueId), typeof(DigZone)).GetComponent<DigZone>();
			zone.transform.position = new Vector3(3f, 2f, 0f);
			zone.GetComponent<BoxCollider2D>().isTrigger = true;
			zone.GetComponent<UniqueId>().uId = Scenes.WORLD + "/DigZone";
			zone.itemDefinition = Scenes.apple;

			crackHole = Wo("CrackHole", objects, 3f, 2f, 0f, typeof(MineCrackHoleWB)).GetComponent<MineCrackHoleWB>();
			crackHole.crack = Wo("Crack", crackHole.transform, 3f, 2f, 0f).GetComponent<WorldObject>();
			crackHole.hole = Wo("Hole", crackHole.transform, 3f, 2f, 0f).GetComponent<WorldObject>();
			crackHole.darkness = Wo("Darkness", crackHole.transform, 3f, 2f, 0f).GetComponent<WorldObject>();
			crackHole.digZone = zone;

			Wo("Popper", objects, 3.1f, 2f, 0.2f, typeof(DigPopperWB));
		});
		ToolClips("dig", 0.2f, 0.4f);

		// the shovel sticks out of a dirt pile: picking it up flattens the pile
		WalkTo(new Vector2(0f, -3f));
		Press("Interact", 60);
		Assert.Equal(1, Player.GetInventoryItemCount(shovel));
		Assert.False(pile.boxCollider.enabled);

		EquipFirstSlot();
		Assert.True(Game.Session.playerAvatar.character.IsEquipped());

		WalkTo(new Vector2(3f, 2f));
		Press("Interact", 90);
		Assert.True(Player.IsDigZoneComplete(zone));
		Assert.Equal(1, crackHole.worldObject.playerData.state);
		Assert.Single(Game.Session.World.current.digHoles);
		Assert.Null(GameObject.Find("Popper"));
		Assert.Null(GameObject.Find("DigPile(Clone)"));
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<DroppableWB>(), d => d.GetComponent<CollectableWB>().itemDefinition == Scenes.apple);

		// the hole blocks another dig on the same spot
		Press("Interact", 90);
		Assert.Single(Game.Session.World.current.digHoles);
	}

	[Fact]
	public void J22_FillSprinkleAndTheFountainCode()
	{
		var bottle = Tool(21, "Bottle", EquipType.BOTTLE);
		var water = Tool(22, "Water", EquipType.BOTTLE);
		water.baseItem = bottle;
		var seed = Scenes.Def<ItemDefinition>(23, "Seed");
		SeedBulbWB bulb = null;
		WaterValveWB[] valves = null;
		WaterFountainWB fountain = null;
		NewGame(objects =>
		{
			Scenes.lobbyInfo.digableGround = true;
			var source = Scenes.Obj("Pond", objects, typeof(CircleCollider2D), typeof(BottleableSource)).GetComponent<BottleableSource>();
			source.transform.position = new Vector3(-5f, 3f, 0f);
			source.collider = source.GetComponent<CircleCollider2D>();
			source.collider.isTrigger = true;
			source.itemDefinition = water;

			bulb = Wo("SeedBulb", objects, -1f, 4f, 0.5f, typeof(SprinkleTargetWB), typeof(SeedBulbWB)).GetComponent<SeedBulbWB>();
			bulb.sprinkleTarget = bulb.GetComponent<SprinkleTargetWB>();
			bulb.bulb = Wo("Bulb", bulb.transform, -1f, 4f, 0f).GetComponent<WorldObject>();
			bulb.bulbInner = Wo("Inner", bulb.transform, -1f, 4f, 0f).GetComponent<WorldObject>();
			bulb.bulbDeepInner = Wo("DeepInner", bulb.transform, -1f, 4f, 0f).GetComponent<WorldObject>();
			bulb.seedCollectable = Scenes.Collectable("BulbSeed", bulb.transform, seed).GetComponent<CollectableWB>();
			bulb.seedCollectable.transform.position = new Vector3(-1f, 3.8f, 0f);
			bulb.pollinateEmitter = Scenes.Burst("Pollen", bulb.transform);
			bulb.bulbOpenSprite = new Sprite { name = "bulb_open" };
			bulb.pollinateCutscene = Scene(bulb.transform, new CutsceneStep { type = CutsceneStepType.WORLD_BEHAVIOR_ACTION, worldBehavior = bulb, stringValue = "pollinate" });

			var logic = Scenes.Obj("ValveLogic", objects, typeof(WaterValveLogic)).GetComponent<WaterValveLogic>();
			valves = new[] { 2f, 4f }.Select((x, i) => Wo("Valve" + i, objects, x, 4f, 0.5f, typeof(WaterValveWB)).GetComponent<WaterValveWB>()).ToArray();
			foreach (var valve in valves)
			{
				valve.GetComponent<WorldObject>().interactionName = "TURN";
				valve.valveWheel = Wo(valve.name + "Wheel", valve.transform, valve.transform.position.x, 4f, 0f).GetComponent<WorldObject>();
				valve.sfxValveTurn = Scenes.SfxPit("valve");
				valve.disableLogic = logic;
			}
			logic.valves = valves;
			logic.valveOrder = new[] { 1, 0 };
			logic.sceneName = Scenes.WORLD;
			logic.sceneFlagName = "water_on";

			fountain = Wo("Fountain", objects, 6f, -5f, 0f, typeof(WaterFountainWB)).GetComponent<WaterFountainWB>();
			fountain.slabSprites = Enumerable.Range(1, 4).Select(n => new Sprite { name = "slab" + n }).ToArray();
			fountain.comboSlabs = Enumerable.Range(0, 3).Select(i => Wo("Slab" + i, fountain.transform, 5f + i, -5f, 0f).GetComponent<WorldObject>()).ToArray();
			fountain.waterEmitters = new ParticleEmitter2D[0];
			fountain.floorSwitchLeft = Switch("SwitchLeft", objects, 5f, -4f);
			fountain.floorSwitchRight = Switch("SwitchRight", objects, 7f, -4f);
			fountain.numberCode = new[] { new WaterFountainWBCodeNumberInfo { number = 2, spinValue = -1 }, new WaterFountainWBCodeNumberInfo { number = 1, spinValue = 1 } };
			fountain.prerequisiteSceneFlag = "water_on";
			fountain.solvedCutscene = Scene(fountain.transform);
		});
		ToolClips("fill", 0.2f);
		ToolClips("sprinkle", 0.2f);
		Player.AddInventoryItem(bottle);
		EquipFirstSlot();

		// fill the bottle at the pond, sprinkle the bulb: it blooms and gives its seed
		WalkTo(new Vector2(-5f, 3f));
		Press("Interact", 60);
		Assert.Equal(1, Player.GetInventoryItemCount(water));
		WalkTo(new Vector2(-1f, 4f));
		Press("Interact", 300);
		Assert.Equal(1, bulb.worldObject.playerData.state);
		Assert.Equal(1, Player.GetInventoryItemCount(bottle));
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
		Assert.False(valves[0].worldObject.canInteract);

		// the fountain code: spin left past one slab, then right past one
		WalkTo(new Vector2(5f, -4f));
		Frames(42);
		WalkTo(new Vector2(6f, -3f));
		Assert.False(Player.IsSceneFlagSet(null, WaterFountainWB.SCENE_FLAG_FOUNTAIN_SOLVED));
		WalkTo(new Vector2(7f, -4f));
		Frames(42);
		WalkTo(new Vector2(7f, -2f));
		Assert.True(Player.IsSceneFlagSet(null, WaterFountainWB.SCENE_FLAG_FOUNTAIN_SOLVED));
	}

	[Fact]
	public void J23_LightAndPutOutTorches()
	{
		var red = Scenes.Def<LiftableDefinition>(1, "RedTorch");
		TorchWB lit = null, unlit = null, lighted = null, gated = null;
		LocalState maze = null;
		ColoredCarryTorchWB carry = null;
		ColoredSkullTorchWB skull = null;
		NewGame(objects =>
		{
			Scenes.lobbyInfo.digableGround = true;
			lit = Torch("TorchA", objects, -6f, 3f, 0.4f, true);
			unlit = Torch("TorchB", objects, -3f, 4f, 0.4f, false);

			var watcher = Wo("Watcher", objects, 0f, 5f, 0f, typeof(TombWatcherWB)).GetComponent<TombWatcherWB>();
			watcher.sightHotspot = Spot("WatcherSight", objects, 0f, 4f);
			watcher.sfxDetected = watcher.sfxLaugh = Scenes.SfxPit("laugh");
			watcher.torches = new[] { unlit };

			var reset = Spot("MazeStart", objects, 2f, 4f).gameObject.AddComponent<HeadMazeResetLogic>();
			reset.hotspot = reset.GetComponent<Hotspot>();
			reset.localState = maze = reset.gameObject.AddComponent<LocalState>();
			maze.state = 1;
			reset.sceneFlag = "maze";
			reset.torches = new[] { unlit };

			var lighter = Wo("Lighter", objects, 4f, 5.5f, 0f, typeof(TorchHotspotLighterWB)).GetComponent<TorchHotspotLighterWB>();
			lighter.hotspot = Spot("LighterSpot", objects, 4f, 4f);
			lighter.hotspot.onBoth = true;
			lighter.temporary = true;
			lighter.torches = new[] { lighted = Torch("TorchC", objects, 4f, 5.5f, 0f, false) };

			var gate = Wo("Gate", objects, 5f, 0f, 0f, typeof(OriginGateTorchesWB)).GetComponent<OriginGateTorchesWB>();
			gate.torches = new[] { gated = Torch("TorchD", objects, 5f, 0.5f, 0f, false) };
			var altar = Wo("Altar", objects, 4f, 0f, 0.5f, typeof(StartCutsceneWB)).GetComponent<StartCutsceneWB>();
			altar.GetComponent<WorldObject>().interactionName = "PRAY";
			altar.cutscene = Scene(altar.transform, new CutsceneStep { type = CutsceneStepType.WORLD_BEHAVIOR_ACTION, worldBehavior = gate, stringValue = "activate_torches" });

			var plot = Wo("Plot", objects, 6f, -3f, 0.5f, typeof(LiftablePlotWB)).GetComponent<LiftablePlotWB>();
			plot.GetComponent<WorldObject>().altInteractionName = "PLACE";
			carry = Wo("CarryTorch", objects, 6f, -3f, 0.5f, typeof(LiftableWB), typeof(ColoredCarryTorchWB)).GetComponent<ColoredCarryTorchWB>();
			carry.GetComponent<WorldObject>().altInteractionName = "LIFT";
			carry.GetComponent<LiftableWB>().definition = red;
			carry.liftablePlot = plot;
			carry.innerTorch = Wo("Inner", carry.transform, 6f, -3f, 0f).GetComponent<WorldObject>();
			carry.lightSpread = Wo("Spread", carry.transform, 6f, -3f, 0f).GetComponent<WorldObject>();
			carry.emitter = Scenes.Burst("Flame", carry.transform);
			carry.emitterSprites = new Sprite[0];

			var logic = Scenes.Obj("SkullLogic", objects, typeof(ColoredSkullTorchLogic)).GetComponent<ColoredSkullTorchLogic>();
			logic.colorInfos = new[] { new ColoredSkullTorchLogicColorInfo { liftableDefinitionOne = red, emitterSprites = new[] { new Sprite { name = "red_flame" } }, glowColor = Color.white, spreadColor = Color.white } };
			skull = Wo("Skull", objects, 6f, 2f, 0.5f, typeof(ColoredSkullTorchWB)).GetComponent<ColoredSkullTorchWB>();
			logic.skullTorches = new[] { skull };
			skull.skullTorchLogic = logic;
			skull.emitter = Scenes.Burst("SkullFlame", skull.transform);
			skull.lightGlow = Scenes.Obj("Glow", skull.transform, typeof(SpriteRenderer), typeof(WorldLightFX)).GetComponent<WorldLightFX>();
			skull.lightSpread = Scenes.Obj("Spread", skull.transform, typeof(SpriteRenderer), typeof(WorldLightFX)).GetComponent<WorldLightFX>();
			skull.musicEmitterFlame = Music(skull.transform);
		});
		ToolClips("torch", 0.2f);
		Player.SetSceneFlag(null, "maze");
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
		Press("AltInteract", 60);
		Assert.False(carry.innerTorch.gameObject.activeInHierarchy);
		WalkTo(new Vector2(6f, 1.6f));
		Press("Interact", 60);
		Assert.Equal(0, skull.colorInfoIndex);
		WalkTo(new Vector2(6f, -2.6f));
		Press("AltInteract", 60);
		Assert.True(carry.innerTorch.gameObject.activeInHierarchy);
		WalkTo(new Vector2(6f, 1.6f));
		Assert.Equal("EXTINGUISH", skull.worldObject.interactionName);
		Press("Interact", 60);
		Assert.Equal(-1, skull.colorInfoIndex);
	}

	[Fact]
	public void J24_CarryAndPush()
	{
		LiftablePlotWB plotA = null, plotB = null;
		LiftableWB pot = null;
		PushPullWB block = null;
		GoalZone goal = null;
		NewGame(objects =>
		{
			plotA = Wo("PlotA", objects, -5f, 3f, 0.5f, typeof(LiftablePlotWB)).GetComponent<LiftablePlotWB>();
			plotB = Wo("PlotB", objects, -2f, 3f, 0.5f, typeof(LiftablePlotWB)).GetComponent<LiftablePlotWB>();
			foreach (var plot in new[] { plotA, plotB }) plot.GetComponent<WorldObject>().altInteractionName = "PLACE";
			pot = Wo("Pot", objects, -5f, 3f, 0.5f, typeof(LiftableWB)).GetComponent<LiftableWB>();
			pot.GetComponent<WorldObject>().altInteractionName = "LIFT";
			pot.definition = Scenes.Def<LiftableDefinition>(2, "Pot");

			block = Wo("Block", objects, 5f, -4f, 0.9f, typeof(BoxCollider2D), typeof(GoalZoneBall), typeof(PushPullWB)).GetComponent<PushPullWB>();
			block.GetComponent<WorldObject>().altInteractionName = "GRAB";
			block.solidCollider = block.GetComponent<BoxCollider2D>();
			block.horizontalHeight = 1f;
			block.movementSpeedScaler = 0.5f;
			block.sfxDrag = Scenes.SfxPit("drag");

			goal = Scenes.Obj("Goal", objects, typeof(BoxCollider2D), typeof(GoalZone)).GetComponent<GoalZone>();
			goal.transform.position = new Vector3(7.5f, -4f, 0f);
			goal.GetComponent<BoxCollider2D>().isTrigger = true;
			goal.targetBalls.Add(block.GetComponent<GoalZoneBall>());
			var flag = new GameConditionsActions();
			flag.actions.Add(new GameAction { type = GameActionType.SET_SCENE_FLAG, flagName = "ball_in" });
			goal.enterList.Add(flag);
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
		Assert.Equal(1, pot.worldObject.playerData.state);
		Assert.Equal(new Vector2(-2f, 3f), pot.worldObject.playerData.position);

		// grab the block (held), push it east into the goal zone, let go
		WalkTo(new Vector2(4.1f, -4f));
		Input.SetButton("AltInteract", true);
		Frames(2);
		float row = PlayerPosition.y;
		Hold("Vertical", 1f, 20);
		Hold("Horizontal", 1f, 75);
		Input.SetButton("AltInteract", false);
		Frames(2);
		Assert.Equal(row, PlayerPosition.y, 3);
		Assert.InRange(block.transform.position.x, 7f, 8f);
		Assert.Contains(block.GetComponent<GoalZoneBall>(), goal.inBalls);
		Assert.True(Player.IsSceneFlagSet(null, "ball_in"));
		Assert.Equal(1, block.worldObject.playerData.state);
		Assert.Equal(0, Game.Session.playerAvatar.moveDirectionLock);
	}
}
