using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug panel (shown with GameManager's debug switch): the AI's level, its last decision and
/// the fighters' distance, refreshed each frame.
/// </summary>
public class AIDebugger : MonoBehaviour
{
	public Text txtInfo;

	void Update()
	{
		AIController ai = GameManager.instance.aiCtrl;
		if (ai.targetBC == null || ai.targetBC.bcEnemy == null) {
			txtInfo.text = "AI: no fighter";
			return;
		}
		float distance = Mathf.Abs(ai.targetBC.transform.position.x - ai.targetBC.bcEnemy.transform.position.x);
		txtInfo.text = "AI L" + ai.aiLevel + " " + ai.currentDecision + "\ndist " + distance.ToString("0.0") + " mana " + Mathf.FloorToInt(ai.targetBC.mana);
	}
}
