/*
 * Plays item features end to end. Each test adds world objects in the callback handed to NewGame,
 * which runs while the world scene is built during boot. It then drives the avatar with WalkTo,
 * Press and Hold and checks inventory counts, saved object states and the texts on screen. Objects
 * needed later are captured inside that callback, so handlers and asserts on them come only after
 * NewGame returns. Helpers such as Scene, Use, Child and Special assemble the cutscenes, world
 * objects and UI prefabs for these setups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Items, inventory, badges, chests, signs and special screens, played through the example's world scene.
public class ItemTests : Play
{
	/// <summary>
	/// Makes a Cutscene with a UniqueId under the parent and appends the steps in the order given;
	/// the caller hands the result to a trigger such as StartCutsceneWB.
	/// </summary>
	internal static Cutscene Scene(Transform parent, params CutsceneStep[] steps)
	{
		var cutscene = Scenes.Obj("Cutscene", parent, typeof(UniqueId), typeof(Cutscene)).GetComponent<Cutscene>();
		cutscene.steps.AddRange(steps);
		return cutscene;
	}

	/// <summary>
	/// Presses for one frame and then waits after frames (90 by default); callers raise it when a
	/// cutscene or scene load must finish first, as with 240 for the door.
	/// </summary>
	internal static void Use(float x, float y, string button = "Interact", int after = 90)
	{
		WalkTo(new Vector2(x, y));
		Press(button, after);
	}

	// reads on through the dialog lines until the dialog closes
	internal static void Dismiss()
	{
		// At most ten presses, so a dialog that never closes cannot hang the test; the 30 frames
		// after let the closing settle.
		for (int i = 0; i < 10 && Game.Session.gameCanvas.uiMode == UiMode.DIALOG; i++) Press("UiInteract");
		Frames(30);
	}

	static int Count(ItemDefinition item) => Player.GetInventoryItemCount(item);

	[Fact]
	public void PickUpBuyAndDropItemsThatStayAcrossVisits()
	{
		NewGame(objects =>
		{
			// With limit 1 the vendor sells one apple: the first buy takes the count from 1 to 2,
			// the second leaves 2, and the vendor's saved state reads 1.
			var vendor = Thing("Vendor", objects, 3f, 2f, "BUY", typeof(ItemVendorWB)).GetComponent<ItemVendorWB>();
			vendor.itemDefinitions.Add(Scenes.apple);
			vendor.limit = 1;
			vendor.spawnOffset = Vector2.up;
			var drop = Thing("Dropper", objects, 0f, 3f, "SHAKE", typeof(StartCutsceneWB)).GetComponent<StartCutsceneWB>();
			drop.cutscene = Scene(drop.transform, new CutsceneStep { type = CutsceneStepType.CHARACTER_DROP_ITEM, mainCharacterDefinition = Scenes.hero, itemDefinition = Scenes.shovel, floatValue = 90f, floatValue2 = 1f, proceedType = CutsceneProceedType.INSTANT });
			var door = Thing("Door", objects, 0f, -4f, "ENTER", typeof(WaypointWB)).GetComponent<WaypointWB>();
			// The door leads back into the world scene itself, so using it reloads the scene and
			// shows what persists across a visit.
			door.destinationSceneName = Scenes.WORLD;
			door.destinationTargetName = "Spawn";
		});

		// The apple at (3, -2) belongs to the example world; once picked up, its object is gone.
		Use(3f, -2f);
		Assert.Equal(1, Count(Scenes.apple));
		Assert.Null(GameObject.Find("Apple"));

		Use(3f, 2f);
		Assert.Equal(2, Count(Scenes.apple));
		Use(3f, 2f); // sold out
		Assert.Equal(2, Count(Scenes.apple));
		Assert.Equal(1, GameObject.Find("Vendor").GetComponent<WorldObject>().playerData.state);

		// 150 frames give the drop cutscene time to place the shovel before its position is read.
		Use(0f, 3f, after: 150);
		var dropped = UnityEngine.Object.FindObjectsOfType<CollectableWB>().Single(c => c.itemDefinition == Scenes.shovel);
		Vector3 at = dropped.transform.position;

		Use(0f, -4f, after: 240);
		Assert.Equal(Scenes.WORLD, SceneName);
		Assert.Null(GameObject.Find("Apple"));
		// Looked up again because the reload made new objects; the dropped shovel must be back at
		// the same spot, the apple still gone and the sold-out vendor no longer interactable.
		dropped = UnityEngine.Object.FindObjectsOfType<CollectableWB>().Single(c => c.itemDefinition == Scenes.shovel);
		Assert.Equal(at, dropped.transform.position);
		Assert.False(GameObject.Find("Vendor").GetComponent<WorldObject>().canInteract);

		Use(at.x, at.y);
		Assert.Equal(1, Count(Scenes.shovel));
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<CollectableWB>());
	}

	static UiInventory Inventory => Game.Session.gameCanvas.inventoryContainer.inventory;

	[Fact]
	public void InventoryEquipsMovesViewsUsesAndGivesItems()
	{
		// Slots fill in the order items are added: shovel 0, three apples 1, map 2, horn 3; the
		// cursor moves below depend on this.
		var map = Scenes.Def<ItemDefinition>(3, "Map");
		map.itemName = "Map"; map.useType = ItemUseType.VIEW; map.viewType = ItemViewType.CHART; map.useSprite = new Sprite { name = "map_chart" };
		var horn = Scenes.Def<ItemDefinition>(4, "Horn");
		horn.itemName = "Horn"; horn.useType = ItemUseType.BEHAVIOR; horn.behaviorType = ItemBehaviorType.TOOT;
		ItemRecipientWB recipient = null;
		NewGame(objects =>
		{
			// The lobby is marked as diggable ground, which the shovel's slot reads.
			Scenes.lobbyInfo.digableGround = true;
			recipient = Thing("Basket", objects, 3f, 2f, null, typeof(ItemRecipientWB)).GetComponent<ItemRecipientWB>();
			recipient.GetComponent<WorldObject>().altInteractionName = "GIVE";
			// Two apples are required and removed on receipt, so three become one.
			recipient.requiredItems = new[] { new ItemRecipientWBItemInfo { itemDefinition = Scenes.apple, count = 2 } };
			recipient.removeRequired = true;
		});
		int received = 0;
		recipient.ItemsReceivedEvent += () => received++;
		Player.AddInventoryItem(Scenes.shovel);
		Player.AddInventoryItem(Scenes.apple, 3);
		Player.AddInventoryItem(map);
		Player.AddInventoryItem(horn);
		var hero = Game.Session.playerAvatar.character;

		Press("Menu");
		Assert.True(Inventory.isActive);
		Assert.Contains("Shovel", ShownTexts());
		// The cursor starts on slot 0, so this equips the shovel; the hero gains EquipShovel and
		// the slot's label shows E.
		Press("UiInteract"); // equip
		Assert.Equal(0, Player.equippedSlotIndex);
		Assert.NotNull(hero.GetComponent<EquipShovel>());
		Assert.Equal("E", Inventory.inventorySlots[0].countLabel.text);

		Hold("Horizontal", 1f);
		Assert.Contains("A red apple.", ShownTexts());
		// The first UiAltInteract lifts slot 1's apples and the second drops them on slot 2,
		// swapping with the map: apples in 2, map in 1.
		Press("UiAltInteract"); // move the apples onto the map's slot
		Hold("Horizontal", 1f);
		Press("UiAltInteract");
		Assert.Equal(Scenes.apple, Player.GetInventorySlotByIndex(2).itemDefinition);
		Assert.Equal(map, Player.GetInventorySlotByIndex(1).itemDefinition);
		Assert.Equal("3", Inventory.inventorySlots[2].countLabel.text);

		Hold("Horizontal", -1f);
		Press("UiInteract"); // view the map
		Assert.Equal(map, Game.Session.gameCanvas.inventoryContainer.viewingItem);
		Assert.Equal(1f, Game.Session.gameCanvas.inventoryContainer.viewChartCanvasGroup.alpha);
		Press("UiCancel");
		Assert.False(Game.Session.gameCanvas.inventoryContainer.isViewingItem);

		// Using the equipped shovel again unequips it: the index returns to -1 and EquipShovel is
		// removed.
		Hold("Horizontal", -1f);
		Press("UiInteract"); // unequip
		Assert.Equal(-1, Player.equippedSlotIndex);
		Assert.Null(hero.GetComponent<EquipShovel>());

		// Three steps right reach the horn in slot 3; its use closes the screen and adds an
		// ItemBehavior that is gone 60 frames later.
		for (int i = 0; i < 3; i++) Hold("Horizontal", 1f);
		Press("UiInteract", 20); // toot the horn: the screen closes, the hero plays it
		Assert.False(Inventory.isActive);
		Assert.NotNull(hero.GetComponent<ItemBehavior>());
		Frames(60);
		Assert.Null(hero.GetComponent<ItemBehavior>());

		WalkTo(new Vector2(3f, 2f));
		// The basket's alternate interaction opens the inventory in GIFT mode with the cursor
		// still on the horn.
		Press("AltInteract");
		Assert.True(Inventory.isActive);
		Assert.Equal(InventoryModeType.GIFT, Game.Session.Inventory.modeType);
		Press("UiAltInteract"); // the horn is not giftable
		Press("UiInteract");
		Assert.True(Inventory.isActive);
		// One step left is the apples in slot 2; giving them closes the screen, fires the event
		// once and leaves one apple.
		Hold("Horizontal", -1f);
		Press("UiAltInteract");
		Press("UiInteract", 60);
		Assert.False(Inventory.isActive);
		Assert.Equal(1, received);
		Assert.Equal(1, Count(Scenes.apple));

		// two stacks of torches, the small one equipped: the other dragged onto it fills it, and it stays equipped
		var torch = Scenes.Def<ItemDefinition>(5, "Torch");
		torch.itemName = "Torch"; torch.useType = ItemUseType.EQUIP; torch.equipType = EquipType.TORCH; torch.stackable = true; torch.stackLimit = 3;
		// With a stack limit of 3, four torches take slots 4 and 5, with the small stack of 1 in
		// slot 5.
		Player.AddInventoryItem(torch, 4);
		Press("Menu");
		// The slot the cursor returns to on reopening is not fixed, so it steps by the sign of the
		// distance to slot 5, at most nine times.
		for (int i = 0; i < 9 && Inventory.activeSlot.slotIndex != 5; i++) Hold("Horizontal", Math.Sign(5 - Inventory.activeSlot.slotIndex));
		Press("UiInteract");
		Assert.Equal(5, Player.equippedSlotIndex);
		Hold("Horizontal", -1f);
		Press("UiAltInteract");
		Hold("Horizontal", 1f);
		Press("UiAltInteract");
		// Only 2 of slot 4's 3 torches fit on slot 5's 1, so slot 5 reaches 3 and slot 4 keeps 1,
		// while the equipped index stays 5.
		Assert.Equal(new[] { 1, 3 }, new[] { 4, 5 }.Select(i => Player.GetInventorySlotByIndex(i).itemCount));
		Assert.Equal(5, Player.equippedSlotIndex);
	}

	[Fact]
	public void TheInventoryScreenShowsOnceTheWaterFountainWasVisited()
	{
		// The inventory screen stays hidden (alpha 0) even with an apple held, until the fountain
		// scene has been entered once.
		NewGame();
		Use(3f, -2f); // the apple
		var container = Game.Session.gameCanvas.inventoryContainer;
		Assert.Equal(0f, container.canvasGroup.alpha);

		WalkTo(new Vector2(-6f, 3f));
		// Pushing left for 20 frames from (-6, 3) enters the path; 240 frames cover each scene
		// change, and the way back returns the player exactly to (-6, 3).
		Hold("Horizontal", -1f, 20); // into the path to the fountain
		Frames(240);
		Assert.Equal(Scenes.FOUNTAIN, SceneName);
		Hold("Vertical", -1f, 20); // and back
		Frames(240);
		Assert.Equal(Scenes.WORLD, SceneName);
		Assert.Equal(new Vector3(-6f, 3f, 0f), PlayerPosition);

		Press("Menu");
		Assert.Equal(1f, container.canvasGroup.alpha);
		Assert.Contains("A red apple.", ShownTexts());
	}

	/// <summary>
	/// Wraps one game action as an INSTANT GAME_ACTION step.
	/// </summary>
	static CutsceneStep Act(GameAction action) => new CutsceneStep { type = CutsceneStepType.GAME_ACTION, gameAction = action, proceedType = CutsceneProceedType.INSTANT };

	[Fact]
	public void EarnABadgeAndSeeItOnTheSash()
	{
		var trophy = Scenes.Def<BadgeDefinition>(2, "Trophy");
		trophy.achievementName = "ACH_TROPHY";
		NewGame(objects =>
		{
			Scenes.firstBadge.achievementName = "ACH_FIRST";
			// Built without a parent and turned into a prefab below, so only the copy spawned by
			// the activator's cutscene appears; its inner sprite starts clear.
			var getter = Scenes.Obj("BadgeGetter", null, typeof(SpriteRenderer), typeof(WorldObject), typeof(BadgeGetterWB));
			var badge = getter.GetComponent<BadgeGetterWB>();
			badge.badge = Scenes.Obj("Badge", getter.transform, typeof(SpriteRenderer), typeof(WorldObject)).GetComponent<WorldObject>();
			badge.badgeInner = Scenes.Obj("Inner", badge.badge.transform, typeof(SpriteRenderer), typeof(WorldObject)).GetComponent<WorldObject>();
			badge.badgeInner.GetComponent<SpriteRenderer>().color = Color.clear;
			var activator = Scenes.Obj("BadgeActivator", objects, typeof(CutsceneBranchActivator)).GetComponent<CutsceneBranchActivator>();
			activator.cutscene = Scene(activator.transform,
				Act(new GameAction { type = GameActionType.SPAWN_WORLDOBJECT, worldObject = Engine.MakePrefab(getter).GetComponent<WorldObject>() }),
				new CutsceneStep { type = CutsceneStepType.CHARACTER_ANIMATION, mainCharacterDefinition = Scenes.hero, animationTrigger = "badge" });
			foreach (var (name, x, def) in new[] { ("Statue", 3f, Scenes.firstBadge), ("Cup", 0f, trophy) })
				Thing(name, objects, x, 3f, "TOUCH", typeof(StartCutsceneWB)).GetComponent<StartCutsceneWB>().cutscene =
					Scene(objects, Act(new GameAction { type = GameActionType.EARN_BADGE, badgeDefinition = def, boolValue = true }));
		});
		var animator = Game.Session.playerAvatar.GetComponent<Animator>();
		// Clip events on the hero's badge animation, which the cutscene's CHARACTER_ANIMATION step
		// triggers.
		animator.AddClipEvent("badge", 0.25f, "AnimationStep");
		animator.AddClipEvent("badge", 1f, "UnfreezeMovement");
		var container = Game.Session.gameCanvas.badgeContainer;

		Press("Select", 60); // nothing earned yet
		Assert.True(container.isActive);
		Assert.DoesNotContain("First Steps", ShownTexts());
		Press("UiCancel", 60);

		// Touching the statue spawns the getter showing badge_first; its inner sprite reaches full
		// alpha within 30 frames, and the clone is gone 120 frames later.
		Use(3f, 3f, after: 20);
		Assert.True(Player.GetBadgePlayerData(Scenes.firstBadge).fullyEarned);
		var inner = GameObject.Find("Inner").GetComponent<SpriteRenderer>();
		Assert.Equal("badge_first", inner.sprite.name);
		Frames(30);
		Assert.Equal(1f, inner.color.a);
		Frames(120);
		Assert.Null(GameObject.Find("BadgeGetter(Clone)"));
		// Not yet a Steam build, so no achievement is unlocked.
		Assert.Empty(SteamUtils.unlockedAchievements);

		Press("Select", 60);
		Assert.Contains("First Steps", ShownTexts());
		Assert.Contains("You walked.", ShownTexts());
		Assert.Equal("badge_first", container.badges[0].badge.sprite.name);
		Assert.Equal(1f, container.badgeSashes[0].transform.localScale.y);
		Press("UiCancel", 60);
		Assert.False(container.isActive);

		// Only once isSteamBuild is set does earning the trophy unlock its achievement, and only
		// ACH_TROPHY appears.
		Game.Session.hook.isSteamBuild = true; // a Steam build tells the platform
		Use(0f, 3f, after: 240);
		Assert.True(Player.GetBadgePlayerData(trophy).fullyEarned);
		Assert.Equal(new[] { "ACH_TROPHY" }, SteamUtils.unlockedAchievements);
	}

	/// <summary>
	/// A world object's saved state by name; throws if no object of that name is found.
	/// </summary>
	static int State(string name) => GameObject.Find(name).GetComponent<WorldObject>().playerData.state;

	/// <summary>
	/// A child with a sprite and a WorldObject, for parts a behaviour shows or swaps: loot, glows,
	/// lights.
	/// </summary>
	internal static WorldObject Child(string name, Transform parent) => Scenes.Obj(name, parent, typeof(SpriteRenderer), typeof(WorldObject)).GetComponent<WorldObject>();

	[Fact]
	public void OpenTreasureEmptyAndSolTowerChests()
	{
		var key = Scenes.Def<ItemDefinition>(5, "Key");
		key.itemName = "Key";
		EmptyChestsLogic logic = null;
		SolTowerTreasureChestWB sol = null;
		NewGame(objects =>
		{
			Scenes.Collectable("KeyItem", objects, key).transform.position = new Vector3(1f, -1f, 0f);
			var chest = Thing("Chest", objects, 4f, 2f, "OPEN", typeof(TreasureChestWB)).GetComponent<TreasureChestWB>();
			chest.requiredItem = key;
			chest.itemDefinition = Scenes.shovel;
			// The loot object and the open sprite are what the chest shows once opened.
			chest.item = Child("Loot", chest.transform);
			chest.openSprite = new Sprite { name = "chest_open" };

			logic = Scenes.Obj("ChestsLogic", objects, typeof(EmptyChestsLogic)).GetComponent<EmptyChestsLogic>();
			logic.chests = new[] { ("ChestA", -1f), ("ChestB", -3f) }.Select(c => Thing(c.Item1, objects, c.Item2, 3.5f, "OPEN", typeof(EmptyChestWB)).GetComponent<EmptyChestWB>()).ToArray();
			logic.chestOrder = new[] { 1, 0 };
			logic.solvedCutscene = Scene(logic.transform, Act(new GameAction { type = GameActionType.SET_GLOBAL_FLAG, stringValue = "chests_reward", intValue = 1 }));

			var switches = new[] { ("SwitchOn", -2f), ("SwitchOff", 2f) }.Select(c =>
			{
				// Each switch pairs a FloorSwitchWB with the SolTowerFloorSwitchWB that reads it,
				// plus glow and light children.
				var tower = Thing(c.Item1, objects, c.Item2, -4f, null, typeof(FloorSwitchWB), typeof(SolTowerFloorSwitchWB)).GetComponent<SolTowerFloorSwitchWB>();
				tower.floorSwitch = tower.GetComponent<FloorSwitchWB>();
				tower.glow = Child("Glow", tower.transform);
				tower.light = Child("Light", tower.transform);
				return tower;
			}).ToArray();
			sol = Thing("SolChest", objects, 0f, -5.5f, null, typeof(SolTowerTreasureChestWB)).GetComponent<SolTowerTreasureChestWB>();
			sol.onSwitches = new[] { switches[0] };
			sol.offSwitches = new[] { switches[1] };
			sol.solvedCutscene = Scene(sol.transform, new CutsceneStep { type = CutsceneStepType.WORLD_BEHAVIOR_ACTION, worldBehavior = sol, stringValue = "open_chest" });
		});

		// Without the key, the chest only shows its locked text and keeps state 0.
		Use(4f, 2f); // locked
		Assert.Contains("It's locked...", ShownTexts());
		Dismiss();
		Assert.Equal(0, State("Chest"));
		Use(1f, -1f);
		Assert.Equal(1, Count(key));
		// With the key, the chest opens to state 1, gives the shovel, uses up the key, sets the
		// open sprite and shows a found text.
		Use(4f, 2f, after: 60);
		Assert.Equal(1, State("Chest"));
		Assert.Equal(1, Count(Scenes.shovel));
		Assert.Equal(0, Count(key));
		Assert.Equal("chest_open", GameObject.Find("Chest").GetComponent<SpriteRenderer>().sprite.name);
		Assert.Contains(ShownTexts(), t => t.StartsWith("You found a"));
		Dismiss();

		// Opening ChestB and then ChestA leaves both at state 1 and unsolved, with ChestB now
		// offering CLOSE; closing it solves the puzzle and its cutscene sets chests_reward to 1.
		Use(-3f, 3.5f); // wrong order first
		Use(-1f, 3.5f);
		Assert.Equal(new[] { 1, 1 }, new[] { State("ChestA"), State("ChestB") });
		Assert.False(Player.IsSceneFlagSet(null, EmptyChestsLogic.SCENE_FLAG_CHESTS_SOLVED));
		Assert.Equal("CLOSE", GameObject.Find("ChestB").GetComponent<WorldObject>().interactionName);
		Use(-3f, 3.5f, after: 120);
		Assert.True(Player.IsSceneFlagSet(null, EmptyChestsLogic.SCENE_FLAG_CHESTS_SOLVED));
		Assert.Equal(1, Player.GetGlobalFlag("chests_reward"));
		// Using ChestB again leaves it closed, at state 0.
		Use(-3f, 3.5f); // the solved chests stay
		Assert.Equal(0, State("ChestB"));

		// The off switch goes on first, so stepping on the on switch does not solve; stepping on
		// the off switch again turns it off, and the chest opens within 120 frames.
		WalkTo(new Vector2(2f, -4f)); // wrong: the off switch goes on
		WalkTo(new Vector2(-2f, -4f));
		Assert.Equal(0, State("SolChest"));
		WalkTo(new Vector2(2f, -4f));
		Frames(120);
		Assert.Equal(1, State("SolChest"));
		// Solving sets tower_complete for SolsTowerArea, while the global tower flag is expected
		// at 0 and no action or cutscene is left running.
		Assert.Equal(0, Player.GetGlobalFlag(SolTowerFloorSwitchWB.GLOBAL_FLAG_SOLS_TOWER_COMPLETE));
		Assert.True(Player.IsSceneFlagSet("SolsTowerArea", "tower_complete"));
		Assert.False(sol.isExecutingAction);
		Assert.False(Game.Session.Cutscenes.IsCutsceneActive());
	}

	/// <summary>
	/// Builds the UI special without a parent, lets build fill its fields, and returns the
	/// component of a prefab made from it, so each interaction opens a fresh copy.
	/// </summary>
	internal static T Special<T>(string name, Action<T, Transform> build) where T : UiSpecial
	{
		var special = Scenes.Ui<T>(name, null);
		build(special, special.transform);
		return Engine.MakePrefab(special.gameObject).GetComponent<T>();
	}

	/// <summary>
	/// Asserts that the text is on screen, then reads the dialog to its end.
	/// </summary>
	static void Reads(string text)
	{
		Assert.Contains(text, ShownTexts());
		Dismiss();
	}

	[Fact]
	public void ReadSignsPlaquesHintStonesBooksAndPictures()
	{
		FadePulseGroupFX glow = null;
		MusicEmitter chime = null;
		NewGame(objects =>
		{
			var sign = Thing("Sign", objects, 3f, 2f, "READ", typeof(ReadWB)).GetComponent<ReadWB>();
			sign.styleType = UiDialogBoxStyleType.NARRATOR;
			sign.textContent = new List<ReadWBTextList> { new ReadWBTextList { textList = new List<string> { "Welcome to the lobby." } }, new ReadWBTextList { textList = new List<string> { "Mind the abyss." } } };

			var book = Thing("Book", objects, 0f, 3f, "READ", typeof(SpecialUiWB)).GetComponent<SpecialUiWB>();
			book.specialUiPrefab = Special<UiFlipPages>("BookUi", (b, t) =>
			{
				b.background = Scenes.Img("Background", t, Color.black);
				b.bookCanvasGroup = Scenes.Ui<CanvasGroup>("Book", t);
				b.page = Scenes.Img("Page", b.bookCanvasGroup.transform, Color.white);
				b.pageSprites = new[] { 0, 1, 2 }.Select(i => new Sprite { name = "page" + i }).ToArray();
			});
			var painting = Thing("Painting", objects, -3f, 3f, "LOOK", typeof(SpecialUiWB)).GetComponent<SpecialUiWB>();
			painting.specialUiPrefab = Special<UiSpecialView>("PaintingUi", (v, t) =>
			{
				v.background = Scenes.Img("Background", t, Color.black);
				v.canvasGroup = Scenes.Ui<CanvasGroup>("View", t);
				v.canvasGroup.alpha = 0f;
				v.viewImage = Scenes.Img("Picture", v.canvasGroup.transform, Color.white);
			});

			foreach (var (name, done) in new[] { ("PlaqueDone", true), ("PlaqueEmpty", false) })
			{
				var plaque = Thing(name, objects, done ? 5f : 6f, -5f, null, typeof(FishPlaqueWB)).GetComponent<FishPlaqueWB>();
				plaque.fishItem = Child("Fish", plaque.transform);
				plaque.fishSprite = new Sprite { name = "fish_trout" };
				plaque.autoComplete = done;
			}

			var die = Thing("Die", objects, 2f, -4f, "TOUCH", typeof(FloorScreenDiceWB)).GetComponent<FloorScreenDiceWB>();
			die.flash = Child("Flash", die.transform);
			die.dots = Child("Dots", die.transform);
			die.sfxTouch = Scenes.SfxPit("dice_touch");
			die.diceSprites = new[] { 1, 2, 3 }.Select(i => new Sprite { name = "dots" + i }).ToArray();
			var stone = Thing("HintStone", objects, -2f, -4f, "READ", typeof(ReadWB), typeof(FloorScreenDiceHintStoneWB));
			stone.GetComponent<ReadWB>().textContent = new List<ReadWBTextList> { new ReadWBTextList { textList = new List<string> { "Count to three." } } };
			var hint = stone.GetComponent<FloorScreenDiceHintStoneWB>();
			glow = Scenes.Obj("Glow", stone.transform, typeof(FadePulseGroupFX)).GetComponent<FadePulseGroupFX>();
			glow.spriteRenderers = new[] { Child("GlowSprite", glow.transform).GetComponent<SpriteRenderer>() };
			glow.spriteRenderers[0].color = Color.clear;
			glow.maxAlpha = 1f; glow.minAlpha = 0.5f; glow.pulseDuration = 2f;
			chime = Scenes.Obj("Chime", stone.transform, typeof(MusicEmitter)).GetComponent<MusicEmitter>();
			chime.musicClip = new AudioClip { name = "dice_chime" };
			chime.maxVolume = 1f; chime.maxDistance = 100f; chime.ignoreClock = true; chime.inactiveByDefault = true;
			hint.glowFadePulse = glow;
			hint.musicEmitterPulse = chime;
			hint.allDice = new[] { die };
			hint.pathInfos = new[] { new FloorScreenDicePathInfo { pathDice = new[] { die }, mathOperations = new int[0], mathResult = 3 } };
			hint.solvedCutscene = Scene(stone.transform, new CutsceneStep { type = CutsceneStepType.WORLD_BEHAVIOR_ACTION, worldBehavior = hint, stringValue = "start_glow" });
		});

		// The first use shows the sign's first list and every later use its second, which it stays
		// on.
		Use(3f, 2f);
		Reads("Welcome to the lobby.");
		Press("Interact", 90);
		Reads("Mind the abyss.");
		Press("Interact", 90);
		Reads("Mind the abyss.");

		// The book starts on page0; UiInteract and right both turn forward, the last page turns no
		// further, and UiAltInteract turns back.
		Use(0f, 3f, after: 60);
		var page = GameObject.Find("Page").GetComponent<UnityEngine.UI.Image>();
		Assert.Equal("page0", page.sprite.name);
		Press("UiInteract");
		Assert.Equal("page1", page.sprite.name);
		Hold("Horizontal", 1f);
		Frames(30);
		Assert.Equal("page2", page.sprite.name);
		Press("UiInteract"); // the last page
		Assert.Equal("page2", page.sprite.name);
		Press("UiAltInteract");
		Assert.Equal("page1", page.sprite.name);
		// Closing returns the UI to INACTIVE, and the book's copy is gone.
		Press("UiCancel", 60);
		Assert.Equal(UiMode.INACTIVE, Game.Session.gameCanvas.uiMode);
		Assert.Null(GameObject.Find("Page"));

		Use(-3f, 3f, after: 60);
		Assert.Equal(1f, GameObject.Find("View").GetComponent<CanvasGroup>().alpha);
		Press("UiCancel", 60);
		Assert.Null(GameObject.Find("View"));

		// The ?. turns a missing sprite into a failed assertion rather than an exception.
		Assert.Equal("fish_trout", GameObject.Find("PlaqueDone").GetComponent<FishPlaqueWB>().fishItem.spriteRenderer.sprite?.name);
		Assert.Null(GameObject.Find("PlaqueEmpty").GetComponent<FishPlaqueWB>().fishItem.spriteRenderer.sprite);

		Use(-2f, -4f);
		Reads("Count to three.");
		// With one die and no operations, the path wants 3; the first touch shows two, and a
		// second Interact makes three, setting dice_complete and starting the glow above its 0.5
		// minimum and the chime.
		Use(2f, -4f); // two: not yet
		Assert.False(Player.IsSceneFlagSet(null, "dice_complete"));
		Assert.Equal(0f, glow.spriteRenderers[0].color.a);
		Press("Interact", 120);
		Assert.True(Player.IsSceneFlagSet(null, "dice_complete"));
		Assert.True(glow.spriteRenderers[0].color.a > 0.5f);
		Assert.True(chime.audioLink.audioSource.volume > 0f);
	}
}
