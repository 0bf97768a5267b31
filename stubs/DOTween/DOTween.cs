// Stand-in for DOTween (DG.Tweening): tweens and sequences that a hidden DontDestroyOnLoad component advances each frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
	// Options of the Quaternion plugin: a rotation tween's mode.
	public struct QuaternionOptions { public RotateMode rotateMode; }
}

namespace DG.Tweening
{
	public delegate void TweenCallback();
	// Unset stands for DOTween's default ease, OutQuad.
	public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InCubic, OutCubic, InOutCubic, InBack, OutBack, OutBounce }
	public enum LoopType { Restart, Yoyo, Incremental }
	/// <summary>
	/// DOTween also has FastBeyond360 and WorldAxisAdd; this stub has only these two modes.
	/// </summary>
	public enum RotateMode { Fast, LocalAxisAdd }

	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();
		static Updater updater;

		static DOTween() { Engine.OnReset += () => { foreach (var t in tweens) t.Despawn(); tweens.Clear(); updater = null; }; }

		public static Sequence Sequence() => new Sequence();
		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) => Make(getter, setter, endValue, duration, (s, e, k) => s + (e - s) * k);
		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) => Make(getter, setter, endValue, duration, (s, e, k) => (int)Math.Round(s + (e - s) * k));
		public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) => Make(getter, setter, endValue, duration, (s, e, k) => s + (e - s) * k);
		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) => Make(getter, setter, endValue, duration, (s, e, k) => s + (e - s) * k);
		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) => Make(getter, setter, endValue, duration, (s, e, k) => s + (e - s) * k);
		public static Tweener To(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration) => Rotate(getter, setter, endValue, duration, new Plugins.Options.QuaternionOptions());

		// The start value is read when the tween starts; k is the eased progress (plus completed loops when Incremental).
		static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp)
			=> new Tweener(duration, () => { T s = getter(); return k => setter(k == 1f ? end : lerp(s, end, k)); });

		internal static Tweener Rotate(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 end, float duration, Plugins.Options.QuaternionOptions options)
			=> new Tweener(duration, () =>
			{
				Quaternion q = getter();
				if (options.rotateMode == RotateMode.LocalAxisAdd) return k => setter(q * Quaternion.Euler(end * k));
				Vector3 s = q.eulerAngles, d = end - s;
				d = new Vector3(Wrap(d.x), Wrap(d.y), Wrap(d.z));
				return k => setter(Quaternion.Euler(k == 1f ? end : s + d * k));
			});

		static float Wrap(float a) { a %= 360f; return a > 180f ? a - 360f : a < -180f ? a + 360f : a; }

		internal static void Add(Tween t)
		{
			if (updater == null)
			{
				var go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				updater = go.AddComponent<Updater>();
			}
			tweens.Add(t);
		}

		internal static void Update(float dt)
		{
			foreach (var t in tweens.ToArray()) if (t.active && t.parent == null) t.Tick(dt);
			tweens.RemoveAll(t => !t.active || t.parent != null);
		}

		internal static float Evaluate(Ease ease, float x)
		{
			if (x >= 1f) return 1f;
			if (x <= 0f) return 0f;
			const float s = 1.70158f;
			switch (ease)
			{
				case Ease.Linear: return x;
				case Ease.InSine: return 1f - (float)Math.Cos(x * Math.PI / 2);
				case Ease.OutSine: return (float)Math.Sin(x * Math.PI / 2);
				case Ease.InOutSine: return 0.5f * (1f - (float)Math.Cos(x * Math.PI));
				case Ease.InCubic: return x * x * x;
				case Ease.OutCubic: x -= 1f; return x * x * x + 1f;
				case Ease.InOutCubic: if (x < 0.5f) return 4f * x * x * x; x -= 1f; return 4f * x * x * x + 1f;
				case Ease.InBack: return x * x * ((s + 1f) * x - s);
				case Ease.OutBack: x -= 1f; return x * x * ((s + 1f) * x + s) + 1f;
				case Ease.OutBounce:
					if (x < 1f / 2.75f) return 7.5625f * x * x;
					if (x < 2f / 2.75f) { x -= 1.5f / 2.75f; return 7.5625f * x * x + 0.75f; }
					if (x < 2.5f / 2.75f) { x -= 2.25f / 2.75f; return 7.5625f * x * x + 0.9375f; }
					x -= 2.625f / 2.75f; return 7.5625f * x * x + 0.984375f;
				default: return -x * (x - 2f);
			}
		}

		sealed class Updater : MonoBehaviour
		{
			void Update() => DOTween.Update(Time.deltaTime);
		}
	}

	public abstract class Tween
	{
		public float timeScale = 1f;
		internal float duration, delay;
		internal double elapsedDelay, fullPos;
		internal int loops = 1, cycle = -1;
		internal LoopType loopType;
		internal Ease ease;
		internal bool active = true, playing = true, started, complete, autoKill = true;
		internal Sequence parent;
		internal TweenCallback onComplete, onStepComplete;

		internal Tween() => DOTween.Add(this);

		internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;
		internal virtual bool TargetDead => false;
		internal abstract void Startup();
		// Shows local time b of loop c, coming from local time a (negative infinity: the loop has just begun).
		internal abstract void Apply(int c, float a, float b, bool fire);
		internal virtual void Rewind() { }

		internal void Tick(float dt)
		{
			if (!playing) return;
			if (TargetDead) { Despawn(); return; }
			dt *= timeScale;
			if (dt == 0f) return;
			double to = fullPos + dt;
			if (elapsedDelay < delay)
			{
				elapsedDelay += dt;
				if (elapsedDelay < delay) return;
				to = fullPos + elapsedDelay - delay;
				elapsedDelay = delay;
			}
			GotoPos(to, true);
			if (complete && autoKill) Despawn();
		}

		// Moves to `to` (time into the loops, delay excluded, in double so that frame times add up exactly); `fire`: whether sequence callbacks fire on the way.
		internal void GotoPos(double to, bool fire)
		{
			if (!started) { started = true; Startup(); }
			float full = FullDuration;
			if (!(to > 0.0) || double.IsPositiveInfinity(to)) to = 0.0;
			else if (to > full) to = full;
			int last = loops < 0 ? int.MaxValue : Math.Max(loops, 1) - 1;
			Func<double, int> loopAt = p => duration <= 0f ? 0 : (int)Math.Min(p / duration, last);
			double from = fullPos;
			fullPos = to;
			if (to < from)
			{
				complete = false;
				cycle = loopAt(to);
				Apply(cycle, (float)(from - cycle * duration), (float)(to - cycle * duration), fire);
				return;
			}
			if (complete) return;
			int c0 = loopAt(from), c1 = loopAt(to);
			for (int c = c0; c <= c1; c++)
			{
				float a = (float)(from - c * duration);
				if (c != cycle)
				{
					if (cycle >= 0 && loopType != LoopType.Yoyo) Rewind();
					cycle = c;
					a = loopType == LoopType.Yoyo && c > 0 ? 0f : float.NegativeInfinity;
				}
				float b = c == c1 ? (float)(to - c * duration) : duration;
				Apply(c, a, b, fire);
				if (!active) return;
				if (b >= duration && (c < c1 || to >= full))
				{
					onStepComplete?.Invoke();
					if (!active) return;
				}
			}
			if (to >= full)
			{
				complete = true;
				playing = false;
				onComplete?.Invoke();
			}
		}

		internal virtual void Despawn() { active = playing = false; }

		public void Kill(bool complete = false)
		{
			if (!active || parent != null) return;
			if (complete) Complete();
			Despawn();
		}

		public void Complete() => Complete(false);
		public void Complete(bool withCallbacks)
		{
			if (!active || parent != null || loops < 0) return;
			elapsedDelay = delay;
			GotoPos(FullDuration, withCallbacks);
			if (autoKill) Despawn();
		}

		public void Goto(float to, bool andPlay = false)
		{
			if (!active || parent != null) return;
			elapsedDelay = delay;
			GotoPos(to, false);
			playing = andPlay && !complete;
			if (complete && autoKill) Despawn();
		}

		public float Duration(bool includeLoops = true) => includeLoops ? FullDuration : duration;
		public float Elapsed(bool includeLoops = true) => (float)(includeLoops ? fullPos : fullPos - Math.Max(cycle, 0) * duration);
		public bool IsActive() => active;
		public bool IsPlaying() => active && playing;
	}

	public sealed class Tweener : Tween
	{
		internal UnityEngine.Object target;
		readonly Func<Action<float>> startup;
		Action<float> apply;

		internal Tweener(float duration, Func<Action<float>> startup) { this.duration = duration; this.startup = startup; }

		internal override bool TargetDead => target is UnityEngine.Object o && o == null;
		internal override void Startup() { if (!TargetDead) apply = startup(); }

		internal override void Apply(int c, float a, float b, bool fire)
		{
			if (apply == null || TargetDead) return;
			float p = loopType == LoopType.Yoyo && c % 2 == 1 ? duration - b : b;
			float k = duration > 0f ? DOTween.Evaluate(ease, p / duration) : 1f;
			apply(loopType == LoopType.Incremental ? c + k : k);
		}
	}

	public sealed class Sequence : Tween
	{
		readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();

		internal Sequence() { }

		public Sequence Append(Tween t) => Insert(duration, t);
		public Sequence Insert(float atPosition, Tween t)
		{
			t.parent = this;
			t.delay = 0f;
			t.elapsedDelay = 0.0;
			t.autoKill = false;
			if (t.loops < 0) t.loops = 1;
			return Add(atPosition, t, null, atPosition + t.FullDuration);
		}
		public Sequence InsertCallback(float atPosition, TweenCallback callback) => Add(atPosition, null, callback, atPosition);

		Sequence Add(float at, Tween t, TweenCallback callback, float end)
		{
			duration = Math.Max(duration, end);
			int i = items.Count;
			while (i > 0 && items[i - 1].at > at) i--;
			items.Insert(i, (at, t, callback));
			return this;
		}

		internal override void Startup() { }

		internal override void Apply(int c, float a, float b, bool fire)
		{
			if (loopType == LoopType.Yoyo && c % 2 == 1) { a = duration - a; b = duration - b; }
			if (b >= a)
			{
				for (int i = 0; i < items.Count && active; i++)
				{
					var (at, t, callback) = items[i];
					if (at > b) break;
					if (t != null) { if (at + t.FullDuration > a) t.GotoPos(b - at, fire); }
					else if (fire && at > a) callback();
				}
			}
			else
			{
				for (int i = items.Count - 1; i >= 0 && active; i--)
				{
					var (at, t, callback) = items[i];
					if (at > a) continue;
					if (t != null) { if (at + t.FullDuration >= b) t.GotoPos(b - at, fire); }
					else if (fire && at >= b && at < a) callback();
				}
			}
		}

		internal override void Rewind()
		{
			for (int i = items.Count - 1; i >= 0; i--) if (items[i].tween != null && items[i].tween.started) items[i].tween.GotoPos(0f, false);
		}

		internal override void Despawn()
		{
			base.Despawn();
			foreach (var item in items) item.tween?.Despawn();
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
	}

	public static class TweenExtensions
	{
		public static T Play<T>(this T t) where T : Tween { if (t.active && !t.complete) t.playing = true; return t; }
	}
}
