using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Clock and day/night, scene build and ambience: the example's world scene with the objects added.
public class AmbienceTests : Play
{
	/// <summary>
	/// The first camera source that is playing, looping and audible; a track faded to zero volume
	/// is skipped, and none gives null.
	/// </summary>
	static string Music() => Game.Session.gameCamera.GetComponents<AudioSource>().Where(s => s.isPlaying && s.loop && s.volume > 0f).Select(s => s.clip.name).FirstOrDefault();

	static string Clock() => Game.Session.gameCanvas.clock.timeLabel.text;

	/// <summary>
	/// The label format for a minute count, wrapped to one day: 1260 gives "9:00 PM" and 30 gives
	/// "12:30 AM", since hours 0 and 12 both show as 12.
	/// </summary>
	static string Time(int mins) { int h = mins % 1440 / 60; return (h % 12 == 0 ? 12 : h % 12) + ":" + (mins % 60).ToString("00") + (h < 12 ? " AM" : " PM"); }

	[Fact]
	public void TheClockRunsTintsLightsAndMusicFollowAndBedsAndSkiesSkipTime()
	{
		WorldLightFX lamp = null;
		MusicEmitter crickets = null, birds = null;
		NewGame(objects =>
		{
			var boot = new GameConditionsActions();
			boot.actions.Add(new GameAction { type = GameActionType.SET_GLOBAL_FLAG, stringValue = "tutorial_complete", intValue = 1 });
			objects.parent.GetComponent<World>().conditionsActionsList.Add(boot);
			var bed = Thing("Bed", objects, 3f, 2f, "SLEEP", typeof(SleepBedWB)).GetComponent<SleepBedWB>();
			bed.msgQuestion = "Sleep until?";
			var lights = Scenes.Obj("Lights", objects, typeof(WorldLightDayTimerFX), typeof(WorldLightsFlickerFX));
			lamp = Scenes.Obj("Lamp", lights.transform, typeof(SpriteRenderer), typeof(WorldLightFX)).GetComponent<WorldLightFX>();
			lamp.GetComponent<SpriteRenderer>().color = new Color(1f, 0.9f, 0.5f, 0.8f);
			lamp.flickerAlpha = 0.1f;
			crickets = Scenes.Obj("Crickets", lights.transform, typeof(MusicEmitter)).GetComponent<MusicEmitter>();
			crickets.musicClip = new AudioClip { name = "crickets" };
			// Crickets ignore their own hours; as the timer's music emitter below, they are
			// expected silent by day and heard at night.
			crickets.maxVolume = 1f; crickets.maxDistance = 100f; crickets.ignoreClock = true;
			birds = Scenes.Obj("Birds", objects, typeof(MusicEmitter)).GetComponent<MusicEmitter>();
			birds.musicClip = new AudioClip { name = "birds" };
			// 360 and 1200 minutes are 6:00 AM and 8:00 PM.
			birds.maxVolume = 1f; birds.maxDistance = 100f; birds.onTimeMins = 360; birds.offTimeMins = 1200; // by day
			var timer = lights.GetComponent<WorldLightDayTimerFX>();
			timer.worldLights = new[] { lamp };
			timer.particleEmitters = new ParticleEmitter2D[0];
			timer.fadePulseGroups = new FadePulseGroupFX[0];
			timer.musicEmitter = crickets;
			// On at 1200 and off at 360: the lit span, 8:00 PM to 6:00 AM, wraps past midnight.
			timer.onTimeMins = 1200; timer.offTimeMins = 360;
			var flicker = lights.GetComponent<WorldLightsFlickerFX>();
			flicker.worldLights = new[] { lamp };
			flicker.flickerDelay = 0.1f;

			Thing("Telescope", objects, 0f, 3f, "LOOK", typeof(SpecialUiWB)).GetComponent<SpecialUiWB>().specialUiPrefab = ItemTests.Special<UiNightSky>("NightSky", (sky, t) =>
			{
				sky.maskRect = Scenes.Ui<RectTransform>("Mask", t);
				sky.moon = Scenes.Img("Moon", sky.maskRect, Color.white);
				sky.stars = new[] { 21, 22 }.Select(h => Scenes.Img("Star" + h, sky.maskRect, Color.white)).ToArray();
				foreach (var star in sky.stars) Scenes.Img("Inner", star.transform, Color.white);
				sky.spotStarSprite = new Sprite { name = "spot" };
				// Hour 21 pairs with moon21 and the first star, and hour 22 with moon22 and the
				// second; the skip below moves from one to the other.
				sky.hourInfos = new[] { 21, 22 }.Select((h, i) => new UiNightSkyHourInfo { hour = h, moonSprite = new Sprite { name = "moon" + h }, star = sky.stars[i] }).ToArray();
			});
			Thing("Window", objects, -2f, 3f, "LOOK", typeof(SpecialUiWB)).GetComponent<SpecialUiWB>().specialUiPrefab = ItemTests.Special<UiEyeSky>("EyeSky", (sky, t) =>
			{
				sky.maskRect = Scenes.Ui<RectTransform>("Mask", t);
				sky.eye = Scenes.Img("Eye", sky.maskRect, Color.white);
				sky.closedSprite = new Sprite { name = "eye_closed" };
				sky.openSprite = new Sprite { name = "eye_open" };
				sky.hourInfos = new[] { new UiEyeSkyHourInfo { hour = 7, eyeOpen = true } };
			});
		});
		var dialog = Game.Session.gameCanvas.dialogContainer;
		foreach (var o in dialog.dialogOptions.dialogOptions) o.transform.localPosition = new Vector3(0f, -75f * o.optionIndex, 0f);

		int start = Player.clockMinutesElapsed;
		Assert.Equal(Time(start), Clock());
		Assert.Equal("DAY 1", Game.Session.gameCanvas.clock.dayLabel.text);
		Frames(60); // a minute each quarter second, on whole frames
		// Three or four: whole-frame timing can place a minute's tick just past the 60th frame.
		Assert.InRange(Player.clockMinutesElapsed, start + 3, start + 4);
		Assert.Equal(Time(Player.clockMinutesElapsed), Clock());
		// The start must fall between 6:00 and 7:59 AM, inside the birds' hours and outside the
		// lamp timer's, for the day checks below.
		Assert.InRange(start % 1440, 360, 479); // morning
		Assert.Equal(Color.white, Scenes.lobbyInfo.tintMaterial.GetColor("_Color"));
		Assert.Equal("lobby_day", Music());
		Assert.Equal(0f, lamp.spriteRenderer.color.a);
		Assert.Equal(0f, crickets.audioLink.audioSource.volume);
		Assert.True(birds.audioLink.audioSource.volume > 0f);

		ItemTests.Use(-2f, 3f, after: 90); // the eye sky: no skipping by day
		int mins = Player.clockMinutesElapsed;
		Press("UiAltInteract", 90);
		// At a minute each quarter second, 90 frames are about six minutes; allowing up to 8 gives
		// timing slack and still rules out a skip.
		Assert.InRange(Player.clockMinutesElapsed - mins, 0, 8);
		Press("UiCancel", 60);

		ItemTests.Use(3f, 2f, after: 60); // sleep until night
		Assert.Contains("Sleep until?", ShownTexts());
		Press("UiInteract", 60);
		Assert.Contains("Night (9:00 pm)", ShownTexts());
		// Two steps down, to the option the test takes as night.
		Hold("Vertical", -1f);
		Hold("Vertical", -1f);
		Press("UiInteract", 700);
		// 1260 minutes is 9:00 PM; the 30 minutes above it cover the clock running during the 700
		// frames after the choice.
		Assert.InRange(Player.clockMinutesElapsed, 1260, 1290);
		Assert.Equal(Time(Player.clockMinutesElapsed), Clock());
		Assert.Equal("DAY 1", Game.Session.gameCanvas.clock.dayLabel.text);
		Assert.Equal(Scenes.lobbyInfo.tintColorNight, Scenes.lobbyInfo.tintMaterial.GetColor("_Color"));
		Assert.Equal(Scenes.lobbyInfo.bgColorNight, Game.Session.gameCamera.camera.backgroundColor);
		Assert.Equal("lobby_night", Music());
		// The lamp's alpha of 0.8 flickers by up to 0.1, so it stays between 0.7 and 0.9.
		Assert.InRange(lamp.spriteRenderer.color.a, 0.7f, 0.9f);
		Assert.True(crickets.audioLink.audioSource.volume > 0f);
		Assert.Equal(0f, birds.audioLink.audioSource.volume);

		ItemTests.Use(0f, 3f, after: 90); // the night sky skips an hour
		Assert.Equal("moon21", GameObject.Find("Moon").GetComponent<UnityEngine.UI.Image>().sprite.name);
		Press("UiAltInteract", 120);
		Assert.StartsWith("10:", Clock());
		Assert.Equal("moon22", GameObject.Find("Moon").GetComponent<UnityEngine.UI.Image>().sprite.name);
		Assert.Equal("spot", GameObject.Find("Star22").GetComponent<UnityEngine.UI.Image>().sprite.name); // the hour's star in this sky is the one highlighted
		Press("UiCancel", 60);
		Assert.Null(GameObject.Find("Moon"));
	}

	/// <summary>
	/// Names run from 0, so Sprites("cliff", 2) gives cliff0 and cliff1.
	/// </summary>
	static Sprite[] Sprites(string name, int count) => Enumerable.Range(0, count).Select(i => new Sprite { name = name + i }).ToArray();

	[Fact]
	public void TheSceneBuildsItsMapsAndItsAmbienceMoves()
	{
		TileMap ground = null;
		WaterMap pond = null;
		ParticleEmitter2D steam = null;
		NewGame(objects =>
		{
			Scenes.Obj("Bounds", objects, typeof(EdgeCollider2D)).GetComponent<EdgeCollider2D>().points = new[] { new Vector2(-8f, -6f), new Vector2(8f, -6f), new Vector2(8f, 6f), new Vector2(-8f, 6f), new Vector2(-8f, -6f) };
			// the editor's tools lay the tiles, their depth and hedges, and the water tiles into the scene
			ground = Scenes.Obj("Ground", objects, typeof(TileMap), typeof(PolygonCollider2D), typeof(FadePulseTileMapFX)).GetComponent<TileMap>();
			ground.transform.position = new Vector3(4f, 3f, 0f);
			ground.GetComponent<PolygonCollider2D>().points = new[] { Vector2.zero, new Vector2(3f, 0f), new Vector2(3f, 1f), new Vector2(0f, 1f) };
			ground.tileSetDefinition = Scenes.Def<TileSetDefinition>(1, "Grass");
			ground.tileSetDefinition.groups.Add(new TileSetGroupSubDefinition { tileSprites = Sprites("grass", 1), depthSprites = Sprites("cliff", 2), hedgeSprites = new Sprite[0] });
			ground.tileSetDefinition.groups.Add(new TileSetGroupSubDefinition { tileSprites = Sprites("bush", 1), depthSprites = new Sprite[0], hedgeSprites = Sprites("hedge", 1) });
			ground.animates = true;
			// Three grass tiles in row 0, at x 0 to 2, and one bush at (0, 2).
			foreach (var (x, y, g) in new[] { (0, 0, 0), (1, 0, 0), (2, 0, 0), (0, 2, 1) })
			{
				var info = new TileMapTileInfo { tileX = x, tileY = y, setGroupIndex = g };
				ground.AddTile(info.GetTileKey(), info);
			}
			ground.RebuildDepth();
			var pulse = ground.GetComponent<FadePulseTileMapFX>();
			pulse.pulseDuration = 2f; pulse.minAlpha = 0.25f; pulse.maxAlpha = 1f;
			Thing("Adjuster", objects, 7f, 0f, null, typeof(PulseMapAdjusterWB)).GetComponent<PulseMapAdjusterWB>().tileMaps = new[] { pulse };

			pond = Scenes.Obj("Pond", objects, typeof(WaterMap)).GetComponent<WaterMap>();
			pond.transform.position = new Vector3(5f, -4f, 0f);
			pond.columns = 2;
			pond.tileSprite = new Sprite { name = "water" };
			pond.waterLayers.Add(new WaterMapLayer());
			pond.waterLayers.Add(new WaterMapLayer { animationType = WaterAnimationType.SCROLL, scrollX = 1, scrollDuration = 2f, opacity = 0.5f });
			pond.Rebuild();
			pond.layerContainers[0].GetComponentInChildren<WaterTile>().spriteRenderer.sharedMaterial = new Material { name = "water" };
			pond.layerContainers[0].GetComponentInChildren<WaterTile>().spriteRenderer.sharedMaterial.SetColor("_Color", Color.black);

			var smoke = Scenes.Obj("Smoke", objects, typeof(ParticleEmitter2D)).GetComponent<ParticleEmitter2D>();
			smoke.transform.position = new Vector3(-6f, -4f, 0f);
			smoke.sprites.AddRange(Sprites("puff", 1));
			smoke.autoInit = true; smoke.particleDelay = 0.1f; smoke.particleLifetime = 0.5f; smoke.force = 1f; smoke.initialDirection = 0f;
			steam = Scenes.Obj("Steam", objects, typeof(ParticleEmitter2D)).GetComponent<ParticleEmitter2D>();
			steam.sprites.AddRange(Sprites("steam", 1));
			steam.autoInit = true; steam.particleDelay = 0f; steam.preSimulate = 0.5f; // no delay between particles, and pre-simulated
			steam.gameObject.SetActive(false);
			var group = Scenes.Obj("Group", objects, typeof(SpriteGroupFX)).GetComponent<SpriteGroupFX>();
			group.spriteRenderers = new[] { 0, 1 }.Select(i => Scenes.Obj("Part" + i, group.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>()).ToArray();
			group.defaultAlpha = 0.5f;
			var lantern = Thing("Lantern", objects, -1.5f, 1.5f, null, typeof(LineHangerWB)).GetComponent<LineHangerWB>();
			lantern.swingDegrees = 9;
			Thing("Lily", objects, 6f, -1f, null, typeof(WaterFloaterWB));
			Thing("Tree", objects, -3.5f, 0.5f, null, typeof(ObscurantWB)).GetComponent<SpriteRenderer>().sprite = new Sprite { name = "tree" };
			var rubble = Scenes.Obj("Rubble", objects, typeof(BoxCollider2D), typeof(ComponentRemover));
			rubble.GetComponent<ComponentRemover>().removeCollider = rubble.GetComponent<BoxCollider2D>();
		});

		Assert.Equal(4, ground.tiles.Count);
		// Tile (2, 0) lies two units right of the map at (4, 3), so each tile is one unit.
		Assert.Equal(new Vector3(6f, 3f, 0f), ground.tiles[2].transform.position);
		Assert.All(ground.tiles, t => Assert.Equal("Maps", t.spriteRenderer.sortingLayerName));
		Assert.Equal(10, ground.GetComponentsInChildren<DepthTile>().Length); // west, east and south of the row, two rows each
		var hedges = ground.GetComponentsInChildren<HedgeTile>();
		Assert.Equal(4, hedges.Length);
		Assert.Single(hedges, h => h.spriteRenderer.sortingLayerName == "World");
		Assert.NotNull(ground.GetComponent<PolyNavObstacle>());
		Assert.Null(GameObject.Find("Rubble").GetComponent<BoxCollider2D>());

		float alpha = ground.tiles[0].spriteRenderer.color.a;
		Frames(20);
		Assert.NotEqual(alpha, ground.tiles[0].spriteRenderer.color.a);
		Assert.InRange(ground.tiles[0].spriteRenderer.color.a, 0.25f, 1f);
		var adjuster = GameObject.Find("Adjuster").GetComponent<PulseMapAdjusterWB>();
		adjuster.ExecuteAction("speed_up"); // as a cutscene's step does
		Assert.Equal(2f, ground.GetComponent<FadePulseTileMapFX>().pulseSequence.timeScale);
		Assert.False(adjuster.isExecutingAction);

		Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<WaterTile>().Length);
		// The first layer's material follows the scene tint, which replaces the black set above.
		Assert.Equal(Scenes.lobbyInfo.tintMaterial.GetColor("_Color"), pond.layerContainers[0].GetComponentInChildren<WaterTile>().spriteRenderer.sharedMaterial.GetColor("_Color"));
		Assert.Equal(0.5f, pond.layerContainers[1].GetComponentInChildren<WaterTile>().spriteRenderer.color.a);
		Vector3 layer = pond.layerContainers[1].transform.localPosition;
		Frames(30);
		Assert.NotEqual(layer, pond.layerContainers[1].transform.localPosition);

		var particles = UnityEngine.Object.FindObjectsOfType<Particle2D>();
		// Smoke lives 0.5 s with one puff each 0.1 s, so about five exist at a time; the range
		// allows timing slack, and the steam is still inactive.
		Assert.InRange(particles.Length, 3, 7);
		Assert.All(particles, p => Assert.NotEqual(new Vector3(-6f, -4f, 0f), p.transform.position));
		// Runs on another thread with a 10 s limit, so an endless loop fails the test instead of
		// blocking the run.
		Assert.True(System.Threading.Tasks.Task.Run(() => { steam.gameObject.SetActive(true); Frames(2); }).Wait(10000)); // it starts, and does not hang
		Assert.NotEmpty(steam.particles);
		Assert.All(GameObject.Find("Group").GetComponent<SpriteGroupFX>().spriteRenderers, r => Assert.Equal(0.5f, r.color.a));

		var lily = GameObject.Find("Lily").transform;
		Frames(120);
		Assert.InRange(Vector3.Distance(lily.position, new Vector3(6f, -1f, 0f)), 0.001f, 0.2f);

		var tree = GameObject.Find("Tree").GetComponent<SpriteRenderer>();
		WalkTo(new Vector2(-3.5f, 1.5f)); // behind the tree
		Frames(20);
		Assert.Equal(0.25f, tree.color.a, 3);
		var lanternTurn = GameObject.Find("Lantern").transform;
		Hold("Horizontal", 1f, 40); // out from behind it, into the lantern
		Assert.NotEqual(0f, lanternTurn.localEulerAngles.z);
		Frames(20);
		Assert.Equal(1f, tree.color.a, 3);
	}
}
