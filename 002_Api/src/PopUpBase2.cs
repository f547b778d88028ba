/*
 * Base behaviour shared by popups. Opening pushes the popup onto GUIManager2's popup stack and
 * hides the spinning cube. Closing pops it, restores the cube and the main-menu top-bar buttons
 * once the stack is empty, and reopens any chained backPopUp. Full-screen state is rechecked after
 * a fade reaches full opacity and after every close.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpBase2 : FormBase2 {
    public bool isFullScreen;
    public PopUpBase2 backPopUp;

    protected override void OnFinished_twnAlpha_form()
    {
        base.OnFinished_twnAlpha_form();
        // A fade that ends below full opacity, such as a fade-out, skips the full-screen recheck.
        if(cg_form.alpha >=1)
            GUIManager2.CheckFullScreen();

    }
    public override void Open(Callback_onClose onClose = null, params object[] onClose_params)
    {
        base.Open(onClose, onClose_params);
        if(GUIManager2.instance != null)
            GUIManager2.instance.AddToPopUpStack(this);
        OnFocused();
    }

    public override void Close()
    {
        base.Close();
        if(GUIManager2.instance != null)
            GUIManager2.instance.RemoveFromPopUpStack(this);
        OnUnfocused();
        // This runs after the popup is removed from the stack, so a count of 0 means it was the
        // last one open. Only then, with the main menu active, does the top bar swap the back-home
        // button for user info.
        if(FromMainMenu.instance.gameObject.activeSelf && GUIManager2.instance.popUpStack.Count == 0) {
            GUIManager2.instance.buttonBackHome.SetActive(false);
            GUIManager2.instance.buttonUserInfo.SetActive(true);
        }
        if(backPopUp != null) {
            backPopUp.Open();
            // The link is cleared after reopening so a later close of this popup does not chain
            // back to it again.
            backPopUp = null;
        }
        GUIManager2.CheckFullScreen();
    }

    public override void OnFocused(){
        base.OnFocused();
        FormCubeSpin.instance.cubeObj.SetActive(false);
    }

    public override void OnUnfocused(){
        base.OnUnfocused();
        // Close calls this after RemoveFromPopUpStack, so the count already excludes this popup.
        if(FormCubeSpin.instance.gameObject.activeSelf && GUIManager2.instance.popUpStack.Count == 0) {
            FormCubeSpin.instance.cubeObj.SetActive(true);
        } 
    }
}
