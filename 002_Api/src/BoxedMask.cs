using UnityEngine;

/// <summary>
/// The tutorial's dark overlay with a hole on what the player should touch. The hole follows a
/// point or a transform; a world position is turned into a screen position through the main
/// camera each frame. fromStart shrinks the hole from the whole screen onto the target.
/// The offset is added before that conversion, in the target's own units.
/// </summary>
public class BoxedMask : MonoBehaviour
{
	public RectTransform hole;
	public float shrinkDuration = 0.35f;

	private Transform target;
	private Vector3 focusPos;
	private Vector3 focusOffset;
	private bool isWorldPos;
	private Vector2 targetSize;
	private Vector2 startSize;
	private float currentShrinkTime = -1f;

	public void FocusOn(Transform target, Vector2 size, bool fromStart = true, bool trackWorldPos = true, Vector3 offset = new Vector3())
	{
		Show(target.position, size, fromStart, trackWorldPos, offset);
		this.target = target;
	}

	public void FocusOn(Vector3 pos, Vector2 size, bool fromStart = true, bool worldPos = false, Vector3 offset = new Vector3())
	{
		Show(pos, size, fromStart, worldPos, offset);
	}

	void Show(Vector3 pos, Vector2 size, bool fromStart, bool worldPos, Vector3 offset)
	{
		gameObject.SetActive(true);
		target = null;
		focusPos = pos;
		focusOffset = offset;
		isWorldPos = worldPos;
		targetSize = size;
		if (fromStart) {
			startSize = new Vector2(Screen.width, Screen.height) * 2f;
			currentShrinkTime = shrinkDuration;
			hole.sizeDelta = startSize;
		} else {
			currentShrinkTime = -1f;
			hole.sizeDelta = size;
		}
		PlaceHole();
	}

	public void Hide()
	{
		target = null;
		gameObject.SetActive(false);
	}

	void PlaceHole()
	{
		Vector3 p = focusPos + focusOffset;
		hole.position = isWorldPos ? Camera.main.WorldToScreenPoint(p) : p;
	}

	void Update()
	{
		if (target != null) {
			focusPos = target.position;
		}
		PlaceHole();
		if (currentShrinkTime > 0f) {
			currentShrinkTime -= RealTime.deltaTime;
			hole.sizeDelta = Vector2.Lerp(targetSize, startSize, Mathf.Max(currentShrinkTime, 0f) / shrinkDuration);
		} else if (currentShrinkTime > -1f) {
			currentShrinkTime = -1f;
			hole.sizeDelta = targetSize;
		}
	}
}
