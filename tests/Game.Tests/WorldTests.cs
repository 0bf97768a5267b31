using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// J10 talk to characters, J11 cutscenes, J12 scripted rules, J13 travel between scenes: objects added to the example's world scene, driven by simulated input.
public class WorldTests : Play
{
	// ---- builders

	static CharacterDefinition Person(int id, string name, params string[] portraits)
	{
		var def = Scenes.Def<CharacterDefinition>(id, name);
		def.characterName = name;
		def.movementSpeed = 2f;
		def.sfxVoice = Scenes.SfxPit("voice_" + name);
		def.portraitSprites = portraits.Select(p => new Sprite { name = p }).ToList();
		var go = Scenes.Obj(name, null, typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(PolyNavAgent), typeof(Animator), typeof(Character));
		go.GetComponent<CircleCollider2D>().radius = 0.25f;
		go.GetComponent<Rigidbody2D>().gravityScale = 0f;
		var c = go.GetComponent<Character>();
		c.definition = def;
		c.viewFront = Scenes.Obj("ViewFront", go.transform, typeof(CharacterView)).GetComponent<CharacterView>();
		c.viewBack = Scenes.Obj("ViewBack", go.transform, typeof(CharacterView)).GetComponent<CharacterView>();
		c.viewFront.character = c.viewBack.character = c;
		def.characterPrefab = Engine.MakePrefab(go).GetComponent<Character>();
		return def;
	}

	static Cutscene Scene(string name, Transform parent, params CutsceneStep[] steps)
	{
		var cutscene = Scenes.Obj(name, parent, typeof(UniqueId), typeof(Cutscene)).GetComponent<Cutscene>();
		cutscene.GetComponent<UniqueId>().uId = Scenes.WORLD + "/" + name;
		cutscene.steps.AddRange(steps);
		return cutscene;
	}

	static CutsceneStep Step(CutsceneStepType type, string text = null, int speaker = 0) => new CutsceneStep { type = type, textContent = text, speaker = speaker };

	static GameAction Act(GameActionType type, string value = null, int i = 0) => new GameAction { type = type, stringValue = value, intValue = i };

	static GameConditionsActions When(GameCondition condition, params GameAction[] actions)
	{
		var ca = new GameConditionsActions();
		if (condition != null) ca.conditions.Add(condition);
		ca.actions.AddRange(actions);
		return ca;
	}

	static Character CharacterOf(CharacterDefinition def) => Game.Session.Characters.GetCharacter(def);
	static string Voice() => Game.Session.gameCamera.GetComponents<AudioSource>().Where(s => s.isPlaying && !s.loop && s.clip.name.StartsWith("voice_")).Select(s => s.clip.name).FirstOrDefault();

	// walks the player up to a character (that may be moving)
	static void Approach(Character c)
	{
		for (int i = 0; i < 20 && Vector2.Distance(PlayerPosition, c.transform.position) > 0.6f; i++)
			WalkTo((Vector2)c.transform.position + new Vector2(-0.5f, 0f), 60);
	}

	// ---- J10

	[Fact]
	public void TalkToAMeanderingGuideWhoFollowsAndStays()
	{
		var guide = Person(2, "Guide", "guide_calm", "guide_glad");
		Npc npc = null;
		NewGame(objects =>
		{
			npc = Scenes.Obj("GuideNpc", objects, typeof(Npc), typeof(MeanderAI)).GetComponent<Npc>();
			npc.transform.position = new Vector3(2f, -2f, 0f);
			npc.characterDefinition = guide;
			var meander = npc.GetComponent<MeanderAI>();
			meander.spreadRadius = 1f; meander.idleSecsMin = 0.2f; meander.idleSecsMax = 0.4f;
			var follow = Scene("FollowBranch", objects, new CutsceneStep { type = CutsceneStepType.GAME_ACTION, gameAction = new GameAction { type = GameActionType.CHARACTER_FOLLOW, npc = npc, rightCharacterDefinition = Scenes.hero } });
			var options = Step(CutsceneStepType.DIALOG_OPTIONS, speaker: -1);
			options.dialogOptions.Add(new CutsceneStepDialogOptionInfo { textContent = "Lead on", branch = follow });
			options.dialogOptions.Add(new CutsceneStepDialogOptionInfo { textContent = "Not now" });
			options.proceedType = CutsceneProceedType.BRANCHES;
			options.branches.Add(follow);
			var line = Step(CutsceneStepType.DIALOG_LINE, "Press [input.interact] to {item.follow} me", 1);
			line.styleType = UiDialogBoxStyleType.WOOD;
			line.expressionIndex = 1;
			var talk = Scene("Talk", objects, new CutsceneStep { type = CutsceneStepType.DIALOG_CHARACTERS, mainCharacterDefinition = Scenes.hero, altCharacterDefinition = guide }, line, options);
			var stay = Act(GameActionType.DIALOG_LINES);
			stay.leftCharacterDefinition = Scenes.hero; stay.rightCharacterDefinition = guide;
			stay.dialogLines.Add(new GameActionDialogLine { speaker = GameActionDialogLine.SPEAKER_PLAYER, textContent = "Wait here." });
			npc.interactions.Add(When(new GameCondition { type = GameConditionType.CHARACTER_FOLLOWING, characterDefinition = guide }, stay, new GameAction { type = GameActionType.CHARACTER_UNFOLLOW, npc = npc }));
			npc.interactions.Add(When(null, new GameAction { type = GameActionType.CUTSCENE_START, cutscene = talk }));
		});
		var dialog = Game.Session.gameCanvas.dialogContainer;
		foreach (var o in dialog.dialogOptions.dialogOptions) o.transform.localPosition = new Vector3(0f, -75f * o.optionIndex, 0f);
		var character = CharacterOf(guide);

		// it meanders around its place
		var seen = new List<Vector3>();
		for (int i = 0; i < 10; i++) { Frames(30); seen.Add(character.transform.position); }
		Assert.True(seen.Distinct().Count() > 3);
		Assert.All(seen, p => Assert.InRange(Vector2.Distance(p, npc.transform.position), 0f, 1.1f));

		// talk: the cutscene shows both portraits, the guide speaks with its voice in the wood style, input tags localized
		Approach(character);
		Press("Interact", 40);
		Assert.True(Game.Session.gameCanvas.uiActive);
		Assert.Equal("voice_Guide", Voice());
		Frames(60);
		Assert.Equal("Press <color=#2A4340FF>Z</color> to <color=#387C9DFF>follow</color> me", dialog.dialogBox.dialogLabel.text);
		Assert.Equal("dialog_WOOD", dialog.dialogBox.image.sprite.name);
		Assert.Equal("guide_glad", dialog.altPortrait.image.sprite.name);
		Assert.Equal(guide, dialog.altPortrait.characterDefinition);
		Assert.Equal(Scenes.hero, dialog.mainPortrait.characterDefinition);
		var still = character.transform.position;
		Frames(30);
		Assert.Equal(still, character.transform.position); // paused while talking

		// the options: "Not now" leaves it be; talking again, "Lead on" makes the guide follow the player
		Press("UiInteract", 60);
		Assert.Equal(new[] { "Lead on", "Not now" }, dialog.dialogOptions.dialogOptions.Where(o => o.canvasGroup.alpha > 0f).Select(o => o.dialogLabel.text));
		Hold("Vertical", -1f);
		Press("UiInteract", 90);
		Assert.False(Game.Session.gameCanvas.uiActive);
		Assert.Empty(Player.followCharacterDefinitions);
		Approach(character);
		Press("Interact", 100);
		Press("UiInteract", 60);
		Press("UiInteract", 90);
		Assert.False(Game.Session.gameCanvas.uiActive);
		Assert.Equal(new[] { guide }, Player.followCharacterDefinitions);
		WalkTo(new Vector2(-4f, 2f));
		Frames(120);
		Assert.InRange(Vector2.Distance(PlayerPosition, character.transform.position), 0f, 1.5f);

		// talking again: plain dialog lines, then it stays
		Approach(character);
		Press("Interact", 40);
		Frames(60);
		Assert.Equal("Wait here.", dialog.dialogBox.dialogLabel.text);
		Press("UiInteract", 90);
		Assert.False(Game.Session.gameCanvas.uiActive);
		Assert.Empty(Player.followCharacterDefinitions);
		Assert.Null(character.followCharacter);
		WalkTo(new Vector2(5f, 3f));
		Assert.True(Vector2.Distance(PlayerPosition, character.transform.position) > 2f);
	}
}
