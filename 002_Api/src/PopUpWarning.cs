/*
 * Singleton popup that shows a title and message. It can block input through GUIManager2 for a
 * given time, and it shows or hides btnFull. The instance is found in the scene on first access
 * and then cached.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpWarning : PopUpBase2
{
	public Text type;
	public GameObject btnFull;
	public Text info;

	static PopUpWarning _instance;
	public static PopUpWarning instance
	{
		get {
			if (_instance == null) {
				_instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpWarning> ()[0];
			}
			return _instance;
		}
	}

	public void Show(string title, string desc, float inputBlockTime = 0, bool fullButton = true)
	{
		Open();
		type.text = title;
		info.text = desc;

		if (inputBlockTime > 0) {
			GUIManager2.instance.BlockInputFor (inputBlockTime);
		}
		btnFull.SetActive(fullButton);
	}
}
