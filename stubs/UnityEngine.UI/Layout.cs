// Stand-in for UnityEngine.UI layout (not the real one): the components hold their settings; no layout pass runs, sizes stay as set.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField] protected float m_Spacing;

		public float spacing
		{
			get { return m_Spacing; }
			set { m_Spacing = value; }
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode { Unconstrained, MinSize, PreferredSize }

		[SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
		[SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

		public FitMode horizontalFit
		{
			get { return m_HorizontalFit; }
			set { m_HorizontalFit = value; }
		}

		public FitMode verticalFit
		{
			get { return m_VerticalFit; }
			set { m_VerticalFit = value; }
		}
	}

	public static class LayoutUtility
	{
		// Only Text has a preferred size here; an object without one reports 0, as Unity does.
		public static float GetPreferredWidth(RectTransform rect)
		{
			var text = rect.GetComponent<Text>();
			return text != null ? text.preferredWidth : 0f;
		}
	}

	public class CanvasScaler : UIBehaviour
	{
	}
}
