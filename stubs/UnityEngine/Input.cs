// Stand-in for UnityEngine.Input (one simulated input state; stand-in only: SetButton/SetAxis/SetKey), KeyCode and Resources.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Only a few of Unity's keys exist in this stub, while Unity's KeyCode has many more.
	/// </summary>
	public enum KeyCode { None = 0, Alpha0 = 48, Alpha9 = 57, C = 99, E = 101, Q = 113, W = 119, X = 120, Z = 122, Keypad0 = 256, Keypad9 = 265 }

	public static class Input
	{
		static readonly HashSet<string> next = new HashSet<string>(), held = new HashSet<string>(), before = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		// Stand-in only: the state takes effect from the next Engine.Step.
		public static void SetButton(string name, bool down) { if (down) next.Add(name); else next.Remove(name); }
		public static void SetKey(KeyCode key, bool down) => SetButton("key:" + key, down);
		public static void SetAxis(string name, float value) => axes[name] = value;

		public static bool GetButtonDown(string name) => held.Contains(name) && !before.Contains(name);
		public static bool GetButtonUp(string name) => !held.Contains(name) && before.Contains(name);
		/// <summary>
		/// An axis that was never set gives 0 in this stub, unlike Unity, which throws for an axis
		/// not defined in its input settings.
		/// </summary>
		public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0f;
		public static bool GetKeyDown(KeyCode key) => GetButtonDown("key:" + key);
		public static bool anyKeyDown => held.Any(n => !before.Contains(n));

		internal static void NextFrame()
		{
			before.Clear(); before.UnionWith(held);
			held.Clear(); held.UnionWith(next);
		}
		internal static void Reset() { next.Clear(); held.Clear(); before.Clear(); axes.Clear(); }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		// Stand-in only: what Resources.Load(path) returns; a GameObject becomes a prefab.
		public static void Register(string path, Object asset)
		{
			if (asset is GameObject go) Engine.MakePrefab(go);
			assets[path] = asset;
		}
		public static Object Load(string path) => assets.TryGetValue(path, out var a) ? a : null;
		public static Object Load(string path, Type type) => Load(path) is Object a && type.IsInstanceOfType(a) ? a : null;
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		internal static void Reset() => assets.Clear();
	}
}
