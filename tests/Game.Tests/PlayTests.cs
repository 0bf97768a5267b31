/*
 * Drives the example's title and world scenes by simulated input to check the options screen,
 * saving and warping, a debug profile start, walking and interacting. Each test boots through
 * Boot, NewGame or Scenes.Start with a profile. Setup methods such as WarpSetup, Pal and Lever add
 * their objects to the world while it is built. Checks read both live state (Saved, Screen, the
 * camera's audio sources) and the save file read back by OnDisk, which exists only once something
 * has been written.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Options, save point, debug profile, walk, interact: the example's scenes driven by simulated input.
public class PlayTests : Play
{
	static SaveData Saved => Game.Persistence.saveData;
	static string Selected() => Game.Session.eventSystem.currentSelectedGameObject.name;
	/// <summary>
	/// The first playing source on the game camera with that clip; First throws if none is playing.
	/// </summary>
	static AudioSource Music(string clip) => Game.Session.gameCamera.GetComponents<AudioSource>().First(s => s.isPlaying && s.clip.name == clip);

	[Fact]
	public void OptionsSetVolumesAndWindowAndAreKept()
	{
		Boot();
		Hold("Vertical", -1f);
		Assert.Equal("OPTIONS", Selected());
		Press("UiInteract", 60);
		var options = Game.Session.titleCanvas.optionsContainer;
		Assert.True(options.isActive);

		// Holding left for 40 frames steps once and then repeats; one step is 0.01 (sound goes
		// from 1 to 0.99 below), so a value of 0.98 or less shows the repeat fired.
		Hold("Horizontal", -1f, 40); // one step at once, repeats after half a second
		float music = Saved.musicVol;
		Assert.InRange(music, 0.5f, 0.98f);
		Assert.Equal(Mathf.RoundToInt(music * 100f) + "%", options.options[0].label.text);
		// The title theme plays at 0.8 of the music setting, compared to three decimals.
		Assert.Equal(0.8f * music, Music("title_theme").volume, 3);

		Hold("Vertical", -1f);
		Hold("Vertical", -1f);
		Assert.Equal("Fullscreen", Selected());
		// Right on Fullscreen sets window mode 1: full screen, 1920 wide, with the resolution
		// label reading Max Resolution.
		Hold("Horizontal", 1f);
		Assert.Equal(1, Saved.windowMode);
		Assert.True(Screen.fullScreen);
		Assert.Equal(1920, Screen.width);
		Assert.Equal("Max Resolution", options.options[3].label.text);
		Hold("Vertical", -1f);
		// The resolution option takes no input while full screen, so the index stays 0.
		Hold("Horizontal", 1f); // locked while full screen
		Assert.Equal(0, Saved.resolutionIndex);
		Press("UiCancel", 60);
		Assert.False(options.isActive);

		// the file keeps them; in game Start opens the options
		NewGame();
		// NewGame reboots on the same data folder, so these values come from the save file.
		Assert.Equal(music, Saved.musicVol);
		Assert.Equal(1, Saved.windowMode);
		Press("Start", 60);
		options = Game.Session.gameCanvas.optionsContainer;
		Assert.True(options.isActive);
		Hold("Vertical", -1f);
		Hold("Horizontal", -1f); // sound
		Assert.Equal(0.99f, Saved.soundVol, 3);
		Hold("Vertical", -1f);
		Hold("Horizontal", -1f); // windowed
		Hold("Vertical", -1f);
		// The first left leaves the resolution index at 0; the right then moves it to 1, at 1080
		// high.
		Hold("Horizontal", -1f);
		Assert.Equal(0, Saved.resolutionIndex);
		Hold("Horizontal", 1f);
		Assert.Equal(1, Saved.resolutionIndex);
		Assert.False(Screen.fullScreen);
		Assert.Equal(1080, Screen.height);
		Press("UiCancel", 60);
		Assert.False(Game.Session.gameCanvas.uiActive);
		// Read only after the options close, since closing is what writes them.
		var disk = OnDisk(); // closing the options writes them
		Assert.Equal(0.99f, disk.soundVol, 3);
		Assert.Equal(1, disk.resolutionIndex);
	}

	/// <summary>
	/// Reads the save file with BinaryFormatter; throws if nothing has been saved yet.
	/// </summary>
	SaveData OnDisk()
	{
		using (var stream = File.OpenRead(SaveFilePath))
			return (SaveData)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(stream);
	}

	static CutsceneStep Act(WorldBehavior behavior, string action) => new CutsceneStep { type = CutsceneStepType.WORLD_BEHAVIOR_ACTION, worldBehavior = behavior, stringValue = action };

	// a second save point (warp index 1) up north, and the lobby's save point warps through a pad to it
	static void WarpSetup(Transform objects)
	{
		// The lobby's save point is part of the example world; both points share the two warp
		// scenes and names.
		var lobby = GameObject.Find("SavePoint").GetComponent<SavePointWB>();
		var north = Scenes.SavePoint("SavePoint2", objects).GetComponent<SavePointWB>();
		north.transform.position = new Vector3(3f, 3f, 0f);
		north.warpIndex = 1;
		lobby.warpScenes = north.warpScenes = new[] { Scenes.WORLD, Scenes.WORLD };
		lobby.warpDisplayNames = north.warpDisplayNames = new[] { "Lobby", "North" };
		north.cutsceneActivateTutorial.steps.Add(new CutsceneStep { type = CutsceneStepType.GAME_ACTION, gameAction = new GameAction { type = GameActionType.SET_GLOBAL_FLAG, stringValue = "tutorial_complete", intValue = 1 } });

		// The pad targets SavePoint2; the lobby's warp cutscene opens the warp options, and the
		// confirm cutscene activates the pad.
		var pad = Scenes.Obj("WarpPad", objects, typeof(CircleCollider2D), typeof(WorldObject), typeof(MusicEmitter), typeof(WarpPadWB)).GetComponent<WarpPadWB>();
		pad.transform.position = new Vector3(-5f, 0f, 0f);
		pad.GetComponent<CircleCollider2D>().isTrigger = true;
		pad.GetComponent<CircleCollider2D>().radius = 0.5f;
		pad.GetComponent<WorldObject>().interactionName = "WARP";
		pad.glow = Scenes.Obj("Glow", pad.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		pad.ringEmitter = Scenes.Burst("Ring", pad.transform);
		pad.ballEmitter = Scenes.Burst("Balls", pad.transform);
		pad.musicEmitter = pad.GetComponent<MusicEmitter>();
		pad.musicEmitter.musicClip = new AudioClip { name = "pad_hum" };
		pad.destinationTargetName = "SavePoint2";
		lobby.warpPad = pad;
		lobby.cutsceneWarp.steps.Add(Act(lobby, "warp_options"));
		lobby.cutsceneWarpConfirm.steps.Add(Act(pad, "activate_pad"));
	}

	[Fact]
	public void SaveAtASavePointAndWarpFromIt()
	{
		NewGame(WarpSetup);
		WalkTo(new Vector2(3f, -2f));
		Press("Interact", 60); // the apple
		// ACTIVATE at the northern point runs its tutorial cutscene; the lobby's point at (-3,
		// -0.4) then saves.
		WalkTo(new Vector2(3f, 2.6f));
		Assert.Contains("ACTIVATE", ShownTexts());
		Press("Interact", 120);
		Assert.Equal(1, Player.GetGlobalFlag("tutorial_complete"));
		WalkTo(new Vector2(-3f, -0.4f));
		Press("Interact", 60);

		SaveFile file = OnDisk().saveFiles[0];
		Assert.Equal(Scenes.WORLD, file.saveScene);
		// The saved clock may trail the live one by up to four minutes spent since saving.
		Assert.InRange(file.clockMinutesElapsed, Player.clockMinutesElapsed - 4, Player.clockMinutesElapsed);
		Assert.Contains(file.inventory, slot => slot.itemId == Scenes.apple.id && slot.itemCount == 1);
		// State -1 marks the apple as collected; the warp indexes list the north (1) before the
		// lobby (0), in activation order.
		Assert.Contains(file.worldObjects, o => o.uId == Scenes.WORLD + "/Apple" && o.state == -1);
		Assert.Equal(new[] { 1, 0 }, file.warpIndexes);

		Assert.Contains("SAVE", ShownTexts());
		Assert.Contains("WARP", ShownTexts());
		Frames(60);
		Press("Interact", 60); // saves again
		// A second save 60 frames later stores a later clock.
		Assert.True(OnDisk().saveFiles[0].clockMinutesElapsed > file.clockMinutesElapsed);
		Press("AltInteract", 60);
		Assert.Contains("North", ShownTexts());
		Press("UiInteract", 120);
		WalkTo(new Vector2(-5f, 0f));
		Press("Interact", 600);
		Assert.Equal(Scenes.WORLD, SceneName);
		// The warp ends beside SavePoint2 (3, 3), at (2.5, 2.5).
		Assert.Equal(new Vector3(2.5f, 2.5f, 0f), PlayerPosition);
	}

	[Fact]
	public void DebugProfileStartsOnATemporarySave()
	{
		// Scenes.Start is called directly because Boot takes no profile; the profile supplies the
		// music volume and one save file.
		var profile = Scenes.Def<DebugProfileDefinition>(1, "Debug");
		profile.musicVol = 0.5f;
		var file = new DebugProfileSaveFileSubDefinition { day = 1, hour = 20, min = 30, saveScene = Scenes.WORLD };
		file.warpIndexes.Add(0);
		file.inventory.Add(new DebugProfileSaveFileInventorySlot { itemDefinition = Scenes.Def<ItemDefinition>(1, "Apple"), itemCount = 3 });
		file.inventory.Add(new DebugProfileSaveFileInventorySlot { itemDefinition = Scenes.Def<ItemDefinition>(2, "Shovel"), itemCount = 1 }); // an equip item: its slot reads the world's ground
		file.worldObjects.Add(new DebugProfileSaveFileWorldObject { uId = Scenes.WORLD + "/Apple", state = -1 });
		file.globalFlags.Add(new DebugProfileSaveFileGlobalFlag { flagName = "tutorial_complete", flagValue = 1 });
		file.scenes.Add(new DebugProfileSaveFileScene { sceneName = Scenes.WORLD, flags = { "lit" } });
		profile.saveFiles.Add(file);

		Engine.Reset();
		Application.persistentDataPath = dataPath;
		// freezeGameClock on the world root keeps the clock at the profile's time.
		Scenes.worldExtras = objects => objects.parent.gameObject.AddComponent<WorldDebug>().freezeGameClock = true;
		Scenes.Start(profile);
		Frames(120);
		Assert.Equal("CONTINUE", Selected());
		Assert.Equal(0.5f, Saved.musicVol);
		Press("UiInteract", 240);

		Assert.Equal(Scenes.WORLD, SceneName);
		Assert.Equal(3, Player.GetInventoryItemCount(Scenes.apple));
		// The shovel's slot is faded because the lobby here is not diggable.
		Assert.Equal(UiInventory.SLOT_FADE_ALPHA, Game.Session.gameCanvas.inventoryContainer.inventory.inventorySlots[1].canvasGroup.alpha); // no digging in the lobby
		Assert.Null(GameObject.Find("Apple"));
		Assert.Equal(1, Player.GetGlobalFlag("tutorial_complete"));
		Assert.True(Player.IsSceneFlagSet(Scenes.WORLD, "lit"));
		// Day 1 at 20:30 gives (24 + 20) × 60 + 30 = 2670 minutes, one full day of 1440 plus 1230.
		Assert.Equal((24 + 20) * 60 + 30, Player.clockMinutesElapsed); // frozen by the world's debug settings
		Assert.Contains("SAVE", ShownTexts());
		var before = Game.Persistence.ActiveSaveFile();
		Press("Interact", 60);
		// Saving replaces the active save file in memory but writes nothing to the data folder.
		Assert.NotSame(before, Game.Persistence.ActiveSaveFile()); // saved, in memory only
		Assert.Empty(Directory.GetFiles(dataPath));
	}

	// a pal standing in the lobby, made to follow the player by the world's boot actions
	static void Pal(Transform objects)
	{
		var pal = Scenes.Def<CharacterDefinition>(2, "Pal");
		pal.movementSpeed = 3f;
		// gravityScale 0 keeps the top-down body from falling.
		var go = Scenes.Obj("Pal", objects, typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(PolyNavAgent), typeof(Animator), typeof(Character));
		go.transform.position = new Vector3(-5f, -3f, 0f);
		go.GetComponent<CircleCollider2D>().radius = 0.25f;
		go.GetComponent<Rigidbody2D>().gravityScale = 0f;
		var character = go.GetComponent<Character>();
		character.definition = pal;
		character.viewFront = Scenes.Obj("ViewFront", go.transform, typeof(CharacterView)).GetComponent<CharacterView>();
		character.viewBack = Scenes.Obj("ViewBack", go.transform, typeof(CharacterView)).GetComponent<CharacterView>();
		character.viewFront.character = character.viewBack.character = character;
		var follow = new GameConditionsActions();
		follow.actions.Add(new GameAction { type = GameActionType.CHARACTER_FOLLOW, leftCharacterDefinition = pal, rightCharacterDefinition = Scenes.hero });
		// The follow action goes into the World's conditions-actions list, so the pal follows from
		// boot.
		objects.parent.GetComponent<World>().conditionsActionsList.Add(follow);
	}

	[Fact]
	public void WalkFacesMovesTheCameraAndTheFollowersAndKeepsToTheEdges()
	{
		NewGame(Pal);
		var avatar = Game.Session.playerAvatar;
		var hero = avatar.character;
		var camera = Game.Session.gameCamera;
		Vector3 start = PlayerPosition;

		Hold("Horizontal", -1f, 60);
		Assert.Equal(WorldDirection.WEST, hero.horizontalDirection);
		// Facing west mirrors the hero with x scale -1, and after release the body's velocity is
		// zero.
		Assert.Equal(-1f, hero.transform.localScale.x);
		Assert.Equal("walk", hero.GetComponent<Animator>().currentState);
		Assert.Equal(Vector2.zero, hero.rigidBody.velocity);
		// Sixty frames move the player 2.8 to 3.05 units west at a fixed y, with the camera plus
		// its offset on the player.
		Assert.InRange(start.x - PlayerPosition.x, 2.8f, 3.05f);
		Assert.Equal(start.y, PlayerPosition.y, 3);
		Assert.Equal(PlayerPosition, camera.transform.position + camera.offsetVector);

		Hold("Vertical", 1f, 20);
		Assert.Equal(WorldDirection.NORTH, hero.verticalDirection);
		Assert.True(hero.viewBack.gameObject.activeInHierarchy);

		// Vertical stays set through Hold, which only resets Horizontal; lock 1 keeps y and lets x
		// move, -1 the reverse.
		avatar.moveDirectionLock = 1; // set by push and pull
		Vector3 before = PlayerPosition;
		Input.SetAxis("Vertical", 1f);
		Hold("Horizontal", 1f, 30);
		Assert.Equal(before.y, PlayerPosition.y, 3);
		Assert.True(PlayerPosition.x > before.x + 1f);
		avatar.moveDirectionLock = -1;
		before = PlayerPosition;
		Input.SetAxis("Vertical", 1f);
		Hold("Horizontal", 1f, 30);
		Assert.Equal(before.x, PlayerPosition.x, 3);
		Assert.True(PlayerPosition.y > before.y + 1f);
		avatar.moveDirectionLock = 0;
		Input.SetAxis("Vertical", 0f);

		// Long holds right and down stop at the world's edge, (8, -6).
		Hold("Horizontal", 1f, 360);
		Hold("Vertical", -1f, 360);
		Assert.Equal(new Vector3(8f, -6f, 0f), PlayerPosition);
		Frames(120);
		// After 120 frames the pal stands 0.5 to 1.5 units away.
		Assert.InRange(Vector2.Distance(GameObject.Find("Pal").transform.position, PlayerPosition), 0.5f, 1.5f); // trails a step behind
	}

	// a lever: PULL sets a flag once the player holds an apple, READ shows its sign
	static void Lever(Transform objects)
	{
		// Trigger radius 0.75; with altInteract set, READ answers AltInteract, while PULL runs the
		// conditions-actions behaviour.
		var go = Scenes.Obj("Lever", objects, typeof(CircleCollider2D), typeof(WorldObject), typeof(ConditionsActionsWB), typeof(ReadWB));
		go.transform.position = new Vector3(0f, 2f, 0f);
		go.GetComponent<CircleCollider2D>().isTrigger = true;
		go.GetComponent<CircleCollider2D>().radius = 0.75f;
		var lever = go.GetComponent<WorldObject>();
		lever.displayName = "Lever";
		lever.interactionName = "PULL";
		lever.altInteractionName = "READ";
		var pull = go.GetComponent<ConditionsActionsWB>();
		pull.conditions.Add(new GameCondition { type = GameConditionType.ITEM_IN_INVENTORY, itemDefinition = Scenes.apple, comparison = NumberComparisonType.GREATER_THAN_OR_EQUAL_TO, intValue = 1 });
		pull.conditionsActionsList.Add(new GameConditionsActions { actions = { new GameAction { type = GameActionType.SET_GLOBAL_FLAG, stringValue = "lever", intValue = 1 } } });
		var read = go.GetComponent<ReadWB>();
		read.altInteract = true;
		read.textContent = new System.Collections.Generic.List<ReadWBTextList> { new ReadWBTextList { textList = new System.Collections.Generic.List<string> { "Pull me with an apple." } } };
	}

	[Fact]
	public void InteractAndAltInteractRunTheBehaviourWhenItsConditionsAreMet()
	{
		NewGame(Lever);
		var status = Game.Session.gameCanvas.statusContainer;
		// At (0, 0.5) the lever is 1.5 away and no prompts show; at (0, 1.6) it is 0.4 away and
		// PULL and READ appear.
		WalkTo(new Vector2(0f, 0.5f));
		Frames(20);
		Assert.Equal(0f, status.inputPromptsCanvasGroup.alpha);
		WalkTo(new Vector2(0f, 1.6f));
		Frames(20);
		Assert.Equal(1f, status.inputPromptsCanvasGroup.alpha);
		Assert.Equal(new[] { "PULL", "READ" }, status.inputPrompts.Take(2).Select(p => p.label.text));

		Press("Interact");
		// Without an apple the condition fails and the flag stays unset, reading -1.
		Assert.Equal(-1, Player.GetGlobalFlag("lever")); // no apple yet
		Press("AltInteract", 60);
		Assert.Contains("Pull me with an apple.", ShownTexts());
		Press("UiInteract", 60);
		Assert.False(Game.Session.gameCanvas.uiActive);

		// The apple at (3, -2) meets the condition, so pulling now sets lever to 1.
		WalkTo(new Vector2(3f, -2f));
		Press("Interact", 60);
		WalkTo(new Vector2(0f, 1.6f));
		Press("Interact");
		Assert.Equal(1, Player.GetGlobalFlag("lever"));
	}
}
