/*
 * Turns a two-finger pinch into a zoom factor. Update records the finger distance and value when a
 * pinch starts, derives a clamped targetValue from how the distance changes, and eases the public
 * value toward that target every frame. Nothing in this class applies value to a transform. The
 * onZoomStart and onZoomStop callbacks fire as a pinch begins and ends.
 */
using UnityEngine;
using System;

public class PitchZoom : MonoBehaviour
{
	public System.Action onZoomStart;
	public System.Action onZoomStop;

	public float value = 1;
    public float maxValue;
    public float minValue;
    public float speed = 10;
	/// <summary>
	/// Holds last frame's touch count, used to spot when a pinch starts and stops.
	/// </summary>
	int touchCount;
	float startDistance;
	float startValue = 1;
	public float targetValue = 1;

	void OnEnable ()
	{
		ResetZoom ();
	}

	void Update ()
	{
		if (Input.touchCount == 2) {
			var newDistance = (Input.GetTouch (1).position - Input.GetTouch (0).position).magnitude;

			// A pinch starts in the first frame with two fingers down. Baseline distance and value
			// are captured at that moment.
			if (touchCount != 2) {
				startDistance = newDistance;
				startValue = value;
				if (onZoomStart != null)
                {
					onZoomStart ();
                }
					
			} else if (touchCount == Input.touchCount) {
                // Scales the starting value by the change in distance. With startValue 1, a start
                // distance of 100 and a current distance of 150, the target is 1.5 before
                // clamping.
                targetValue = Mathf.Clamp(startValue * newDistance / startDistance, minValue, maxValue);
			}
		} else if (touchCount == 2 && Input.touchCount != 2) {
            if(onZoomStop != null)
            {
                onZoomStop.Invoke();
            }
		}

		touchCount = Input.touchCount;

		if (value != targetValue) {
			// Moves a fraction of the way toward the target each frame. With speed 10 at 60 fps,
			// about a sixth of the remaining gap closes per frame.
			value = Mathf.Lerp (value, targetValue, Time.deltaTime * speed);
		}
	}

	public void ResetZoom ()
	{		
		value = 1;
        // A name containing "_0" targets the middle of the range. For example, min 0.5 and max 1.5
        // give 1.0. Any other name targets minValue.
        if (name.Contains("_0"))
        {
            targetValue = (maxValue + minValue) / 2;
            Debug.Log("????");
        }
        else
        {
            targetValue = minValue;
        }

        startValue = 1;
        startDistance = 0;
        // Resetting touchCount makes the next two-finger frame capture a new baseline. This runs
        // before startDistance is ever divided by.
        touchCount = 0;
	}
    
}
