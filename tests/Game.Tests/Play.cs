using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// Plays the game as a player would: the engine starts clean with a new save folder, input goes in, frames run.
public abstract class Play : IDisposable
{
	/// <summary>
	/// a new folder per test object, so one test's save file never reaches another
	/// </summary>
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "tws-test-" + Guid.NewGuid().ToString("N"));

	protected Play()
	{
		Engine.Reset();
		// a previous test's world setup must not run in this one's world
		Scenes.worldExtras = null;
		Directory.CreateDirectory(dataPath);
		Application.persistentDataPath = dataPath;
	}

	public void Dispose()
	{
		Engine.Reset();
		// recursive, so the save file and anything else written here go with the folder
		Directory.Delete(dataPath, true);
	}

	protected string SaveFilePath => Path.Combine(dataPath, "TWSSaveData1.dat");

	// boots to the title screen (again, after a first boot: the save file stays)
	protected void Boot()
	{
		Engine.Reset();
		// set again after every Reset so saves land in this test's folder
		Application.persistentDataPath = dataPath;
		Scenes.Start();
		Frames(120);
	}

	// starts a new game from the title menu; extras are added to the world scene's objects
	protected void NewGame(Action<Transform> extras = null)
	{
		// set before Boot; the world scene built after the menu press adds these
		Scenes.worldExtras = extras;
		Boot();
		Press("UiInteract");
		Frames(300);
	}

	protected static void Frames(int count) { Engine.Step(count); }

	protected static void Press(string button, int after = 30)
	{
		// down for exactly one frame, then up, so it counts as a single press
		Input.SetButton(button, true);
		Frames(1);
		Input.SetButton(button, false);
		Frames(after);
	}

	protected static void Hold(string axis, float value, int frames = 1)
	{
		Input.SetAxis(axis, value);
		Frames(frames);
		Input.SetAxis(axis, 0f);
		Frames(1);
	}

	// walks the player with the axes until it stands within reach of the point
	protected static void WalkTo(Vector2 target, int maxFrames = 600)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			Vector2 delta = target - (Vector2)PlayerPosition;
			// stops within 0.1 of the target; the 0.05 dead zone per axis lets one axis rest while
			// the other still moves; after maxFrames it gives up without failing
			if (delta.magnitude < 0.1f) break;
			Input.SetAxis("Horizontal", Mathf.Abs(delta.x) > 0.05f ? System.Math.Sign(delta.x) : 0f);
			Input.SetAxis("Vertical", Mathf.Abs(delta.y) > 0.05f ? System.Math.Sign(delta.y) : 0f);
			Frames(1);
		}
		Input.SetAxis("Horizontal", 0f);
		Input.SetAxis("Vertical", 0f);
		Frames(2);
	}

	protected static string SceneName => SceneManager.GetActiveScene().name;
	protected static PlayerManager Player => Game.Session.Player;
	protected static Vector3 PlayerPosition => Game.Session.playerAvatar.transform.position;

	// the texts a player would see: active labels whose colour is not clear
	protected static string[] ShownTexts()
	{
		return UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Where(t => t.gameObject.activeInHierarchy && t.color.a > 0f && !string.IsNullOrEmpty(t.text)).Select(t => t.text).ToArray();
	}

	// a world object with a trigger the player can stand in, and its behaviours
	protected static GameObject Thing(string name, Transform parent, float x, float y, string interaction, params Type[] more)
	{
		var types = new List<Type> { typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(UniqueId), typeof(WorldObject) };
		types.AddRange(more);
		var go = Scenes.Obj(name, parent, types.ToArray());
		go.transform.position = new Vector3(x, y, 0f);
		go.GetComponent<CircleCollider2D>().isTrigger = true;
		go.GetComponent<CircleCollider2D>().radius = 0.6f;
		// built from the object's name, so names must differ within one world
		go.GetComponent<UniqueId>().uId = Scenes.WORLD + "/" + name;
		go.GetComponent<WorldObject>().interactionName = interaction;
		return go;
	}

	protected static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}
}
