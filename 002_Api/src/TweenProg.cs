using UnityEngine;

/// <summary>
/// Fills the ProgressBar on its object from one progress to another.
/// </summary>
public class TweenProg : UITweener
{
	public float from;
	public float to = 1f;

	ProgressBar mBar;

	public float value
	{
		get
		{
			if (mBar == null) mBar = GetComponent<ProgressBar>();
			return mBar.progress;
		}
		set
		{
			if (mBar == null) mBar = GetComponent<ProgressBar>();
			mBar.progress = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}
