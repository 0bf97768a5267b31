// Stand-in for Unity's player loop (stand-in only: Engine.Step/Reset), with Time and Application.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;
		public static int frameCount { get; private set; }
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<GameObject> pending = new List<GameObject>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static bool inFrame;
		internal static int building;
		public static event Action OnReset;

		// Runs one frame of 1/60 s (scaled by Time.timeScale).
		public static void Step()
		{
			frameCount++;
			// Every frame advances by exactly FrameTime times timeScale, whereas Unity measures
			// deltaTime from the real time elapsed, so code here always sees a steady 60 frames
			// per second.
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.unscaledTime += FrameTime;
			Input.NextFrame();
			inFrame = true;
			try
			{
				Flush();
				foreach (var b in Live()) if (!b.started && b.isActiveAndEnabled) { b.started = true; Send(b, "Start"); }
				// FixedUpdate and the physics step run once per frame with this frame's deltaTime,
				// and not at all while timeScale is 0; Unity runs them on a separate fixed
				// timestep (fixedDeltaTime), zero or more times per rendered frame.
				if (Time.deltaTime > 0f)
				{
					Broadcast("FixedUpdate");
					Physics2D.Simulate(Time.deltaTime);
				}
				Broadcast("Update");
				foreach (var c in objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToArray())
					if (c is Animator a && a.enabled) a.Advance(Time.deltaTime);
					else if (c is AudioSource s && s.enabled) s.Advance(FrameTime);
				Broadcast("LateUpdate");
				while (destroyQueue.Count > 0) { var d = destroyQueue[0]; destroyQueue.RemoveAt(0); DestroyNow(d); }
			}
			finally { inFrame = false; }
			SceneManager.RunQueuedLoads();
		}
		public static void Step(int frames) { for (int i = 0; i < frames; i++) Step(); }

		// Drops every object, scene, registration and input state.
		public static void Reset()
		{
			foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
			objects.Clear(); behaviours.Clear(); pending.Clear(); destroyQueue.Clear();
			inFrame = false; building = 0; frameCount = 0;
			Time.Reset(); Input.Reset(); SceneManager.Reset(); Resources.Reset(); Physics2D.Reset();
			Application.Reset();
			EventSystems.EventSystem.current = null;
			OnReset?.Invoke();
		}

		// Marks a GameObject hierarchy as a prefab asset: never live, only a source for Instantiate.
		public static GameObject MakePrefab(GameObject go)
		{
			foreach (var g in Hierarchy(go)) { g.prefab = true; objects.Remove(g); pending.Remove(g); foreach (var c in g.components) if (c is MonoBehaviour m) behaviours.Remove(m); }
			return go;
		}

		static MonoBehaviour[] Live() => behaviours.Where(b => !b.destroyed).ToArray();
		static void Broadcast(string message)
		{
			foreach (var b in Live()) if (!b.destroyed && b.started && b.isActiveAndEnabled) Send(b, message);
		}

		internal static IEnumerable<GameObject> Hierarchy(GameObject go)
		{
			yield return go;
			foreach (var c in go.transform.children.ToArray()) foreach (var g in Hierarchy(c.gameObject)) yield return g;
		}

		static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			return methods[(type, name)] = m;
		}
		// Calls a message method by name (private ones on base classes included); false if there is none.
		internal static bool Send(MonoBehaviour b, string name, object arg = null)
		{
			var m = Method(b.GetType(), name);
			if (m == null) return false;
			try { m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			return true;
		}

		internal static void Register(GameObject go, Type[] types)
		{
			go.scene = SceneManager.target;
			go.transform = (Transform)Activator.CreateInstance(types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
			go.transform.gameObject = go;
			go.components.Add(go.transform);
			objects.Add(go);
			foreach (var t in types) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(go, t);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(go.transform is RectTransform)) ReplaceTransform(go);
				return go.transform;
			}
			if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.components.Any(x => !x.destroyed && type.IsInstanceOfType(x) && !destroyQueue.Contains(x))) return null; // one handed to Destroy is not counted
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = go;
			go.components.Add(c);
			if (c is MonoBehaviour m && !go.prefab) behaviours.Add(m);
			if (c is MonoBehaviour || c is AudioSource) Activate(go, false);
			return c;
		}
		static void ReplaceTransform(GameObject go)
		{
			var old = go.transform;
			var rt = new RectTransform { gameObject = go, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
			var p = old.parent;
			go.components[go.components.IndexOf(old)] = rt;
			go.transform = rt;
			if (p != null) p.children[p.children.IndexOf(old)] = rt;
			foreach (var c in old.children) { rt.children.Add(c); c.SetParentRaw(rt); }
			old.children.Clear();
			rt.SetParentRaw(p);
			old.destroyed = true;
		}

		// Awake/OnEnable for the active part of a hierarchy: now inside a frame, else deferred to the next Step (or to the end of a scene build).
		internal static void Activate(GameObject go, bool hierarchy = true)
		{
			if (go.prefab || go.destroyed || !go.activeInHierarchy) return;
			if (!inFrame || building > 0) { if (!pending.Contains(go)) pending.Add(go); return; }
			foreach (var g in hierarchy ? Hierarchy(go).ToArray() : new[] { go })
			{
				if (!g.activeInHierarchy) continue;
				foreach (var s in g.components.OfType<AudioSource>()) if (!s.awoken) { s.awoken = true; if (s.playOnAwake && s.enabled) s.Play(); }
				foreach (var m in g.components.OfType<MonoBehaviour>().ToArray())
				{
					if (m.destroyed || !g.activeInHierarchy) continue;
					if (!m.awoken) { m.awoken = true; Send(m, "Awake"); }
					if (m._enabled && !m.onEnabled && !m.destroyed && g.activeInHierarchy) { m.onEnabled = true; Send(m, "OnEnable"); }
				}
			}
		}
		internal static void Flush()
		{
			bool was = inFrame; int b = building;
			inFrame = true; building = 0;
			try { while (pending.Count > 0) { var go = pending[0]; pending.RemoveAt(0); Activate(go); } }
			finally { inFrame = was; building = b; }
		}
		static void Deactivate(GameObject go)
		{
			foreach (var g in Hierarchy(go).ToArray())
				foreach (var m in g.components.OfType<MonoBehaviour>().ToArray())
					if (m.onEnabled) { m.onEnabled = false; Send(m, "OnDisable"); }
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.active == value) return;
			bool was = go.activeInHierarchy;
			go.active = value;
			if (was && !go.activeInHierarchy) Deactivate(go);
			else if (!was && go.activeInHierarchy) Activate(go);
		}
		internal static void Reparented(Transform t, bool wasActive)
		{
			bool now = t.gameObject.activeInHierarchy;
			if (wasActive && !now) Deactivate(t.gameObject);
			else if (!wasActive && now) Activate(t.gameObject);
		}
		internal static void SetEnabled(Behaviour b, bool value)
		{
			if (b._enabled == value) return;
			b._enabled = value;
			if (!(b is MonoBehaviour m) || !m.awoken || !m.gameObject.activeInHierarchy) return;
			if (value && !m.onEnabled) { m.onEnabled = true; Send(m, "OnEnable"); }
			else if (!value && m.onEnabled) { m.onEnabled = false; Send(m, "OnDisable"); }
		}

		internal static void KeepOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.scene = SceneManager.dontDestroyOnLoad;
		}

		// In a frame Destroy takes effect at its end; outside one, at once.
		internal static void Destroy(Object obj)
		{
			if (inFrame) destroyQueue.Add(obj);
			else DestroyNow(obj);
		}
		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (obj is GameObject go)
			{
				var all = Hierarchy(go).ToArray();
				Deactivate(go);
				foreach (var g in all) foreach (var m in g.components.OfType<MonoBehaviour>().ToArray()) if (m.awoken) Send(m, "OnDestroy");
				go.transform.parent?.children.Remove(go.transform);
				foreach (var g in all)
				{
					g.destroyed = true; objects.Remove(g); pending.Remove(g);
					foreach (var c in g.components) { c.destroyed = true; if (c is MonoBehaviour m) behaviours.Remove(m); }
				}
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour m)
				{
					if (m.onEnabled) { m.onEnabled = false; Send(m, "OnDisable"); }
					if (m.awoken) Send(m, "OnDestroy");
					behaviours.Remove(m);
				}
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else if (!(obj is Component)) obj.destroyed = true;
		}

		internal static IEnumerable<Component> Find(Type type) =>
			objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c));
		internal static GameObject FindGameObject(string name)
		{
			if (name.Contains('/'))
			{
				var parts = name.TrimStart('/').Split('/', 2);
				foreach (var g in objects) if (!g.destroyed && g.transform.parent == null && g.name == parts[0])
					{ var t = parts.Length > 1 ? g.transform.Find(parts[1]) : g.transform; if (t != null && t.gameObject.activeInHierarchy) return t.gameObject; }
				return null;
			}
			return objects.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);
		}

		// Instantiate: clones a hierarchy (serialized fields copied, references inside it pointed at the clones).
		internal static Object Clone(Object original)
		{
			if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
			var go = original as GameObject ?? (original as Component)?.gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (go == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var root = CloneShape(go, map);
			foreach (var pair in map.ToArray()) if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
			root.name = go.name + "(Clone)";
			root.transform.localPosition = go.transform.localPosition;
			root.transform.localRotation = go.transform.localRotation;
			root.transform.localScale = go.transform.localScale;
			foreach (var g in Hierarchy(root)) foreach (var m in g.components.OfType<MonoBehaviour>()) behaviours.Add(m);
			Activate(root);
			return (Object)map[original];
		}
		static GameObject CloneShape(GameObject src, Dictionary<object, object> map)
		{
			var g = new GameObject { name = src.name, tag = src.tag, layer = src.layer, active = src.active };
			g.components.Clear();
			map[src] = g;
			foreach (var c in src.components)
			{
				var k = (Component)Activator.CreateInstance(c.GetType(), true);
				k.gameObject = g;
				g.components.Add(k);
				if (k is Transform t) g.transform = t;
				map[c] = k;
			}
			foreach (var child in src.transform.children)
			{
				var cg = CloneShape(child.gameObject, map);
				g.transform.children.Add(cg.transform);
				cg.transform.SetParentRaw(g.transform);
			}
			return g;
		}
		static readonly Assembly stubs = typeof(Engine).Assembly;
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (t.Assembly != stubs && ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || !Serializable(f.FieldType))) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
				}
		}
		// The field types Unity serializes: the others keep the clone's own initial value.
		static bool Serializable(Type t) => t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
			|| (t.IsArray && t.GetArrayRank() == 1 && Serializable(t.GetElementType()))
			|| (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]))
			|| (t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t));
		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var type = v.GetType();
			if (type.IsValueType)
			{
				// a serializable struct is a fresh box here: the references inside it are pointed at the clones too
				if (!type.IsPrimitive && type.IsDefined(typeof(SerializableAttribute), false)) CopyFields(v, v, map);
				return v;
			}
			if (depth > 8) return null;
			if (v is Array a)
			{
				var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return r;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (System.Collections.IList)Activator.CreateInstance(type);
				foreach (var e in (System.Collections.IList)v) list.Add(CopyValue(e, map, depth + 1));
				return list;
			}
			if (!type.IsDefined(typeof(SerializableAttribute), false) || typeof(Delegate).IsAssignableFrom(type) || type.IsGenericType) return v;
			var copy = Activator.CreateInstance(type, true);
			CopyFields(v, copy, map);
			return copy;
		}
	}

	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static int frameCount => Engine.frameCount;
		internal static void Reset() { timeScale = 1f; deltaTime = 0f; time = 0f; unscaledTime = 0f; }
	}

	public static class Application
	{
		/// <summary>
		/// Unity builds this path per platform from the project's company and product names and
		/// offers no setter; here it comes from an environment variable, or else a folder under the
		/// system temp path.
		/// </summary>
		static string dataPath = Environment.GetEnvironmentVariable("TWS_DATA_PATH") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tws-data");
		// A folder that exists, as in Unity; settable by tests (stand-in only).
		public static string persistentDataPath { get { System.IO.Directory.CreateDirectory(dataPath); return dataPath; } set => dataPath = value; }
		// Stand-in only: true once the game called Quit.
		public static bool quitRequested { get; private set; }
		/// <summary>
		/// Only sets a flag and the program keeps running; Unity's Quit ends the running player
		/// (and is ignored in the Editor).
		/// </summary>
		public static void Quit() => quitRequested = true;
		internal static void Reset() => quitRequested = false;
	}
}
