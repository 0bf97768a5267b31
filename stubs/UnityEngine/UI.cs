// Stand-in for UnityEngine.UI, UnityEngine.EventSystems (selection and keyboard/pad navigation) and UnityEngine.Events; plus Canvas and CanvasGroup.
using System;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public int sortingOrder;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

// Imported by src files though no type of them is used: the namespaces only have to exist.
namespace UnityEngine.Audio { internal class Namespace { } }
namespace UnityEngine.Assertions { internal class Namespace { } }

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

	public class BaseEventData
	{
		/// <summary>
		/// The event system argument is ignored, while Unity's BaseEventData keeps it and exposes
		/// its selected object.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		[field: NonSerialized] public GameObject currentSelectedGameObject { get; private set; }
		public bool sendNavigationEvents = true;
		// The input module's settings (Unity keeps them on StandaloneInputModule): axes read from UnityEngine.Input.
		public string horizontalAxis = "Horizontal", verticalAxis = "Vertical";
		public float repeatDelay = 0.5f, inputActionsPerSecond = 10f;
		[NonSerialized] Vector2 lastMove;
		[NonSerialized] float nextMoveTime;

		void OnEnable() { if (current == null) current = this; }
		void OnDisable() { if (current == this) current = null; }

		public void SetSelectedGameObject(GameObject selected)
		{
			if (selected == currentSelectedGameObject) return;
			var data = new BaseEventData(this);
			var old = currentSelectedGameObject;
			// The new selection is stored before OnDeselect runs, so deselect handlers already see
			// it; Unity sends OnDeselect first and changes the selection afterwards.
			currentSelectedGameObject = selected;
			if (old) foreach (var h in old.GetComponents<IDeselectHandler>()) if (Active(h)) h.OnDeselect(data);
			if (selected) foreach (var h in selected.GetComponents<ISelectHandler>()) if (Active(h)) h.OnSelect(data);
		}
		static bool Active(object h) => !(h is Behaviour b) || b.isActiveAndEnabled;

		// Moves the selection to the nearest interactable Selectable in the direction held, with key repeat.
		void Update()
		{
			if (!sendNavigationEvents) return;
			var move = new Vector2(Input.GetAxis(horizontalAxis), Input.GetAxis(verticalAxis));
			if (Math.Abs(move.x) < 0.5f) move.x = 0f;
			if (Math.Abs(move.y) < 0.5f) move.y = 0f;
			if (move == Vector2.zero) { lastMove = move; return; }
			bool same = Math.Sign(move.x) == Math.Sign(lastMove.x) && Math.Sign(move.y) == Math.Sign(lastMove.y);
			if (same && Time.unscaledTime < nextMoveTime) return;
			nextMoveTime = Time.unscaledTime + (same ? 1f / inputActionsPerSecond : repeatDelay);
			lastMove = move;
			var from = currentSelectedGameObject ? currentSelectedGameObject.GetComponent<UI.Selectable>() : null;
			if (from == null) return;
			var dir = Math.Abs(move.x) > Math.Abs(move.y) ? new Vector2(Math.Sign(move.x), 0f) : new Vector2(0f, Math.Sign(move.y));
			var next = from.FindSelectable(dir);
			if (next != null) next.Select();
		}
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = sprite.textureRect.size; }
	}

	public class Text : Graphic
	{
		public string text = "";
		public int fontSize = 14;
		// Estimated layout width: the stand-in has no fonts.
		public float preferredWidth => (text ?? "").Length * fontSize * 0.5f;
	}

	public class Shadow : UIBehaviour
	{
		public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
	}
	public class Outline : Shadow { }

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public bool IsInteractable()
		{
			if (!interactable || !isActiveAndEnabled) return false;
			// Every ancestor's enabled CanvasGroup counts here; Unity stops the walk at a group
			// with ignoreParentGroups set, a field this stub's CanvasGroup lacks.
			for (var t = transform; t != null; t = t.parent)
			{
				var g = t.GetComponent<CanvasGroup>();
				if (g != null && g.enabled && !g.interactable) return false;
			}
			return true;
		}
		public void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
		// Unity's automatic navigation: the best-scoring interactable Selectable in front of this one.
		public Selectable FindSelectable(Vector3 dir)
		{
			Selectable best = null; float bestScore = 0f;
			foreach (var s in FindObjectsOfType<Selectable>())
			{
				if (s == this || !s.IsInteractable()) continue;
				Vector3 v = s.transform.position - transform.position;
				float dot = Vector3.Dot(dir, v);
				if (dot <= 0f) continue;
				float score = dot / v.sqrMagnitude;
				if (score > bestScore) { bestScore = score; best = s; }
			}
			return best;
		}
	}

	/// <summary>
	/// Empty here, whereas Unity's Button also has an onClick event fired by clicks and submit.
	/// </summary>
	public class Button : Selectable { }
}
