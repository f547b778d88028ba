using UnityEngine;

/// <summary>
/// Draws a beam as line renderers from this transform to endPos. The width grows with widthMult,
/// and the impact effect sits at the end, scaled by the share of the maximum power.
/// </summary>
public class LineBeamAnimator : MonoBehaviour
{
	public LineRenderer[] lines;
	public float baseWidth = 0.5f;
	public Transform impact;
	public Vector3 endPos;
	public float widthMult = 1f;
	public float maxMult = 1f;

	public void UpdateBeam()
	{
		for (int i = 0; i < lines.Length; i++) {
			lines[i].SetPosition(0, transform.position);
			lines[i].SetPosition(1, endPos);
			lines[i].widthMultiplier = baseWidth * widthMult;
		}
		if (impact != null) {
			impact.position = endPos;
			impact.localScale = Vector3.one * (maxMult > 0 ? 0.5f + 0.5f * widthMult / maxMult : 1f);
		}
	}
}
