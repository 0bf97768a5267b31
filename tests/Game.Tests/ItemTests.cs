using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// J16-J20: items, inventory, badges, chests, signs and special screens, played through the example's world scene.
public class ItemTests : Play
{
	// a world object with a trigger the player can stand in, and its behaviours
	static GameObject Thing(string name, Transform parent, float x, float y, string interaction, params Type[] more)
	{
		var types = new List<Type> { typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(UniqueId), typeof(WorldObject) };
		types.AddRange(more);
		var go = Scenes.Obj(name, parent, types.ToArray());
		go.transform.position = new Vector3(x, y, 0f);
		go.GetComponent<CircleCollider2D>().isTrigger = true;
		go.GetComponent<CircleCollider2D>().radius = 0.6f;
		go.GetComponent<UniqueId>().uId = Scenes.WORLD + "/" + name;
		go.GetComponent<WorldObject>().interactionName = interaction;
		return go;
	}

	static Cutscene Scene(Transform parent, params CutsceneStep[] steps)
	{
		var cutscene = Scenes.Obj("Cutscene", parent, typeof(UniqueId), typeof(Cutscene)).GetComponent<Cutscene>();
		cutscene.steps.AddRange(steps);
		return cutscene;
	}

	static void Use(float x, float y, string button = "Interact", int after = 90)
	{
		WalkTo(new Vector2(x, y));
		Press(button, after);
	}

	static int Count(ItemDefinition item) => Player.GetInventoryItemCount(item);

	[Fact]
	public void PickUpBuyAndDropItemsThatStayAcrossVisits()
	{
		NewGame(objects =>
		{
			var vendor = Thing("Vendor", objects, 3f, 2f, "BUY", typeof(ItemVendorWB)).GetComponent<ItemVendorWB>();
			vendor.itemDefinitions.Add(Scenes.apple);
			vendor.limit = 1;
			vendor.spawnOffset = Vector2.up;
			var drop = Thing("Dropper", objects, 0f, 3f, "SHAKE", typeof(StartCutsceneWB)).GetComponent<StartCutsceneWB>();
			drop.cutscene = Scene(drop.transform, new CutsceneStep { type = CutsceneStepType.CHARACTER_DROP_ITEM, mainCharacterDefinition = Scenes.hero, itemDefinition = Scenes.shovel, floatValue = 90f, floatValue2 = 1f, proceedType = CutsceneProceedType.INSTANT });
			var door = Thing("Door", objects, 0f, -4f, "ENTER", typeof(WaypointWB)).GetComponent<WaypointWB>();
			door.destinationSceneName = Scenes.WORLD;
			door.destinationTargetName = "Spawn";
		});

		Use(3f, -2f);
		Assert.Equal(1, Count(Scenes.apple));
		Assert.Null(GameObject.Find("Apple"));

		Use(3f, 2f);
		Assert.Equal(2, Count(Scenes.apple));
		Use(3f, 2f); // sold out
		Assert.Equal(2, Count(Scenes.apple));
		Assert.Equal(1, GameObject.Find("Vendor").GetComponent<WorldObject>().playerData.state);

		Use(0f, 3f, after: 150);
		var dropped = UnityEngine.Object.FindObjectsOfType<CollectableWB>().Single(c => c.itemDefinition == Scenes.shovel);
		Vector3 at = dropped.transform.position;

		Use(0f, -4f, after: 240);
		Assert.Equal(Scenes.WORLD, SceneName);
		Assert.Null(GameObject.Find("Apple"));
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
		var map = Scenes.Def<ItemDefinition>(3, "Map");
		map.itemName = "Map"; map.useType = ItemUseType.VIEW; map.viewType = ItemViewType.CHART; map.useSprite = new Sprite { name = "map_chart" };
		var horn = Scenes.Def<ItemDefinition>(4, "Horn");
		horn.itemName = "Horn"; horn.useType = ItemUseType.BEHAVIOR; horn.behaviorType = ItemBehaviorType.TOOT;
		ItemRecipientWB recipient = null;
		NewGame(objects =>
		{
			Scenes.lobbyInfo.digableGround = true;
			recipient = Thing("Basket", objects, 3f, 2f, null, typeof(ItemRecipientWB)).GetComponent<ItemRecipientWB>();
			recipient.GetComponent<WorldObject>().altInteractionName = "GIVE";
			recipient.requiredItems = new[] { new ItemRecipientWBItemInfo { itemDefinition = Scenes.apple, count = 2 } };
			recipient.removeRequired = true;
		});
		int received = 0;
		recipient.ItemsReceivedEvent += () => received++;
		var animator = Game.Session.playerAvatar.GetComponent<Animator>();
		animator.AddClipEvent("toot", 0.5f, "EndItemBehavior");
		animator.AddClipEvent("toot", 0.5f, "UnfreezeMovement");
		foreach (var slot in Inventory.inventorySlots) slot.transform.localPosition = new Vector3(92f * (slot.slotIndex % 9), -92f * (slot.slotIndex / 9), 0f);
		Player.AddInventoryItem(Scenes.shovel);
		Player.AddInventoryItem(Scenes.apple, 3);
		Player.AddInventoryItem(map);
		Player.AddInventoryItem(horn);
		var hero = Game.Session.playerAvatar.character;

		Press("Menu");
		Assert.True(Inventory.isActive);
		Assert.Contains("Shovel", ShownTexts());
		Press("UiInteract"); // equip
		Assert.Equal(0, Player.equippedSlotIndex);
		Assert.NotNull(hero.GetComponent<EquipShovel>());
		Assert.Equal("E", Inventory.inventorySlots[0].countLabel.text);

		Hold("Horizontal", 1f);
		Assert.Contains("A red apple.", ShownTexts());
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

		Hold("Horizontal", -1f);
		Press("UiInteract"); // unequip
		Assert.Equal(-1, Player.equippedSlotIndex);
		Assert.Null(hero.GetComponent<EquipShovel>());

		for (int i = 0; i < 3; i++) Hold("Horizontal", 1f);
		Press("UiInteract", 20); // toot the horn: the screen closes, the hero plays it
		Assert.False(Inventory.isActive);
		Assert.NotNull(hero.GetComponent<ItemBehavior>());
		Frames(60);
		Assert.Null(hero.GetComponent<ItemBehavior>());

		WalkTo(new Vector2(3f, 2f));
		Press("AltInteract");
		Assert.True(Inventory.isActive);
		Assert.Equal(InventoryModeType.GIFT, Game.Session.Inventory.modeType);
		Press("UiAltInteract"); // the horn is not giftable
		Press("UiInteract");
		Assert.True(Inventory.isActive);
		Hold("Horizontal", -1f);
		Press("UiAltInteract");
		Press("UiInteract", 60);
		Assert.False(Inventory.isActive);
		Assert.Equal(1, received);
		Assert.Equal(1, Count(Scenes.apple));
	}

	static CutsceneStep Act(GameAction action) => new CutsceneStep { type = CutsceneStepType.GAME_ACTION, gameAction = action, proceedType = CutsceneProceedType.INSTANT };

	[Fact]
	public void EarnABadgeAndSeeItOnTheSash()
	{
		var trophy = Scenes.Def<BadgeDefinition>(2, "Trophy");
		trophy.achievementName = "ACH_TROPHY";
		NewGame(objects =>
		{
			Scenes.firstBadge.achievementName = "ACH_FIRST";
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
		animator.AddClipEvent("badge", 0.25f, "AnimationStep");
		animator.AddClipEvent("badge", 1f, "UnfreezeMovement");
		var container = Game.Session.gameCanvas.badgeContainer;

		Press("Select", 60); // nothing earned yet
		Assert.True(container.isActive);
		Assert.DoesNotContain("First Steps", ShownTexts());
		Press("UiCancel", 60);

		Use(3f, 3f, after: 20);
		Assert.True(Player.GetBadgePlayerData(Scenes.firstBadge).fullyEarned);
		var inner = GameObject.Find("Inner").GetComponent<SpriteRenderer>();
		Assert.Equal("badge_first", inner.sprite.name);
		Frames(30);
		Assert.Equal(1f, inner.color.a);
		Frames(120);
		Assert.Null(GameObject.Find("BadgeGetter(Clone)"));
		Assert.Empty(SteamUtils.unlockedAchievements);

		Press("Select", 60);
		Assert.Contains("First Steps", ShownTexts());
		Assert.Contains("You walked.", ShownTexts());
		Assert.Equal("badge_first", container.badges[0].badge.sprite.name);
		Assert.Equal(1f, container.badgeSashes[0].transform.localScale.y);
		Press("UiCancel", 60);
		Assert.False(container.isActive);

		Game.Session.hook.isSteamBuild = true; // a Steam build tells the platform
		Use(0f, 3f, after: 240);
		Assert.True(Player.GetBadgePlayerData(trophy).fullyEarned);
		Assert.Equal(new[] { "ACH_TROPHY" }, SteamUtils.unlockedAchievements);
	}
}
