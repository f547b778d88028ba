using UnityEngine;

/// <summary>
/// Hit effect of an attack. EnableLines shows the burst lines for lineDuration, sized by the
/// attack's power; hitOffset moves the effect from the hit point (scaled by the power too).
/// </summary>
public class Explosion : MonoBehaviour
{
	public AttackBox atkBox;
	public Vector3 hitOffset;
	public GameObject[] lines;
	public float lineDuration = 0.3f;

	private float currentLineTime = -1f;

	public void EnableLines()
	{
		float scale = atkBox != null ? atkBox.powerMult : 1f;
		for (int i = 0; i < lines.Length; i++) {
			lines[i].SetActive(true);
			lines[i].transform.localScale = Vector3.one * scale;
		}
		currentLineTime = lineDuration;
	}

	void Update()
	{
		if (currentLineTime > 0f) {
			currentLineTime -= Time.deltaTime;
		} else if (currentLineTime > -1f) {
			currentLineTime = -1f;
			for (int i = 0; i < lines.Length; i++) {
				lines[i].SetActive(false);
			}
		}
	}
}
