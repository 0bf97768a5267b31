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
}
