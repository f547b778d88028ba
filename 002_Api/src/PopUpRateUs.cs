using UnityEngine;

/// <summary>
/// Asks the player to rate the game after a good moment (a rare hero, a star boss, the end of the
/// tutorial). Rating opens the game's store page.
/// </summary>
public class PopUpRateUs : PopUpBase2
{
	private static PopUpRateUs _instance;
	public static PopUpRateUs instance
	{
		get {
			if (_instance == null) _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpRateUs>()[0];
			return _instance;
		}
	}

	public void OnClickRate()
	{
		Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
		Close();
	}

	public void OnClickLater()
	{
		Close();
	}
}
