// Stand-in for UnityEngine.SceneManagement: scenes are builders registered by name (stand-in only: SceneManager.RegisterScene).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal int handle;
		public string name { get; internal set; }
		public bool isLoaded { get { int h = handle; return SceneManager.loaded.Any(s => s.handle == h); } }
		public GameObject[] GetRootGameObjects() { var me = this; return Engine.objects.Where(g => !g.destroyed && g.transform.parent == null && g.scene == me).ToArray(); }
		public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
		public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
		public override bool Equals(object o) => o is Scene s && s.handle == handle;
		public override int GetHashCode() => handle;
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<(string name, LoadSceneMode mode)> queued = new List<(string, LoadSceneMode)>();
		internal static readonly List<Scene> loaded = new List<Scene>();
		internal static Scene dontDestroyOnLoad = new Scene { handle = -1, name = "DontDestroyOnLoad" };
		static Scene active, building;
		static int nextHandle;
		static SceneManager() => Reset();
		// The scene that new GameObjects go to: the one being built, else the active one.
		internal static Scene target => building.handle != 0 ? building : active;

		// Stand-in only: the builder creates the scene's objects when the scene is loaded.
		public static void RegisterScene(string name, Action build) => builders[name] = build;

		public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static int sceneCount => loaded.Count;
		public static Scene GetActiveScene() => active;

		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			// An unregistered name throws here, unlike Unity, which logs an error and does not
			// throw.
			if (!builders.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' is not registered.");
			// Outside a frame the scene loads before this call returns, whereas Unity completes
			// LoadScene in the next frame.
			if (Engine.inFrame) queued.Add((sceneName, mode));
			else Load(sceneName, mode);
		}
		public static bool UnloadScene(Scene scene)
		{
			if (!scene.isLoaded) return false;
			foreach (var g in scene.GetRootGameObjects()) Engine.DestroyNow(g);
			loaded.RemoveAll(s => s.handle == scene.handle);
			if (active == scene) active = loaded.FirstOrDefault();
			return true;
		}

		internal static void RunQueuedLoads()
		{
			while (queued.Count > 0) { var q = queued[0]; queued.RemoveAt(0); Load(q.name, q.mode); }
		}
		static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (var s in loaded.ToArray()) UnloadScene(s);
			var scene = new Scene { handle = ++nextHandle, name = name };
			loaded.Add(scene);
			if (mode == LoadSceneMode.Single) active = scene;
			var outer = building;
			building = scene;
			Engine.building++;
			try { builders[name](); }
			finally { Engine.building--; building = outer; }
			if (Engine.building == 0) Engine.Flush();
			sceneLoaded?.Invoke(scene, mode);
		}

		internal static void Reset()
		{
			builders.Clear(); queued.Clear(); loaded.Clear();
			sceneLoaded = null;
			nextHandle = 0;
			building = default;
			active = new Scene { handle = ++nextHandle, name = "" };
			loaded.Add(active);
		}
	}
}
