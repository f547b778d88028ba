using UnityEngine;

/// <summary>
/// Widens or narrows the RectTransform of its object (sizeDelta.x) from one width to another.
/// </summary>
public class TweenWidthU : UITweener
{
	public float from;
	public float to;

	RectTransform mRect;

	public float value
	{
		get
		{
			if (mRect == null) mRect = GetComponent<RectTransform>();
			return mRect.sizeDelta.x;
		}
		set
		{
			if (mRect == null) mRect = GetComponent<RectTransform>();
			mRect.sizeDelta = new Vector2(value, mRect.sizeDelta.y);
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}
