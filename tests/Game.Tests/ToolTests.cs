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
}
