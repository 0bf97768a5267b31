// Stand-in for UnityEngine's assets and data components: attributes, Sprite, Material, Renderer, SpriteRenderer, SpriteMask, Camera, Gizmos.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
		public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) => m_Type1 = requiredComponent2;
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) => m_Type2 = requiredComponent3;
	}

	// Art is a named placeholder; bounds is stand-in data (Unity computes it from the texture).
	public class Sprite : Object
	{
		public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
		public float pixelsPerUnit { get; set; } = 100f;
		public Rect textureRect => new Rect(0f, 0f, bounds.size.x * pixelsPerUnit, bounds.size.y * pixelsPerUnit);
	}
	public class Material : Object
	{
		readonly System.Collections.Generic.Dictionary<string, Color> colors = new System.Collections.Generic.Dictionary<string, Color>();
		public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
		public void SetColor(string name, Color value) => colors[name] = value;
	}

	public struct Resolution { public int width, height; }
	// Screen as data: the resolutions offered and the one last set.
	public static class Screen
	{
		/// <summary>
		/// A fixed pair of resolutions here, unlike Unity, which lists the modes the display
		/// supports.
		/// </summary>
		public static Resolution[] resolutions = { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } };
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; }
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public Material material { get; set; }
		public Material sharedMaterial { get => material; set => material = value; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
		/// <summary>
		/// Size is the sprite size times the absolute lossy scale with rotation ignored, unlike
		/// Unity's renderer bounds, which enclose the rotated sprite.
		/// </summary>
		public Bounds bounds => sprite == null ? new Bounds(transform.position, Vector3.zero) :
			new Bounds(transform.TransformPoint(sprite.bounds.center), Vector3.Scale(sprite.bounds.size, new Vector3(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y), Math.Abs(transform.lossyScale.z))));
	}

	public class SpriteMask : Renderer
	{
		public Sprite sprite;
		public Vector2 size = Vector2.one;
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		/// <summary>
		/// These draw nothing in this stub; Unity draws them in the Scene view.
		/// </summary>
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
