// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		[NonSerialized] internal bool destroyed;
		string _name = "";
		public virtual string name { get => _name; set => _name = value; }
		public int GetInstanceID() => id;
		/// <summary>
		/// Uses the short type name, so a GameObject prints as "X (GameObject)", whereas Unity
		/// prints the full name, "X (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() => name + " (" + GetType().Name + ")";
		static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static implicit operator bool(Object o) => !Dead(o);
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o == null ? Dead(this) : o is Object u && this == u;
		public override int GetHashCode() => id;

		/// <summary>
		/// Only the one-argument Instantiate exists in this stub; Unity also has overloads that
		/// take a position, a rotation and a parent.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);
		public static void Destroy(Object obj) => Engine.Destroy(obj);
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target) => Engine.KeepOnLoad(target);
		public static T FindObjectOfType<T>() where T : Object => Engine.Find(typeof(T)).Cast<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.Find(typeof(T)).Cast<T>().ToArray();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, prefab;
		internal Scene scene;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform { get; internal set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Engine.Register(this, components);
		}

		public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) => Engine.SetActive(this, value);
		public T AddComponent<T>() where T : Component => (T)Engine.AddComponent(this, typeof(T));
		public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
		internal Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).ToArray();
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T c) return c;
			return default;
		}
		IEnumerable<T> InChildren<T>(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			foreach (var c in GetComponents<T>()) yield return c;
			foreach (var child in transform.children.ToArray())
				foreach (var c in child.gameObject.InChildren<T>(includeInactive)) yield return c;
		}

		public void SendMessage(string methodName, object value)
		{
			foreach (var b in components.OfType<MonoBehaviour>().ToArray()) Engine.Send(b, methodName, value);
		}

		public static GameObject Find(string name) => Engine.FindGameObject(name);
	}

	public class Component : Object
	{
		[field: NonSerialized] public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled { get => _enabled; set => Engine.SetEnabled(this, value); }
		public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started, onEnabled;
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() => new T { name = typeof(T).Name };
	}
}
