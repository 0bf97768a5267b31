using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// J04 options, J06 save point, J07 debug profile, J08 walk, J09 interact: the example's scenes driven by simulated input.
public class PlayTests : Play
{
	static SaveData Saved => Game.Persistence.saveData;
	static string Selected() => Game.Session.eventSystem.currentSelectedGameObject.name;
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

		Hold("Horizontal", -1f, 40); // one step at once, repeats after half a second
		float music = Saved.musicVol;
		Assert.InRange(music, 0.5f, 0.98f);
		Assert.Equal(Mathf.RoundToInt(music * 100f) + "%", options.options[0].label.text);
		Assert.Equal(0.8f * music, Music("title_theme").volume, 3);

		Hold("Vertical", -1f);
		Hold("Vertical", -1f);
		Assert.Equal("Fullscreen", Selected());
		Hold("Horizontal", 1f);
		Assert.Equal(1, Saved.windowMode);
		Assert.True(Screen.fullScreen);
		Assert.Equal(1920, Screen.width);
		Assert.Equal("Max Resolution", options.options[3].label.text);
		Hold("Vertical", -1f);
		Hold("Horizontal", 1f); // locked while full screen
		Assert.Equal(0, Saved.resolutionIndex);
		Press("UiCancel", 60);
		Assert.False(options.isActive);

		// the file keeps them; in game Start opens the options
		NewGame();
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
		Hold("Horizontal", -1f);
		Assert.Equal(0, Saved.resolutionIndex);
		Hold("Horizontal", 1f);
		Assert.Equal(1, Saved.resolutionIndex);
		Assert.False(Screen.fullScreen);
		Assert.Equal(1080, Screen.height);
		Press("UiCancel", 60);
		Assert.False(Game.Session.gameCanvas.uiActive);
	}
}
