using UnityEngine;

/// <summary>
/// The tutorial's pointing hand. It loops one gesture around where it was placed: a tap (one or
/// two presses), a hold, or a swipe from one offset to another. It runs on real time, so it
/// moves while the game is paused for a dialog.
/// </summary>
public class HandTarget : MonoBehaviour
{
	public Transform hand;
	public float pressScale = 0.8f;
	public float loopTime = 1.2f;

	private enum Gesture { Tap, DoubleTap, Hold, Swipe }
	private Gesture gesture;
	private Vector3 swipeFrom;
	private Vector3 swipeTo;
	private float time;

	public void PlayAnimTap(bool doubleTap = false)
	{
		Play(doubleTap ? Gesture.DoubleTap : Gesture.Tap);
	}

	public void PlayAnimHold()
	{
		Play(Gesture.Hold);
	}

	public void PlayAnimSwipe(Vector3 from, Vector3 to)
	{
		swipeFrom = from;
		swipeTo = to;
		Play(Gesture.Swipe);
	}

	void Play(Gesture g)
	{
		gesture = g;
		time = 0f;
		hand.localPosition = g == Gesture.Swipe ? swipeFrom : Vector3.zero;
		hand.localScale = Vector3.one;
	}

	void Update()
	{
		time = (time + RealTime.deltaTime) % loopTime;
		float t = time / loopTime;
		bool pressed = false;
		switch (gesture) {
			case Gesture.Tap:
				pressed = t > 0.4f && t < 0.6f;
				break;
			case Gesture.DoubleTap:
				pressed = (t > 0.3f && t < 0.42f) || (t > 0.55f && t < 0.67f);
				break;
			case Gesture.Hold:
				pressed = t > 0.2f && t < 0.85f;
				break;
			case Gesture.Swipe:
				pressed = t < 0.7f;
				hand.localPosition = Vector3.Lerp(swipeFrom, swipeTo, Mathf.Clamp01(t / 0.7f));
				break;
		}
		hand.localScale = Vector3.one * (pressed ? pressScale : 1f);
	}
}
