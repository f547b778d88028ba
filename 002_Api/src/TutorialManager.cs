/*
 * Runs a step-by-step, config-driven tutorial on top of a live match between the player character
 * (char0) and an opponent (char1). TryShowNextTut picks the first unfinished tutorial whose
 * requirements are met and arms isOn. ShowTut snapshots the match flags with SaveOriSettings and
 * opens dialog 0. Each ShowDialog call locks the player down, then unlocks, focuses and scripts
 * only what that dialog's "action" needs, and stores that action in listeningTutAction. Reports
 * come in through OnFinishAction (here from OnSelectControl and Update's ultimate-charge poll) and
 * advance via OnDialogNext, directly or after a countdown run by Update, until the last dialog
 * calls FinishTutorial, which saves progress and restores the snapshot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class TutorialManager : MonoBehaviour {

    public static float slomoDuration = 5f;
    public static float slomoTimeScale = 0.01f;
    public static float tutGap = 5f;

    public CanvasGroup cgAll;
    public TweenAlpha twnControlSelector;
    public HandTarget hand;
    public BoxedMask focusBox;
    public GameObject rangeMeasurer;
    public GameObject heavyAttackHint;
    public Transform heavyAttackHintAnchor;
    public ListBase lstChecklist;

    /// <summary>
    /// Backing field for isOn. While it is false, ShowTut refuses to start and OnFinishAction
    /// ignores every report. TryShowNextTut sets it; FinishTutorial and the locked-skill path in
    /// ShowDialog clear it.
    /// </summary>
    bool _isOn;

    public bool isOn
    {
        get { return _isOn; }
        set { _isOn = value; }
    }

    public UnityEngine.UI.Image imgMain;
    TweenAlpha twnAlpha_main;
    TweenScale twnScale_main;
    TweenAlpha twnAlpha_tut;

    /// <summary>
    /// Set in Awake. The static methods reach all per-scene state through it, and FinishTutorial
    /// and OnFinishAction do nothing while it is null.
    /// </summary>
    public static TutorialManager instance;
    /// <summary>
    /// -1 means no slow-motion window. Update counts a positive value down; once it reaches zero or
    /// less, Update hides the main image, fades the tutorial overlay out and resets the value to
    /// -1. ShowTut only starts when the value is exactly -1.
    /// </summary>
    public float currentSlomoDuration = -1f;
    public string currentTutId;
    public bool usedSkill;

    /// <summary>
    /// Snapshot taken by SaveOriSettings and written back by RestoreOriSettings. Each flag keeps
    /// one fixed index in both methods, so a new flag needs the same free slot in both.
    /// </summary>
    private bool[] oriSettings = new bool[22];
    /// <summary>
    /// Float counterpart holding regen rates, the AI height chance, the analog dash range and the
    /// AI level. Slot 6 is cast to int as the difficulty level on restore and can be overwritten
    /// mid-tutorial (see ActivateReaper).
    /// </summary>
    private float[] oriSettingsF = new float[8];
    /// <summary>
    /// Gap between tutorials: while it is above zero, Update decrements it and ShowTut declines to
    /// start.
    /// </summary>
    private float currentTutGap = -1f;
    private bool isRedo;
    private AnalogControl actrlLeft;
    private AnalogControlV2Right actrlRightV2;

    /// <summary>
    /// Deactivates the control selector only when its tween value is 0, which is where the
    /// PlayReverse in OnSelectControl ends. At the end of the fade-in the value is not 0, so the
    /// selector stays active.
    /// </summary>
    public void OnControlSelectorFadedOut()
    {
        if(twnControlSelector.value == 0f)
        {
            twnControlSelector.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Handles the player's control-scheme choice. It fades the selector out, stops further input
    /// on it, persists the choice, tells GameManager and the character controller, then reports
    /// SelectControl so the waiting dialog advances.
    /// </summary>
    public void OnSelectControl(bool isAnalog)
    {
        twnControlSelector.PlayReverse();
        // Made non-interactable at once, so a second tap during the fade cannot run this method
        // again.
        twnControlSelector.GetComponent<CanvasGroup>().interactable = false;

        // Saved immediately, whether or not the tutorial is listening for SelectControl;
        // OnFinishAction below ignores the report unless it is.
        ConfigManager.DATA_GAMESAVE["settings"]["isAnalog"] = isAnalog;
        ConfigManager.SaveGame();

        GameManager.instance.isWaitingSelectControl = false;
        GameManager.instance.charCtrl.isAnalog = isAnalog;

        OnFinishAction(TutorialAction.SelectControl);
    }

	// Use this for initialization
	void Awake () {
        // Sets the singleton that the static members depend on.
        instance = this;

        // The tweens on imgMain drive the main image's entry in ShowTut; the tween on this object
        // fades the whole tutorial overlay in and out.
        twnAlpha_main = imgMain.GetComponent<TweenAlpha>();
        twnScale_main = imgMain.GetComponent<TweenScale>();
        twnAlpha_tut = GetComponent<TweenAlpha>();
	}

    void Start()
    {
        // Cached analog control references that ShowDialog uses to place the focus box over
        // on-screen controls.
        actrlLeft = GameManager.instance.charCtrl.actrlLeft;
        actrlRightV2 = GameManager.instance.charCtrl.actrlRightV2;
    }

    /// <summary>
    /// Current dialog's JSON node inside CONFIG_Tutorials; OnDialogNext moves the index forward by
    /// one.
    /// </summary>
    private JsonData dialogData;
    private int currentDialogIndex = -1;

    /// <summary>
    /// Countdown before a finished action advances the dialog, with -1 meaning idle.
    /// DelayFinishAction sets it, Update counts it down and FinishAction resets it to -1.
    /// </summary>
    private float curFinishActionDelay = -1f;
	// Update is called once per frame
	void Update () {

        // Example: DelayFinishAction(0.7) sets 0.7 and each frame subtracts the scaled frame time.
        // On the first frame the value is at or below 0 but still above -1, FinishAction runs and
        // sets it back to -1, so this branch does not fire again.
        if(curFinishActionDelay > 0f)
        {
            curFinishActionDelay -= Time.deltaTime;
        }else if(curFinishActionDelay > -1f)
        {
            FinishAction();
        }

        // Only decremented here; ShowTut reads it as a start gate.
        if(currentTutGap > 0f)
        {
            currentTutGap -= Time.deltaTime;
        }

        // Counted with RealTime.deltaTime rather than Time.deltaTime, unlike the two timers above.
        if (currentSlomoDuration > 0f)
        {
            currentSlomoDuration -= RealTime.deltaTime;
        }else if(currentSlomoDuration > -1f)
        {
            // Reset to -1 first, so this teardown runs on a single frame only.
            currentSlomoDuration = -1f;
            imgMain.transform.localScale = Vector3.zero;
            imgMain.SetAlpha(0f);
            twnAlpha_tut.PlayReverse();
        }

        // ChargeUlti has no outside report; it is polled every frame while that action is the one
        // being listened for.
        if (listeningTutAction == TutorialAction.ChargeUlti)
        {
            // Switching the AI off in the same step makes the condition fail on later frames, so
            // this fires once even if OnFinishAction ignores the report.
            if (GameManager.instance.aiCtrl.gameObject.activeSelf && GameManager.instance.charCtrl.targetBC.ultiCharge >= 1f)
            {
                GameManager.instance.aiCtrl.gameObject.SetActive(false);
                OnFinishAction(TutorialAction.ChargeUlti);
            }
        }
	}

    /// <summary>
    /// Copies every flag and rate a tutorial step may change into oriSettings and oriSettingsF. It
    /// must run before any tutorial change, which is why ShowTut calls it first.
    /// </summary>
    public void SaveOriSettings()
    {
        oriSettings[0] = GameManager.instance.aiCtrl.enableMelee;
        oriSettings[1] = GameManager.instance.aiCtrl.enableSkills;
        oriSettings[2] = GameManager.instance.aiCtrl.canUseHeavyRange;
        oriSettings[3] = GameManager.instance.aiCtrl.canKnockdown;
        oriSettings[4] = GameManager.instance.aiCtrl.canShootAtAnyRange;

        oriSettings[5] = GameManager.instance.char1.canSkill2;
        oriSettings[6] = GameManager.instance.char1.canMoveY;
        oriSettings[7] = GameManager.instance.charCtrl.enabled;

        oriSettings[8] = GameManager.instance.char0.canMoveX;
        oriSettings[9] = GameManager.instance.char0.canMoveY0;
        oriSettings[10] = GameManager.instance.char0.canMoveY1;
        oriSettings[11] = GameManager.instance.char0.canMoveY2;
        oriSettings[13] = GameManager.instance.char0.canShield;
        oriSettings[14] = GameManager.instance.char0.canHeavy;
        oriSettings[15] = GameManager.instance.char0.canSkill0;
        oriSettings[16] = GameManager.instance.char0.canSkill1;
        oriSettings[17] = GameManager.instance.char0.canSkill2;
        oriSettings[18] = GameManager.instance.aiCtrl.alwaysMaxCharge;
        oriSettings[19] = GameManager.instance.char1.isTransUnlocked;
        oriSettings[20] = GameManager.instance.char0.isTransUnlocked;

        oriSettingsF[0] = GameManager.instance.char0.genHPPerSec;
        oriSettingsF[1] = GameManager.instance.char1.genHPPerSec;
        oriSettingsF[2] = GameManager.instance.char0.genMPPerSec;
        oriSettingsF[3] = GameManager.instance.char1.genMPPerSec;

        oriSettingsF[4] = GameManager.instance.aiCtrl.randomHeightChance;
        // Static field, so the snapshot covers the dash range shared by every CharController.
        oriSettingsF[5] = CharController.minAnalogDashRange;
        // AI level is stored as a float here and restored through ApplyDifLevel.
        oriSettingsF[6] = GameManager.instance.aiCtrl.aiLevel;

        oriSettings[21] = GameManager.instance.canTimeout;
    }

    public HellPortal hellPortal;

    /// <summary>
    /// Action the current dialog waits for. OnFinishAction acts only on a matching report, and
    /// OnDialogNext resets this to None before each following dialog.
    /// </summary>
    public TutorialAction listeningTutAction;

    /// <summary>
    /// Writes the snapshot back and returns to a normal match: mana is refilled, game time reset,
    /// both characters made mortal, forever-transform and dash overrides cleared, and all HUD
    /// elements shown. Passing false for restoreAI leaves the AI's flags, level and active state
    /// untouched. Runs at tutorial end and also mid-tutorial in the WaitTillEnemyDies and
    /// DestroyPortal steps, which then re-apply their own overrides.
    /// </summary>
    public void RestoreOriSettings(bool restoreAI = true)
    {
        GameManager.instance.isOnTutorialStage = true;

        if (restoreAI)
        {
            // The difficulty level is applied before the individual flags, so the saved flags
            // written below override anything the level call changes.
            GameManager.instance.aiCtrl.ApplyDifLevel((int)oriSettingsF[6], true);

            GameManager.instance.aiCtrl.enableMelee = oriSettings[0];
            GameManager.instance.aiCtrl.enableSkills = oriSettings[1];
            GameManager.instance.aiCtrl.canUseHeavyRange = oriSettings[2];
            GameManager.instance.aiCtrl.canKnockdown = oriSettings[3];
            GameManager.instance.aiCtrl.canShootAtAnyRange = oriSettings[4];
            GameManager.instance.aiCtrl.alwaysMaxCharge = oriSettings[18];
            GameManager.instance.aiCtrl.randomHeightChance = oriSettingsF[4];
            GameManager.instance.aiCtrl.gameObject.SetActive(true);
            GameManager.instance.aiCtrl.InitAI(false);
        }

        GameManager.instance.char1.canSkill2 = oriSettings[5];
        GameManager.instance.char1.canMoveY = oriSettings[6];

        // Controller enabling and unblocking are forced on rather than taken from the snapshot, so
        // the player always regains control.
        GameManager.instance.charCtrl.enabled = true;
        GameManager.instance.charCtrl.isBlocked = false;

        GameManager.instance.char0.canMoveX = oriSettings[8];
        GameManager.instance.char0.canMoveY0 = oriSettings[9];
        GameManager.instance.char0.canMoveY1 = oriSettings[10];
        GameManager.instance.char0.canMoveY2 = oriSettings[11];
        GameManager.instance.char0.canShield = oriSettings[13];
        GameManager.instance.char0.canHeavy = oriSettings[14];
        GameManager.instance.char0.canSkill0 = oriSettings[15];
        GameManager.instance.char0.canSkill1 = oriSettings[16];
        GameManager.instance.char0.canSkill2 = oriSettings[17];
        GameManager.instance.char1.isTransUnlocked = oriSettings[19];
        GameManager.instance.char0.isTransUnlocked = oriSettings[20];

        // These values are reset rather than restored: mana goes to its maximum and remaining time
        // to the full game time.
        GameManager.instance.char0.mana = GameManager.instance.char0.maxMana;
        GameManager.instance.char1.mana = GameManager.instance.char1.maxMana;
        GameManager.instance.remainingGameTime = GameManager.gameTime;

        GameManager.instance.char0.genHPPerSec = oriSettingsF[0];
        GameManager.instance.char1.genHPPerSec = oriSettingsF[1];
        GameManager.instance.char0.genMPPerSec = oriSettingsF[2];
        GameManager.instance.char1.genMPPerSec = oriSettingsF[3];

        GameManager.instance.char0.canDie = true;
        GameManager.instance.char1.canDie = true;
        GameManager.instance.char1.isDashClamped = true;
        GameManager.instance.char1.isTransForever = false;

        // Story games always get timeouts back; other game types get the saved value.
        GameManager.instance.canTimeout = GameManager.gameType == GameType.Story ? true : oriSettings[21];

        GameManager.instance.charCtrl.canDragAim = true;
        CharController.minAnalogDashRange = oriSettingsF[5];
        GameManager.instance.charCtrl.actrlLeft.isJoystick = true;
        GameManager.instance.char0.dashXOverride = null;
        GameManager.instance.char0.isTransForever = false;
        GameManager.instance.char0.canChargeSkill = true;

        // Undoes any "showHud" filtering applied by ShowDialog.
        for(int i = 0; i < GameManager.instance.hudElements.Length; i++)
        {
            GameManager.instance.hudElements[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Ends the tutorial with this id. It marks it done in the save, reports analytics, records
    /// completion, restores the match and hides the focus box. A call with any id other than
    /// currentTutId is ignored, so a stale or duplicate finish cannot close a different tutorial.
    /// </summary>
    public static void FinishTutorial(string tutId)
    {
        if (instance != null)
        {
            if (tutId != instance.currentTutId) { return; }

            ConfigManager.DATA_GAMESAVE["tutorial"][tutId]["isDone"] = true;
            AnalyticManager.Instance.ReportEvent("DoneTutAP_" + tutId);
            // doneTutorial is set only when the player has not skipped the tutorial.
            if(!ConfigManager.DATA_GAMESAVE["skippedTutorial"].ToBool())
            {
                ConfigManager.DATA_GAMESAVE["doneTutorial"] = true;
            }

            // After the branch above, one of these two flags is always true, so every finish that
            // passes the id check clears isFirstTime.
            if(ConfigManager.DATA_GAMESAVE["skippedTutorial"].ToBool() || 
                ConfigManager.DATA_GAMESAVE["doneTutorial"].ToBool())
            {
                ConfigManager.DATA_GAMESAVE["isFirstTime"] = false;
            }

            Debug.Log("FINISH TUT: " + tutId);
            instance.currentTutId = null;
            GameManager.isTutorial = false;
            GameManager.tutId = null;
            // The restore runs before the next lines, which override it: char0 ends with zero HP
            // regen and is not immortal, whatever the snapshot held.
            instance.RestoreOriSettings();
            GameManager.instance.char0.canDie = true;
            GameManager.instance.char0.genHPPerSec = 0f;
            GameManager.instance.char0.isImmortal = false;
            // Saved after all save-data edits above, so they persist together.
            ConfigManager.SaveGame();
            instance.focusBox.Hide();
            instance.isOn = false;
        }
    }

    /// <summary>
    /// Starts tutorial tutId at its first dialog. Unknown ids are logged and dropped. The start is
    /// also refused while isOn is false, a slow-motion window is active or the tutorial gap is
    /// counting.
    /// </summary>
    public void ShowTut(string tutId)
    {
        if (!ConfigManager.CONFIG_Tutorials.ContainsKey(tutId))
        {
            Debug.Log("TUTORIAL NOT EXIST: " + tutId);
            return;
        }

        Debug.Log("SHOW TUT AP: " + tutId);
        if (instance != null)
        {
            // currentSlomoDuration must be exactly -1, the idle value Update leaves behind.
            if (!isOn || currentSlomoDuration != -1f || currentTutGap > 0f) { return; }

            IngameGUIManager.instance.btnMainMenu.SetActive(false);

            // The snapshot is taken before anything below changes the match.
            SaveOriSettings();

            currentTutId = tutId;
            // isRedo records whether the save already marks this tutorial as done.
            isRedo = ConfigManager.DATA_GAMESAVE["tutorial"][tutId]["isDone"].ToBool();
            twnAlpha_main.PlayFromStart();
            twnScale_main.PlayFromStart();
            twnAlpha_tut.PlayFromStart();
            // Both fighters regenerate and cannot die during the tutorial; RestoreOriSettings and
            // FinishTutorial undo this.
            GameManager.instance.char0.genHPPerSec = 1f;
            GameManager.instance.char1.genHPPerSec = 1f;
            GameManager.instance.char0.genMPPerSec = 1f;
            GameManager.instance.char1.genMPPerSec = 1f;
            GameManager.instance.char0.canDie = false;
            GameManager.instance.char1.canDie = false;

            // ShowDialog returns false when dialog 0 is skipped for analog play or aborted on a
            // locked skill, so the start event is reported only when the first dialog itself
            // shows.
            if (ShowDialog(0))
            {
                AnalyticManager.Instance.ReportEvent("StartTutAP_" + tutId);
            }

            // Tutorial "Level1" needs skill slot 0 equipped, so it is forced here if another slot
            // is selected.
            if(tutId == "Level1" && GameManager.instance.char0.SelectedSkillSlot != 0)
            {
                GameManager.instance.char0.ForceEquipSkillSlot(0);
            }
        }
    }

    /// <summary>
    /// Shows dialog dialogIndex of currentTutId and sets the match up for it. Returns false when
    /// the dialog was skipped or the step aborted, and true otherwise. Every call first clears the
    /// AI's action, hides hints, deactivates the AI at difficulty 1 and locks the player's moves,
    /// shield, heavy attack, skills and drag aim. Each step therefore starts from the same locked
    /// state, and the action switch enables only what that step needs.
    /// </summary>
    public bool ShowDialog(int dialogIndex)
    {
        GameManager.instance.aiCtrl.tutAction = TutorialAction.None;
        currentDialogIndex = dialogIndex;
        // The index must lie inside the tutorial's "dialogs" array; OnDialogNext checks this
        // before calling.
        dialogData = ConfigManager.CONFIG_Tutorials[currentTutId]["dialogs"][currentDialogIndex];

        // A string "transPreset" names an entry in the shared "transPresets" table and is replaced
        // by that entry. dialogData is the node stored inside CONFIG_Tutorials, so the replacement
        // persists, and later visits find an object and skip this lookup.
        if (dialogData.ContainsKey("transPreset") && dialogData["transPreset"].IsString)
        {
            dialogData["transPreset"] = ConfigManager.CONFIG_Tutorials["transPresets"][dialogData["transPreset"].ToString()];
        }

        bool isAnalog = GameManager.instance.charCtrl.isAnalog;
        // Dialogs marked "excludedAlt" are skipped in analog play by moving straight on.
        // OnDialogNext may recurse through several such dialogs or finish the tutorial.
        if (isAnalog && dialogData.ContainsKey("excludedAlt") && dialogData["excludedAlt"].ToBool())
        {
            OnDialogNext();
            return false;
        }

        // The "block" value goes both to the controller's isBlocked and to the dialog box below.
        bool block = false;
        if (dialogData.ContainsKey("block") && dialogData["block"].ToBool())
        {
            block = true;
        }

        if (GameManager.instance != null)
        {
            GameManager.instance.charCtrl.isBlocked = block;
            if (heavyAttackHint.activeSelf) { heavyAttackHint.SetActive(false); }
            if (rangeMeasurer.activeSelf) { rangeMeasurer.SetActive(false); }
            GameManager.instance.aiCtrl.gameObject.SetActive(false);
            GameManager.instance.aiCtrl.ApplyDifLevel(1, true);
	        GameManager.instance.aiCtrl.canShootAtAnyRange = true;

            // Free movement stays on while the per-axis moves are locked.
            GameManager.instance.char0.canMoveX = false;
            GameManager.instance.char0.canMoveFree = true;
            GameManager.instance.char0.canMoveY0 = false;
            GameManager.instance.char0.canMoveY1 = false;
            GameManager.instance.char0.canMoveY2 = false;
            GameManager.instance.char0.canShield = false;
            GameManager.instance.char0.canHeavy = false;
            GameManager.instance.char0.canSkill0 = false;
            GameManager.instance.char0.canSkill1 = false;
            GameManager.instance.char0.canSkill2 = false;
            GameManager.instance.charCtrl.canDragAim = false;
	        GameManager.instance.aiCtrl.alwaysMaxCharge = false;

            GameManager.instance.char0.dashXOverride = null;
        }

        // The focus box is hidden at every step and shown again only by a "focus" entry or an
        // action case.
        focusBox.Hide();
	    // Cleared when a "focus" entry places the box; the value is passed to the dialog box.
	    bool manualHeight = true;
        if (dialogData.ContainsKey("focus"))
        {
            manualHeight = false;
            string focusTarget = dialogData["focus"].ToString();
            switch (focusTarget)
            {
                case "ManaBar":
                    // The ManaBar focus drops mana to 20% of the maximum and stops MP regen. For
                    // example, maxMana 100 leaves 20 mana. oriManaRegen keeps the previous rate.
                    focusBox.FocusOn(GameManager.instance.char0.hud.progMP.transform.position, new Vector2(400f, 100f), true, false, Vector3.right * 100f + Vector3.down*6f);
                    GameManager.instance.char0.mana = GameManager.instance.char0.maxMana * 0.2f;
                    oriManaRegen = GameManager.instance.char0.genMPPerSec;
                    GameManager.instance.char0.genMPPerSec = 0f;
                    break;
            }
        }

        if (dialogData.ContainsKey("hand") || dialogData.ContainsKey("handAlt"))
        {
            hand.gameObject.SetActive(true);
            
            // Analog play prefers "handAlt" when it exists, and otherwise "hand" is used. A hand
            // name that matches no case leaves the hand visible without starting a new animation.
            string handType = isAnalog && dialogData.ContainsKey("handAlt") ? dialogData["handAlt"].ToString() : dialogData["hand"].ToString();
            switch (handType)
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
        }
        else
        {
            hand.gameObject.SetActive(false);
        }

	    // Passed to the dialog box; only the SelectControl step clears it.
	    bool pauseChar1 = true;
        if (dialogData.ContainsKey("showHud"))
        {
			for(int i = 0; i < GameManager.instance.hudElements.Length; i++)
			{
				// Each HUD element shows only if the "showHud" list contains its id. hudElementIds
				// is read with the same index, so it needs at least as many entries as
				// hudElements. Example: with ids A and B and a showHud list of ["B"], element 0 is
				// hidden and element 1 is shown.
				GameManager.instance.hudElements[i].gameObject.SetActive(dialogData["showHud"].ContainsString(GameManager.hudElementIds[i]));
			}
        }
        else
        {
            for (int i = 0; i < GameManager.instance.hudElements.Length; i++)
            {
                GameManager.instance.hudElements[i].gameObject.SetActive(true);
            }
        }

        // A dialog without "text" hides the dialog box instead of showing it.
        string text = dialogData.ContainsKey("text") ? dialogData["text"].ToString() : null;
        
        if (dialogData.ContainsKey("action"))
        {
            
            // The "action" string must match a TutorialAction name exactly, or Enum.Parse throws.
            // The parsed action is also handed to the AI through tutAction.
            listeningTutAction = (TutorialAction)System.Enum.Parse(typeof(TutorialAction), dialogData["action"].ToString());
            GameManager.instance.aiCtrl.tutAction = listeningTutAction;

            switch (listeningTutAction)
            {
                // Backward step: the opponent starts charging its slot-2 skill aimed at the
                // player's current position, and the player may move only along x. Example: a
                // player at x 2 with spawnX -1 gets a minAnalogDashRange of 3, the distance back
                // to spawn.
                case TutorialAction.MoveBackward:
                    GameManager.instance.char1.canSkill1 = true;
                    GameManager.instance.char1.canSkill2 = true;
                    GameManager.instance.char1.targetFirePos = GameManager.instance.char0.transform.position;
                    GameManager.instance.char1.SelectedSkillSlot = 2;
                    GameManager.instance.char1.StopAllMovements();
                    GameManager.instance.char1.StartChargingMedium();
                    GameManager.instance.char1.objBombTarget.StartTracking(true);

                    GameManager.instance.char0.canMoveX = true;
                    // Both ends of the dash override equal spawnX.
                    GameManager.instance.char0.dashXOverride = new float[] { GameManager.instance.char0.spawnX, GameManager.instance.char0.spawnX};
                    CharController.minAnalogDashRange = Mathf.Abs(GameManager.instance.char0.transform.position.x - GameManager.instance.char0.spawnX);

                    focusBox.FocusOn(new Vector3(actrlLeft.imgHighlights[0].transform.parent.position.x, actrlLeft.imgHighlights[0].transform.parent.position.y, 0f), new Vector2(400f, 200f), true, false, Vector3.left*40f);
                    hand.PlayAnimSwipe(Vector3.right * 60f, Vector3.left * 100f);
                    break;
                // Forward step: both dash-override ends sit 3.5 units past spawn, and the analog
                // minimum is set to the same 3.5. Example: spawnX -4 gives -0.5.
                case TutorialAction.MoveForward:
                    GameManager.instance.char0.canMoveX = true;
                    GameManager.instance.char0.dashXOverride = new float[] { GameManager.instance.char0.spawnX + 3.5f, GameManager.instance.char0.spawnX + 3.5f };
                    CharController.minAnalogDashRange = 3.5f;
                    focusBox.FocusOn(new Vector3(actrlLeft.imgHighlights[0].transform.parent.position.x, actrlLeft.imgHighlights[0].transform.parent.position.y, 0f), new Vector2(400f, 200f), true, false, Vector3.right*40f);
                    hand.PlayAnimSwipe(Vector3.left * 60f, Vector3.right * 100f);
                    break;
                case TutorialAction.MoveUp:
                    GameManager.instance.char0.canMoveY1 = true;
                    // The non-analog scheme focuses the world spot at the target height. Analog
                    // play focuses 100 units above the stick highlight (100 below in MoveDown).
                    if (!isAnalog)
                    {
                        focusBox.FocusOn(new Vector3(GameManager.instance.char0.spawnX, GameManager.height1, 0f), new Vector2(200f, 200f), true, true);
                    }
                    else
                    {
                        focusBox.FocusOn(new Vector3(actrlLeft.imgHighlights[0].transform.position.x, actrlLeft.imgHighlights[0].transform.position.y + 100f, 0f), new Vector2(200f, 200f));
                    }
                    break;
                case TutorialAction.MoveDown:
                    GameManager.instance.char0.canMoveY0 = true;
                    if (!isAnalog)
                    {
                        focusBox.FocusOn(new Vector3(GameManager.instance.char0.spawnX, GameManager.height0, 0f), new Vector2(200f, 200f), true , true);
                    }
                    else
                    {
                        focusBox.FocusOn(new Vector3(actrlLeft.imgHighlights[0].transform.position.x, actrlLeft.imgHighlights[0].transform.position.y - 100f, 0f), new Vector2(200f, 200f)); 
                    }
                    break;
                case TutorialAction.SelectSkill1:
                    GameManager.instance.char0.canSkill0 = true;
                    break;
                // Both fire steps move the opponent to 4 units right of the player with
                // ForceDashTo. Quick forbids charging and shows a tap; Full allows charging and
                // shows a hold.
                case TutorialAction.FireSkill1Quick:
                case TutorialAction.FireSkill1Full:
                    GameManager.instance.char0.canSkill0 = true;

                    Vector3 targetPos = GameManager.instance.char0.transform.position + Vector3.right * 4f;
                    GameManager.instance.char1.ForceDashTo(targetPos.x, 1);
                    focusBox.FocusOn(new Vector3(actrlRightV2.btnScatter.transform.position.x, actrlRightV2.btnScatter.transform.position.y, 0f), new Vector2(200f, 200f));

                    if (listeningTutAction == TutorialAction.FireSkill1Quick)
                    {
                        GameManager.instance.char0.canChargeSkill = false;
                        hand.PlayAnimTap();
                    }
                    else
                    {
                        GameManager.instance.char0.canChargeSkill = true;
                        hand.PlayAnimHold();
                    }
                    break;
                case TutorialAction.FireSkill2Quick:
                    GameManager.instance.char0.canSkill1 = true;
                    focusBox.FocusOn(new Vector3(actrlRightV2.btnBeam.transform.position.x, actrlRightV2.btnBeam.transform.position.y, 0f), new Vector2(200f, 200f));
                    hand.PlayAnimTap();
                    break;
                
                case TutorialAction.FireSkill3Quick:
                    GameManager.instance.char0.canSkill2 = true;
                    focusBox.FocusOn(new Vector3(actrlRightV2.btnBomb.transform.position.x, actrlRightV2.btnBomb.transform.position.y, 0f), new Vector2(200f, 200f));
                    hand.PlayAnimTap();
                    break;
                
                case TutorialAction.SelectSkill2:
                    focusBox.FocusOn(GameManager.instance.skillSlotIcons[1].transform.position + Vector3.down * 6.2f, new Vector2(250f, 180f));
                    GameManager.instance.char0.canSkill1 = true;
                    break;
                case TutorialAction.FireSkill2Full:
                    // If skill slot 1 is still locked, the match is restored and isOn cleared.
                    // Returning false here also skips this dialog's text.
                    if (GameManager.instance.charCtrl.skillLocks[1].activeSelf)
                    {
                        RestoreOriSettings();
                        isOn = false;

                        return false;
                    }

                    GameManager.instance.char0.canSkill1 = true;
                    focusBox.FocusOn(new Vector3(actrlRightV2.btnBeam.transform.position.x, actrlRightV2.btnBeam.transform.position.y, 0f), new Vector2(200f, 200f));
                    GameManager.instance.char0.canChargeSkill = true;
                    hand.PlayAnimHold();
                    break;
                // The hit count is reset, and the AI starts with melee and skills off and a
                // randomHeightChance of 1.
                case TutorialAction.Hit3Times:
                    GameManager.instance.char0.canSkill1 = true;
                    if (!isAnalog)
                    {
                        focusBox.FocusOn(GameManager.instance.char1.transform, new Vector2(400f, 500f), true, true, Vector3.up * 0.2f);
                    }
                    else
                    {
                        focusBox.FocusOn(new Vector3(actrlRightV2.btnBeam.transform.position.x, actrlRightV2.btnBeam.transform.position.y, 0f), new Vector2(200f, 200f));
                    }
                    kameHitTimes = 0;
                    GameManager.instance.aiCtrl.enableMelee = false;
                    GameManager.instance.aiCtrl.enableSkills = false;
                    GameManager.instance.aiCtrl.randomHeightChance = 1f;
                    GameManager.instance.aiCtrl.InitAI(true);
                    GameManager.instance.aiCtrl.gameObject.SetActive(true);
                    break;
                
                case TutorialAction.SelectSkill3:
                    GameManager.instance.char0.canSkill2 = true;
                    focusBox.FocusOn(GameManager.instance.skillSlotIcons[2].transform.position + Vector3.down * 6.2f + Vector3.left * 4.14f, new Vector2(250f, 180f));
                    break;
                case TutorialAction.FireSkill3Full:
                    GameManager.instance.char0.canSkill2 = true;
                    if (!isAnalog)
                    {
                        focusBox.FocusOn(GameManager.instance.char1.transform, new Vector2(400f, 500f), true, true, Vector3.up * 0.2f);
                    }
                    else
                    {
                        focusBox.FocusOn(new Vector3(actrlRightV2.btnBomb.transform.position.x, actrlRightV2.btnBomb.transform.position.y, 0f), new Vector2(200f, 200f));
                    }

                    // When the opponent is at another height level it is moved to zone 0; the
                    // melee and heavy steps do the same.
                    if(GameManager.instance.char1.heightLevel != 0)
                    {
                        GameManager.instance.char1.ToZone(0);
                    }
                    break;
                // The opponent gets full ultimate charge and transforms. isTransForever stays on
                // until RestoreOriSettings or the UseSpecialAbility finish clears it.
                case TutorialAction.EnemyTransform:
                    GameManager.instance.char1.isTransUnlocked = true;
                    GameManager.instance.char1.isTransForever = true;
                    GameManager.instance.char1.ultiCharge = 1f;
                    GameManager.instance.char1.DoTransformation();
                    break;
                // The player gets shield and transformation. The AI, at level 5, pursues with
                // skills only, always fully charged and without vertical moves. Update finishes
                // this step once the player's ultimate charge reaches 1.
                case TutorialAction.ChargeUlti:
                    GameManager.instance.char0.canShield = true;
                    GameManager.instance.char0.isTransUnlocked = true;
                    GameManager.instance.aiCtrl.InitAI(true);
                    GameManager.instance.aiCtrl.ApplyDifLevel(5, true);
                    
                    GameManager.instance.aiCtrl.enableMelee = false;
                    GameManager.instance.aiCtrl.enableSkills = true;
                    GameManager.instance.aiCtrl.canUseHeavyRange = false;
                    GameManager.instance.aiCtrl.randomHeightChance = 1f;
                    GameManager.instance.aiCtrl.canKnockdown = false;
                    GameManager.instance.aiCtrl.gameObject.SetActive(true);
                    GameManager.instance.char1.SelectedSkillSlot = 0;
                    GameManager.instance.aiCtrl.StartSkillPursuit(Vector2.zero);
                    GameManager.instance.aiCtrl.alwaysMaxCharge = true;

                    GameManager.instance.char1.canSkill2 = false;
                    GameManager.instance.char1.canSkill1 = true;
                    GameManager.instance.char1.canMoveY = false;
                    GameManager.instance.aiCtrl.forceAimOffsetY = 0f;
                    // RestoreOriSettings does not reset this multiplier; the WaitTillEnemyDies
                    // step sets it back to 1.
                    GameManager.instance.char0.damageTakenMult = 0.33f;
                    
                    focusBox.FocusOn(GameManager.instance.char0.hud.progUltimate.fill.transform.position, new Vector2(300f, 300f));
                    break;
                // The opponent restarts a slot-2 charge aimed at the player, with any stun
                // cleared, while the player gets the shield.
                case TutorialAction.UseShield:
                    GameManager.instance.char1.canSkill2 = true;
                    GameManager.instance.char1.targetFirePos = GameManager.instance.char0.transform.position;
                    GameManager.instance.char1.SelectedSkillSlot = 2;
                    GameManager.instance.char1.StopAllMovements();
                    GameManager.instance.char1.SetIdle();
                    GameManager.instance.char1.currentStunTime = -1f;
                    GameManager.instance.char1.StartChargingMedium();
                    GameManager.instance.char1.objBombTarget.StartTracking(true);

                    // A running cooldown on the sonicId skill is cut to 0.001.
                    if (GameManager.instance.char0.CheckSkillCoolingDown(GameManager.instance.char0.sonicId))
                    {
                        GameManager.instance.char0.skillsCooldown[GameManager.instance.char0.sonicId] = 0.001f;
                    }

                    GameManager.instance.char0.canShield = true;

                    focusBox.FocusOn(new Vector3(actrlRightV2.btnShield.transform.position.x, actrlRightV2.btnShield.transform.position.y, 0f), new Vector2(200f, 200f));
                    hand.PlayAnimTap();
                    break;
                // The player is allowed to transform and stays transformed; the focus goes to the
                // ultimate button.
                case TutorialAction.UseTrans:
                    GameManager.instance.char0.isTransForever = true;
                    GameManager.instance.char0.isTransUnlocked = true;
                    focusBox.FocusOn(new Vector3(actrlRightV2.btnUlti.transform.position.x, actrlRightV2.btnUlti.transform.position.y, 0f), new Vector2(200f, 200f));
                    break;
                // Only the skill slots marked in transSkillSlots are enabled; the two listed
                // character names also get heavy attack and horizontal moves.
                case TutorialAction.UseSpecialAbility:
                    if (GameManager.instance.char0.transSkillSlots[0])
                    {
                        GameManager.instance.char0.canSkill0 = true;
                    }
                    if (GameManager.instance.char0.transSkillSlots[1])
                    {
                        GameManager.instance.char0.canSkill1 = true;
                    }
                    if (GameManager.instance.char0.transSkillSlots[2])
                    {
                        GameManager.instance.char0.canSkill2 = true;
                    }
                    if(GameManager.instance.char0.name.In("Hulk", "Vivi"))
                    {
                        GameManager.instance.char0.canHeavy = true;
                        GameManager.instance.char0.canMoveX = true;
                    }

                    // An ultiButtonIndex of -1 leaves the focus box hidden.
                    if(GameManager.instance.charCtrl.actrlRightV2.ultiButtonIndex > -1)
                    {
                        Transform hglButton = GameManager.instance.charCtrl.actrlRightV2.twnAlpha_Highlights_g[GameManager.instance.charCtrl.actrlRightV2.ultiButtonIndex].transform;
                        focusBox.FocusOn(new Vector3(hglButton.position.x, hglButton.position.y, 0f), new Vector2(200f, 200f));
                    }

                    // RestoreOriSettings does not reset this multiplier; WaitTillEnemyDies sets it
                    // back to 1.
                    GameManager.instance.char1.damageTakenMult = 0.33f;
                    break;
                // Block step: the opponent first dashes back to its own spawnX with dash clamping
                // off (RestoreOriSettings turns clamping back on). The AI then pursues with skills
                // only, using targetMedMultOverride 2.
                case TutorialAction.UseBlock:
                    GameManager.instance.aiCtrl.enableMelee = false;
                    GameManager.instance.aiCtrl.enableSkills = true;
                    GameManager.instance.aiCtrl.canUseHeavyRange = false;
                    GameManager.instance.aiCtrl.randomHeightChance = 1f;
                    GameManager.instance.aiCtrl.InitAI(true);
                    GameManager.instance.aiCtrl.canKnockdown = false;
                    GameManager.instance.aiCtrl.gameObject.SetActive(true);
                    GameManager.instance.char1.isDashClamped = false;
                    GameManager.instance.char1.DashTo(new Vector3(GameManager.instance.char1.spawnX, GameManager.instance.char1.transform.position.y, GameManager.instance.char1.transform.position.z), false, false);
                    GameManager.instance.char1.SelectedSkillSlot = 0;
                    GameManager.instance.aiCtrl.targetMedMultOverride = 2f;
                    GameManager.instance.aiCtrl.StartSkillPursuit(Vector2.zero);

                    GameManager.instance.char1.canSkill2 = false;
                    GameManager.instance.char1.canSkill1 = false;
                    GameManager.instance.char1.canMoveY = false;
                    GameManager.instance.aiCtrl.forceAimOffsetY = 0f;
                    break;
                // The minimum dash is half the gap to the opponent. Example: a player at 0 and an
                // opponent at 6 give 3, with both override ends at 3. The non-analog focus uses
                // spawnX plus that half, not the current x.
                case TutorialAction.ApproachMelee:
                    GameManager.instance.char0.canMoveX = true;
                    GameManager.instance.char0.minDashRangeOverride = Mathf.Abs(GameManager.instance.char0.transform.position.x - GameManager.instance.char1.transform.position.x) / 2f;
                    GameManager.instance.char0.dashXOverride = new float[] { GameManager.instance.char0.transform.position.x + GameManager.instance.char0.minDashRangeOverride, GameManager.instance.char0.transform.position.x + GameManager.instance.char0.minDashRangeOverride };
                    if (GameManager.instance.char1.heightLevel != 0)
                    {
                        GameManager.instance.char1.ToZone(0);
                    }
                    if (!isAnalog)
                    {
                        focusBox.FocusOn(new Vector3(GameManager.instance.char0.spawnX + GameManager.instance.char0.minDashRangeOverride, GameManager.instance.char0.transform.position.y, 0f), new Vector2(200f, 200f), true, true);
                    }
                    else
                    {
                        focusBox.FocusOn(new Vector3(actrlRightV2.btnDashMelee.transform.position.x, actrlRightV2.btnDashMelee.transform.position.y, 0f), new Vector2(200f, 200f));
                    }
                    break;
                case TutorialAction.AttackMelee:
                    GameManager.instance.char0.canMoveX = true;
                    // Unlike the approach steps, the two override ends differ: one is spawnX and
                    // the other the opponent's x.
                    GameManager.instance.char0.dashXOverride = new float[] { GameManager.instance.char0.spawnX - 0f, GameManager.instance.char1.transform.position.x + 0f};
                    if (GameManager.instance.char1.heightLevel != 0)
                    {
                        GameManager.instance.char1.ToZone(0);
                    }
                    if (!isAnalog)
                    {
                        focusBox.FocusOn(GameManager.instance.char1.transform, new Vector2(400f, 500f), true, true, Vector3.up * 0.2f);
                    }
                    else
                    {
                        focusBox.FocusOn(new Vector3(actrlRightV2.btnDashMelee.transform.position.x, actrlRightV2.btnDashMelee.transform.position.y, 0f), new Vector2(200f, 200f));
                    }
                    hand.PlayAnimTap();
                    break;
                case TutorialAction.ApproachHeavy:
                    GameManager.instance.char0.canMoveX = true;
                    GameManager.instance.char0.dashXOverride = new float[] { GameManager.instance.char0.spawnX, GameManager.instance.char0.spawnX };
                    if (GameManager.instance.char1.heightLevel != 0)
                    {
                        GameManager.instance.char1.ToZone(0);
                    }
                    if (!isAnalog)
                    {
                        focusBox.FocusOn(new Vector3(GameManager.instance.char0.spawnX + 1f, GameManager.instance.char0.transform.position.y, 0f), new Vector2(200f, 200f), true, true);
                    }
                    else
                    {
                        // As in MoveBackward, the analog minimum dash range is the distance back
                        // to spawn.
                        CharController.minAnalogDashRange = Mathf.Abs(GameManager.instance.char0.transform.position.x - GameManager.instance.char0.spawnX);
                        focusBox.FocusOn(new Vector3(actrlLeft.imgHighlights[0].transform.position.x - 100f, actrlLeft.imgHighlights[0].transform.position.y, 0f), new Vector2(200f, 200f));
                    }
                    break;
                case TutorialAction.UseHeavy:
                    GameManager.instance.char0.canMoveX = true;
                    GameManager.instance.char0.canHeavy = true;
                    if (GameManager.instance.char1.heightLevel != 0)
                    {
                        GameManager.instance.char1.ToZone(0);
                    }
                    // The swipe is played with zero start and end vectors.
                    hand.PlayAnimSwipe(new Vector2(), new Vector2());
				    if (!isAnalog)
				    {
					    heavyAttackHint.SetActive(true);
					    focusBox.FocusOn(heavyAttackHintAnchor, new Vector2(500f, 200f), true, true);
				    }
				    else
				    {
					    focusBox.FocusOn(new Vector3(actrlRightV2.btnDashMelee.transform.position.x, actrlRightV2.btnDashMelee.transform.position.y, 0f), new Vector2(200f, 200f));
				    }
                    
                    break;
                // Shows the control selector; OnSelectControl reports the player's choice.
                case TutorialAction.SelectControl:
                    twnControlSelector.gameObject.SetActive(true);
                    twnControlSelector.PlayForward();
                    // The only step that passes false for pauseChar1 to the dialog box.
                    pauseChar1 = false;
                    break;
                // Switches to a normal fight mid-tutorial. RestoreOriSettings brings the AI and
                // flags back; then the player is kept alive with regen and no timeout, the AI is
                // set to level 0 and both damage multipliers return to 1.
                case TutorialAction.WaitTillEnemyDies:
                    RestoreOriSettings();
                    GameManager.instance.char0.canDie = false;
                    GameManager.instance.char0.genHPPerSec = 1f;
                    GameManager.instance.canTimeout = false;
                    GameManager.instance.aiCtrl.ApplyDifLevel(0, false);
                    GameManager.instance.char1.damageTakenMult = 1f;
                    GameManager.instance.char0.damageTakenMult = 1f;
                    break;
                // After the same restore and player protection as the step above, the portal's hit
                // box is enabled and the portal becomes char1.
                case TutorialAction.DestroyPortal:
                    RestoreOriSettings();
                    GameManager.instance.char0.canDie = false;
                    GameManager.instance.char0.genHPPerSec = 1f;
                    GameManager.instance.canTimeout = false;
                    
                    hellPortal.hitBox.enabled = true;
                    GameManager.instance.SetChar1(hellPortal, HeroStats.GetLinearHeroStats("HellPortal", GameType.Training, null, null, 1, 0, 0));
                    break;
                // Writing slot 6 of the snapshot makes later RestoreOriSettings calls apply AI
                // level 5. The opponent charges its ultimate twice as fast, cannot die, takes a
                // third of the damage and deals triple. The player becomes mortal with no regen,
                // and experience is scaled by 0.1.
                case TutorialAction.ActivateReaper:
                    oriSettingsF[6] = 5f;
                    GameManager.instance.char1.ultiChargeAddRate = 2f;
                    GameManager.instance.char1.canDie = false;
                    GameManager.instance.char1.damageTakenMult = 0.33f;
                    GameManager.instance.char1.damageDealtMult = 3f;

                    GameManager.instance.char0.canDie = true;
                    GameManager.instance.char0.genHPPerSec = 0f;
                    GameManager.instance.canTimeout = false;
                    GameManager.instance.expMult = 0.1f;
                    break;
                
            }
        }

        if (!string.IsNullOrEmpty(text))
        {
            if(text.Contains("{enemy_him}"))
            {
                // "{enemy_him}" becomes "her" or "him", depending on the opponent's isFemale flag.
                text = text.Replace("{enemy_him}", GameManager.instance.char1.isFemale ? "her" : "him");
            }
            // The dialog box's next callback goes through OnDialogNext, the same path a finished
            // action takes.
            GameManager.instance.dialogBox.ShowDialog(text, () => { OnDialogNext(); }, dialogData, block, manualHeight, pauseChar1);
        }
        else
        {
            GameManager.instance.dialogBox.HideDialog();
        }

        // Also true when the step only hid the dialog box.
        return true;
    }

    /// <summary>
    /// Advances to the next dialog, or after the last one hides the box and finishes the tutorial.
    /// Example: with 4 dialogs, index 2 leads to ShowDialog(3); at index 3 the check 3 &gt; 3 fails
    /// and FinishTutorial runs.
    /// </summary>
    public void OnDialogNext()
    {
        // Cleared first, so a late report of the previous action does not match the next dialog
        // unless that dialog sets the same action.
        listeningTutAction = TutorialAction.None;
        if(ConfigManager.CONFIG_Tutorials[currentTutId]["dialogs"].Count - 1 > currentDialogIndex)
        {
            ShowDialog(currentDialogIndex + 1);
        }
        else
        {
            GameManager.instance.dialogBox.HideDialog();
            FinishTutorial(currentTutId);
        }
    }

    /// <summary>
    /// Starts the pause after an action: blocks input, fades out the dialog and overlay, and arms
    /// curFinishActionDelay for Update. A call while a countdown is pending is ignored.
    /// listeningTutAction stays set until FinishAction runs OnDialogNext, so repeated reports of
    /// the same action land here and cannot restart the countdown.
    /// </summary>
    private static void DelayFinishAction(float delay)
    {
        if(instance.curFinishActionDelay > -1f) { return; }

        GameManager.instance.charCtrl.isBlocked = true;
        GameManager.instance.dialogBox.twnAlpha_all.PlayReverse();
        GameManager.instance.dialogBox.cgDialog.interactable = false;
        instance.twnAlpha_tut.PlayReverse();

        instance.curFinishActionDelay = delay;
    }

    private IEnumerator _DelayFinishAction(float delay)
    {
        yield return new WaitForSeconds(delay);

        FinishAction();
    }

    /// <summary>
    /// Ends the pause: clears the countdown, unblocks input, fades the overlay back in and advances
    /// the dialog.
    /// </summary>
    private void FinishAction()
    {
        curFinishActionDelay = -1f;
        GameManager.instance.charCtrl.isBlocked = false;
        twnAlpha_tut.PlayForward();
        OnDialogNext();
    }

    /// <summary>
    /// Reports that tutAction happened. It counts only while isOn, a tutorial is current and the
    /// action equals listeningTutAction. Most actions advance at once through the call at the end.
    /// Timed ones start DelayFinishAction and return early, leaving the advance to Update.
    /// </summary>
    public static void OnFinishAction(TutorialAction tutAction)
    {
        if (instance == null || !instance.isOn) { return; }

        if (instance.listeningTutAction == tutAction && instance.currentTutId != null)
        {
            switch (tutAction)
            {
                case TutorialAction.None:
                    break;
                // The opponent releases the charge that ShowDialog's MoveBackward step started.
                case TutorialAction.MoveBackward:
                    GameManager.instance.char1.ReleaseMedium(false);
                    break;
                case TutorialAction.EnemyTransform:
                    
                    break;
                case TutorialAction.MoveForward:
                    
                    break;
                case TutorialAction.MoveUp:
                    
                    break;
                case TutorialAction.MoveDown:
                    
                    break;
                case TutorialAction.SelectSkill1:
                    
                    break;
                // Returning skips the immediate OnDialogNext below; Update calls FinishAction once
                // the delay has run out.
                case TutorialAction.FireSkill1Quick:
                    DelayFinishAction(0.7f);
                    return;
                case TutorialAction.FireSkill2Quick:
                    DelayFinishAction(1.5f);
                    return;
                case TutorialAction.FireSkill3Quick:
                    DelayFinishAction(1.5f);
                    return;
                case TutorialAction.FireSkill1Full:
                    DelayFinishAction(1.5f);
                    return;
                case TutorialAction.SelectSkill2:
                    
                    break;
                case TutorialAction.FireSkill2Full:
                    
                    break;
                case TutorialAction.Hit3Times:
                    
                    break;
                case TutorialAction.SelectSkill3:
                    
                    break;
                case TutorialAction.FireSkill3Full:
                    
                    break;
                case TutorialAction.UseShield:
                    GameManager.instance.char1.ReleaseMedium(false);
					DelayFinishAction(1.2f);
					return;
                case TutorialAction.ApproachMelee:
                    break;
                case TutorialAction.AttackMelee:
                    DelayFinishAction(1f);
                    return;
                case TutorialAction.ApproachHeavy:
                    break;
                case TutorialAction.UseHeavy:
                    
                    break;
                case TutorialAction.SelectControl:
                    break;
                case TutorialAction.ChargeUlti:
                    break;

                // Ends the opponent's forever-transform before the 3-second pause.
                case TutorialAction.UseSpecialAbility:
                    GameManager.instance.char1.isTransForever = false;
                    DelayFinishAction(3f);
                    return;
                case TutorialAction.UseTrans:
                    DelayFinishAction(0.7f);
                    return;
                // The camera is pointed at the portal before the next dialog begins.
                case TutorialAction.WaitTillEnemyDies:
                    CameraFollow.instance.targetEnemy = instance.hellPortal.transform;
                    DelayFinishAction(0.5f);
                    return;
                // A new opponent is spawned, its HUD synced, and it is placed at x 0 on the first
                // height with a teleport preview there. The dialog then advances at once.
                case TutorialAction.DestroyPortal:
                    GameManager.instance.ForceSpawnChar1("Blood1", HeroStats.GetLinearHeroStats("Blood1", GameType.Training, null, null, 1, 1, 19));
                    GameManager.instance.char1.hud.Sync();
                    GameManager.instance.char1.transform.position = new Vector3(0f, GameManager.heights[0], 0f);
                    GameManager.instance.char1.ShowTelePrepAt(GameManager.instance.char1.transform.position);
                    break;
                default:
                    break;
            }

            // Immediate advance for matched actions that have no delay.
            instance.OnDialogNext();
        }
    }

    /// <summary>
    /// True only when the save has an entry for tutId marked done; a missing entry counts as not
    /// done.
    /// </summary>
    public static bool isTutDone(string tutId)
    {
        return ConfigManager.DATA_GAMESAVE["tutorial"].ContainsKey(tutId) && 
            ConfigManager.DATA_GAMESAVE["tutorial"][tutId]["isDone"].ToBool();
    }

    /// <summary>
    /// Chooses the next tutorial when none is current. It scans CONFIG_Tutorials in order from
    /// index 1 and takes the first entry whose save record is missing or not done, whose "require"
    /// list is all done and whose trigger check passes; that entry becomes currentTutId and isOn is
    /// set. Returns false if config is not loaded, the tutorial was skipped, one is already current
    /// or none qualifies.
    /// </summary>
    public bool TryShowNextTut()
    {
        if (!ConfigManager.LOADED_ALL || ConfigManager.DATA_GAMESAVE["skippedTutorial"].ToBool())
        {
            return false;
        }

        bool found = false;
        Debug.Log("TRY SHOW NEXT TUT AP " + currentTutId);
        // isOn is cleared up front, so it stays false when nothing qualifies.
        if(string.IsNullOrEmpty(currentTutId))
        {
            isOn = false;
            // Starts at 1, so the entry at index 0 is never chosen.
            for (int i = 1; i < ConfigManager.CONFIG_Tutorials.Count; i++)
            {
                string cfgKey = ConfigManager.CONFIG_Tutorials.GetKeyByIndex(i);
                if (!ConfigManager.DATA_GAMESAVE["tutorial"].ContainsKey(cfgKey) || !ConfigManager.DATA_GAMESAVE["tutorial"][cfgKey]["isDone"].ToBool())
                {
                    bool canShow = true;
                    // Every listed requirement must be done; the first one that is not stops the
                    // check.
                    if (ConfigManager.CONFIG_Tutorials[i].ContainsKey("require"))
                    {
                        for (int j = 0; j < ConfigManager.CONFIG_Tutorials[i]["require"].Count; j++)
                        {
                            if (!isTutDone(ConfigManager.CONFIG_Tutorials[i]["require"][j].ToString()))
                            {
                                canShow = false;
                                break;
                            }
                        }
                    }

                    // Only "Level2" has a trigger check: the current hero's save must have skill 1
                    // unlocked. Other keys with a "trigger" pass unchanged.
                    if (canShow && ConfigManager.CONFIG_Tutorials[i].ContainsKey("trigger"))
                    {
                        switch (cfgKey)
                        {
                            case "Level2":
                                if(!ConfigManager.DATA_GAMESAVE["bosses"][GameManager.char0stats.heroId]["unlockSkill"][1].ToBool())
                                {
                                    canShow = false;
                                }
                                break;
                        }
                    }

                    // The first qualifying entry wins and ends the scan.
                    if (canShow)
                    {
                        isOn = true;
                        currentTutId = cfgKey;
                        found = true;
                        break;
                    }
                }
            }
        }

        return found;
    }

    /// <summary>
    /// Holds the player's MP regen from before the ManaBar focus set it to zero.
    /// </summary>
    private float oriManaRegen = 0f;
    /// <summary>
    /// Reset to 0 when the Hit3Times step starts.
    /// </summary>
    public int kameHitTimes = 0;
}
