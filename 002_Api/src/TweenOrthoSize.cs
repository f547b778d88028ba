using UnityEngine;

/// <summary>
/// Zooms the Camera on its object by moving its orthographicSize from one value to another.
/// </summary>
public class TweenOrthoSize : UITweener
{
	public float from = 1f;
	public float to = 1f;

	Camera mCam;

	public float value
	{
		get
		{
			if (mCam == null) mCam = GetComponent<Camera>();
			return mCam.orthographicSize;
		}
		set
		{
			if (mCam == null) mCam = GetComponent<Camera>();
			mCam.orthographicSize = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}
