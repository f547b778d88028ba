using System;
using UnityEngine;
using UnityEngine.UI;

// The tutorials' scene data: the named buttons the menu tutorial finds by path, the map editor
// helper of the landing screen, and the match tutorial's panel (control selector, main image).
public static partial class Scenes
{
	static partial void TutorialRegister()
	{
	}

	static partial void TutorialScene(GameObject root)
	{
		// The scene's camera, through which the tutorial's focus box places its hole on a target.
		if (Camera.main == null) {
			Camera cam = new GameObject("Main Camera", typeof(Camera)).GetComponent<Camera>();
			cam.tag = "MainCamera";
			cam.orthographic = true;
		}
		// The menu tutorial's input blocker shows only while the tutorial holds input.
		TutorialManagerGUI tut = TutFind<TutorialManagerGUI>(root);
		tut.inputBlocker.SetActive(false);
		TutContinue(tut.dialogBox);
		// The menu tutorial points at these buttons by their names in the scene.
		Transform home = TutFind<FromMainMenu>(root).transform;
		foreach (string b in new[] { "Cube", "Fight", "Hero" }) {
			TutPath(home, "Container/Fight-Hero-Store-Cube/Fight-Store-Cube-Hero-Inventory/" + b, typeof(Image), typeof(Button));
		}
		foreach (string b in new[] { "DailyReward", "Quest" }) {
			TutPath(home, "Container/Quest-Daily-VideoGift-TopPlayer/" + b, typeof(Image), typeof(Button));
		}
		Transform topBar = TutFind<TopBar>(root).transform;
		TutPath(topBar, "Button_Back Home/Button_Back", typeof(Image), typeof(Button));
		TutPath(topBar, "Button_Back Home/Button_Home", typeof(Image), typeof(Button));
		Transform fight = TutFind<FormFight>(root).transform;
		TutPath(fight, "Button_Galaxy", typeof(Image), typeof(Button));
		TutPath(fight, "Button_Wall", typeof(Image), typeof(Button));
		TutPath(TutFind<PopUpQuestionLand>(root).transform, "EditTeam_Done/Tab_QuestionLanding/Button_Land", typeof(Image), typeof(Button));
		TutPath(TutFind<FormHero>(root).transform, "Info Right/Button_popup", typeof(Image), typeof(Button));
		Transform update = TutFind<FormUpdate>(root).transform;
		foreach (string stat in ConfigManager.statIds) {
			TutPath(update, "TableRight/Upgrade active/6IndexHero/" + stat, typeof(Image), typeof(Button));
		}

		// The landing screen's map editor helper (run by the Unity editor only), with its line
		// template: a LineNode whose first child is the stretched line image.
		OnValidateFormLanding editor = new GameObject("OnValidateFormLanding", typeof(RectTransform), typeof(OnValidateFormLanding)).GetComponent<OnValidateFormLanding>();
		editor.transform.SetParent(root.transform, false);
		editor.guiManager2 = root.transform;
		GameObject line = new GameObject("LineNode", typeof(RectTransform), typeof(LineNode));
		line.transform.SetParent(editor.transform, false);
		GameObject lineImage = new GameObject("Image", typeof(RectTransform), typeof(Image));
		lineImage.transform.SetParent(line.transform, false);
		line.GetComponent<LineNode>().image = lineImage.GetComponent<Image>();
		editor.linePrefab = line;
		SceneBuilder.Wire(editor.gameObject);
		editor.imageActive.gameObject.SetActive(false);
	}

	static partial void TutorialIngame(GameObject root)
	{
		// The match tutorial's panel fades in and out; its main image pops in; the control
		// selector fades away and then hides itself, as the inspector wires it.
		TutorialManager tm = TutFind<TutorialManager>(root);
		TutTween<TweenAlpha>(tm.gameObject);
		TutTween<TweenAlpha>(tm.imgMain.gameObject);
		TutTween<TweenScale>(tm.imgMain.gameObject);
		tm.twnControlSelector.gameObject.AddComponent<CanvasGroup>();
		tm.twnControlSelector.from = 0;
		tm.twnControlSelector.to = 1;
		tm.twnControlSelector.SetOnFinished(tm.OnControlSelectorFadedOut);
		tm.twnControlSelector.gameObject.SetActive(false);
		TutContinue(TutFind<GameManager>(root).dialogBox);
	}

	// A tap on the dialog's box continues it (the box takes taps only while its group lets it).
	static void TutContinue(DialogBox box)
	{
		box.cgDialog.gameObject.AddComponent<Button>().onClick.AddListener(box.OnClickContinue);
	}

	static T TutTween<T>(GameObject go) where T : UITweener
	{
		T t = go.GetComponent<T>() ?? go.AddComponent<T>();
		t.enabled = false;
		return t;
	}

	static T TutFind<T>(GameObject root) where T : Component
	{
		return root.GetComponentsInChildren<T>(true)[0];
	}

	// The object at the path under the parent, made (as a UI object) where missing, with the
	// components on its last part.
	static Transform TutPath(Transform parent, string path, params Type[] components)
	{
		foreach (string part in path.Split('/')) {
			Transform child = parent.Find(part);
			if (child == null) {
				child = new GameObject(part, typeof(RectTransform)).transform;
				child.SetParent(parent, false);
			}
			parent = child;
		}
		foreach (Type t in components) {
			if (parent.gameObject.GetComponent(t) == null) {
				parent.gameObject.AddComponent(t);
			}
		}
		return parent;
	}
}
