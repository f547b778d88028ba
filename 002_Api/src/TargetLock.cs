using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's aim reticle on the HUD canvas (BaseCharacter moves it to the screen point of the
/// fire position). SetLevel shows the charge: throws widen the spread ring with the charge share,
/// other skills light one ring per level. LaserPoint draws the aim line in the world.
/// </summary>
public class TargetLock : MonoBehaviour
{
	public CanvasGroup cgrp;
	public RectTransform rtSpread;
	public Image[] imgLevels;
	public LineRenderer laser;
	public float minSpreadSize = 80f;
	public float maxSpreadSize = 200f;

	public void SetLevel(float level, bool isThrow)
	{
		cgrp.alpha = 1f;
		rtSpread.gameObject.SetActive(isThrow);
		if (isThrow) {
			float size = minSpreadSize + (maxSpreadSize - minSpreadSize) * Mathf.Clamp01(level);
			rtSpread.sizeDelta = new Vector2(size, size);
		}
		for (int i = 0; i < imgLevels.Length; i++) {
			imgLevels[i].gameObject.SetActive(!isThrow && i < Mathf.FloorToInt(level));
		}
	}

	public void LaserPoint(Vector3 from, Vector3 to, float width, bool isBeam)
	{
		laser.enabled = true;
		laser.SetPosition(0, from);
		laser.SetPosition(1, to);
		// A beam keeps its width to the end; a throw's cone opens from a point.
		laser.startWidth = isBeam ? width : 0f;
		laser.endWidth = width;
	}

	public void HideLaserPoint()
	{
		laser.enabled = false;
	}

	public void Hide()
	{
		cgrp.alpha = 0f;
		HideLaserPoint();
	}
}
