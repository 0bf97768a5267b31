// Stand-in for UnityEngine's Animator (with stand-in-only clip events) and audio (AudioClip, AudioSource as a record of what plays).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		[Serializable] public class ClipEvent { public string state, method; public float time; public object arg; }
		public float speed = 1f;
		// Stand-in only: the events the controller's clips fire (asset data, set by scene builders).
		public List<ClipEvent> clipEvents = new List<ClipEvent>();
		[NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[NonSerialized] readonly List<(ClipEvent e, float left)> running = new List<(ClipEvent, float)>();

		// Stand-in only: when the state (or the trigger/bool leading to it) starts, method is sent to the GameObject after time seconds.
		public void AddClipEvent(string stateOrTrigger, float time, string method, object arg = null) =>
			clipEvents.Add(new ClipEvent { state = stateOrTrigger, time = time, method = method, arg = arg });
		// Stand-in only: the last state, trigger or bool that started.
		[field: NonSerialized] public string currentState { get; private set; }

		public void SetTrigger(string name) => Begin(name);
		public void ResetTrigger(string name) { }
		public void SetBool(string name, bool value) { bool was = bools.TryGetValue(name, out var v) && v; bools[name] = value; if (value && !was) Begin(name, false); }
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Begin(stateName);

		// a bool's transition leaves a running triggered clip to finish (its events still fire)
		void Begin(string name, bool interrupt = true)
		{
			currentState = name;
			if (interrupt) running.Clear();
			foreach (var e in clipEvents) if (e.state == name) running.Add((e, e.time));
		}
		internal void Advance(float dt)
		{
			if (running.Count == 0) return;
			var due = new List<ClipEvent>();
			for (int i = 0; i < running.Count; i++)
			{
				var r = running[i];
				r.left -= dt * speed;
				if (r.left <= 0f) { due.Add(r.e); running.RemoveAt(i--); }
				else running[i] = r;
			}
			foreach (var e in due) if (this && gameObject.activeInHierarchy) gameObject.SendMessage(e.method, e.arg);
		}
	}

	public class AudioClip : Object
	{
		// Stand-in data: the clip's length in seconds.
		public float length { get; set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, playOnAwake = true;
		[field: NonSerialized] public float time { get; set; }
		[field: NonSerialized] public bool isPlaying { get; private set; }
		[NonSerialized] bool paused;
		[NonSerialized] internal bool awoken;

		public void Play() { isPlaying = clip != null; paused = false; }
		public void Stop() { isPlaying = false; paused = false; time = 0f; }
		public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }
		public void UnPause() { if (paused) { isPlaying = true; paused = false; } }
		internal void Advance(float dt)
		{
			if (!isPlaying || clip == null) return;
			time += dt * Math.Abs(pitch);
			if (time < clip.length) return;
			if (loop && clip.length > 0f) time %= clip.length;
			else Stop();
		}
	}
}
