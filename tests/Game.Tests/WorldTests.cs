/*
 * Runs whole play sessions on simulated input and checks what the game shows and saves. Static
 * builders assemble characters, cutscenes, interactable world objects, buildings, warp pads and a
 * second "Yard" scene out of components. Each test passes a setup callback to NewGame that places
 * these objects under the world's object root. The test then moves the player with WalkTo, Hold
 * and Approach and advances time with Press and Frames. It asserts on dialog labels, camera focus,
 * playing clips, inventory, flags, saved object state and the current scene. Cutscene and object
 * ids are built as Scenes.WORLD plus "/" plus the object name, and cutscene completion is checked
 * under those paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Talk to characters, cutscenes, scripted rules, travel between scenes: objects added to the example's world scene, driven by simulated input.
public class WorldTests : Play
{
	// ---- builders

	static CharacterDefinition Person(int id, string name, params string[] portraits)
	{
		// Builds a character definition together with its own prefab. Each portrait name becomes a
		// sprite in that order, so expressionIndex 1 selects the second one ("guide_glad" for the
		// guide). The voice clip is named "voice_" plus the name, which is the prefix Voice()
		// searches for.
		var def = Scenes.Def<CharacterDefinition>(id, name);
		def.characterName = name;
		def.movementSpeed = 2f;
		def.sfxVoice = Scenes.SfxPit("voice_" + name);
		def.portraitSprites = portraits.Select(p => new Sprite { name = p }).ToList();
		// Zero gravity keeps the Rigidbody2D from falling in this top-down layout. The 0.25 radius
		// is the body the player must come within 0.6 of in Approach.
		var c = Scenes.Obj(name, null, typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(PolyNavAgent), typeof(Animator), typeof(Character)).GetComponent<Character>();
		c.GetComponent<CircleCollider2D>().radius = 0.25f;
		c.GetComponent<Rigidbody2D>().gravityScale = 0f;
		c.definition = def;
		c.viewFront = Scenes.Obj("ViewFront", c.transform, typeof(CharacterView)).GetComponent<CharacterView>();
		c.viewBack = Scenes.Obj("ViewBack", c.transform, typeof(CharacterView)).GetComponent<CharacterView>();
		// Both views point back to the same character.
		c.viewFront.character = c.viewBack.character = c;
		// The configured scene object is turned into a prefab and stored on the definition. The
		// session's character lookup in CharacterOf is then done by definition, not by this
		// object.
		def.characterPrefab = Engine.MakePrefab(c.gameObject).GetComponent<Character>();
		return def;
	}

	static Cutscene Scene(string name, Transform parent, params CutsceneStep[] steps)
	{
		// The id is the world scene name plus "/" plus the cutscene name, so cutscene names within
		// one test must differ. The statue test later expects exactly WORLD + "/Intro" in
		// Player.cutscenesComplete.
		var cutscene = Scenes.Obj(name, parent, typeof(UniqueId), typeof(Cutscene)).GetComponent<Cutscene>();
		cutscene.GetComponent<UniqueId>().uId = Scenes.WORLD + "/" + name;
		cutscene.steps.AddRange(steps);
		return cutscene;
	}

	/// <summary>
	/// Shorthand for a step with text and speaker. The speaker is passed through as given, with 0
	/// as the default.
	/// </summary>
	static CutsceneStep Step(CutsceneStepType type, string text = null, int speaker = 0) => new CutsceneStep { type = type, textContent = text, speaker = speaker };

	// a world object with a trigger the player can interact with
	static T Thing<T>(string name, Transform parent, Vector2 at, string interaction = "LOOK", params Type[] more) where T : Component
	{
		// The extra types come after T, so a building's door animation or a statue's
		// StartCutsceneWB lives on the same object. Tests stand between 0 and 0.6 of a thing's
		// centre before pressing Interact, inside this 0.75 trigger radius. For example, the
		// statue is at (-1.5, -1.5) and the player stands at (-2, -1.5).
		var go = Scenes.Obj(name, parent, new[] { typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(UniqueId), typeof(WorldObject), typeof(T) }.Concat(more).ToArray());
		go.transform.position = at;
		go.GetComponent<CircleCollider2D>().isTrigger = true;
		go.GetComponent<CircleCollider2D>().radius = 0.75f;
		go.GetComponent<UniqueId>().uId = Scenes.WORLD + "/" + name;
		go.GetComponent<WorldObject>().interactionName = interaction;
		return go.GetComponent<T>();
	}

	/// <summary>
	/// The hotspot sits at (0, 2) with the default 0.5 collider radius. Starting from (0, 1.2) and
	/// holding up for 12 frames carries the player into its trigger.
	/// </summary>
	static void EnterHotspot() { WalkTo(new Vector2(0f, 1.2f)); Hold("Vertical", 1f, 12); }

	/// <summary>
	/// The point the camera looks at. Tests compare it with targets to within 0.01.
	/// </summary>
	static Vector3 CameraFocus => Game.Session.gameCamera.transform.position + Game.Session.gameCamera.offsetVector;
	static bool Playing(string clip) => Game.Session.gameCamera.GetComponents<AudioSource>().Any(s => s.isPlaying && s.clip.name == clip);

	/// <summary>
	/// One DIALOG_LINES action holding a single line. Passing null for both characters gives a line
	/// without portraits, as on the lever.
	/// </summary>
	static GameAction Lines(CharacterDefinition left, CharacterDefinition right, int speaker, string text)
	{
		var action = new GameAction { type = GameActionType.DIALOG_LINES, leftCharacterDefinition = left, rightCharacterDefinition = right };
		action.dialogLines.Add(new GameActionDialogLine { speaker = speaker, textContent = text });
		return action;
	}

	/// <summary>
	/// A null condition leaves the entry unconditional, so it serves as a fallback. Tests list it
	/// after the conditional entry and expect only the first matching entry to run. With the apple,
	/// the lever pulls and no refusal dialog opens.
	/// </summary>
	static GameConditionsActions When(GameCondition condition, params GameAction[] actions)
	{
		var ca = new GameConditionsActions();
		if (condition != null) ca.conditions.Add(condition);
		ca.actions.AddRange(actions);
		return ca;
	}

	/// <summary>
	/// Returns the spawned character, which moves on its own. Its Npc's transform stays where it
	/// was placed and serves as the anchor for meandering.
	/// </summary>
	static Character CharacterOf(CharacterDefinition def) => Game.Session.Characters.GetCharacter(def);
	/// <summary>
	/// Name of the first playing non-looping voice clip, or null when none is playing.
	/// </summary>
	static string Voice() => Game.Session.gameCamera.GetComponents<AudioSource>().Where(s => s.isPlaying && !s.loop && s.clip.name.StartsWith("voice_")).Select(s => s.clip.name).FirstOrDefault();

	// walks the player up to a character (that may be moving)
	static void Approach(Character c)
	{
		// Re-aims every 60 frames at a point 0.5 left of a possibly moving character, for up to 20
		// tries. It stops once within 0.6. If still out of reach after 20 tries it simply returns,
		// and the following Interact would find nothing.
		for (int i = 0; i < 20 && Vector2.Distance(PlayerPosition, c.transform.position) > 0.6f; i++)
			WalkTo((Vector2)c.transform.position + new Vector2(-0.5f, 0f), 60);
	}

	// ---- talk to characters

	[Fact]
	public void TalkToAMeanderingGuideWhoFollowsAndStays()
	{
		var guide = Person(2, "Guide", "guide_calm", "guide_glad");
		Npc npc = null;
		NewGame(objects =>
		{
			// A spread of 1 and idle times of 0.2 to 0.4 seconds make the guide move often enough
			// for the sampling below to see several positions.
			npc = Scenes.Obj("GuideNpc", objects, typeof(Npc), typeof(MeanderAI)).GetComponent<Npc>();
			npc.transform.position = new Vector3(2f, -2f, 0f);
			npc.characterDefinition = guide;
			var meander = npc.GetComponent<MeanderAI>();
			meander.spreadRadius = 1f; meander.idleSecsMin = 0.2f; meander.idleSecsMax = 0.4f;
			// A one-step branch that makes the guide follow the hero.
			var follow = Scene("FollowBranch", objects, new CutsceneStep { type = CutsceneStepType.GAME_ACTION, gameAction = new GameAction { type = GameActionType.CHARACTER_FOLLOW, npc = npc, rightCharacterDefinition = Scenes.hero } });
			// Only "Lead on" has a branch. "Not now" ends the cutscene without one.
			var options = Step(CutsceneStepType.DIALOG_OPTIONS, speaker: -1);
			options.dialogOptions.Add(new CutsceneStepDialogOptionInfo { textContent = "Lead on", branch = follow });
			options.dialogOptions.Add(new CutsceneStepDialogOptionInfo { textContent = "Not now" });
			options.proceedType = CutsceneProceedType.BRANCHES;
			options.branches.Add(follow);
			// The tags in the text are expected to come out as coloured text. The WOOD style and
			// expression 1 are checked below as "dialog_WOOD" and "guide_glad".
			var line = Step(CutsceneStepType.DIALOG_LINE, "Press [input.interact] to {item.follow} me", 1);
			line.styleType = UiDialogBoxStyleType.WOOD;
			line.expressionIndex = 1;
			// The first step sets the portraits, the hero on the main side and the guide on the
			// alt side. The line and the options follow.
			var talk = Scene("Talk", objects, new CutsceneStep { type = CutsceneStepType.DIALOG_CHARACTERS, mainCharacterDefinition = Scenes.hero, altCharacterDefinition = guide }, line, options);
			var stay = Lines(Scenes.hero, guide, GameActionDialogLine.SPEAKER_PLAYER, "Wait here.");
			// The following rule is listed first, so once the guide follows, talking gives "Wait
			// here." and unfollows instead of restarting the Talk cutscene.
			npc.interactions.Add(When(new GameCondition { type = GameConditionType.CHARACTER_FOLLOWING, characterDefinition = guide }, stay, new GameAction { type = GameActionType.CHARACTER_UNFOLLOW, npc = npc }));
			npc.interactions.Add(When(null, new GameAction { type = GameActionType.CUTSCENE_START, cutscene = talk }));
		});
		var dialog = Game.Session.gameCanvas.dialogContainer;
		var character = CharacterOf(guide);

		// it meanders around its place
		var seen = new List<Vector3>();
		// Ten samples 30 frames apart. More than 3 distinct positions shows movement, and each
		// must stay within 1.1 of the anchor, that is the spread radius of 1 plus slack.
		for (int i = 0; i < 10; i++) { Frames(30); seen.Add(character.transform.position); }
		Assert.True(seen.Distinct().Count() > 3);
		Assert.All(seen, p => Assert.InRange(Vector2.Distance(p, npc.transform.position), 0f, 1.1f));

		// talk: the cutscene shows both portraits, the guide speaks with its voice in the wood style, input tags localized
		Approach(character);
		Press("Interact", 40);
		Assert.True(Game.Session.gameCanvas.uiActive);
		// Checked right after the press: the opening line plays the guide's voice before the text
		// finishes.
		Assert.Equal("voice_Guide", Voice());
		Frames(60);
		Assert.Equal("Press <color=#2A4340FF>Z</color> to <color=#387C9DFF>follow</color> me", dialog.dialogBox.dialogLabel.text);
		Assert.Equal("dialog_WOOD", dialog.dialogBox.image.sprite.name);
		Assert.Equal("guide_glad", dialog.altPortrait.image.sprite.name);
		Assert.Equal(new[] { Scenes.hero, guide }, new[] { dialog.mainPortrait.characterDefinition, dialog.altPortrait.characterDefinition });
		var still = character.transform.position;
		Frames(30);
		// Frames pass with the dialog open and the guide must not move.
		Assert.Equal(still, character.transform.position); // paused while talking

		// the options: "Not now" leaves it be; talking again, "Lead on" makes the guide follow the player
		Press("UiInteract", 60);
		// Hidden option slots have alpha 0, so only the two authored options should remain.
		Assert.Equal(new[] { "Lead on", "Not now" }, dialog.dialogOptions.dialogOptions.Where(o => o.canvasGroup.alpha > 0f).Select(o => o.dialogLabel.text));
		// Moving down selects the second option, "Not now". Confirming it closes the UI with no
		// follower.
		Hold("Vertical", -1f);
		Press("UiInteract", 90);
		Assert.False(Game.Session.gameCanvas.uiActive);
		Assert.Empty(Player.followCharacterDefinitions);
		Approach(character);
		Press("Interact", 100);
		// On the second talk, the first press advances past the line and the second confirms the
		// default first option, "Lead on".
		Press("UiInteract", 60);
		Press("UiInteract", 90);
		Assert.False(Game.Session.gameCanvas.uiActive);
		Assert.Equal(new[] { guide }, Player.followCharacterDefinitions);
		WalkTo(new Vector2(-4f, 2f));
		Frames(120);
		// After the player walks away, the follower must close to within 1.5.
		Assert.InRange(Vector2.Distance(PlayerPosition, character.transform.position), 0f, 1.5f);

		// talking again: plain dialog lines, then it stays
		Approach(character);
		Press("Interact", 40);
		Frames(60);
		// The following rule now matches, so plain lines replace the cutscene.
		Assert.Equal("Wait here.", dialog.dialogBox.dialogLabel.text);
		Press("UiInteract", 90);
		Assert.False(Game.Session.gameCanvas.uiActive);
		Assert.Empty(Player.followCharacterDefinitions);
		Assert.Null(character.followCharacter);
		WalkTo(new Vector2(5f, 3f));
		Assert.True(Vector2.Distance(PlayerPosition, character.transform.position) > 2f);
	}

	// ---- cutscenes

	[Fact]
	public void AStatueCutsceneRunsItsStepsInOrderOnce()
	{
		NewGame(objects =>
		{
			// Seven steps that the asserts below check in order: a line, a camera pan to a
			// position, a player move, music, a badge, the badge screen, and a camera return to
			// the player.
			var intro = Scene("Intro", objects,
				Step(CutsceneStepType.DIALOG_LINE, "The statue stirs."),
				new CutsceneStep { type = CutsceneStepType.CAMERA_TARGET, targetType = CutsceneTargetType.POSITION, destinationPos = new Vector2(3f, 2f), animDuration = 0.5f },
				new CutsceneStep { type = CutsceneStepType.CHARACTER_MOVE, mainCharacterDefinition = Scenes.hero, destinationPos = new Vector2(1f, 1f), movementSpeed = 3f },
				new CutsceneStep { type = CutsceneStepType.CUTSCENE_MUSIC, audioClip = new AudioClip { name = "sting" }, floatValue = 1f, floatValue2 = 0.2f },
				new CutsceneStep { type = CutsceneStepType.GAME_ACTION, gameAction = new GameAction { type = GameActionType.EARN_BADGE, badgeDefinition = Scenes.firstBadge, boolValue = true } },
				new CutsceneStep { type = CutsceneStepType.SHOW_UI, uiMode = UiMode.BADGES },
				new CutsceneStep { type = CutsceneStepType.CAMERA_TARGET, targetType = CutsceneTargetType.PLAYER, animDuration = 0.3f });
			var statue = Thing<StartCutsceneWB>("Statue", objects, new Vector2(-1.5f, -1.5f));
			statue.cutscene = intro;
			// Inverted, this condition lets the statue start the intro only while the intro is not
			// complete, which is why a second Interact shows nothing.
			statue.conditions.Add(new GameCondition { type = GameConditionType.CUTSCENE_COMPLETE, uniqueId = intro.GetComponent<UniqueId>(), inverse = true });
			var note = Scenes.Obj("BadgeNote", objects, typeof(CutsceneBranchActivator)).GetComponent<CutsceneBranchActivator>();
			// The branch's text tag is expected to render as the last earned badge's name, "First
			// Steps", once the badge screen closes.
			note.cutscene = Scene("NoteBranch", objects, Step(CutsceneStepType.DIALOG_LINE, "You earned [badge.last]!"));
			note.onceCheck = true;
			// The first options step uses the default way of proceeding. The second waits 0.5
			// seconds. The flag step then runs at once, so the flag is set only after "Sure" is
			// answered.
			var riddle = Step(CutsceneStepType.DIALOG_OPTIONS, speaker: -1);
			riddle.dialogOptions.Add(new CutsceneStepDialogOptionInfo { textContent = "Yes" });
			var again = Step(CutsceneStepType.DIALOG_OPTIONS, speaker: -1);
			again.dialogOptions.Add(new CutsceneStepDialogOptionInfo { textContent = "Sure" });
			again.proceedType = CutsceneProceedType.WAIT;
			again.duration = 0.5f;
			Thing<StartCutsceneWB>("Sphinx", objects, new Vector2(1.5f, 2.5f)).cutscene = Scene("Riddle", objects, riddle, again,
				new CutsceneStep { type = CutsceneStepType.GAME_ACTION, gameAction = new GameAction { type = GameActionType.SET_SCENE_FLAG, flagName = "answered" }, proceedType = CutsceneProceedType.INSTANT });
		});
		var label = Game.Session.gameCanvas.dialogContainer.dialogBox.dialogLabel;
		WalkTo(new Vector2(-2f, -1.5f));
		// Recorded before Interact, so the first asserts prove that nothing after the line has run
		// yet.
		Vector3 start = PlayerPosition;
		Press("Interact", 60);

		// the line shows first: nothing else has happened yet
		Assert.Equal("The statue stirs.", label.text);
		Assert.Equal(start, PlayerPosition);
		Assert.InRange(Vector2.Distance(CameraFocus, start), 0f, 0.01f);
		Assert.False(Playing("sting"));

		// then the camera pans, the player walks, the music starts, the badge is earned and its screen opens
		Press("UiInteract", 240);
		Assert.InRange(Vector2.Distance(CameraFocus, new Vector2(3f, 2f)), 0f, 0.01f);
		Assert.InRange(Vector2.Distance(PlayerPosition, new Vector2(1f, 1f)), 0f, 0.01f);
		Assert.True(Playing("sting"));
		Assert.True(Player.GetBadgePlayerData(Scenes.firstBadge).fullyEarned);
		Assert.Equal(UiMode.BADGES, Game.Session.gameCanvas.uiMode);
		Assert.Contains("First Steps", ShownTexts());

		// closing it, the camera returns and the badge branch follows; the cutscene is complete
		Press("UiCancel", 120);
		Assert.InRange(Vector2.Distance(CameraFocus, PlayerPosition), 0f, 0.01f);
		Assert.Equal("You earned <color=#EDAA67FF>First Steps</color>!", label.text);
		Press("UiInteract", 120);
		Assert.False(Game.Session.gameCanvas.uiActive);
		// The sting stops once the cutscene ends.
		Assert.False(Playing("sting"));
		Assert.Contains(Scenes.WORLD + "/Intro", Player.cutscenesComplete);

		// it does not run again
		WalkTo(new Vector2(-2f, -1.5f));
		Press("Interact", 60);
		Assert.False(Game.Session.gameCanvas.uiActive);

		// two questions in a row: the second waits for its answer
		WalkTo(new Vector2(1.5f, 1.9f));
		Press("Interact", 90);
		Press("UiInteract", 120);
		Assert.Contains("Sure", ShownTexts());
		// The flag action sets no scene name, so the test queries with null.
		Assert.False(Player.IsSceneFlagSet(null, "answered"));
		Press("UiInteract", 90);
		Assert.True(Player.IsSceneFlagSet(null, "answered"));
	}

	// ---- scripted rules

	[Fact]
	public void ALeverOpensTheGateUnderItsRulesAndTheWorldBootsOnThem()
	{
		// A local function, so every caller gets a fresh condition. The gate's copy is inverted
		// below, and a shared instance would invert the Reward's and the world's rules as well.
		GameCondition Open() => new GameCondition { type = GameConditionType.SCENE_FLAG, stringValue = Scenes.WORLD, flagName = "gate_open" };
		// The spawned copy is found by Unity's "(Clone)" suffix. It is absent at first because the
		// flag is unset when the world's boot rules run.
		var trophy = Engine.MakePrefab(Scenes.Obj("Trophy", null, typeof(WorldObject))).GetComponent<WorldObject>();
		ConditionsActionsWB lever = null;
		NewGame(objects =>
		{
			var world = objects.parent.GetComponent<World>();
			// The world's own rule list. The test expects it to spawn the trophy on a load where
			// the flag is already set.
			world.conditionsActionsList.Add(When(Open(), new GameAction { type = GameActionType.SPAWN_WORLDOBJECT, worldObject = trophy }));
			var local = Scenes.Obj("LeverLocal", objects, typeof(LocalState)).GetComponent<LocalState>();
			lever = Thing<ConditionsActionsWB>("Lever", objects, new Vector2(-1.5f, -1.5f), "PULL");
			// Needs at least one apple. It removes one, opens the gate flag, saves lever state 1
			// and switches the local state on, and the hotspot tests for value 1.
			var pull = When(new GameCondition { type = GameConditionType.ITEM_IN_INVENTORY, itemDefinition = Scenes.apple, comparison = NumberComparisonType.GREATER_THAN_OR_EQUAL_TO, intValue = 1 },
				new GameAction { type = GameActionType.REMOVE_INVENTORY_ITEM, itemDefinition = Scenes.apple, intValue = 1 },
				new GameAction { type = GameActionType.SET_SCENE_FLAG, stringValue = Scenes.WORLD, flagName = "gate_open" },
				new GameAction { type = GameActionType.SET_WORLD_OBJECT_STATE, worldObject = lever.GetComponent<WorldObject>(), intValue = 1 },
				new GameAction { type = GameActionType.SET_LOCAL_STATE, localState = local, intValue = LocalState.STATE_ON });
			lever.conditionsActionsList.AddRange(new[] { pull, When(null, Lines(null, null, 0, "It wants an apple.")) });
			// The gate exists only while the flag is unset. The Reward below exists only while it
			// is set.
			var gate = Thing<ExistConditionsWB>("Gate", objects, new Vector2(5f, 2f));
			gate.conditions.Add(Open());
			gate.conditions[0].inverse = true;
			Scenes.Obj("Reward", objects, typeof(ExistConditions)).GetComponent<ExistConditions>().conditions.Add(Open());
			// The test expects "visited" to be set at load without any interaction.
			var setter = Scenes.Obj("Setter", objects, typeof(WorldObject), typeof(SceneFlagSetterWB)).GetComponent<SceneFlagSetterWB>();
			setter.sceneName = Scenes.WORLD; setter.flagName = "visited"; setter.setFlag = true;
			var hotspot = Scenes.Obj("Hotspot", objects, typeof(CircleCollider2D), typeof(Hotspot)).GetComponent<Hotspot>();
			hotspot.transform.position = new Vector3(0f, 2f, 0f);
			hotspot.GetComponent<CircleCollider2D>().isTrigger = true;
			// Reloads the world at the "Spawn" target, but only after the lever has switched the
			// local state to 1.
			hotspot.conditionsActionsList.Add(When(new GameCondition { type = GameConditionType.LOCAL_STATE, localState = local, comparison = NumberComparisonType.EQUAL_TO, intValue = 1 },
				new GameAction { type = GameActionType.LOAD_SCENE, stringValue = Scenes.WORLD, stringValue2 = "Spawn" }));
		});
		// Kept so that Assert.Same can prove the scene was not reloaded by the failed hotspot
		// visit.
		var gateObject = GameObject.Find("Gate");
		Assert.Null(GameObject.Find("Reward"));
		Assert.Null(GameObject.Find("Trophy(Clone)"));
		Assert.True(Player.IsSceneFlagSet(Scenes.WORLD, "visited"));

		// without an apple the lever refuses, and the hotspot does nothing
		WalkTo(new Vector2(-2f, -1.5f));
		Press("Interact", 60);
		Assert.Equal("It wants an apple.", Game.Session.gameCanvas.dialogContainer.dialogBox.dialogLabel.text);
		Press("UiInteract", 90);
		EnterHotspot();
		Assert.Same(gateObject, GameObject.Find("Gate")); // still there, not reloaded
		Assert.False(Player.IsSceneFlagSet(Scenes.WORLD, "gate_open"));

		// with the apple it opens: the flag, the lever's saved state and its local state are set
		WalkTo(new Vector2(3f, -2f));
		Press("Interact", 60);
		Assert.Equal(1, Player.GetInventoryItemCount(Scenes.apple));
		WalkTo(new Vector2(-2f, -1.5f));
		Press("Interact", 60);
		Assert.False(Game.Session.gameCanvas.uiActive);
		Assert.Equal(0, Player.GetInventoryItemCount(Scenes.apple));
		Assert.True(Player.IsSceneFlagSet(Scenes.WORLD, "gate_open"));
		Assert.Equal(1, lever.worldObject.playerData.state);
		Assert.Equal(1, GameObject.Find("LeverLocal").GetComponent<LocalState>().state);

		// now the hotspot reloads the scene: the gate is gone, the reward exists, the boot rule spawned the trophy
		EnterHotspot();
		Frames(60);
		Assert.Null(GameObject.Find("Gate"));
		Assert.NotNull(GameObject.Find("Reward"));
		Assert.NotNull(GameObject.Find("Trophy(Clone)"));
		Assert.Equal(1, GameObject.Find("Lever").GetComponent<WorldObject>().playerData.state);
		Assert.Equal(new Vector3(0f, -2f, 0f), PlayerPosition);
	}

	// ---- travel between scenes

	const string YARD = "Yard";

	/// <summary>
	/// The optional child "Inner" WorldObject is requested for the sliding-door parts.
	/// </summary>
	static WorldObject Part(string name, Transform parent, bool inner = false)
	{
		var part = Scenes.Obj(name, parent, typeof(SpriteRenderer), typeof(WorldObject));
		if (inner) Scenes.Obj("Inner", part.transform, typeof(WorldObject));
		return part.GetComponent<WorldObject>();
	}

	// a building of the given door animation, leading to the scene's target
	static BuildingWB Building(string name, Transform parent, Vector2 at, Type animation, string scene, string target)
	{
		// The animation type is added as an extra component on the building. The switch then fills
		// the parts that each animation kind uses, based on its runtime type. BuildingWBAniNone
		// matches no case and gets only the door sound.
		var b = Thing<BuildingWB>(name, parent, at, "ENTER", animation);
		b.destinationSceneName = scene; b.destinationTargetName = target;
		b.buildingAnimation = b.GetComponent<BuildingWBAni>();
		b.buildingAnimation.sfxDoorOpen = Scenes.SfxPit("door_open");
		var t = b.transform;
		switch (b.buildingAnimation)
		{
			case BuildingWBAniDoorSwing a: a.door = Part("Door", t); break;
			case BuildingWBAniDualDoorSwing a: a.leftDoor = Part("Left", t); a.rightDoor = Part("Right", t); break;
			case BuildingWBAniDualDoorSlide a: a.leftDoor = Part("Left", t, true); a.rightDoor = Part("Right", t, true); a.stepDuration = 0.5f; a.slideDistance = 0.3f; break;
			case BuildingWBAniTriDoorSlide a:
				a.leftDoor = Part("Left", t, true); a.rightDoor = Part("Right", t, true); a.topDoor = Part("Top", t, true);
				a.doorLight = Part("Light", t).GetComponent<SpriteRenderer>(); a.doorEmitter = Scenes.Burst("Emitter", t);
				a.fadePulseGroup = Pulse(t); a.stepDuration = 0.5f; a.slideDistance = 0.3f; a.sfxInnerAmb = Scenes.SfxPit("amb");
				break;
			case BuildingWBAniSpriteChange a: a.door = Part("Door", t); a.openSprite = new Sprite { name = "open" }; break;
			case BuildingWBAniStartingArchway a: a.eyeGlow = Pulse(t); a.ringEmitter = Scenes.Burst("Ring", t); a.emitter = Scenes.Burst("Emitter", t); a.sfxInnerAmb = Scenes.SfxPit("amb"); break;
		}
		return b;
	}

	/// <summary>
	/// An empty sprite array gives the pulse effect nothing to fade.
	/// </summary>
	static FadePulseGroupFX Pulse(Transform parent)
	{
		var pulse = Scenes.Obj("Pulse", parent, typeof(FadePulseGroupFX)).GetComponent<FadePulseGroupFX>();
		pulse.spriteRenderers = new SpriteRenderer[0];
		return pulse;
	}

	/// <summary>
	/// With a null scene and target the pad is only an arrival point. The world's "Pad" is the
	/// YardPad's destination.
	/// </summary>
	static WarpPadWB Pad(string name, Transform parent, Vector2 at, string scene = null, string target = null, bool auto = false)
	{
		var pad = Thing<WarpPadWB>(name, parent, at, "WARP");
		pad.glow = Part("Glow", pad.transform).GetComponent<SpriteRenderer>();
		pad.ringEmitter = Scenes.Burst("Ring", pad.transform);
		pad.ballEmitter = Scenes.Burst("Balls", pad.transform);
		pad.musicEmitter = Scenes.Obj("Music", pad.transform, typeof(MusicEmitter)).GetComponent<MusicEmitter>();
		pad.musicEmitter.musicClip = new AudioClip { name = "pad_hum" };
		pad.destinationSceneName = scene; pad.destinationTargetName = target; pad.autoActivate = auto;
		return pad;
	}

	/// <summary>
	/// Builds the Yard scene on demand. Its objects mirror the world's: each destination name here
	/// matches an object in the world, and each world destination matches one here.
	/// </summary>
	static void BuildYard()
	{
		var world = Scenes.Obj("World", null, typeof(World)).GetComponent<World>();
		world.worldInfoDefinition = Scenes.lobbyInfo;
		var objects = Scenes.Obj("WorldObjects", world.transform, typeof(WorldObjects)).transform;
		// Door k sits at the same x as the world's building Bk and leads back to it, so the trip
		// in and the trip out both arrive at (2k - 5, 2.75).
		for (int k = 0; k < 6; k++) Building("Door" + k, objects, new Vector2(2f * k - 5f, 3f), typeof(BuildingWBAniNone), Scenes.WORLD, "B" + k);
		var gate = Scenes.Obj("YardGate", objects, typeof(CircleCollider2D), typeof(Waypoint)).GetComponent<Waypoint>();
		gate.transform.position = new Vector3(0f, -5f, 0f);
		gate.GetComponent<CircleCollider2D>().isTrigger = true;
		gate.GetComponent<CircleCollider2D>().radius = 0.5f;
		// Arrival lands at the gate plus this offset: (0, -5) + (0, 1.5) = (0, -3.5), the point
		// the test expects. Walking down back into the trigger sends the player to the world's
		// Archway.
		gate.spawnOffset = new Vector2(0f, 1.5f);
		gate.destinationSceneName = Scenes.WORLD; gate.destinationTargetName = "Archway";
		var pad = Pad("YardPad", objects, new Vector2(-5f, -3f), Scenes.WORLD, "Pad");
		var statue = Thing<ChainedStatueWB>("Statue", objects, new Vector2(-3f, 0f), "LOOK", typeof(StartCutsceneWB));
		statue.chain = Part("Chain", statue.transform);
		statue.emitter = Scenes.Burst("Sparks", statue.transform);
		statue.torches = new TorchWB[0];
		statue.warpPad = pad;
		// The statue's pad links: YardPad becomes usable after unchaining, while OffPad, set to
		// auto-activate, is expected to stay unusable.
		statue.offPad = Pad("OffPad", objects, new Vector2(-7f, -5f), auto: true);
		statue.globalFlag = "chain_broken";
		var sewer = Thing<SewerEntranceWB>("Sewer", objects, new Vector2(4f, -2f), "DESCEND", typeof(WaypointWB));
		sewer.cover = Part("Cover", sewer.transform);
		sewer.coverShadow = Part("Shadow", sewer.transform);
		sewer.openColliders = new Collider2D[0];
		var down = sewer.GetComponent<WaypointWB>();
		down.destinationSceneName = YARD; down.destinationTargetName = "YardGate";
		// Builds a step that invokes a named action on a world behaviour.
		Func<string, WorldBehavior, CutsceneStep> act = (name, wb) => new CutsceneStep { type = CutsceneStepType.WORLD_BEHAVIOR_ACTION, stringValue = name, worldBehavior = wb };
		// Unchaining runs three behaviour actions in order, two on the statue and one opening the
		// sewer cover.
		statue.GetComponent<StartCutsceneWB>().cutscene = Scene("Unchain", objects, act("break_chain", statue), act("activate_pad", statue), act("open_cover", sewer));
		var stone = Thing<WarpPadStoneWB>("Stone", objects, new Vector2(2f, -5f), "TOUCH");
		stone.glow = Part("Glow", stone.transform).GetComponent<SpriteRenderer>();
		stone.extraGlow = Part("ExtraGlow", stone.transform).GetComponent<SpriteRenderer>();
		stone.ballEmitter = Scenes.Burst("Balls", stone.transform);
		stone.ringEmitter = Scenes.Burst("Ring", stone.transform);
		stone.sfxTouch = Scenes.SfxPit("stone_touch");
	}

	[Fact]
	public void TravelThroughEveryDoorPadGateAndSewerWithAFollower()
	{
		var buddy = Person(3, "Buddy");
		// Index k gives both building Bk's animation and its yard door Doork.
		Type[] doors = { typeof(BuildingWBAniDoorSwing), typeof(BuildingWBAniDualDoorSwing), typeof(BuildingWBAniDualDoorSlide), typeof(BuildingWBAniTriDoorSlide), typeof(BuildingWBAniSpriteChange), typeof(BuildingWBAniNone) };
		NewGame(objects =>
		{
			var npc = Scenes.Obj("BuddyNpc", objects, typeof(Npc)).GetComponent<Npc>();
			npc.transform.position = new Vector3(-2f, -1.5f, 0f);
			npc.characterDefinition = buddy;
			npc.interactions.Add(When(null, new GameAction { type = GameActionType.CHARACTER_FOLLOW, npc = npc, rightCharacterDefinition = Scenes.hero }));
			for (int k = 0; k < doors.Length; k++) Building("B" + k, objects, new Vector2(2f * k - 5f, 3f), doors[k], YARD, "Door" + k);
			// Building assigned a BuildingWBAniNone component; it is cleared here.
			foreach (var b in objects.GetComponentsInChildren<BuildingWB>()) if (b.buildingAnimation is BuildingWBAniNone) b.buildingAnimation = null; // a door without animation is left unassigned
			// The archway has no destination and no interaction name. It is only the yard gate's
			// arrival target, and the test expects arrival at (6, -4).
			Building("Archway", objects, new Vector2(6f, -4f), typeof(BuildingWBAniStartingArchway), null, null).GetComponent<WorldObject>().interactionName = null;
			Pad("Pad", objects, new Vector2(-6f, -4f));
			var path = Thing<WaypointWB>("Path", objects, new Vector2(6f, 0f), "GO");
			path.destinationSceneName = YARD; path.destinationTargetName = "YardGate";
			// One condition requires an apple and the other, inverted, requires none. With orCheck
			// one of them holds whatever the inventory.
			path.disableOnConditions = true; path.orCheck = true; // open while the player holds an apple or holds none
			foreach (bool none in new[] { false, true })
				path.conditions.Add(new GameCondition { type = GameConditionType.ITEM_IN_INVENTORY, itemDefinition = Scenes.apple, comparison = NumberComparisonType.GREATER_THAN_OR_EQUAL_TO, intValue = 1, inverse = none });
		});
		// Registers BuildYard as the builder for the "Yard" scene name that destinations refer to.
		UnityEngine.SceneManagement.SceneManager.RegisterScene(YARD, BuildYard);
		Approach(CharacterOf(buddy));
		Press("Interact");
		Assert.Equal(new[] { buddy }, Player.followCharacterDefinitions);

		// arrives where it should, free to walk, the follower with it
		void Arrived(string scene, Vector2 at, int frames)
		{
			Frames(frames);
			Assert.Equal(scene, Game.Session.World.GetCurrentSceneName());
			Assert.InRange(Vector2.Distance(PlayerPosition, at), 0f, 0.01f);
			Assert.False(Game.Session.playerAvatar.character.movementFrozen);
			Assert.Equal(1f, Game.Session.playerAvatar.character.alpha);
			Assert.Equal(Game.Session.playerAvatar.character, CharacterOf(buddy).followCharacter);
			Assert.InRange(Vector2.Distance(PlayerPosition, CharacterOf(buddy).transform.position), 0f, 1.5f);
		}

		// in through each kind of door, out of the yard's door, back out through the same door
		for (int k = 0; k < doors.Length; k++)
		{
			// The front point is 0.25 below building Bk at (2k - 5, 3).
			var front = new Vector2(2f * k - 5f, 2.75f);
			WalkTo(front);
			Press("Interact");
			Arrived(YARD, front, 300);
			Press("Interact");
			Arrived(Scenes.WORLD, front, 300);
			// After the door animation the building must be back at unit scale.
			Assert.Equal(Vector3.one, GameObject.Find("B" + k).transform.localScale);
		}

		// the path leads to the yard's gate; the sewer is shut and the pad dark until the statue is unchained
		WalkTo(new Vector2(6f, 0f));
		Press("Interact");
		Arrived(YARD, new Vector2(0f, -3.5f), 120);
		WalkTo(new Vector2(4f, -2f));
		Press("Interact", 60);
		// While the cover is closed, interacting with the sewer leaves the player in place, within
		// 0.2. The yard pad cannot be used yet.
		Assert.InRange(Vector2.Distance(PlayerPosition, new Vector2(4f, -2f)), 0f, 0.2f);
		Assert.False(GameObject.Find("YardPad").GetComponent<WorldObject>().canInteract);
		WalkTo(new Vector2(2f, -5f));
		// A warp stone: it glows and sounds when touched.
		Press("Interact", 30); // a warp stone: it glows and sounds when touched
		Assert.True(Playing("stone_touch"));
		Assert.True(GameObject.Find("Stone").GetComponent<WarpPadStoneWB>().glow.color.a > 0.5f);
		Frames(60);
		WalkTo(new Vector2(-3f, 0f));
		Press("Interact", 120);
		// After the statue's cutscene, its saved state is 1 and the pad links change. The global
		// flag is expected to read 0.
		Assert.Equal(1, GameObject.Find("Statue").GetComponent<WorldObject>().playerData.state);
		Assert.Equal(0, Player.GetGlobalFlag("chain_broken"));
		Assert.True(GameObject.Find("YardPad").GetComponent<WorldObject>().canInteract);
		Assert.False(GameObject.Find("OffPad").GetComponent<WorldObject>().canInteract);

		// now the sewer leads down to the gate again, the gate out to the archway
		WalkTo(new Vector2(4f, -2f));
		Press("Interact");
		Arrived(YARD, new Vector2(0f, -3.5f), 120);
		// Holding down from (0, -3.5) walks into the gate's 0.5 trigger at (0, -5). Up to 1000
		// frames are allowed for the archway arrival.
		Hold("Vertical", -1f, 30);
		Arrived(Scenes.WORLD, new Vector2(6f, -4f), 1000);

		// and the pad, once back in the yard, warps the player to the world's pad
		WalkTo(new Vector2(6f, 0f));
		Press("Interact");
		Arrived(YARD, new Vector2(0f, -3.5f), 120);
		WalkTo(new Vector2(-5f, -3f));
		Press("Interact");
		// The yard pad lands the player on the world's pad at (-6, -4).
		Arrived(Scenes.WORLD, new Vector2(-6f, -4f), 900);
	}
}
