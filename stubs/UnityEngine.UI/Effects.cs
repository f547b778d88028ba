// Stand-in for UnityEngine.UI mesh effects (not the real one): Shadow and Outline add their copies to the vertex list the graphic keeps; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
	}

	public class VertexHelper
	{
		readonly List<UIVertex> m_Verts = new List<UIVertex>();
		readonly List<int> m_Indices = new List<int>();

		public void Clear()
		{
			m_Verts.Clear();
			m_Indices.Clear();
		}

		public void AddVert(Vector3 position, Color32 color)
		{
			m_Verts.Add(new UIVertex { position = position, color = color });
		}

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			m_Indices.Add(idx0);
			m_Indices.Add(idx1);
			m_Indices.Add(idx2);
		}

		// One vertex per triangle corner, in triangle order.
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (int i in m_Indices) {
				stream.Add(m_Verts[i]);
			}
		}

		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			int start = m_Verts.Count;
			m_Verts.AddRange(verts);
			for (int i = 0; i < verts.Count; i++) {
				m_Indices.Add(start + i);
			}
		}
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		public Graphic graphic
		{
			get { return GetComponent<Graphic>(); }
		}

		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Shadow : BaseMeshEffect
	{
		[SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		[SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);
		[SerializeField] bool m_UseGraphicAlpha = true;

		public Color effectColor
		{
			get { return m_EffectColor; }
			set { m_EffectColor = value; if (graphic != null) graphic.SetVerticesDirty(); }
		}

		public Vector2 effectDistance
		{
			get { return m_EffectDistance; }
			// This stub stores any distance, unlike Unity, which clamps each component to ±600.
			set { m_EffectDistance = value; if (graphic != null) graphic.SetVerticesDirty(); }
		}

		public bool useGraphicAlpha
		{
			get { return m_UseGraphicAlpha; }
			set { m_UseGraphicAlpha = value; if (graphic != null) graphic.SetVerticesDirty(); }
		}

		// Shifts and recolours the vertices start..end in place and appends their unchanged copies, which draw on top.
		protected void AddShadow(List<UIVertex> verts, int start, int end, float x, float y)
		{
			Color32 color = m_EffectColor;
			for (int i = start; i < end; i++) {
				UIVertex vt = verts[i];
				verts.Add(vt);
				vt.position = new Vector3(vt.position.x + x, vt.position.y + y, vt.position.z);
				Color32 c = color;
				if (m_UseGraphicAlpha) {
					c.a = (byte)(c.a * verts[i].color.a / 255);
				}
				vt.color = c;
				verts[i] = vt;
			}
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive()) {
				return;
			}
			var verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);
			AddShadow(verts, 0, verts.Count, m_EffectDistance.x, m_EffectDistance.y);
			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);
		}
	}

	public class Outline : Shadow
	{
		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive()) {
				return;
			}
			var verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);
			float x = effectDistance.x, y = effectDistance.y;
			int n = verts.Count;
			AddShadow(verts, 0, n, x, y);
			AddShadow(verts, n, 2 * n, x, -y);
			AddShadow(verts, 2 * n, 3 * n, -x, y);
			AddShadow(verts, 3 * n, 4 * n, -x, -y);
			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);
		}
	}
}
