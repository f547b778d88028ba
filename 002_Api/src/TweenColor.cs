using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Blends the color of the Graphic on its object from one color to another.
/// </summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	Graphic mGraphic;

	public Color value
	{
		get
		{
			if (mGraphic == null) mGraphic = GetComponent<Graphic>();
			return mGraphic.color;
		}
		set
		{
			if (mGraphic == null) mGraphic = GetComponent<Graphic>();
			mGraphic.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Color.Lerp(from, to, factor);
	}
}
