/*
 * Fades alpha with the tween factor, writing a CanvasGroup when the object has one and otherwise
 * its Graphic's color.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades the CanvasGroup on its object, or else its Graphic, from one alpha to another.
/// </summary>
public class TweenAlpha : UITweener
{
	[Range(0f, 1f)] public float from = 1f;
	[Range(0f, 1f)] public float to = 1f;

	CanvasGroup mGroup;
	Graphic mGraphic;
	bool mCached;

	/// <summary>
	/// Runs once; components added after the first read or write are not noticed.
	/// </summary>
	void Cache()
	{
		mCached = true;
		mGroup = GetComponent<CanvasGroup>();
		if (mGroup == null) {
			mGraphic = GetComponent<Graphic>();
		}
	}

	public float value
	{
		get
		{
			if (!mCached) Cache();
			if (mGroup != null) return mGroup.alpha;
			if (mGraphic != null) return mGraphic.color.a;
			// With neither component, reads give 1 and writes do nothing.
			return 1f;
		}
		set
		{
			if (!mCached) Cache();
			if (mGroup != null) {
				mGroup.alpha = value;
			}
			else if (mGraphic != null) {
				Color c = mGraphic.color;
				c.a = value;
				mGraphic.color = c;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}
