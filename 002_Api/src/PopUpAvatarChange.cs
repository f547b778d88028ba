/*
 * Popup whose only action is an OK button that closes it.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class PopUpAvatarChange : PopUpBase2
{
    public void OnClickToOk()
    {
        Close();
    }
}
