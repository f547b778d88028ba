/// <summary>
/// Pop-up of the hero upgrade screen; modeSelected is the mode it shows (upgrading stats for the
/// upgrade tutorial).
/// </summary>
public class PopUpUpdate : PopUpBase2
{
	public Mode modeSelected;

	private static PopUpUpdate _instance;
	public static PopUpUpdate instance
	{
		get {
			if (_instance == null) _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpUpdate>()[0];
			return _instance;
		}
	}
}
