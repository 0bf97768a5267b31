/*
 * Tests that drive puzzle behaviours in a freshly built world scene. Each test builds its objects
 * inside the NewGame callback, then walks, uses, lifts or gives at scene coordinates, and asserts
 * on scene and global flags, object states, transforms and which cutscenes ran. The static helpers
 * build the recurring pieces: trigger boxes, cutscenes, behaviour-action steps, liftables and
 * plots, npcs and item recipients. The coordinates passed to Use, WalkTo and Carry name the spots
 * where setup placed objects, so the two must change together. Frame counts after actions let
 * animations and cutscenes finish before the assertions read their results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Puzzles played through the example's world scene; each tries a wrong move, then the right ones.
public partial class PuzzleTests : Play
{
	static GameObject Box(string name, Transform parent, float x, float y, float w, float h, params Type[] types)
	{
		// The BoxCollider2D type comes first and the caller's types follow it, so every box has a
		// collider even when no extra types are passed.
		var go = Scenes.Obj(name, parent, new[] { typeof(BoxCollider2D) }.Concat(types).ToArray());
		go.transform.position = new Vector3(x, y, 0f);
		go.GetComponent<BoxCollider2D>().size = new Vector2(w, h);
		// Boxes start as triggers. The main gate's wall turns this off afterwards, and that test
		// later expects the gate to turn it back on.
		go.GetComponent<BoxCollider2D>().isTrigger = true;
		return go;
	}

	// a cutscene (saved as complete once it runs) of the given steps, or of one empty step
	static Cutscene Cut(string name, Transform parent, params CutsceneStep[] steps)
	{
		var cutscene = Scenes.Obj(name, parent, typeof(UniqueId), typeof(Cutscene)).GetComponent<Cutscene>();
		// The id is the world scene name, a slash and the cutscene name, for example "/Exorcism"
		// after the scene name. Lily's CUTSCENE_COMPLETE condition builds the same string, so two
		// cutscenes given one name in a test would share an id.
		cutscene.GetComponent<UniqueId>().uId = Scenes.WORLD + "/" + name;
		// The steps are added to the component's existing list. Because steps is a params array it
		// is never null, and a call with no steps gets one INSTANT step in its place.
		cutscene.steps.AddRange(steps.Length > 0 ? steps : new[] { new CutsceneStep { proceedType = CutsceneProceedType.INSTANT } });
		return cutscene;
	}

	/// <summary>
	/// The action name goes in stringValue, so a cutscene built from these steps calls the
	/// behaviour's actions, such as "open_gate", one after another.
	/// </summary>
	static CutsceneStep Act(WorldBehavior behavior, string action) => new CutsceneStep { type = CutsceneStepType.WORLD_BEHAVIOR_ACTION, worldBehavior = behavior, stringValue = action };

	[Fact]
	public void HiddenPathIsWalkedFromItsStartToItsEnd()
	{
		NewGame(objects =>
		{
			// The path box is centred at (1, 3) with size 6 by 1, so it spans x from -2 to 4 and y
			// from 2.5 to 3.5. The start box covers x from -2 to -1 and the end box x from 3 to 4,
			// both inside the path.
			var logic = Scenes.Obj("HiddenPath", objects, typeof(HiddenPathLogic)).GetComponent<HiddenPathLogic>();
			logic.hotspotPath = Box("Path", objects, 1f, 3f, 6f, 1f, typeof(Hotspot)).GetComponent<Hotspot>();
			logic.hotspotPath.onExit = true;
			logic.hotspotStart = Box("Start", objects, -1.5f, 3f, 1f, 1f, typeof(Hotspot)).GetComponent<Hotspot>();
			logic.hotspotEnd = Box("End", objects, 3.5f, 3f, 1f, 1f, typeof(Hotspot)).GetComponent<Hotspot>();
			logic.solvedCutscene = Cut("PathWalked", objects);
		});

		WalkTo(new Vector2(-1.5f, 3f)); // on the path, then off it, and into the end from outside
		WalkTo(new Vector2(-1.5f, 5f));
		WalkTo(new Vector2(3.5f, 5f));
		WalkTo(new Vector2(3.5f, 3f));
		// The first route touched the start, left the path upwards and entered the end box from
		// above, so the walk is expected not to count.
		Assert.False(Flag(HiddenPathLogic.SCENE_FLAG_PATH_WALKED));

		WalkTo(new Vector2(3.5f, 5f));
		WalkTo(new Vector2(-1.5f, 5f));
		// The second attempt comes back into the start box from above and then walks along y = 3,
		// which stays inside the path box all the way into the end box.
		WalkTo(new Vector2(-1.5f, 3f));
		WalkTo(new Vector2(3.5f, 3f), 600);
		Frames(60);
		Assert.True(Flag(HiddenPathLogic.SCENE_FLAG_PATH_WALKED));
		Assert.True(Ran("PathWalked"));
	}

	[Fact]
	public void RearrangingTheRoomInItsOrderSolvesIt()
	{
		NewGame(objects =>
		{
			var logic = Scenes.Obj("Room", objects, typeof(RearrangeRoomLogic)).GetComponent<RearrangeRoomLogic>();
			// Piece names its sprites after the object and the arrangement index, which lets the
			// assertion below read the table's arrangement as "Table1".
			logic.rearrangeObjects = new[] { Piece("Chair", objects, 1f, 2f, 2), Piece("Table", objects, 3f, 2f, 3) };
			// One goal entry per piece, in the order of rearrangeObjects: the chair at 1 and the
			// table at 2. The assertions show each use advancing a piece by one from 0.
			logic.rearrangeOrder = new[] { 1, 2 };
			logic.solvedCutscene = Cut("Rearranged", objects);
			logic.sfxRearrange = Scenes.SfxPit("rearrange");
		});

		Use(1f, 2f);
		Use(3f, 2f);
		// After one use of each piece, the chair is at 1 and the table at 1, so the table is one
		// short of its goal of 2.
		Assert.Equal(1, State("Table"));
		Assert.Equal("Table1", GameObject.Find("Table").GetComponent<SpriteRenderer>().sprite.name);
		Assert.False(Flag(RearrangeRoomLogic.SCENE_FLAG_REARRANGE_COMPLETE));

		// The second use of the table brings it to 2, matching {1, 2}. The chair assertion after
		// it expects a solved room to ignore further uses.
		Use(3f, 2f);
		Assert.True(Flag(RearrangeRoomLogic.SCENE_FLAG_REARRANGE_COMPLETE));
		Assert.True(Ran("Rearranged"));
		Use(1f, 2f); // locked once solved
		Assert.Equal(1, State("Chair"));
	}

	static RearrangeWB Piece(string name, Transform parent, float x, float y, int arrangements)
	{
		var piece = Thing(name, parent, x, y, "MOVE", typeof(RearrangeWB)).GetComponent<RearrangeWB>();
		// With arrangements = 3 this yields sprites named Table0, Table1 and Table2.
		piece.arrangementSprites = Enumerable.Range(0, arrangements).Select(i => new Sprite { name = name + i }).ToArray();
		return piece;
	}
	/// <summary>
	/// No number is set, so intValue stays at its default of 0 and the comparison is GREATER_THAN
	/// against that.
	/// </summary>
	static GameCondition Has(ItemDefinition item) => new GameCondition { type = GameConditionType.ITEM_IN_INVENTORY, itemDefinition = item, comparison = NumberComparisonType.GREATER_THAN };

	static StartCutsceneWB Starter(string name, Transform parent, float x, float y, params CutsceneStep[] steps)
	{
		var starter = Thing(name, parent, x, y, "USE", typeof(StartCutsceneWB)).GetComponent<StartCutsceneWB>();
		// The cutscene is named after the starter plus "Cutscene", which is the name the tests
		// check with Ran, for example "KeyholeCutscene".
		starter.cutscene = Cut(name + "Cutscene", starter.transform, steps);
		return starter;
	}

	[Fact]
	public void MainGateOpensFromItsCutsceneOnlyWithTheKey()
	{
		NewGame(objects =>
		{
			var gate = Thing("MainGate", objects, 1f, 4f, null, typeof(MainGateWB)).GetComponent<MainGateWB>();
			gate.leftGate = Thing("LeftGate", gate.transform, -1f, 4f, null).GetComponent<WorldObject>();
			gate.rightGate = Thing("RightGate", gate.transform, 3f, 4f, null).GetComponent<WorldObject>();
			// A thin wall, 4 by 0.2, across the gate from x -1 to 3 at y 4.5. It is made solid
			// right after, and an opened gate is expected to make it a trigger again.
			gate.wallCollider = Box("Wall", gate.transform, 1f, 4.5f, 4f, 0.2f).GetComponent<BoxCollider2D>();
			gate.wallCollider.isTrigger = false;
			gate.sfxOpenGate = Scenes.SfxPit("gate_open");
			Starter("Keyhole", objects, 1f, 2f, Act(gate, "open_gate")).conditions.Add(Has(Scenes.apple));
		});

		Use(1f, 2f);
		// The keyhole's only condition is holding the apple, so before the apple is picked up
		// neither the cutscene nor the gate state moves.
		Assert.False(Ran("KeyholeCutscene"));
		Assert.Equal(0, State("MainGate"));

		Use(3f, -2f); // the apple is the key
		Use(1f, 2f, after: 240);
		Assert.True(Ran("KeyholeCutscene"));
		Assert.Equal(1, State("MainGate"));
		Assert.True(GameObject.Find("Wall").GetComponent<BoxCollider2D>().isTrigger);
		// The third argument is a precision in decimal places. The left gate's x scale is expected
		// at -0.85 once it is open.
		Assert.Equal(-0.85f, GameObject.Find("LeftGate").transform.localScale.x, 3);
		// The open_gate action must not leave the cutscene system busy after its cutscene ends.
		Assert.False(Game.Session.Cutscenes.IsCutsceneActive());
	}

	[Fact]
	public void TimeMachineFadesThePlayerOutAndThePortalBackIn()
	{
		NewGame(objects =>
		{
			var machine = Thing("TimeMachine", objects, 1f, 4f, null, typeof(TimeMachineWB)).GetComponent<TimeMachineWB>();
			machine.minuteHand = Thing("MinuteHand", machine.transform, 1f, 4f, null).GetComponent<WorldObject>();
			machine.hourHand = Thing("HourHand", machine.transform, 1f, 4f, null).GetComponent<WorldObject>();
			machine.glowPulseGroup = Pulse(machine.transform);
			machine.emitter = Scenes.Burst("Emitter", machine.transform);
			machine.sfxTimeTravel = Scenes.SfxPit("time_travel");
			var portal = Thing("TimePortal", objects, 4f, 4f, null, typeof(TimePortalWB)).GetComponent<TimePortalWB>();
			portal.glowPulseGroup = Pulse(portal.transform);
			portal.emitter = Scenes.Burst("Emitter", portal.transform);
			portal.sfxTimeTravel = Scenes.SfxPit("portal_travel");
			// One cutscene calls five actions across both behaviours in order: the machine turns
			// on and travels, the portal receives the player and sends them back, and the machine
			// receives them.
			Starter("Dial", objects, 1f, 2f, Act(machine, "turn_on"), Act(machine, "time_travel"), Act(portal, "arrive"), Act(portal, "time_travel"), Act(machine, "arrive"));
		});
		// The overlay is fetched once and sampled at each stage of the round trip.
		var overlay = Game.Session.gameCanvas.altHighOverlay;

		// 60 * 9 + 45 = 585 frames. At this point the minute hand has turned and the overlay is
		// expected to be nearly opaque, the fade-out of the first trip.
		Use(1f, 2f, after: 60 * 9 + 45);
		Assert.NotEqual(0f, GameObject.Find("MinuteHand").transform.localEulerAngles.z);
		Assert.True(overlay.color.a > 0.9f);
		// Three seconds' worth of frames later the overlay is expected clear again, ten more bring
		// the second fade-out, and four more leave alpha at 0 with the cutscene finished.
		Frames(60 * 3);
		Assert.True(overlay.color.a < 0.1f);
		Frames(60 * 10);
		Assert.True(overlay.color.a > 0.9f);
		Frames(60 * 4);
		Assert.Equal(0f, overlay.color.a, 3);
		Assert.True(Ran("DialCutscene"));
		Assert.False(Game.Session.Cutscenes.IsCutsceneActive());
	}

	static FadePulseGroupFX Pulse(Transform parent)
	{
		var pulse = Scenes.Obj("Glow", parent, typeof(FadePulseGroupFX)).GetComponent<FadePulseGroupFX>();
		// An empty array gives each glow group no renderers to fade, while the field still holds
		// an array.
		pulse.spriteRenderers = new SpriteRenderer[0];
		return pulse;
	}
	[Fact]
	public void GraveBellsRungInTheTuneSolveOnceThePianistIsMet()
	{
		NewGame(objects =>
		{
			// The reset control is itself the logic behaviour, reached through its "RESET"
			// interaction at (5, 1).
			var logic = Thing("BellReset", objects, 5f, 1f, "RESET", typeof(GraveBellsLogicWB)).GetComponent<GraveBellsLogicWB>();
			logic.graveBells = new[] { Bell("BellA", objects, 1f, 3f), Bell("BellB", objects, 3f, 3f) };
			// Both attempts agree with reading each entry as the ring count of BellA then BellB
			// after each ring. A, B, A gives "1,0", "1,1", "2,1". B, A, A gives "0,1", "1,1",
			// "2,1", which breaks on its first entry even though it ends at the same counts.
			logic.goalOrder = new[] { "1,0", "1,1", "2,1" };
			logic.solvedCutscene = Cut("BellsSolved", objects);
		});
		// The flag is set in another scene before any bell is rung. The test's name ties solving
		// to this flag.
		Player.SetSceneFlag("GasilsLivingRoom", "pianist_met");

		foreach (float x in new[] { 3f, 1f, 1f }) Use(x, 3f, after: 150); // B, A, A: off the tune
		// After the wrong tune BellA has been rung twice, so its state reads 2.
		Assert.Equal(2, State("BellA"));
		Assert.False(Flag("grave_bells_solved"));

		Use(5f, 1f);
		// Using the reset control puts BellA back to 0 before the right tune is tried.
		Assert.Equal(0, State("BellA"));
		foreach (float x in new[] { 1f, 3f, 1f }) Use(x, 3f, after: 150); // A, B, A
		Assert.True(Flag("grave_bells_solved"));
		Assert.True(Ran("BellsSolved"));
		// Once solved, BellA reads 3 and the reset control reads 1.
		Assert.Equal(3, State("BellA"));
		Assert.Equal(1, State("BellReset"));
	}

	static GraveBellWB Bell(string name, Transform parent, float x, float y)
	{
		var bell = Thing(name, parent, x, y, "RING", typeof(GraveBellWB)).GetComponent<GraveBellWB>();
		bell.rope = Scenes.Obj("Rope", bell.transform, typeof(WorldObject)).GetComponent<WorldObject>();
		bell.bell = Scenes.Obj("Bell", bell.transform, typeof(WorldObject)).GetComponent<WorldObject>();
		// Empty arrays give the bell no flames, lights or music emitters to drive, while each
		// field still holds an array.
		bell.flameEmitters = new ParticleEmitter2D[0];
		bell.lightGlows = bell.lightSpreads = new WorldLightFX[0];
		bell.lightMusicEmitters = new MusicEmitter[0];
		bell.sfxRing = Scenes.SfxPit("bell");
		return bell;
	}

	[Fact]
	public void FoxShrineOpensWhenTheArchwaysAreWalkedInOrder()
	{
		NewGame(objects =>
		{
			var offering = Scenes.Collectable("Offering", objects, Scenes.shovel); // starts before the shrine, which then locks it
			offering.transform.position = new Vector3(6f, 1f, 0f);
			var shrine = Thing("FoxShrine", objects, 6f, 3f, null, typeof(FoxShrineWB)).GetComponent<FoxShrineWB>();
			shrine.collectable = offering.GetComponent<CollectableWB>();
			shrine.door = Thing("Door", shrine.transform, 6f, 3f, null).GetComponent<WorldObject>();
			shrine.doorInner = Thing("DoorInner", shrine.door.transform, 6f, 3f, null).GetComponent<WorldObject>();
			// Archway indices follow the order they are added to shrine.archways below, which is x
			// = 0 first and x = 3 second.
			shrine.archwayOrderGoal = new[] { 0, 1 };
			shrine.startGlobalFlag = "fox_start";
			shrine.endGlobalFlag = "fox_end";
			shrine.openCutscene = Cut("ShrineOpen", objects, Act(shrine, "open_door"));
			foreach (float x in new[] { 0f, 3f })
			{
				var arch = Thing("Archway" + x, objects, x, 3f, null, typeof(WalkUnderArchwayWB)).GetComponent<WalkUnderArchwayWB>();
				arch.foxShrine = shrine;
				arch.orbInner = Thing("OrbInner", arch.transform, x, 3f, null).GetComponent<WorldObject>();
				arch.orbGlow = Thing("OrbGlow", arch.transform, x, 3f, null).GetComponent<WorldObject>();
				arch.sfxWalkUnder = Scenes.SfxPit("archway");
				shrine.archways.Add(arch);
			}
		});
		// Sets the start flag to 0. The test expects fox_end to read -1 until the shrine is solved
		// and 0 afterwards.
		Player.SetGlobalFlag("fox_start", 0);

		foreach (var (x, y) in new[] { (3f, 1.8f), (3f, 4.2f), (3f, 1.8f) }) WalkTo(new Vector2(x, y)); // under the second twice
		Assert.Equal(-1, Player.GetGlobalFlag("fox_end"));
		Assert.False(GameObject.Find("Offering").GetComponent<WorldObject>().canInteract);

		// Walks up through the archway at x = 0 (index 0), along y = 4.2, and down through the one
		// at x = 3 (index 1), matching {0, 1}. Walking from 1.8 to 4.2 crosses each archway's y of
		// 3.
		foreach (var (x, y) in new[] { (0f, 1.8f), (0f, 4.2f), (3f, 4.2f), (3f, 1.8f) }) WalkTo(new Vector2(x, y));
		Frames(330);
		Assert.Equal(0, Player.GetGlobalFlag("fox_end"));
		Assert.Equal(1, State("FoxShrine"));
		Assert.True(Ran("ShrineOpen"));
		// After the 330 frames the door's y scale is expected at 0.6, and the offering, locked
		// until now, can be collected.
		Assert.Equal(0.6f, GameObject.Find("Door").transform.localScale.y, 3);
		Use(6f, 1f);
		Assert.Equal(1, Player.GetInventoryItemCount(Scenes.shovel));
	}

	[Fact]
	public void BasementDoorsEnteredInOrderLeadToTheHiddenRoom()
	{
		NewGame(objects =>
		{
			var logic = Scenes.Obj("Basement", objects, typeof(BasementDoorsLogic)).GetComponent<BasementDoorsLogic>();
			// Doors at x -1, 1 and 3 become list entries 0, 1 and 2. The x value goes into each
			// name, for example "Door-1".
			logic.doors = new[] { -1f, 1f, 3f }.Select(x => Door("Door" + x, objects, x, 3f)).ToList();
			logic.waypoint = Box("Reset", objects, 6f, -4f, 1f, 1f, typeof(Waypoint)).GetComponent<Waypoint>();
			// The solving sequence below enters the doors at x 1, -1 and 3, that is list entries
			// 1, 0 and 2. So the entries here count doors from 1.
			logic.doorOrder = new[] { 2, 1, 3 };
			logic.sceneName = Scenes.WORLD;
			logic.targetName = "Hidden";
			logic.globalFlag = "basement";
			logic.requiredItemDefinition = Scenes.apple;
			// The hidden room's target sits at (-5, 4), the position the player is expected at
			// once the order is complete.
			Scenes.Obj("Hidden", objects, typeof(Waypoint)).transform.position = new Vector3(-5f, 4f, 0f);
		});

		Use(1f, 3f, after: 240); // without the apple nothing counts
		Assert.Equal(-1, Player.GetGlobalFlag("basement"));
		Use(3f, -2f);
		Use(1f, 3f, after: 240);
		// With the apple held, the first right door sets the flag to 0. A wrong door then sets it
		// to -1 and leaves the player at (0, -2).
		Assert.Equal(0, Player.GetGlobalFlag("basement"));
		Use(3f, 3f, after: 240); // wrong door
		Assert.Equal(-1, Player.GetGlobalFlag("basement"));
		Assert.Equal(new Vector3(0f, -2f, 0f), PlayerPosition);

		foreach (float x in new[] { 1f, -1f, 3f }) Use(x, 3f, after: 240);
		Assert.Equal(new Vector3(-5f, 4f, 0f), PlayerPosition);
		// After a completed order the flag is expected back at -1.
		Assert.Equal(-1, Player.GetGlobalFlag("basement"));
	}

	static BuildingWB Door(string name, Transform parent, float x, float y)
	{
		var door = Thing(name, parent, x, y, "ENTER", typeof(BuildingWB), typeof(BuildingWBAniNone)).GetComponent<BuildingWB>();
		// The no-animation building component is added alongside and used as the door's animation,
		// and every door leads to the "Spawn" target in the world scene.
		door.buildingAnimation = door.GetComponent<BuildingWBAniNone>();
		door.destinationSceneName = Scenes.WORLD;
		door.destinationTargetName = "Spawn";
		return door;
	}
	[Fact]
	public void MobTombOpensOnlyToItsPassword()
	{
		NewGame(objects =>
		{
			var stone = Thing("TombStone", objects, 2f, 3.75f, "READ", typeof(MobTombStoneWB), typeof(StartCutsceneWB)).GetComponent<MobTombStoneWB>();
			stone.waypoint = Scenes.Obj("Stairs", objects, typeof(Waypoint)).GetComponent<Waypoint>();
			stone.groundStairs = Thing("GroundStairs", objects, 2f, 3f, null).GetComponent<WorldObject>();
			stone.dragDirt = Thing("DragDirt", objects, 2f, 3f, null).GetComponent<WorldObject>();
			stone.dustEmitter = Scenes.Burst("Dust", stone.transform);
			// Indices into the three words: TOMB (1) and then MOB (0).
			stone.dialogSelectionOrder = new[] { 1, 0 };
			stone.failureCutscene = Cut("TombWrong", objects);
			// the branch starts while check_password still runs: its first step must not be another action of the stone
			stone.successCutscene = Cut("TombOpen", objects, new CutsceneStep { proceedType = CutsceneProceedType.WAIT, duration = 0.5f }, Act(stone, "open_tomb"));
			stone.sfxSlideOpen = Scenes.SfxPit("slide");
			// The same step object is listed twice in the cutscene, so both prompts offer one
			// shared list of MOB, TOMB and BOSS.
			var word = new CutsceneStep { type = CutsceneStepType.DIALOG_OPTIONS, speaker = -1 };
			foreach (var w in new[] { "MOB", "TOMB", "BOSS" }) word.dialogOptions.Add(new CutsceneStepDialogOptionInfo { textContent = w });
			stone.GetComponent<StartCutsceneWB>().cutscene = Cut("Password", objects, word, word, Act(stone, "check_password"));
		});
		// Runs after the session exists and lays the dialog options out in a column, with option n
		// 75n units below the first: 0, -75 and -150.
		foreach (var o in Game.Session.gameCanvas.dialogContainer.dialogOptions.dialogOptions) o.transform.localPosition = new Vector3(0f, -75f * o.optionIndex, 0f);

		Use(2f, 3.2f, after: 120); // MOB, MOB
		Press("UiInteract", 90);
		Press("UiInteract", 120);
		Assert.True(Ran("TombWrong"));
		Assert.False(Ran("TombOpen"));
		Assert.False(Flag("mob_tomb_opened"));
		// After a wrong password the stairs waypoint stays inactive.
		Assert.False(Find<MobTombStoneWB>("TombStone").waypoint.gameObject.activeInHierarchy);

		Use(2f, 3.2f, after: 120); // TOMB, MOB
		Hold("Vertical", -1f);
		Press("UiInteract", 90);
		Press("UiInteract", 400);
		Assert.True(Ran("TombOpen"));
		Assert.True(Flag("mob_tomb_opened"));
		Assert.Equal(1, State("TombStone"));
		Assert.True(Find<MobTombStoneWB>("TombStone").waypoint.gameObject.activeInHierarchy);
		// The stone is expected to have slid from y 3.75 to about 5.11.
		Assert.Equal(5.11f, GameObject.Find("TombStone").transform.position.y, 2);
		Assert.False(Game.Session.Cutscenes.IsCutsceneActive());
	}
	static LiftableWB Liftable(string name, Transform parent, float x, float y, LiftableDefinition def = null)
	{
		var liftable = Thing(name, parent, x, y, null, typeof(LiftableWB)).GetComponent<LiftableWB>();
		liftable.GetComponent<WorldObject>().altInteractionName = "LIFT";
		// Without a definition, one is made with the number 1 and the liftable's name. The rainbow
		// garden passes its own definitions instead.
		liftable.definition = def ?? Scenes.Def<LiftableDefinition>(1, name);
		liftable.sfxLiftUp = Scenes.SfxPit("lift");
		return liftable;
	}

	static LiftablePlotWB Plot(string name, Transform parent, float x, float y)
	{
		var plot = Thing(name, parent, x, y, null, typeof(LiftablePlotWB)).GetComponent<LiftablePlotWB>();
		plot.GetComponent<WorldObject>().altInteractionName = "PLACE";
		plot.sfxPlaceDown = Scenes.SfxPit("place");
		return plot;
	}

	// lifts what stands at one spot and sets it down at another
	static void Carry(float x, float y, float toX, float toY)
	{
		Use(x, y, "AltInteract", 60);
		Use(toX, toY, "AltInteract", 60);
	}

	[Fact]
	public void VaultDoorOpensWithTheRightLiftablesOnItsPlots()
	{
		NewGame(objects =>
		{
			var door = Thing("VaultDoor", objects, 0f, 5f, null, typeof(VaultDoorWB)).GetComponent<VaultDoorWB>();
			door.liftablePlots = new[] { Plot("P1", objects, -1f, 2f), Plot("P2", objects, 1f, 2f) };
			door.solutionLiftables = new[] { Liftable("Gold", objects, -1f, -3f), Liftable("Silver", objects, 1f, -3f) };
			door.vaultDoorWaypoint = Thing("VaultEntry", objects, 0f, 4f, "ENTER", typeof(WaypointWB)).GetComponent<WaypointWB>();
			door.solvedCutscene = Cut("VaultOpen", objects, Act(door, "open_door"));
			door.sfxVaultDoorRotate = door.sfxVaultDoorOpen = Scenes.SfxPit("vault");
			// Two levers at x -3 and 3, named "Lever-3" and "Lever3".
			var levers = new[] { -3f, 3f }.Select(x => Thing("Lever" + x, objects, x, 3f, "PULL", typeof(VaultDoorLeverWB)).GetComponent<VaultDoorLeverWB>()).ToArray();
			for (int i = 0; i < 2; i++)
			{
				levers[i].lever = Scenes.Obj("Handle", levers[i].transform, typeof(WorldObject)).GetComponent<WorldObject>();
				// 1 - i pairs index 0 with 1 and 1 with 0, so each lever refers to the other. Only
				// the one at x = 3 is mirrored.
				levers[i].otherVaultDoorLever = levers[1 - i];
				levers[i].vaultDoor = door;
				levers[i].mirrored = i == 1;
			}
			door.vaultDoorLevers = levers;
			var hidden = Scenes.Obj("HiddenVault", objects, typeof(WorldObject), typeof(VaultDoorHiddenWB)).GetComponent<VaultDoorHiddenWB>();
			hidden.liftablePlots = new[] { Plot("S", objects, 4f, 1f) };
			// The hidden vault wants the same gold liftable that the main door wants on its first
			// plot. So gold can open the hidden vault only after it has served the door.
			hidden.solutionLiftables = new[] { door.solutionLiftables[0] };
			hidden.sceneFlag = "hidden_vault";
			hidden.solvedCutscene = Cut("HiddenOpen", objects);
		});
		var vault = Find<VaultDoorWB>("VaultDoor");

		Use(-3f, 3f, after: 150);
		Assert.Equal(1, vault.worldObject.playerData.secondaryState);
		// One pull of the left lever is expected to give the door secondaryState 1 and a z
		// rotation of 315 degrees.
		Assert.Equal(315f, vault.transform.localEulerAngles.z, 1);

		Carry(-1f, -3f, 1f, 2f); // gold and silver swapped
		Carry(1f, -3f, -1f, 2f);
		Assert.False(Flag("vault_solved"));
		// Silver, lifted from P1, goes onto the hidden plot S, which wants gold, so neither puzzle
		// is solved and the entry waypoint stays closed.
		Carry(-1f, 2f, 4f, 1f); // silver on the hidden plot
		Assert.False(Flag("hidden_vault"));
		Assert.False(Find<WaypointWB>("VaultEntry").canInteract);

		Carry(1f, 2f, -1f, 2f);
		// This leaves gold on P1 and silver on P2, the order of solutionLiftables across
		// liftablePlots.
		Carry(4f, 1f, 1f, 2f);
		Frames(240);
		Assert.True(Flag("vault_solved"));
		Assert.True(Ran("VaultOpen"));
		Assert.Equal(1, vault.worldObject.playerData.state);
		// The solved door is expected to move to x 3.65, leave the entry usable, and show the
		// right lever, never pulled here, at state 1.
		Assert.Equal(3.65f, vault.transform.localPosition.x, 2);
		Assert.True(Find<WaypointWB>("VaultEntry").canInteract);
		Assert.Equal(1, State("Lever3"));
		Use(-3f, 3f); // levers locked
		Assert.Equal(1, vault.worldObject.playerData.secondaryState);

		Carry(-1f, 2f, 4f, 1f); // gold on the hidden plot
		Assert.True(Flag("hidden_vault"));
		Assert.True(Ran("HiddenOpen"));
		// Gold, taken from P1 after the door was solved, opens the hidden vault and is expected at
		// state 2.
		Assert.Equal(2, State("Gold"));
	}
	[Fact]
	public void RainbowGardenSproutsItsFlowerWhenTheColoursStandInOrder()
	{
		NewGame(objects =>
		{
			var logic = Scenes.Obj("RainbowGarden", objects, typeof(RainbowGardenLogic)).GetComponent<RainbowGardenLogic>();
			logic.soilPlots = new[] { -2f, 0f, 2f }.Select(x => Plot("Soil" + x, objects, x, 2f)).ToArray();
			// Definitions numbered 1 to 3 in the order Red, Yellow, Blue. The solving arrangement
			// below places them left to right in that order.
			logic.liftableDefs = new[] { "Red", "Yellow", "Blue" }.Select((c, i) => Scenes.Def<LiftableDefinition>(i + 1, c)).ToArray();
			// x = 2i - 2 puts Red, Yellow and Blue at -2, 0 and 2, each below the soil plot it
			// will occupy when solved.
			for (int i = 0; i < 3; i++) Liftable(logic.liftableDefs[i].name, objects, 2f * i - 2f, -3f, logic.liftableDefs[i]).fromGround = true;
			// A spare plot off to the side, used to park blue while yellow and blue change places.
			Plot("Spare", objects, 5f, 0f);
			logic.rainbowFlower = Thing("Flower", objects, 0f, 4.5f, "SMELL", typeof(GoldenFlowerWB)).GetComponent<GoldenFlowerWB>();
			logic.solvedCutscene = Cut("Rainbow", objects, Act(logic.rainbowFlower, "sprout"));
		});
		// The flower cannot be interacted with until it has sprouted.
		Assert.False(GameObject.Find("Flower").GetComponent<WorldObject>().canInteract);

		Carry(-2f, -3f, -2f, 2f); // red, blue, yellow
		Carry(2f, -3f, 0f, 2f);
		Carry(0f, -3f, 2f, 2f);
		Assert.False(Flag("rainbow_solved"));
		// A placed piece that is not locked reads 1.
		Assert.Equal(1, State("Yellow"));

		Carry(0f, 2f, 5f, 0f);
		Carry(2f, 2f, 0f, 2f);
		Carry(5f, 0f, 2f, 2f);
		Frames(90);
		Assert.True(Flag("rainbow_solved"));
		Assert.True(Ran("Rainbow"));
		// After solving, the pieces read 2, and the flower is expected at state 1, interactable,
		// at full scale.
		Assert.Equal(2, State("Blue")); // locked in the soil
		Assert.Equal(1, State("Flower"));
		Assert.True(GameObject.Find("Flower").GetComponent<WorldObject>().canInteract);
		Assert.Equal(Vector3.one, GameObject.Find("Flower").transform.localScale);
	}
	// a character definition with its prefab, and an npc of it standing at a spot
	static Npc Person(int id, string name, Transform parent, float x, float y)
	{
		var def = Scenes.Def<CharacterDefinition>(id, name);
		def.characterName = name;
		// The source object has no parent and its body has zero gravity, so it does not fall. A
		// prefab is made from it and becomes the definition's character prefab.
		var go = Scenes.Obj(name, null, typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(PolyNavAgent), typeof(Animator), typeof(Character));
		go.GetComponent<Rigidbody2D>().gravityScale = 0f;
		var c = go.GetComponent<Character>();
		c.definition = def;
		c.viewFront = Scenes.Obj("ViewFront", go.transform, typeof(CharacterView)).GetComponent<CharacterView>();
		c.viewBack = Scenes.Obj("ViewBack", go.transform, typeof(CharacterView)).GetComponent<CharacterView>();
		// Both views point back to the same character.
		c.viewFront.character = c.viewBack.character = c;
		def.characterPrefab = Engine.MakePrefab(go).GetComponent<Character>();
		var npc = Scenes.Obj(name + "Npc", parent, typeof(Npc)).GetComponent<Npc>();
		npc.transform.position = new Vector3(x, y, 0f);
		npc.characterDefinition = def;
		return npc;
	}

	[Fact]
	public void TombCasketFreesTheDollAndItsExorcismBringsLilyBack()
	{
		// Declared outside the setup callback so the test body can inspect both npcs after NewGame
		// returns.
		Npc doll = null, lily = null;
		NewGame(objects =>
		{
			var casket = Thing("Casket", objects, 1f, 3f, "OPEN", typeof(TombCasketWB)).GetComponent<TombCasketWB>();
			casket.lidClosed = Thing("LidClosed", casket.transform, 1f, 3f, null).GetComponent<WorldObject>();
			casket.lidOpenLeft = Thing("LidLeft", casket.transform, 0.5f, 3f, null).GetComponent<WorldObject>();
			casket.lidOpenRight = Thing("LidRight", casket.transform, 1.5f, 3f, null).GetComponent<WorldObject>();
			casket.lidOpenColliderLeft = casket.lidOpenLeft.GetComponent<Collider2D>();
			casket.lidOpenColliderRight = casket.lidOpenRight.GetComponent<Collider2D>();
			casket.doll = Thing("Doll", casket.transform, 1f, 3f, null).GetComponent<WorldObject>();
			casket.smokeEmitter = Scenes.Burst("Smoke", casket.transform);
			casket.openCutscene = Cut("CasketOpen", objects, Act(casket, "open_tomb"));
			casket.sfxBreak = Scenes.SfxPit("break");

			doll = Person(2, "PossessedLily", objects, 4f, 5f);
			lily = Person(3, "Lily", objects, -6f, 5f);
			// Lily appears only once the Exorcism cutscene is complete, using the id format Cut
			// gives it.
			lily.conditions.Add(new GameCondition { type = GameConditionType.CUTSCENE_COMPLETE, stringValue = Scenes.WORLD + "/Exorcism" });
			var exorcism = Thing("Altar", objects, -2f, 3f, "PRAY", typeof(DollExorcismWB), typeof(StartCutsceneWB)).GetComponent<DollExorcismWB>();
			exorcism.possessedLilyNpc = doll;
			exorcism.lilyNpc = lily;
			exorcism.spiritEmitter = Scenes.Burst("Spirit", exorcism.transform);
			exorcism.burstEmitter = Scenes.Burst("Burst", exorcism.transform);
			var start = exorcism.GetComponent<StartCutsceneWB>();
			start.cutscene = Cut("Exorcism", objects, Act(exorcism, "start_exorcism"), Act(exorcism, "continue_exorcism"), Act(exorcism, "finish_exorcism"));
			// The altar's cutscene needs the casket at state 1, the opened state the test checks
			// as State("Casket").
			start.conditions.Add(new GameCondition { type = GameConditionType.WORLDOBJECT_STATE, uniqueId = casket.GetComponent<UniqueId>(), intValue = 1 });
		});
		var lidClosed = GameObject.Find("LidClosed").GetComponent<SpriteRenderer>();

		Use(-2f, 3f); // the casket is still shut
		Assert.False(Ran("Exorcism"));
		Assert.True(Game.Session.Characters.IsCharacterInScene(doll.characterDefinition));

		Use(1f, 3f, after: 300);
		Assert.Equal(1, State("Casket"));
		Assert.True(Ran("CasketOpen"));
		// Once open, the closed lid is fully transparent, the left lid opaque, the right lid's
		// collider enabled, and the casket no longer interactable.
		Assert.Equal(0f, lidClosed.color.a);
		Assert.Equal(1f, GameObject.Find("LidLeft").GetComponent<SpriteRenderer>().color.a);
		Assert.True(GameObject.Find("LidRight").GetComponent<Collider2D>().enabled);
		Assert.False(GameObject.Find("Casket").GetComponent<WorldObject>().canInteract);

		Assert.True(lily.character.transform.position.x < -100f); // not yet in the scene
		Use(-2f, 3f, after: 300);
		Assert.True(Ran("Exorcism"));
		Assert.False(Game.Session.Characters.IsCharacterInScene(doll.characterDefinition));
		// Lily is expected at the doll's spot (4, 5), not at her own npc position (-6, 5), and the
		// doll's character has left the scene.
		Assert.Equal(new Vector3(4f, 5f, 0f), lily.character.transform.position);
		Assert.False(Game.Session.Cutscenes.IsCutsceneActive());
	}
	static ItemRecipientWB Recipient(GameObject go)
	{
		go.GetComponent<WorldObject>().altInteractionName = "PLACE";
		var recipient = go.GetComponent<ItemRecipientWB>();
		// One slot and no required items, so the recipient accepts any single item.
		recipient.maxSlotCount = 1;
		recipient.requiredItems = new ItemRecipientWBItemInfo[0];
		return recipient;
	}

	/// <summary>
	/// Adds a SpriteRenderer next to the requested component. It serves both the torches' light
	/// effects and their crackle emitter.
	/// </summary>
	static T Light<T>(string name, Transform parent) where T : Component => Scenes.Obj(name, parent, typeof(SpriteRenderer), typeof(T)).GetComponent<T>();

	// walks to a recipient and hands it the item in the first slot
	static void Give(float x, float y)
	{
		Use(x, y, "AltInteract", 30);
		Press("UiAltInteract");
		Press("UiInteract", 60);
	}

	[Fact]
	public void SummoningCallsTheSpiritOfItsRemainsUnderTheRightFlames()
	{
		Npc ghost = null;
		NewGame(objects =>
		{
			Scenes.shovel.giftable = Scenes.lobbyInfo.digableGround = true; // the shovel stands in for the remains, the apple for a soul
			var red = Liftable("RedFire", objects, -6f, -4f).definition;
			var blue = Liftable("BlueFire", objects, -4f, -4f).definition;
			Plot("RedBrazier", objects, -6f, -4f);
			Plot("BlueBrazier", objects, -4f, -4f);
			var torches = Scenes.Obj("Torches", objects, typeof(ColoredSkullTorchLogic)).GetComponent<ColoredSkullTorchLogic>();
			// Colour entries 0 and 1 are the red and blue fire definitions, which are what the
			// torches report as colorInfoIndex.
			torches.colorInfos = new[] { red, blue }.Select(d => new ColoredSkullTorchLogicColorInfo { liftableDefinitionOne = d, emitterSprites = new[] { new Sprite { name = "flame" } }, emitterAlpha = 1f, glowColor = Color.white, spreadColor = Color.white }).ToArray();
			torches.skullTorches = new[] { -4f, 4f }.Select(x =>
			{
				var torch = Thing("Torch" + x, objects, x, 5f, null, typeof(ColoredSkullTorchWB)).GetComponent<ColoredSkullTorchWB>();
				torch.skullTorchLogic = torches;
				torch.emitter = Scenes.Burst("Flame", torch.transform);
				torch.lightGlow = Light<WorldLightFX>("Glow", torch.transform);
				torch.lightSpread = Light<WorldLightFX>("Spread", torch.transform);
				torch.musicEmitterFlame = Light<MusicEmitter>("Crackle", torch.transform);
				torch.musicEmitterFlame.musicClip = new AudioClip { name = "crackle" };
				return torch;
			}).ToArray();

			var circle = Thing("Circle", objects, 1f, 3f, null, typeof(ItemRecipientWB), typeof(SummoningCircleWB)).GetComponent<SummoningCircleWB>();
			circle.itemRecipient = Recipient(circle.gameObject);
			circle.glowLines = Thing("GlowLines", circle.transform, 1f, 3f, null).GetComponent<WorldObject>();
			circle.glow = Thing("CircleGlow", circle.transform, 1f, 3f, null).GetComponent<WorldObject>();
			circle.spiritEmitter = Scenes.Burst("Spirit", circle.transform);
			circle.burstEmitter = Scenes.Burst("Burst", circle.transform);
			circle.skullTorchLogic = torches;
			circle.sfxSummonSuccess = circle.sfxSummonFailure = Scenes.SfxPit("summon");

			ghost = Person(2, "Ghost", objects, -6f, 5f);
			ghost.conditions.Add(new GameCondition { type = GameConditionType.SCENE_FLAG, flagName = "ghost_summoned" });
			var book = Thing("Book", objects, -2f, 3f, "READ", typeof(LocalState), typeof(SummoningBookWB)).GetComponent<SummoningBookWB>();
			book.localState = book.GetComponent<LocalState>();
			book.skullTorchLogic = torches;
			book.summoningCircle = circle;
			book.failureCutscene = Cut("SummonFailed", objects, Act(circle, "summon_failure"));
			// The recipe's colour list is read per torch in skullTorches order: index 0, at x =
			// -4, red, and index 1, at x = 4, blue.
			book.summonRecipes = new[] { new SummoningBookWBRecipeInfo { remainsItemDef = Scenes.shovel, skullTorchColorIndexes = new[] { 0, 1 }, summonSceneFlag = "ghost_summoned", summonNpc = ghost, summonCutscene = Cut("Summoned", objects, Act(circle, "summon_success")) } };
			circle.summoningBook = book;

			var pedestal = Thing("Pedestal", objects, 6f, 1f, null, typeof(ItemRecipientWB), typeof(SummoningSoulPedestalWB)).GetComponent<SummoningSoulPedestalWB>();
			pedestal.itemRecipient = Recipient(pedestal.gameObject);
			var tablet = Thing("Tablet", objects, 6f, 4f, null, typeof(SummoningSoulTabletWB)).GetComponent<SummoningSoulTabletWB>();
			tablet.pedestal = pedestal;
			tablet.glowLines = Thing("TabletLines", tablet.transform, 6f, 4f, null).GetComponent<WorldObject>();
			tablet.glow = Thing("TabletGlow", tablet.transform, 6f, 4f, null).GetComponent<WorldObject>();
			tablet.orbInners = new[] { "Orb1", "Orb2" }.Select(n => Thing(n, tablet.transform, 6f, 4f, null).GetComponent<WorldObject>()).ToArray();
			tablet.orbGlows = new[] { "OrbGlow1", "OrbGlow2" }.Select(n => Thing(n, tablet.transform, 6f, 4f, null).GetComponent<WorldObject>()).ToArray();
			tablet.orbColorInfos = new[] { "red", "blue" }.Select(c => new SummoningSoulTabletWBOrbColorInfo { orbSprite = new Sprite { name = "orb_" + c }, glowColor = Color.white }).ToArray();
			// The apple maps to orbs coloured red then blue, the same colours the recipe needs.
			tablet.itemInfos = new[] { new SummoningSoulTabletWBItemInfo { itemDefinition = Scenes.apple, orbColorIndexes = new[] { 0, 1 } } };
			tablet.sfxGlowOn = tablet.sfxGlowOff = Scenes.SfxPit("tablet");
		});
		var book = Find<SummoningBookWB>("Book");
		// Reads each torch's colorInfoIndex in skullTorches order. An unlit torch reads -1.
		var torchesLit = new Func<int[]>(() => book.skullTorchLogic.skullTorches.Select(t => t.colorInfoIndex).ToArray());

		Player.AddInventoryItem(Scenes.apple);
		Give(6f, 1f); // the soul on the pedestal shows the flames on the tablet
		Frames(90);
		Assert.Equal(1, State("Pedestal"));
		Assert.Equal(new[] { "orb_red", "orb_blue" }, new[] { "Orb1", "Orb2" }.Select(n => GameObject.Find(n).GetComponent<SpriteRenderer>().sprite.name));
		// The second orb is expected at alpha 0.8 once the soul is on the pedestal.
		Assert.Equal(0.8f, GameObject.Find("Orb2").GetComponent<SpriteRenderer>().color.a, 2);

		Player.AddInventoryItem(Scenes.shovel);
		Give(1f, 3f);
		Assert.Equal(0, Player.GetInventoryItemCount(Scenes.shovel));
		// The circle's secondaryState holds the id of the item given to it.
		Assert.Equal(Scenes.shovel.id, GameObject.Find("Circle").GetComponent<WorldObject>().playerData.secondaryState);

		Use(-6f, -4f, "AltInteract", 60); // red in both torches: a wrong summoning
		Use(-4f, 5f);
		Use(4f, 5f);
		Assert.Equal(new[] { 0, 0 }, torchesLit());
		// Both torches lit red; the book's local state is expected at 1 before it is read.
		Assert.Equal(1, book.localState.state);
		Use(-2f, 3f, after: 420);
		Assert.True(Ran("SummonFailed"));
		Assert.False(Flag("ghost_summoned"));
		Assert.Equal(new[] { -1, -1 }, torchesLit());
		// A failed summoning puts out the torches but leaves the circle at state 1 with its
		// remains.
		Assert.Equal(1, State("Circle"));

		Use(-6f, -4f, "AltInteract", 60); // red back, blue in the right torch, red in the left one
		Use(-4f, -4f, "AltInteract", 60);
		Use(4f, 5f);
		Use(-4f, -4f, "AltInteract", 60);
		Use(-6f, -4f, "AltInteract", 60);
		Use(-4f, 5f);
		// Blue went into the right torch and red into the left, giving {0, 1}, which the recipe
		// wants.
		Assert.Equal(new[] { 0, 1 }, torchesLit());
		Use(-2f, 3f, after: 60 * 14);
		Assert.True(Flag("ghost_summoned"));
		Assert.True(Ran("Summoned"));
		Assert.Equal(new Vector3(1f, 3f, 0f), ghost.character.transform.position);
		Assert.Equal(1f, ghost.character.alpha, 2);
		Assert.Equal(0, State("Circle")); // the remains are consumed
		// The consumed remains are not left in the scene as a shovel collectable.
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<CollectableWB>(), c => c.itemDefinition == Scenes.shovel);
		Assert.Equal(new[] { -1, -1 }, torchesLit());
	}
}
