/*
 * Boots the example game through the shared play harness and checks five things: the title screen,
 * the console-driven entry point, starting a new game, continuing from a save, and leaving to the
 * title and quitting. Each test begins with Boot or Program.Main. It then feeds button presses and
 * axis holds. Finally it asserts on the active scene, on Game.Session state and on which looping
 * clip the camera plays.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Boot (and the example's typed input), new game, continue, exit to the title and quit: the example's scenes driven by simulated input.
public class StartTests : Play
{
	/// <summary>
	/// Name of the first looping clip that is playing on the game camera's audio sources, or null
	/// when none is. The loop check leaves out one-shot sounds, so only background music is
	/// compared.
	/// </summary>
	static string Music() => Game.Session.gameCamera.GetComponents<AudioSource>().Where(s => s.isPlaying && s.loop).Select(s => s.clip.name).FirstOrDefault();

	[Fact]
	public void BootShowsTheTitleWithMusicAndCredits()
	{
		Boot();

		Assert.Equal(Scenes.TITLE, SceneManager.GetActiveScene().name);
		Assert.NotNull(Game.Session.titleCanvas);
		Assert.Equal("title_theme", Music());
		Assert.EndsWith("\nPress <color=#387C9DFF><color=#2A4340FF>Z</color></color> to begin", Game.Session.titleCanvas.credits.text);
		Assert.Null(Object.FindObjectOfType<InitScene>());
		Assert.False(Game.Session.gameplayInited);
	}

	[Fact]
	public void TheStartTakesTypedInputAndPassesOverWhatItCannotRead()
	{
		// The console streams are swapped for the run and restored in finally, so a failing Main
		// cannot leave later tests reading the scripted input or writing into this buffer.
		TextReader stdin = System.Console.In;
		TextWriter stdout = System.Console.Out;
		var output = new StringWriter();
		// The script mixes readable and unreadable lines. Main must still reach quit and return 0,
		// and its printed log must show the menu selection moved to OPTIONS.
		System.Console.SetIn(new StringReader("wait soon\nhold Vertical down\nhold Vertical -1\nquit\n"));
		System.Console.SetOut(output);
		try { Assert.Equal(0, Program.Main(new string[0])); }
		finally { System.Console.SetIn(stdin); System.Console.SetOut(stdout); }

		Assert.Contains("selected: OPTIONS", output.ToString());
	}

	[Fact]
	public void NewGameStandsThePlayerInTheWorldWithTheClockRunning()
	{
		Boot();
		Press("UiInteract", 240);

		Assert.Equal(Scenes.WORLD, SceneManager.GetActiveScene().name);
		Assert.True(Game.Session.gameplayInited);
		Assert.NotNull(Game.Session.World.current);
		Assert.Equal(Scenes.WORLD, Game.Session.World.GetCurrentSceneName());
		Assert.Equal(new Vector3(-3.5f, -0.5f, 0f), Game.Session.playerAvatar.transform.position);
		Assert.True(Game.Persistence.ActiveSaveFile().started);
		Assert.Equal("lobby_day", Music());

		// Stepping 60 after the start must add exactly 4 to the clock, which shows the clock is
		// running at that fixed rate.
		int minutes = Game.Session.Player.clockMinutesElapsed;
		Engine.Step(60);
		Assert.Equal(minutes + 4, Game.Session.Player.clockMinutesElapsed);
	}

	[Fact]
	public void ContinueLoadsTheSavedGame()
	{
		Boot();
		Press("UiInteract", 240);
		// The route relies on the example world's layout: east and south to the apple, then back
		// west and north to the save point.
		Hold("Horizontal", 1f, 130);
		Hold("Vertical", -1f, 30);
		Press("Interact", 60); // pick up the apple
		Hold("Horizontal", -1f, 130);
		Hold("Vertical", 1f, 30);
		Press("Interact", 60); // save at the save point
		// Minutes at the moment of saving. After reloading, the clock may only be equal or later,
		// because the loading frames can advance it.
		int savedMinutes = Game.Persistence.ActiveSaveFile().clockMinutesElapsed;

		// A second Boot with a save present must preselect CONTINUE on the title.
		Boot();
		Assert.Equal("CONTINUE", Game.Session.eventSystem.currentSelectedGameObject.name);
		Press("UiInteract", 240);

		Assert.Equal(Scenes.WORLD, SceneManager.GetActiveScene().name);
		Assert.Equal(1, Game.Session.Player.GetInventoryItemCount(Scenes.apple));
		Assert.True(Game.Session.Player.clockMinutesElapsed >= savedMinutes);
		// The apple must stay gone after loading, so an item taken before saving is not placed
		// back in the world.
		Assert.Null(GameObject.Find("Apple"));
	}

	[Fact]
	public void ExitToTheTitleAfterAConfirmAndQuit()
	{
		Boot();
		Press("UiInteract", 240);
		Press("Start", 60);
		Press("UiAltInteract", 60);
		// Moves the confirm dialog's choice left before accepting. The checks below then show that
		// gameplay was torn down and that a single GameHook remains.
		Hold("Horizontal", -1f);
		Press("UiInteract", 200);

		Assert.Equal(Scenes.TITLE, SceneManager.GetActiveScene().name);
		Assert.False(Game.Session.gameplayInited);
		Assert.Equal("title_theme", Music());
		Assert.Single(Object.FindObjectsOfType<GameHook>());

		// Two steps down from the title's default selection reach QUIT.
		Hold("Vertical", -1f);
		Hold("Vertical", -1f);
		Assert.Equal("QUIT", Game.Session.eventSystem.currentSelectedGameObject.name);
		Press("UiInteract");
		Assert.True(Application.quitRequested);
	}
}
