/*
 * Yes/no popup. ShowPopUp fills the title and description, stores the callback and shows the
 * object. Either button passes the choice to the callback and then closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopUpMisc : MonoBehaviour {

	public bool isOpened;
    public Action<bool> Answer;
    public Text txtTitle;
    public Text txtDesc;

	public void Close() {
		isOpened = false;
		gameObject.SetActive (false);
	}

	public void Open() {
		isOpened = true;
		gameObject.SetActive (true);
	}

    /// <summary>
    /// The answer is sent before Close, because disabling the object runs OnDisable, and OnDisable
    /// clears Answer.
    /// </summary>
    public void OnClickYes() {
        if (Answer != null) Answer(true);
        Close();
    }
    public void OnClickNo() {
        if (Answer != null) Answer(false);
        Close();
    }

    void OnDisable() {
        Answer = null;
    }

    public void ShowPopUp(string title, string desc, Action<bool> callback = null) {
        // A null or empty title blanks the field, so no text is left over from an earlier popup.
        if (!string.IsNullOrEmpty(title)) {
            txtTitle.text = title;
        } else {
            txtTitle.text = string.Empty;
        }
        txtDesc.text = desc;
        Answer = callback;
        Open();
    }

}
