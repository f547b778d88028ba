using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The result screen's "double reward" video button: a title, a status line and an on/off state.
/// </summary>
public class ButtonVideoReward : MonoBehaviour
{
	public Text txtTitle;
	public Text txtTime;
	public bool isActivated;

	/// <summary>
	/// An activated button can be pressed to watch the video; a deactivated one is greyed out.
	/// </summary>
	public void Activate(bool activate)
	{
		isActivated = activate;
		GetComponent<Button>().interactable = activate;
	}
}
