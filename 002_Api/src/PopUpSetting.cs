using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings pop-up: music, sound effects and HD resolution switches, kept in PlayerPrefs through
/// ConfigManager, and the way to the credits.
/// </summary>
public class PopUpSetting : PopUpBase2
{
	public Toggle toggleBGM;
	public Toggle toggleSFX;
	public Toggle toggleHD;

	private static PopUpSetting _instance;
	public static PopUpSetting instance
	{
		get {
			if (_instance == null) _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpSetting>()[0];
			return _instance;
		}
	}

	public override void Open(Callback_onClose onClose = null, params object[] onClose_params)
	{
		base.Open(onClose, onClose_params);
		toggleBGM.isOn = ConfigManager.SETTING_BGM;
		toggleSFX.isOn = ConfigManager.SETTING_SFX;
		toggleHD.isOn = ConfigManager.SETTING_HD;
	}

	public void OnToggleBGM(bool isOn)
	{
		ConfigManager.SETTING_BGM = isOn;
		ConfigManager.SetBGM(isOn);
	}

	public void OnToggleSFX(bool isOn)
	{
		ConfigManager.SETTING_SFX = isOn;
		ConfigManager.SetSFX(isOn);
	}

	public void OnToggleHD(bool isOn)
	{
		ConfigManager.SETTING_HD = isOn;
		ConfigManager.SetHD(isOn);
	}

	public void OpenPopUpCredits()
	{
		PopUpCredits.instance.Open();
	}
}
