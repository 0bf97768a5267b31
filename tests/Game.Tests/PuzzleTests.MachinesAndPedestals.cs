using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Puzzles built in the example's world scene and played with the player's input.
public partial class PuzzleTests : Play
{
	// a world object without a trigger (a visual part or a piece the puzzle reads)
	static WorldObject Part(string name, Transform parent, params Type[] more)
	{
		var types = new List<Type> { typeof(SpriteRenderer), typeof(UniqueId), typeof(WorldObject) };
		types.AddRange(more);
		var go = Scenes.Obj(name, parent, types.ToArray());
		// The id has the form world scene + "/" + name, the same string later used to look up
		// saved player data, so part names must be unique within the scene.
		go.GetComponent<UniqueId>().uId = Scenes.WORLD + "/" + name;
		return go.GetComponent<WorldObject>();
	}

	// a cutscene whose steps end by setting the scene flag "flag" (so a test sees it ran)
	static Cutscene Scene(Transform parent, string flag, params CutsceneStep[] steps)
	{
		var cutscene = Scenes.Obj("Cutscene_" + flag, parent, typeof(Cutscene)).GetComponent<Cutscene>();
		cutscene.steps.AddRange(steps);
		// The flag step is appended after every given step and proceeds instantly, so once a test
		// sees the flag, all earlier steps have run.
		cutscene.steps.Add(new CutsceneStep { type = CutsceneStepType.GAME_ACTION, gameAction = new GameAction { type = GameActionType.SET_SCENE_FLAG, flagName = flag }, proceedType = CutsceneProceedType.INSTANT });
		return cutscene;
	}

	/// <summary>
	/// The step names the behavior's action by string. The test only passes if the behavior knows
	/// that name.
	/// </summary>
	static CutsceneStep Action(WorldBehavior behavior, string action) => new CutsceneStep { type = CutsceneStepType.WORLD_BEHAVIOR_ACTION, worldBehavior = behavior, stringValue = action, proceedType = CutsceneProceedType.AUTOMATIC };

	/// <summary>
	/// Walks to the spot, presses the button, then waits "after" frames, 90 by default, for the
	/// result to settle.
	/// </summary>
	static void Use(float x, float y, string button = "Interact", int after = 90)
	{
		WalkTo(new Vector2(x, y));
		Press(button, after);
	}

	// an item a player can hand over
	static ItemDefinition Item(int id, string name)
	{
		var item = Scenes.Def<ItemDefinition>(id, name);
		item.itemName = name;
		item.giftable = true;
		item.uiSprite = item.worldSprite = new Sprite { name = name };
		return item;
	}

	// the hook's item list with these added: the puzzles find items by id
	static void Register(params ItemDefinition[] items)
	{
		var data = Game.Data;
		// Game.Data is replaced as a whole. The existing items stay in front, the new ones are
		// appended, and characters, badges and input carry over unchanged.
		Game.Data = new GameData(data.Items.GetAll().Concat(items).ToList(), data.Characters.GetAll(), data.Badges.GetAll(), data.Input.GetAll());
	}

	static ItemRecipientWB Recipient(GameObject go, string alt, int maxSlots = 1)
	{
		var recipient = go.AddComponent<ItemRecipientWB>();
		// With an empty list to start, each puzzle sets its own required items afterwards or
		// leaves the list empty.
		recipient.requiredItems = new ItemRecipientWBItemInfo[0];
		// Slots limit how many items the recipient takes at once. Machines that mix two items pass
		// 2.
		recipient.maxSlotCount = maxSlots;
		go.GetComponent<WorldObject>().altInteractionName = alt;
		return recipient;
	}

	// gives the items in these inventory slots (the screen's selection moves to each)
	static void Give(float x, float y, params int[] slots)
	{
		var inventory = Game.Session.gameCanvas.inventoryContainer.inventory;
		WalkTo(new Vector2(x, y));
		Press("AltInteract");
		foreach (int slot in slots)
		{
			// Math.Sign picks the direction: -1 moves left, +1 moves right, 0 once on the slot.
			// For example, going from slot 0 to slot 2 takes two right holds. The cap of 9 holds
			// ends the loop even if the slot is never reached.
			for (int i = 0; i < 9 && inventory.activeSlot.slotIndex != slot; i++) Hold("Horizontal", Math.Sign(slot - inventory.activeSlot.slotIndex));
			Press("UiAltInteract");
		}
		// Confirms the selection and hands over every item picked, then waits 60 frames.
		Press("UiInteract", 60);
	}

	static LiftablePlotWB SilentPlot(string name, Transform parent, float x, float y)
	{
		var go = Thing(name, parent, x, y, null, typeof(LiftablePlotWB));
		// Plots get a place interaction so the player can set a held liftable on them.
		go.GetComponent<WorldObject>().altInteractionName = "PLACE";
		return go.GetComponent<LiftablePlotWB>();
	}

	static LiftableWB SilentLiftable(string name, Transform parent, float x, float y, LiftableDefinition definition)
	{
		var go = Thing(name, parent, x, y, null, typeof(LiftableWB));
		// The lift interaction lets the player pick the object up from its spot.
		go.GetComponent<WorldObject>().altInteractionName = "LIFT";
		go.GetComponent<LiftableWB>().definition = definition;
		return go.GetComponent<LiftableWB>();
	}

	// lifts what stands at one spot and sets it on the plot at another
	static void Carry(Vector2 from, Vector2 to)
	{
		// The player stops 0.4 below each spot, facing up at it. For example, lifting at y 0.5
		// means standing at y 0.1.
		Use(from.x, from.y - 0.4f, "AltInteract", 60);
		Use(to.x, to.y - 0.4f, "AltInteract", 60);
	}

	// a heavy block the player pushes (a goal zone's ball), and a zone it can be pushed into
	static PushPullWB Block(string name, Transform parent, float x, float y)
	{
		var go = Thing(name, parent, x, y, null, typeof(BoxCollider2D), typeof(GoalZoneBall), typeof(PushPullWB));
		// The 0.9 radius matches the 0.9 offset in Push, so the player stands right at the block's
		// west edge when grabbing it.
		go.GetComponent<CircleCollider2D>().radius = 0.9f;
		go.GetComponent<WorldObject>().altInteractionName = "GRAB";
		var block = go.GetComponent<PushPullWB>();
		// The box is the solid body the push moves. The circle is the other collider on the
		// object.
		block.solidCollider = go.GetComponent<BoxCollider2D>();
		block.horizontalHeight = 1f;
		block.movementSpeedScaler = 0.5f;
		block.sfxDrag = Scenes.SfxPit("drag");
		return block;
	}

	static GoalZone Zone(string name, Transform parent, float x, float y)
	{
		var zone = Scenes.Obj(name, parent, typeof(BoxCollider2D), typeof(GoalZone)).GetComponent<GoalZone>();
		zone.transform.position = new Vector3(x, y, 0f);
		// The zone must be a trigger so a ball can enter it and be listed in inBalls instead of
		// being stopped at its edge.
		zone.GetComponent<BoxCollider2D>().isTrigger = true;
		return zone;
	}

	// grabs the block at x, y from its west side (held) and pushes it east for some frames
	static void Push(float x, float y, int frames)
	{
		WalkTo(new Vector2(x - 0.9f, y));
		// The grab button stays held for the whole push. Releasing it earlier would drop the block
		// before it moves.
		Input.SetButton("AltInteract", true);
		// Two frames let the grab take hold before any movement input arrives.
		Frames(2);
		Hold("Horizontal", 1f, frames);
		Input.SetButton("AltInteract", false);
		Frames(2);
	}

	static bool Flag(string name) => Player.IsSceneFlagSet(null, name);
	/// <summary>
	/// GameObject.Find only sees active objects, and a missing name makes the GetComponent call
	/// throw.
	/// </summary>
	static T Get<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

	[Fact]
	public void TimeGearsTurnWithTheLeverUntilTheCodeIsSet()
	{
		NewGame(objects =>
		{
			var lever = Thing("GearLever", objects, 0f, 3f, "PULL", typeof(TimeGearLeverWB)).GetComponent<TimeGearLeverWB>();
			lever.lever = Part("Handle", lever.transform);
			lever.liftables = new LiftableWB[0];
			lever.timeGears = new[] { 0, 1 }.Select(i =>
			{
				var gear = Part("Gear" + i, objects, typeof(TimeGearWB)).GetComponent<TimeGearWB>();
				gear.innerGear = Part("Inner" + i, gear.transform);
				return gear;
			}).ToArray();
			lever.rotationCode = new[] { 2, 6 };
			lever.solvedCutscene = Scene(lever.transform, "gears_cutscene");
			lever.sfxGearTurn = Scenes.SfxPit("gear_turn");
		});
		var gears = new[] { Get<WorldObject>("Gear0"), Get<WorldObject>("Gear1") };

		// The first turn sets the gears to 1 and 7, not the code 2 and 6, so nothing is solved.
		Use(0f, 2.6f, after: 150); // one turn: 1 and 7, not the code
		Assert.Equal(new[] { 1, 7 }, gears.Select(g => g.playerData.secondaryState));
		Assert.False(Flag("gears_solved"));
		Assert.Equal(0, Get<WorldObject>("GearLever").playerData.state);
		// localEulerAngles.z is kept in [0, 360), so a -45 degree turn reads as 315, and 315 - 360
		// = -45.
		Assert.Equal(-45f, Get<Transform>("Inner0").localEulerAngles.z - 360f, 1);

		Press("Interact", 150); // second turn: 2 and 6
		Assert.True(Flag("gears_solved"));
		Assert.True(Flag("gears_cutscene"));
		Assert.Equal(1, Get<WorldObject>("GearLever").playerData.state);
		// Each gear reaches state 1 once the code is set. The lever is locked afterwards.
		Assert.All(gears, g => Assert.Equal(1, g.playerData.state));
		Assert.False(Get<WorldObject>("GearLever").canInteract);
	}

	[Fact]
	public void TotemPolesSolveWhenTheHeadsStandInOrder()
	{
		ItemDefinition owl = Item(3, "Owl"), bear = Item(4, "Bear");
		NewGame(objects =>
		{
			Register(owl, bear);
			var logic = Scenes.Obj("TotemLogic", objects, typeof(TotemPolesLogic)).GetComponent<TotemPolesLogic>();
			logic.totemHeadInfos = new[] { owl, bear }.Select(i => new TotemPolesLogicTotemHeadInfo { totemItemDefinition = i, totemSprite = new Sprite { name = "totem_" + i.name } }).ToArray();
			logic.solvedCutscene = Scene(logic.transform, "totems_cutscene");
			var go = Thing("Totem", objects, 0f, 3f, null, typeof(TotemPoleWB));
			var pole = go.GetComponent<TotemPoleWB>();
			pole.totemPolesLogic = logic;
			pole.itemRecipient = Recipient(go, null);
			pole.totemItemOrder = new[] { owl, bear };
			pole.totemHeads = new[] { 0, 1 }.Select(i =>
			{
				var head = Part("Head" + i, go.transform, typeof(TotemHeadWB)).GetComponent<TotemHeadWB>();
				head.totemPole = pole;
				// Head 0 starts holding the bear. An id of 0 leaves head 1 empty.
				head.initialTotemId = i == 0 ? bear.id : 0;
				return head;
			}).ToArray();
			logic.totemPoles = new[] { pole };
		});
		Player.AddInventoryItem(owl);
		var totem = Get<WorldObject>("Totem");
		Assert.Equal("totem_Bear", Get<SpriteRenderer>("Head0").sprite.name);
		Assert.Equal("Place", totem.altInteractionName);

		// The owl goes on the only free head, above the bear, which is the reverse of the order
		// the pole wants.
		Give(0f, 2.6f, 0); // the owl on the bear: the wrong order
		Assert.Equal(owl.id, Get<WorldObject>("Head1").playerData.secondaryState);
		Assert.Equal(0, Player.GetInventoryItemCount(owl));
		Assert.False(Flag("totems_complete"));
		// Once both heads are full, the place interaction name is cleared.
		Assert.Equal("", totem.altInteractionName);

		// Each press takes one head off, so two presses empty the pole.
		Press("Interact", 60); // take both heads off
		Press("Interact", 60);
		Assert.Equal(1, Player.GetInventoryItemCount(owl));
		Assert.Equal(1, Player.GetInventoryItemCount(bear));
		Assert.Null(Get<SpriteRenderer>("Head0").sprite);

		// With both heads off, the owl takes the lower head and the bear the upper, matching
		// totemItemOrder.
		Give(0f, 2.6f, 0); // owl below, bear on top
		Give(0f, 2.6f, 1);
		Assert.True(Flag("totems_complete"));
		Assert.True(Flag("totems_cutscene"));
		Assert.Equal(1, totem.playerData.state);
		Assert.Equal(new[] { "totem_Owl", "totem_Bear" }, new[] { "Head0", "Head1" }.Select(h => Get<SpriteRenderer>(h).sprite.name));
		Assert.Equal("", totem.interactionName);
	}

	[Fact]
	public void TrophyStandHoldsOnlyATrophyAndGivesItBack()
	{
		ItemDefinition medal = Item(3, "Medal"), cup = Item(4, "Cup");
		NewGame(objects =>
		{
			Register(medal, cup);
			var go = Thing("Stand", objects, 0f, 3f, null, typeof(TrophyStandWB));
			var stand = go.GetComponent<TrophyStandWB>();
			stand.itemRecipient = Recipient(go, null);
			stand.itemRecipient.requiredItems = new[] { medal, cup }.Select(i => new ItemRecipientWBItemInfo { itemDefinition = i, count = 1 }).ToArray();
			stand.itemRecipient.doNotCheckRequired = true;
			stand.trophyItemDefs.AddRange(new[] { medal, cup });
			stand.trophy = Part("Trophy", go.transform);
			stand.statueSprites = new[] { new Sprite { name = "statue_medal" }, new Sprite { name = "statue_cup" } };
			stand.sfxPlace = Scenes.SfxPit("trophy_place");
		});
		Player.AddInventoryItem(Scenes.apple);
		Player.AddInventoryItem(cup);
		var stand = Get<WorldObject>("Stand");

		// Selecting the apple picks nothing, so the inventory screen stays open and the next moves
		// happen inside it.
		Give(0f, 2.6f, 0); // the apple is no trophy: nothing is picked, the screen stays
		Assert.True(Game.Session.gameCanvas.inventoryContainer.inventory.isActive);
		// One move right reaches slot 1, where the cup sits.
		Hold("Horizontal", 1f);
		Press("UiAltInteract");
		Press("UiInteract", 60);
		Assert.Equal(1, stand.playerData.state);
		Assert.Equal(cup.id, stand.playerData.secondaryState);
		Assert.Equal("statue_cup", Get<SpriteRenderer>("Trophy").sprite.name);
		Assert.Equal(0, Player.GetInventoryItemCount(cup));
		Assert.Equal(1, Player.GetInventoryItemCount(Scenes.apple));
		Assert.Equal("Take", stand.interactionName);

		Press("Interact", 60);
		Assert.Equal(0, stand.playerData.state);
		Assert.Null(Get<SpriteRenderer>("Trophy").sprite);
		Assert.Equal(1, Player.GetInventoryItemCount(cup));
	}

	[Fact]
	public void AlchemyMachineMakesTheRecipeOnlyWithTheRightWaves()
	{
		ItemDefinition herb = Item(3, "Herb"), salt = Item(4, "Salt"), elixir = Item(5, "Elixir");
		NewGame(objects =>
		{
			Register(herb, salt, elixir);
			var go = Thing("Machine", objects, 0f, 2f, null, typeof(AlchemyMachineWB));
			var machine = go.GetComponent<AlchemyMachineWB>();
			machine.itemRecipient = Recipient(go, "INSERT", 2);
			machine.resultMachine = Part("ResultMachine", go.transform);
			// The result is placed 2.5 to the right, where the test later walks to take it.
			machine.resultMachine.transform.localPosition = new Vector3(2.5f, 0f, 0f);
			machine.resultLift = Part("ResultLift", go.transform);
			machine.resultEmitter = Scenes.Burst("Steam", go.transform);
			machine.resultCollectablePrefab = Engine.MakePrefab(Scenes.Collectable("Result", null, null)).GetComponent<CollectableWB>();
			machine.waves = new AudioGroup { clips = { new AudioClip { name = "wave0" }, new AudioClip { name = "wave1" }, new AudioClip { name = "wave2" } } };
			machine.failureCutscene = Scene(go.transform, "alchemy_failed");
			machine.recipes = new[] { new AlchemyMachineWBRecipe { itemDefs = new[] { herb, salt }, waveSignature = new[] { 1, 0, 2 }, resultItemDefinition = elixir, resultSceneFlag = "elixir_made" } };
			machine.levers = new List<AlchemyLeverWB>();
			machine.lights = new List<SpriteRenderer>();
			machine.sfxResultMove = machine.sfxMachineRunning = machine.sfxSteam = Scenes.SfxPit("machine");
			for (int i = 0; i < 3; i++)
			{
				// The levers stand at x -1.5, 0 and 1.5, each with its own "PULL" spot 0.4 below y
				// 4.5.
				var lever = Thing("AlchemyLever" + i, objects, 1.5f * (i - 1), 4.5f, "PULL", typeof(AlchemyLeverWB)).GetComponent<AlchemyLeverWB>();
				lever.lever = Part("AlchemyHandle" + i, lever.transform);
				machine.levers.Add(lever);
				machine.lights.Add(Scenes.Obj("Light" + i, go.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
			}
			var pump = Part("Pump", objects, typeof(AlchemyPumpWB)).GetComponent<AlchemyPumpWB>();
			pump.transform.position = new Vector3(-5f, 4f, 0f);
			pump.tube = Part("PumpTube", pump.transform);
			pump.press = Part("PumpPress", pump.transform);
			pump.pipes = Part("PumpPipes", pump.transform);
			pump.loopDuration = 2f;
			pump.soundEmitter = pump.gameObject.AddComponent<SoundEmitter>();
			pump.soundEmitter.sfx = Scenes.SfxPit("pump");
			var release = Part("PumpRelease", objects, typeof(AlchemyPumpReleaseWB)).GetComponent<AlchemyPumpReleaseWB>();
			release.alchemyPump = pump;
			release.tube = Part("ReleaseTube", release.transform);
			release.pipe = Part("ReleasePipe", release.transform);
			release.angle = 1;
		});
		var pumping = new List<(float press, float tube)>(); // a loop: the pump presses down, the release swells
		// Each frame records the press height and the release tube's scale. The range over 120
		// frames is what gets checked, not the timing.
		for (int i = 0; i < 120; i++) { Frames(1); pumping.Add((Get<Transform>("PumpPress").localPosition.y, Get<Transform>("ReleaseTube").localScale.y)); }
		Assert.Equal(-0.39f, pumping.Min(p => p.press), 2);
		Assert.Equal(0f, pumping.Max(p => p.press), 2);
		Assert.Equal(0.5f, pumping.Min(p => p.tube), 2);
		Assert.Equal(1f, pumping.Max(p => p.tube), 2);
		Player.AddInventoryItem(herb);
		Player.AddInventoryItem(salt);
		var machine = Get<WorldObject>("Machine");

		// With every lever down the wave signature is 0, 0, 0, which matches no recipe, so the
		// items come back.
		Give(0f, 1.6f, 0, 1); // levers all down: the machine runs and gives the items back
		Assert.Equal(0, Player.GetInventoryItemCount(herb));
		// 780 frames is the wait used for the machine to finish a whole run before anything is
		// checked.
		Frames(780);
		Assert.True(Flag("alchemy_failed"));
		Assert.False(Flag("elixir_made"));
		Assert.Equal(1, Player.GetInventoryItemCount(herb));
		Assert.Equal(1, Player.GetInventoryItemCount(salt));
		// -1 stands for no result waiting in the machine, as after the elixir is taken below.
		Assert.Equal(-1, machine.playerData.secondaryState);

		// Lever 0 is pulled once and lever 2 twice (the third press is lever 2 again). Lever 1 is
		// never pulled, which gives states 1, 0, 2.
		Use(-1.5f, 4.1f); // waves 1, 0, 2
		Use(1.5f, 4.1f);
		Press("Interact", 90);
		Assert.Equal(new[] { 1, 0, 2 }, new[] { 0, 1, 2 }.Select(i => Get<WorldObject>("AlchemyLever" + i).playerData.state));

		Give(0f, 1.6f, 0, 1);
		Frames(780);
		Assert.True(Flag("elixir_made"));
		Assert.Equal(0, Player.GetInventoryItemCount(herb) + Player.GetInventoryItemCount(salt));
		Assert.Equal(elixir.id, machine.playerData.secondaryState);
		Player.AddInventoryItem(herb);
		Player.AddInventoryItem(salt);
		// A result still waits in the machine, so a matching recipe runs but returns its items
		// instead of making a second elixir.
		Give(0f, 1.6f, 0, 1); // the elixir still waits in the machine: the recipe gives the items back
		Frames(780);
		Assert.Equal(1, Player.GetInventoryItemCount(herb));
		Assert.Equal(1, Player.GetInventoryItemCount(salt));
		// The result machine sits 2.5 to the right of the machine, so the result is taken from
		// there.
		Use(2.5f, 1.6f);
		Assert.Equal(1, Player.GetInventoryItemCount(elixir));
		Assert.Equal(-1, machine.playerData.secondaryState);
	}

	[Fact]
	public void WitchsCauldronCooksTheRecipeTheCutsceneChose()
	{
		ItemDefinition frog = Item(3, "Frog"), herb = Item(4, "Herb"), stew = Item(5, "Stew");
		NewGame(objects =>
		{
			var go = Thing("Cauldron", objects, 0f, 3f, "COOK", typeof(WitchsCauldronWB), typeof(StartCutsceneWB), typeof(LocalState));
			var cauldron = go.GetComponent<WitchsCauldronWB>();
			cauldron.pot = Part("Pot", go.transform);
			cauldron.fireEmitter = Scenes.Burst("Fire", go.transform);
			cauldron.bubbleEmitter = Scenes.Burst("Bubbles", go.transform);
			cauldron.magicEmitter = Scenes.Burst("Magic", go.transform);
			cauldron.poofEmitter = Scenes.Burst("Poof", go.transform);
			cauldron.lightGlow = Scenes.Obj("Glow", go.transform, typeof(SpriteRenderer), typeof(WorldLightFX)).GetComponent<WorldLightFX>();
			cauldron.lightSpread = Scenes.Obj("Spread", go.transform, typeof(SpriteRenderer), typeof(WorldLightFX)).GetComponent<WorldLightFX>();
			cauldron.itemIngredients = new[] { Part("Ingredient0", go.transform), Part("Ingredient1", go.transform) };
			cauldron.itemResult = Part("CookResult", go.transform);
			cauldron.localStateRecipe = go.GetComponent<LocalState>();
			cauldron.recipes = new[] { new WitchsCauldronWBRecipeInfo { ingredients = new[] { frog }, resultItem = herb, emitterSprites = new Sprite[0] },
				new WitchsCauldronWBRecipeInfo { ingredients = new[] { frog, herb }, resultItem = stew, emitterSprites = new[] { new Sprite { name = "stew_sparkle" } } } };
			cauldron.musicEmitterFire = Scenes.Obj("FireMusic", go.transform, typeof(MusicEmitter)).GetComponent<MusicEmitter>();
			cauldron.musicEmitterFire.musicClip = new AudioClip { name = "fire_crackle" };
			cauldron.musicEmitterFire.ignoreClock = true;
			cauldron.sfxWaterDrop = cauldron.sfxBoil = Scenes.SfxPit("boil");
			// The local state is set to 1 before the cook action runs, so the cauldron reads
			// recipe index 1 (frog and herb to stew) rather than index 0.
			go.GetComponent<StartCutsceneWB>().cutscene = Scene(go.transform, "cauldron_cooked",
				new CutsceneStep { type = CutsceneStepType.GAME_ACTION, gameAction = new GameAction { type = GameActionType.SET_LOCAL_STATE, localState = cauldron.localStateRecipe, intValue = 1 }, proceedType = CutsceneProceedType.INSTANT },
				Action(cauldron, "cook"));
		});
		var cauldron = Get<WitchsCauldronWB>("Cauldron");

		Use(0f, 2.6f, after: 60);
		Assert.True(cauldron.isExecutingAction);
		Assert.Equal(new[] { "Frog", "Herb" }, cauldron.itemIngredients.Select(i => i.spriteRenderer.sprite.name));
		Assert.Equal("Stew", cauldron.itemResult.spriteRenderer.sprite.name);
		Assert.Equal("Stew", Game.Session.Localization.Localize("[hot.string]"));
		Assert.Equal("stew_sparkle", cauldron.magicEmitter.sprites.Single().name);
		Assert.True(cauldron.lightGlow.lightOn);
		Assert.False(Flag("cauldron_cooked"));

		Frames(900);
		Assert.False(cauldron.isExecutingAction);
		Assert.True(Flag("cauldron_cooked"));
		Assert.All(cauldron.itemIngredients, i => Assert.Null(i.spriteRenderer.sprite));
		Assert.False(cauldron.lightGlow.lightOn);
		Assert.Equal(0f, cauldron.lightGlow.spriteRenderer.color.a);
	}

	[Fact]
	public void PipeTreeTurnsTheRightItemsIntoItsResultOnceThePistonsAreSet()
	{
		ItemDefinition herb = Item(3, "Herb"), salt = Item(4, "Salt"), pipe = Item(5, "Pipe");
		NewGame(objects =>
		{
			Register(herb, salt, pipe);
			var go = Thing("PipeTree", objects, 0f, 2.5f, null, typeof(PipeTreeWB));
			var tree = go.GetComponent<PipeTreeWB>();
			tree.itemRecipient = Recipient(go, "INSERT", 2);
			tree.insertedItemObjs = new[] { Part("Inserted0", go.transform), Part("Inserted1", go.transform) };
			foreach (var f in new[] { "eye", "innerEye", "mouthOpen", "mouthClosed", "pipeLeft", "pipeRight", "pipeGroundLeft", "pipeGroundRight" })
				typeof(PipeTreeWB).GetField(f).SetValue(tree, Part("Tree_" + f, go.transform));
			tree.pipeLeftEmitter = Scenes.Burst("PipeL", go.transform);
			tree.pipeRightEmitter = Scenes.Burst("PipeR", go.transform);
			tree.pipeGroundLeftEmitter = Scenes.Burst("GroundL", go.transform);
			tree.pipeGroundRightEmitter = Scenes.Burst("GroundR", go.transform);
			tree.leftHotspot = Scenes.Obj("HotspotL", go.transform, typeof(Hotspot)).GetComponent<Hotspot>();
			tree.rightHotspot = Scenes.Obj("HotspotR", go.transform, typeof(Hotspot)).GetComponent<Hotspot>();
			tree.failureCutscene = Scene(go.transform, "tree_failed", Action(tree, "tree_failure"));
			tree.successCutscene = Scene(go.transform, "tree_succeeded", Action(tree, "tree_success"));
			tree.cancelCutscene = Scene(go.transform, "tree_cancelled", Action(tree, "tree_cancel"));
			// The left triple is pistons 0 to 2 and the right triple is pistons 3 to 5. Only
			// piston 0 and piston 5 must be up.
			tree.recipes = new[] { new PipeTreeWBRecipe { itemDefs = new[] { herb, salt }, resultItemDefinition = pipe, leftPistons = new[] { 1, 0, 0 }, rightPistons = new[] { 0, 0, 1 } } };
			tree.sfxPistonMove = tree.sfxMouthOpen = tree.sfxMouthClose = Scenes.SfxPit("tree");
			tree.musicEmitterSqueaks = Scenes.Obj("Squeaks", go.transform, typeof(MusicEmitter)).GetComponent<MusicEmitter>();
			tree.musicEmitterSqueaks.musicClip = new AudioClip { name = "squeaks" };
			tree.pistons = new List<PipeTreePistonWB>();
			for (int i = 0; i < 6; i++)
			{
				// Pistons stand at x -2.5 to 2.5, one unit apart, so piston 0 is the leftmost and
				// piston 5 the rightmost.
				var piston = Thing("Piston" + i, objects, i - 2.5f, 5f, "PUSH", typeof(PipeTreePistonWB)).GetComponent<PipeTreePistonWB>();
				piston.piston = Part("PistonRod" + i, piston.transform);
				piston.sfxMove = Scenes.SfxPit("piston");
				tree.pistons.Add(piston);
			}
		});
		// The tree is checked before the flag is set.
		Assert.False(Get<WorldObject>("PipeTree").canInteract); // asleep until the DJ is met in the other scene
		// The flag belongs to the other scene, and travelling back reloads this one so the tree
		// reads it.
		Player.SetSceneFlag("TheHole", "rave_dj_met");
		Game.Session.World.TravelToScene(Scenes.WORLD, "Spawn");
		Frames(240);
		Player.AddInventoryItem(herb);
		Player.AddInventoryItem(Scenes.apple);
		var tree = Get<WorldObject>("PipeTree");

		// The apple is in no recipe, so both items come back and the state stays 0.
		Give(0f, 2.1f, 0, 1); // no recipe: the tree spits the items back
		Frames(120);
		Assert.True(Flag("tree_failed"));
		Assert.Equal(0, tree.playerData.state);
		Assert.Equal(1, Player.GetInventoryItemCount(herb));
		Assert.Equal(1, Player.GetInventoryItemCount(Scenes.apple));

		Player.RemoveInventoryItem(Scenes.apple);
		Player.AddInventoryItem(salt);
		// The herb is in slot 0 and the salt, added after the apple was removed, is in slot 1.
		Give(0f, 2.1f, 0, 1); // the recipe's items, but the pistons are down: the eye looks left
		Frames(60);
		Assert.Equal(1, tree.playerData.state);
		Assert.Equal("OPEN", tree.interactionName);
		Assert.Equal(new[] { herb.id, salt.id }, new[] { 0, 1 }.Select(i => Get<WorldObject>("Inserted" + i).playerData.secondaryState));
		// The eye sits at -0.2 while the pistons are wrong and moves to 0.2 once the left set is
		// right.
		Assert.Equal(-0.2f, Get<Transform>("Tree_eye").localPosition.x, 2);
		Assert.False(Flag("tree_succeeded"));

		// Pushing piston 0 completes the left triple. Pushing piston 5 afterwards completes the
		// right one and starts the success cutscene.
		Use(-2.5f, 4.6f); // the left pistons are right: the eye looks right
		Assert.Equal(1, Get<WorldObject>("Piston0").playerData.state);
		Assert.Equal(0.2f, Get<Transform>("Tree_eye").localPosition.x, 2);
		// 900 frames covers the success cutscene and the spawning of the result collectable.
		Use(2.5f, 4.6f, after: 900);
		Assert.True(Flag("tree_succeeded"));
		Assert.Equal(0, tree.playerData.state);
		var result = GameObject.Find("ResultCollectable").GetComponent<CollectableWB>();
		Assert.Equal(pipe, result.itemDefinition);
		Use(result.transform.position.x, result.transform.position.y - 0.3f);
		Assert.Equal(1, Player.GetInventoryItemCount(pipe));
		Assert.Equal(0, Player.GetInventoryItemCount(herb) + Player.GetInventoryItemCount(salt));
		Assert.Equal(-1, tree.playerData.secondaryState);
	}

	[Fact]
	public void ArchiveCircleOpensWhenEachHoleHoldsItsLiftable()
	{
		LiftableDefinition book = Scenes.Def<LiftableDefinition>(1, "Book"), skull = Scenes.Def<LiftableDefinition>(2, "Skull"), vase = Scenes.Def<LiftableDefinition>(3, "Vase");
		NewGame(objects =>
		{
			var circle = Part("ArchiveCircle", objects, typeof(ArchiveCircleWB)).GetComponent<ArchiveCircleWB>();
			// Hole 0 wants the book and hole 1 the skull, in the same order as liftableDefs.
			circle.holePlots = new[] { SilentPlot("Hole0", objects, -1.5f, 3f), SilentPlot("Hole1", objects, 1.5f, 3f) };
			// The shelf is a spare plot, so the vase has somewhere to go when it leaves hole 1.
			SilentPlot("Shelf", objects, 4f, 3f);
			circle.liftableDefs = new[] { book, skull };
			SilentLiftable("Book", objects, -1.5f, 0.5f, book);
			SilentLiftable("Vase", objects, 1.5f, 0.5f, vase);
			SilentLiftable("Skull", objects, 4f, 0.5f, skull);
			circle.bookshelfLeft = Part("BookshelfLeft", objects);
			circle.bookshelfRight = Part("BookshelfRight", objects);
			circle.bookshelfRight.transform.position = new Vector3(0f, 1f, 0f);
			circle.dustEmitterLeft = Scenes.Burst("DustL", objects);
			circle.dustEmitterRight = Scenes.Burst("DustR", objects);
			circle.solvedCutscene = Scene(objects, "circle_cutscene", Action(circle, "open_bookcases"));
			circle.sfxSlideOpen = Scenes.SfxPit("slide");
		});

		Carry(new Vector2(-1.5f, 0.5f), new Vector2(-1.5f, 3f)); // the book in its hole, the other empty
		Assert.Equal("Book", Get<LiftablePlotWB>("Hole0").liftable.name);
		Assert.False(Flag("circle_solved"));
		Carry(new Vector2(1.5f, 0.5f), new Vector2(1.5f, 3f)); // the vase is not the skull
		Assert.Equal("Vase", Get<LiftablePlotWB>("Hole1").liftable.name);
		Assert.False(Flag("circle_solved"));

		// The vase leaves hole 1 for the shelf before the skull is carried in, because a hole
		// holds one liftable.
		Carry(new Vector2(1.5f, 3f), new Vector2(4f, 3f)); // the vase out to the shelf, the skull in
		Carry(new Vector2(4f, 0.5f), new Vector2(1.5f, 3f));
		Assert.True(Flag("circle_solved"));
		Assert.Equal(1, Get<WorldObject>("ArchiveCircle").playerData.state);
		Assert.Equal(2, Get<WorldObject>("Skull").playerData.state);
		Assert.False(Get<WorldObject>("Book").canInteract);
		Assert.Equal(1, Get<WorldObject>("Vase").playerData.state);

		Frames(300);
		Assert.True(Flag("circle_cutscene"));
		Assert.Equal(-1.25f, Get<Transform>("BookshelfLeft").position.x, 3);
		Assert.Equal(1.25f, Get<Transform>("BookshelfRight").position.x, 3);

		// Travelling reloads the scene. The bookshelf is checked at its open position with no
		// cutscene replayed.
		Game.Session.World.TravelToScene(Scenes.WORLD, "Spawn"); // back again: the solved circle stands open
		Frames(120);
		Assert.Equal(new Vector3(1.25f, 1f, 0f), Get<Transform>("BookshelfRight").position);
	}

	[Fact]
	public void BullShrineOpensWhenEveryOrbShowsItsGoal()
	{
		ItemDefinition orb = Item(3, "Orb"), horn = Item(4, "Horn");
		NewGame(objects =>
		{
			var prize = Scenes.Collectable("Horn", objects, horn).GetComponent<CollectableWB>(); // starts before the shrine locks it
			prize.transform.position = new Vector3(0f, 5f, 0f);
			var shrine = Part("BullShrine", objects, typeof(BullShrineWB)).GetComponent<BullShrineWB>();
			shrine.door = Part("ShrineDoor", shrine.transform);
			shrine.doorInner = Part("ShrineDoorInner", shrine.door.transform);
			shrine.collectable = prize;
			shrine.openCutscene = Scene(shrine.transform, "shrine_cutscene", Action(shrine, "open_door"));
			shrine.orbPedestals = new[] { 0, 1 }.Select(i =>
			{
				var go = Thing("Pedestal" + i, objects, 3f * i - 1.5f, 3f, null, typeof(OrbPedestalWB));
				var pedestal = go.GetComponent<OrbPedestalWB>();
				pedestal.itemRecipient = Recipient(go, "PLACE");
				pedestal.itemRecipient.requiredItems = new[] { new ItemRecipientWBItemInfo { itemDefinition = orb, count = 1 } };
				pedestal.itemRecipient.removeRequired = true;
				pedestal.orb = Part("Orb" + i, go.transform);
				pedestal.orbInner = Part("OrbInner" + i, go.transform);
				pedestal.glow = Part("OrbGlow" + i, go.transform);
				pedestal.orbEmitter = Scenes.Burst("OrbSparks" + i, go.transform);
				pedestal.orbInfos = new[] { new OrbPedestalWBOrbInfo { displayName = "Red Orb", sprite = new Sprite { name = "orb_red" }, color = new Color(1f, 0f, 0f, 1f), glowColor = new Color(1f, 0f, 0f, 1f) },
					new OrbPedestalWBOrbInfo { displayName = "Blue Orb", sprite = new Sprite { name = "orb_blue" }, color = new Color(0f, 0f, 1f, 1f), glowColor = new Color(0f, 0f, 1f, 1f) } };
				// Pedestal 0 starts with an orb and pedestal 1 starts empty.
				pedestal.hasOrbByDefault = i == 0;
				// The goals are crossed: pedestal 0 wants orb index 1 (blue) and pedestal 1 wants
				// index 0 (red).
				pedestal.goalOrbIndex = 1 - i;
				pedestal.sfxPlaceOrb = Scenes.SfxPit("orb_place");
				return pedestal;
			}).ToArray();
		});
		Player.AddInventoryItem(orb);
		var pedestals = new[] { Get<WorldObject>("Pedestal0"), Get<WorldObject>("Pedestal1") };
		Assert.Equal("Red Orb", pedestals[0].displayName);
		Assert.False(Get<WorldObject>("Horn").canInteract);

		// Interacting with a filled pedestal moves its orb to the next entry in orbInfos.
		Use(-1.5f, 2.6f, after: 60); // blue, but the other pedestal has no orb yet
		Assert.Equal("Blue Orb", pedestals[0].displayName);
		Assert.Equal("orb_blue", Get<SpriteRenderer>("Orb0").sprite.name);
		Press("Interact", 60); // red again
		// The orb goes to pedestal 1 as red, its own goal. Pedestal 0 still shows red, not its
		// blue goal.
		Give(1.5f, 2.6f, 0); // the orb, red: the goal of this pedestal, not both
		Assert.Equal(0, Player.GetInventoryItemCount(orb));
		// State 1 marks a pedestal holding an orb. Both now hold one, but pedestal 0 shows red and
		// not its goal, blue.
		Assert.Equal(new[] { 1, 1 }, pedestals.Select(p => p.playerData.state));
		Assert.Equal(0, Get<WorldObject>("BullShrine").playerData.state);

		Use(-1.5f, 2.6f, after: 60); // blue and red: solved
		Assert.Equal(1, Get<WorldObject>("BullShrine").playerData.state);
		// State 2 marks every pedestal as solved together, and the collectable becomes available.
		Assert.Equal(new[] { 2, 2 }, pedestals.Select(p => p.playerData.state));
		Assert.False(pedestals[0].canInteract);
		Assert.True(Get<WorldObject>("Horn").canInteract);
		Frames(200);
		Assert.True(Flag("shrine_cutscene"));
		Assert.Equal(-0.1f, Get<Transform>("ShrineDoor").localPosition.y, 3);
		Use(0f, 4.6f);
		Assert.Equal(1, Player.GetInventoryItemCount(horn));
	}

	[Fact]
	public void BlinkingOrbsShowTheirOrderOnceEveryPedestalHasAnOrb()
	{
		ItemDefinition orb = Item(3, "Glass Orb");
		NewGame(objects =>
		{
			var logic = Scenes.Obj("BlinkLogic", objects, typeof(BlinkOrbPedestalsLogic)).GetComponent<BlinkOrbPedestalsLogic>();
			logic.blinkOrder = new[] { 1, 0, 1 };
			logic.blinkDelay = 1.5f;
			logic.cycleDelay = 5f;
			logic.startGlobalFlag = "orbs_blinking";
			logic.endGlobalFlag = "orbs_answered";
			logic.orbPedestals = new[] { 0, 1 }.Select(i =>
			{
				var go = Thing("BlinkPedestal" + i, objects, 3f * i - 1.5f, 3f, null, typeof(BlinkOrbPedestalWB));
				var pedestal = go.GetComponent<BlinkOrbPedestalWB>();
				pedestal.itemRecipient = Recipient(go, "PLACE");
				pedestal.itemRecipient.requiredItems = new[] { new ItemRecipientWBItemInfo { itemDefinition = orb, count = 1 } };
				pedestal.itemRecipient.removeRequired = true;
				pedestal.orb = Part("BlinkOrb" + i, go.transform);
				pedestal.orbInner = Part("BlinkOrbInner" + i, go.transform);
				// The inner orb starts fully clear so that Blinks treats it as unlit.
				pedestal.orbInner.GetComponent<SpriteRenderer>().color = Color.clear;
				pedestal.orbGlow = Part("BlinkOrbGlow" + i, go.transform);
				pedestal.orbEmitter = Scenes.Burst("BlinkSparks" + i, go.transform);
				pedestal.hasOrbByDefault = i == 0;
				pedestal.sfxPlaceOrb = Scenes.SfxPit("orb_place");
				pedestal.soundEmitterGlow = go.AddComponent<SoundEmitter>();
				pedestal.soundEmitterGlow.sfx = Scenes.SfxPit("orb_glow");
				return pedestal;
			}).ToArray();
		});
		Player.AddInventoryItem(orb);
		var inner = new[] { Get<SpriteRenderer>("BlinkOrbInner0"), Get<SpriteRenderer>("BlinkOrbInner1") };
		List<int> Blinks(int frames)
		{
			var blinks = new List<int>();
			var lit = new bool[2];
			for (int f = 0; f < frames; f++)
			{
				Frames(1);
				// A blink is counted when an orb goes from unlit to lit, so an orb staying lit
				// across frames counts only once.
				for (int i = 0; i < 2; i++) { if (!lit[i] && inner[i].color.a > 0.01f) blinks.Add(i); lit[i] = inner[i].color.a > 0.01f; }
			}
			return blinks;
		}

		Assert.Empty(Blinks(120)); // one pedestal still empty: no blinking
		// The start flag reads -1 before any blinking has begun and 0 after.
		Assert.Equal(-1, Player.GetGlobalFlag("orbs_blinking"));

		Give(1.5f, 2.6f, 0);
		Assert.Equal(0, Player.GetInventoryItemCount(orb));
		Assert.Equal(1, Get<WorldObject>("BlinkPedestal1").playerData.state);
		Assert.Equal(0, Player.GetGlobalFlag("orbs_blinking"));
		// 400 frames are expected to hold exactly one round of the order, plus the pause.
		Assert.Equal(new[] { 1, 0, 1 }, Blinks(400)); // the order, then a pause
		// 300 frames of the next round catch only its first blink.
		Assert.Equal(new[] { 1 }, Blinks(300)); // the next round

		Player.SetGlobalFlag("orbs_answered", 0); // answered elsewhere: the blinking stops
		// At most one blink may still finish after the end flag is set.
		Assert.True(Blinks(600).Count <= 1);
	}

	[Fact]
	public void FounderStatuesSolveWhenEachStandsOnItsPlatform()
	{
		NewGame(objects =>
		{
			var logic = Part("FounderLogic", objects, typeof(FounderStatuesLogicWB)).GetComponent<FounderStatuesLogicWB>();
			// The statues start at x -3, two units west of the zones at x 0, at the same heights,
			// so an 80-frame push east carries each onto its own platform.
			logic.statues = new[] { Block("Statue0", objects, -3f, 3f), Block("Statue1", objects, -3f, 5f) };
			logic.statuePlatforms = new[] { 0, 1 }.Select(i =>
			{
				var platform = Part("Platform" + i, objects, typeof(FounderStatuePlatformWB)).GetComponent<FounderStatuePlatformWB>();
				platform.light = Part("PlatformLight" + i, platform.transform);
				platform.glow = Part("PlatformGlow" + i, platform.transform);
				// Both start clear, so lighting shows as alpha rising to 1.
				platform.light.GetComponent<SpriteRenderer>().color = platform.glow.GetComponent<SpriteRenderer>().color = Color.clear;
				platform.goalZone = Zone("PlatformZone" + i, objects, 0f, 3f + 2f * i);
				platform.targetStatue = logic.statues[i].GetComponent<WorldObject>();
				platform.targetGoalZoneBall = logic.statues[i].GetComponent<GoalZoneBall>();
				return platform;
			}).ToArray();
			logic.torches = new TorchWB[0];
			logic.solvedCutscene = Scene(objects, "statues_cutscene", Action(logic, "activate_torches"));
		});

		// The first statue is pushed onto its platform while the second is still off its own.
		Push(-3f, 3f, 80); // one statue on its platform: it lights, the other is still empty
		Assert.Contains(Get<GoalZoneBall>("Statue0"), Get<GoalZone>("PlatformZone0").inBalls);
		Frames(40);
		// The light is checked 40 frames after the push ends, giving it time to fade up to full.
		Assert.Equal(1f, Get<SpriteRenderer>("PlatformLight0").color.a);
		Assert.False(Flag("statues_solved"));

		Push(-3f, 5f, 80);
		Assert.True(Flag("statues_solved"));
		Assert.Equal(new[] { 1, 1 }, new[] { 0, 1 }.Select(i => Get<WorldObject>("Platform" + i).playerData.state));
		Frames(30);
		Assert.True(Flag("statues_cutscene"));
		Assert.Equal("", Get<WorldObject>("Statue0").altInteractionName);
		float x = Get<Transform>("Statue1").position.x;
		// After solving, the statue cannot be grabbed, so its x position stays put.
		Push(x, 5f, 40); // locked in place
		Assert.Equal(x, Get<Transform>("Statue1").position.x);
	}

	[Fact]
	public void SatanicRingsBurnTheCageOnceItStandsInTheRightRing()
	{
		NewGame(objects =>
		{
			var cage = Block("Cage", objects, -3f, 3f);
			cage.gameObject.AddComponent<SatanicCageWB>();
			var logic = Part("RingsLogic", objects, typeof(SatanicRingsLogicWB)).GetComponent<SatanicRingsLogicWB>();
			logic.cages = new[] { cage.GetComponent<SatanicCageWB>() };
			logic.rings = new[] { 0, 1 }.Select(i =>
			{
				var ring = Part("Ring" + i, objects, typeof(SatanicRingWB)).GetComponent<SatanicRingWB>();
				ring.ring = Part("RingLine" + i, ring.transform);
				ring.glow = Part("RingGlow" + i, ring.transform);
				ring.colorOff = Color.white;
				ring.colorOn = new Color(1f, 0f, 0f, 1f);
				ring.glowAlpha = 0.5f;
				// Ring 0 is at x 0 and ring 1 at x 3, so a cage pushed east from x -3 passes
				// through ring 0 first.
				ring.goalZone = Zone("RingZone" + i, objects, 3f * i, 3f);
				// Ring 0 has no target balls, so it counts as solved only while it stays empty.
				if (i == 1) ring.targetGoalZoneBalls.Add(cage.GetComponent<GoalZoneBall>()); // the first ring must stay empty
				return ring;
			}).ToArray();
			logic.solvedCutscene = Scene(objects, "rings_cutscene", Action(logic, "burn_cages"));
		});

		// The cage stops inside ring 0, the ring that must stay empty.
		Push(-3f, 3f, 80); // into the ring that must stay empty
		Frames(40);
		// A ring glows its on color while the cage sits inside it, even in the wrong ring.
		Assert.Equal(new Color(1f, 0f, 0f, 1f), Get<SpriteRenderer>("RingLine0").color);
		Assert.False(Flag(SatanicRingsLogicWB.SCENE_FLAG_RINGS_COMPLETE));

		// The push starts from wherever the cage stopped and continues east into ring 1.
		Push(Get<Transform>("Cage").position.x, 3f, 80); // on into its own ring
		Assert.True(Flag(SatanicRingsLogicWB.SCENE_FLAG_RINGS_COMPLETE));
		Assert.Equal(new[] { 1, 1 }, new[] { 0, 1 }.Select(i => Get<WorldObject>("Ring" + i).playerData.state));
		Frames(120);
		Assert.True(Flag("rings_cutscene"));
		Assert.Null(GameObject.Find("Cage"));
		// The cage object is gone from the scene, so its state is read from player data by its id.
		// State 2 marks it burnt.
		Assert.Equal(2, Player.GetWorldObjectPlayerDataByString(Scenes.WORLD + "/Cage").state);
		Assert.Equal(0, Game.Session.playerAvatar.moveDirectionLock); // the burnt cage let go of the player
		Assert.Equal(Color.white, Get<SpriteRenderer>("RingLine0").color);

		Game.Session.World.TravelToScene(Scenes.WORLD, "Spawn"); // back again: the cage stays burnt
		Frames(240);
		Assert.Null(GameObject.Find("Cage"));
		// After reloading, ring 1 still reads solved and the cage is not rebuilt.
		Assert.Equal(1, Get<WorldObject>("Ring1").playerData.state);
	}

	[Fact]
	public void BatteryLeverPowersUpOnlyWithEveryBatteryOnItsPlate()
	{
		Color connection = new Color(0f, 1f, 0f, 1f), pulse = new Color(1f, 1f, 0f, 1f);
		NewGame(objects =>
		{
			var lever = Thing("BatteryLever", objects, 5f, 1f, "PULL", typeof(BatteryPowerLeverWB)).GetComponent<BatteryPowerLeverWB>();
			lever.lever = Part("BatteryHandle", lever.transform);
			// The batteries start at x -3 and the plate zones sit at x 0 at the same heights, so
			// each push lands one battery on its own plate.
			lever.solutionBatteries = new[] { Block("Battery0", objects, -3f, 3f), Block("Battery1", objects, -3f, 5f) };
			lever.powerPlates = new[] { 0, 1 }.Select(i =>
			{
				var plate = Part("PowerPlate" + i, objects, typeof(BatteryPowerPlateWB)).GetComponent<BatteryPowerPlateWB>();
				plate.plate = Part("PlateTop" + i, plate.transform);
				plate.glow = Part("PlateGlow" + i, plate.transform);
				plate.powerEmitter = Scenes.Burst("PlatePower" + i, plate.transform);
				plate.goalZone = Zone("PlateZone" + i, objects, 0f, 3f + 2f * i);
				plate.colorDefault = Color.clear;
				plate.colorConnection = connection;
				plate.colorPowerPulse = pulse;
				plate.targetGoalZoneBall = lever.solutionBatteries[i].GetComponent<GoalZoneBall>();
				return plate;
			}).ToArray();
			lever.musicEmitterPulse = Scenes.Obj("PulseMusic", lever.transform, typeof(MusicEmitter)).GetComponent<MusicEmitter>();
			lever.musicEmitterPulse.musicClip = new AudioClip { name = "pulse" };
			lever.musicEmitterPulse.ignoreClock = true;
			lever.solvedCutscene = Scene(objects, "batteries_cutscene", Action(lever, "refresh_plates"));
		});
		var lever = Get<WorldObject>("BatteryLever");

		// Only battery 0 is on its plate, so plate 0 shows the connection color.
		Push(-3f, 3f, 80); // one battery on its plate: the lever falls back
		Assert.Equal(connection, Get<SpriteRenderer>("PlateGlow0").color);
		// With one plate still empty, pulling the lever springs it back to state 0 and it stays
		// usable.
		Use(5f, 0.6f);
		Assert.False(Flag("batteries_solved"));
		Assert.Equal(0, lever.playerData.state);
		Assert.True(lever.canInteract);
		// The handle rests at 32 degrees. After powering up it reads 328, which is -32 wrapped
		// into [0, 360).
		Assert.Equal(32f, Get<Transform>("BatteryHandle").localEulerAngles.z, 1);

		Push(-3f, 5f, 80);
		Use(5f, 0.6f, after: 120);
		Assert.True(Flag("batteries_solved"));
		Assert.True(Flag("batteries_cutscene"));
		Assert.Equal(1, lever.playerData.state);
		Assert.Equal(new[] { 1, 1 }, new[] { 0, 1 }.Select(i => Get<WorldObject>("PowerPlate" + i).playerData.state));
		Assert.False(lever.canInteract);
		Assert.False(Get<WorldObject>("Battery0").canInteract);
		// A powered plate's glow pulses, so it no longer holds the plain connection color.
		Assert.NotEqual(connection, Get<SpriteRenderer>("PlateGlow1").color); // powered: the glow pulses
		Assert.Equal(328f, Get<Transform>("BatteryHandle").localEulerAngles.z, 1);
	}
}
