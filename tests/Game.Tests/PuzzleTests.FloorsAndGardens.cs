/*
 * Builds small puzzle scenes inside NewGame's callback and then plays them as a player would, by
 * walking to spots and pressing inputs, before asserting saved world-object states, flags and
 * finished cutscenes. The static builders at the top make the saved objects, visual parts, sprites
 * and cutscenes that every test wires into its puzzle behaviours. Saved objects and cutscenes get
 * ids of the form WORLD + "/" + name, and Ran rebuilds that same form to look a cutscene up in
 * Player.cutscenesComplete. State and Second find objects by name through GameObject.Find, so the
 * objects a test queries carry distinct names. Use, Give and Alt stand 0.4 below an object's
 * centre before pressing, which lies inside the 0.5 trigger radius that WO gives interactable
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Scenes;

// Puzzles driven by walking, interacting and handing items, as a player would.
public partial class PuzzleTests : Play
{
	// ---- builders

	// a saved world object at a place, with the given behaviours (and a trigger when it is interactable)
	static GameObject WO(string name, Transform parent, float x, float y, string interaction, params Type[] types)
	{
		// SpriteRenderer, UniqueId and WorldObject come first and the caller's behaviour types are
		// appended after them, so a caller reaches its behaviour with GetComponent on the returned
		// object.
		var list = new List<Type> { typeof(SpriteRenderer), typeof(UniqueId), typeof(WorldObject) };
		// Only null skips the collider. The plates, pens, keyholes and urn cases pass an empty
		// name, so they still get a trigger.
		if (interaction != null) list.Add(typeof(CircleCollider2D));
		list.AddRange(types);
		var go = Obj(name, parent, list.ToArray());
		go.transform.position = new Vector3(x, y, 0f);
		// The id joins WORLD and the name, so "Keyhole0" becomes WORLD + "/Keyhole0", the form the
		// keyhole stones list in keyholeUniqueIds. Two saved objects with the same name in one
		// test would therefore share an id.
		go.GetComponent<UniqueId>().uId = WORLD + "/" + name;
		go.GetComponent<WorldObject>().interactionName = interaction;
		// Radius 0.5 leaves the 0.4 offset used by Use, Give and Alt inside the trigger.
		if (interaction != null) { var c = go.GetComponent<CircleCollider2D>(); c.isTrigger = true; c.radius = 0.5f; }
		return go;
	}

	// a plain visual part (an unsaved world object)
	static WorldObject UnsavedPart(string name, Transform parent) { return Obj(name, parent, typeof(SpriteRenderer), typeof(WorldObject)).GetComponent<WorldObject>(); }
	/// <summary>
	/// A bare SpriteRenderer child. The tablets and shards use these for glyph, glow and button
	/// images, and the Sol tower grid uses them for its floor glows.
	/// </summary>
	static SpriteRenderer Sr(string name, Transform parent) { return Obj(name, parent, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>(); }
	/// <summary>
	/// Names run from the given prefix plus index, so Sprites("dice", 3) gives dice0, dice1 and
	/// dice2. The dice and statue tests read a face back by this name.
	/// </summary>
	static Sprite[] Sprites(string name, int n) { return Enumerable.Range(0, n).Select(i => new Sprite { name = name + i }).ToArray(); }

	// a cutscene with an id (the player's data records it once it has run): one step, or a behaviour's action
	static Cutscene OneStepCut(string name, Transform parent, WorldBehavior actor = null, string action = null)
	{
		var go = Obj(name, parent, typeof(UniqueId), typeof(Cutscene));
		// Uses the same id form that Ran checks, so a test can ask whether this cutscene has run
		// by its bare name.
		go.GetComponent<UniqueId>().uId = WORLD + "/" + name;
		var cutscene = go.GetComponent<Cutscene>();
		// With no actor the cutscene holds a single NOTHING step, so the only thing checked is
		// that it ran. With an actor the step is a WORLD_BEHAVIOR_ACTION that passes the action
		// string, such as "open_door" or "sprout", to that behaviour.
		cutscene.steps.Add(actor == null ? new CutsceneStep { type = CutsceneStepType.NOTHING } : new CutsceneStep { type = CutsceneStepType.WORLD_BEHAVIOR_ACTION, worldBehavior = actor, stringValue = action });
		return cutscene;
	}
	static bool Ran(string cutscene) { return Player.cutscenesComplete.Contains(WORLD + "/" + cutscene); }
	/// <summary>
	/// Reads the saved playerData.state of the first object found by this name.
	/// </summary>
	static int State(string name) { return GameObject.Find(name).GetComponent<WorldObject>().playerData.state; }
	/// <summary>
	/// Same lookup as State, but reads playerData.secondaryState, which the swapper, dice and bulb
	/// tests use for a second counter.
	/// </summary>
	static int Second(string name) { return GameObject.Find(name).GetComponent<WorldObject>().playerData.secondaryState; }

	// walks up to an object from below and presses Interact
	static void Use(string name, int after = 120)
	{
		// Targets a point 0.4 below the object's position, so the player ends inside its trigger
		// radius.
		WalkTo(GameObject.Find(name).transform.position + new Vector3(0f, -0.4f, 0f));
		Press("Interact", after);
	}

	// ---- glyph tablets: each tablet flips to its next glyph; the base is solved when all show the code

	static GlyphComboTabletWB Tablet(string name, Transform parent, float x, GlyphComboTabletsBaseWB b)
	{
		// Every tablet sits at y = 2 with a "PRESS" interaction, so a caller only chooses x.
		var t = WO(name, parent, x, 2f, "PRESS", typeof(GlyphComboTabletWB)).GetComponent<GlyphComboTabletWB>();
		t.tabletsBase = b;
		t.tabletWheel = UnsavedPart("Wheel", t.transform);
		t.currentTablet = UnsavedPart("Current", t.transform); t.nextTablet = UnsavedPart("Next", t.transform);
		t.currentGlyph = Sr("CurGlyph", t.transform); t.currentGlow = Sr("CurGlow", t.transform);
		t.nextGlyph = Sr("NextGlyph", t.transform); t.nextGlow = Sr("NextGlow", t.transform);
		t.tabletButton = Sr("Button", t.transform);
		t.tabletButtonDownSprite = new Sprite { name = "button_down" };
		// Appends to the base's list, so b.tablets must be assigned before the first call. The
		// order of calls sets each tablet's position in initialCombo and codeCombo.
		b.tablets.Add(t);
		return t;
	}

	[Fact]
	public void GlyphTabletsSolveWhenEveryTabletShowsTheCode()
	{
		NewGame(p =>
		{
			// A null interaction gives the base no collider, so the player can only reach it
			// through its tablets.
			var b = WO("TabletBase", p, 1f, 4f, null, typeof(GlyphComboTabletsBaseWB)).GetComponent<GlyphComboTabletsBaseWB>();
			b.tablets = new List<GlyphComboTabletWB>();
			b.glyphSprites = Sprites("glyph", 3); b.glowSprites = Sprites("glow", 3);
			// One entry per tablet in the order they are added: A starts at 0 and needs glyph 1,
			// and B starts at 0 and needs glyph 2. With three glyph sprites, that is one press on
			// A and two on B.
			b.initialCombo = new[] { 0, 0 }; b.codeCombo = new[] { 1, 2 };
			b.fadePulseGroup = Obj("Pulse", b.transform, typeof(FadePulseGroupFX)).GetComponent<FadePulseGroupFX>();
			b.fadePulseGroup.spriteRenderers = new SpriteRenderer[0];
			b.musicEmitterPulse = Obj("Music", b.transform, typeof(MusicEmitter)).GetComponent<MusicEmitter>();
			b.musicEmitterPulse.musicClip = new AudioClip { name = "pulse" };
			b.musicEmitterPulse.ignoreClock = b.musicEmitterPulse.inactiveByDefault = true;
			b.torches = new TorchWB[0];
			b.sfxPress = b.sfxTurn = b.sfxActivate = SfxPit("tablet");
			// Tablet A is added first and B second, so A takes combo slot 0 and B takes slot 1.
			Tablet("TabletA", p, 0f, b); Tablet("TabletB", p, 2f, b);
			var logic = Obj("TabletLogic", p, typeof(GlyphComboTabletGroupLogic)).GetComponent<GlyphComboTabletGroupLogic>();
			logic.tabletBases = new[] { b };
			logic.solvedCutscene = OneStepCut("TabletsSolved", p);
		});

		Use("TabletA");
		Use("TabletB");
		// A single press moves A from 0 to 1, which already matches its code entry.
		Assert.Equal(1, Find<GlyphComboTabletWB>("TabletA").currentCodeIndex);
		Assert.Equal(0, State("TabletBase")); // one tablet still wrong
		Assert.False(Flag("tablets_solved"));

		// B's second press takes it from 1 to 2, so both tablets now match the code {1, 2}.
		Use("TabletB");
		Assert.Equal(1, State("TabletBase"));
		Assert.True(Flag("tablets_solved"));
		Assert.True(Ran("TabletsSolved"));
		// Once the base is solved, the test expects its tablets to stop offering interaction.
		Assert.False(Find<GlyphComboTabletWB>("TabletA").worldObject.canInteract);
	}

	// ---- ratio plate wall: stepping off one plate and onto the next in the wall's order opens its door

	[Fact]
	public void RatioPlateWallOpensForThePlatesInOrder()
	{
		NewGame(p =>
		{
			// The wall's own BoxCollider2D doubles as the door collider that the test later
			// expects to turn into a trigger.
			var wall = WO("RatioWall", p, 0f, 5.5f, null, typeof(BoxCollider2D), typeof(RatioPlateWallWB)).GetComponent<RatioPlateWallWB>();
			wall.doorCollider = wall.GetComponent<BoxCollider2D>();
			wall.doorLeft = UnsavedPart("DoorLeft", wall.transform); wall.doorRight = UnsavedPart("DoorRight", wall.transform);
			// Plate indices into floorSwitches. The wall wants Plate1 at (-1, 3) first and then
			// Plate2 at (1, 3).
			wall.plateOrder = new[] { 1, 2 };
			wall.sfxDoorSlide = SfxPit("door_slide");
			// Rows give each plate's x and y: Plate0 (-3, 5), Plate1 (-1, 3), Plate2 (1, 3),
			// Plate3 (-1, 1).
			float[,] at = { { -3f, 5f }, { -1f, 3f }, { 1f, 3f }, { -1f, 1f } };
			for (int i = 0; i < 4; i++)
			{
				// An empty interaction name still adds a trigger, which is what the walk-on plates
				// are given here.
				var plate = WO("Plate" + i, p, at[i, 0], at[i, 1], "", typeof(FloorSwitchWB)).GetComponent<FloorSwitchWB>();
				plate.pressedSprite = new Sprite { name = "plate_down" };
				plate.sfxWalkOn = plate.sfxWalkOff = SfxPit("plate");
				wall.floorSwitches.Add(plate);
			}
			wall.solvedCutscene = OneStepCut("WallSolved", p, wall, "open_door");
		});

		WalkTo(new Vector2(-1f, 3f));
		WalkTo(new Vector2(-1f, 1f)); // plate 3, not the next one
		Assert.True(Find<FloorSwitchWB>("Plate3").isPressed);
		Assert.Equal(0, State("RatioWall"));
		// Back onto Plate1 so that the next step, onto Plate2, follows the wall's order 1 then 2.
		WalkTo(new Vector2(-1f, 3f));
		WalkTo(new Vector2(1f, 3f));
		// Leaves frames for the solved cutscene and the door slide before anything is checked.
		Frames(240);

		Assert.Equal(1, State("RatioWall"));
		Assert.True(Ran("WallSolved"));
		Assert.True(Find<BoxCollider2D>("RatioWall").isTrigger);
		// The right door half is expected to have slid to x = 1.35, compared to three decimals.
		Assert.Equal(1.35f, GameObject.Find("DoorRight").transform.localPosition.x, 3);
		// (1, 1.5) lies 1.5 below Plate2's centre, outside its 0.5 radius, so the player has
		// stepped off it.
		WalkTo(new Vector2(1f, 1.5f));
		Assert.True(Find<FloorSwitchWB>("Plate2").isPressed); // locked down
	}

	// ---- floor swappers: each switch turns its floor lights on a step; all lit solves, and the switches stop

	[Fact]
	public void FloorSwappersSolveWhenAllFloorsAreLit()
	{
		NewGame(p =>
		{
			var logic = WO("SwapperLogic", p, 0f, 5.5f, null, typeof(FloorSwapperLogicWB)).GetComponent<FloorSwapperLogicWB>();
			var floors = new FloorSwapperWB[2];
			for (int i = 0; i < 2; i++)
			{
				// Floors stand at x = -1 and 1. Floor0 starts at state 2 and Floor1 at state 1.
				var f = floors[i] = WO("Floor" + i, p, i * 2f - 1f, 5f, null, typeof(FloorSwapperWB)).GetComponent<FloorSwapperWB>();
				f.lightInner = UnsavedPart("Inner", f.transform); f.lightOuter = UnsavedPart("Outer", f.transform); f.glow = UnsavedPart("Glow", f.transform);
				f.ringEmitter = Burst("Ring", f.transform); f.sparkEmitter = Burst("Spark", f.transform);
				f.initialState = 2 - i;
				f.sfxPop = SfxPit("pop");
			}
			logic.swappers = floors;
			logic.swapperSwitches = new FloorSwapperSwitchWB[2];
			for (int i = 0; i < 2; i++)
			{
				// Switches sit below their floors at y = 3 and are touched through a "TOUCH"
				// trigger.
				var s = logic.swapperSwitches[i] = WO("Switch" + i, p, i * 2f - 1f, 3f, "TOUCH", typeof(FloorSwapperSwitchWB)).GetComponent<FloorSwapperSwitchWB>();
				s.logic = logic;
				s.shadow = UnsavedPart("Shadow", s.transform); s.crystal = UnsavedPart("Crystal", s.transform);
				s.light = UnsavedPart("Light", s.transform); s.glow = UnsavedPart("Glow", s.transform);
				s.glowAlpha = 0.5f;
				// Switch0 drives both floors and Switch1 drives only Floor1. Trace: Switch0 takes
				// Floor0 from 2 to 0 and Floor1 from 1 to 2, and then Switch1 takes Floor1 from 2
				// to 0.
				s.floorSwappers = i == 0 ? floors : new[] { floors[1] };
				s.sfxTouch = SfxPit("touch");
			}
			logic.solvedCutscene = OneStepCut("SwappersSolved", p);
		});

		Use("Switch0");
		Assert.Equal(0, Second("Floor0"));
		Assert.Equal(2, Second("Floor1"));
		Assert.False(Flag("swappers_solved"));

		Use("Switch1");
		Assert.Equal(0, Second("Floor1"));
		Assert.True(Flag("swappers_solved"));
		Assert.True(Ran("SwappersSolved"));
		// After solving, the switch's own saved state is expected to be 1.
		Assert.Equal(1, State("Switch0"));

		Use("Switch0"); // solved: the switches can't be used any more
		// Floor0 stays at 0, so the pressed switch changed nothing.
		Assert.Equal(0, Second("Floor0"));
		Assert.False(Find<WorldObject>("Switch0").canInteract);
	}

	// ---- floor dice: touching a die turns it up by one; the hint stone's sums over paths solve the puzzle

	[Fact]
	public void FloorDiceSolveWhenEveryPathAddsUp()
	{
		NewGame(p =>
		{
			var dice = new FloorScreenDiceWB[2];
			for (int i = 0; i < 2; i++)
			{
				// Dice sit at x = -1 and 1 at y = 3, each with a "TOUCH" trigger and three faces.
				var d = dice[i] = WO("Die" + i, p, i * 2f - 1f, 3f, "TOUCH", typeof(FloorScreenDiceWB)).GetComponent<FloorScreenDiceWB>();
				d.flash = UnsavedPart("Flash", d.transform); d.dots = UnsavedPart("Dots", d.transform);
				d.diceSprites = Sprites("dice", 3);
				d.sfxTouch = SfxPit("touch");
			}
			var stone = WO("HintStone", p, 0f, 5f, null, typeof(FloorScreenDiceHintStoneWB)).GetComponent<FloorScreenDiceHintStoneWB>();
			stone.glowFadePulse = Obj("Pulse", stone.transform, typeof(FadePulseGroupFX)).GetComponent<FadePulseGroupFX>();
			stone.glowFadePulse.spriteRenderers = new SpriteRenderer[0];
			stone.musicEmitterPulse = Obj("Music", stone.transform, typeof(MusicEmitter)).GetComponent<MusicEmitter>();
			stone.musicEmitterPulse.musicClip = new AudioClip { name = "pulse" };
			stone.allDice = dice;
			// die0 + die1 = 5 and die0 - die1 = -1 (a die counts its face index plus one)
			stone.pathInfos = new[] {
				new FloorScreenDicePathInfo { pathDice = dice, mathOperations = new[] { 0 }, mathResult = 5 },
				new FloorScreenDicePathInfo { pathDice = dice, mathOperations = new[] { 1 }, mathResult = -1 } };
			stone.solvedCutscene = OneStepCut("DiceSolved", p);
			stone.sfxActivate = SfxPit("activate");
		});

		// Trace: two touches take Die0 to face index 2, worth 3, and one touch takes Die1 to index
		// 1, worth 2. The sum is 5, but the difference is 1, not -1.
		Use("Die0", 60); Use("Die0", 60); Use("Die1", 60); // 3 and 2: the sum holds, the difference not
		Assert.Equal(2, Second("Die0"));
		// Die1's dots show the second sprite from Sprites("dice", 3), that is index 1.
		Assert.Equal("dice1", Find<FloorScreenDiceWB>("Die1").dots.spriteRenderer.sprite.name);
		Assert.False(Flag("dice_complete"));

		// Die0 steps over three faces from 2 to 0 to 1, worth 2, and Die1 steps from 1 to 2, worth
		// 3. Then 2 + 3 = 5 and 2 - 3 = -1, so both paths hold.
		Use("Die0", 60); Use("Die0", 60); Use("Die1", 60); // 2 and 3
		Assert.True(Flag("dice_complete"));
		Assert.True(Ran("DiceSolved"));
		Assert.Equal(2, State("Die1"));
		// A solved puzzle is expected to lock its dice against further touches.
		Assert.False(Find<WorldObject>("Die1").canInteract);
	}

	// ---- broken statue: each piece handed over puts one back; the last one mends it

	// alt-interacts with an object and hands it the item in the first slot
	static void Give(string name, float slotStep = 0f)
	{
		WalkTo(GameObject.Find(name).transform.position + new Vector3(0f, -0.4f, 0f));
		// Opens the alternate interaction, where the item choice is made.
		Press("AltInteract", 60);
		// A non-zero slotStep is held on the Horizontal axis before choosing. The keyhole test
		// uses 1 and -1 to reach a key other than the first.
		if (slotStep != 0f) Hold("Horizontal", slotStep);
		Press("UiAltInteract", 20);
		Press("UiInteract", 120);
	}

	static ItemDefinition StackableItem(int id, string name)
	{
		// Items are giftable and stackable up to nine. The UI and world sprites share the item's
		// name.
		var item = Def<ItemDefinition>(id, name);
		item.itemName = name;
		item.giftable = item.stackable = true;
		item.stackLimit = 9;
		item.uiSprite = item.worldSprite = new Sprite { name = name };
		return item;
	}

	[Fact]
	public void BrokenStatueIsMendedPieceByPiece()
	{
		var piece = StackableItem(10, "StatuePiece");
		NewGame(p =>
		{
			var go = WO("Statue", p, 0f, 4f, "", typeof(ItemRecipientWB), typeof(BrokenStatueWB));
			go.GetComponent<WorldObject>().altInteractionName = "GIVE";
			var recipient = go.GetComponent<ItemRecipientWB>();
			// Each give needs one piece, and removeRequired is set, so the test expects the piece
			// to leave the inventory.
			recipient.requiredItems = new[] { new ItemRecipientWBItemInfo { itemDefinition = piece, count = 1 } };
			recipient.removeRequired = true;
			var statue = go.GetComponent<BrokenStatueWB>();
			statue.itemRecipient = recipient;
			// Three sprites, statue0 to statue2. One piece given is expected to show statue1.
			statue.statueSprites = Sprites("statue", 3);
			statue.animFactor = 0.1f;
			statue.sceneFlag = "statue_mended";
			statue.solvedCutscene = OneStepCut("StatueMended", p);
			statue.sfxPlace = SfxPit("place");
			// Two pieces stand on either side of the statue, one for each give.
			Collectable("Piece1", p, piece).transform.position = new Vector3(-2f, 2f, 0f);
			Collectable("Piece2", p, piece).transform.position = new Vector3(2f, 2f, 0f);
		});

		// Using a collectable picks the piece up into the inventory.
		Use("Piece1", 60);
		Give("Statue");
		Assert.Equal(1, State("Statue"));
		Assert.Equal(0, Player.GetInventoryItemCount(piece));
		Assert.Equal("statue1", Find<WorldObject>("Statue").spriteRenderer.sprite.name);
		Assert.False(Flag("statue_mended")); // one piece still missing

		Use("Piece2", 60);
		Give("Statue");
		// A second piece takes the state from 1 to 2, the last step for this two-piece statue.
		Assert.Equal(2, State("Statue"));
		Assert.True(Flag("statue_mended"));
		Assert.True(Ran("StatueMended"));
		Assert.False(Find<WorldObject>("Statue").canInteract);
	}

	// ---- bees and bulb flowers: shaking a flower sends its bee on to the next free flower, which blooms a step

	// a character prefab for a definition (the character manager instantiates it when an Npc asks)
	static void CharacterPrefab(CharacterDefinition def)
	{
		// Built with no parent. The collider radius is 0.2 and gravity is 0 so the body does not
		// fall in the top-down scene.
		var go = Obj(def.name, null, typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(PolyNavAgent), typeof(Animator), typeof(Character));
		go.GetComponent<CircleCollider2D>().radius = 0.2f;
		go.GetComponent<Rigidbody2D>().gravityScale = 0f;
		var c = go.GetComponent<Character>();
		c.definition = def;
		c.viewFront = Obj("ViewFront", go.transform, typeof(CharacterView)).GetComponent<CharacterView>();
		c.viewBack = Obj("ViewBack", go.transform, typeof(CharacterView)).GetComponent<CharacterView>();
		// Both views point back at the same Character.
		c.viewFront.character = c.viewBack.character = c;
		// The definition keeps the Character of the prefab made from this object, so an Npc using
		// the definition has a prefab to spawn.
		def.characterPrefab = Engine.MakePrefab(go).GetComponent<Character>();
	}

	[Fact]
	public void BeesBloomTheBulbFlowers()
	{
		var beeDef = Def<CharacterDefinition>(20, "Bee");
		beeDef.characterName = "Bee";
		beeDef.movementSpeed = 2f;
		NewGame(p =>
		{
			CharacterPrefab(beeDef);
			// The big flower has no interaction. It is reached only through the bulbs' cutscene
			// action "pollinate".
			var big = WO("BigFlower", p, 0f, 5.5f, null, typeof(BigBulbFlowerWB)).GetComponent<BigBulbFlowerWB>();
			big.flower = UnsavedPart("Flower", big.transform); big.flowerInner = UnsavedPart("Inner", big.transform);
			big.pollinateEmitter = Burst("Pollinate", big.transform);
			var bee = Obj("BeeNpc", p, typeof(Npc)).GetComponent<Npc>();
			bee.characterDefinition = beeDef;
			big.beeNpcs = new[] { bee };
			big.bloomedSprite = new Sprite { name = "bloomed" };
			big.sfxBloom = SfxPit("bloom");
			big.solvedCutscene = OneStepCut("BulbsSolved", p, big, "pollinate");
			// Bulb0 starts at 4 and Bulb1 and Bulb2 at 3. Only Bulb0 holds the bee (index 0), and
			// the other bulbs hold -1 for no bee.
			int[] states = { 4, 3, 3 };
			for (int i = 0; i < 3; i++)
			{
				// Bulbs stand at x = -2.5, 0 and 2.5, each with a "SHAKE" interaction.
				var f = WO("Bulb" + i, p, i * 2.5f - 2.5f, 3f, "SHAKE", typeof(BulbFlowerWB)).GetComponent<BulbFlowerWB>();
				f.bigBulbFlower = big;
				f.stem = UnsavedPart("Stem", f.transform);
				f.bulbs = new[] { UnsavedPart("B0", f.transform), UnsavedPart("B1", f.transform), UnsavedPart("B2", f.transform) };
				f.pollenEmitter = Burst("Pollen", f.transform);
				f.bulbSpriteClosed = new Sprite { name = "closed" }; f.bulbSpriteOpen = new Sprite { name = "open" };
				f.shakeDegrees = 10f; f.shakeDuration = 1f;
				f.initialState = states[i];
				f.initialBee = i == 0 ? 0 : -1;
				f.sfxShake = SfxPit("shake");
				f.soundEmitterChange = Obj("Change", f.transform, typeof(SoundEmitter)).GetComponent<SoundEmitter>();
				f.soundEmitterChange.sfx = SfxPit("change");
				big.bulbFlowers.Add(f);
			}
		});

		// Shaking Bulb0 moves the bee's index, so Bulb0's secondary state goes to -1 and Bulb1's
		// to 0, and Bulb1 rises from 3 to 4. The 240 frames cover the flight.
		Use("Bulb0", 240); // the bee flies to Bulb1: it blooms fully, but Bulb2 is still a step short
		Assert.Equal(-1, Second("Bulb0"));
		Assert.Equal(0, Second("Bulb1"));
		Assert.Equal(4, State("Bulb1"));
		Assert.False(Flag("bulb_flowers_complete"));

		// The longer wait of 400 frames lets the bee reach Bulb2 and the solved cutscene run.
		Use("Bulb1", 400);
		Assert.Equal(0, Second("Bulb2"));
		Assert.True(Flag("bulb_flowers_complete"));
		Assert.Equal(5, State("Bulb2"));
		Assert.True(Ran("BulbsSolved"));
		// The big flower's state and inner sprite change through the "pollinate" action in the
		// solved cutscene.
		Assert.Equal(1, State("BigFlower"));
		Assert.Equal("bloomed", Find<BigBulbFlowerWB>("BigFlower").flowerInner.spriteRenderer.sprite.name);
	}

	// ---- lunar shards: lit only at night; touched in the code's order they sprout the golden flower

	[Fact]
	public void LunarShardsInOrderSproutTheGoldenFlower()
	{
		NewGame(p =>
		{
			var logic = WO("ShardsLogic", p, 0f, 5.5f, null, typeof(LunarShardsLogicWB)).GetComponent<LunarShardsLogicWB>();
			logic.allShards = new LunarShardWB[3];
			for (int i = 0; i < 3; i++)
			{
				// Shards stand at x = -2, 0 and 2 at y = 3, each with a "TOUCH" trigger.
				var s = logic.allShards[i] = WO("Shard" + i, p, i * 2f - 2f, 3f, "TOUCH", typeof(LunarShardWB)).GetComponent<LunarShardWB>();
				s.glowShard = Sr("GlowShard", s.transform); s.glow = Sr("Glow", s.transform);
				s.sparkleEmitter = Burst("Sparkle", s.transform);
				s.sfxTouch = SfxPit("touch");
			}
			// The code is Shard1 then Shard0. Shard2 is never part of it.
			logic.codeShards = new[] { logic.allShards[1], logic.allShards[0] };
			logic.prerequisiteSceneFlag = "moon_seen";
			var flower = WO("GoldenFlower", p, 0f, 4.5f, "PICK", typeof(GoldenFlowerWB)).GetComponent<GoldenFlowerWB>();
			flower.sfxSprout = SfxPit("sprout");
			// The solved cutscene calls the flower's "sprout" action, which the test checks
			// through the flower's y scale going from 0 to 1.
			logic.solvedCutscene = OneStepCut("ShardsSolved", p, flower, "sprout");
		});
		// The scene flag is set after NewGame has built the scene, before any time passes.
		Player.SetSceneFlag(null, "moon_seen"); // set by the story before this puzzle

		Assert.False(Find<WorldObject>("Shard1").canInteract); // daytime: the shards are dark
		// Before solving, the flower is expected to have a y scale of 0.
		Assert.Equal(0f, GameObject.Find("GoldenFlower").transform.localScale.y);
		Time.timeScale = 20f; // wait for nightfall
		while (Game.Session.Clock.MilitaryHour(0) < 21) Frames(10);
		// The loop checks the hour every ten frames at twenty times speed and stops at the first
		// check that reads hour 21 or later. The scale is then reset so that the walking and
		// pressing that follow run at normal speed.
		Time.timeScale = 1f;
		Frames(2);
		Assert.True(Find<WorldObject>("Shard1").canInteract);

		Use("Shard1"); Use("Shard2"); Use("Shard0"); // a wrong shard starts the code over
		Assert.False(Flag("shards_solved"));

		// After the failed try, the two code shards are touched in order. The longer wait lets the
		// sprout action finish.
		Use("Shard1"); Use("Shard0", 180);
		Assert.True(Flag("shards_solved"));
		Assert.True(Ran("ShardsSolved"));
		Assert.Equal(1f, GameObject.Find("GoldenFlower").transform.localScale.y, 3);
	}

	// ---- drug mine: every keyhole stone needs its own key; the eye crops' groups must add up;
	// the eye flower hides from a player walking up while it is open; its eye goes to the eyeball tree

	static void Until(Func<bool> condition) { for (int i = 0; i < 900 && !condition(); i++) Frames(1); }

	[Fact]
	public void DrugMineKeysCropsEyeFlowerAndTree()
	{
		// Key0 and Key1 are ids 30 and 31, and the eye is id 32. All three are stackable and
		// giftable.
		var keys = new List<ItemDefinition> { StackableItem(30, "Key0"), StackableItem(31, "Key1") };
		var eye = StackableItem(32, "Eye");
		NewGame(p =>
		{
			var tree = WO("EyeTree", p, -5f, 4f, null, typeof(EyeballTreeWB)).GetComponent<EyeballTreeWB>();
			tree.eyeSlots = new[] { UnsavedPart("Slot0", tree.transform), UnsavedPart("Slot1", tree.transform) };
			tree.eyeLids = UnsavedPart("Lids", tree.transform);
			tree.globalFlag = "eyeball_tree";
			// The spot below the tree takes the eye. Its conditions-actions entry sets the tree's
			// world-object state to 2.
			var spot = WO("TreeSpot", p, -5f, 2.5f, "", typeof(ItemRecipientWB), typeof(ConditionsActionsWB));
			var give = spot.GetComponent<ItemRecipientWB>();
			give.requiredItems = new[] { new ItemRecipientWBItemInfo { itemDefinition = eye, count = 1 } };
			give.removeRequired = true;
			tree.conditionsActions = spot.GetComponent<ConditionsActionsWB>();
			tree.conditionsActions.itemRecipient = give;
			tree.conditionsActions.conditionsActionsList.Add(new GameConditionsActions { actions = { new GameAction { type = GameActionType.SET_WORLD_OBJECT_STATE, worldObject = tree.GetComponent<WorldObject>(), intValue = 2 } } });
			var mineSolved = OneStepCut("MineSolved", p, tree, "refresh"); // the tree wakes: it wants eyes
			// Inserted at index 0, so the cutscene sets the tree's state to 1 before the "refresh"
			// action step runs.
			mineSolved.steps.Insert(0, new CutsceneStep { type = CutsceneStepType.GAME_ACTION, gameAction = new GameAction { type = GameActionType.SET_WORLD_OBJECT_STATE, worldObject = tree.GetComponent<WorldObject>(), intValue = 1 } });

			// The flower sells from a vendor with a limit of 1, so a single pluck yields the one
			// eye.
			var flower = WO("EyeFlower", p, 5f, -4f, "PLUCK", typeof(ItemVendorWB), typeof(EyeFlowerWB)).GetComponent<EyeFlowerWB>();
			flower.itemVendor = flower.GetComponent<ItemVendorWB>();
			flower.itemVendor.itemDefinitions.Add(eye);
			flower.itemVendor.limit = 1;
			flower.openSprite = new Sprite { name = "open" }; flower.closedSprite = new Sprite { name = "closed" };
			flower.hiddenSprite = new Sprite { name = "hidden" }; flower.pluckedSprite = new Sprite { name = "plucked" };
			flower.blinkPattern = "6,4"; // open 6 s, closed 4 s
			// All four sound hooks share one emitter, with the sfx set once.
			flower.sfxOpenEmitter = flower.sfxCloseEmitter = flower.sfxShrinkEmitter = flower.sfxGrowEmitter = Obj("Sfx", flower.transform, typeof(SoundEmitter)).GetComponent<SoundEmitter>();
			flower.sfxOpenEmitter.sfx = SfxPit("blink");

			for (int i = 0; i < 2; i++)
			{
				// Keyholes stand at x = -1.5 and 1.5 at y = 3. Each accepts either key because
				// doNotCheckRequired is set.
				var go = WO("Keyhole" + i, p, i * 3f - 1.5f, 3f, "", typeof(ItemRecipientWB), typeof(MineKeyholeStoneWB));
				var r = go.GetComponent<ItemRecipientWB>();
				r.requiredItems = keys.Select(k => new ItemRecipientWBItemInfo { itemDefinition = k, count = 1 }).ToArray();
				r.doNotCheckRequired = true;
				var k = go.GetComponent<MineKeyholeStoneWB>();
				k.itemRecipient = r;
				k.key = UnsavedPart("Key", go.transform);
				k.keyItemDefinitions = keys;
				// The starting keys are crossed: Keyhole0 holds Key1 and Keyhole1 holds Key0, so
				// each must be swapped.
				k.initialKeyItem = keys[1 - i];
				k.keySprites = Sprites("key", 2);
				// The ids match the WO id form for the two stones, and both stones share the same
				// solved cutscene.
				k.keyholeUniqueIds = new[] { WORLD + "/Keyhole0", WORLD + "/Keyhole1" };
				k.solvedCutscene = mineSolved;
				k.sfxInsertKey = SfxPit("insert");
			}
			var logic = Obj("CropsLogic", p, typeof(EyesCropsLogic)).GetComponent<EyesCropsLogic>();
			logic.allCrops = new EyesCropWB[2];
			for (int i = 0; i < 2; i++)
			{
				var c = logic.allCrops[i] = WO("Crop" + i, p, i * 3f - 1.5f, 5f, "TOUCH", typeof(EyesCropWB)).GetComponent<EyesCropWB>();
				c.sprites = Sprites("crop", 3);
				c.colors = new[] { Color.white, Color.black, Color.clear };
			}
			// One group holds both crops and wants their values to add up to 4.
			logic.groupInfos = new[] { new EyesCropsLogicGroupInfo { crops = logic.allCrops, sum = 4 } };
			logic.solvedCutscene = OneStepCut("CropsSolved", p);
			logic.sfxCropsTouched = SfxPit("crop");
		});
		var slots = Game.Session.gameCanvas.inventoryContainer.inventory.inventorySlots;
		// Lays the inventory slots out in rows of nine, 100 units apart. For example, slot 10 sits
		// at (100, -100).
		for (int i = 0; i < slots.Count; i++) slots[i].transform.localPosition = new Vector3(100f * (i % 9), -100f * (i / 9), 0f);

		Use("Keyhole0"); Use("Keyhole1"); // take Key1, then Key0
		// With its key taken, Keyhole0 reads state 1.
		Assert.Equal(1, State("Keyhole0"));
		Give("Keyhole0"); // Key1 does not belong here
		// Holding the wrong key, Keyhole0 reads state 2, and the global flag stays -1.
		Assert.Equal(2, State("Keyhole0"));
		Assert.Equal(-1, Player.GetGlobalFlag("drug_mine_complete"));
		Use("Keyhole0"); // take it back (into the first slot again)
		Give("Keyhole0", 1f); // Key0
		Give("Keyhole1", -1f); // Key1
		Assert.Equal(0, Player.GetGlobalFlag("drug_mine_complete"));
		// Keyhole1 with its own key reads 3, and the shared cutscene has run.
		Assert.Equal(3, State("Keyhole1"));
		Assert.True(Ran("MineSolved"));

		Use("Crop0", 60); // 2 + 1: the group wants 4
		Assert.False(Flag("crops_complete"));
		Use("Crop1", 60);
		Assert.True(Flag("crops_complete"));
		// Crop0 is expected to stay at state 2 once the group is solved.
		Assert.Equal(2, State("Crop0"));
		Assert.True(Ran("CropsSolved"));

		// Reads the flower's current sprite name, which tells open, closed, hidden or plucked
		// apart.
		Func<string> flowerShows = () => Find<WorldObject>("EyeFlower").spriteRenderer.sprite.name;
		// Waits up to 900 frames for the open phase of the blink pattern.
		Until(() => flowerShows() == "open");
		WalkTo(new Vector2(5f, -2f)); // walking up to the open eye: it hides
		Assert.Equal("hidden", flowerShows());
		Assert.False(Find<WorldObject>("EyeFlower").canInteract);
		WalkTo(new Vector2(5f, 1.5f)); // away: it comes back; wait for it to close
		Until(() => flowerShows() == "closed");
		// The closed flower can be plucked, so its state goes to 1 and one eye enters the
		// inventory.
		Use("EyeFlower", 90);
		Assert.Equal(1, State("EyeFlower"));
		Assert.Equal(1, Player.GetInventoryItemCount(eye));

		Assert.Equal(1, Player.GetGlobalFlag("eyeball_tree")); // woken by the mine's cutscene
		// Giving the eye to the spot under the tree takes the flag from 1 to 2 and removes the
		// eye.
		Give("TreeSpot");
		Assert.Equal(2, Player.GetGlobalFlag("eyeball_tree"));
		Assert.Equal(0, Player.GetInventoryItemCount(eye));
		// The first eye slot is expected to be fully transparent afterwards.
		Assert.Equal(0f, Find<EyeballTreeWB>("EyeTree").eyeSlots[0].spriteRenderer.color.a);
	}

	// ---- Sol tower switches: a floor's grid lights when its group's switches are on and the others off

	[Fact]
	public void SolTowerSwitchGridLightsTheFloor()
	{
		NewGame(p =>
		{
			// The grid has no interaction. It watches the switches and writes the sol_floor0
			// global flag.
			var grid = WO("SwitchGrid", p, 0f, 5.5f, null, typeof(SolTowerSwitchGridWB)).GetComponent<SolTowerSwitchGridWB>();
			grid.globalFlag = "sol_floor0";
			var sw = new SolTowerFloorSwitchWB[2];
			for (int i = 0; i < 2; i++)
			{
				// Each tower switch pairs a walk-on FloorSwitchWB with the Sol behaviour that
				// reads it. They sit at x = -1.5 and 1.5 at y = 4.
				var go = WO("TowerSwitch" + i, p, i * 3f - 1.5f, 4f, "", typeof(FloorSwitchWB), typeof(SolTowerFloorSwitchWB));
				go.GetComponent<FloorSwitchWB>().pressedSprite = new Sprite { name = "down" };
				go.GetComponent<FloorSwitchWB>().sfxWalkOn = go.GetComponent<FloorSwitchWB>().sfxWalkOff = SfxPit("plate");
				sw[i] = go.GetComponent<SolTowerFloorSwitchWB>();
				sw[i].floorSwitch = go.GetComponent<FloorSwitchWB>();
				sw[i].glow = UnsavedPart("Glow", go.transform); sw[i].light = UnsavedPart("Light", go.transform);
			}
			grid.allSwitches = sw;
			// Group 0 wants switch 0 on and switch 1 off.
			grid.groupInfos = new[] { new SolTowerSwitchGridWBGroupInfo { onSwitches = new[] { sw[0] }, offSwitches = new[] { sw[1] } } };
			grid.floorInfos = new[] { new SolTowerSwitchGridWBFloorInfo { globalFlag = "sol_floor0", glows = new[] { Sr("FloorGlow", grid.transform) }, lights = new[] { Sr("FloorLight", grid.transform) }, floorIndexes = new[] { 0 }, groupIndexes = new[] { 0 } } };
			grid.badWaypoint = WO("BadWay", p, -4f, 5f, null, typeof(WaypointWB)).GetComponent<WaypointWB>();
			grid.goodWaypoint = WO("GoodWay", p, 4f, 5f, null, typeof(WaypointWB)).GetComponent<WaypointWB>();

			var ui = Ui<UiSolTowerSwitchGrid>("SwitchGridUi", null);
			ui.background = Img("Background", ui.transform, Color.clear);
			ui.canvasGroup = Ui<CanvasGroup>("Group", ui.transform);
			ui.floorInfos = new[] { new UiSolTowerSwitchGridFloorInfo { globalFlag = "sol_floor0", glowLights = new[] { Img("Light", ui.transform, Color.clear) }, floorIndexes = new[] { 0 }, groupIndexes = new[] { 0 } } };
			ui.sfxOpen = ui.sfxClose = SfxPit("paper");
			// The plaque at (0, 1.5) opens a copy of this UI from a prefab made of it.
			WO("GridPlaque", p, 0f, 1.5f, "READ", typeof(SpecialUiWB)).GetComponent<SpecialUiWB>().specialUiPrefab = Engine.MakePrefab(ui.gameObject).GetComponent<UiSolTowerSwitchGrid>();
		});

		WalkTo(new Vector2(1.5f, 4f)); // the wrong switch on
		// Stepping onto switch 1 turns it on, state 1.
		Assert.Equal(1, State("TowerSwitch1"));
		WalkTo(new Vector2(-1.5f, 4f));
		// Both switches are on while the group wants switch 1 off, so the flag stays -1 and the
		// bad waypoint opens.
		Assert.Equal(-1, Player.GetGlobalFlag("sol_floor0"));
		Assert.True(Find<WaypointWB>("BadWay").canInteract);

		WalkTo(new Vector2(1.5f, 4f)); // and off again
		Frames(90);
		// Stepping on switch 1 again turns it off, so the group's rule holds.
		Assert.Equal(0, State("TowerSwitch1"));
		Assert.Equal(0, Player.GetGlobalFlag("sol_floor0"));
		// The floor glow is expected at alpha 0.75, compared to two decimals.
		Assert.Equal(0.75f, GameObject.Find("FloorGlow").GetComponent<SpriteRenderer>().color.a, 2);
		Assert.True(Find<WaypointWB>("GoodWay").canInteract);
		Assert.False(Find<WaypointWB>("BadWay").canInteract);

		Use("GridPlaque", 60);
		var shown = UnityEngine.Object.FindObjectOfType<UiSolTowerSwitchGrid>();
		Assert.True(shown.isShowing);
		// The opened UI shows the solved floor's light at full alpha.
		Assert.Equal(1f, shown.floorInfos[0].glowLights[0].color.a);
		Press("UiCancel", 60);
		Assert.False(Game.Session.gameCanvas.uiActive);
	}

	// ---- pig pens: lead a pig into a pen to swap it with the pen's pig; each pair of pens wants alike or unlike pigs

	[Fact]
	public void PigPensSolveWhenThePairsMatch()
	{
		// Ids 40 and 41. notUnique lets two Npcs share the boy definition.
		var boy = Def<CharacterDefinition>(40, "PigBoy"); var girl = Def<CharacterDefinition>(41, "PigGirl");
		boy.notUnique = girl.notUnique = true;
		boy.movementSpeed = girl.movementSpeed = 3f;
		boy.sfxFollow = girl.sfxFollow = SfxPit("oink");
		NewGame(p =>
		{
			CharacterPrefab(boy); CharacterPrefab(girl);
			var logic = Obj("PigLogic", p, typeof(LocalState), typeof(PigPenLogic)).GetComponent<PigPenLogic>();
			logic.localState = logic.GetComponent<LocalState>();
			logic.npcPigs = new List<Npc>();
			// Pig0 and Pig1 are boys and Pig2 is a girl. All three start at (0, 1.5), just above
			// where the player stops to talk.
			foreach (var def in new[] { boy, boy, girl })
			{
				var npc = Obj("Pig" + logic.npcPigs.Count, p, typeof(Npc)).GetComponent<Npc>();
				npc.characterDefinition = def;
				npc.transform.position = new Vector3(0f, 1.5f, 0f);
				logic.npcPigs.Add(npc);
			}
			var pig1 = logic.npcPigs[1]; // the free pig follows whoever talks to it
			// Only Pig1 has an interaction. It follows the player and sets the local state to 1.
			pig1.interactions.Add(new GameConditionsActions { actions = {
				new GameAction { type = GameActionType.CHARACTER_FOLLOW, npc = pig1, rightCharacterDefinition = hero },
				new GameAction { type = GameActionType.SET_LOCAL_STATE, localState = logic.localState, intValue = 1 } } });
			logic.pigPens = new PigPenWB[2];
			for (int i = 0; i < 2; i++)
			{
				var pen = logic.pigPens[i] = WO("Pen" + i, p, i * 3f - 1.5f, 4f, "", typeof(PigPenWB)).GetComponent<PigPenWB>();
				// A 1-unit radius lets the player trigger a pen from 0.7 below its centre at y =
				// 3.3.
				pen.GetComponent<CircleCollider2D>().radius = 1f;
				pen.pigBoyDefinition = boy; pen.pigGirlDefinition = girl;
				pen.localState = logic.localState;
				pen.pigPenLogic = logic;
				// Pen0 starts with Pig0 (boy) and Pen1 with Pig2 (girl).
				pen.initialPigIndex = i == 0 ? 0 : 2;
			}
			logic.pigPairOrder = new[] { 1 }; // the pair wants two alike
			logic.solvedCutscene = OneStepCut("PigsSolved", p);
		});

		WalkTo(new Vector2(0f, 1f));
		Press("Interact", 60); // talk: pig 1 follows
		Assert.True(Player.IsFollowCharacter(boy));
		WalkTo(new Vector2(-1.5f, 3.3f));
		Press("Interact", 240); // swap into pen 0: boy for boy, the pair still unalike
		// Pen0's secondary state holds the index of its pig, now 1 in place of 0. Pig0 left the
		// pen and is followed instead.
		Assert.Equal(1, Find<PigPenWB>("Pen0").worldObject.playerData.secondaryState);
		Assert.False(Flag("pigs_complete"));
		Assert.True(Player.IsFollowCharacter(boy));

		WalkTo(new Vector2(1.5f, 3.3f));
		Press("Interact", 240); // swap into pen 1: the girl leaves, two boys
		Assert.True(Flag("pigs_complete"));
		// With two boys in the pens, Pen1 reads state 2, and the girl it held is now the follower.
		Assert.Equal(2, State("Pen1"));
		Assert.True(Ran("PigsSolved"));
		Assert.True(Player.IsFollowCharacter(girl));
	}

	// ---- smellshrooms: with the smelling follower along, each shroom is described and safe ones can be picked

	// walks up to a shroom: its description comes up on the way, is read and closed; then picks it
	static string SmellAndPick(string name)
	{
		// The longer walk wait of 200 lets the description appear before the texts are read.
		WalkTo(GameObject.Find(name).transform.position + new Vector3(0f, -0.4f, 0f), 200);
		// Captures every text on screen joined with "|" before the three UiInteract presses close
		// them, so Assert.Contains can find one description in the string.
		string said = string.Join("|", ShownTexts());
		Press("UiInteract"); Press("UiInteract"); Press("UiInteract", 60);
		Use(name, 90);
		return said;
	}

	[Fact]
	public void SmellshroomsArePickedSafelyOnlyWithTheSmeller()
	{
		var dog = Def<CharacterDefinition>(50, "Dog");
		dog.characterName = "Dog";
		dog.movementSpeed = 3f;
		dog.sfxFollow = dog.sfxVoice = SfxPit("woof");
		var shroom = StackableItem(51, "Shroom");
		NewGame(p =>
		{
			CharacterPrefab(dog);
			var npc = Obj("DogNpc", p, typeof(Npc)).GetComponent<Npc>();
			npc.characterDefinition = dog;
			npc.transform.position = new Vector3(0f, 1.5f, 0f);
			// The dog follows the player and then reloads the scene.
			npc.interactions.Add(new GameConditionsActions { actions = {
				new GameAction { type = GameActionType.CHARACTER_FOLLOW, npc = npc, rightCharacterDefinition = hero },
				new GameAction { type = GameActionType.LOAD_SCENE } } });
			var logic = Obj("ShroomsLogic", p, typeof(SmellshroomsLogic)).GetComponent<SmellshroomsLogic>();
			logic.smellCharacterDefinition = dog;
			logic.descriptions = new[] { "Smells sweet.", "Smells rotten." };
			// Index-matched to descriptions: shroom 0 is safe and shroom 1 is toxic.
			logic.nonToxic = new[] { true, false };
			logic.toxicCutscene = OneStepCut("Toxic", p);
			logic.smellshrooms = new SmellshroomWB[2];
			for (int i = 0; i < 2; i++)
			{
				var go = Collectable("Shroom" + i, p, shroom);
				go.transform.position = new Vector3(i * 3f - 1.5f, 4f, 0f);
				// The smell behaviour is added to an already built collectable and pointed at its
				// CollectableWB.
				logic.smellshrooms[i] = go.AddComponent<SmellshroomWB>();
				logic.smellshrooms[i].collectable = go.GetComponent<CollectableWB>();
			}
		});

		WalkTo(new Vector2(0f, 1f));
		Press("Interact", 300); // the dog follows, and the scene comes again with it along
		Assert.True(Player.IsFollowCharacter(dog));

		Assert.Contains("Smells sweet.", SmellAndPick("Shroom0"));
		Assert.Equal(1, Player.GetInventoryItemCount(shroom));
		Assert.False(Flag("toxic_collected"));

		Assert.Contains("Smells rotten.", SmellAndPick("Shroom1")); // picked anyway
		// The count stays at 1 after the toxic pick, while the toxic flag and cutscene are set.
		Assert.Equal(1, Player.GetInventoryItemCount(shroom));
		Assert.True(Flag("toxic_collected"));
		Assert.True(Ran("Toxic"));
	}

	// ---- priest urns: each urn carried to its own case opens the urn room door

	static void Alt(string name)
	{
		WalkTo(GameObject.Find(name).transform.position + new Vector3(0f, -0.4f, 0f));
		// The 90 frames let a lift or a place finish before the next step.
		Press("AltInteract", 90);
	}

	[Fact]
	public void PriestUrnsInTheirCasesOpenTheDoor()
	{
		NewGame(p =>
		{
			var logic = Obj("UrnsLogic", p, typeof(PriestUrnsSolutionLogic)).GetComponent<PriestUrnsSolutionLogic>();
			logic.liftablePlots = new LiftablePlotWB[2];
			logic.liftables = new LiftableWB[2];
			// Case0 (-1.5, 4), Case1 (1.5, 4) and the spare Stand (0, 2).
			float[,] at = { { -1.5f, 4f }, { 1.5f, 4f }, { 0f, 2f } };
			for (int i = 0; i < 3; i++)
			{
				var go = WO(i < 2 ? "Case" + i : "Stand", p, at[i, 0], at[i, 1], "", typeof(LiftablePlotWB), typeof(UrnCaseWB));
				go.GetComponent<WorldObject>().altInteractionName = "PLACE";
				var plot = go.GetComponent<LiftablePlotWB>();
				plot.sfxPlaceDown = SfxPit("place");
				var urnCase = go.GetComponent<UrnCaseWB>();
				urnCase.urn = UnsavedPart("UrnView", go.transform);
				urnCase.liftablePlot = plot;
				// The Stand is built like a case but stops here, so it is left out of the logic's
				// plots and gets no urn.
				if (i == 2) break;
				logic.liftablePlots[i] = plot;
				var urn = WO("Urn" + i, p, at[1 - i, 0], at[1 - i, 1], "", typeof(LiftableWB)); // each starts in the other's case
				urn.GetComponent<WorldObject>().altInteractionName = "LIFT";
				var liftable = logic.liftables[i] = urn.GetComponent<LiftableWB>();
				// Each urn has its own definition, ids 60 and 61.
				liftable.definition = Def<LiftableDefinition>(60 + i, "UrnDef" + i);
				liftable.worldSprite = new Sprite { name = "urn" + i };
				liftable.sfxLiftUp = SfxPit("lift");
			}
			logic.lockLiftablesWhenSolved = true;
			logic.sceneFlag = "urns_solved";
			var door = WO("UrnDoor", p, 0f, 5.5f, null, typeof(UrnRoomDoorWB)).GetComponent<UrnRoomDoorWB>();
			door.doorLeft = UnsavedPart("DoorLeft", door.transform); door.doorRight = UnsavedPart("DoorRight", door.transform);
			// The door opens on the same scene flag that the logic sets.
			door.openSceneFlag = "urns_solved";
			door.sfxOpenDoor = SfxPit("door");
			logic.solvedCutscene = OneStepCut("UrnsSolved", p, door, "open_door");
		});
		// Two frames let the cases pick up the urns standing in them before the first check.
		Frames(2);
		// Urn1 stands at Case0's position, so Case0's view shows "urn1".
		Assert.Equal("urn1", Find<UrnCaseWB>("Case0").urn.spriteRenderer.sprite.name);

		Alt("Case0"); Alt("Stand"); // urn 1 aside
		// With Urn1 lifted out and set on the Stand, Case0's view has no sprite.
		Assert.Null(Find<UrnCaseWB>("Case0").urn.spriteRenderer.sprite);
		Alt("Case1"); Alt("Case0"); // urn 0 home, but case 1 is empty
		Assert.Equal("urn0", Find<UrnCaseWB>("Case0").urn.spriteRenderer.sprite.name);
		Assert.False(Flag("urns_solved"));

		// Urn1 is moved from the Stand to Case1, so both urns are home.
		Alt("Stand"); Alt("Case1");
		// Leaves frames for the solved cutscene and the door slide.
		Frames(300);
		Assert.True(Flag("urns_solved"));
		Assert.True(Ran("UrnsSolved"));
		// The left door half is expected at x = 4.8, compared to three decimals.
		Assert.Equal(4.8f, GameObject.Find("DoorLeft").transform.localPosition.x, 3);
		// lockLiftablesWhenSolved is set, and the placed urn reads state 2.
		Assert.Equal(2, State("Urn1")); // locked in place
	}
}
