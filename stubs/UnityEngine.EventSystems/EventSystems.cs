// Stand-in for UnityEngine.EventSystems (not the real one): no pointer device or raycasts; events reach handlers only when called.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		void OnEnable()
		{
			current = this;
		}

		void OnDisable()
		{
			if (current == this) {
				current = null;
			}
		}

		// No input module or raycaster: the pointer is over a UI object when a shown raycast-target graphic, not in a
		// group that lets rays through, covers Input.mousePosition (UI on a screen-space canvas, where world units are pixels).
		public bool IsPointerOverGameObject()
		{
			Vector2 p = Input.mousePosition;
			foreach (var g in FindObjectsOfType<UnityEngine.UI.Graphic>()) {
				if (!g.raycastTarget || !g.isActiveAndEnabled || !BlocksRaycasts(g.transform)) {
					continue;
				}
				Rect r = g.rectTransform.rect;
				Vector3 a = g.transform.TransformPoint(new Vector3(r.xMin, r.yMin));
				Vector3 b = g.transform.TransformPoint(new Vector3(r.xMax, r.yMax));
				if (new Rect(a.x, a.y, b.x - a.x, b.y - a.y).Contains(p)) {
					return true;
				}
			}
			return false;
		}

		static bool BlocksRaycasts(Transform t)
		{
			for (; t != null; t = t.parent) {
				var group = t.GetComponent<CanvasGroup>();
				if (group != null && !group.blocksRaycasts) {
					return false;
				}
			}
			return true;
		}
	}

	public class BaseEventData
	{
		protected EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

	public enum EventTriggerType
	{
		PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move,
		InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel
	}

	/// <summary>
	/// Only pointer-down is dispatched here: entries of any other event type are kept but never
	/// invoked, whereas Unity's EventTrigger handles every type in the enum.
	/// </summary>
	public class EventTrigger : MonoBehaviour, IPointerDownHandler
	{
		[System.Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		[System.Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField]
		List<Entry> m_Delegates;

		public List<Entry> triggers
		{
			get { return m_Delegates ?? (m_Delegates = new List<Entry>()); }
			set { m_Delegates = value; }
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			foreach (var entry in triggers) {
				if (entry.eventID == EventTriggerType.PointerDown && entry.callback != null) {
					entry.callback.Invoke(eventData);
				}
			}
		}
	}
}
