// The start: a console program that plays Unity's part. It loads the boot scene, runs the frame loop,
// takes typed input from standard input and prints what a player would see.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the game from the console: Main starts the scenes and reads commands, Set turns a
/// command's name into input state, Run steps the engine frame by frame, and View prints what
/// changed on screen.
/// </summary>
public static class Program
{
	/// <summary>
	/// Printed once after the boot frames, and again whenever a command word is unknown or its
	/// number fails to parse.
	/// </summary>
	const string HELP = "commands: press NAME | hold NAME [value] | release NAME | wait [frames] | look | quit\n" +
		"  NAME: an action (UiInteract UiCancel UiAltInteract UiStart UiSelect UiMenu Interact AltInteract Menu Select Start), an axis (Horizontal Vertical) or a KeyCode";

	/// <summary>
	/// Runs 120 frames before the first look, so the boot scene's InitScene has had frames to load
	/// the title. Commands are then read until standard input ends, when ReadLine returns null and
	/// Main returns 0.
	/// </summary>
	public static int Main(string[] args)
	{
		var view = new View();
		Scenes.Start();
		Run(120);
		Console.WriteLine(HELP);
		view.Print(true);

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// Runs of spaces and tabs count as one separator, so a blank or all-space line gives
			// no words and is skipped.
			string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			string name = words.Length > 1 ? words[1] : null;
			switch (words[0].ToLowerInvariant())
			{
				case "quit": case "exit": return 0;
				case "look": view.Print(true); continue;
				case "wait":
					// A bare "wait" runs 60 frames. "wait abc" prints the help and runs none. A
					// negative count also runs none, since Run's loop never starts.
					int frames = 60;
					if (words.Length > 1 && !int.TryParse(words[1], out frames)) { Console.WriteLine(HELP); continue; }
					Run(frames);
					break;
				case "press":
					if (name == null) break;
					// A press spans two frames, one held and one released, so the game sees the
					// button go down and come up in separate frames.
					Set(name, true, 1f); Run(1);
					Set(name, false, 0f); Run(1);
					break;
				case "hold":
					if (name == null) break;
					float value = 1f;
					// Parsed with the invariant culture, so "0.5" reads as a half on any system
					// locale. Without a value the hold is 1.
					if (words.Length > 2 && !float.TryParse(words[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)) { Console.WriteLine(HELP); continue; }
					Set(name, true, value); Run(1);
					break;
				case "release":
					if (name == null) break;
					Set(name, false, 0f); Run(1);
					break;
				default: Console.WriteLine(HELP); continue;
			}
			// Prints only what changed since the last print, so each command shows its effect
			// rather than the whole screen.
			view.Print(false);
			// Checked only after a command's frames have run, so a quit shows up at the end of the
			// command that caused it.
			if (Application.quitRequested) { Console.WriteLine("(the game quit)"); return 0; }
		}
		return 0;
	}

	/// <summary>
	/// Names in AXES go to Input.SetAxis. Names in ACTIONS, and names that are not a KeyCode, go to
	/// Input.SetButton.
	/// </summary>
	static readonly string[] AXES = { "Horizontal", "Vertical", "UiHorizontal", "UiVertical" };
	static readonly string[] ACTIONS = { "UiInteract", "UiCancel", "UiAltInteract", "UiStart", "UiSelect", "UiMenu", "Interact", "AltInteract", "Menu", "Select", "Start" };

	// An axis name sets the axis, an action name the button (Rewired's actions read these), a KeyCode name the key.
	static void Set(string name, bool held, float value)
	{
		// ACTIONS is tested before the KeyCode parse, so an action name always reaches SetButton
		// even if Enum.TryParse would accept it. The parse ignores case. A name that starts with a
		// digit is kept from the parse, because Enum.TryParse accepts numeric strings such as "5".
		// Releasing passes held false, which sets an axis back to 0.
		if (AXES.Contains(name)) Input.SetAxis(name, held ? value : 0f);
		else if (!ACTIONS.Contains(name) && Enum.TryParse(name, true, out KeyCode key) && !char.IsDigit(name[0])) Input.SetKey(key, held);
		else Input.SetButton(name, held);
	}

	static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			// A throwing frame is reported with its frame number and the first stack line, and the
			// loop goes on to the next frame, so one error does not end the session.
			try { Engine.Step(); }
			catch (Exception e) { Console.WriteLine("error in frame " + Engine.frameCount + ": " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace.Split('\n')[0]); }
		}
	}

	// What a player would see: the showing UI texts, the selected button, the music, the scene and player, and what was saved.
	class View
	{
		/// <summary>
		/// The lines printed last time, compared against to find new and gone lines.
		/// </summary>
		List<string> _last = new List<string>();
		/// <summary>
		/// Each one-shot source's clip and playback time at the last look, used to tell a new sound
		/// from one still playing.
		/// </summary>
		Dictionary<AudioSource, (AudioClip clip, float time)> _heard = new Dictionary<AudioSource, (AudioClip, float)>();
		/// <summary>
		/// Last write time of the save file that was already reported. It starts as
		/// default(DateTime), so the first save file found is reported.
		/// </summary>
		DateTime _saved;

		public void Print(bool all)
		{
			var lines = Lines();
			var sounds = Sounds();
			// Sounds are printed on every look, including "look", because they come from Sounds'
			// own per-source state rather than from _last.
			if (sounds.Count > 0) Console.WriteLine("  sound: " + string.Join(", ", sounds));
			foreach (var l in lines) if (all || !_last.Contains(l)) Console.WriteLine("  " + l);
			// Player lines are not echoed as gone, since every move replaces the player line with
			// a new one.
			if (!all) foreach (var l in _last) if (!lines.Contains(l) && !l.StartsWith("player:")) Console.WriteLine("  (gone) " + l);
			_last = lines;
			PrintSave();
			Console.WriteLine("[frame " + Engine.frameCount + "]");
		}

		static List<string> Lines()
		{
			var lines = new List<string>();
			lines.Add("scene: " + SceneManager.GetActiveScene().name);
			foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
			{
				// Rich-text tags are stripped and line breaks joined, so "<b>YES</b>\nNO" becomes
				// "YES / NO".
				string s = Regex.Replace(text.text ?? "", "<[^>]*>", "").Replace("\n", " / ").Trim();
				var button = text.GetComponentInParent<Selectable>();
				// A text inside a Selectable that is not interactable is marked "(disabled)".
				if (s.Length > 0 && Visible(text)) lines.Add("text: " + s + (button != null && !button.interactable ? " (disabled)" : ""));
			}
			var session = Game.Session;
			// Before the session exists, only the scene name and the texts are listed.
			if (session == null) return lines;
			if (session.eventSystem != null && session.eventSystem.currentSelectedGameObject != null)
			{
				var selected = session.eventSystem.currentSelectedGameObject;
				var label = selected.GetComponentInChildren<Text>();
				// The button's label is added only when it says something other than the object's
				// name.
				lines.Add("selected: " + selected.name + (label != null && label.text != "" && label.text != selected.name ? " \"" + label.text + "\"" : ""));
			}
			if (session.gameCamera != null)
				foreach (var source in session.gameCamera.GetComponents<AudioSource>())
					if (source.isPlaying && source.loop && source.clip != null) lines.Add("music: " + source.clip.name + " (volume " + source.volume.ToString("0.0") + ")");
			if (session.gameplayInited && session.World != null && session.World.current != null && session.playerAvatar != null)
			{
				Vector3 p = session.playerAvatar.transform.position;
				lines.Add("player: " + session.World.GetCurrentSceneName() + " at (" + p.x.ToString("0.00") + ", " + p.y.ToString("0.00") + ") facing " + session.playerAvatar.character.horizontalDirection + "/" + session.playerAvatar.character.verticalDirection);
			}
			if (session.paused) lines.Add("(paused)");
			return lines;
		}

		// a text shows when it is active and neither it nor a canvas group above it is faded out
		static bool Visible(Text text)
		{
			// The text's own colour alpha is tested first, against the same 0.05 threshold used
			// below.
			if (!text.isActiveAndEnabled || text.color.a < 0.05f) return false;
			float alpha = 1f;
			for (var t = text.transform; t != null; t = t.parent)
				foreach (var group in t.GetComponents<CanvasGroup>()) alpha *= group.alpha;
			return alpha >= 0.05f;
		}

		List<string> Sounds()
		{
			var names = new List<string>();
			if (Game.Session == null || Game.Session.gameCamera == null) return names;
			// a sound is new when its source plays another clip, or the same one from an earlier time, than at the last look
			foreach (var source in Game.Session.gameCamera.GetComponents<AudioSource>())
			{
				// A stopped source is dropped from _heard, so playing the same clip again later
				// counts as a new sound.
				if (source.loop || source.clip == null || !source.isPlaying) { _heard.Remove(source); continue; }
				// A playback time lower than last time means the clip restarted. A clip at 0.3 s
				// at one look and at 0.1 s at the next is reported again.
				if (!_heard.TryGetValue(source, out var last) || last.clip != source.clip || source.time < last.time) names.Add(source.clip.name);
				_heard[source] = (source.clip, source.time);
			}
			return names;
		}

		void PrintSave()
		{
			string path = Path.Combine(Application.persistentDataPath, "TWSSaveData1.dat");
			// Nothing is printed unless the file's write time has changed since the last report
			// and the persistence data exists.
			if (!File.Exists(path) || File.GetLastWriteTimeUtc(path) == _saved || Game.Persistence == null || Game.Persistence.saveData == null) return;
			_saved = File.GetLastWriteTimeUtc(path);
			// The figures come from the in-memory save data, not from reading the file.
			var data = Game.Persistence.saveData;
			var file = Game.Persistence.ActiveSaveFile();
			string saved = "saved " + path + ": music " + data.musicVol.ToString("0.00") + ", sound " + data.soundVol.ToString("0.00");
			if (file != null)
			{
				saved += file.started ? ", game started" : ", no game started";
				if (file.started)
					saved += ", scene '" + file.saveScene + "', clock " + file.clockMinutesElapsed + " min, " + file.inventory.Count + " item slot(s), " + file.badges.Count + " badge(s)";
			}
			Console.WriteLine("  " + saved);
		}
	}
}
