using System;
using System.Linq;
using UnityEngine;
using Xunit;

// J14 clock and day/night, J15 scene build and ambience: the example's world scene with the objects added.
public class AmbienceTests : Play
{
	static string Music() => Game.Session.gameCamera.GetComponents<AudioSource>().Where(s => s.isPlaying && s.loop && s.volume > 0f).Select(s => s.clip.name).FirstOrDefault();

	static string Clock() => Game.Session.gameCanvas.clock.timeLabel.text;

	static string Time(int mins) { int h = mins % 1440 / 60; return (h % 12 == 0 ? 12 : h % 12) + ":" + (mins % 60).ToString("00") + (h < 12 ? " AM" : " PM"); }

	[Fact]
	public void TheClockRunsTintsLightsAndMusicFollowAndBedsAndSkiesSkipTime()
	{
		WorldLightFX lamp = null;
		MusicEmitter crickets = null;
		NewGame(objects =>
		{
			var boot = new GameConditionsActions();
			boot.actions.Add(new GameAction { type = GameActionType.SET_GLOBAL_FLAG, stringValue = "tutorial_complete", intValue = 1 });
			objects.parent.GetComponent<World>().conditionsActionsList.Add(boot);
			var bed = ItemTests.Thing("Bed", objects, 3f, 2f, "SLEEP", typeof(SleepBedWB)).GetComponent<SleepBedWB>();
			bed.msgQuestion = "Sleep until?";
			var lights = Scenes.Obj("Lights", objects, typeof(WorldLightDayTimerFX), typeof(WorldLightsFlickerFX));
			lamp = Scenes.Obj("Lamp", lights.transform, typeof(SpriteRenderer), typeof(WorldLightFX)).GetComponent<WorldLightFX>();
			lamp.GetComponent<SpriteRenderer>().color = new Color(1f, 0.9f, 0.5f, 0.8f);
			lamp.flickerAlpha = 0.1f;
			crickets = Scenes.Obj("Crickets", lights.transform, typeof(MusicEmitter)).GetComponent<MusicEmitter>();
			crickets.musicClip = new AudioClip { name = "crickets" };
			crickets.maxVolume = 1f; crickets.maxDistance = 100f; crickets.ignoreClock = true;
			var timer = lights.GetComponent<WorldLightDayTimerFX>();
			timer.worldLights = new[] { lamp };
			timer.particleEmitters = new ParticleEmitter2D[0];
			timer.fadePulseGroups = new FadePulseGroupFX[0];
			timer.musicEmitter = crickets;
			timer.onTimeMins = 1200; timer.offTimeMins = 360;
			var flicker = lights.GetComponent<WorldLightsFlickerFX>();
			flicker.worldLights = new[] { lamp };
			flicker.flickerDelay = 0.1f;

			ItemTests.Thing("Telescope", objects, 0f, 3f, "LOOK", typeof(SpecialUiWB)).GetComponent<SpecialUiWB>().specialUiPrefab = ItemTests.Special<UiNightSky>("NightSky", (sky, t) =>
			{
				sky.maskRect = Scenes.Ui<RectTransform>("Mask", t);
				sky.moon = Scenes.Img("Moon", sky.maskRect, Color.white);
				sky.stars = new[] { 21, 22 }.Select(h => Scenes.Img("Star" + h, sky.maskRect, Color.white)).ToArray();
				foreach (var star in sky.stars) Scenes.Img("Inner", star.transform, Color.white);
				sky.hourInfos = new[] { 21, 22 }.Select((h, i) => new UiNightSkyHourInfo { hour = h, moonSprite = new Sprite { name = "moon" + h }, star = sky.stars[i] }).ToArray();
			});
			ItemTests.Thing("Window", objects, -2f, 3f, "LOOK", typeof(SpecialUiWB)).GetComponent<SpecialUiWB>().specialUiPrefab = ItemTests.Special<UiEyeSky>("EyeSky", (sky, t) =>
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
		Assert.InRange(Player.clockMinutesElapsed, start + 3, start + 4);
		Assert.Equal(Time(Player.clockMinutesElapsed), Clock());
		Assert.InRange(start % 1440, 360, 479); // morning
		Assert.Equal(Color.white, Scenes.lobbyInfo.tintMaterial.GetColor("_Color"));
		Assert.Equal("lobby_day", Music());
		Assert.Equal(0f, lamp.spriteRenderer.color.a);
		Assert.Equal(0f, crickets.audioLink.audioSource.volume);

		ItemTests.Use(-2f, 3f, after: 90); // the eye sky: no skipping by day
		int mins = Player.clockMinutesElapsed;
		Press("UiAltInteract", 90);
		Assert.InRange(Player.clockMinutesElapsed - mins, 0, 8);
		Press("UiCancel", 60);

		ItemTests.Use(3f, 2f, after: 60); // sleep until night
		Assert.Contains("Sleep until?", ShownTexts());
		Press("UiInteract", 60);
		Assert.Contains("Night (9:00 pm)", ShownTexts());
		Hold("Vertical", -1f);
		Hold("Vertical", -1f);
		Press("UiInteract", 700);
		Assert.InRange(Player.clockMinutesElapsed, 1260, 1290);
		Assert.Equal(Time(Player.clockMinutesElapsed), Clock());
		Assert.Equal("DAY 1", Game.Session.gameCanvas.clock.dayLabel.text);
		Assert.Equal(Scenes.lobbyInfo.tintColorNight, Scenes.lobbyInfo.tintMaterial.GetColor("_Color"));
		Assert.Equal(Scenes.lobbyInfo.bgColorNight, Game.Session.gameCamera.camera.backgroundColor);
		Assert.Equal("lobby_night", Music());
		Assert.InRange(lamp.spriteRenderer.color.a, 0.7f, 0.9f);
		Assert.True(crickets.audioLink.audioSource.volume > 0f);

		ItemTests.Use(0f, 3f, after: 90); // the night sky skips an hour
		Assert.Equal("moon21", GameObject.Find("Moon").GetComponent<UnityEngine.UI.Image>().sprite.name);
		Press("UiAltInteract", 120);
		Assert.StartsWith("10:", Clock());
		Assert.Equal("moon22", GameObject.Find("Moon").GetComponent<UnityEngine.UI.Image>().sprite.name);
		Press("UiCancel", 60);
		Assert.Null(GameObject.Find("Moon"));
	}
}
