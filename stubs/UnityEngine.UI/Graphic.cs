// Stand-in for UnityEngine.UI graphics (not the real one): they hold their state; the mesh is built as a plain quad and never drawn.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		static Material s_DefaultUI;

		[SerializeField] protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;

		// The vertices the graphic would draw, filled by SetVerticesDirty: its rect as a quad, then the mesh effects on the object.
		[System.NonSerialized]
		List<UIVertex> m_Vertices;

		public List<UIVertex> vertices { get { return m_Vertices ?? (m_Vertices = new List<UIVertex>()); } }

		public static Material defaultGraphicMaterial
		{
			get { return s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default"))); }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; SetVerticesDirty(); }
		}

		public Material material
		{
			get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
			set { m_Material = value; }
		}

		public bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public RectTransform rectTransform
		{
			get { return GetComponent<RectTransform>(); }
		}

		/// <summary>
		/// Rebuilds at once on every call, whereas Unity only marks the graphic dirty and rebuilds
		/// in the next canvas update, so each property change below pays for a full rebuild here.
		/// </summary>
		public void SetVerticesDirty()
		{
			var vh = new VertexHelper();
			OnPopulateMesh(vh);
			foreach (var effect in GetComponents<BaseMeshEffect>()) {
				effect.ModifyMesh(vh);
			}
			vh.GetUIVertexStream(vertices);
		}

		/// <summary>
		/// Text and Image also get this plain quad here; in Unity each builds its own mesh from
		/// glyphs or sprite.
		/// </summary>
		void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = rectTransform.rect;
			Color32 c = color;
			vh.AddVert(new Vector3(r.xMin, r.yMin), c);
			vh.AddVert(new Vector3(r.xMin, r.yMax), c);
			vh.AddVert(new Vector3(r.xMax, r.yMax), c);
			vh.AddVert(new Vector3(r.xMax, r.yMin), c);
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		static readonly Regex s_RichTag = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");

		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] int m_FontSize = 14;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; SetVerticesDirty(); }
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; SetVerticesDirty(); }
		}

		// No font here: a glyph is taken as half the font size wide; rich-text tags take no room.
		public float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (var line in s_RichTag.Replace(m_Text, string.Empty).Split('\n')) {
					longest = Mathf.Max(longest, line.Length);
				}
				return longest * m_FontSize * 0.5f;
			}
		}
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;
		[SerializeField] bool m_PreserveAspect;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; SetVerticesDirty(); }
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); }
		}

		public bool preserveAspect
		{
			get { return m_PreserveAspect; }
			set { m_PreserveAspect = value; }
		}

		public void SetNativeSize()
		{
			if (m_Sprite != null) {
				// Uses the sprite's pixel size as is; Unity also divides by the image's pixels per
				// unit and sets anchorMax to anchorMin.
				rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
			}
		}
	}
}
