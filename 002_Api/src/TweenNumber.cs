using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts the Text on its object from one whole number to another.
/// </summary>
public class TweenNumber : UITweener
{
	public float from;
	public float to;

	Text mText;
	float mValue;

	public float value
	{
		get { return mValue; }
		set
		{
			mValue = value;
			if (mText == null) mText = GetComponent<Text>();
			mText.text = Mathf.RoundToInt(value).ToString();
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}
