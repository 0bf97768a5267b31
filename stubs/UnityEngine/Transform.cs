// Stand-in for UnityEngine.Transform and RectTransform: parent/child tree with local and world position, rotation, scale.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Here anchoredPosition is simply localPosition in x and y, whereas in Unity it is measured
	/// from the anchors' reference point and only matches localPosition for particular anchor and
	/// pivot setups.
	/// </summary>
	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		[System.NonSerialized] Transform _parent;
		internal void SetParentRaw(Transform p) => _parent = p;
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get => _parent; set => SetParent(value, true); }
		public Transform root => _parent == null ? this : _parent.root;
		public Transform GetChild(int index) => children[index];

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			var scene = root.gameObject.scene;
			_parent?.children.Remove(this);
			_parent = p;
			p?.children.Add(this);
			gameObject.scene = p != null ? p.root.gameObject.scene : scene;
			if (worldPositionStays)
			{
				position = pos; rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.Reparented(this, wasActive);
		}
		static float Div(float a, float b) => b == 0f ? a : a / b;

		internal Transform Find(string n)
		{
			Transform t = this;
			foreach (var part in n.Split('/'))
			{
				Transform found = null;
				foreach (var c in t.children) if (c.gameObject.name == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		public Vector3 position
		{
			get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
			set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => _parent == null ? localRotation : _parent.rotation * localRotation;
			set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}
		/// <summary>
		/// Scale is multiplied axis by axis with no regard to rotation, unlike Unity's lossyScale,
		/// which takes the parents' rotations into account.
		/// </summary>
		public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
			return _parent == null ? v : _parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (_parent != null) p = _parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}
		public Vector3 TransformVector(Vector3 v)
		{
			Vector3 r = localRotation * Vector3.Scale(localScale, v);
			return _parent == null ? r : _parent.TransformVector(r);
		}
		public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
	}

	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }
		public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
		public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public void SetSizeWithCurrentAnchors(Axis axis, float size) => sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
	}
}
