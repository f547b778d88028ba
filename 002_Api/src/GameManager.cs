/*
 * Runs a two-fighter match from scene entry to rewards. Awake sends the player to the first scene
 * until shared data is loaded, Start resets per-match state through NewGame, and the first Update
 * then fires StartGame. StartGame spawns both characters from the static hero stats, loads the
 * map, fills the object pools and starts a warm-up countdown. Update drives several countdowns
 * that use -1 as an idle marker: warm-up, round timer, combo window and the game-end delay. A
 * round ends in SetWin, called by HandleTimeOut or by other callers. After the end delay,
 * ValidateScore either restarts the round or records results, Galaxy progress and rewards in the
 * save data and shows the score board, while static fields carry mode, opponent and intro-rotation
 * state between matches.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using EvneLin;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class GameManager : BaseGameObject
{
    #region BUFFER

    /// <summary>
    /// Cleared in Awake and set in ValidateScore only on the first win against a Galaxy system's
    /// final boss; being static, the value survives after this object is destroyed.
    /// </summary>
    public static bool justDefeatedSystemBoss1st;

    #endregion

    #region VARIABLES

    public CanvasGroup cg_damageState;
    public TweenAlpha twnAlpha_damageState;

    public float maxTwnDur_damageState;
    public float minTwnDur_damageState;

    /// <summary>
    /// Checked in ValidateScore. WinFirstBoss finishes the GUI tutorial named by onGoingTutIdGUI on
    /// any Galaxy win. LoseFirstBoss finishes it on a Galaxy loss against a planet boss.
    /// </summary>
    public static TutorialActionGUI onGoingTutActionGUI = TutorialActionGUI.None;
    public static string onGoingTutIdGUI;

    /// <summary>
    /// Last multiplier on match experience, applied after the 10% loss cut and the hero's ExpRate
    /// stat.
    /// </summary>
    public float expMult;

    public TweenImageFill twnProgResumeGame;

    public AudioClip[] bgms_normal;
    public AudioClip[] bgms_boss;

    public TestManager testManager;

    public static string[] hudElementIds = new string[]
    {"joystick","melee","skill0","skill1","skill2","ulti","shield"};

    public IngameGUIManager guiContainer;

    /// <summary>
    /// Static, so they persist between matches. StartGame builds each one only while it is null,
    /// and intro mode, DelayClickContinue and the debug pickers replace or edit them between
    /// rounds.
    /// </summary>
    public static HeroStats char0stats;
    public static HeroStats char1stats;

    public TweenAlpha twnAlpha_cgAllHud;
    public CanvasGroup cgAllHud;

    public GameObject[] hudElements;

    public AudioClip acTrueForm;

    public Color colorEnvBuff;
    public Color colorEnvDebuff;

    public GameObject water2d;

    public Material mat_UI_grayscale;

    public Shader shaderStandard;
    public Shader shaderGrayscale;
    public Shader shaderStandardAlpha;
    public Shader shaderGrayscaleAlpha;
    public Shader shaderStandardAdd;
    public Shader shaderGrayscaleAdd;

    public Shader shaderStandard2Sided;
    public Shader shaderGrayscale2Sided;

    public GameObject enemyIndicator;
    public Camera cam3D;

    public GameObject btnAuto2;

    public GameObject debugContainer;
    public AudioClip[] acTeleport;

    /// <summary>
    /// StartGame multiplies both max health and current health by these, so a handicap of 0.5 on a
    /// 1000-health hero gives 500 of 500.
    /// </summary>
    public static float char0Handicap = 1f;
    public static float char1Handicap = 1f;

    #region GALAXY VARIABLES

    public static bool isGalaxyAwaken;
    public static bool isGalaxySonicBlastUnlocked;

    public Color colorDamageFull;
    public Color colorDamageBlock;

    /// <summary>
    /// Static mode selector read across the class: it sets winScore in Awake, the timer length in
    /// StartGame and the reward branch taken in ValidateScore.
    /// </summary>
    public static GameType gameType = GameType.Training;
    public Transform floatingTextContainer;

    /// <summary>
    /// NewGame sets this from the Galaxy config for the selected star system and planet, and to
    /// null in every other mode.
    /// </summary>
    public static JsonData currentPlanetConfig = null;

    public static bool isPlanetBoss;

    public static bool isSystemBoss;

    public static int aiUpgradeLevel;
    public static int aiExpLevel;

    public static string selectedStarSystem;
    public static int selectedStarSystemIndex;
    public static string selectedPlanet;
    public static int selectedPlanetIndex;

    public static int aiLevel = -1;
    public static int canKnockdown = -1;
    public static int canUseHeavy = -1;
    public static int canDefMultiKnockdown = -1;
    public static int canUseMultiKnockdown = -1;
    public static int canUseShield = -1;
    public static int canUseSkill1 = -1;
    public static int canUseSkill2 = -1;
    public static int canUseSkill3 = -1;
    /// <summary>
    /// Index into the saved teamHealth list. Galaxy matches read the player's starting health
    /// fraction from it, and ValidateScore and OnDisable write the remaining fraction back.
    /// </summary>
    public static int teamHeroIndex = -1;

    public Light frozenLight;
    public Material frozenMat;
    public Color colorDebuffBar;
    public Color colorFearBar;
    public TweenAlpha[] twnAlpha_skillSlot_Highlights;

    #endregion

    #region TRAINING VARIABLES

    public static int systemBossStatus = 1;

    #endregion

    #region VERSUS VARIABLES

    /// <summary>
    /// Opponent rating used for stage level and reward scaling. On the Training map StartGame
    /// copies the player's rating into it, which makes the rating gap, and so prdRate, zero.
    /// </summary>
    public static int aiPowerRating = -1;
    public static float aiPowerMult = 1f;
    public static int versusGameIndex = 0;
    public static bool forceNoEmblem = false;

    #endregion

    #region ARENA VARIABLES

    /// <summary>
    /// Set by StartGame outside Story as maxStageLevel scaled by aiPowerRating over
    /// maxAIPowerRating, then floored.
    /// </summary>
    public static float stageLevel = 0;

    #endregion

    #region STORY VARIABLES

    /// <summary>
    /// Every hitsPerComboLevel hits raise comboLevel by one, up to maxComboLevel. Each hit
    /// refreshes the combo window to meleeComboTime or to the rangedComboTime entry for its hit
    /// type.
    /// </summary>
    public static int hitsPerComboLevel = 10;
    public static float meleeComboTime = 0.5f;
    /// <summary>
    /// Indexed by the integer value of AttackBox.HitType in AddCombo, so ranged hits need a type
    /// value of 0, 1 or 2.
    /// </summary>
    public static float[] rangedComboTime = new float[] { 1f, 1.75f, 2.5f };
    public static int maxComboLevel = 2;
    public int comboHitCount = 0;
    private float comboTime = 0;
    /// <summary>
    /// Round wins needed to take a match. Awake sets 2 in Story (best of three) and 1 in every
    /// other mode.
    /// </summary>
    public static int winScore = 2;
    public Canvas canvasGUI;
    public Canvas canvasHUD;
    public bool isFirstTimeWinSystemBoss;
    /// <summary>
    /// Seconds of scaled time between SetWin and ValidateScore. SetWin also runs slow motion for
    /// 70% of this span: 1.75 real seconds at the default of 2.5.
    /// </summary>
    public static float gameEndDelay = 2.5f;
    /// <summary>
    /// Length of the pre-fight countdown started by DelayWarmUp; 3 shows the digits 3, 2, 1 before
    /// the fight image.
    /// </summary>
    private static float warmUpTime = 3f;
    public static bool isTutorial = false;
    /// <summary>
    /// ValidateScore adds each game's remaining clock to this total, and NewGame resets it.
    /// </summary>
    public float totalRemainingTime = 0;

    #endregion

    #endregion

    public float versusHealthPerc = 1;

    /// <summary>
    /// Written on a Versus win as (vsMult - 1) * 100, so a multiplier of 1.2 reads as 20.
    /// </summary>
    public float versusBonusPercent = 0f;

    public GameObject pauseItem_restart;

    public TweenWidthU twnWU_resume;
    public TweenAlpha twnAlpha_resume;

    public DialogBox dialogBox;

    public AudioClip acVictory;
    public AudioClip acDefeated;
    public AudioClip[] acMiniShieldHit;
    public AudioClip[] acGetHitLight;
    public AudioClip[] acGetHitHeavy;
    public AudioClip[] acDie;
    public AudioClip[] acGetHitLight_girl;
    public AudioClip[] acGetHitHeavy_girl;
    public AudioClip[] acDie_girl;

    public bool isDebug;

    public CanvasGroup cg_skillSlots;

    #region REWARD

    public bool isPlanetConquered;
    public bool isSystemConquered;
    public bool isAllBossesKilled;

    /// <summary>
    /// Set in EndGame when the beaten opponent's emblem is captured. ValidateScore consumes it to
    /// grant that emblem instead of rolling a random item.
    /// </summary>
    public bool isDroppingEmblem;
    public float score;
    public int maxCombo;
    public int gameWinner;
    /// <summary>
    /// Counts every ValidateScore pass since NewGame, draws and undecided rounds included.
    /// _StartGame skips the warm-up only while this is 0 in multiplayer.
    /// </summary>
    public int gameNumber;
    public string emblemId0;
    public string emblemId1;
    private float rewardGold;
    private float rewardRep;
    private float rewardExp;
    private int rewardFragDestiny;
    public ScoreBoard scoreBoard;
    public TargetLock targetLock;

    public PowerMult uiPowerMult;

    /// <summary>
    /// Gold returned by ConfigManager.AddEmblem for the dropped emblem; it is added to the gold
    /// reward.
    /// </summary>
    public int emblemDupGold;

    /// <summary>
    /// Reward map built by ValidateScore. Every key present before the award loop goes into the
    /// inventory. The emblem and exp entries are written after the loop, because those rewards go
    /// through AddEmblem and AddExp instead.
    /// </summary>
    public JsonData rewardItems = null;

    #endregion

    public float lastHitDamage;

    #region BB VARIABLES

    public Color cSkillReady;
    public Color cSkillNotReady;
    public BombTarget objBombTarget0;
    public BombTarget objBombTarget1;
    public SpriteRenderer playerMark;
    public TweenAlpha twnTight0;
    public TweenScale twnTight1;
    public TweenColor twnTight2;
    public Transform critContainer;
    public bool isBothAlive;
    public TutorialManager tutMan;

    #endregion

    public Text txtBtnEnv;

    /// <summary>
    /// Stake taken by Bet. A win hands it back through AddCurrency; ValidateScore zeroes it after
    /// every decided match, so a loss leaves it deducted.
    /// </summary>
    public float betRep = 0;

    public Sprite sprite_melee_icon;
    public Sprite sprite_skill_icon;
    public Image rangeIndicator0;
    public Image rangeIndicator1;

    public AudioSource asBgm;

    public AudioClip[] acWarmUps;

    private int _char0Score;
    private int _char1Score;

    public bool isGameEnded = false;

    public Text txtCombo;
    public TweenScale twnScale_combo;
    public TweenAlpha twnAlpha_combo;

    /// <summary>
    /// Countdown started by EndGame. Update calls ValidateScore once when it runs out, then parks
    /// it at -1.
    /// </summary>
    public float currentGameEndDelay;

    public AIDebugger aiDebugger;

    public Text btnDebugText;

    public SunShafts ieSunshaft;

    public GameObject pauseMenu;
    public bool isPaused = false;

    public Text btnAuto2Text;
    public Text btnAutoText;

    public Toggle[] skillSlots;
    public Image[] skillSlotIcons;
    public Text[] skillSlotTexts;
    public Image[] skillSlotProgs;

    public Color[] teamColors;

    public Transform floorDetails;

    /// <summary>
    /// Shows or hides the highlight object of one skill slot; index must be within
    /// twnAlpha_skillSlot_Highlights.
    /// </summary>
    public void FlashSkillSlotHighlight(int index, bool isOn)
    {
        twnAlpha_skillSlot_Highlights[index].gameObject.SetActive(isOn);
    }

    #region HANDLE PERFORMANCE SETTINGS

    public GameObject warmUpContainer;
    public Image imgFight;
    public float _currentWarmUpTime = -1;
    private bool finishedWarmUp;

    public Text txtWarmUpTime;

    #endregion

    public Text txtWin;
    public TweenPosition twnPos_txtWin;
    public TweenScale twnScale_txtWin;
    public TweenAlpha twnAlpha_txtWin;

    /// <summary>
    /// Replays the banner's position, scale and fade tweens from the start. Only the exact text
    /// VICTORY gets the win outline color; any other text gets the lose color.
    /// </summary>
    public void ShowTxtWin(string content)
    {
        txtWin.gameObject.SetActive(true);
        txtWin.text = content;
        twnPos_txtWin.PlayFromStart(false);
        twnScale_txtWin.PlayFromStart(false);
        twnAlpha_txtWin.PlayFromStart(false);
        txtWin.GetComponent<Outline>().effectColor = content == "VICTORY" ? scoreBoard.cWin : scoreBoard.cLose;
    }

    public void OnShowTxtWinFinish()
    {
        txtWin.gameObject.SetActive(false);
    }

    #region MISC COMPONENTS

    public CharController charCtrl;
    public AIController aiCtrl;
    public AIController aiCtrl2; // teammate
    public SpriteRenderer shadowPlayer;
    public SpriteRenderer shadowEnemy;
    public RectTransform rectClickTarget;
    public TweenAlpha twnAlpha_landingPlayer;
    public TweenAlpha twnAlpha_landingBoss;
    public Transform stageContainer;

    public Image imgClickTarget;
    TweenAlpha twnAlpha_imgClickTarget;
    TweenScale twnScale_imgClickTarget;

    public Text textTimer;
    public float slomoDur = 0;

    #endregion

    public Transform projectileContainer;

    /// <summary>
    /// Tutorial id picked in StartGame. InitTut shows it, and hides the tutorial manager when it is
    /// null.
    /// </summary>
    public static string tutId = null;

    public bool isOnTutorialStage;

    public GameObject effectUltiBG;
    /// <summary>
    /// Single live GameManager, claimed in Awake; static members such as hMarginAbs and flyHeight
    /// read the world size through it.
    /// </summary>
    public static GameManager instance;

    public static bool isUnityMP = false;
    public Text txtSendGotInfo;
    public Text mpTxtWaiting;

    public static bool isMultiplayer = false;
    /// <summary>
    /// Field of type bool; nothing shown here reads it.
    /// </summary>
    private bool _multiplayerReady = false;
    public Text txtDebug;
    public string gameId;

    /// <summary>
    /// Prepares HUD and combo references before the first game. Every later step, including Start
    /// and StartGame, assumes the redirect and the duplicate check below have been passed.
    /// </summary>
    protected override void Awake()
    {
        Adunion4Unity.Instance.CloseBanner();
        // Until BufferManager reports its data loaded, the scene is abandoned for scene 0 with
        // toGame set, and nothing below runs.
        if (!BufferManager.loaded)
        {
            BufferManager.toGame = true;
            SceneManager.LoadScene(0);
            return;
        }
        SceneLoadingBar.Show(true);
        cgAllHud.alpha = 0;
        cgAllHud.blocksRaycasts = false;
        isReadyToWarmUp = false;
        BaseCharacter.myLastSelectedSkillSlot = 0;
        // Story plays best of three, so both score-mark backgrounds show on each side; other modes
        // are decided by one round and hide them.
        if (gameType == GameType.Story)
        {
            winScore = 2;
            charHudLeft.scoreMarksBG[0].SetActive(true);
            charHudRight.scoreMarksBG[0].SetActive(true);
            charHudLeft.scoreMarksBG[1].SetActive(true);
            charHudRight.scoreMarksBG[1].SetActive(true);
        }
        else
        {
            winScore = 1;
            charHudLeft.scoreMarksBG[0].SetActive(false);
            charHudRight.scoreMarksBG[0].SetActive(false);
            charHudLeft.scoreMarksBG[1].SetActive(false);
            charHudRight.scoreMarksBG[1].SetActive(false);
        }
        // Keeps one live instance: a second GameManager destroys its own object and returns before
        // base.Awake.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        isGameStarted = false;
        isGameEnded = false;
        // Captures the main camera's starting orthographic size for later reference.
        oSize_ori = Camera.main.orthographicSize;
        twnAlpha_imgClickTarget = imgClickTarget.GetComponent<TweenAlpha>();
        twnScale_imgClickTarget = imgClickTarget.GetComponent<TweenScale>();
        twnScale_combo = txtCombo.gameObject.GetComponent<TweenScale>();
        twnAlpha_combo = txtCombo.gameObject.GetComponent<TweenAlpha>();
        txtCombo.text = string.Empty;
        justDefeatedSystemBoss1st = false;
        base.Awake();
    }

    /// <summary>
    /// Extends the combo window only up to the new increment, never adding to it. With 0.2 s left,
    /// a melee hit sets 0.5. With 1.5 s left from a ranged hit, a melee hit keeps 1.5. The hit
    /// count then rises by one.
    /// </summary>
    public void AddCombo(bool isMelee, AttackBox.HitType type)
    {
        var comboTimeIncr = isMelee ? meleeComboTime : rangedComboTime[(int)type];
        if (comboTime < comboTimeIncr)
        {
            comboTime = comboTimeIncr;
        }
        ShowCombo(comboHitCount + 1);
    }

    /// <summary>
    /// Hits per level, floored and clamped to 0..maxComboLevel. With 10 hits per level and a cap of
    /// 2: 9 hits give 0, 15 give 1, and 37 give 2.
    /// </summary>
    public float comboLevel
    {
        get { return Mathf.Clamp(Mathf.Floor((float)comboHitCount / hitsPerComboLevel), 0, maxComboLevel); }
    }

    public float comboBonusRate
    {
        // Same value as comboLevel, so the bonus rate runs from 0 to maxComboLevel.
        get { return comboLevel; }
    }

    /// <summary>
    /// Needs an opponent emblem id and a mode other than Story. Any one of these then succeeds: the
    /// emblem's own dropChance roll, the player never having had an emblem drop, or, for a Galaxy
    /// planet boss, the planet-boss roll or having no unlocked emblems.
    /// </summary>
    public bool GetChanceDropEmblem()
    {
        return emblemId1 != null && gameType != GameType.Story
            && (ConfigManager.CONFIG_Equips["emblem"][emblemId1]["dropChance"].ToFloat() >= Random.value
                || !ConfigManager.DATA_GAMESAVE["droppedEmblem"].ToBool()
                || (gameType == GameType.Galaxy && isPlanetBoss
                    && (ConfigManager.CONFIG_Game["planetBossEmblemChance"].ToFloat() >= Random.value
                        || ConfigManager.GetTotalUnlockedEmblems() == 0)));
    }

    bool isAttachedAudio;

    /// <summary>
    /// Sets the hit count and also raises maxCombo for the score board. A positive count redraws
    /// the text; a count of 0 fades it out.
    /// </summary>
    public void ShowCombo(int count)
    {
        comboHitCount = count;
        if (comboHitCount > 0)
        {
            if (maxCombo < comboHitCount)
            {
                maxCombo = comboHitCount;
            }
            var bonusLevel = comboLevel;
            // The multiplier suffix shows level plus one once the level is above zero. 1 gives "1
            // HIT", 9 gives "9 HITS", and 15 gives "15 HITS x2".
            txtCombo.text = comboHitCount + " HIT" + (comboHitCount > 1 ? "S" : string.Empty) + (bonusLevel > 0 ? " x" + (comboLevel + 1) : string.Empty);
            // From and to are both 1, which holds the text fully opaque for the tween's length
            // while the scale tween pops it.
            twnAlpha_combo.from = 1;
            twnAlpha_combo.to = 1;
            twnAlpha_combo.ResetToBeginning();
            twnAlpha_combo.PlayForward();
            twnScale_combo.ResetToBeginning();
            twnScale_combo.PlayForward();
        }
        else
        {
            // A count of zero fades from whatever alpha is showing now, so a half-faded text does
            // not jump back to full before fading.
            twnAlpha_combo.from = txtCombo.color.a;
            twnAlpha_combo.to = 0;
            twnAlpha_combo.ResetToBeginning();
            twnAlpha_combo.PlayForward();
        }
    }

    /// <summary>
    /// Debug preview: hides the score board, then after delay plus 0.01 s shows it with the current
    /// score and no rewards.
    /// </summary>
    private IEnumerator TestSB(float delay)
    {
        scoreBoard.gameObject.SetActive(false);
        yield return new WaitForSeconds(delay + 0.01f);
        scoreBoard.Show(gameWinner == 0, score, maxCombo, 0, null);
    }

    /// <summary>
    /// In debug mode Start only previews the score board. Otherwise it arms the first match:
    /// delayTimeStartGame is 0, so on the first Update the start countdown is not above zero but is
    /// above -1, and StartGame runs.
    /// </summary>
    protected override void Start()
    {
        if (isDebug)
        {
            Time.timeScale = 1;
            StartCoroutine(TestSB(1));
            return;
        }
        fps_timeleft = fps_updateInterval;
        // UI audio is attached to the GUI canvas once per instance, even if Start runs again.
        if (!isAttachedAudio)
        {
            ConfigManager.AttachUIAudio(canvasGUI.gameObject);
            isAttachedAudio = true;
        }
        currentDelayTimeStartGame = delayTimeStartGame;
        NewGame();
        scoreBoard.gameObject.SetActive(false);
        // Loads the saved right-stick button gap into the slider, then copies the slider value to
        // the control.
        IngameGUIManager.instance.sliderAnalogRightGap.value = ConfigManager.DATA_GAMESAVE["controlGap"].ToFloat();
        charCtrl.actrlRightV2.buttonGap = IngameGUIManager.instance.sliderAnalogRightGap.value;
        base.Start();
    }

    public static float mapWidth = ConfigManager.DEFAULT_MAP_WIDTH;
    public static float mapHeight = ConfigManager.DEFAULT_MAP_HEIGHT;

    public static float hMargin = 12;
    /// <summary>
    /// Half the world width minus hMargin percent of the full width. A width of 20 gives 10 - 2.4 =
    /// 7.6.
    /// </summary>
    public static float hMarginAbs
    {
        get { return instance.worldSize.x / 2 - instance.worldSize.x * (hMargin / 100); }
    }

    public static float height0 = -1.2f;
    public static float height1 = 0.8f;
    public static float height2 = 2.8f;
    public static float flyHeightLimit = 0.25f;
    public static float flyHeightPercentage = 0.15f;
    public static float groundHeightPercentage = -0.25f;
    /// <summary>
    /// Holds copies of height0..height2 made at type initialization, so later changes to those
    /// fields do not reach this array.
    /// </summary>
    public static float[] heights = new float[] { height0, height1, height2 };
    public static float startCharDistance = 5;
    /// <summary>
    /// At -1 it is computed once in StartGame, at the widest camera size, and then kept for later
    /// games.
    /// </summary>
    public static float maxCharDistance = -1;
    public static float medCamSize = 3;
    public static float minCamSize = 3;
    public static float maxCamSize = 3.6f;
    public static float charDistanceThreshold = 7;
    public static float minCamHeight = 0;
    public static float maxCamHeight = 0.9f;

    /// <summary>
    /// Baseline hit-zone bounds. The EnlargeZone methods always derive the live bounds from these,
    /// so calling them repeatedly does not compound.
    /// </summary>
    private static float oriHitZoneLevel0 = -0.2f;
    public static float hitZoneLevel0 = -0.2f;
    private static float oriHitZoneLevel1 = 1.8f;
    public static float hitZoneLevel1 = 1.8f;

    public static float flyZoneY = 0;

    /// <summary>
    /// Round length in seconds. StartGame reads it from config per mode and sets -1 for system
    /// bosses, Training and intro mode, which shows an infinite clock.
    /// </summary>
    public static float gameTime = 120;

    /// <summary>
    /// Setting the value also redraws the clock. Values above -1 are rounded up and padded to two
    /// digits while timeout is on, so 5.3 shows "06" and 42.1 shows "43". Otherwise the clock shows
    /// the infinity sign.
    /// </summary>
    public float remainingGameTime
    {
        get
        {
            return _remainingGameTime;
        }
        set
        {
            _remainingGameTime = value;
            if (_remainingGameTime > -1 && canTimeout)
            {
                textTimer.text = Mathf.Ceil(_remainingGameTime).ToString();
                if (textTimer.text.Length == 1)
                {
                    textTimer.text = "0" + textTimer.text;
                }
            }
            else
            {
                textTimer.text = "∞";
            }
        }
    }

    public BaseCharacter char0;
    public BaseCharacter char1;

    public static bool isGameStarted = false;

    public bool canTimeout = true;
    private float _remainingGameTime = -1;

    /// <summary>
    /// Doubles the world position of the screen's top-right corner. That equals the full visible
    /// width and height only while the main camera is centered on the origin, and it changes with
    /// the orthographic size.
    /// </summary>
    public Vector3 worldSize
    {
        get
        {
            return Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, Camera.main.pixelHeight)) * 2;
        }
    }

    /// <summary>
    /// A fixed share of world height: with flyHeightPercentage 0.15 and a world height of 10, it is
    /// 1.5.
    /// </summary>
    public float flyHeight
    {
        get
        {
            return instance.worldSize.y * flyHeightPercentage;
        }
    }

    public RectTransform uiRoot;
    public UIRoot nguiRoot;
    public CharHud charHudLeft;
    public CharHud charHudRight;
    public Image imgFlyHitZone;
    public Image imgGroundHitZone;

    /// <summary>
    /// Deactivates both fighters and every child of projectileContainer without destroying them, so
    /// pooled objects stay available for reuse.
    /// </summary>
    public void CleanScene()
    {
        if (char0 != null)
        {
            char0.gameObject.SetActive(false);
        }
        if (char1 != null)
        {
            char1.gameObject.SetActive(false);
        }
        foreach (Transform t in projectileContainer)
        {
            t.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// -1 means no loser, 0 or 1 names the losing team. In intro mode StartGame replaces only that
    /// team's hero, and _StartGame clears it after spawning.
    /// </summary>
    public static int lastGameLoserTeam = -1;
    /// <summary>
    /// -1 outside intro mode. Zero or more marks intro mode and gives the index of the base map to
    /// load next.
    /// </summary>
    public static int currentIntroMapIndex = -1;

    private float delayTimeStartGame = 0;
    private float currentDelayTimeStartGame;

    /// <summary>
    /// Resets per-match state (scores, combo, rewards, totals) and issues a fresh gameId. It must
    /// run before StartGame for a new match; rounds inside one match call StartGame alone, which
    /// keeps scores and totals.
    /// </summary>
    public void NewGame()
    {
        gameId = System.Guid.NewGuid().ToString();
        isFirstTimeWinSystemBoss = false;
        isOnTutorialStage = false;
        score = 0;
        maxCombo = 0;
        gameWinner = -1;
        char0Score = 0;
        char1Score = 0;
        gameNumber = 0;
        emblemId0 = null;
        emblemId1 = null;
        rewardGold = 0;
        rewardFragDestiny = 0;
        rewardRep = 0;
        rewardExp = 0;
        totalRemainingTime = 0;
        totalLastHitDamage = 0;
        fps_average = 0;

        rewardItems = new JsonData();

        // Marks the current Galaxy node as not yet beaten; a win in ValidateScore sets it back to
        // true.
        if (gameType == GameType.Galaxy)
        {
            ConfigManager.DATA_GAMESAVE["currentNodeDefeated"] = false;
        }

        emblemDupGold = 0;
        if (gameType == GameType.Galaxy)
        {
            currentPlanetConfig = ConfigManager.CONFIG_GALAXY[selectedStarSystem]["planets"][selectedPlanet];
        }
        else
        {
            currentPlanetConfig = null;
        }

        if (admobEnabled)
        {
            AdmobManager.Instance.RequestInterstitial(); // preload all ads for quicker playtime
        }
    }

    public static string lastGameLoserId = null;

    /// <summary>
    /// Does nothing while the saved rep is zero or less. Otherwise the stake is stored and deducted
    /// at once, and only a win returns it.
    /// </summary>
    public void Bet(float rep)
    {
        if (ConfigManager.DATA_GAMESAVE["rep"].ToFloat() <= 0)
        {
            return;
        }
        betRep = rep;
        ConfigManager.AddCurrency(CurrencyType.rep, -rep, true);
    }

    public bool isWaitingSelectControl;

    /// <summary>
    /// Turns on HUD input only when the fade finished visible. A fade that ended at zero leaves
    /// raycasts off, as Awake set them.
    /// </summary>
    public void OnTwnAlpha_cgAllHud_finish()
    {
        if (cgAllHud.alpha > 0)
        {
            cgAllHud.blocksRaycasts = true;
        }
    }

    public float totalLastHitDamage = 0;

    /// <summary>
    /// Runs the setup coroutine. Code up to its first yield runs before this call returns, so
    /// characters and pools exist right after it.
    /// </summary>
    public void StartGame()
    {
        StartCoroutine(_StartGame());
    }

    /// <summary>
    /// Builds one round: resets HUD and camera, picks and loads the map, spawns both fighters,
    /// applies mode health and difficulty rules, fills the object pools, then waits for the loading
    /// bar to close before starting the warm-up. isGameStarted stays false until DelayWarmUpFinish,
    /// which keeps player input, pausing and the clock idle.
    /// </summary>
    private IEnumerator _StartGame()
    {
        Debug.Log("START GAME ----------------------------------------------------------------------");
        SceneLoadingBar.Show(true);
        canTimeout = true;
        isGameStarted = false;
        isGameEnded = false;
        lastHitDamage = 0;

        frozenLight.gameObject.SetActive(false);

        ResetHUD();
        playerMark.gameObject.SetActive(true);

        cgAllHud.alpha = 0;
        twnAlpha_cgAllHud.PlayForward();

        // worldSize depends on the orthographic size, so the camera is briefly set to maxCamSize
        // to measure the widest view and then restored.
        float oriCamSize = CameraFollow.instance.cam.orthographicSize;
        CameraFollow.instance.cam.orthographicSize = maxCamSize;
        if (maxCharDistance < 0)
        {
            maxCharDistance = worldSize.x - (ConfigManager.screenWidthFingerPercent * worldSize.x) * 4;
        }
        CameraFollow.instance.cam.orthographicSize = oriCamSize;
        // Empties the object pool before the new round refills it through InitObjectPool.
        PoolManager.Clear();
        // Intro (watch) mode: loads the map at the current index, destroys any old environment,
        // advances the index and picks heroes at max Training stats.
        if (currentIntroMapIndex >= 0)
        {
            IngameGUIManager.instance.btnNextWatch.SetActive(true);
            IngameGUIManager.instance.sliderAnalogRightGap.transform.parent.gameObject.SetActive(false);
            mapId = ConfigManager.baseMapIds[currentIntroMapIndex];

            if (EnvironmentManager.instance != null)
            {
                DestroyImmediate(EnvironmentManager.instance.gameObject);
                EnvironmentManager.instance = null;
            }

            // Advances through baseMapIds and wraps. With four maps, index 3 loads the last map
            // and sets the next one to 0.
            if (currentIntroMapIndex < ConfigManager.baseMapIds.Length - 1)
            {
                currentIntroMapIndex++;
            }
            else
            {
                currentIntroMapIndex = 0;
            }
            Debug.Log("currentIntroMapIndex " + currentIntroMapIndex);
            // First intro game: two random heroes, the second picked excluding the first. After
            // that only the losing team gets a new random hero, excluding the loser's id, while
            // the winner stays.
            if (lastGameLoserTeam == -1)
            {
                var c0id = ConfigManager.GetRandomHeroId();
                var c1id = ConfigManager.GetRandomHeroId(c0id);
                char0stats = HeroStats.GetMaxHeroStats(c0id, GameType.Training, c1id);
                char1stats = HeroStats.GetMaxHeroStats(c1id, GameType.Training, c0id);
                Debug.Log("FIRST GAME: random both");
            }
            else if (lastGameLoserTeam == 0)
            {
                var c0id = ConfigManager.GetRandomHeroId(lastGameLoserId);
                char0stats = HeroStats.GetMaxHeroStats(c0id, GameType.Training, char1stats.heroId);
                Debug.Log("SPAWN INTRO: team 0 lost " + lastGameLoserId);
            }
            else if (lastGameLoserTeam == 1)
            {
                var c1id = ConfigManager.GetRandomHeroId(lastGameLoserId);
                char1stats = HeroStats.GetMaxHeroStats(c1id, GameType.Training, char0stats.heroId);
                Debug.Log("SPAWN INTRO: team 1 lost " + lastGameLoserId);
            }
        }
        else
        {
            IngameGUIManager.instance.btnNextWatch.SetActive(false);
        }

        // With no environment and no map id, the Training map is loaded. A pending mapId is loaded
        // only when no environment exists yet, so an environment already in place is kept between
        // rounds.
        if (EnvironmentManager.instance == null && string.IsNullOrEmpty(mapId))
        {
            LoadMap("Training");
        }
        if (gameType != GameType.Story)
        {
            // The float cast avoids integer division. A rating at half the maximum gives half of
            // maxStageLevel, floored.
            stageLevel = Mathf.FloorToInt(ConfigManager.maxStageLevel * ((float)aiPowerRating / ConfigManager.maxAIPowerRating));
        }
        if (EnvironmentManager.instance == null && !string.IsNullOrEmpty(mapId))
        {
            LoadMap(mapId);
        }

        if (mapId == null && string.IsNullOrEmpty(mapId))
        {
            LoadMap(EnvironmentManager.instance.name);
        }

        textTimer.color = Color.white;
        Color c = imgFight.color;
        c.a = 0;
        imgFight.color = c;
        CleanScene();
        if (mapId == "Training")
        {
            isTraining = true;
        }

        string char1Id = null;
        // A random opponent id is picked only when no opponent stats exist yet. It is passed into
        // the player's stats as the enemy id before the opponent's own stats are built from it.
        if (char1stats == null)
        {
            char1Id = ConfigManager.baseHeroIds[Random.Range(0, ConfigManager.baseHeroIds.Length)];
        }
        if (char0stats == null)
        {
            // Uses the saved hero, or a random base hero when the saved id is empty.
            var hId = ConfigManager.DATA_GAMESAVE["character"].ToString();
            if (string.IsNullOrEmpty(hId))
            {
                hId = ConfigManager.baseHeroIds[Random.Range(0, ConfigManager.baseHeroIds.Length)];
            }
            char0stats = HeroStats.GetPlayerHeroStats(hId, gameType, char1Id);
        }
        // Fighters come from the pool by hero id. Team 0 is the left HUD, layer Char0, bomb target
        // 0 and the player's landing tween.
        char0 = PoolManager.GetObject("Prefabs/Characters/" + char0stats.heroId).GetComponent<BaseCharacter>();
        char0.teamId = 0;
        char0.gameObject.layer = LayerMask.NameToLayer("Char0");
        char0.transform.parent = stageContainer;
        char0.twnAlpha_Landing = twnAlpha_landingPlayer;
        char0.hud = charHudLeft; // left hud
        charHudLeft.owner = char0;
        charHudLeft.imgAvatar.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/" + char0stats.heroId);
        char0.objBombTarget = objBombTarget0;
        objBombTarget0.owner = char0;
        char0.clickBox.size = new Vector2(2.2f, 2.8f);
        char0.clickBox.offset = new Vector2(0, 0);
        // Training pins the opponent rating to the player's rating, so the reward formulas see no
        // difference.
        if (mapId == "Training")
        {
            aiPowerRating = char0stats.powerRating;
        }

        if (char1stats == null)
        {
            // Versus passes its game index into the enemy stats; other modes pass 1.
            char1stats = HeroStats.GetEnemyHeroStats(char1Id, gameType, char0stats.heroId, null, gameType == GameType.Versus ? versusGameIndex : 1);
        }
        char1 = PoolManager.GetObject("Prefabs/Characters/" + char1stats.heroId).GetComponent<BaseCharacter>();
        char1.teamId = 1;
        char1.gameObject.layer = LayerMask.NameToLayer("Char1");
        char1.transform.parent = stageContainer;
        char1.twnAlpha_Landing = twnAlpha_landingBoss;
        char1.hud = charHudRight;
        charHudRight.owner = char1;
        charHudRight.imgAvatar.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/" + char1.name);
        char1.SetFacingDirection(true);
        char1.objBombTarget = objBombTarget1;
        objBombTarget1.owner = char1;
        char1.clickBox.size = new Vector2(2.8f, 2.8f); // boss hitbox size
        char1.clickBox.offset = new Vector2(0, 0);

        // Fighters start mirrored around x = 0 on the lowest height: a distance of 5 places them
        // at -2.5 and 2.5.
        char0.transform.position = new Vector3(-(startCharDistance / 2), height0, 0);
        char1.transform.position = new Vector3(startCharDistance / 2, height0, 0); // boss starts on the ground

        // Every round starts with the level-0 hit-zone bounds.
        EnlargeZone0();
        gameTime = gameType == GameType.Galaxy ? ConfigManager.CONFIG_Game["gameTimeGalaxy"].ToFloat() : ConfigManager.CONFIG_Game["gameTimeNormal"].ToFloat();
        if (isSystemBoss || isTraining || currentIntroMapIndex >= 0)
        {
            gameTime = -1; // no timeout in training mode or system boss
        }
        // Going through the setter also redraws the clock text.
        remainingGameTime = gameTime;

        // Outside multiplayer, player input and aiCtrl2 (used in auto mode) both drive char0,
        // while aiCtrl drives char1.
        if (!isMultiplayer)
        {
            charCtrl.targetBC = char0;
            charCtrl.enabled = true;
            aiCtrl.targetBC = char1;
            aiCtrl2.targetBC = char0;
        }

        char0.bcEnemy = char1;
        char1.bcEnemy = char0;

        if (char0stats != null)
        {
            char0.heroStats = char0stats;
        }
        if (char1stats != null)
        {
            char1.heroStats = char1stats;
        }

        // Spawn runs before RefreshPRDiffBonus, and both fighters are spawned before either
        // refresh so each can read the other's state.
        char0.Spawn();
        char1.Spawn();
        char0.RefreshPRDiffBonus();
        char1.RefreshPRDiffBonus();

        if (!isMultiplayer)
        {
            aiCtrl.InitAI();
            aiCtrl.gameObject.SetActive(true);
            aiCtrl2.InitAI();
            aiCtrl2.gameObject.SetActive(isAuto);
            // Later Versus games raise difficulty. Random.Range on ints excludes the max, so a
            // level-2 opponent rolls 2..4; at index 3 it adds 1, giving 3..5, then the result is
            // clamped to 0..5.
            if (versusGameIndex > 1)
            {
                int aiLevel = 0;
                var min = char1stats.heroLevel;
                var max = char1stats.heroLevel + 3;
                aiLevel = Mathf.Clamp(Random.Range(min, max) + versusGameIndex / 2, 0, 5);
                aiCtrl.ApplyDifLevel(aiLevel);
                aiCtrl2.ApplyDifLevel(aiLevel);

                Debug.Log("APPLY DIF LEVEL VERSUS index " + versusGameIndex + " NEW level " + aiLevel);
            }
        }

        // Galaxy resumes saved fractions: the player's from teamHealth and the opponent's from
        // currentEnemyHealth. For example, 0.4 of 1000 max health starts at 400.
        if (gameType == GameType.Galaxy)
        {
            char0.health = ConfigManager.DATA_GAMESAVE["teamHealth"][teamHeroIndex].ToFloat() * char0.maxHealth;
            char1.health = ConfigManager.DATA_GAMESAVE["currentEnemyHealth"].ToFloat() * char1.maxHealth;
        }
        else
        {
            char0.health = char0.maxHealth;
            char1.health = char1.maxHealth;
        }
        // versusHealthPerc carries the player's remaining health fraction from the previous Versus
        // game. It is set before the Versus continue, and at its default of 1 the player starts on
        // full health.
        charCtrl.targetBC.health *= versusHealthPerc;

        // Handicap scales max and current health together, so the health fraction set above is
        // kept.
        char0.maxHealth *= char0Handicap;
        char0.health *= char0Handicap;
        char1.maxHealth *= char1Handicap;
        char1.health *= char1Handicap;

        // Applies the debug regen toggle; outside Training it changes nothing.
        RefreshFastRegen();

        if (gameType == GameType.Galaxy)
        {
            // Saved one-shot outcome flags for Galaxy. Sure-win makes the player unable to die and
            // heavily favored, sure-lose does the reverse, and both turn off the timeout.
            // ValidateScore clears the flag that was used.
            if (ConfigManager.DATA_GAMESAVE["sureWinNextMatch_galaxy"].ToBool())
            {
                canTimeout = false;
                char0.canDie = false;
                char1.canDie = true;
                char0.genHPPerSec = 0.5f;
                char0.damageTakenMult = 0.1f;
                char0.damageDealtMult = 1.2f;
                char0.ultiChargeAddRate = 2f;
                char1.prDiffResistBonus = 0;
                if (char1.powerRating > char0.powerRating)
                {
                    char1.powerRating = char0.powerRating;
                }
            }
            else if (ConfigManager.DATA_GAMESAVE["sureLoseNextMatch_galaxy"].ToBool())
            {
                aiCtrl.ApplyDifLevel(5);
                canTimeout = false;
                char1.canDie = false;
                char0.canDie = true;
                char1.genHPPerSec = 0.5f;
                char1.damageTakenMult = 0.1f;
                char1.damageDealtMult = 3f;
                char1.ultiChargeAddRate = 2f;
                char0.prDiffResistBonus = 0;
                if (char0.powerRating > char1.powerRating)
                {
                    char0.powerRating = char1.powerRating;
                }
            }
        }

        // Player input stays off through the warm-up; DelayWarmUpFinish turns it back on unless
        // auto mode is set.
        charCtrl.enabled = false;

        // On any map other than Training, a pending tutorial marks the round as a tutorial and
        // turns off the timeout.
        if (mapId != "Training" && TutorialManager.instance.TryShowNextTut())
        {
            isTutorial = true;
            tutId = TutorialManager.instance.currentTutId;
            canTimeout = false;
        }
        // Training: neither fighter can die, there is no timeout, transformation is unlocked and
        // the auto button is offered.
        if (isTraining)
        {
            char0.canDie = false;
            char1.canDie = false;
            canTimeout = false;
            btnAuto.SetActive(true);
            char0.isTransUnlocked = true;
            char1.isTransUnlocked = true;
        }
        else
        {
            btnAuto.SetActive(false);
        }

        // Debug controls show in the Windows editor, or for a debug login on a test build.
        if ((ConfigManager.isLoggedInDebug && SceneLoadingBar.instance.testBuild.activeSelf) || Application.platform == RuntimePlatform.WindowsEditor)
        {
            debugContainer.SetActive(true);
            testManager.gameObject.SetActive(false);
            btnAuto.SetActive(true);
            btnAuto2.SetActive(true);
            fpsDisplay.gameObject.SetActive(true);
        }
        else
        {
            debugContainer.SetActive(false);
            testManager.gameObject.SetActive(true);
            btnAuto2.SetActive(false);
            fpsDisplay.gameObject.SetActive(false);
        }

        // Puts the camera back at its original position, zoom level 1 and the medium size, with
        // any size tween stopped.
        CameraFollow.instance.zoomLevel = 1;
        CameraFollow.instance.targetPos = CameraFollow.instance.oriPos;
        CameraFollow.instance.transform.position = CameraFollow.instance.oriPos;
        CameraFollow.instance.cam.orthographicSize = medCamSize;
        CameraFollow.instance.twnOSize.enabled = false;

        isBothAlive = true;

        // Pooling needs the spawned fighters' skill data, so it runs after Spawn.
        InitObjectPool();

        // Closes the pause menu and unpauses, so a round never starts frozen.
        ShowPauseMenu(false);

        // Intro mode lets both AIs fight at level 5 with no player controls, the same setup as
        // StartWatch.
        if (currentIntroMapIndex >= 0)
        {
            aiCtrl.ApplyDifLevel(5);
            aiCtrl2.ApplyDifLevel(5);
            OnAutoClicked(true);
            OnAuto2Clicked(true);
            btnAuto.SetActive(false);
            btnAuto2.SetActive(false);
            charCtrl.analogContainer.SetActive(false);
            isTutorial = false;
            ConfigManager.SETTING_Distortion = true;
            cam3D.gameObject.SetActive(true);
            fpsDisplay.gameObject.SetActive(false);
            char0.isTransUnlocked = true;
            char1.isTransUnlocked = true;
        }
        else
        {
            ConfigManager.SETTING_Distortion = ConfigManager.SETTING_HD;
            cam3D.gameObject.SetActive(ConfigManager.SETTING_HD);
        }

        // First-time play hides the main-menu button and all HUD elements, and prepares a pooled
        // portal that cannot be hit or moved.
        if (ConfigManager.DATA_GAMESAVE["isFirstTime"].ToBool())
        {
            IngameGUIManager.instance.btnMainMenu.SetActive(false);

            for (int i = 0; i < hudElements.Length; i++)
            {
                hudElements[i].gameObject.SetActive(false);
            }

            TutorialManager.instance.hellPortal = PoolManager.GetObject("Prefabs/Effects/HellPortal").GetComponent<HellPortal>();
            TutorialManager.instance.hellPortal.teamId = 1;
            TutorialManager.instance.hellPortal.hitBox.enabled = false;
            TutorialManager.instance.hellPortal.canMove = false;
            TutorialManager.instance.hellPortal.isKnockdownImmune = true;
            TutorialManager.instance.hellPortal.isDeadKnockdownImmune = true;
            TutorialManager.instance.hellPortal.isKnockbackImmnue = true;
            TutorialManager.instance.hellPortal.transform.SetParent(projectileContainer);

            PoolManager.GetObject("Prefabs/Characters/Blood1").gameObject.SetActive(false);
        }

        if (!canTimeout)
        {
            textTimer.text = "∞";
        }
        // The loser record has been used for this spawn and is cleared, so only the next result
        // sets it.
        lastGameLoserId = null;
        lastGameLoserTeam = -1;

        // Waits for the loading bar to finish hiding before the warm-up begins.
        yield return new WaitForSeconds(0.1f);
        SceneLoadingBar.Show(false);
        while (SceneLoadingBar.isShown)
        {
            yield return new WaitForSeconds(0.1f);
        }

        isReadyToWarmUp = true;
        // The first multiplayer game does not start its warm-up here; the branch is left empty.
        if (isMultiplayer && gameNumber == 0)
        {

        }
        else
        {
            StartCoroutine(DelayWarmUp());
        }
    }

    /// <summary>
    /// Shows the tutorial stored in tutId, or hides the tutorial manager when there is none.
    /// </summary>
    public void InitTut()
    {
        if (tutId != null)
        {
            tutMan.gameObject.SetActive(true);
            TutorialManager.instance.ShowTut(tutId);
        }
        else
        {
            tutMan.gameObject.SetActive(false);
        }
    }

    bool startedWarmUp = false;
    bool isReadyToWarmUp = false;

    /// <summary>
    /// Plays the first warm-up sound, waits half a second, shows the starting number at full alpha
    /// and starts the countdown. From then on Update counts currentWarmUpTime down.
    /// </summary>
    private IEnumerator DelayWarmUp()
    {
        startedWarmUp = true;
        AudioManager.instance.Play(acWarmUps[0]);
        yield return new WaitForSeconds(0.5f);
        txtWarmUpTime.text = warmUpTime.ToString();
        PlayAnimWarmUpText();
        Color c = txtWarmUpTime.color;
        c.a = 1;
        txtWarmUpTime.color = c;
        warmUpContainer.SetActive(true);
        currentWarmUpTime = warmUpTime;
    }

    /// <summary>
    /// The setter reacts only when the rounded-up value drops. Going from 3 to 2.98 keeps 3, 2.0
    /// shows "2" and 0.99 shows "1". At or below 0, DelayWarmUpFinish starts once, guarded by
    /// finishedWarmUp, and Update's final reset to -1 starts nothing.
    /// </summary>
    public float currentWarmUpTime
    {
        get
        {
            return _currentWarmUpTime;
        }
        set
        {
            if (Mathf.Ceil(_currentWarmUpTime) > Mathf.Ceil(value))
            {
                if (Mathf.Ceil(value) > 0)
                {
                    txtWarmUpTime.text = Mathf.Ceil(value).ToString();
                    PlayAnimWarmUpText();
                    finishedWarmUp = false;
                }
                else if (!finishedWarmUp)
                {
                    finishedWarmUp = true;
                    StartCoroutine(DelayWarmUpFinish());
                }
            }
            _currentWarmUpTime = value;
        }
    }

    /// <summary>
    /// After 0.3 s plays the fight image, opens any pending tutorial, marks the game started and
    /// hands control to the player unless auto mode is on.
    /// </summary>
    private IEnumerator DelayWarmUpFinish()
    {
        yield return new WaitForSeconds(0.3f);
        var twnAlpha = imgFight.gameObject.GetComponent<TweenAlpha>();
        twnAlpha.ResetToBeginning();
        twnAlpha.PlayForward();
        var twnScale = imgFight.gameObject.GetComponent<TweenScale>();
        twnScale.ResetToBeginning();
        twnScale.PlayForward();
        if (isTutorial)
        {
            InitTut();
        }
        isGameStarted = true;
        charCtrl.enabled = !isAuto;

        // Galaxy planet or system bosses and intro mode pick a random boss track; everything else
        // picks a random normal track. Playback restarts from 0 at half volume.
        if ((gameType == GameType.Galaxy && (isPlanetBoss || isSystemBoss)) || currentIntroMapIndex >= 0)
        { // play boss music
            asBgm.clip = bgms_boss[Random.Range(0, bgms_boss.Length)];
        }
        else
        { // play normal music
            asBgm.clip = bgms_normal[Random.Range(0, bgms_normal.Length)];
        }

        asBgm.time = 0;
        asBgm.volume = 0.5F;
        asBgm.Play();
    }

    public void PlayAnimWarmUpText()
    {
        var twnAlpha = txtWarmUpTime.gameObject.GetComponent<TweenAlpha>();
        twnAlpha.ResetToBeginning();
        twnAlpha.PlayForward();
        var twnScale = txtWarmUpTime.gameObject.GetComponent<TweenScale>();
        twnScale.ResetToBeginning();
        twnScale.PlayForward();
    }

    public void OnWarmUpComplete()
    {
        warmUpContainer.SetActive(false);
    }

    public void OnClickContinue()
    {
        StartCoroutine(DelayClickContinue());
    }

    /// <summary>
    /// Runs after a 0.05 s delay. Story takes no action here. Other modes load a random map, pick a
    /// new opponent and start a fresh match that carries the player's health.
    /// </summary>
    private IEnumerator DelayClickContinue()
    {
        yield return new WaitForSeconds(0.05f);
        if (gameType == GameType.Story)
        {

        }
        else
        {
            scoreBoard.gameObject.SetActive(false);
            // The random map may be the same map as before.
            mapId = ConfigManager.baseMapIds[Random.Range(0, ConfigManager.baseMapIds.Length)];
            LoadMap(mapId);
            List<string> hIds = new List<string>(ConfigManager.baseHeroIds);
            // Removing the current opponent from the list guarantees a different hero; with one
            // base hero the list would be empty.
            hIds.Remove(char1stats.heroId);
            char1stats.heroId = hIds[Random.Range(0, hIds.Count)];
            char1stats.versusGameIndex = versusGameIndex;
            char1stats.CalcStats();
            char0stats.enemyHeroId = char1stats.heroId;
            char0stats.CalcStats();
            // Read before NewGame and StartGame, so the next game begins at the same health
            // fraction.
            versusHealthPerc = charCtrl.targetBC.health / charCtrl.targetBC.maxHealth;
            NewGame();
            StartGame();
        }
    }

    /// <summary>
    /// Bounds derive from the originals. With -0.2 and 1.8 the span is 2, so the lower bound rises
    /// to 0.0 and the upper to 1.9.
    /// </summary>
    public static void EnlargeZone0()
    {
        hitZoneLevel0 = oriHitZoneLevel0 + (oriHitZoneLevel1 - oriHitZoneLevel0) * 0.1f;
        hitZoneLevel1 = oriHitZoneLevel1 + (oriHitZoneLevel1 - oriHitZoneLevel0) * 0.05f;
    }

    /// <summary>
    /// Widens both sides. With the default originals this gives -0.4 and 2.0.
    /// </summary>
    public static void EnlargeZone1()
    {
        hitZoneLevel0 = oriHitZoneLevel0 - (oriHitZoneLevel1 - oriHitZoneLevel0) * 0.1f;
        hitZoneLevel1 = oriHitZoneLevel1 + (oriHitZoneLevel1 - oriHitZoneLevel0) * 0.1f;
    }

    /// <summary>
    /// Lowers both bounds. With the default originals this gives -0.3 and 1.6.
    /// </summary>
    public static void EnlargeZone2()
    {
        hitZoneLevel0 = oriHitZoneLevel0 - (oriHitZoneLevel1 - oriHitZoneLevel0) * 0.05f;
        hitZoneLevel1 = oriHitZoneLevel1 - (oriHitZoneLevel1 - oriHitZoneLevel0) * 0.1f;
    }

    /// <summary>
    /// Restarts the click pulse while the button is still held, so it repeats until release.
    /// </summary>
    public void OnFinish_twnAlpha_imgClickTarget()
    {
        if (isMouseDown)
        {
            PlayClickEffect();
        }
    }

    private void PlayClickEffect()
    {
        twnAlpha_imgClickTarget.ResetToBeginning();
        twnAlpha_imgClickTarget.PlayForward();
        twnScale_imgClickTarget.ResetToBeginning();
        twnScale_imgClickTarget.PlayForward();
    }

    private bool isMouseDown;

    public bool isSloMoRecoverPrevented = false;

    public float fps_average = 0;

    /// <summary>
    /// Toggles between 0.1 and normal speed. At 0.1 it blocks Update's automatic recovery, which
    /// would otherwise raise the time scale back to 1.
    /// </summary>
    public void DebugSlowMo()
    {
        Time.timeScale = Time.timeScale != 0.1f ? 0.1f : 1;
        isSloMoRecoverPrevented = Time.timeScale == 0.1f;
    }

    /// <summary>
    /// Ignored until the warm-up has finished; after that it toggles the pause menu.
    /// </summary>
    public void OnPauseClicked()
    {
        if (!isGameStarted)
        {
            return;
        }
        else
        {
            Debug.Log("+++ OnPauseClicked()");
            AdPayCallback.pause = false;
            ShowPauseMenu(!isPaused);
        }
    }

    public bool isUsingUlti = false;

    public bool blockNextTouch;
    public TweenAlpha twnAlpha_Dim;
    public TweenOrthoSize twnOSize_MainCam;
    public float oSize_ori;
    public float oSize_ulti;

    /// <summary>
    /// Returns true when the key was handled. While quitting it handles nothing. F2 and F3 are
    /// debug keys, and F3 drops the opponent's health to 0.
    /// </summary>
    public override bool ProcessKey(KeyCode key)
    {
        if (IngameGUIManager.instance.isQuitting)
        {
            return false;
        }
        if (Application.platform == RuntimePlatform.WindowsEditor || ConfigManager.isLoggedInDebug)
        {
            if (key == KeyCode.F2)
            {
                DebugSlowMo();
                return true;
            }
            if (key == KeyCode.F3)
            {
                char1.health = 0;
                return true;
            }
        }
        // Escape checks in order: before the fight it only shows a message, then the score board
        // continues, then an open popup answers no, and otherwise pause toggles.
        if (key == KeyCode.Escape)
        {
            if (!isGameStarted)
            {
                ConfigManager.ShowToast("Cannot go back.");
            }
            else if (scoreBoard.gameObject.activeSelf)
            {
                scoreBoard.OnClickContinue();
            }
            else if (IngameGUIManager.instance.popUpMisc.isOpened)
            {
                IngameGUIManager.instance.popUpMisc.OnClickNo();
            }
            else
            {
                OnPauseClicked();
            }
            return true;
        }
        return base.ProcessKey(key);
    }

    /// <summary>
    /// FPS sampling state. fps_average is reset by NewGame and blended each interval in Update.
    /// </summary>
    float fps_updateInterval = 1.0f;
    float fps_accum = 0.0f;
    float fps_frames = 0;
    float fps_timeleft;

    public FPS_CSharp fpsDisplay;

    /// <summary>
    /// One frame of match control: FPS sampling, slow-motion recovery, the end-delay, start-delay
    /// and warm-up countdowns, input and clock while playing, player-mark follow and combo expiry.
    /// Each countdown steps while above 0, fires once on the frame it stops being positive, then
    /// parks at -1.
    /// </summary>
    protected override void Update()
    {
        if (isDebug)
        {
            if (Input.GetMouseButtonDown(0))
            {
                StartCoroutine(TestSB(0));
            }
            return;
        }

        fps_timeleft -= Time.deltaTime;
        // Time.timeScale divided by the scaled delta gives the unscaled frame rate, so slow motion
        // does not lower the reading.
        fps_accum += Time.timeScale / Time.deltaTime;
        ++fps_frames;

        // Once per interval the frame average is blended with the previous average: an old value
        // of 40 and a new one of 60 give 50.
        if (fps_timeleft <= 0.0)
        {
            if (fps_average > 0)
            {
                fps_average = (fps_average + fps_accum / fps_frames) / 2;
            }
            else
            {
                fps_average = fps_accum / fps_frames;
            }
            fps_timeleft = fps_updateInterval;
            fps_accum = 0;
            fps_frames = 0;
        }

        // Slow motion lasts slomoDur in real time. After that, unless paused, blocked by
        // DebugSlowMo or held by a tutorial slow motion, the time scale climbs 5 per real second:
        // from 0.1 to 1 takes about 0.18 s.
        if (slomoDur > 0)
        {
            slomoDur -= RealTime.deltaTime;
        }
        else if (!isPaused && Time.timeScale < 1 && !isSloMoRecoverPrevented)
        {
            if (!tutMan.isOn || tutMan.currentSlomoDuration == -1)
            {
                Time.timeScale += RealTime.deltaTime * 5;
                if (Time.timeScale > 1)
                {
                    Time.timeScale = 1;
                }
            }
        }

        // End-of-game countdown. Its expiry marks the game ended and runs ValidateScore, which
        // restarts or scores the match.
        if (currentGameEndDelay > 0)
        {
            currentGameEndDelay -= Time.deltaTime;
        }
        else if (currentGameEndDelay > -1)
        {
            currentGameEndDelay = -1;
            isGameEnded = true;
            ValidateScore();
        }

        // Start countdown. The single firing with the default delay of 0 is what launches the
        // first game after Start.
        if (currentDelayTimeStartGame > 0)
        {
            currentDelayTimeStartGame -= Time.deltaTime;
        }
        else if (currentDelayTimeStartGame > -1)
        {
            currentDelayTimeStartGame = -1;
            StartGame();
        }

        if (currentWarmUpTime > 0)
        {
            currentWarmUpTime -= Time.deltaTime;
        }
        else if (currentWarmUpTime > -1)
        {
            currentWarmUpTime = -1;
        }

        // Clicks only move the click marker once the fight has begun. The clock runs only while
        // both fighters are alive and timeout is enabled.
        if (isGameStarted)
        {
            if (InputManager.GetMouseButtonUp(0))
            {
                isMouseDown = false;
            }
            if (InputManager.GetMouseButtonDown(0))
            {
                isMouseDown = true;
                rectClickTarget.position = Input.mousePosition;
                PlayClickEffect();
            }
            // When the clock runs out it is set to -1 before HandleTimeOut, so the timeout fires
            // once.
            if (isBothAlive && canTimeout)
            {
                if (remainingGameTime > 0)
                {
                    remainingGameTime -= Time.deltaTime;
                }
                else if (remainingGameTime > -1)
                {
                    remainingGameTime = -1;
                    HandleTimeOut();
                }
            }
        }
        if (charCtrl.targetBC != null)
        {
            // Follows only the x of the player's fighter. A factor of 20 times the frame time
            // closes about a third of the gap per frame at 60 FPS.
            playerMark.transform.position = Vector3.Lerp(playerMark.transform.position,
                new Vector3(charCtrl.targetBC.transform.position.x, playerMark.transform.position.y, playerMark.transform.position.z),
                Time.deltaTime * 20);
        }
        // When the combo window runs out, the count goes back to 0 and the text fades.
        if (comboTime > 0)
        {
            comboTime -= Time.deltaTime;
        }
        else if (comboTime > -1)
        {
            comboTime = -1;
            ShowCombo(0);
        }
        base.Update();
    }

    /// <summary>
    /// Timeout compares health fractions, not raw health: 300 of 1000 (0.3) loses to 250 of 500
    /// (0.5). Equal fractions call SetWin with null, a draw.
    /// </summary>
    public void HandleTimeOut()
    {
        textTimer.text = "00";
        if (char0.health / char0.maxHealth > char1.health / char1.maxHealth)
        {
            SetWin(char0);
        }
        else if (char0.health / char0.maxHealth < char1.health / char1.maxHealth)
        {
            SetWin(char1);
        }
        else
        {
            SetWin(null);
        }
        twnTight0.GetComponent<Text>().SetAlpha(1);
        twnTight0.ResetToBeginning();
        twnTight0.PlayForward();
        twnTight1.ResetToBeginning();
        twnTight1.PlayForward();
        twnTight2.ResetToBeginning();
        twnTight2.PlayForward();
    }

    /// <summary>
    /// Ends the round for winner bc, or as a draw when bc is null. Both fighters become immortal
    /// with hit and click boxes off and cooldowns cleared, the winner's score rises, then slow
    /// motion and EndGame follow.
    /// </summary>
    public void SetWin(BaseCharacter bc)
    {
        if (bc != null)
        {
            bc.isImmortal = true;
            bc.hitBox.enabled = false;
            bc.clickBox.enabled = false;
            bc.skillsCooldown = null;
            bc.bcEnemy.isImmortal = true;
            bc.bcEnemy.hitBox.enabled = false;
            bc.bcEnemy.clickBox.enabled = false;
            bc.bcEnemy.skillsCooldown = null;
            if (bc.teamId == 1)
            {
                char1Score += 1;
                AudioManager.instance.Play(acDefeated, false, default(Vector3), 0.6f, 0.25F, AudioManager.instance.mixerGroupSFX_Voice);
                // The banner shows only while the match is still undecided. In Story a first win
                // (1 of 2) shows VICTORY, while the deciding second win shows no banner.
                if (char1Score < winScore)
                {
                    ShowTxtWin("DEFEATED");
                }
            }
            else
            {
                char0Score += 1;
                AudioManager.instance.Play(acVictory, false, default(Vector3), 0.6f, 0.25F, AudioManager.instance.mixerGroupSFX_Voice);
                if (char0Score < winScore)
                {
                    ShowTxtWin("VICTORY");
                }
            }

            StartCoroutine(DelayShakeAddScore());
        }
        // A draw still gets slow motion and EndGame; ValidateScore then sees no one at winScore
        // and restarts the round.
        PlaySlowMotionEffect(0.1F, gameEndDelay * 0.7f);
        isBothAlive = false;

        EndGame();
    }

    /// <summary>
    /// The shake waits 0.45 s of scaled time, so it is delayed further while slow motion holds.
    /// </summary>
    private IEnumerator DelayShakeAddScore()
    {
        yield return new WaitForSeconds(0.45f);
        CameraFollow.instance.ShakeCamera(0.35f, 0.15f);
    }

    /// <summary>
    /// Starts the end countdown read by Update, turns off all control, stops both fighters and
    /// fades the music. It also settles the opponent's emblem.
    /// </summary>
    public void EndGame()
    {
        currentGameEndDelay = gameEndDelay;
        charCtrl.enabled = false;
        charCtrl.isAnalogOffBtnDown = false;
        charCtrl.isAutoTrack = false;
        aiCtrl.gameObject.SetActive(false);
        aiCtrl2.gameObject.SetActive(false);
        char0.StopAllActions(false);
        char1.StopAllActions(false);
        AudioManager.instance.FadeOut(asBgm, 0.5f);
        // An emblem is settled only outside multiplayer, with the opponent dead and the player
        // holding a match-winning score: it is captured on a successful drop roll and exploded
        // otherwise.
        if (!isMultiplayer && char1.objEmblem != null && char1.isDead && char0Score >= winScore)
        {
            if (GetChanceDropEmblem())
            {
                isDroppingEmblem = true;
                char1.objEmblem.Capture();
            }
            else
            {
                char1.objEmblem.Explode();
            }
        }
    }

    /// <summary>
    /// Runs when the end delay expires. It restarts the round while the match is undecided.
    /// Otherwise it records the result, applies Galaxy progress, computes score, gold, items and
    /// experience, saves, and shows the score board.
    /// </summary>
    public void ValidateScore()
    {
        // While a dialog box is open, the check is retried after the next fixed update, repeating
        // until the dialog closes.
        if (dialogBox.isShown)
        {
            StartCoroutine(DelayValidateScore());
            return;
        }

        // Intro mode records only the loser, for hero rotation, resets the scores and starts the
        // next game without rewards.
        if (currentIntroMapIndex >= 0) // intro screen mode
        {
            gameWinner = -1;
            if (char0Score >= winScore)
            {
                lastGameLoserId = char1stats.heroId;
                lastGameLoserTeam = 1;
            }
            else if (char1Score >= winScore)
            {
                lastGameLoserId = char0stats.heroId;
                lastGameLoserTeam = 0;
            }
            else
            {
                lastGameLoserId = null;
                lastGameLoserTeam = -1;
            }

            char0Score = 0;
            char1Score = 0;
            StartGame();
            return;
        }
        // Counted before the outcome is known, so draws and undecided rounds also raise gameNumber
        // and add their leftover time to the total.
        gameNumber++;
        string rewardEquip = null;
        string rewardInventory = null;
        totalRemainingTime += remainingGameTime;
        if (gameType == GameType.Versus)
        {
            ConfigManager.DATA_GAMESAVE.AddOrSetInt("versusPlays", 1);
            ConfigManager.UpdateAchievement(Achievement.achievementPlayVersus);
        }
        // A player win counts only outside Training; it is tallied against the opponent's hero
        // only if that hero id is listed under saved bosses.
        if (char0Score >= winScore && gameType != GameType.Training)
        {
            // Outside multiplayer, the save counts total wins, per-boss defeats and per-mode wins,
            // and updates achievements.
            gameWinner = 0;
            if (!isMultiplayer)
            {
                ConfigManager.DATA_GAMESAVE["wins"] = ConfigManager.DATA_GAMESAVE["wins"].ToInt() + 1;
                int totalWins = ConfigManager.DATA_GAMESAVE["wins"].ToInt();
                if (ConfigManager.DATA_GAMESAVE["bosses"].ContainsKey(char1stats.heroId))
                {
                    int n_defeatedTimes = ConfigManager.DATA_GAMESAVE["bosses"][char1stats.heroId]["defeatedTimes"].ToInt() + 1;
                    ConfigManager.DATA_GAMESAVE["bosses"][char1stats.heroId]["defeatedTimes"] = n_defeatedTimes;
                    ConfigManager.DATA_GAMESAVE["bosses"][char1stats.heroId]["winsAgainst"].AddOrSetInt(gameType.ToString(), 1);
                    ConfigManager.UpdateAchievement(Achievement.achievementDefeatHero, ConfigManager.baseHeroIdsList.IndexOf(char1stats.heroId));
                }
                if (gameType == GameType.Versus)
                {
                    ConfigManager.DATA_GAMESAVE.AddOrSetInt("versusWins", 1);
                    ConfigManager.UpdateAchievement(Achievement.achievementWinVersus);
                    ConfigManager.UpdateAchievement(Achievement.achievementSurvival);
                }
            }
            lastGameLoserId = char1stats.heroId;
            lastGameLoserTeam = 1;
            Debug.Log("CHAR 0 WIN: lastGameLoserId" + lastGameLoserId + ", team " + lastGameLoserTeam);
        }
        else if (char1Score >= winScore)
        {
            // Reached by an opponent win, since a player win in Training does not enter the branch
            // above.
            gameWinner = 1;
            lastGameLoserId = char0stats.heroId;
            lastGameLoserTeam = 0;
            Debug.Log("CHAR 1 WIN: lastGameLoserId" + lastGameLoserId + ", team " + lastGameLoserTeam);
        }
        else
        {
            // No one has reached winScore, which also covers a draw and a player win in Training.
            // The round restarts with the same fighters, kept scores and no rewards.
            gameWinner = -1;
            lastGameLoserId = null;
            lastGameLoserTeam = -1;
            StartGame();
            return;
        }

        if (gameType == GameType.Galaxy)
        {
            AnalyticManager.Instance.ReportEvent("GL_" + (char0Score >= winScore ? "W" : "L") + "_" + selectedStarSystemIndex + "_" + selectedPlanetIndex + "_" + ConfigManager.DATA_GAMESAVE["currentNodeGID"].ToString(), char0stats.heroId);
        }
        else if (gameType == GameType.Versus)
        {
            AnalyticManager.Instance.ReportEvent("VS_" + (char0Score >= winScore ? "W" : "L") + "_" + versusGameIndex, char0stats.heroId);
        }

        // The base win reward counts toward the score only when the player's team won.
        float baseReward = ConfigManager.CONFIG_Game["reward"]["baseWin"].ToFloat();
        if (charCtrl.targetBC.teamId == gameWinner)
        {
            score += baseReward;
        }
        // prdRate is k*d/(1 + k*|d|) for rating gap d, so it stays between -1 and 1. A stronger AI
        // uses k; a weaker one uses 10k, so the penalty saturates sooner. With k = 0.01, a gap of
        // +100 gives 0.5 and a gap of -100 gives about -0.91.
        float charPR = char0stats.powerRating;
        float prdRate = 0;
        if (aiPowerRating >= charPR)
        {
            prdRate = ConfigManager.expDifRate * (aiPowerRating - charPR) / (1 + ConfigManager.expDifRate * Mathf.Abs(aiPowerRating - charPR));
        }
        else
        {
            prdRate = ConfigManager.expDifRate * 10 * (aiPowerRating - charPR) / (1 + ConfigManager.expDifRate * 10 * Mathf.Abs(aiPowerRating - charPR));
        }
        // Scales the score by (1 + prdRate): 100 with a rate of 0.5 becomes 150.
        score += score * prdRate;
        if (gameType == GameType.Galaxy)
        {
            // Stamina is settled before the win branch changes the save data.
            SaveStamina();
        }
        if (charCtrl.targetBC.teamId == gameWinner)
        {
            float vsMult = 1;
            if (gameType == GameType.Versus)
            {
                // Bonus multiplier clamped to 1..maxVersusBonus. Index 2 with an increment of 0.1
                // gives 1.2, shown as 20%. The index then advances for the next opponent.
                vsMult = Mathf.Clamp(1 + versusGameIndex * ConfigManager.versusBonusIncr, 1, ConfigManager.maxVersusBonus);
                versusBonusPercent = (vsMult - 1) * 100;

                versusGameIndex++;
            }
            JsonData sysNode = null;
            JsonData planetNode = null;
            if (gameType == GameType.Galaxy)
            {
                if (onGoingTutActionGUI == TutorialActionGUI.WinFirstBoss)
                {
                    TutorialManagerGUI.FinishTutorial(onGoingTutIdGUI);
                }
                if (ConfigManager.DATA_GAMESAVE.ContainsKey("galaxyMatchBuff"))
                {
                    ConfigManager.DATA_GAMESAVE.Remove("galaxyMatchBuff");
                }
                // A Galaxy win clears the match buff and sure-win flag, then marks the node beaten
                // and adds it to the planet's defeated list.
                ConfigManager.DATA_GAMESAVE["sureWinNextMatch_galaxy"] = false;
                ConfigManager.DATA_GAMESAVE["currentNodeDefeated"] = true;
                var nodeId = ConfigManager.DATA_GAMESAVE["currentNodeId"].ToString();
                sysNode = ConfigManager.DATA_GAMESAVE["galaxy"][selectedStarSystem];
                planetNode = sysNode["planets"][selectedPlanet];
                planetNode["currentDefeatedEnemies"].Add(nodeId);
                // The per-enemy record is created on first need with zero defeats and a zero high
                // score.
                if (!planetNode.ContainsKey("enemies"))
                {
                    planetNode["enemies"] = new JsonData();
                }
                var enemyNode = planetNode["enemies"];
                if (!enemyNode.ContainsKey(nodeId))
                {
                    enemyNode[nodeId] = new JsonData();
                    enemyNode[nodeId]["defeats"] = 0;
                    enemyNode[nodeId]["highscore"] = 0;
                }
                enemyNode[nodeId]["defeats"] = enemyNode[nodeId]["defeats"].ToInt() + 1;
                // The high score only rises, stored as the score rounded up.
                if (enemyNode[nodeId]["highscore"].ToFloat() < score)
                {
                    enemyNode[nodeId]["highscore"] = Mathf.CeilToInt(score);
                }
                ConfigManager.DATA_GAMESAVE["isJustDefeatedGalaxyNode"] = true;
                // Keeps the player's health fraction for the next Galaxy fight.
                ConfigManager.DATA_GAMESAVE["teamHealth"][teamHeroIndex] = (char0.health / char0.maxHealth);
            }
            isPlanetConquered = false;
            isSystemConquered = false;
            isAllBossesKilled = false;
            if (gameType == GameType.Galaxy)
            {
                // Gold grows linearly with the opponent's share of the maximum rating: half the
                // maximum gives min + 0.5 * max, rounded up.
                float prLevel = (float)aiPowerRating / ConfigManager.maxAIPowerRating;
                Debug.Log("REWARD GALATIC level " + prLevel);
                rewardGold = Mathf.CeilToInt(ConfigManager.rewardGalaxyMinGold + ConfigManager.rewardGalaxyMaxGold * prLevel);
                // The next Galaxy enemy starts at full health.
                ConfigManager.DATA_GAMESAVE["currentEnemyHealth"] = 1;
                var planetCfg = ConfigManager.CONFIG_GALAXY[selectedStarSystem]["planets"][selectedPlanet];

                if (isPlanetBoss)
                {
                    bool isFirstTimeBossKill = false;
                    // Whether this is the first boss kill is read before the counter is
                    // incremented.
                    if (planetNode["bossKills"].ToInt() == 0)
                    {
                        isFirstTimeBossKill = true;
                    }
                    planetNode["bossKills"] = planetNode["bossKills"].ToInt() + 1;

                    int totalEnemies = planetNode["totalEnemies"].ToInt();

                    // A planet is conquered once, when its defeated list reaches totalEnemies;
                    // each enemy entry's id is then blanked.
                    if ((planetNode["currentDefeatedEnemies"].Count >= totalEnemies) && !planetNode["isConquered"].ToBool())
                    {
                        isPlanetConquered = true;
                        planetNode["isConquered"] = true;
                        for (int i = 0; i < planetNode["enemies"].Count; i++)
                        {
                            planetNode["enemies"][i]["enemyId"] = string.Empty;
                        }
                    }

                    isAllBossesKilled = ConfigManager.GetSystemAllBossesKilled(selectedStarSystem);

                    // On the first boss kill that completes the system's bosses, the system is
                    // flagged as debuffed.
                    if (isAllBossesKilled && isFirstTimeBossKill)
                    {
                        ConfigManager.DATA_GAMESAVE["systemBossDebuffed"] = selectedStarSystem;
                    }

                    // Once every planet of the system is complete, the debuff flag gives way to a
                    // one-time weakened flag.
                    if (!sysNode["isBossWeakened"].ToBool() && ConfigManager.GetSystemAllPlanetsCompleted(selectedStarSystem))
                    {
                        ConfigManager.DATA_GAMESAVE["systemBossDebuffed"] = string.Empty;
                        ConfigManager.DATA_GAMESAVE["systemBossWeakened"] = selectedStarSystem;
                        sysNode["isBossWeakened"] = true;
                    }

                    // The system counts as conquered only if every planet carries isConquered set
                    // to true; a missing key counts as not conquered.
                    isSystemConquered = true;
                    for (int i = 0; i < sysNode["planets"].Count; i++)
                    {
                        if (!sysNode["planets"][i].ContainsKey("isConquered") || !sysNode["planets"][i]["isConquered"].ToBool())
                        {
                            isSystemConquered = false;
                            break;
                        }
                    }
                    if (isSystemConquered)
                    {
                        sysNode["conquers"] = sysNode["conquers"].ToInt() + 1;
                    }
                    // dif is 2 when the final boss was already killed and 0 otherwise. It becomes
                    // 1 on the first system-boss win, which can happen only when isPlanetBoss is
                    // also set, since this check sits inside the planet-boss branch.
                    var dif = sysNode["finalBossKilled"].ToBool() ? 2 : 0;
                    if (isSystemBoss && dif == 0)
                    {
                        isFirstTimeWinSystemBoss = true;
                        sysNode["finalBossKilled"] = true;
                        ConfigManager.UnlockStarSystem();
                        ConfigManager.UpdateAchievement(Achievement.achievementStarBoss);

                        dif = 1;

                        // Even star-system indexes (0, 2, 4) also unlock a hero slot.
                        if (selectedStarSystemIndex % 2 == 0)
                        {
                            ConfigManager.UnlockHeroSlot();
                        }

                        justDefeatedSystemBoss1st = true;
                    }
                }
            }
            else if (gameType == GameType.Versus)
            {
                // Versus pays no gold and 20 destiny fragments. A green gacha is granted when the
                // index of the game just won is 1 or a multiple of 4, that is at games 0, 1, 4, 8
                // and so on.
                rewardGold = 0;
                rewardFragDestiny = 20;
                if (((versusGameIndex - 1) == 1) || (((versusGameIndex - 1) % 4) == 0))
                {
                    rewardItems.AddOrSetInt("gacha_green", 1);
                }
                ConfigManager.AddVersusCooldown(char0stats.heroId);
            }
            // A captured emblem replaces the random item roll.
            if (isDroppingEmblem)
            {
                isDroppingEmblem = false;

                Debug.Log("EMBLEM DROPPED!! " + emblemId1);
                ConfigManager.DATA_GAMESAVE["droppedEmblem"] = true;
                emblemDupGold = ConfigManager.AddEmblem(emblemId1, char1.emblemLevel);
                rewardEquip = emblemId1;
            }
            else
            {
                // Picks one inventory entry with Utils.RollChance over each entry's dropChance,
                // then rolls again with that chance doubled for a planet boss or halved otherwise:
                // 0.3 becomes 0.6 or 0.15.
                float[] chances = new float[ConfigManager.mergedInventoryConfig.Count];
                for (int i = 0; i < chances.Length; i++)
                {
                    chances[i] = ConfigManager.mergedInventoryConfig[i]["dropChance"].ToFloat();

                }
                int selectedItemIndex = Utils.RollChance(chances);
                string selectedItemId = null;
                if (chances[selectedItemIndex] * (isPlanetBoss ? 2f : 0.5f) >= Random.value)
                {
                    selectedItemId = ConfigManager.mergedInventoryConfig.GetKeyByIndex(selectedItemIndex);
                    Debug.Log("DROP " + selectedItemId);
                }
                if (!string.IsNullOrEmpty(selectedItemId))
                {
                    string cat = selectedItemId.Substring(0, selectedItemId.IndexOf("_"));

                    Debug.Log("ITEM DROPPED!! " + selectedItemId);
                    rewardItems[selectedItemId] = 1;
                }
                rewardInventory = selectedItemId;
            }
            // A win returns the stake from Bet.
            if (betRep > 0)
            {
                ConfigManager.AddCurrency(CurrencyType.rep, betRep, false);
                betRep = 0;
            }
        }
        else
        {
            // A loss gives no gold. Galaxy keeps the enemy's remaining health fraction for a
            // rematch and stores the player's fraction, or 0 if the player's fighter died.
            rewardGold = 0;
            if (gameType == GameType.Galaxy)
            {
                if (onGoingTutActionGUI == TutorialActionGUI.LoseFirstBoss && isPlanetBoss)
                {
                    TutorialManagerGUI.FinishTutorial(onGoingTutIdGUI);
                }
                ConfigManager.DATA_GAMESAVE["sureLoseNextMatch_galaxy"] = false;
                ConfigManager.DATA_GAMESAVE["currentEnemyHealth"] = (char1.health / char1.maxHealth);
                ConfigManager.DATA_GAMESAVE["isEnemyHealed"] = false;
                if (char0.isDead)
                {
                    ConfigManager.DATA_GAMESAVE["teamHealth"][teamHeroIndex] = 0;
                }
                else
                {
                    ConfigManager.DATA_GAMESAVE["teamHealth"][teamHeroIndex] = (char0.health / char0.maxHealth);
                }
            }
            // Losses are counted in every mode except Training.
            if (gameType != GameType.Training)
            {
                ConfigManager.DATA_GAMESAVE.AddOrSetInt("losses", 1);
                if (gameType == GameType.Galaxy)
                {
                    ConfigManager.DATA_GAMESAVE.AddOrSetInt("lossesGalaxy", 1);
                }
            }
        }

        // Gold is scaled by the rating rate and then cut to 80%: 100 with a rate of 0.5 becomes
        // 150, then 120.
        rewardGold += Mathf.RoundToInt(rewardGold * prdRate);
        rewardGold *= 0.8f;
        if (gameType == GameType.Galaxy)
        {
            rewardRep = rewardGold * ConfigManager.rewardRepPerGold;
        }
        // Gold includes any gold from a duplicate emblem. Rep is earned only in Galaxy, in
        // proportion to gold.
        rewardItems["gold"] = rewardGold + emblemDupGold;
        rewardItems["rep"] = rewardRep;
        rewardItems["frag_destiny"] = rewardFragDestiny;
        // award items
        for (int i = 0; i < rewardItems.Count; i++)
        {
            Debug.Log("REWARD ITEM " + rewardItems.GetKeyByIndex(i) + " " + rewardItems[i].ToString());
            ConfigManager.AddItemToInventory(rewardItems.GetKeyByIndex(i), Mathf.RoundToInt(rewardItems[i].ToFloat()));
        }
        // Added after the award loop so the emblem, already granted through AddEmblem, is not
        // added a second time as an item; the score board still lists it.
        if (!string.IsNullOrEmpty(rewardEquip))
        {
            rewardItems["emblem_" + rewardEquip] = char1.emblemLevel;
        }

        // Experience is the base reward scaled by (1 + prdRate) and rounded, plus a bonus for a
        // first system-boss win. For example, a base of 100 with a rate of -0.5 gives 50, and a
        // loss then leaves 5.
        rewardExp = Mathf.RoundToInt(baseReward + baseReward * prdRate);
        if (isFirstTimeWinSystemBoss)
        {
            rewardExp += ConfigManager.firstTimeWinSystemBossBonus;
        }
        Debug.Log("REWARD EXP " + rewardExp + " PRD " + prdRate + " dif " + (aiPowerRating - charPR) + " ftsb " + isFirstTimeWinSystemBoss);
        if (gameWinner != charCtrl.targetBC.teamId)
        {
            rewardExp *= 0.1f; // 10% reward for lose
        }
        if (char0.heroStats.finalStats.ContainsKey(HeroStatId.ExpRate))
        {
            rewardExp *= char0.heroStats.finalStats[HeroStatId.ExpRate];
        }
        rewardExp *= expMult;
        rewardItems["exp"] = rewardExp;

        // The same experience goes to the hero, to the account total and through ShareExp, which
        // is told whether the match was Galaxy.
        ConfigManager.AddExp(char0stats.heroId, rewardExp);
        ConfigManager.DATA_GAMESAVE["accountExp"] = ConfigManager.DATA_GAMESAVE["accountExp"].ToFloat() + rewardExp;
        ConfigManager.ShareExp(rewardExp, charCtrl.targetBC.name, gameType == GameType.Galaxy);

        ConfigManager.UpdateDailyQuests_AP();

        // Saved before the board opens, so progress is kept even if the player quits from it.
        ConfigManager.SaveGame();

        scoreBoard.Show(gameWinner == charCtrl.targetBC.teamId, score, maxCombo, rewardExp, rewardItems);
        betRep = 0;
    }

    /// <summary>
    /// Ads are enabled only after the GUI tutorial has been finished or skipped.
    /// </summary>
    public bool admobEnabled
    {
        get
        {
            return ConfigManager.DATA_GAMESAVE["doneTutorialGUI"].ToBool() || ConfigManager.DATA_GAMESAVE["skippedTutorialGUI"].ToBool();
        }
    }

    /// <summary>
    /// Shows an interstitial unless on the tutorial stage. It then quits, or starts a new match
    /// with NewGame followed by StartGame.
    /// </summary>
    public void CloseScoreBoard(bool quit)
    {
        if (!isOnTutorialStage && admobEnabled)
        {
            AdmobManager.Instance.ShowInterstitial();
        }
        if (quit)
        {
            IngameGUIManager.instance.Quit();
        }
        else
        {
            scoreBoard.gameObject.SetActive(false);
            NewGame();
            StartGame();
        }
    }

    /// <summary>
    /// Waits one fixed update before checking again whether the dialog is gone.
    /// </summary>
    private IEnumerator DelayValidateScore()
    {
        yield return new WaitForFixedUpdate();
        ValidateScore();
    }

    /// <summary>
    /// Setting the score also lights the first score marks: a score of 1 turns on mark 0 and turns
    /// the rest off.
    /// </summary>
    public int char0Score
    {
        get
        {
            return _char0Score;
        }
        set
        {
            _char0Score = value;
            for (int i = 0; i < charHudLeft.scoreMarks.Length; i++)
            {
                charHudLeft.scoreMarks[i].SetActive(i < _char0Score);
            }
        }
    }

    public int char1Score
    {
        get
        {
            return _char1Score;
        }
        set
        {
            _char1Score = value;
            for (int i = 0; i < charHudRight.scoreMarks.Length; i++)
            {
                charHudRight.scoreMarks[i].SetActive(i < _char1Score);
            }
        }
    }

    /// <summary>
    /// Pausing sets the time scale to 0. It is skipped in multiplayer once the fight has begun, and
    /// unpausing goes through ResumeGame. Debug hero changes queued earlier apply on any unpause,
    /// even when the pause itself was skipped.
    /// </summary>
    public void Pause(bool _isPaused = true)
    {
        if (!isMultiplayer || !isGameStarted)
        { // prevent pausing during mp to avoid timeout
            if (_isPaused)
            {
                AdPayCallback.pause = true;
                AdPayCallback.pauseTime = AdPayCallback.realTime;

                Time.timeScale = 0;
                isPaused = true;

            }
            else
            {
                ResumeGame();
            }
        }
        if (!_isPaused && isQueuedForDebugChange)
        {
            StartCoroutine(DebugChange());
        }
    }

    /// <summary>
    /// During a fight, unpausing only starts the resume progress tween, and the time scale stays at
    /// 0 until ActualResumeGame runs. Before the fight it resumes at once.
    /// </summary>
    private void ResumeGame()
    {
        if (isGameStarted)
        {
            twnProgResumeGame.transform.parent.gameObject.SetActive(true);
            twnProgResumeGame.ResetToBeginning();
            twnProgResumeGame.PlayForward();
        }
        else
        {
            ActualResumeGame();
        }
    }

    /// <summary>
    /// Hides the resume progress, restores normal speed and clears isPaused.
    /// </summary>
    public void ActualResumeGame()
    {
        twnProgResumeGame.transform.parent.gameObject.SetActive(false);
        Time.timeScale = 1;
        isPaused = false;
    }

    /// <summary>
    /// Applies queued debug hero picks. It pauses both AIs, recalculates stats against each other's
    /// hero and destroys the environment so StartGame reloads mapId, then restarts. The dropdown AI
    /// level is applied after StartGame's synchronous setup, so it overrides the level InitAI set.
    /// </summary>
    IEnumerator DebugChange()
    {
        bool ai1 = aiCtrl.enabled;
        bool ai2 = aiCtrl2.enabled;
        aiCtrl.enabled = false;
        aiCtrl2.enabled = false;
        char0stats.enemyHeroId = char1stats.heroId;
        char1stats.enemyHeroId = char0stats.heroId;

        char0stats.CalcStats();
        char1stats.CalcStats();
        DestroyImmediate(EnvironmentManager.instance.gameObject);
        EnvironmentManager.instance = null;
        isQueuedForDebugChange = false;
        yield return new WaitForSeconds(0.1f);
        NewGame();
        StartGame();

        if (ddAI.value > 0)
        {
            aiCtrl.ApplyDifLevel(ddAI.value);
            aiCtrl2.ApplyDifLevel(ddAI.value);
        }
        aiCtrl.enabled = ai1;
        aiCtrl2.enabled = ai2;
    }

    /// <summary>
    /// Opening is refused during the end delay or while the score board is up; closing is always
    /// allowed.
    /// </summary>
    public void ShowPauseMenu(bool isShown = true)
    {
        if (isShown)
        {
            if (currentGameEndDelay > 0 || scoreBoard.gameObject.activeSelf)
            {
                return;
            }
        }
        Pause(isShown);
        IngameGUIManager.instance.ShowPauseMenu(isShown);
    }

    public void OnChange_SettingBackground(bool val)
    {
        EnvironmentManager.instance.backgroundContainer.gameObject.SetActive(val);
    }

    public void OnChange_SettingForeground(bool val)
    {
        EnvironmentManager.instance.foregroundContainer.gameObject.SetActive(val);
    }

    public void OnChange_SettingGrass(bool val)
    {
        ConfigManager.SETTING_Grass = val;
        EnvironmentManager.instance.grassContainer.gameObject.SetActive(val);
    }

    public void OnChange_SettingLeaf(bool val)
    {
        ConfigManager.SETTING_Leaf = val;
        EnvironmentManager.instance.effectLeaf.gameObject.SetActive(val);
    }

    public void OnChange_SettingDistortion(bool val)
    {
        ConfigManager.SETTING_Distortion = val;
    }

    /// <summary>
    /// Static light shafts show exactly when the dynamic sun shafts are off, so one of the two is
    /// visible.
    /// </summary>
    public void OnChange_SettingLightshaft(bool val)
    {
        ConfigManager.SETTING_Lightshaft = val;
        ieSunshaft.enabled = ConfigManager.SETTING_Lightshaft;
        foreach (var go in EnvironmentManager.instance.staticLightShafts)
        {
            go.SetActive(!ConfigManager.SETTING_Lightshaft);
        }
    }

    /// <summary>
    /// Locking caps the frame rate at 35; unlocking sets 50.
    /// </summary>
    public void OnChange_SettingLockfps(bool val)
    {
        ConfigManager.SETTING_Lockfps = val;
        Application.targetFrameRate = ConfigManager.SETTING_Lockfps ? 35 : 50;
    }

    #region EVENT HANDLERS

    /// <summary>
    /// While the fight runs with player input off, as in auto mode, slot clicks are ignored. Before
    /// the fight they still select.
    /// </summary>
    public void OnClickSkillSlot0()
    {
        if (!charCtrl.enabled && isGameStarted)
        {
            return;
        }
        charCtrl.targetBC.SelectedSkillSlot = 0;
        TutorialManager.OnFinishAction(TutorialAction.SelectSkill1);
    }

    public void OnClickSkillSlot1()
    {
        if (!charCtrl.enabled && isGameStarted)
        {
            return;
        }
        charCtrl.targetBC.SelectedSkillSlot = 1;
        TutorialManager.OnFinishAction(TutorialAction.SelectSkill2);
    }

    public void OnClickSkillSlot2()
    {
        if (!charCtrl.enabled && isGameStarted)
        {
            return;
        }
        charCtrl.targetBC.SelectedSkillSlot = 2;
        TutorialManager.OnFinishAction(TutorialAction.SelectSkill3);
    }

    #endregion

    public void onMouseDown_Ultimate()
    {
    }

    public void ShowUltiScreen(bool isLeft)
    {
    }

    /// <summary>
    /// Fades the dim overlay from its current alpha to fully opaque or clear, so reversing mid-fade
    /// does not jump.
    /// </summary>
    public void DimScreen(bool isDimmed = true)
    {
        twnAlpha_Dim.from = twnAlpha_Dim.GetComponent<Image>().color.a;
        twnAlpha_Dim.to = isDimmed ? 1 : 0;
        twnAlpha_Dim.ResetToBeginning();
        twnAlpha_Dim.PlayForward();
    }

    /// <summary>
    /// Jumps the camera to pos at once (keeping its z), then tweens only the orthographic size to
    /// zoomSize over dur seconds.
    /// </summary>
    public void ZoomTo(Vector3 pos, float zoomSize, float dur = 0.5f)
    {
        Camera.main.transform.position = new Vector3(pos.x, pos.y, Camera.main.transform.position.z);
        twnOSize_MainCam.from = Camera.main.orthographicSize;
        twnOSize_MainCam.to = zoomSize;
        twnOSize_MainCam.duration = dur;
        twnOSize_MainCam.ResetToBeginning();
        twnOSize_MainCam.PlayForward();
    }

    public GameObject btnAuto;

    public bool isAuto;

    /// <summary>
    /// Auto mode hands the player's fighter to aiCtrl2 and turns off player input. The button text
    /// is dimmed to half alpha when off.
    /// </summary>
    public void OnAutoClicked(bool val)
    {
        isAuto = val;
        charCtrl.enabled = !isAuto;
        aiCtrl2.gameObject.SetActive(isAuto);
        btnAutoText.SetAlpha(isAuto ? 1 : 0.5f);
    }

    public bool isAuto2 = false;

    /// <summary>
    /// Turns the opponent's AI on or off.
    /// </summary>
    public void OnAuto2Clicked(bool val)
    {
        isAuto2 = val;
        aiCtrl.gameObject.SetActive(isAuto2);
        btnAuto2Text.SetAlpha(isAuto2 ? 1 : 0.5f);
    }

    public void OnDebugClicked()
    {
        isDebug = !isDebug;
        btnDebugText.text = "DEBUG: " + (isDebug ? "ON" : "OFF");
        btnDebugText.color = isDebug ? Color.green : Color.grey;

        aiDebugger.gameObject.SetActive(isDebug);
    }

    int EnvStatus = 0;

    /// <summary>
    /// Cycles 0, 1, 2: environment hidden, shown with its script disabled, then fully on.
    /// </summary>
    public void OnEnvClicked()
    {
        if (EnvStatus < 2)
        {
            EnvStatus++;
        }
        else
        {
            EnvStatus = 0;
        }
        txtBtnEnv.text = "ENV " + EnvStatus;
        switch (EnvStatus)
        {
            case 0:
                EnvironmentManager.instance.gameObject.SetActive(false);
                break;
            case 1:
                EnvironmentManager.instance.gameObject.SetActive(true);
                EnvironmentManager.instance.enabled = false;
                break;
            case 2:
                EnvironmentManager.instance.gameObject.SetActive(true);
                EnvironmentManager.instance.enabled = true;
                break;
        }
    }

    public void DebugToggleCharacters()
    {
        char0.gameObject.SetActive(!char0.gameObject.activeSelf);
        char1.gameObject.SetActive(!char1.gameObject.activeSelf);
    }

    /// <summary>
    /// Sets the slowed time scale now; Update counts slomoDur in real seconds before raising it
    /// back toward 1.
    /// </summary>
    public void PlaySlowMotionEffect(float timeScale, float duration)
    {
        Time.timeScale = timeScale;
        slomoDur = duration;
    }

    /// <summary>
    /// Static, so the chosen map carries over to the next match; StartGame reloads it only when no
    /// environment exists.
    /// </summary>
    public static string mapId;

    /// <summary>
    /// Replaces the current environment with the named map prefab and resizes the arena. The walls
    /// are placed through EnvironmentManager.instance right after instantiation, so the new map's
    /// manager has to be registered by then.
    /// </summary>
    public void LoadMap(string mId)
    {
        mapId = mId;
        List<string> mapIds = new List<string>(ConfigManager.baseMapIds);

        if (EnvironmentManager.instance != null)
        {
            DestroyImmediate(EnvironmentManager.instance.gameObject);
        }
        Debug.Log("mapid " + mId);
        GameObject newMap = Instantiate(Resources.Load<GameObject>("Prefabs/Environment/Maps/" + mId));
        newMap.name = mapId;
        if (mId == "Training")
        {
            mapWidth = 20;
        }
        else
        {
            mapWidth = ConfigManager.DEFAULT_MAP_WIDTH;
        }
        mapHeight = ConfigManager.DEFAULT_MAP_HEIGHT;
        // Walls sit one unit outside each half-width: the Training width of 20 puts them at -11
        // and 11.
        EnvironmentManager.instance.wallLeft.transform.localPosition = Vector3.left * (mapWidth / 2 + 1);
        EnvironmentManager.instance.wallRight.transform.localPosition = Vector3.right * (mapWidth / 2 + 1);
    }

    /// <summary>
    /// Pooled world-space text under critContainer. It rises 0.5 units while fading and scaling,
    /// with a random tilt of -20 to 19 degrees. Unlike the other effects, it does not add
    /// globalEffectOffsetY.
    /// </summary>
    public void ShowFrozenEffectAt(Vector3 pos)
    {
        GameObject effectText = PoolManager.GetObject("Prefabs/Effects/FrozenFloat");
        effectText.transform.SetParent(critContainer);
        effectText.transform.ZeroToParent();
        effectText.transform.position = pos;
        effectText.GetComponent<TweenAlpha>().ResetToBeginning();
        effectText.GetComponent<TweenAlpha>().PlayForward();
        effectText.GetComponent<TweenScale>().ResetToBeginning();
        effectText.GetComponent<TweenScale>().PlayForward();
        TweenPosition twnPos = effectText.GetComponent<TweenPosition>();
        twnPos.from = effectText.transform.localPosition;
        twnPos.to = effectText.transform.localPosition + Vector3.up * 0.5f;
        twnPos.ResetToBeginning();
        twnPos.PlayForward();
        effectText.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(-20, 20));
    }

    public static float globalEffectOffsetY = 1;

    public void ShowFearEffectAt(Vector3 pos)
    {
        // All other effect methods lift their position by globalEffectOffsetY before placing the
        // text.
        pos.y += globalEffectOffsetY;
        GameObject effectText = PoolManager.GetObject("Prefabs/Effects/FearFloat");
        effectText.transform.SetParent(critContainer);
        effectText.transform.ZeroToParent();
        effectText.transform.position = pos;
        effectText.GetComponent<TweenAlpha>().ResetToBeginning();
        effectText.GetComponent<TweenAlpha>().PlayForward();
        effectText.GetComponent<TweenScale>().ResetToBeginning();
        effectText.GetComponent<TweenScale>().PlayForward();
        TweenPosition twnPos = effectText.GetComponent<TweenPosition>();
        twnPos.from = effectText.transform.localPosition;
        twnPos.to = effectText.transform.localPosition + Vector3.up * 0.5f;
        twnPos.ResetToBeginning();
        twnPos.PlayForward();
        effectText.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(-20, 20));
    }

    public void ShowCritEffectAt(Vector3 pos)
    {
        pos.y += globalEffectOffsetY;
        GameObject effectText = PoolManager.GetObject("Prefabs/Effects/CritEffect");
        effectText.transform.SetParent(critContainer);
        effectText.transform.ZeroToParent();
        effectText.transform.position = pos;
        effectText.GetComponent<TweenAlpha>().ResetToBeginning();
        effectText.GetComponent<TweenAlpha>().PlayForward();
        effectText.GetComponent<TweenScale>().ResetToBeginning();
        effectText.GetComponent<TweenScale>().PlayForward();
        TweenPosition twnPos = effectText.GetComponent<TweenPosition>();
        twnPos.from = effectText.transform.localPosition;
        twnPos.to = effectText.transform.localPosition + Vector3.up * 0.5f;
        twnPos.ResetToBeginning();
        twnPos.PlayForward();
        effectText.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(-20, 20));
    }

    public void ShowMissEffectAt(Vector3 pos)
    {
        pos.y += globalEffectOffsetY;
        GameObject effectText = PoolManager.GetObject("Prefabs/Effects/MissEffect");
        effectText.transform.SetParent(critContainer);
        effectText.transform.ZeroToParent();
        effectText.transform.position = pos;
        effectText.GetComponent<TweenAlpha>().ResetToBeginning();
        effectText.GetComponent<TweenAlpha>().PlayForward();
        effectText.GetComponent<TweenScale>().ResetToBeginning();
        effectText.GetComponent<TweenScale>().PlayForward();
        TweenPosition twnPos = effectText.GetComponent<TweenPosition>();
        twnPos.from = effectText.transform.localPosition;
        twnPos.to = effectText.transform.localPosition + Vector3.up * 0.5f;
        twnPos.ResetToBeginning();
        twnPos.PlayForward();
        effectText.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(-20, 20));
    }

    /// <summary>
    /// UI-space number: the world point is converted to screen space under floatingTextContainer,
    /// so it rises 50 units instead of 0.5. Blocked damage uses the block color.
    /// </summary>
    public void ShowDmgNumEffectAt(Vector3 pos, float dmg, bool isBlocked)
    {
        pos.y += globalEffectOffsetY;
        GameObject effectText = PoolManager.GetObject("Prefabs/Effects/DmgNumEffectUI");
        effectText.transform.SetParent(floatingTextContainer);
        effectText.transform.ZeroToParent();
        effectText.transform.position = Camera.main.WorldToScreenPoint(pos);
        effectText.GetComponent<TweenAlpha>().ResetToBeginning();
        effectText.GetComponent<TweenAlpha>().PlayForward();
        effectText.GetComponent<TweenScale>().ResetToBeginning();
        effectText.GetComponent<TweenScale>().PlayForward();
        TweenPosition twnPos = effectText.GetComponent<TweenPosition>();
        twnPos.from = effectText.transform.localPosition;
        twnPos.to = effectText.transform.localPosition + Vector3.up * 50;
        twnPos.ResetToBeginning();
        twnPos.PlayForward();
        effectText.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(-20, 20));
        Text descText = effectText.GetComponent<Text>();
        descText.text = dmg.ToString();
        descText.color = isBlocked ? colorDamageBlock : colorDamageFull;
    }

    /// <summary>
    /// Same UI float as the damage number without the tilt, showing the amount with a plus sign.
    /// </summary>
    public void ShowHealingEffectAt(Vector3 pos, int hp)
    {
        pos.y += globalEffectOffsetY;
        GameObject effectText = PoolManager.GetObject("Prefabs/Effects/HealingEffectUI");
        effectText.transform.SetParent(floatingTextContainer);
        effectText.transform.ZeroToParent();
        effectText.transform.position = Camera.main.WorldToScreenPoint(pos);
        effectText.GetComponent<TweenAlpha>().ResetToBeginning();
        effectText.GetComponent<TweenAlpha>().PlayForward();
        effectText.GetComponent<TweenScale>().ResetToBeginning();
        effectText.GetComponent<TweenScale>().PlayForward();
        TweenPosition twnPos = effectText.GetComponent<TweenPosition>();
        twnPos.from = effectText.transform.localPosition;
        twnPos.to = effectText.transform.localPosition + Vector3.up * 50;
        twnPos.ResetToBeginning();
        twnPos.PlayForward();
        Text descText = effectText.GetComponent<Text>();
        descText.text = "+" + hp;
    }

    public void ShowManaBurnEffectAt(Vector3 pos, int mp)
    {
        pos.y += globalEffectOffsetY;
        GameObject effectText = PoolManager.GetObject("Prefabs/Effects/ManaBurnEffectUI");
        effectText.transform.SetParent(floatingTextContainer);
        effectText.transform.ZeroToParent();
        effectText.transform.position = Camera.main.WorldToScreenPoint(pos);
        effectText.GetComponent<TweenAlpha>().ResetToBeginning();
        effectText.GetComponent<TweenAlpha>().PlayForward();
        effectText.GetComponent<TweenScale>().ResetToBeginning();
        effectText.GetComponent<TweenScale>().PlayForward();
        TweenPosition twnPos = effectText.GetComponent<TweenPosition>();
        twnPos.from = effectText.transform.localPosition;
        twnPos.to = effectText.transform.localPosition + Vector3.up * 50;
        twnPos.ResetToBeginning();
        twnPos.PlayForward();
        Text descText = effectText.GetComponent<Text>();
        descText.text = mp.ToString();
    }

    public void ShowBacktrackEffectAt(Vector3 pos)
    {
        pos.y += globalEffectOffsetY;
        GameObject effectText = PoolManager.GetObject("Prefabs/Effects/BacktrackEffectUI");
        effectText.transform.SetParent(floatingTextContainer);
        effectText.transform.ZeroToParent();
        effectText.transform.position = Camera.main.WorldToScreenPoint(pos);
        effectText.GetComponent<TweenAlpha>().ResetToBeginning();
        effectText.GetComponent<TweenAlpha>().PlayForward();
        effectText.GetComponent<TweenScale>().ResetToBeginning();
        effectText.GetComponent<TweenScale>().PlayForward();
        TweenPosition twnPos = effectText.GetComponent<TweenPosition>();
        twnPos.from = effectText.transform.localPosition;
        twnPos.to = effectText.transform.localPosition + Vector3.up * 50;
        twnPos.ResetToBeginning();
        twnPos.PlayForward();
    }

    public bool isQueuedForDebugChange;

    /// <summary>
    /// default(Color) is transparent black, so that exact color cannot be requested: it is replaced
    /// by white text or a half-transparent black outline. A size of 0 or less keeps the prefab's
    /// font size.
    /// </summary>
    public void ShowMessageEffectAt(Vector3 pos, string message, Color color = default(Color), int size = -1, Color outlineColor = default(Color), float outlineSize = 1)
    {
        pos.y += globalEffectOffsetY;

        if (color == default(Color))
        {
            color = Color.white;
        }
        if (outlineColor == default(Color))
        {
            outlineColor = new Color(0, 0, 0, 0.5f);
        }
        GameObject effectText = PoolManager.GetObject("Prefabs/Effects/MessageEffectUI");
        effectText.transform.SetParent(floatingTextContainer);
        effectText.transform.ZeroToParent();
        effectText.transform.position = Camera.main.WorldToScreenPoint(pos);
        effectText.GetComponent<TweenAlpha>().ResetToBeginning();
        effectText.GetComponent<TweenAlpha>().PlayForward();
        effectText.GetComponent<TweenScale>().ResetToBeginning();
        effectText.GetComponent<TweenScale>().PlayForward();
        TweenPosition twnPos = effectText.GetComponent<TweenPosition>();
        twnPos.from = effectText.transform.localPosition;
        twnPos.to = effectText.transform.localPosition + Vector3.up * 50;
        twnPos.ResetToBeginning();
        twnPos.PlayForward();
        Text descText = effectText.GetComponent<Text>();
        descText.text = message;
        descText.color = color;
        if (size > 0)
        {
            descText.fontSize = size;

        }
        Outline outlineDesc = effectText.GetComponent<Outline>();
        outlineDesc.effectColor = outlineColor;
        outlineDesc.effectDistance = new Vector2(outlineSize, -outlineSize);
    }

    /// <summary>
    /// Clears skill cooldown fills and both character HUDs, hides the target lock only if it is
    /// visible, and resets both stick controls.
    /// </summary>
    public void ResetHUD()
    {
        for (int i = 0; i < skillSlotProgs.Length; i++)
        {
            skillSlotProgs[i].fillAmount = 0;
        }
        charHudLeft.ResetAll();
        charHudRight.ResetAll();
        if (targetLock.cgrp.alpha > 0)
        {
            targetLock.Hide();
        }
        charCtrl.actrlLeft.Refresh();
        charCtrl.actrlRightV2.ResetAll();
    }

    /// <summary>
    /// End of the resume animation: fades its overlay and unpauses.
    /// </summary>
    public void OnFinishResume()
    {
        twnAlpha_resume.PlayFromStart();
        Pause(false);
    }

    public void OnFinishHideResume()
    {
        twnAlpha_resume.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the resume overlay at full alpha and replays its width tween; OnFinishResume then
    /// completes the unpause.
    /// </summary>
    public void StartResuming()
    {
        twnAlpha_resume.gameObject.SetActive(true);
        twnAlpha_resume.GetComponent<CanvasGroup>().alpha = 1;
        twnWU_resume.PlayFromStart();
    }

    /// <summary>
    /// Dropdown entry 0 is a placeholder; entry n loads base map n - 1, and only when it differs
    /// from the current one.
    /// </summary>
    public void OnDebugSelectMap(int index)
    {
        if (index == 0) { return; }
        index--;
        if (mapId != ConfigManager.baseMapIds[index])
        {
            mapId = ConfigManager.baseMapIds[index];
            LoadMap(mapId);
        }
    }

    public Dropdown ddMap;
    public Dropdown ddAI;
    public Dropdown ddEnemy;

    /// <summary>
    /// Entry 0 is ignored, and entry n sets level n for both AIs.
    /// </summary>
    public void OnDebugSelectAI(int index)
    {
        if (index == 0) { return; }
        index--;
        // Debug hero changes are only queued. They take effect on the next unpause through
        // DebugChange.
        // Kept as the match's forced level, so InitAI applies it again when the fight restarts.
        aiLevel = index + 1;
        if (aiCtrl.aiLevel != index + 1)
        {
            aiCtrl.ApplyDifLevel(index + 1);
            aiCtrl2.ApplyDifLevel(index + 1);
        }
    }

    /// <summary>
    /// Entry 0 is ignored. A different hero is written into the opponent's stats and only queued;
    /// DebugChange applies it on the next unpause.
    /// </summary>
    public void OnDebugSelectEnemy(int index)
    {
        if (index == 0) { return; }
        index--;
        if (char1stats.heroId != ConfigManager.baseHeroIds[index])
        {
            char1stats.heroId = ConfigManager.baseHeroIds[index];
            isQueuedForDebugChange = true;
        }
    }

    public void OnDebugSelectHero(int index)
    {
        if (index == 0) { return; }
        index--;
        if (char0stats.heroId != ConfigManager.baseHeroIds[index])
        {
            char0stats.heroId = ConfigManager.baseHeroIds[index];
            isQueuedForDebugChange = true;
        }
    }

    public void OnDebugUnlockAll()
    {
        ConfigManager.UnlockAll();
    }

    public bool isTraining;

    public bool isTeamHealthReset;

    /// <summary>
    /// On leaving a Galaxy match, boosters are removed and the player's health fraction is saved,
    /// unless isTeamHealthReset is set.
    /// </summary>
    void OnDisable()
    {
        if (gameType == GameType.Galaxy)
        {
            ConfigManager.RemoveBoosters();
            if (!isTeamHealthReset)
            {
                ConfigManager.DATA_GAMESAVE["teamHealth"][teamHeroIndex] = (char0.health / char0.maxHealth);
            }
        }
    }

    /// <summary>
    /// Adds one inactive pooled instance of a skill projectile, with owner and skill data set, plus
    /// its hit effect and its muzzle effect (muzzles are skipped for clones). Slot-2 bombs also
    /// pool their self-clones, and required sub-skills are pooled recursively.
    /// </summary>
    public void InitObjectPool_Skill(GameObject prefab, BaseCharacter owner, SkillData skd, int slotIndex, bool isClone = false)
    {
        GameObject projectile = PoolManager.InitObject(prefab);
        SkillProjectile sp = projectile.GetComponent<SkillProjectile>();
        sp.owner = owner;
        sp.skillData = skd;
        projectile.transform.SetParent(projectileContainer);
        projectile.SetActive(false);

        if (sp.prefabMuzzle != null && !isClone)
        {
            GameObject muzzle = PoolManager.InitObject(sp.prefabMuzzle);
            muzzle.transform.SetParent(projectileContainer);
            muzzle.SetActive(false);
        }
        if (sp.prefabHit != null)
        {
            GameObject hit = PoolManager.InitObject(sp.prefabHit);
            hit.transform.SetParent(projectileContainer);
            hit.SetActive(false);
        }
        if (slotIndex == 2)
        {
            var bomb = sp.GetComponent<SkillBomb>();
            if (bomb != null)
            {
                // Clone instances have selfClones set to 0, so the recursion below stops after one
                // level.
                if (isClone)
                {
                    bomb.selfClones = 0;
                }
                else if (bomb.selfClones > 0)
                {
                    GameObject prefabb = bomb.prefabClone != null ? bomb.prefabClone : bomb.gameObject;
                    SkillBomb pc = prefabb.GetComponent<SkillBomb>();
                    int clones = bomb.selfClones;
                    for (int i = 0; i < bomb.selfClones; i++)
                    {
                        InitObjectPool_Skill(prefabb, owner, skd, slotIndex, true);
                    }
                }
            }
        }
        // Each required sub-skill is pooled requireSubSkillCount times with slot -1, which gives
        // one instance per call.
        if (!string.IsNullOrEmpty(sp.requireSubSkillId))
        {
            for (int i = 0; i < sp.requireSubSkillCount; i++)
            {
                InitObjectPool_Skills(ConfigManager.CONFIG_SmallSkillData[sp.requireSubSkillId], owner, -1);
            }
        }
    }

    /// <summary>
    /// Loads the skill's effect prefab by id, registers it with the pool once, then pools 12
    /// instances for slot 0 and 1 for any other slot.
    /// </summary>
    public void InitObjectPool_Skills(SkillData skd, BaseCharacter owner, int slotIndex)
    {
        int clones = slotIndex == 0 ? 12 : 1;
        string resPath = "Prefabs/Effects/" + skd.id;
        var prototype = Resources.Load<GameObject>(resPath);
        if (!PoolManager.POOLprefab.ContainsKey(resPath))
        {
            PoolManager.POOLprefab.Add(resPath, prototype);
        }
        for (int i = 0; i < clones; i++)
        {
            InitObjectPool_Skill(prototype, owner, skd, slotIndex);
        }
    }

    /// <summary>
    /// Registers the fighter's sonic prefab once and pools a single inactive instance.
    /// </summary>
    public void InitSonicBlastPrefab(BaseCharacter bc)
    {
        string resPath = "Prefabs/Effects/" + bc.sonicId;
        var prototype = Resources.Load<GameObject>(resPath);
        if (!PoolManager.POOLprefab.ContainsKey(resPath))
        {
            PoolManager.POOLprefab.Add(resPath, prototype);
        }
        GameObject sonicBlast = PoolManager.InitObject(prototype);
        sonicBlast.transform.SetParent(projectileContainer);
        sonicBlast.SetActive(false);
    }

    /// <summary>
    /// teamId below 0 pools both fighters and the 12 ground-dirt hits; 0 or 1 pools just that
    /// fighter. Each fighter gets its three skills, their transformed versions where unlocked, and
    /// a sonic blast.
    /// </summary>
    public void InitObjectPool(int teamId = -1)
    {
        int chars = teamId < 0 ? 2 : 1;
        for (int c = 0; c < chars; c++)
        {
            BaseCharacter bc = null;
            if (teamId < 0)
            {
                bc = c == 0 ? char0 : char1;
            }
            else
            {
                bc = teamId == 0 ? char0 : char1;
            }

            for (int i = 0; i < 3; i++)
            {
                var skd = bc.GetSkillDataAt(i);
                InitObjectPool_Skills(skd, bc, i);
                // A transformed slot also pools its ultimate, named by the character config's
                // "ulti" entry or, without it, by the base skill id followed by " T".
                if (bc.transSkillSlots[i])
                {
                    var ultimateId = skd.id + " T"; // baseSKillId + " T"
                    if (ConfigManager.CONFIG_CHARACTERS[bc.name].ContainsKey("ulti"))
                    {
                        ultimateId = ConfigManager.CONFIG_CHARACTERS[bc.name]["ulti"].ToString();
                    }
                    var skdT = ConfigManager.CONFIG_SmallSkillData[ultimateId];
                    InitObjectPool_Skills(skdT, bc, i);
                }
            }

            InitSonicBlastPrefab(bc);
        }

        if (teamId < 0)
        {
            string dirtResPath = "Prefabs/Effects/GroundDirtHit";
            var dirtPrototype = Resources.Load<GameObject>(dirtResPath);
            if (!PoolManager.POOLprefab.ContainsKey(dirtResPath))
            {
                PoolManager.POOLprefab.Add(dirtResPath, dirtPrototype);
            }
            for (int i = 0; i < 12; i++)
            {
                GameObject dirtHit = PoolManager.InitObject(dirtPrototype);
                dirtHit.transform.SetParent(projectileContainer);
                dirtHit.SetActive(false);
            }
        }
    }
    bool isFastRegen;

    public void OnClickDebugToggleRegen(bool isOn)
    {
        isFastRegen = isOn;
        RefreshFastRegen();
    }

    /// <summary>
    /// Only Training uses this: both fighters regenerate 0.5 HP per second when on, and 0 when off.
    /// </summary>
    private void RefreshFastRegen()
    {
        if (!isTraining)
        {
            return;
        }
        if (isFastRegen)
        {
            char0.genHPPerSec = 0.5f;
            char1.genHPPerSec = 0.5f;
        }
        else
        {
            char0.genHPPerSec = 0;
            char1.genHPPerSec = 0;
        }
    }

    /// <summary>
    /// Galaxy only. On a win with at least two unlocked team slots, the used hero loses stamina and
    /// every other boss entry below 1 gains 0.1, all clamped to 0..1. The save happens except when
    /// too few slots are unlocked.
    /// </summary>
    public void SaveStamina()
    {
        if (gameType != GameType.Galaxy)
        {
            return;
        }
        if (charCtrl.targetBC.teamId == gameWinner)
        {
            int slotCount = 0;
            for (int i = 0; i < ConfigManager.DATA_GAMESAVE["teamHeroes"].Count; i++)
            {
                if (ConfigManager.DATA_GAMESAVE["teamHeroes"][i].ToString() != "Locked")
                {
                    slotCount++;
                }
            }
            if (slotCount <= 1)
            {
                return;
            }
            float totalStamina = ConfigManager.DATA_GAMESAVE["bosses"][char0stats.heroId]["stamina"].ToFloat();
            // Cost rises with team size: two slots cost staminaCostInit, and three cost
            // staminaCostInit plus one staminaCostPerSlot.
            float staminaCost = ConfigManager.staminaCostInit + (slotCount - 2) * ConfigManager.staminaCostPerSlot;
            ConfigManager.DATA_GAMESAVE["bosses"][char0stats.heroId]["stamina"] = Mathf.Clamp(totalStamina - staminaCost, 0, 1);
            for (int i = 0; i < ConfigManager.DATA_GAMESAVE["bosses"].Count; i++)
            {
                if (ConfigManager.DATA_GAMESAVE["bosses"][i]["stamina"].ToFloat() < 1 && ConfigManager.DATA_GAMESAVE["bosses"].GetKeyByIndex(i) != char0stats.heroId)
                {
                    ConfigManager.DATA_GAMESAVE["bosses"][i]["stamina"] = Mathf.Clamp(ConfigManager.DATA_GAMESAVE["bosses"][i]["stamina"].ToFloat() + 0.1f, 0, 1);
                }
            }
        }
        ConfigManager.SaveGame();
    }

    /// <summary>
    /// Takes the hero from the pool by id and swaps it in as the opponent.
    /// </summary>
    public void ForceSpawnChar1(string heroId, HeroStats stats = null)
    {
        SetChar1(PoolManager.GetObject("Prefabs/Characters/" + heroId).GetComponent<BaseCharacter>(), stats);
    }

    /// <summary>
    /// Swaps in a new opponent mid-match. It uses the given stats or builds enemy stats against the
    /// player's hero, rewires HUD, AI and enemy links, spawns it at full health and syncs the HUD.
    /// </summary>
    public void SetChar1(BaseCharacter targetChar, HeroStats stats = null)
    {
        string heroId = targetChar.name;
        if (stats != null)
        {
            char1stats = stats;
        }
        else
        {
            char1stats = HeroStats.GetEnemyHeroStats(heroId, gameType, char0stats.heroId, null, gameType == GameType.Versus ? versusGameIndex : 1);
        }
        char1 = targetChar;
        char1.heroStats = char1stats;
        char1.teamId = 1;
        char1.gameObject.layer = LayerMask.NameToLayer("Char1");
        char1.transform.parent = stageContainer;
        char1.twnAlpha_Landing = twnAlpha_landingBoss;
        char1.hud = charHudRight;
        charHudRight.owner = char1;
        charHudRight.imgAvatar.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/" + char1.name);
        char1.SetFacingDirection(true);
        char1.objBombTarget = objBombTarget1;
        objBombTarget1.owner = char1;
        char1.clickBox.size = new Vector2(2.8f, 2.8f); // boss hitbox size
        char1.clickBox.offset = new Vector2(0, 0);

        aiCtrl.targetBC = char1;
        char0.bcEnemy = char1;
        char1.bcEnemy = char0;
        char1.Spawn();
        char0.RefreshPRDiffBonus();
        char1.RefreshPRDiffBonus();
        char1.health = char1.maxHealth;
        char1.hud.Sync();
    }

    /// <summary>
    /// Turns the current match into a watch game: both AIs at level 5, auto on for both sides,
    /// player controls hidden, and distortion and the 3D camera on.
    /// </summary>
    public void StartWatch()
    {
        aiCtrl.ApplyDifLevel(5);
        aiCtrl2.ApplyDifLevel(5);
        OnAutoClicked(true);
        OnAuto2Clicked(true);
        btnAuto.SetActive(false);
        btnAuto2.SetActive(false);
        charCtrl.analogContainer.SetActive(false);
        isTutorial = false;
        ConfigManager.SETTING_Distortion = true;
        cam3D.gameObject.SetActive(true);
        fpsDisplay.gameObject.SetActive(false);
        char0.isTransUnlocked = true;
        char1.isTransUnlocked = true;
    }

    /// <summary>
    /// Restarts an intro match from zero scores with no loser recorded, so the fighters are kept;
    /// outside intro mode it does nothing.
    /// </summary>
    public void NextWatch()
    { // intro mode
        if (currentIntroMapIndex >= 0)
        {
            gameWinner = -1;
            lastGameLoserId = null;
            lastGameLoserTeam = -1;
            char0Score = 0;
            char1Score = 0;
            StartGame();
        }
    }

    /// <summary>
    /// Outside the editor, losing focus pauses a running game, unless already paused, on the score
    /// board or in a tutorial.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (Application.platform != RuntimePlatform.WindowsEditor && !focus && !isPaused && !scoreBoard.gameObject.activeSelf && !TutorialManager.instance.isOn)
        {
            OnPauseClicked();
        }
    }
}
