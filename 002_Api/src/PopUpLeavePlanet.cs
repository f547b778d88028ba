/*
 * Confirmation popup for leaving the current planet. On yes it sets the title, has ConfigManager
 * leave the planet and closes itself. It then points the top bar's back navigation at the landing
 * form's back form with tab 2 and navigates back.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpLeavePlanet : PopUpBase2 {
    public Text title;
    public Text info;

    public bool isChangePlanet;

    private static PopUpLeavePlanet _instance;
    public static PopUpLeavePlanet instance
    {
        get
        {
            if (_instance == null) _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpLeavePlanet>()[0];
            return _instance;
        }
    }

    public void ButtonYes()
    {
        LeavePlanet();
    }

    public void LeavePlanet()
    {
        title.text = "Leave Planet";
        ConfigManager.LeaveCurrentPlanet();
        Close();
        TopBar.backFormSpec = FormLanding.instance.backForm;
        TopBar.backTab = 2;
        Debug.Log("LeavePlanet");
        TopBar.instance.BackForm();
    }
}
