/*
 * Runs a scripted, step-by-step GUI tutorial from JSON config. Each tutorial id in
 * ConfigManager.CONFIG_TutorialsGUI holds a "dialogs" list: ShowTut starts one at dialog 0,
 * ShowDialog sets up each step (text, hand animation, focus box), and OnDialogNext advances until
 * the last dialog, where FinishTutorial records completion in the save data. Steps with an
 * "action" key set listeningTutAction, and game code reports player actions through
 * OnFinishAction. A matching report advances the step through FinishAction, either at once or
 * after a timed fade that Update counts down. Tutorials start either in config order through
 * TryShowNextTut or from screen events through HandleEvent, and a non-empty currentTutId keeps
 * both from starting another one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvneLin;
using LitJson;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;
using System;

public class TutorialManagerGUI : MonoBehaviour {
    /// <summary>
    /// When left unassigned, Awake builds one from a Resources prefab and places it beside this
    /// object.
    /// </summary>
    public DialogBox dialogBox; // Assign on prefab
    public CanvasGroup cgAll;
    /// <summary>
    /// Each dialog shows or hides it depending on the dialog's "hand" key, and most action steps
    /// also start its tap animation.
    /// </summary>
    public HandTarget hand;
    /// <summary>
    /// Frame placed over the control the player must use. ShowDialog hides it at the start of every
    /// step, and FinishTutorial hides it when a tutorial ends.
    /// </summary>
    public BoxedMask focusBox; // Assign on prefab
    bool _isOn;
    /// <summary>
    /// Setting this also sets ConfigManager.isOnGUITutorial, so other code can tell whether the
    /// tutorial GUI is active. _OnFinishAction ignores every report while it is false.
    /// </summary>
    public bool isOn{
        get{return _isOn;}
        set{
            _isOn = value;
            ConfigManager.isOnGUITutorial = _isOn;
            Debug.Log("SET IS ON TUT GUI " + _isOn);
        }
    }

    /// <summary>
    /// Id of the running tutorial, or null/empty when none is running. It selects the dialog list
    /// that ShowDialog and OnDialogNext index, and while it is set, HandleEvent ignores events and
    /// TryShowNextTut does nothing.
    /// </summary>
    [ReadOnly]
    public string currentTutId;
    /// <summary>
    /// The action that the current step waits for. OnDialogNext resets it to None before every
    /// step, and only a report equal to it advances the tutorial.
    /// </summary>
    [ReadOnly]
	public TutorialActionGUI listeningTutAction;

    /// <summary>
    /// Fade on this object. ShowTut plays it from the start, DelayFinishAction reverses it, and
    /// FinishAction plays it forward again.
    /// </summary>
    TweenAlpha twnAlpha_tut;
    bool[] oriSettings = new bool[21];

    /// <summary>
    /// Index into the current tutorial's "dialogs" array. Some action cases add to it before
    /// calling OnDialogNext so that steps are skipped.
    /// </summary>
    int currentDialogIndex = -1;
    /// <summary>
    /// Countdown in seconds for a pending delayed finish, where -1 means none is pending. Example:
    /// after DelayFinishAction(0.3f), Update subtracts deltaTime each frame until the value reaches
    /// 0 or below. On the following frame it is still above -1, so FinishAction runs and sets it
    /// back to -1.
    /// </summary>
    float curFinishActionDelay = -1;
    static TutorialManagerGUI _instance;
    /// <summary>
    /// True when the tutorial being shown was already marked done in the save data.
    /// </summary>
    bool isRedo = false;
    /// <summary>
    /// Toggled by SetBlockInput while WaitAchievement polls and while a delayed finish counts down.
    /// </summary>
    public GameObject inputBlocker;
    /// <summary>
    /// Read from config on the first ShowDialog and then reused to fill the "{tutorialHero}"
    /// placeholder in dialog text.
    /// </summary>
    private string tutHeroName;
    /// <summary>
    /// JSON of the step currently shown. FinishAction reads its "markFinish" key, so it must still
    /// hold the waiting step when the action completes.
    /// </summary>
    LitJson.JsonData dialogData;

    /// <summary>
    /// Optional callback set by DelayFinishAction. FinishAction runs it once and then clears it.
    /// </summary>
    System.Action delayFinishActionCallback;

    // Use this for initialization
    void Awake () {
        // Starts switched on through the setter. TryShowNextTut switches it off again before it
        // searches, and ShowTut switches it back on if a tutorial is found.
        isOn = true;
        _instance = this;
        twnAlpha_tut = GetComponent<TweenAlpha>();

        // Without an assigned dialog box, one is loaded from Resources and parented to this
        // object's parent. Its local transform is then zeroed, it is stretched to fill the parent,
        // and it starts hidden until a step is shown.
        if (dialogBox == null)
        {
            dialogBox = (Instantiate(Resources.Load<GameObject>("Prefabs/GUI2/DialogBox")) as GameObject).GetComponent<DialogBox>();
            dialogBox.transform.SetParent(transform.parent);
            dialogBox.transform.ZeroToParent(true, true, true);
            dialogBox.rectTransform().SetLeftRightTopBottom(0, 0, 0, 0);
            dialogBox.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the instance set in Awake. If that is null, it falls back to the first
    /// TutorialManagerGUI that EvneLin.Utils.FindSceneObjectsOfTypeAll returns, and it stays null
    /// if none is found.
    /// </summary>
    public static TutorialManagerGUI instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<TutorialManagerGUI>().FirstOrDefault();
            }
            return _instance;
        }
    }

    void Start () {
    }

    /// <summary>
    /// A tutorial with no save entry counts as not done. The ContainsKey test comes first so that
    /// "isDone" is only read on an existing entry.
    /// </summary>
    public static bool isTutDone(string tutId)
    {
        return ConfigManager.DATA_GAMESAVE["tutorialGUI"].ContainsKey(tutId) && ConfigManager.DATA_GAMESAVE["tutorialGUI"][tutId]["isDone"].ToBool();
    }

    /// <summary>
    /// Does nothing until all config has loaded, after the player skipped the tutorials, or while a
    /// tutorial is running. The scan starts at index 1, the same start FinishTutorial uses, and it
    /// passes over entries with a "trigger" key. Example: entries [x, A(trigger), B(done), C] start
    /// C. If no entry qualifies, isOn stays false.
    /// </summary>
    public void TryShowNextTut()
    {
        if (!ConfigManager.LOADED_ALL || ConfigManager.DATA_GAMESAVE["skippedTutorialGUI"].ToBool()) return;
        Debug.Log("TRY SHOW NEXT TUT " + currentTutId);
        if(string.IsNullOrEmpty(currentTutId)){
            isOn = false;
            for (int i = 1; i < ConfigManager.CONFIG_TutorialsGUI.Count; ++i)
            {
                string tutId = ConfigManager.CONFIG_TutorialsGUI.GetKeyByIndex(i);
                if (ConfigManager.CONFIG_TutorialsGUI[i].ContainsKey("trigger"))
                    continue;
                if (!ConfigManager.DATA_GAMESAVE["tutorialGUI"].ContainsKey(tutId) || !ConfigManager.DATA_GAMESAVE["tutorialGUI"][tutId]["isDone"].ToBool())
                {
                    ShowTut(tutId);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Drives the countdown started by DelayFinishAction. FinishAction runs in the frame after the
    /// value first reaches 0 or below, because the frame that reaches it only subtracts.
    /// </summary>
    void Update () {
        if (curFinishActionDelay > 0)
        {
            curFinishActionDelay -= Time.deltaTime;
        }
        else if(curFinishActionDelay > -1)
        {
            FinishAction();
        }
	}

    void SaveOriSettings(){
    }

    void RestoreOriSettings(){
    }

    /// <summary>
    /// Only sets the flags and does not call SaveGame, so they are written by the next save. The
    /// save entry for each id is indexed directly and is not created first.
    /// </summary>
    public static void MarkTutorialsAsFinished(params string[] tutIds){
        for (int i = 0; i < tutIds.Length; ++i)
        {
            ConfigManager.DATA_GAMESAVE["tutorialGUI"][tutIds[i]]["isDone"] = true;
        }
    }

    /// <summary>
    /// Marks the running tutorial done and saves at once. It leaves currentTutId, the dialog and
    /// isOn unchanged, so the steps that remain still play.
    /// </summary>
    public static void MarkCurrentTutAsFinished()
    {
		if (instance != null && !string.IsNullOrEmpty(instance.currentTutId))
        {
            ConfigManager.DATA_GAMESAVE["tutorialGUI"][instance.currentTutId]["isDone"] = true;
            ConfigManager.SaveGame();
        }
    }

    public static void FinishTutorial(string tutId, bool forceNextTut = false){

        // In the "MainGUI" scene, a finish for a tutorial other than the running one is ignored.
        // Outside that scene any id is accepted, but the GUI cleanup further down is skipped.
        bool isInMainScene = SceneManager.GetActiveScene().name == "MainGUI";

        if (isInMainScene && instance != null && tutId != instance.currentTutId)
            return;

		// The completion flag and its analytics event are recorded before the overall check below,
		// so the check already counts this tutorial as done.
		ConfigManager.DATA_GAMESAVE["tutorialGUI"][tutId]["isDone"] = true;
        AnalyticManager.Instance.ReportEvent("DoneTutGUI_" + tutId);

        // The overall completion check runs at most once per save, because it sets
        // doneTutorialGUI. It is also skipped after the player chose to skip the tutorials.
        if(!ConfigManager.DATA_GAMESAVE["skippedTutorialGUI"].ToBool() && !ConfigManager.DATA_GAMESAVE["doneTutorialGUI"].ToBool()){
            bool isDoneTut = true;
            // Finishing the last config entry counts as finishing everything without a scan.
            // Otherwise every entry from index 1 onward must have isDone true. Example: with five
            // entries, finishing index 2 while index 4 has no save entry leaves isDoneTut false.
            if (tutId != ConfigManager.CONFIG_TutorialsGUI.GetKeyByIndex(ConfigManager.CONFIG_TutorialsGUI.Count - 1))
            {
                for (int i = 1; i < ConfigManager.CONFIG_TutorialsGUI.Count; ++i)
                {
                    string t = ConfigManager.CONFIG_TutorialsGUI.GetKeyByIndex(i);
                    if (!ConfigManager.DATA_GAMESAVE["tutorialGUI"].ContainsKey(t) || !ConfigManager.DATA_GAMESAVE["tutorialGUI"][t].ContainsKey("isDone") || !ConfigManager.DATA_GAMESAVE["tutorialGUI"][t]["isDone"].ToBool())
                    {
                        isDoneTut = false;
                        break;
                    }
                }
            }
            // One-time completion effects: the doneTutorialGUI flag, the achievement, the rate-us
            // popup, an analytics event and the ftx2 game event.
            if(isDoneTut){
                ConfigManager.DATA_GAMESAVE["doneTutorialGUI"] = true;
                ConfigManager.UpdateAchievement(Achievement.achievementTutorialFinish);
				PopUpRateUs.instance.Open ();
                AnalyticManager.Instance.ReportEvent(EventCategory.TutorialFinishedGUI.ToString());
				ConfigManager.StartGameEvent (GameEvent.ftx2, true);
            }
        }

        Debug.Log("FINISH TUT GUI: " + tutId);

        // This single save persists both the tutorial's isDone flag and any doneTutorialGUI change
        // made above.
        ConfigManager.SaveGame();

        // currentTutId is cleared first because TryShowNextTut only searches when it is empty. The
        // focus box is hidden and isOn is set to false so that later action reports are ignored.
        if (isInMainScene && instance != null)
        {
            instance.currentTutId = null;
            instance.RestoreOriSettings();

            instance.focusBox.Hide();
            instance.isOn = false;

            // The next tutorial is chained straight away only when the last dialog has
            // "forceContinue" true or the caller forces it. Otherwise nothing runs until
            // TryShowNextTut or HandleEvent is called again.
            JsonData listDialogs = ConfigManager.CONFIG_TutorialsGUI[tutId]["dialogs"];
            if ((listDialogs[listDialogs.Count - 1].ContainsKey("forceContinue")
                && listDialogs[listDialogs.Count - 1]["forceContinue"].ToBool()) || forceNextTut)
            {
                instance.TryShowNextTut();
            }
        }
    }

    /// <summary>
    /// Unknown ids are logged and ignored, and showing the id that is already running does nothing.
    /// It does not check for a different running tutorial; its callers in this class guard against
    /// that by requiring an empty currentTutId.
    /// </summary>
    void ShowTut(string tutId){
        Debug.Log("GUI SHOW TUT " + tutId);
        if(!ConfigManager.CONFIG_TutorialsGUI.ContainsKey(tutId)){
            Debug.Log("TUTORIAL NOT EXIST: " + tutId);
            return;
        }

        if(currentTutId == tutId)
        {
            return;
        }

        if(instance != null){
            isOn = true;
            SaveOriSettings();

            Debug.Log("SHOW TUTORIAL GUI: " + tutId);
            currentTutId = tutId;

            // A tutorial that has never been started gets a save entry with isDone false, so the
            // isDone read below and the later writes find an existing object.
            if(!ConfigManager.DATA_GAMESAVE["tutorialGUI"].ContainsKey(tutId)){
				ConfigManager.DATA_GAMESAVE["tutorialGUI"][tutId] = new JsonData();
				ConfigManager.DATA_GAMESAVE["tutorialGUI"][tutId]["isDone"] = false;
            }

            isRedo = ConfigManager.DATA_GAMESAVE["tutorialGUI"][tutId]["isDone"].ToBool();

            twnAlpha_tut.PlayFromStart();
            // The start event is only reported when dialog 0 is actually shown. A first step that
            // is unavailable, skipped or jumped past makes ShowDialog return false.
            if (ShowDialog(0))
            {
                AnalyticManager.Instance.ReportEvent("StartTutGUI_" + tutId);
            }
        }
    }

    void SetBlockInput(bool isBlocked){
        inputBlocker.SetActive(isBlocked);
    }

    //return true if dialog is available to show
    bool ShowDialog(int dialogIndex){
        // The hero id comes from CONFIG_Game["tutorialHero"], and its display name is looked up in
        // CONFIG_CHARACTERS only once.
        if (tutHeroName == null)
        {
            tutHeroName = ConfigManager.CONFIG_CHARACTERS[ConfigManager.CONFIG_Game["tutorialHero"].ToString()]["name"].ToString();
        }

        currentDialogIndex = dialogIndex;
        // The step's JSON is read straight from the tutorial config each time a step is shown.
        dialogData = ConfigManager.CONFIG_TutorialsGUI[currentTutId]["dialogs"][currentDialogIndex];

        // Any "notAvailable" key, whatever its value, stops the step before anything is shown.
        // currentDialogIndex and dialogData have already moved to this step by then.
        if (dialogData.ContainsKey("notAvailable"))
            return false;

        // Each substitution only applies while the value still has its raw form: the text still
        // contains the placeholder, or "transPreset" is still a string name. A name is replaced
        // with the matching object from the config's "transPresets" entry.
        if(dialogData.ContainsKey("text") && dialogData["text"].ToString().Contains("{tutorialHero}")){
            dialogData["text"] = dialogData["text"].ToString().Replace("{tutorialHero}", tutHeroName);
        }

        if(dialogData.ContainsKey("transPreset") && dialogData["transPreset"].IsString){
            dialogData["transPreset"] = ConfigManager.CONFIG_TutorialsGUI["transPresets"][dialogData["transPreset"].ToString()];
        }

        bool dialogBlock = false;
        if(dialogData.ContainsKey("block") && dialogData["block"].ToBool()){
            dialogBlock = true;
        }
			
        // The focus box is cleared for every step, and only the action cases below place it again.
        focusBox.Hide();
        // Any "focus" key turns off hand interaction on the dialog box. The key's value is read,
        // but no case in the switch acts on it.
        bool allowDialogHandInteract = true;
        if(dialogData.ContainsKey("focus")){
            allowDialogHandInteract = false;
			string focus = dialogData["focus"].ToString();
			switch (focus) {
			default:break;
			}
        }

        //Check hand
        if(dialogData.ContainsKey("hand")){
            // Supported values are "tap", "hold" and "doubletap", where doubletap is the tap
            // animation called with true. Any other value shows the hand without starting an
            // animation here.
            hand.gameObject.SetActive(true);
            string h = dialogData["hand"].ToString();
            switch (h)
            {
                case "tap":
                    hand.PlayAnimTap();
                    break;
                case "hold":
                    hand.PlayAnimHold();
                    break;
                case "doubletap":
                    hand.PlayAnimTap(true);
                    break;
            }
        }else{
            hand.gameObject.SetActive(false);
        }

        bool allowContinue = true;

        //Check action -> disabled when not finish action
        if(dialogData.ContainsKey("action")){
            // Enum.Parse throws for a name that is not a TutorialActionGUI member, so the config's
            // "action" string must match an enum name exactly, including case.
            listeningTutAction = (TutorialActionGUI)Enum.Parse(typeof(TutorialActionGUI), dialogData["action"].ToString());
			Debug.Log ("TUT GUI SHOW DIALOG: " + listeningTutAction);
			switch (listeningTutAction) {
			case TutorialActionGUI.Intro:
				// A player who already owns a hero skips the whole tutorial. It is finished with
				// forceNextTut set, so the next one is chained, and nothing from this step is
				// shown.
				if(ConfigManager.GetOwnedHeroesCount() > 0){
					SkipToNextTut();
					return false;
				}
				break;
            case TutorialActionGUI.OpenScreenCube: //background + pop up fill
                // The Find paths must match the scene hierarchy. If one does not, Find returns
                // null and reading its position throws.
                focusBox.FocusOn(FromMainMenu.instance.transform.Find("Container/Fight-Hero-Store-Cube/Fight-Store-Cube-Hero-Inventory/Cube").position, new Vector2(200, 200));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.StartRollingCube:
                // Card 0 is selected and its info is shown before the open button is focused.
                FormCube.instance.indexCardSelected = 0;
                FormCube.instance.ShowInfoCube(null);
                focusBox.FocusOn(FormCube.instance.openButton.transform.position, new Vector2(300, 200));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.StopRollingCube:
                focusBox.FocusOn(new Vector3(0, 0, 0), new Vector2(1280, 800));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.DoneFirstCube:
                focusBox.FocusOn(new Vector3(0, 0, 0), new Vector2(1280, 800));
                break;
            case TutorialActionGUI.GoBack:
                focusBox.FocusOn(TopBar.instance.transform.Find("Button_Back Home/Button_Back").position, new Vector2(300, 150));
                hand.PlayAnimTap();
                break;
			case TutorialActionGUI.GotFirstHero:

				// Concatenating with "" turns a missing save value into an empty string. If the
				// player already has a current planet, three steps are skipped: the index grows by
				// 2 here and OnDialogNext adds 1. Example: from dialog 5 the tutorial shows dialog
				// 8.
				if(!string.IsNullOrEmpty ("" + ConfigManager.DATA_GAMESAVE ["currentPlanet"])){
					currentDialogIndex += 2;
					OnDialogNext ();
					return false;
				}
				break;
            case TutorialActionGUI.OpenFightScreen:
                focusBox.FocusOn(FromMainMenu.instance.transform.Find("Container/Fight-Hero-Store-Cube/Fight-Store-Cube-Hero-Inventory/Fight").position, new Vector2(300, 300));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.OpenGalaxyScreen:
                // The target button depends on whether the fight form is in survival mode.
                focusBox.FocusOn(FormFight.instance.transform.Find(FormFight.isSurvival ? "Button_Wall" : "Button_Galaxy").position, new Vector2(460, 732)); //top bar + full Y fight form
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.SelectFirstStarSystem:
                break;
            case TutorialActionGUI.EnterFirstStarSystem:
                focusBox.FocusOn(FormGalaxys.instance.button.transform.position, new Vector2(380, 140));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.SelectFirstPlanet:
                break;
            case TutorialActionGUI.EnterFirstPlanet:
                focusBox.FocusOn(FormGalaxys.instance.button.transform.position, new Vector2(380, 140));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.StrategyScreenIntro:
                break;
            case TutorialActionGUI.ConfirmLanding:
                // This overload of FocusOn receives the button's Transform instead of a position.
                focusBox.FocusOn(PopUpQuestionLand.instance.transform.Find("EditTeam_Done/Tab_QuestionLanding/Button_Land"), new Vector2(380, 140));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.SelectFirstEnemy:
                // Returns to galaxy play mode if the main menu is active. GetFirstEnemy is
                // evaluated right away as a coroutine argument; only the FocusOn call waits one
                // fixed update.
                if (FromMainMenu.instance.gameObject.activeSelf)
                    FromMainMenu.instance.ReturnToLastPlayingMode(GameType.Galaxy);
                hand.PlayAnimTap();
                StartCoroutine(DelayFocusOn(FormLanding.instance.listMap[FormLanding.idListMap].GetComponent<PlanetMap>().GetFirstEnemy().transform, new Vector2(200, 200)));
                break;
            case TutorialActionGUI.OpenActionPhase:
                focusBox.FocusOn(FormVSGalaxy.instance.fightButton.transform, new Vector2(380, 140));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.FightFirstEnemy:
                focusBox.FocusOn(FormVSGalaxy.instance.fightButton.transform, new Vector2(380, 140));
                hand.PlayAnimTap();
                break; 
            case TutorialActionGUI.WinFirstBoss:
                focusBox.FocusOn(FormVSGalaxy.instance.fightButton.transform, new Vector2(380, 140));
                hand.PlayAnimTap();

                break;
            case TutorialActionGUI.OpenScreenAchievement:
                // Before the first enemy of the target planet is defeated, the tutorial is
                // switched off and nothing is shown. currentTutId stays set.
                if (!isFirstPlanetEnemyDefeated())
                {
                    isOn = false;
                    return false;
                }

                // DailyReward is made non-interactive during this step. The ClaimFirstAchReward
                // step makes it interactive again.
                FromMainMenu.instance.transform.Find("Container/Quest-Daily-VideoGift-TopPlayer/DailyReward").GetComponent<Button>().interactable = false;
                focusBox.FocusOn(FromMainMenu.instance.transform.Find("Container/Quest-Daily-VideoGift-TopPlayer/Quest").position, new Vector2(200, 200)); // the notification button can be hidden
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.OpenAchievementTab:
                focusBox.FocusOn(PopUpAchievements.instance.textAchievementHide.transform.position + Vector3.up * 15, new Vector2(340, 120));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.ClaimFirstAchReward:
                // WaitAchievement blocks input until the quest list has loaded, then focuses
                // its first claim button. Vertical scrolling is locked so that button stays under
                // the focus box until the claim unlocks it.
                StartCoroutine(WaitAchievement());
                FromMainMenu.instance.transform.Find("Container/Quest-Daily-VideoGift-TopPlayer/DailyReward").GetComponent<Button>().interactable = true;
                PopUpAchievements.instance.srListQuest.vertical = false;
                break;
            case TutorialActionGUI.CloseReward:
                focusBox.FocusOn(new Vector3(0, 0, 0), new Vector2(1280, 800));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.SelectPlanetBoss:
                FromMainMenu.instance.ReturnToLastPlayingMode(GameType.Galaxy);
                hand.PlayAnimTap();
                // The boss is looked up now, on the current landing map, and is only focused after
                // one fixed update.
                StartCoroutine(DelayFocusOn(FormLanding.instance.listMap[FormLanding.idListMap].GetComponent<PlanetMap>().GetBoss().transform, new Vector2(200, 200)));
                break;
            case TutorialActionGUI.SelectPlanetBoss_second:
                FromMainMenu.instance.ReturnToLastPlayingMode(GameType.Galaxy);
                hand.PlayAnimTap();
                // The second boss step focuses whatever the landing form currently marks as
                // selected.
                StartCoroutine(DelayFocusOn(FormLanding.instance.effectSelected.transform, new Vector2(200, 200)));
                break;
            case TutorialActionGUI.LoseFirstBoss:
                focusBox.FocusOn(FormVSGalaxy.instance.fightButton.transform, new Vector2(380, 140));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.OpenScreenHero: //hand point
                
                // Shown only when every occupied team slot has zero or less health and the
                // survival map is not showing. Otherwise the tutorial is switched off and the
                // listened action is cleared.
                if (!isAllHeroesDead()
                    || ConfigManager.IsShowingSurvivalMap()
                    )
                {
                    isOn = false;
                    listeningTutAction = TutorialActionGUI.None;
                    return false;
                }
                    
                focusBox.FocusOn(FromMainMenu.instance.transform.Find("Container/Fight-Hero-Store-Cube/Fight-Store-Cube-Hero-Inventory/Hero").position, new Vector2(200, 200));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.OpenScreenUpgrade:
                // The Info Right popup button is disabled before the upgrade button is focused.
                FormHero.instance.transform.Find("Info Right/Button_popup").GetComponent<Button>().interactable = false;
                focusBox.FocusOn(FormHero.instance.buttonUpgrade.transform.position, new Vector2(380, 140));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.OpenSkills:
                focusBox.FocusOn(FormUpdate.instance.buttonSkills_L.transform.GetChild(0), new Vector2(200, 200));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.ShowSkill2Req:
                RectTransform rtSkill = FormUpdate.instance.skillList[1].GetComponent<Image>().rectTransform;
                // The box matches the second skill's rect size and is offset by half of it, plus
                // 22 on Y. Example: a 200x100 rect gives size (200, 100) and offset (-100, -28).
                // It is passed true for fromStart and false for trackWorldPos, and this step turns
                // off hand interaction on the dialog.
                focusBox.FocusOn(FormUpdate.instance.skillList[1].transform, new Vector2(rtSkill.rect.width, rtSkill.rect.height), true, false,
                    new Vector3(-rtSkill.rect.width / 2, -rtSkill.rect.height / 2 + 22, 0));
                allowDialogHandInteract = false;
                break;
            case TutorialActionGUI.SelectUpgradeSpell:
                focusBox.FocusOn(Find2ndSkillUnlockTrans(), new Vector2(200, 200));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.StartUpgrading:
                // The popup is forced into upgrade mode before its upgrade button is focused.
                PopUpUpdate.instance.modeSelected = Mode.Upgrade;
                focusBox.FocusOn(FormUpdate.instance.popUpUpgradeIndex.buttonUpgrade.transform.position, new Vector2(380, 140));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.WaitUpgrading:
                break;
            case TutorialActionGUI.GoHome:
                focusBox.FocusOn(TopBar.instance.transform.Find("Button_Back Home/Button_Home").position, new Vector2(300, 150));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.OpenFightScreen_Boss:
                break;
            case TutorialActionGUI.OpenReviveMenu:
                // Gives a revive potion first so that the revive group has an item for the
                // UseRevive step to find.
                GiveFreeRevive();
                focusBox.FocusOn(FormVSGalaxy.instance.itemGeneral[1].transform, new Vector2(200, 200));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.UseRevive:
                // FindReviveItem(true) also disables every other revive item and the group toggle,
                // so only the focused item stays usable.
                focusBox.FocusOn(FindReviveItem(true), new Vector2(200, 200));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.OpenHealMenu:
                GiveFreeHeal();
                focusBox.FocusOn(FormVSGalaxy.instance.itemGeneral[0].transform, new Vector2(200, 200));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.UseHeal:
                focusBox.FocusOn(FindHealItem(true), new Vector2(200, 200));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.OpenScreenHero_emblem: //hand point
                // Requires the first galaxy's last planet boss to be beaten and the survival map
                // to be hidden. The current node is then marked won and the planet is left before
                // the Hero button is pointed at.
                if(!isFirstPlanetBossDefeated()
                    || ConfigManager.IsShowingSurvivalMap())
                {
                    isOn = false;
                    listeningTutAction = TutorialActionGUI.None;
                    return false;
                }

                ConfigManager.SetWinCurrentNode();
				ConfigManager.LeaveCurrentPlanet ();
                focusBox.FocusOn(FromMainMenu.instance.transform.Find("Container/Fight-Hero-Store-Cube/Fight-Store-Cube-Hero-Inventory/Hero").position, new Vector2(200, 200));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.OpenScreenEmblem:
                focusBox.FocusOn(FormUpdate.instance.emblemHide.transform.position, new Vector2(300, 180));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.EquipEmblem:
                focusBox.FocusOn(FormUpdate.instance.emblemList[0].textEquipItem.transform.position + Vector3.up * 15, new Vector2(270, 140));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.CongratSecondSlot:
                // A locked second slot or the survival map stops this step and switches the
                // tutorial off.
                if (ConfigManager.DATA_GAMESAVE["teamHeroes"][1].ToString() == "Locked"
                    || ConfigManager.IsShowingSurvivalMap()
                    ){
					listeningTutAction = TutorialActionGUI.None;
                    isOn = false;
                    return false;
                }
                ConfigManager.LeaveCurrentPlanet ();
				// When the second slot already holds a hero (neither "Locked" nor "Empty"), the
				// congratulation is skipped and the next step is shown.
				if(!ConfigManager.DATA_GAMESAVE["teamHeroes"][1].ToString().In("Locked", "Empty")){
					OnDialogNext ();
					return false;
				}
                break;
            case TutorialActionGUI.OpenScreenCube_second: //hand point
                // With more than one hero already owned, five steps are skipped: the index grows
                // by 4 here and OnDialogNext adds 1. Example: from dialog 10 the tutorial shows
                // dialog 15.
                if (ConfigManager.GetOwnedHeroesCount() > 1){
					currentDialogIndex += 4;
					OnDialogNext ();
					return false;
				}
				// The save's "gacha_tutorial" count is raised to 1 when it is zero or negative, so
				// the player has one tutorial roll to use.
				if (ConfigManager.DATA_GAMESAVE ["gacha"] ["gacha_tutorial"].ToInt () <= 0) {
					ConfigManager.DATA_GAMESAVE ["gacha"] ["gacha_tutorial"] = 1;
				}
                focusBox.FocusOn(FromMainMenu.instance.transform.Find("Container/Fight-Hero-Store-Cube/Fight-Store-Cube-Hero-Inventory/Cube").position, new Vector2(200, 200));
                hand.PlayAnimTap();
                break;
            case TutorialActionGUI.SelectCubeType_tutorial:
                focusBox.FocusOn(GetTutorialCubeTransform(), new Vector2(440, 180));
                hand.PlayAnimTap();
                break;
			case TutorialActionGUI.OpenFightScreen_2ndSystem:
				// Goes to the home form first so that the main menu's Fight button exists to
				// focus.
				TopBar.instance.HomeForm ();
				focusBox.FocusOn(FromMainMenu.instance.transform.Find("Container/Fight-Hero-Store-Cube/Fight-Store-Cube-Hero-Inventory/Fight").position, new Vector2(200, 200));
				hand.PlayAnimTap();
				break;
			case TutorialActionGUI.SelectSecondStarSystem:
				focusBox.FocusOn(FormGalaxys.instance.starObj[1].transform, new Vector2(200, 200));
				hand.PlayAnimTap();
				break;
			case TutorialActionGUI.EnterSecondStarSystem:
				focusBox.FocusOn(FormGalaxys.instance.button.transform.position, new Vector2(380, 140));
				hand.PlayAnimTap();
				break;
			case TutorialActionGUI.OpenSecondHeroSlot:
				// When the second slot is already filled, three steps are skipped (2 here plus 1
				// in OnDialogNext). An empty or locked slot falls through and focuses that slot.
				if (ConfigManager.DATA_GAMESAVE ["teamHeroes"][1].ToString().In("Locked", "Empty")) {
				} else {
					currentDialogIndex += 2;
					OnDialogNext ();	
					return false;
				}
				focusBox.FocusOn(PopUpQuestionLand.instance.heroMyTeam[1].transform, new Vector2(227, 624));
				hand.PlayAnimTap();
				break;
			case TutorialActionGUI.EquipSecondHeroSlot:
				// GetFirstAvailHeroCard returns null when no unlocked card with a hero id exists.
				focusBox.FocusOn(GetFirstAvailHeroCard(), new Vector2(184, 252));
				hand.PlayAnimTap();
				break;
			case TutorialActionGUI.CloseTeamSetup:
				focusBox.FocusOn(PopUpQuestionLand.instance.buttonDone.transform, new Vector2(404, 102));
				hand.PlayAnimTap();
				break;
			default:break;
			}
        }

        // Every step that reaches this point must have a "text" key. OnDialogNext is passed as the
        // dialog box's callback for moving to the next step.
        string text = dialogData["text"].ToString();
		dialogBox.ShowDialog (text, OnDialogNext, dialogData, dialogBlock, allowDialogHandInteract, allowContinue);
        return true;
    }
    /// <summary>
    /// Sets revive_1 to 1 only when it is missing or exactly 0. Positive and negative counts are
    /// left unchanged.
    /// </summary>
    public void GiveFreeRevive()
    {
        if (ConfigManager.DATA_GAMESAVE ["inventory"]["potions"].ContainsKey ("revive_1")==false || ConfigManager.DATA_GAMESAVE ["inventory"]["potions"]["revive_1"].ToInt() == 0) {
            ConfigManager.DATA_GAMESAVE ["inventory"]["potions"]["revive_1"] = 1;
        }
    }
    /// <summary>
    /// Same rule as GiveFreeRevive, applied to heal_1.
    /// </summary>
    public void GiveFreeHeal()
    {
        if (ConfigManager.DATA_GAMESAVE ["inventory"]["potions"].ContainsKey ("heal_1") == false ||
            ConfigManager.DATA_GAMESAVE ["inventory"]["potions"]["heal_1"].ToInt () == 0) {
            ConfigManager.DATA_GAMESAVE ["inventory"]["potions"]["heal_1"] = 1;
        }
    }
    /// <summary>
    /// Finishes the running tutorial with forceNextTut, so in the main scene the next tutorial
    /// starts at once.
    /// </summary>
    void SkipToNextTut()
    {
        FinishTutorial(currentTutId, true);
    }

    /// <summary>
    /// Takes the first key of the skill unlock requirement at index 1 as a child name under the
    /// upgrade table. It returns null if no child has that name.
    /// </summary>
    Transform Find2ndSkillUnlockTrans()
    {
        JsonData requirement = ConfigManager.GetSkillUnlockRequirement(FormUpdate.idHeroActive, 1);
        string requiredStat = requirement.GetKeyByIndex(0);
        return FormUpdate.instance.transform.Find("TableRight/Upgrade active/6IndexHero/" + requiredStat);
    }

    /// <summary>
    /// Returns the first card that has a hero id and whose lock object is inactive, or null if
    /// there is none.
    /// </summary>
    Transform GetFirstAvailHeroCard(){
        Transform trans = null;
        for (int i = 0; i < PopUpQuestionLand.instance.listAllHero.Length; ++i)
        {
            if (string.IsNullOrEmpty(PopUpQuestionLand.instance.listAllHero[i].idHero)) continue;
            if (PopUpQuestionLand.instance.listAllHero[i].lockObject.activeSelf) continue;
			trans = PopUpQuestionLand.instance.listAllHero [i].transform;
            break;
        }
        return trans;
    }

    /// <summary>
    /// Waits one WaitForFixedUpdate before calling FocusOn. By default the box starts from the
    /// beginning, tracks the world position and uses no offset.
    /// </summary>
    IEnumerator DelayFocusOn(Transform trans, Vector2 size, 
        bool fromStart = true, bool trackWorldPos = true, Vector3 offset = new Vector3())
    {
        yield return new WaitForFixedUpdate();
        focusBox.FocusOn(trans, size, fromStart, trackWorldPos, offset);
    }

    /// <summary>
    /// Blocks input and checks once per fixed update until the achievements loading object is
    /// inactive. It then unblocks input and focuses the claim button of the first daily quest item.
    /// Input stays blocked for as long as the loading object remains active.
    /// </summary>
    IEnumerator WaitAchievement(){
        SetBlockInput(true);
        while(true){
            yield return new WaitForFixedUpdate();

            if (!PopUpAchievements.instance.loading.activeSelf)
                break;
        }
        SetBlockInput(false);

        focusBox.FocusOn(PopUpAchievements.instance.listDailyQuests.items[0].GetComponent<ListDailyQuestItem>().btnClaim.transform, new Vector2(380, 140));
        hand.PlayAnimTap();
    }

    /// <summary>
    /// Returns the first cube card whose id is "gacha_tutorial", or null if there is none.
    /// </summary>
    public Transform GetTutorialCubeTransform()
    {
        for (int i =0; i < FormCube.instance.listAllCard.Length; ++i)
        {
			if (FormCube.instance.listAllCard [i].idCube == "gacha_tutorial") {
				return FormCube.instance.listAllCard [i].transform;
			}
        }
        return null;
    }

    /// <summary>
    /// Searches item group 1 for the first non-null child whose amount text parses to a positive
    /// number. int.Parse throws on non-numeric text. With disableOthers set, every other non-null
    /// child's Button is disabled, and the group's Toggle is disabled once an item is found.
    /// Example: amounts "", "0", "2", "3" pick the third child and disable the other three.
    /// </summary>
    public Transform FindReviveItem(bool disableOthers)
    {
        Transform itemFound = null;
        for (int i = 0; i < FormVSGalaxy.instance.itemGeneral[1].itemChild.Length; ++i)
        {
            if (FormVSGalaxy.instance.itemGeneral[1].itemChild[i] != null)
            {
                if (itemFound == null && !string.IsNullOrEmpty(FormVSGalaxy.instance.itemGeneral[1].itemChild[i].amountText.text) && int.Parse(FormVSGalaxy.instance.itemGeneral[1].itemChild[i].amountText.text) > 0)
                {
                    itemFound = FormVSGalaxy.instance.itemGeneral[1].itemChild[i].transform;
                }
                else
                {
                    if (disableOthers)
                        FormVSGalaxy.instance.itemGeneral[1].itemChild[i].GetComponent<Button>().interactable = false;
                }
            }
        }

        if(itemFound != null && disableOthers)
        {
            FormVSGalaxy.instance.itemGeneral[1].GetComponent<Toggle>().interactable = false;
        }

        return itemFound;
    }

    /// <summary>
    /// Same search as FindReviveItem, applied to item group 0.
    /// </summary>
    public Transform FindHealItem(bool disableOthers)
    {
        Transform itemFound = null;
        for (int i = 0; i < FormVSGalaxy.instance.itemGeneral[0].itemChild.Length; ++i)
        {
            if (FormVSGalaxy.instance.itemGeneral[0].itemChild[i] != null)
            {
                if (itemFound == null && !string.IsNullOrEmpty(FormVSGalaxy.instance.itemGeneral[0].itemChild[i].amountText.text) && int.Parse(FormVSGalaxy.instance.itemGeneral[0].itemChild[i].amountText.text) > 0)
                {
                    itemFound = FormVSGalaxy.instance.itemGeneral[0].itemChild[i].transform;
                }
                else
                {
                    if (disableOthers)
                        FormVSGalaxy.instance.itemGeneral[0].itemChild[i].GetComponent<Button>().interactable = false;
                }
            }
        }

        if (itemFound != null && disableOthers)
        {
            FormVSGalaxy.instance.itemGeneral[0].GetComponent<Toggle>().interactable = false;
        }

        return itemFound;
    }

    /// <summary>
    /// Walks the teamHealth slots and reads teamHeroes at the same index, ignoring "Locked" and
    /// "Empty" slots. An occupied slot with health above 0 returns false, and an empty list returns
    /// true. Example: heroes [A, Empty] with health [0, 50] returns true.
    /// </summary>
    public bool isAllHeroesDead()
    {
        for (int i = 0; i < ConfigManager.DATA_GAMESAVE["teamHealth"].Count; ++i)
        {
            if (!ConfigManager.DATA_GAMESAVE["teamHeroes"][i].ToString().In("Locked", "Empty")
                    && ConfigManager.DATA_GAMESAVE["teamHealth"][i].ToFloat() > 0)
            {
                return false;
            }
            
        }
        return true;
    }

    /// <summary>
    /// Checks the last planet of the first galaxy in config. It returns true once that planet's
    /// save has at least one entry in currentDefeatedEnemies, and missing save entries give false.
    /// </summary>
    public bool isFirstPlanetEnemyDefeated()
    {
        string galaxyKey = ConfigManager.CONFIG_GALAXY.GetKeyByIndex(0);
        string planetKey_boss = ConfigManager.CONFIG_GALAXY[0]["planets"].GetKeyByIndex(ConfigManager.CONFIG_GALAXY[0]["planets"].Count - 1);
        if (ConfigManager.DATA_GAMESAVE["galaxy"].ContainsKey(galaxyKey)
            && ConfigManager.DATA_GAMESAVE["galaxy"][galaxyKey]["planets"].ContainsKey(planetKey_boss)
            && ConfigManager.DATA_GAMESAVE["galaxy"][galaxyKey]["planets"][planetKey_boss]["currentDefeatedEnemies"].Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same planet lookup as isFirstPlanetEnemyDefeated, but it requires bossKills above 0.
    /// </summary>
    public bool isFirstPlanetBossDefeated()
    {
        string galaxyKey = ConfigManager.CONFIG_GALAXY.GetKeyByIndex(0);
        string planetKey_boss = ConfigManager.CONFIG_GALAXY[0]["planets"].GetKeyByIndex(ConfigManager.CONFIG_GALAXY[0]["planets"].Count - 1);
        if (ConfigManager.DATA_GAMESAVE["galaxy"].ContainsKey(galaxyKey)
            && ConfigManager.DATA_GAMESAVE["galaxy"][galaxyKey]["planets"].ContainsKey(planetKey_boss)
            && ConfigManager.DATA_GAMESAVE["galaxy"][galaxyKey]["planets"][planetKey_boss]["bossKills"].ToInt() > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clears the listened action and then shows the next dialog if one exists; otherwise it hides
    /// the dialog box and finishes the tutorial. Example: with 4 dialogs, index 2 moves to dialog
    /// 3, and index 3 finishes the tutorial.
    /// </summary>
    void OnDialogNext(){
        listeningTutAction = TutorialActionGUI.None;
        if (ConfigManager.CONFIG_TutorialsGUI[currentTutId]["dialogs"].Count - 1 > currentDialogIndex)
        {
            ShowDialog(currentDialogIndex + 1);
        }
        else
        {
            dialogBox.HideDialog();
            FinishTutorial(currentTutId);
        }
    }

    /// <summary>
    /// Ignored while a delay is already pending, so the first request's delay and callback win. It
    /// blocks input, fades out both the dialog and the tutorial, makes the dialog non-interactive
    /// and starts the countdown that Update watches.
    /// </summary>
    static void DelayFinishAction(float delay, System.Action callback = null){

        Debug.Log("START DELAY FINISH ACTION");
		if (TutorialManagerGUI.instance.curFinishActionDelay > -1) {
			return;
		}
        TutorialManagerGUI.instance.SetBlockInput(true);
        TutorialManagerGUI.instance.dialogBox.twnAlpha_all.PlayReverse();
        TutorialManagerGUI.instance.dialogBox.cgDialog.interactable = false;
        TutorialManagerGUI.instance.twnAlpha_tut.PlayReverse();
        TutorialManagerGUI.instance.curFinishActionDelay = delay;
        TutorialManagerGUI.instance.delayFinishActionCallback = callback;
    }

    /// <summary>
    /// Runs either directly from _OnFinishAction or from Update after a delay. It clears the
    /// countdown and unblocks input whichever way it was reached.
    /// </summary>
    void FinishAction(){

        // A step with "markFinish" true records the tutorial as done and saves before the
        // remaining steps play.
        if (dialogData.ContainsKey("markFinish") && dialogData["markFinish"].ToBool())
        {
            MarkCurrentTutAsFinished();
        }

        if (delayFinishActionCallback != null)
        {
            delayFinishActionCallback();
            delayFinishActionCallback = null;
        }

        Debug.Log("STOP DELAY FINISH ACTION");
        curFinishActionDelay = -1;

        instance.SetBlockInput(false);
        twnAlpha_tut.PlayForward();
        OnDialogNext();
    }

    /// <summary>
    /// Entry point for game code to report a player action. It does nothing when no instance
    /// exists.
    /// </summary>
    public static void OnFinishAction(TutorialActionGUI tutAction){
        if(instance != null){
            instance._OnFinishAction(tutAction);
        }
    }

    /// <summary>
    /// Acts only while the tutorial is on, running, and waiting for exactly this action. Cases that
    /// call DelayFinishAction return and advance later. Every other case falls through to an
    /// immediate FinishAction, sometimes after a small side effect.
    /// </summary>
    public void _OnFinishAction(TutorialActionGUI tutAction){
        if (instance != null && instance.isOn && instance.listeningTutAction == tutAction && instance.currentTutId != null)
        {
            switch (tutAction)
            {
                case TutorialActionGUI.OpenScreenCube:
                    break;
                case TutorialActionGUI.StartRollingCube:
                    break;
                case TutorialActionGUI.StopRollingCube:
                    // Waits 6 seconds before advancing.
                    DelayFinishAction(6);
                    return;
                case TutorialActionGUI.OpenFightScreen:
                    break;
                case TutorialActionGUI.OpenGalaxyScreen:
                    DelayFinishAction(0.2f);
                    return;
                case TutorialActionGUI.SelectFirstStarSystem:
                    break;
                case TutorialActionGUI.EnterFirstStarSystem:
                    break;
                case TutorialActionGUI.SelectFirstPlanet:
                    break;
                case TutorialActionGUI.EnterFirstPlanet:
                    break;
                case TutorialActionGUI.StrategyScreenIntro:
                    break;
                case TutorialActionGUI.OpenLandConfirm:
                    break;
                case TutorialActionGUI.ConfirmLanding:
                    break;
                case TutorialActionGUI.SelectFirstEnemy:
                    break;
                case TutorialActionGUI.OpenActionPhase:
                    break;
                case TutorialActionGUI.OpenScreenAchievement:
                    DelayFinishAction(0.3f);
                    return;
                case TutorialActionGUI.ClaimFirstAchReward:
                    // Restores the vertical scrolling that the ClaimFirstAchReward step turned
                    // off.
                    PopUpAchievements.instance.srListQuest.vertical = true;
                    break;
                case TutorialActionGUI.CloseReward:
                    DelayFinishAction(0.3f);
                    return;
                case TutorialActionGUI.SelectPlanetBoss:
                    break;
                case TutorialActionGUI.OpenScreenHero:
                    // Selects the knocked-out hero's card on the hero form before the tutorial
                    // advances.
                    SelectDeadHeroCard();
                    break;
                case TutorialActionGUI.OpenScreenUpgrade:
                    break;
                case TutorialActionGUI.SelectUpgradeSpell:
                    break;
                case TutorialActionGUI.StartUpgrading:
                    break;
                case TutorialActionGUI.WaitUpgrading:
                    break;
                case TutorialActionGUI.GoHome:
                    // Going home also returns to galaxy play mode before the next step.
                    FromMainMenu.instance.ReturnToLastPlayingMode(GameType.Galaxy);
                    break;
                case TutorialActionGUI.OpenFightScreen_Boss:
                    break;
                case TutorialActionGUI.OpenReviveMenu:
                    break;
                case TutorialActionGUI.UseRevive:
                    break;
                case TutorialActionGUI.OpenScreenEmblem:
                    break;
                case TutorialActionGUI.EquipEmblem:
                    break;
                case TutorialActionGUI.SelectCubeType_tutorial:
                    break;
				case TutorialActionGUI.SelectSecondStarSystem:
					break;
				case TutorialActionGUI.EnterSecondStarSystem:
					break;
				case TutorialActionGUI.OpenSecondHeroSlot:
					break;
				case TutorialActionGUI.EquipSecondHeroSlot:
					break;
				case TutorialActionGUI.CloseTeamSetup:
					break;
				default:break;
            }
            FinishAction();
        }
    }

    /// <summary>
    /// Finds the first team slot with health of 0 or less and shows the hero card whose idHero
    /// equals that slot's teamHeroes value. Nothing changes if no slot or no card matches.
    /// </summary>
    void SelectDeadHeroCard(){
        string heroId = null;
        for (int i = 0; i < ConfigManager.DATA_GAMESAVE["teamHealth"].Count; ++i)
        {
            if (ConfigManager.DATA_GAMESAVE["teamHealth"][i].ToFloat() <= 0)
            {
                heroId = ConfigManager.DATA_GAMESAVE["teamHeroes"][i].ToString();
                break;
            }
        }

        if (heroId != null)
        {
            for (int i = 0; i < FormHero.instance.cardHero.Length; ++i)
            {
                if (FormHero.instance.cardHero[i].idHero == heroId)
                {
                    FormHero.instance.ShowHeroActive(FormHero.instance.cardHero[i]);
                    break;
                }
            }
        }
    }

    void ToMainMenu(){
        TopBar.instance.HomeForm();
    }

    /// <summary>
    /// An event counts as handled when the tutorial named after the event id is done.
    /// </summary>
    public static bool isEventHandled(TutEventIdGUI eventId){
        return isTutDone(eventId.ToString());
    }

    public void HandleEvent(TutEventConGUI e)
    {
        Debug.Log("TUT GUI HANDLE EVENT: " + e.ToString());

        // A running tutorial blocks every event, so events are not queued and are lost until it
        // finishes.
        if (!string.IsNullOrEmpty(currentTutId))
        {
            Debug.Log("TUT GUI HANDLE EVENT BLOCKED: " + currentTutId);
            return;
        }

        switch (e)
        {
            // On the home screen the checks run in this order, and at most one of them acts per
            // event. E3 needs at least one galaxy loss: it is shown when no hero has skill 1, and
            // otherwise E3 and E3a are marked done without being shown or saved.
            case TutEventConGUI.Open_HomeScreen:
                if (!isEventHandled(TutEventIdGUI.E3)
                    && ConfigManager.DATA_GAMESAVE["lossesGalaxy"].ToInt() > 0)
                {
                    if (!ConfigManager.AnyHeroHasSkill(1))
                    {
                        ShowTut(TutEventIdGUI.E3.ToString());
                    }
                    else
                    {
						TutorialManagerGUI.MarkTutorialsAsFinished (new string[]{TutEventIdGUI.E3.ToString (), TutEventIdGUI.E3a.ToString ()});
                    }
                }
                else if (!isEventHandled(TutEventIdGUI.E5)
                        && ConfigManager.DATA_GAMESAVE["dailyQuests"].ContainsKey("tutorialQuest1")
                        && ConfigManager.DATA_GAMESAVE["dailyQuests"]["tutorialQuest1"]["progress"].ToFloat() >= 100
                        && !ConfigManager.DATA_GAMESAVE["dailyQuests"]["tutorialQuest1"]["isClaimed"].ToBool())
                {
                    ShowTut(TutEventIdGUI.E5.ToString());
                }
                else if (!isEventHandled(TutEventIdGUI.E6)
                            && ConfigManager.GetTotalUnlockedEmblems() > 0)
                { 
                    if (IsAnyEmblemEquipped())
                    {
						TutorialManagerGUI.MarkTutorialsAsFinished (new string[]{ TutEventIdGUI.E6.ToString (), TutEventIdGUI.E6a.ToString () });
                    }
                    else
                    {
                        ShowTut(TutEventIdGUI.E6.ToString());
                    }
                }
                else if (!isEventHandled(TutEventIdGUI.E7) 
                    && ConfigManager.DATA_GAMESAVE["teamHeroes"][1].ToString() != "Locked")
                {
					// With two or more heroes unlocked, E7 is not shown but marked done.
					if (ConfigManager.GetTotalHeroesUnlocked () < 2) {
						ShowTut (TutEventIdGUI.E7.ToString ());
					} else {
						MarkTutorialsAsFinished (TutEventIdGUI.E7.ToString ());
					}
                }
                break;
            case TutEventConGUI.Open_UpgradeScreen:
                // E3a needs the active hero's skill 1 to still be locked and CanUnlockSkill1 to be
                // true. Otherwise the event does nothing and can trigger it again later.
                if (!isEventHandled(TutEventIdGUI.E3a) && 
                    !ConfigManager.DATA_GAMESAVE["bosses"][FormUpdate.idHeroActive]["unlockSkill"][1].ToBool())
                {
                    if (CanUnlockSkill1()) { 
                        ShowTut(TutEventIdGUI.E3a.ToString());
                    }
                }
                break;
            case TutEventConGUI.Open_EmblemScreen:
                if (!isEventHandled(TutEventIdGUI.E6a))
                {
                    ShowTut(TutEventIdGUI.E6a.ToString());
                }
                break;
            case TutEventConGUI.Open_PreLandScreen:
                // E8 needs at least two unlocked heroes and the second team slot set to "Empty".
                if (!isEventHandled(TutEventIdGUI.E8) 
                            && ConfigManager.GetTotalHeroesUnlocked() >= 2
                            && ConfigManager.DATA_GAMESAVE["teamHeroes"][1].ToString() == "Empty")
                {
                    ShowTut(TutEventIdGUI.E8.ToString());
                }
                break;
            case TutEventConGUI.Select_KOHero:
                // E4 is shown the first time a knocked-out hero is selected.
                if (!isEventHandled(TutEventIdGUI.E4))
                {
                    ShowTut(TutEventIdGUI.E4.ToString());
                }
                break;
        }
    }

    /// <summary>
    /// True only when both the saved gold and the saved rep are at least the index 0 upgrade costs.
    /// Equal amounts count as enough.
    /// </summary>
    public bool CanUnlockSkill1()
    {
        bool canUnlock = false;
        if (ConfigManager.GetUpgradeGold(0) <= ConfigManager.DATA_GAMESAVE["gold"].ToFloat()
            && ConfigManager.GetUpgradeRep(0) <= ConfigManager.DATA_GAMESAVE["rep"].ToFloat())
        {
            canUnlock = true;
        }
        return canUnlock;
    }

    /// <summary>
    /// True as soon as any bosses entry has a non-empty "emblem" value. An empty bosses list
    /// returns false.
    /// </summary>
    public bool IsAnyEmblemEquipped()
    {
        for (int i = 0; i < ConfigManager.DATA_GAMESAVE["bosses"].Count; ++i)
        {
            if (!string.IsNullOrEmpty(ConfigManager.DATA_GAMESAVE["bosses"][i]["emblem"].ToString()))
            {
                return true;
            }
        }
        return false;
    }
}
