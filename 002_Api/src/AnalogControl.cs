using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The left stick of the analog scheme. A flick up or down past flickThreshold changes height
/// once per touch; releasing with a sideways drag past deadZone dashes by the drag's share of
/// the stick radius. With isJoystick the stick base jumps to where the finger lands.
/// imgHighlights[0] lights while held; further entries (left, right, up, down) light by direction.
/// </summary>
public class AnalogControl : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
	public RectTransform baseRect;
	public RectTransform knob;
	public Image[] imgHighlights;
	public bool isJoystick = true;
	public float radius = 100f;
	public float deadZone = 0.2f;
	public float flickThreshold = 0.6f;

	private Vector3 restPos;
	private Vector3 origin;
	private Vector2 drag;
	private bool isHeld;
	private bool changedHeight;

	void Awake()
	{
		restPos = baseRect.position;
	}

	public void OnPointerDown(PointerEventData e)
	{
		if (isJoystick) {
			baseRect.position = e.position;
		}
		origin = baseRect.position;
		drag = Vector2.zero;
		isHeld = true;
		changedHeight = false;
		knob.position = origin;
		Highlight();
	}

	public void OnDrag(PointerEventData e)
	{
		if (!isHeld) {
			return;
		}
		drag = Vector2.ClampMagnitude(e.position - (Vector2)origin, radius) / radius;
		knob.position = origin + (Vector3)(drag * radius);
		if (!changedHeight && Mathf.Abs(drag.y) >= flickThreshold && Mathf.Abs(drag.y) > Mathf.Abs(drag.x)) {
			changedHeight = true;
			GameManager.instance.charCtrl.ChangeHeight(drag.y > 0 ? 1 : -1);
		}
		Highlight();
	}

	public void OnPointerUp(PointerEventData e)
	{
		if (isHeld && !changedHeight && Mathf.Abs(drag.x) >= deadZone) {
			GameManager.instance.charCtrl.MoveBy(drag.x);
		}
		Refresh();
	}

	public void Refresh()
	{
		isHeld = false;
		drag = Vector2.zero;
		baseRect.position = restPos;
		knob.position = restPos;
		Highlight();
	}

	void Highlight()
	{
		bool[] on = {
			isHeld,
			drag.x <= -deadZone,
			drag.x >= deadZone,
			drag.y >= flickThreshold,
			drag.y <= -flickThreshold
		};
		for (int i = 0; i < imgHighlights.Length && i < on.Length; i++) {
			imgHighlights[i].enabled = on[i];
		}
	}
}
