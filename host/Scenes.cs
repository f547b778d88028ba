using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's three scenes and the prefabs it loads by path, built in code as Unity would load
/// them: scene 0 with the managers, the menu scene, and the match scene.
/// </summary>
public static partial class Scenes
{
	public const string BUFFER_SCENE = "Buffer";

	public static void Register()
	{
		EngineLoop.RegisterScene(0, BUFFER_SCENE, BuildBuffer);
		EngineLoop.RegisterScene(1, BufferManager.MENU_SCENE, BuildMenu);
		EngineLoop.RegisterScene(2, BufferManager.GAME_SCENE, BuildIngame);
		Prefabs.Register();
		MenuRegister();
		HeroesRegister();
		StoreRegister();
		RewardsRegister();
		GalaxyRegister();
		VersusRegister();
		MatchRegister();
		TutorialRegister();
	}

	// Each area's own scene data, in host/Areas/: array sizes and field types for the wiring
	// pass and prefab factories (Register), and what a scene holds beyond the wiring pass.
	static partial void MenuRegister();
	static partial void HeroesRegister();
	static partial void StoreRegister();
	static partial void RewardsRegister();
	static partial void GalaxyRegister();
	static partial void VersusRegister();
	static partial void MatchRegister();
	static partial void TutorialRegister();
	static partial void MenuScene(GameObject root);
	static partial void HeroesScene(GameObject root);
	static partial void StoreScene(GameObject root);
	static partial void RewardsScene(GameObject root);
	static partial void GalaxyScene(GameObject root);
	static partial void VersusScene(GameObject root);
	static partial void TutorialScene(GameObject root);
	static partial void MatchScene(GameObject root);
	static partial void GalaxyIngame(GameObject root);
	static partial void VersusIngame(GameObject root);
	static partial void TutorialIngame(GameObject root);
	static partial void VersusBuffer(GameObject firebase);

	static void SetUpMenu(GameObject root)
	{
		MenuScene(root);
		HeroesScene(root);
		StoreScene(root);
		RewardsScene(root);
		GalaxyScene(root);
		VersusScene(root);
		TutorialScene(root);
	}

	// Scene 0: the managers that live through every scene.
	static void BuildBuffer()
	{
		SceneBuilder.BeginScene();
		Type[] managers = { typeof(ConfigManager), typeof(BufferManager), typeof(SceneLoadingBar), typeof(AudioManager),
			typeof(AdmobManager), typeof(Purchaser), typeof(AdPayCallback), typeof(FirebaseDB), typeof(InputManager),
			typeof(ToastMessage), typeof(CornerNotification) };
		GameObject[] roots = managers.Select(t => SceneBuilder.Make(t.Name, null, t)).ToArray();
		roots[Array.IndexOf(managers, typeof(FirebaseDB))].AddComponent<ProfileManager>();
		SceneBuilder.Wire(roots);
		SceneLoadingBar bar = roots[2].GetComponent<SceneLoadingBar>();
		bar.twnAlpha.SetOnFinished(bar.OnFinishFadeOut);
		VersusBuffer(roots[Array.IndexOf(managers, typeof(FirebaseDB))]);
		// The bar's fade hides its canvas group; the sound groups are one mixer's.
		bar.cg = bar.twnAlpha.gameObject.AddComponent<CanvasGroup>();
		bar.twnAlpha.to = 0;
		AudioManager audio = roots[3].GetComponent<AudioManager>();
		audio.mixerGroupBGM.audioMixer = audio.mixerGroupSFX.audioMixer = audio.mixerGroupSFX_Voice.audioMixer = new UnityEngine.Audio.AudioMixer();
	}

	// The menu: GUIManager2 with the top bar, every form and pop-up (hidden until opened) and
	// the menu tutorial.
	static void BuildMenu()
	{
		SceneBuilder.BeginScene();
		GameObject root = SceneBuilder.Make("Canvas", null, typeof(RectTransform), typeof(GUIManager2));
		root.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
		GUIManager2 gui = root.GetComponent<GUIManager2>();
		gui.mainRectT = root.GetComponent<RectTransform>();
		gui.rootContainer = SceneBuilder.Make("Root", root.transform, typeof(RectTransform));
		foreach (Type form in FormTypes()) {
			GameObject go = SceneBuilder.Make(form.Name, gui.rootContainer.transform, typeof(RectTransform), form);
			go.SetActive(form == typeof(FromMainMenu) || form == typeof(TopBar));
		}
		// The tutorial's fade is a part of its own object, not the scene's tween for every field.
		SceneBuilder.Make("TutorialManagerGUI", root.transform, typeof(TutorialManagerGUI)).AddComponent<TweenAlpha>().enabled = false;
		SceneBuilder.Wire(root);
		SetUpMenu(root);
	}

	// The match: the game manager, both fighters' controllers, camera, HUD and the match's panels.
	static void BuildIngame()
	{
		SceneBuilder.BeginScene();
		SceneBuilder.Make("Main Camera", null, typeof(Camera), typeof(CameraFollow)).tag = "MainCamera";
		GameObject root = SceneBuilder.Make("Canvas", null, typeof(RectTransform), typeof(IngameGUIManager));
		Type[] parts = { typeof(GameManager), typeof(CharController), typeof(AIController), typeof(EnvironmentManager),
			typeof(ScoreBoard), typeof(DialogBox), typeof(PauseMenu), typeof(TutorialManager), typeof(PopUpMisc) };
		foreach (Type t in parts) {
			SceneBuilder.Make(t.Name, root.transform, t);
		}
		SceneBuilder.Wire(GameObject.Find("Main Camera"), root);
		GameManager gm = GameManager.FindObjectOfType<GameManager>();
		gm.twnProgResumeGame.SetOnFinished(gm.ActualResumeGame);
		MatchScene(root);
		GalaxyIngame(root);
		VersusIngame(root);
		TutorialIngame(root);
	}

	static Type[] FormTypes()
	{
		return typeof(FormBase2).Assembly.GetTypes()
			.Where(t => typeof(FormBase2).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(PopUpBase2) && t != typeof(FormBase2))
			.OrderBy(t => t.Name).ToArray();
	}
}
