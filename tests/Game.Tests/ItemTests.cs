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
}
