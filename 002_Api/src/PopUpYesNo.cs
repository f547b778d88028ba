/*
 * Singleton question popup. Show fills the title and message, can block input, and stores a
 * callback. OnClickAnswer passes the yes/no choice to that callback, if one is set, and then
 * closes. Each Show replaces any earlier callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
public class PopUpYesNo : PopUpBase2 {

	public Text type;
	public Text info;

	static PopUpYesNo _instance;
	public static PopUpYesNo instance
	{
		get {
			if(_instance == null)
			{
				_instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpYesNo>()[0];
			}
			return _instance;
		}
	}

	Action<bool> callback;

	public void Show(string title, string desc, float inputBlockTime = 0, Action<bool> callback = null)
	{
		AdVedioCallBack.Instance.DoDelay ("13");
		base.Open();
		type.text = title;
		info.text = desc;

		if (inputBlockTime > 0) {
			GUIManager2.instance.BlockInputFor (inputBlockTime);
		}
		this.callback = callback;
	}

	public void OnClickAnswer(bool yes)
	{
		if (callback != null) {
			callback (yes);
		}
		Close ();
	}
}
