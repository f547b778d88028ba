/*
 * Credits popup that shows the application version, set once in Awake. Closing it also closes
 * PopUpSetting.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpCredits : PopUpBase2 {
    public Text txtVersion;

    private static PopUpCredits _instance;

    public static PopUpCredits instance
    {
        get {
			if(_instance == null) _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpCredits>()[0];
			return _instance;
		}
    }

    public override void Close()
    {
        base.Close();
        PopUpSetting.instance.Close();
    }

    protected override void Awake()
    {
        base.Awake();
        txtVersion.text = "Version " + Application.version;
    }

}
