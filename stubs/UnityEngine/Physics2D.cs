// Stand-in for Unity's 2D physics: colliders, Rigidbody2D moved by velocity, trigger enter/exit messages, overlap and linecast queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public RigidbodyConstraints2D constraints;
		/// <summary>
		/// mass, gravityScale, drag and angularDrag are only stored: Simulate moves a body by its
		/// velocity alone, with none of the gravity, drag or collision response that Unity applies.
		/// </summary>
		public float mass = 1f, gravityScale = 1f, drag, angularDrag = 0.05f;
		public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public Rigidbody2D attachedRigidbody
		{
			get { for (var t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody2D>(); if (r != null) return r; } return null; }
		}
		public Bounds bounds
		{
			get
			{
				var s = Shape();
				if (s.polys.Count == 0) return new Bounds(s.c, new Vector3(s.r * 2f, s.r * 2f, 0f));
				var pts = s.polys.SelectMany(p => p).ToArray();
				if (pts.Length == 0) return new Bounds(transform.position, Vector3.zero);
				Vector2 min = new Vector2(pts.Min(p => p.x), pts.Min(p => p.y)), max = new Vector2(pts.Max(p => p.x), pts.Max(p => p.y));
				return new Bounds((min + max) / 2f, max - min);
			}
		}
		public bool OverlapPoint(Vector2 point) => Physics2D.Inside(Shape(), point);
		internal abstract Physics2D.Geometry Shape();
		internal Vector2[] World(IEnumerable<Vector2> pts) => pts.Select(p => (Vector2)transform.TransformPoint(p + offset)).ToArray();
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override Physics2D.Geometry Shape()
		{
			var s = transform.lossyScale;
			return new Physics2D.Geometry { c = transform.TransformPoint(offset), r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)) };
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override Physics2D.Geometry Shape()
		{
			float x = size.x / 2f, y = size.y / 2f;
			var g = new Physics2D.Geometry { closed = true };
			g.polys.Add(World(new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) }));
			return g;
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		public List<Vector2[]> paths = new List<Vector2[]> { new Vector2[0] };
		public Vector2[] points { get => paths[0]; set => paths[0] = value; }
		public int pathCount { get => paths.Count; set { while (paths.Count < value) paths.Add(new Vector2[0]); if (paths.Count > value) paths.RemoveRange(value, paths.Count - value); } }
		public void SetPath(int index, Vector2[] points) { if (index >= pathCount) pathCount = index + 1; paths[index] = points; }
		internal override Physics2D.Geometry Shape()
		{
			var g = new Physics2D.Geometry { closed = true };
			foreach (var p in paths) if (p.Length > 0) g.polys.Add(World(p));
			return g;
		}
	}

	public class EdgeCollider2D : Collider2D
	{
		public Vector2[] points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
		internal override Physics2D.Geometry Shape()
		{
			var g = new Physics2D.Geometry();
			g.polys.Add(World(points));
			return g;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public float distance, fraction;
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		internal class Geometry
		{
			public Vector2 c; public float r; public bool closed;
			public List<Vector2[]> polys = new List<Vector2[]>();
			public IEnumerable<(Vector2, Vector2)> Segments()
			{
				foreach (var p in polys)
				{
					for (int i = 0; i + 1 < p.Length; i++) yield return (p[i], p[i + 1]);
					if (closed && p.Length > 2) yield return (p[p.Length - 1], p[0]);
				}
			}
		}

		static bool IsCircle(Geometry g) => g.polys.Count == 0;
		internal static bool Inside(Geometry g, Vector2 p)
		{
			if (IsCircle(g)) return (p - g.c).sqrMagnitude <= g.r * g.r;
			if (!g.closed) return false;
			bool inside = false;
			foreach (var (a, b) in g.Segments())
				if ((a.y > p.y) != (b.y > p.y) && p.x < a.x + (p.y - a.y) / (b.y - a.y) * (b.x - a.x)) inside = !inside;
			return inside;
		}
		static float SegmentDistance(Vector2 p, Vector2 a, Vector2 b)
		{
			Vector2 ab = b - a; float l = ab.sqrMagnitude;
			float t = l == 0f ? 0f : Mathf.Clamp01(Vector2.Dot(p - a, ab) / l);
			return (a + ab * t - p).magnitude;
		}
		// Fraction along a-b where it crosses c-d, or -1.
		static float Cross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
		{
			Vector2 r = b - a, s = d - c; float den = r.x * s.y - r.y * s.x;
			if (Math.Abs(den) < 1e-9f) return -1f;
			float t = ((c.x - a.x) * s.y - (c.y - a.y) * s.x) / den, u = ((c.x - a.x) * r.y - (c.y - a.y) * r.x) / den;
			return t >= 0f && t <= 1f && u >= 0f && u <= 1f ? t : -1f;
		}
		static bool Overlap(Geometry a, Geometry b)
		{
			if (IsCircle(a) && IsCircle(b)) return (a.c - b.c).magnitude <= a.r + b.r;
			if (IsCircle(b)) (a, b) = (b, a);
			if (IsCircle(a)) return Inside(b, a.c) || b.Segments().Any(s => SegmentDistance(a.c, s.Item1, s.Item2) <= a.r);
			var sb = b.Segments().ToArray();
			if (a.Segments().Any(s => sb.Any(t => Cross(s.Item1, s.Item2, t.Item1, t.Item2) >= 0f))) return true;
			return b.polys.Any(p => p.Any(v => Inside(a, v))) || a.polys.Any(p => p.Any(v => Inside(b, v)));
		}
		// Fraction along start-end of the first contact with g, or -1.
		static float Linecast(Geometry g, Vector2 start, Vector2 end)
		{
			if (Inside(g, start)) return 0f;
			if (IsCircle(g))
			{
				Vector2 d = end - start, f = start - g.c;
				float a = Vector2.Dot(d, d), b = 2f * Vector2.Dot(f, d), c = Vector2.Dot(f, f) - g.r * g.r, disc = b * b - 4f * a * c;
				if (a == 0f || disc < 0f) return -1f;
				float t = (-b - (float)Math.Sqrt(disc)) / (2f * a);
				return t >= 0f && t <= 1f ? t : -1f;
			}
			float best = -1f;
			foreach (var (p, q) in g.Segments()) { float t = Cross(start, end, p, q); if (t >= 0f && (best < 0f || t < best)) best = t; }
			return best;
		}

		static IEnumerable<Collider2D> Colliders(int layerMask = -1) =>
			Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
				.SelectMany(g => g.components).OfType<Collider2D>().Where(c => !c.destroyed && c.enabled).ToArray();

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			var circle = new Geometry { c = point, r = radius };
			return Colliders(layerMask).Where(c => Overlap(circle, c.Shape())).ToArray();
		}
		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) => Colliders(layerMask).FirstOrDefault(c => Inside(c.Shape(), point));
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit2D>();
			float length = (end - start).magnitude;
			foreach (var c in Colliders(layerMask))
			{
				float t = Linecast(c.Shape(), start, end);
				if (t >= 0f) hits.Add(new RaycastHit2D { collider = c, fraction = t, distance = t * length, point = Vector2.Lerp(start, end, t) });
			}
			return hits.OrderBy(h => h.fraction).ToArray();
		}

		// One fixed step: bodies move by their velocity, then trigger pairs are compared with the last step's.
		internal static void Simulate(float dt)
		{
			foreach (var rb in Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components).OfType<Rigidbody2D>().ToArray())
			{
				Vector2 v = rb.velocity * dt;
				if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0f;
				if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0f;
				if (v != Vector2.zero) rb.transform.position += (Vector3)v;
			}
			// Every enabled collider on every layer is paired with every other, ignoring the layer
			// collision matrix that Unity's physics settings apply.
			var all = Colliders().Select(c => (c, s: c.Shape(), rb: c.attachedRigidbody)).ToArray();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++)
				{
					var (a, b) = (all[i], all[j]);
					if (!(a.c.isTrigger || b.c.isTrigger) || (a.rb == null && b.rb == null) || a.rb == b.rb) continue;
					if (Overlap(a.s, b.s)) now.Add(a.c.GetInstanceID() < b.c.GetInstanceID() ? (a.c, b.c) : (b.c, a.c));
				}
			var old = touching;
			touching = now;
			// Only trigger enter and exit messages are sent; Unity also sends OnTriggerStay2D on
			// each step a pair keeps overlapping, and collision messages for pairs that are not
			// triggers.
			foreach (var p in old) if (!now.Contains(p)) { Message(p.Item1, p.Item2, "OnTriggerExit2D"); Message(p.Item2, p.Item1, "OnTriggerExit2D"); }
			foreach (var p in now) if (!old.Contains(p)) { Message(p.Item1, p.Item2, "OnTriggerEnter2D"); Message(p.Item2, p.Item1, "OnTriggerEnter2D"); }
		}
		static void Message(Collider2D self, Collider2D other, string message)
		{
			if (!self || !self.gameObject.activeInHierarchy) return;
			var targets = self.GetComponents<MonoBehaviour>().ToList();
			var rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) targets.AddRange(rb.GetComponents<MonoBehaviour>());
			foreach (var m in targets) if (m) Engine.Send(m, message, other);
		}
		internal static void Reset() => touching.Clear();
	}
}
