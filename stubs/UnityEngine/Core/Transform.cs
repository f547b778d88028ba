// Stand-in for the Unity engine's Transform and RectTransform (not the real engine): the hierarchy, sibling order, local and world position, rotation, scale; UI rects from anchors and sizeDelta.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;
		Transform m_Parent;
		internal List<Transform> children = new List<Transform>();

		internal Transform()
		{
		}

		// RectTransform keeps its position as anchoredPosition; these are the hooks for that.
		internal virtual Vector3 LocalPos
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		internal void SetLocal(Vector3 position, Quaternion rotation, Vector3 scale)
		{
			LocalPos = position;
			m_LocalRotation = rotation;
			m_LocalScale = scale;
		}

		// A RectTransform replacing this Transform takes its place, values and children.
		internal void TakeOver(Transform old)
		{
			m_LocalRotation = old.m_LocalRotation;
			m_LocalScale = old.m_LocalScale;
			m_Parent = old.m_Parent;
			List<Transform> siblings = m_Parent != null ? m_Parent.children : EngineLoop.roots;
			int i = siblings.IndexOf(old);
			if (i >= 0) {
				siblings[i] = this;
			}
			children = old.children;
			foreach (Transform c in children) {
				c.m_Parent = this;
			}
			LocalPos = old.m_LocalPosition;
		}

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_Parent) {
				return;
			}
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 wp = position;
			Quaternion wr = rotation;
			Vector3 ws = lossyScale;
			Siblings().Remove(this);
			m_Parent = p;
			if (p != null || !gameObject.isAsset) {
				Siblings().Add(this);
			}
			if (worldPositionStays) {
				position = wp;
				rotation = wr;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			if (wasActive != gameObject.activeInHierarchy) {
				EngineLoop.RefreshTree(this);
			}
		}

		List<Transform> Siblings()
		{
			return m_Parent != null ? m_Parent.children : EngineLoop.roots;
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		/// A child by name, or a descendant by a path of names ("A/B/C"); inactive ones too.
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/')) {
				Transform found = null;
				foreach (Transform c in t.children) {
					if (c.name == part) {
						found = c;
						break;
					}
				}
				if (found == null) {
					return null;
				}
				t = found;
			}
			return t;
		}

		[System.Obsolete("FindChild has been deprecated. Use Find instead.")]
		public Transform FindChild(string n) { return Find(n); }

		public int GetSiblingIndex()
		{
			return System.Math.Max(0, Siblings().IndexOf(this));
		}

		public void SetSiblingIndex(int index)
		{
			List<Transform> s = Siblings();
			if (!s.Remove(this)) {
				return;
			}
			s.Insert(Mathf.Clamp(index, 0, s.Count), this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		/// <summary>
		/// Walks a copy of the child list taken at the call, so children that are reparented or
		/// destroyed inside a foreach are still visited; Unity's enumerator reads the live children
		/// through GetChild by index, so reparenting during such a loop skips children there.
		/// </summary>
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		// ---- space ----

		public Vector3 localPosition
		{
			get { return LocalPos; }
			set { LocalPos = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? LocalPos : m_Parent.TransformPoint(LocalPos); }
			set { LocalPos = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			// Multiplies the local scales up the parent chain axis by axis and ignores every
			// rotation, and the scale that SetParent keeps with worldPositionStays is built from
			// this value; Unity derives lossyScale from the world matrix, so under a rotated,
			// non-uniformly scaled parent the two results differ.
			get {
				Vector3 ps = m_Parent != null ? m_Parent.lossyScale : Vector3.one;
				return new Vector3(ps.x * m_LocalScale.x, ps.y * m_LocalScale.y, ps.z * m_LocalScale.z);
			}
		}

		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = LocalPos + m_LocalRotation * new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
			return m_Parent == null ? v : m_Parent.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			v = Quaternion.Inverse(m_LocalRotation) * (v - LocalPos);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) {
				m_LocalRotation = m_LocalRotation * q;
			} else {
				rotation = q * rotation;
			}
		}

		/// Turns by angle degrees about an axis given in the object's own space.
		public void Rotate(Vector3 axis, float angle)
		{
			rotation = Quaternion.AngleAxis(angle, rotation * axis) * rotation;
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir != Vector3.zero) {
				rotation = Quaternion.LookRotation(dir, worldUp);
			}
		}
	}

	public sealed class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal = 0,
			Vertical = 1
		}

		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		Vector2 m_SizeDelta = new Vector2(100f, 100f);
		Vector2 m_AnchoredPosition;
		float m_PosZ;

		internal RectTransform()
		{
		}

		internal void CopyRect(RectTransform src)
		{
			m_AnchorMin = src.m_AnchorMin;
			m_AnchorMax = src.m_AnchorMax;
			m_Pivot = src.m_Pivot;
			m_SizeDelta = src.m_SizeDelta;
			m_AnchoredPosition = src.m_AnchoredPosition;
			m_PosZ = src.m_PosZ;
		}

		// The pivot sits at anchoredPosition from the anchors' reference point in the parent's rect.
		internal override Vector3 LocalPos
		{
			get {
				Vector2 r = AnchorReference();
				return new Vector3(r.x + m_AnchoredPosition.x, r.y + m_AnchoredPosition.y, m_PosZ);
			}
			set {
				Vector2 r = AnchorReference();
				m_AnchoredPosition = new Vector2(value.x - r.x, value.y - r.y);
				m_PosZ = value.z;
			}
		}

		Rect ParentRect()
		{
			var p = parent as RectTransform;
			return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f);
		}

		Vector2 AnchorReference()
		{
			Rect pr = ParentRect();
			return new Vector2(
				pr.x + pr.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x),
				pr.y + pr.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));
		}

		public Vector2 anchoredPosition
		{
			get { return m_AnchoredPosition; }
			set { m_AnchoredPosition = value; }
		}

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		public Vector2 anchorMin
		{
			get { return m_AnchorMin; }
			set { m_AnchorMin = value; }
		}

		public Vector2 anchorMax
		{
			get { return m_AnchorMax; }
			set { m_AnchorMax = value; }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { m_Pivot = value; }
		}

		/// The lower left corner's offset from the lower left anchor.
		public Vector2 offsetMin
		{
			get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set {
				Vector2 d = value - offsetMin;
				m_SizeDelta -= d;
				m_AnchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot);
			}
		}

		/// The upper right corner's offset from the upper right anchor.
		public Vector2 offsetMax
		{
			get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set {
				Vector2 d = value - offsetMax;
				m_SizeDelta += d;
				m_AnchoredPosition += Vector2.Scale(d, m_Pivot);
			}
		}

		/// The rect in local space: its size is sizeDelta plus the part of the parent the anchors span; the pivot is at (0, 0).
		public Rect rect
		{
			get {
				Rect pr = ParentRect();
				float w = m_SizeDelta.x + pr.width * (m_AnchorMax.x - m_AnchorMin.x);
				float h = m_SizeDelta.y + pr.height * (m_AnchorMax.y - m_AnchorMin.y);
				return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Rect pr = ParentRect();
			if (axis == Axis.Horizontal) {
				m_SizeDelta.x = size - pr.width * (m_AnchorMax.x - m_AnchorMin.x);
			} else {
				m_SizeDelta.y = size - pr.height * (m_AnchorMax.y - m_AnchorMin.y);
			}
		}
	}
}
