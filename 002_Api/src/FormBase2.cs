/*
 * Base behaviour for screens and pop-ups. It fades a form through a CanvasGroup and TweenAlpha
 * that are added on first use. Open and Close track isOpened, run a one-shot close callback and
 * start the transition. Navigation goes through GUIManager2.formCurrent: switching forms closes
 * the current one first, Back uses the current form's backForm, and tabs toggle GameObjects in
 * tabObject. Escape presses are routed to close, back or quit depending on the concrete form type.
 */
using UnityEngine;

public class FormBase2 : BaseGameObject
{
    public bool useTransitEffect;

    private TweenAlpha _twnAlpha_form;

    public TweenAlpha twnAlpha_form
    {
        get
        {
            if (_twnAlpha_form == null)
            {
                // Fades from 0 to 1 over 0.3 s and stays disabled until played, so adding the
                // component does not start a fade.
                _twnAlpha_form = gameObject.GetOrAddComponent<TweenAlpha>();
                _twnAlpha_form.from = 0;
                _twnAlpha_form.to = 1;
                _twnAlpha_form.duration = 0.3f;
                _twnAlpha_form.animationCurve.EaseIn();
                _twnAlpha_form.SetOnFinished(OnFinished_twnAlpha_form);
                _twnAlpha_form.enabled = false; 
            }
            return _twnAlpha_form;
        }
        set
        {
            _twnAlpha_form = value;
        }
    }
    protected virtual void OnFinished_twnAlpha_form()
    {
        // Alpha ends at 0 only after a reverse play, so the form is hidden at the end of a
        // fade-out but not after a fade-in.
        if (cg_form.alpha <= 0)
        {
            gameObject.SetActive(false);
        }
    }

    private CanvasGroup _cg_form;

    public CanvasGroup cg_form
    {
        get
        {
            if (_cg_form == null)
            {
                _cg_form = gameObject.GetOrAddComponent<CanvasGroup>();
            }
            return _cg_form;
        }
        set
        {
            _cg_form = value;
        }
    }

    private void PlayAnimTransit(bool opening)
    {
        // Raycast blocking changes first, so a closing form stops taking input before its fade
        // ends.
        cg_form.blocksRaycasts = opening;
        if (useTransitEffect)
        {
            if (opening)
            {
                twnAlpha_form.PlayForward();
            }
            else
            {
                twnAlpha_form.PlayReverse();
            }
        }
        else
        {
            // Without the fade, opening needs no work here because Open has already activated the
            // object.
            if (opening == false)
            {
                gameObject.SetActive(false);
            }
        }
    }

    public delegate void Callback_onClose(params object[] parameters);
    public Callback_onClose callback_onClose;
    public object[] callback_onClose_params;

    public bool isOpened;
    public bool requiresTopOnOpen;
    public FormBase2 backForm;
    public int tabOpen;
    public GameObject[] tabObject;
    public bool escapeKeyBack;

    public virtual void ChangeForm(FormBase2 formNext, int tabOpening = 0)
    {
        // A null target is ignored, so BackForm does nothing when the current form has no
        // backForm.
        if (formNext != null)
        {
            TopBar.backFormSpec = null;
            TopBar.backTab = 0;
            GUIManager2.instance.ClearPopUpStack();
            // Leaving the main menu shows the back-home button, and returning to it shows the
            // user-info button instead.
            if (GUIManager2.formCurrent.gameObject == FromMainMenu.instance.gameObject)
            {
                GUIManager2.instance.buttonBackHome.SetActive(true);
                GUIManager2.instance.buttonUserInfo.SetActive(false);
            }
            else if (formNext.gameObject == FromMainMenu.instance.gameObject)
            {
                GUIManager2.instance.buttonBackHome.SetActive(false);
                GUIManager2.instance.buttonUserInfo.SetActive(true);
            }
            // The current form closes before formCurrent changes, so its close callback runs while
            // it is still the current form.
            GUIManager2.formCurrent.Close();
            GUIManager2.formCurrent = formNext;
            formNext.tabOpen = tabOpening;
            formNext.Open(null);
        }
    }
    public virtual void BackForm()
    {
        GUIManager2.instance.ClearPopUpStack();
        ChangeForm(GUIManager2.formCurrent.backForm, 0);
        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.GoBack);
    }

    public virtual void HomeForm()
    {
        GUIManager2.instance.ClearPopUpStack();
        ChangeForm(FromMainMenu.instance, 0);
        GUIManager2.instance.buttonBackHome.SetActive(false);
        GUIManager2.instance.buttonUserInfo.SetActive(true);
        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.GoHome);
    }

    public virtual void changeTab(int index)
    {
        GUIManager2.instance.ClearPopUpStack();
        if ( GUIManager2.formCurrent.tabObject.Length > 0
            && GUIManager2.formCurrent.tabObject.Length >= index)
        {
            // tabOpen counts tabs from 1; 0, ChangeForm's default, means the first tab is open.
            GUIManager2.formCurrent.tabObject[Mathf.Max(GUIManager2.formCurrent.tabOpen, 1) - 1].SetActive(false);
            GUIManager2.formCurrent.tabObject[index].SetActive(true);
            GUIManager2.formCurrent.tabOpen = index + 1;
        }
    }

    void OnAnswerQuit(bool yes)
    {
        // Runs for both answers, before the quit decision.
        AdVedioCallBack.Instance.DoDelay("13");
        if (yes)
        {
           
            Application.Quit();
        }
    }

    public override bool ProcessKey(KeyCode key)
    {
        // The key is consumed only when the form is enabled and escapeKeyBack is set; otherwise
        // the base class handles it.
        if (enabled && key == KeyCode.Escape && escapeKeyBack)
        {
            AudioManager.instance.OnButtonClick();
            if (this is PopUpBase2)
            {
                if (this is PopUpQuestionLand)
                {
                    PopUpQuestionLand.instance.CancelPlanet();
                }
                else
                {
                    Close();
                }
                return true;
            }
            else if (this is FormBase2)
            {
                if (this is FromMainMenu)
                {
                    PopUpYesNo.instance.Show("QUIT GAME", "Are you sure you want to quit?", 0, OnAnswerQuit);
                }
                else if (this is FormCubeSpin && FormCubeSpin.instance.spinCube.activeSelf)
                {
                    ConfigManager.ShowToast("Cannot go back.");
                }
                else
                {
                    TopBar.instance.BackForm();

                }
                return true;
            }
        }

        return base.ProcessKey(key);
    }

    /// <summary>
    /// Any callback stored earlier is replaced without being called.
    /// </summary>
    public virtual void Open(Callback_onClose onClose = null, params object[] onClose_params)
    {
        isOpened = true;
        gameObject.SetActive(true);
        callback_onClose = onClose;
        callback_onClose_params = onClose_params;

        PlayAnimTransit(true);
    }

    public virtual void Close()
    {
        isOpened = false;
        if (callback_onClose != null)
        {
            // The callback runs before being cleared and before the fade-out, so it sees the form
            // still active.
            callback_onClose(callback_onClose_params);
        }
        callback_onClose = null;
        callback_onClose_params = null;

        PlayAnimTransit(false);
    }

    public virtual void OnFocused()
    {

    }

    public virtual void OnUnfocused()
    {

    }
}
