/*
 * Runs the main-menu GUI scene. On wake it sends the game back to scene 0 if BufferManager has not
 * loaded. Otherwise it resets GameManager's static match settings and builds the emblem table from
 * config and save data. Popups live in popUpStack, where the last entry is the focused one, and
 * key presses go to popups from the top down, then to the current form. StartGame fills
 * GameManager statics and loads the in-game scene in the background with activation held back, and
 * Update releases it once loading is nearly done.
 */
using Firebase.Analytics;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using EvneLin;

public class GUIManager2 : BaseGameObject {
	public static Vector2 guiHalfSize;

	/// <summary>
	/// Static, so the first Update clears it and it stays false for later loads of this scene in
	/// the same process.
	/// </summary>
	public static bool isFirstLoad = true;

	public RectTransform mainRectT;
	public GameObject rootContainer;
	public static GUIManager2 instance;

	public FromMainMenu fromMainMenu;

	public TopBar topBar;
	public GameObject cubeCubeForm;
	public GameObject buttonBackHome;
	public GameObject buttonUserInfo;

	public EmblemBase[] listEmblemBase;
	public List<PopUpBase2> popUpStack;
	public static FormBase2 formCurrent;

	public bool isFirstTime;

	/// <summary>
	/// Puts the per-match GameManager statics back to neutral values: handicaps and multiplier 1,
	/// levels 0, and -1 or null for indices, ratings, ability flags and the map id.
	/// </summary>
	public void ResetGameManagerVars() {
		GameManager.char0Handicap = 1.0f;
		GameManager.char1Handicap = 1.0f;

		GameManager.currentIntroMapIndex = -1;
		GameManager.isPlanetBoss = false;
		GameManager.isSystemBoss = false;
		GameManager.teamHeroIndex = -1;
		GameManager.aiPowerRating = -1;
		GameManager.aiPowerMult = 1f;
		GameManager.aiUpgradeLevel = 0;
		GameManager.aiExpLevel = 0;
		GameManager.aiLevel = -1;
		GameManager.isGalaxyAwaken = false;
		GameManager.isGalaxySonicBlastUnlocked = false;
		GameManager.canKnockdown = -1;
		GameManager.canUseHeavy = -1;
		GameManager.canDefMultiKnockdown = -1;
		GameManager.canUseMultiKnockdown = -1;
		GameManager.canUseShield = -1;
		GameManager.canUseSkill1 = -1;
		GameManager.canUseSkill2 = -1;
		GameManager.canUseSkill3 = -1;
		GameManager.mapId = null;
	}

	protected override void Awake() {
		guiHalfSize = new Vector2(mainRectT.rect.width / 2, mainRectT.rect.height / 2);

		// Without BufferManager's data, the scene goes back to scene 0 and none of the set-up
		// below runs, including instance and popUpStack.
		if (!BufferManager.loaded) {
			SceneManager.LoadScene(0);
			return;
		}

		StartCoroutine(ActivateRoot());

		// Reset Game Manager's static variables
		ResetGameManagerVars();

		instance = this;
		popUpStack = new List<PopUpBase2>();

		formCurrent = fromMainMenu;

        topBar.gameObject.SetActive(true);

        // The save's first-time flag is consumed: it is copied into isFirstTime and set to false
        // in the save data, so later reads see false.
        if (ConfigManager.DATA_GAMESAVE["isFirstTime"].ToBool()) {
            isFirstTime = true;
            ConfigManager.DATA_GAMESAVE["isFirstTime"] = false;
        }
        // There is one entry per emblem config, keyed by the string of its index ("0", "1", ...).
        // The level comes from the saved equipped emblems array at the same position i.
        listEmblemBase = new EmblemBase[ConfigManager.CONFIG_Equips["emblem"].Count];
        JsonData emblemData = null;

        for (int i = 0; i<ConfigManager.CONFIG_Equips["emblem"].Count; i++)
            {
            emblemData = ConfigManager.CONFIG_Equips["emblem"][i.ToString()];
            listEmblemBase[i] = new EmblemBase();
            listEmblemBase[i].nameEmblem = emblemData["name"].ToString();
            listEmblemBase[i].desc = emblemData["desc"].ToString();
            listEmblemBase[i].level = ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][i].ToInt();
            listEmblemBase[i].spawnChance = emblemData["spawnChance"].ToInt();
            listEmblemBase[i].dropChance = emblemData["dropChance"].ToFloat();
            listEmblemBase[i].price = emblemData["price"].ToInt();
            listEmblemBase[i].iconEmblem = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/FormEmblem/Active/" + i);
            listEmblemBase[i].iconEmblemBlack = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/FormEmblem/" + i);
            listEmblemBase[i].iconEmblemBase = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/FormEmblem/Base_" + i);
            listEmblemBase[i].iconEmblemVersus = Resources.Load<Sprite>("Prefabs/GUI/Equip/Emblem/FormEmblem/" + i);
            // emblemData now points at the emblem's stats object, and valueBuff[j] is its stat at
            // index j. keyBuff is reallocated for each emblem, so after the loop it holds the stat
            // keys of the last one.
            emblemData = emblemData["stats"];
            keyBuff = new string[emblemData.Count];
            listEmblemBase[i].valueBuff = new float[emblemData.Count];
            for(int j = 0; j< emblemData.Count; j++)
            {
                keyBuff[j] = emblemData.GetKeyByIndex(j);
                listEmblemBase[i].valueBuff[j] = emblemData[j].ToFloat();
            }
        }
	}

	public string[] keyBuff;

	/// <summary>
	/// Keeps the root hidden while the loading bar shows for 0.1 s and is asked to hide. It then
	/// polls every 0.1 s until the bar reports hidden, and only then shows the root and attaches UI
	/// audio.
	/// </summary>
	IEnumerator ActivateRoot() {
		rootContainer.SetActive(false);

		SceneLoadingBar.Show(true);
		yield return new WaitForSeconds(0.1f);
		SceneLoadingBar.Show(false);
		while (SceneLoadingBar.isShown) {
			yield return new WaitForSeconds(0.1f);
		}

		rootContainer.SetActive(true);
		ConfigManager.AttachUIAudio(rootContainer);
   }

	/// <summary>
	/// Puts popUp on top. The previous top is unfocused unless it is the same popup, and any
	/// existing entry is removed first so a popup is never listed twice.
	/// </summary>
	public void AddToPopUpStack(PopUpBase2 popUp) {
		int popupCount = popUpStack.Count;
		// Hide current top popup
		if (popupCount > 0 && popUpStack[popupCount - 1] != popUp)
			popUpStack[popupCount - 1].OnUnfocused();

		// Add to top
		if (popUpStack.Contains(popUp))
			popUpStack.Remove(popUp);
		popUpStack.Add(popUp);

		// Set new popup as top ("focused")
		popUpStack[popUpStack.Count - 1].OnFocused();

		// Raises popUp above each stacked sibling under the same parent. Setting a higher sibling
		// index shifts the others down: with popUp at 2 and another at 5, popUp ends at 5 and the
		// other at 4.
		if (popUp.requiresTopOnOpen) {
			for (int i = 0; i < popUpStack.Count; i++) {
				if (popUpStack[i] != popUp && popUpStack[i].transform.parent == popUp.transform.parent) {
					if (popUpStack[i].transform.GetSiblingIndex() > popUp.transform.GetSiblingIndex())
						popUp.transform.SetSiblingIndex(popUpStack[i].transform.GetSiblingIndex());
				}
			}
		}
	}

	/// <summary>
	/// The top entry is refocused even when the removed popup was not on top.
	/// </summary>
	public void RemoveFromPopUpStack(PopUpBase2 popUp) {
		if (popUpStack.Contains(popUp))
			popUpStack.Remove(popUp);

		if (popUpStack.Count > 0)
			popUpStack[popUpStack.Count - 1].OnFocused();
	}

	/// <summary>
	/// Clears backPopUp first so that closing does not reopen a parent popup. It walks a copy,
	/// since Close removes the popup from the list.
	/// </summary>
	public void ClearPopUpStack() {
		PopUpBase2[] popUps = popUpStack.ToArray();
		for (int i = 0; i < popUps.Length; i++) {
			popUps[i].backPopUp = null;
			popUps[i].Close();
		}
	}

	/// <summary>
	/// Returns false on an empty stack; the type test also fails for a null top entry.
	/// </summary>
	public bool CloseLastPopUp()
    {
        int popupCount = popUpStack.Count;
        if (popupCount > 0 && popUpStack[popupCount - 1] is PopUpBase2)
        {
            popUpStack[popupCount - 1].Close();
            return true;
        }

        return false;
    }

	protected override void Update() {
		base.Update();
        // AsyncOperation progress stops at 0.9 while allowSceneActivation is false. The 0.89
        // threshold therefore marks a finished load whose scene may now be switched in.
        if (async != null)
        {
            float progress = async.progress;
            if (async.progress >= 0.89f)
            {
                progress = 1.0f;
                OnShowEmblemComplete();
            }
        }

		if (isFirstLoad) {
			isFirstLoad = false;
		}
	}

	public void StartGame(GameType gameType, string mapId, HeroStats char0stats = null, HeroStats char1stats = null) {
		if (async != null) {
			Debug.LogWarning("START GAME CALLED WHILE LOADING");
			return;
		}
		ConfigManager.gameTypeJustPlay = gameType;
		GameManager.isTutorial = false;
		GameManager.gameType = gameType;
		GameManager.versusGameIndex = 1;
		GameManager.mapId = mapId;
		GameManager.char0stats = char0stats;
		GameManager.char1stats = char1stats;
		// Copies the GUI tutorial's pending action and id into GameManager;
		// TutorialManagerGUI.instance must exist here.
		GameManager.onGoingTutActionGUI = TutorialManagerGUI.instance.listeningTutAction;
		GameManager.onGoingTutIdGUI = TutorialManagerGUI.instance.currentTutId;
		GameManager.lastGameLoserId = null;
		GameManager.lastGameLoserTeam = -1;
        StartCoroutine(LoadGame("Main Ingame"));
    }

    AsyncOperation async = null;

    IEnumerator LoadGame(string sceneName)
    {
        SceneLoadingBar.Show(true);
		async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
		async.allowSceneActivation = false;

        yield return async;
    }

    public void OnShowEmblemComplete()
    {
        if (async != null)
        {
             if (!async.allowSceneActivation)
            {
                async.allowSceneActivation = true;
            }
        }
    }

	/// <summary>
	/// Offers the key to popups from top to bottom, then to the current form, then to the base
	/// class. The first handler that returns true ends the search.
	/// </summary>
	public override bool ProcessKey(KeyCode key) {
		if (popUpStack.Count > 0) {
			for (int i = popUpStack.Count - 1; i >= 0; i--) {
				if (popUpStack[i].ProcessKey(key))
					return true;
			}
		}

		if (formCurrent != null && formCurrent.ProcessKey(key)) {
			return true;
		}

		return base.ProcessKey(key);
	}

	public void SetInputBlock(bool blocked) {
		isInputBlocked = blocked;

		inputBlocker.SetActive(blocked);
		InputManager.isKeysEnabled = !blocked;
	}

	[ReadOnly] public bool isInputBlocked = false;
	public GameObject inputBlocker;

	/// <summary>
	/// WaitForSeconds runs on scaled time, so at a time scale of zero the unblock would never
	/// arrive, and the call does nothing then. Each call starts its own timer, and the first timer
	/// to finish unblocks input.
	/// </summary>
	public void BlockInputFor(float blockTime) {
		if (Time.timeScale <= 0) return;
		SetInputBlock(true);
		StartCoroutine(WaitUnblockInput(blockTime));
	}

	IEnumerator WaitUnblockInput(float blockTime) {
		yield return new WaitForSeconds(blockTime);
		SetInputBlock(false);
	}

	/// <summary>
	/// The main menu container is hidden when a form other than the main menu is current, or when
	/// an opened full-screen popup is stacked. It is toggled only when its active state differs.
	/// </summary>
	public static void CheckFullScreen() {
		if (instance == null)
			return;

		bool fullScreen = false;
		if (formCurrent != FromMainMenu.instance) {
			fullScreen = true;
		}
		else {
			for (int i = 0; i < instance.popUpStack.Count; i++) {
				if (instance.popUpStack[i].isOpened && instance.popUpStack[i].isFullScreen) {
					fullScreen = true;
					break;
				}
			}
		}
		if (fullScreen && FromMainMenu.instance.container.activeSelf)
			FromMainMenu.instance.container.SetActive(false);
		else if (!fullScreen && !FromMainMenu.instance.container.activeSelf)
			FromMainMenu.instance.container.SetActive(true);
	}
}
