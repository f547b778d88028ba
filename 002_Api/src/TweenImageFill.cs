using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Moves the fillAmount of the Image on its object from one value to another.
/// </summary>
public class TweenImageFill : UITweener
{
	[Range(0f, 1f)] public float from = 0f;
	[Range(0f, 1f)] public float to = 1f;

	Image mImage;

	public float value
	{
		get
		{
			if (mImage == null) mImage = GetComponent<Image>();
			return mImage.fillAmount;
		}
		set
		{
			if (mImage == null) mImage = GetComponent<Image>();
			mImage.fillAmount = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}
