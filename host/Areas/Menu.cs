using UnityEngine;
using UnityEngine.UI;

// The main menu's scene data: the intro tween, where each screen goes back to, the Escape key,
// the settings switches and the user info's avatar pop-up.
public static partial class Scenes
{
	static partial void MenuRegister()
	{
		SceneBuilder.ArraySizes["FromMainMenu.introTweens"] = 1;
		SceneBuilder.FieldTypes["FromMainMenu.introTweens"] = typeof(TweenPosition);
	}

	static partial void MenuScene(GameObject root)
	{
		foreach (FormBase2 form in root.GetComponentsInChildren<FormBase2>(true)) {
			// Every screen and pop-up answers the Escape (Android back) key.
			form.escapeKeyBack = true;
			// A screen goes back to another screen of the scene, and a pop-up's parent is set
			// when the code opens it: no blank form stands in for them.
			if (form.backForm != null && form.backForm.GetType() == typeof(FormBase2)) {
				Object.Destroy(form.backForm.gameObject);
				form.backForm = null;
			}
			PopUpBase2 popUp = form as PopUpBase2;
			if (popUp != null && popUp.backPopUp != null && popUp.backPopUp.GetType() == typeof(PopUpBase2)) {
				Object.Destroy(popUp.backPopUp.gameObject);
				popUp.backPopUp = null;
			}
		}
		// Where each screen goes back to.
		FromMainMenu home = MenuFind<FromMainMenu>(root);
		MenuFind<FormFight>(root).backForm = home;
		MenuFind<FormHero>(root).backForm = home;
		MenuFind<FormCube>(root).backForm = home;
		MenuFind<FormUpdate>(root).backForm = MenuFind<FormHero>(root);
		MenuFind<FormCubeSpin>(root).backForm = MenuFind<FormCube>(root);
		MenuFind<FormVersus2>(root).backForm = MenuFind<FormFight>(root);
		MenuFind<FormVSVersus>(root).backForm = MenuFind<FormVersus2>(root);
		// The video gift button asks for the video, as the inspector wires it.
		home.btnVideoReward.onClick.AddListener(home.OnClickVideoReward);

		// The settings switches stand alone (no toggle group) and call the pop-up's handlers, as
		// the inspector wires them.
		PopUpSetting setting = MenuFind<PopUpSetting>(root);
		foreach (Toggle toggle in new[] { setting.toggleBGM, setting.toggleSFX, setting.toggleHD }) {
			Object.Destroy(toggle.group.gameObject);
			toggle.group = null;
		}
		setting.toggleBGM.onValueChanged.AddListener(setting.OnToggleBGM);
		setting.toggleSFX.onValueChanged.AddListener(setting.OnToggleSFX);
		setting.toggleHD.onValueChanged.AddListener(setting.OnToggleHD);

		PopUpUserInfo userInfo = MenuFind<PopUpUserInfo>(root);
		Object.Destroy(userInfo.popUpAvatarChange.gameObject);
		userInfo.popUpAvatarChange = MenuFind<PopUpAvatarChange>(root);
	}

	static T MenuFind<T>(GameObject root) where T : Component
	{
		return root.GetComponentsInChildren<T>(true)[0];
	}
}
