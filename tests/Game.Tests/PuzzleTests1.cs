using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// J26-J37: puzzles built in the example's world scene and played with the player's input.
public class PuzzleTests1 : Play
{
	// a world object the player can stand by (trigger), with its behaviours
	static GameObject Thing(string name, Transform parent, float x, float y, string interaction, params Type[] more)
	{
		var go = Part(name, parent, more).gameObject;
		go.transform.position = new Vector3(x, y, 0f);
		go.AddComponent<CircleCollider2D>().isTrigger = true;
		go.GetComponent<CircleCollider2D>().radius = 0.6f;
		go.GetComponent<WorldObject>().interactionName = interaction;
		return go;
	}

	// a world object without a trigger (a visual part or a piece the puzzle reads)
	static WorldObject Part(string name, Transform parent, params Type[] more)
	{
		var types = new List<Type> { typeof(SpriteRenderer), typeof(UniqueId), typeof(WorldObject) };
		types.AddRange(more);
		var go = Scenes.Obj(name, parent, types.ToArray());
		go.GetComponent<UniqueId>().uId = Scenes.WORLD + "/" + name;
		return go.GetComponent<WorldObject>();
	}

	// a cutscene whose steps end by setting the scene flag "flag" (so a test sees it ran)
	static Cutscene Scene(Transform parent, string flag, params CutsceneStep[] steps)
	{
		var cutscene = Scenes.Obj("Cutscene_" + flag, parent, typeof(Cutscene)).GetComponent<Cutscene>();
		cutscene.steps.AddRange(steps);
		cutscene.steps.Add(new CutsceneStep { type = CutsceneStepType.GAME_ACTION, gameAction = new GameAction { type = GameActionType.SET_SCENE_FLAG, flagName = flag }, proceedType = CutsceneProceedType.INSTANT });
		return cutscene;
	}

	static CutsceneStep Action(WorldBehavior behavior, string action) => new CutsceneStep { type = CutsceneStepType.WORLD_BEHAVIOR_ACTION, worldBehavior = behavior, stringValue = action, proceedType = CutsceneProceedType.AUTOMATIC };

	static void Use(float x, float y, string button = "Interact", int after = 90)
	{
		WalkTo(new Vector2(x, y));
		Press(button, after);
	}

	static bool Flag(string name) => Player.IsSceneFlagSet(null, name);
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

		Use(0f, 2.6f, after: 150); // one turn: 1 and 7, not the code
		Assert.Equal(new[] { 1, 7 }, gears.Select(g => g.playerData.secondaryState));
		Assert.False(Flag("gears_solved"));
		Assert.Equal(0, Get<WorldObject>("GearLever").playerData.state);
		Assert.Equal(-45f, Get<Transform>("Inner0").localEulerAngles.z - 360f, 1);

		Press("Interact", 150); // second turn: 2 and 6
		Assert.True(Flag("gears_solved"));
		Assert.True(Flag("gears_cutscene"));
		Assert.Equal(1, Get<WorldObject>("GearLever").playerData.state);
		Assert.All(gears, g => Assert.Equal(1, g.playerData.state));
		Assert.False(Get<WorldObject>("GearLever").canInteract);
	}
}
