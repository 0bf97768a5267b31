using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// J50-J61: puzzles played through the example's world scene; each tries a wrong move, then the right ones.
public class PuzzleTests3 : Play
{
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

	static GameObject Box(string name, Transform parent, float x, float y, float w, float h, params Type[] types)
	{
		var go = Scenes.Obj(name, parent, new[] { typeof(BoxCollider2D) }.Concat(types).ToArray());
		go.transform.position = new Vector3(x, y, 0f);
		go.GetComponent<BoxCollider2D>().size = new Vector2(w, h);
		go.GetComponent<BoxCollider2D>().isTrigger = true;
		return go;
	}

	// a cutscene (saved as complete once it runs) of the given steps, or of one empty step
	static Cutscene Cut(string name, Transform parent, params CutsceneStep[] steps)
	{
		var cutscene = Scenes.Obj(name, parent, typeof(UniqueId), typeof(Cutscene)).GetComponent<Cutscene>();
		cutscene.GetComponent<UniqueId>().uId = Scenes.WORLD + "/" + name;
		cutscene.steps.AddRange(steps.Length > 0 ? steps : new[] { new CutsceneStep { proceedType = CutsceneProceedType.INSTANT } });
		return cutscene;
	}

	static CutsceneStep Act(WorldBehavior behavior, string action) => new CutsceneStep { type = CutsceneStepType.WORLD_BEHAVIOR_ACTION, worldBehavior = behavior, stringValue = action };

	static bool Ran(string cutscene) => Player.cutscenesComplete.Contains(Scenes.WORLD + "/" + cutscene);
	static bool Flag(string flag) => Player.IsSceneFlagSet(null, flag);
	static int State(string name) => GameObject.Find(name).GetComponent<WorldObject>().playerData.state;

	static void Use(float x, float y, string button = "Interact", int after = 90)
	{
		WalkTo(new Vector2(x, y));
		Press(button, after);
	}

	[Fact]
	public void HiddenPathIsWalkedFromItsStartToItsEnd()
	{
		NewGame(objects =>
		{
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
		Assert.False(Flag(HiddenPathLogic.SCENE_FLAG_PATH_WALKED));

		WalkTo(new Vector2(3.5f, 5f));
		WalkTo(new Vector2(-1.5f, 5f));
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
			logic.rearrangeObjects = new[] { Piece("Chair", objects, 1f, 2f, 2), Piece("Table", objects, 3f, 2f, 3) };
			logic.rearrangeOrder = new[] { 1, 2 };
			logic.solvedCutscene = Cut("Rearranged", objects);
			logic.sfxRearrange = Scenes.SfxPit("rearrange");
		});

		Use(1f, 2f);
		Use(3f, 2f);
		Assert.Equal(1, State("Table"));
		Assert.Equal("Table1", GameObject.Find("Table").GetComponent<SpriteRenderer>().sprite.name);
		Assert.False(Flag(RearrangeRoomLogic.SCENE_FLAG_REARRANGE_COMPLETE));

		Use(3f, 2f);
		Assert.True(Flag(RearrangeRoomLogic.SCENE_FLAG_REARRANGE_COMPLETE));
		Assert.True(Ran("Rearranged"));
		Use(1f, 2f); // locked once solved
		Assert.Equal(1, State("Chair"));
	}

	static RearrangeWB Piece(string name, Transform parent, float x, float y, int arrangements)
	{
		var piece = Thing(name, parent, x, y, "MOVE", typeof(RearrangeWB)).GetComponent<RearrangeWB>();
		piece.arrangementSprites = Enumerable.Range(0, arrangements).Select(i => new Sprite { name = name + i }).ToArray();
		return piece;
	}
}
