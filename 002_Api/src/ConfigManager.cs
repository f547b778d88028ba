using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using EvneLin;
using UnityEngine.EventSystems;
using System.Linq;

#if !UNITY_ANDROID_BUILD && !UNITY_IOS_BUILD && !UNITY_WEBGL_BUILD
using System.Security.Cryptography;
using System.Text;
#endif

public class ConfigManager : MonoBehaviour
{
    public Color[] heroColors;

    #region CONSTANTS

    public const int ROUNDUP_POWERRATING_ADD                    = 37;

    public const float charModelZ                               = 2f;
    public const int maxUpgradeLevel                            = 50;
    public const int maxHeroLevel                               = 5;
    public const float DEFAULT_MAP_WIDTH                        = 30f;
    public const float DEFAULT_MAP_HEIGHT                       = 10f;

    public const string IOS_APP_ID                              = "";
    public const string ANDROID_APP_ID                          = "YOUR_ANDROID_APP_ID";

    private const string APPSFLYER_DEV_KEY                      = "YOUR_APPSFLYER_DEV_KEY";

    public const float STANDARD_MELEE_DAMAGE                    = 5f;
    public const float STANDARD_SKILL1_DAMAGE                   = 5f;
    public const float STANDARD_SKILL2_DAMAGE                   = 20f;
    public const float STANDARD_SKILL3_DAMAGE                   = 30f;

    public static string betaPrefix                             = "beta20171225";

    public static string analyticVersion                        = "2.1.35";

    public const string compensateId                            = "compensated_20171225_2";
    public const string compensateHeroId                        = "compensatedHero_20171227";

    //-----------------------------------INIT 1ST LEVEL OF CONFIG-------------------------------//
    public static string startVersion;
    public static string playerId;

    public static JsonData promoGroupConfig;

    public static float videoExpBonus                           = 0.3f;
    public static float videoGoldBonus                          = 0.3f;
    public static float videoFragBonus                          = 0.3f;

    public static bool isOnGUITutorial;

    public static float[] hitReduceShieldCD                     = new float[] { 0.75f, 1.5f, 3f };

    public static Vector3 btnScaleHit_AP                        = Vector3.one * 1.08f;

    public static int firstTimeWinSystemBossBonus               = 300;
    
    public static float toxicSpellBonus                         = 1f; //THE MORE HIGHER, THE MORE CRYSTAL CHESTS!!! (chance of dmg by spell: damage_spell*toxicSpellBonus/(toxicSpellBonus+spell_val))

    public static float darkBacktrackRate                       = 0.05f;

    public static bool isUnlockNewStar                          = false;

    public static bool systemBossOnlyPRdif                      = true;
    public static bool enemyOnlyPRdif                           = true;

    public static float minLoadTime = 3f;

    public static float planetBonus_Ice_Cold                    = 0.15f;
    public static float planetBonus_Blood_Vampire               = 0.15f;
    public static float planetBonus_Toxic_DoT                   = 0.15f;
    public static float planetBonus_Dark_Backtrack              = 0.25f;
    public static float planetBonus_Fire_Burned                 = 1f;

    public static float staminaPerSec                           = 1f / 60f / 300f; //regen full stamina within 300 mins
    public static float staminaCostInit                         = 0.1f;
    public static float staminaCostPerSlot                      = 0.05f;

    public static string iconPath_item                          = "Prefabs/GUI2/ItemIcons/";
    public static string iconPath_hero                          = "Prefabs/GUI/Avatar/Square/";

    public static bool LOADED_ALL;

    public static List<string> currencyTypes = new List<string>(System.Enum.GetNames(typeof(CurrencyType)));
    public static string[] currencyTypeNames = new string[] 
    {
        "gold",
        "diamond",
        "reputation point",
        "money",
        "destiny fragment",
        "glory point"
    };

    public static string[] storeCategoryIds;
    public static JsonData mergedInventoryConfig;
    public static JsonData categorizedInventoryConfig;
    public static JsonData inventorySaveData;

    public Dictionary<string, Sprite> currencyTypeIcons;
    public Dictionary<string, Sprite> itemIcons;

    public static GameType gameTypeJustPlay = GameType.Training;

    public TopBar topBar;
    //-----------------------------------INIT 2ND LEVEL OF CONFIG-------------------------------//
    public static float transformDur = 4f;
    public static int upgradeSkipSecsPerDiamond = 10;
    public static float percentGoldSkip = 0.17f;
    public static List<string> statIds = new List<string>()
    {
        "Health", "Mana", "Armor", "Resist", "Melee", "Spell"
    };
    public static float upgradingTimeIncr = 2.824f;
    public static float videoReduceUpgradingTime = 5f; //5 minutes per video
    public static float teamStaminaMax = 1f;
    public static float expForTeamMembers = 0.5f;
    public static float globalDamageMult = 1f;
    public static float systemBossStrengthenRate = 1f;

    public static float maxEPRdif_mul = 1.6f;
    public static float maxEPRdif_add = 220f;
    public static int maxArmorPRdif = 100;
    public static float armorInitFactor = 0.01f;
    public static float armorTensIncr = 0.005f;
    public static float focusUltiChargePerSec = 0.05f;
    public static float jumpOnKnockedDownBonus = 5f;

    public static float upgradeRepPerGold = 0.05f; //gold*rate
    public static float rewardRepPerGold = 0.05f;

    public static float prDiffResistFactor = 0.01f;

    public static int heroLevelPRMult = 120;

    public static float spellUpgradeManaRate = 1f;

    public static float burnUpgradeRate = 1f; //dmg = upgrade*rate
    public static float bloodVampireRate = 0.25f;
    public static float bloodVampireChance = 0.1f;
    public static float minDoThealth = 2f;
    public static float ultiChargeTakeHitRate = 2f;
    public static float ultiChargeHitRate = 1f;
    public static float focusManaRegenMult = 50f;
    public static float focusHealthRegenMult = 1f;

    public static List<string> minCubeHeroList = new List<string>()
    {
        "Goku", "Ironman", "Hulk"
    };

    public static float equippedEmblemBonus = 1f;

    public static int rewardGalaxyMaxGold = 500;
    public static int rewardGalaxyMinGold = 50;

    public static int maxAIPowerRating = 5200;

    public static JsonData CONFIG_GALAXY;
    public static JsonData CONFIG_TOOLTIP;
    public static JsonData CONFIG_HELP;
    public static float classOppositionBonus = 0.2f;
    public static List<int> classOrder = new List<int> { 0, 5, 1, 4, 2, 3 }; //5 > 0, 0 > 1, 1 > 4, 4 > 5
    public static List<HeroClass> heroClassEnums = new List<HeroClass>
    {
        HeroClass.FIRE,
        HeroClass.DARK,
        HeroClass.TOXIC,
        HeroClass.ICE,
        HeroClass.BLOOD,
        HeroClass.ELECTRIC
    };
    public static string[] heroClasses = new string[] { "FIRE", "DARK", "TOXIC", "ICE", "BLOOD", "ELECTRIC" };
    public static string[] debuffTypes = new string[] { "BURNED", "CORRUPTED", "POISONED", "COLD", "VAMPIRIC", "MANA LEAK" };
    private static string dailyDiamondClaimed;
    private static string dailyGoldClaimed;
    public static Dictionary<string, float> oriDebufParticleRate = new Dictionary<string, float>();
    public static float[] debuffChance = new float[] { 0.1f, 0.2f, 0.3f };

    public static float groundY = -2.37f;

    public static bool isAdsEnabled = true;
    public static float versusStatIncr = 0.02f; //1/50
    public static int maxScreenHeight = 720;
    public static float[] upgradeSuccessChance = new float[] { 1f, 0.9f, 0.7f, 0.5f, 0.3f };
    public static float upgradeAddedChance = 0.05f;
    public static float upgradePriceBase = 100;
    public static float upgradePriceRate = 1.14f;
    public static float maxStageLevel = 20f;
    public static float versusBonusIncr = 0.1f; //every rep frags opponent must spent
    public static float maxVersusBonus = 2f;
    public static string charId;
    public static JsonData CONFIG_ACHIEVEMENTS;
    public static float refScreenHeight = 720f;
    public static float STANDARD_DPS = STANDARD_SKILL2_DAMAGE;

    public static float versusRepCost                           = 30f;
    public static float fixedRepReward                          = 50f;
    public static float baseExpReward                           = 100f;
    public static float expDifRate                              = 0.001f;
    public static float fixedRepRewardMin                       = 10f;
    public static float redoRepIncr                             = 1f;
    public static float screenWidthFingerPercent                = 0.065f;
    public static List<string> skillTypes                       = new List<string>(){"throw", "kame", "bomb"};
    public static int maxEmblemLevel                            = 1;
    public static float emblemQuantityAddPercent                = 1f;

    #region QUALIFICATION SETTINGS
    public static bool SETTING_Grass;
    public static bool SETTING_Leaf                             = true;
    public static bool SETTING_Distortion;
    public static bool SETTING_Lightshaft;
    public static bool SETTING_Lockfps;
    #endregion

    //---------------------------------------------------------
    public static ConfigManager instance;

    public static Dictionary<string, SkillData> CONFIG_SmallSkillData = null;

    public static JsonData CONFIG_VideoGift;
    public static JsonData CONFIG_GachaComponent;
    public static JsonData CONFIG_DailyQuest;
    public static JsonData CONFIG_DailyReward;
    public static JsonData CONFIG_Tutorials;
    public static JsonData CONFIG_TutorialsGUI;
    public static JsonData CONFIG_Equips;
    public static JsonData CONFIG_Game;
    public static JsonData CONFIG_Tips;
    public static JsonData CONFIG_Upgrades;
    public static JsonData CONFIG_IAP;
    public static JsonData CONFIG_AI;
    public static JsonData CONFIG_CHARACTERS;
    public static JsonData CONFIG_SKILLS;
    public static JsonData DATA_GAMESAVE;

    //INIT IN ANALOG UPDATE
    public static float MediumChargeManaRate = 0.75f;
    public static float minDashRange = 1f;
    public static float maxDashRange = 4f;
    public static float minCharGap = 0.3f;
    public static float dashCooldown = 0f;
    public static float stunTime = 0.2f;
    public static float minHeavyAttackRange = 0.5f;
    public static string[] baseHeroIds = new string[]
    {
        "Goku", "Hulk", "Ironman", "Frieza", "GreenArrow", "Thor", "Vivi", "Krobelus", "Dark1", "Blood1", "Ice1", "Zeus"
    };
    public static List<string> baseHeroIdsList = new List<string>(baseHeroIds);
    public static string[] baseMapIds = new string[]
    {
        "Map0_2", "Map0_1", "Map1_3", "Map1_2", "Map1_1", "Map2_4", "Map2_3", "Map2_2", "Map2_1", "Map3_5", "Map3_4"
    };
    public static float level_healthMultAdd;
    public static float level_manaMultAdd;
    public static float level_damageMultAdd;

    public static Dictionary<string, DateTime> versusCooldown;

    public class UpgradingHero
    {
        public string heroId;
        public List<UpgradingStat> stats;
    }

    public class UpgradingStat
    {
        public string statId;
        public DateTime startTime;
        public DateTime endTime;
    }

    public static List<UpgradingHero> upgradingList;

    public static float timePlayed;

    public static JsonData dailyQuestsData;

    public static Dictionary<string, PlanetMap> mapPool = new Dictionary<string, PlanetMap>();

    public static bool isQueuedV20Message;

    public static Resolution nativeResolution;

    public static float powerRatingStatRate = 0.4f;
    public static float powerRatingDamageRate = 10f;

    private static Dictionary<string, float> _statWeight;
    public static Dictionary<string, float> statWeight
    {
        get
        {
            if (_statWeight == null)
            {
                _statWeight = new Dictionary<string, float>();
                _statWeight.Add("Health", 1);
                _statWeight.Add("Mana", 1);
                _statWeight.Add("Armor", 1500);
                _statWeight.Add("Resist", 1500);
                _statWeight.Add("Melee", 100);
                _statWeight.Add("Spell", 100);
            }
            return _statWeight;
        }
    }

    public static string[] debugIds = { "Creator", "Tester", "Reviewer" };
    private static string[] debugPwds = { "DEBUG_PASSWORD_1", "DEBUG_PASSWORD_2", "DEBUG_PASSWORD_3" };
    internal static bool isLoggedInDebug;
    public static int debugLoginId = -1;

    private string lastSettingFix = "2.1.37";

    private static Dictionary<string, Sprite[]> multiSpritePool;

    //------------------------------ACHIEVEMENTS------------------------------------//

    public static JsonData achievementsData;
    public static JsonData achievementsListData;

    #endregion

    #region INVENTORY
    public void Init_mergedInventoryConfig()
    {
        mergedInventoryConfig = new JsonData();
        for (int i = 0; i < CONFIG_Equips.Count; i++)
        {
            for (int j = 0; j < CONFIG_Equips[i].Count; j++)
            {
                if (CONFIG_Equips[i][j].ContainsKey("storeCategory"))
                {
                    string itemId = CONFIG_Equips[i].GetKeyByIndex(j);
                    mergedInventoryConfig[itemId] = CONFIG_Equips[i][j];
                }
            }
        }
    }

    public static void ShowToast(string content)
    {
        ToastMessage.instance.showToastOnUiThread(content);
    }

    public void Init_categorizedInventoryConfig()
    {
        categorizedInventoryConfig = new JsonData();
        for (int i = 0; i < mergedInventoryConfig.Count; i++)
        {
            string categoryId = mergedInventoryConfig[i]["storeCategory"].ToString();
            if (!categorizedInventoryConfig.ContainsKey(categoryId))
            {
                categorizedInventoryConfig[categoryId] = new JsonData();
            }
            categorizedInventoryConfig[categoryId][mergedInventoryConfig.GetKeyByIndex(i)] = mergedInventoryConfig[i];
        }
    }

    public void Init_inventorySaveData()
    {
        if (DATA_GAMESAVE.ContainsKey("consumable"))
        {
            inventorySaveData = new JsonData();
            DATA_GAMESAVE["inventory"] = inventorySaveData;
            for (int i = 0; i < DATA_GAMESAVE["consumable"].Count; i++)
            {
                for (int j = 0; j < DATA_GAMESAVE["consumable"][i].Count; j++)
                {
                    int quantity = DATA_GAMESAVE["consumable"][i][j].ToInt();
                    if (quantity > 0)
                    {
                        string itemId = DATA_GAMESAVE["consumable"][i].GetKeyByIndex(j);
                        string categoryId = mergedInventoryConfig[itemId]["storeCategory"].ToString();
                        if (!inventorySaveData.ContainsKey(categoryId))
                        {
                            inventorySaveData[categoryId] = new JsonData();
                        }
                        inventorySaveData[categoryId][itemId] = quantity;
                    }
                }
            }
            DATA_GAMESAVE.Remove("consumable");
        }
        inventorySaveData = DATA_GAMESAVE["inventory"];
    }

    public static int GetInventoryItemQuantity(string itemId, string categoryId = null)
    {
        int quantity = 0;
        if (categoryId == null)
        {
            for (int i = 0; i < inventorySaveData.Count; i++)
            {
                if (inventorySaveData[i].ContainsKey(itemId))
                {
                    categoryId = inventorySaveData.GetKeyByIndex(i);
                    break;
                }
            }
        }
        if (categoryId != null && inventorySaveData[categoryId].ContainsKey(itemId))
        {
            quantity = inventorySaveData[categoryId][itemId].ToInt();
        }
        return quantity;
    }

    public static bool InventoryCategoryHasItems(string categoryId)
    {
        bool hasItems = false;
        if (inventorySaveData.ContainsKey(categoryId))
        {
            for (int i = 0; i < inventorySaveData[categoryId].Count; i++)
            {
                if (inventorySaveData[categoryId][i].ToInt() > 0)
                {
                    hasItems = true;
                    break;
                }
            }
        }
        return hasItems;
    }

    public static void AddItemToInventory(string itemId, int quantity = 1, string categoryId = null)
    {
        if (currencyTypes.Contains(itemId))
        {
            AddCurrency((CurrencyType)System.Enum.Parse(typeof(CurrencyType), itemId), quantity, true);
            return;
        }
        if (itemId.Contains("gacha_"))
        {
            DATA_GAMESAVE["gacha"][itemId] = DATA_GAMESAVE["gacha"][itemId].ToInt() + quantity;
        }
        else
        {
            if (categoryId == null)
            {
                categoryId = mergedInventoryConfig[itemId]["storeCategory"].ToString();
            }
            if (!inventorySaveData.ContainsKey(categoryId))
            {
                inventorySaveData[categoryId] = new JsonData();
            }
            if (!inventorySaveData[categoryId].ContainsKey(itemId))
            {
                if (quantity > 0)
                {
                    inventorySaveData[categoryId][itemId] = quantity;
                }
            }
            else
            {
                int newQuantity = inventorySaveData[categoryId][itemId].ToInt() + quantity;
                if (newQuantity < 0)
                {
                    newQuantity = 0;
                }
                inventorySaveData[categoryId][itemId] = newQuantity;
            }
        }
        if (quantity > 0)
        {
            UpdateDailyQuests_GainItem(itemId, quantity);
        }
        else if (quantity < 0)
        {
            UpdateDailyQuests_UseItem(itemId, -quantity);
        }
        SaveGame();
    }
    #endregion

    #region VIDEO REWARD
    public static DateTime GetVideoRewardAvailTime(VideoReward videoType)
    {
        string videoId = videoType.ToString();
        if (DATA_GAMESAVE["videoReward"].ContainsKey(videoId))
        {
            return new DateTime(DATA_GAMESAVE["videoReward"][videoId].ToLong());
        }
        DateTime now = DateTime.Now;
        DATA_GAMESAVE["videoReward"][videoId] = now.Ticks;
        return now;
    }

    public static void ResetVideoRewardCooldown(VideoReward videoType)
    {
        string videoId = videoType.ToString();
        DateTime availTime = GetVideoRewardAvailTime(videoType);
        if (availTime < DateTime.Now)
        {
            DATA_GAMESAVE["videoReward"][videoId] = DateTime.Now.AddMinutes(CONFIG_Game["videoRewardCooldowns"][videoId].ToInt()).Ticks;
        }
    }

    public static string GetVideoRewardCooldown(VideoReward videoType)
    {
        string result = string.Empty;
        DateTime availTime = GetVideoRewardAvailTime(videoType);
        TimeSpan remaining = availTime - DateTime.Now;
        result = result + remaining.Minutes.ToString("D2") + ":" + remaining.Seconds.ToString("D2");
        return result;
    }

    public static void RemoveAllVideoAdsCooldown()
    {
        string[] videoIds = System.Enum.GetNames(typeof(VideoReward));
        DateTime now = DateTime.Now;
        for (int i = 0; i < videoIds.Length; i++)
        {
            DATA_GAMESAVE["videoReward"][videoIds[i]] = now.Ticks;
        }
    }

    public static bool ClaimVideoReward(VideoReward videoType)
    {
        if (GetVideoRewardAvailTime(videoType) > DateTime.Now)
        {
            return false;
        }
        ResetVideoRewardCooldown(videoType);
        return true;
    }
    #endregion

    #region CLASSES
    public static int compareClasses(HeroClass class1, HeroClass class2)
    {
        return compareClasses(heroClassEnums.IndexOf(class1), heroClassEnums.IndexOf(class2));
    }

    public static int compareClasses(int class1, int class2)
    {
        int index1 = classOrder.IndexOf(class1);
        int index2 = classOrder.IndexOf(class2);
        if (index1 == index2 - 1 || (index2 == 0 && index1 == classOrder.Count - 1))
        {
            return 1;
        }
        if (index2 == index1 - 1 || (index1 == 0 && index2 == classOrder.Count - 1))
        {
            return -1;
        }
        return 0;
    }
    #endregion

    public static void ResetUpgrades()
    {
        for (int i = 0; i < DATA_GAMESAVE["bosses"].Count; i++)
        {
            for (int j = 0; j < DATA_GAMESAVE["bosses"][i]["upgrades"].Count; j++)
            {
                DATA_GAMESAVE["bosses"][i]["upgrades"][j] = 0;
            }
        }
    }

    public static float GetTotalGoldUpgraded()
    {
        float total = 0f;
        for (int i = 0; i < DATA_GAMESAVE["bosses"].Count; i++)
        {
            for (int j = 0; j < DATA_GAMESAVE["bosses"][i]["upgrades"].Count; j++)
            {
                int level = DATA_GAMESAVE["bosses"][i]["upgrades"][j].ToInt();
                if (level > 0)
                {
                    for (int lv = 1; lv <= level; lv++)
                    {
                        total += Utils.GetUpgradeGold(lv, upgradePriceBase, upgradePriceRate);
                    }
                }
            }
        }
        return total;
    }

    #region DAILY CURRENCY
    public static float ClaimDailyDiamond()
    {
        float amount = -1f;
        if (string.IsNullOrEmpty(dailyDiamondClaimed) && IsPlayerPrefsHasKey("DailyDiamondClaimed", false))
        {
            dailyDiamondClaimed = GetPlayerPrefsString("DailyDiamondClaimed", false);
        }
        if (DATA_GAMESAVE.ContainsKey("galaxy"))
        {
            if (dailyDiamondClaimed != DateTime.Today.ToString())
            {
                amount = GetDailyDiamond();
                AddCurrency(CurrencyType.diamond, amount, true);
                SetPlayerPrefsString("DailyDiamondClaimed", DateTime.Today.ToString(), true, false);
                dailyDiamondClaimed = GetPlayerPrefsString("DailyDiamondClaimed", false);
                SaveGame();
            }
        }
        return amount;
    }

    public static float GetDailyDiamond()
    {
        float amount = 0f;
        for (int i = 0; i < DATA_GAMESAVE["galaxy"].Count; i++)
        {
            for (int j = 0; j < DATA_GAMESAVE["galaxy"][i]["planets"].Count; j++)
            {
                if (DATA_GAMESAVE["galaxy"][i]["planets"][j]["isConquered"].ToBool() && CONFIG_GALAXY[i]["planets"][j].ContainsKey("dailyDiamond"))
                {
                    amount += CONFIG_GALAXY[i]["planets"][j]["dailyDiamond"].ToFloat();
                }
            }
        }
        return amount;
    }

    public static float ClaimDailyGold()
    {
        float amount = -1f;
        if (string.IsNullOrEmpty(dailyGoldClaimed) && IsPlayerPrefsHasKey("DailyGoldClaimed", false))
        {
            dailyGoldClaimed = GetPlayerPrefsString("DailyGoldClaimed", false);
        }
        if (DATA_GAMESAVE.ContainsKey("galaxy"))
        {
            if (dailyGoldClaimed != DateTime.Today.ToString())
            {
                amount = GetDailyGold();
                AddCurrency(CurrencyType.gold, amount, true);
                SetPlayerPrefsString("DailyGoldClaimed", DateTime.Today.ToString(), true, false);
                dailyGoldClaimed = GetPlayerPrefsString("DailyGoldClaimed", false);
                SaveGame();
            }
        }
        return amount;
    }

    public static float GetDailyGold()
    {
        float amount = 0f;
        for (int i = 0; i < DATA_GAMESAVE["galaxy"].Count; i++)
        {
            for (int j = 0; j < DATA_GAMESAVE["galaxy"][i]["planets"].Count; j++)
            {
                if (DATA_GAMESAVE["galaxy"][i]["planets"][j]["isConquered"].ToBool())
                {
                    amount += CONFIG_GALAXY[i]["planets"][j]["dailyGold"].ToFloat();
                }
            }
        }
        return amount;
    }
    #endregion

    public static void AddExp(string heroId, float addedAmount)
    {
        float currentExp = DATA_GAMESAVE["bosses"][heroId]["exp"].ToFloat();
        float maxExp = CONFIG_Game["expLevels"][CONFIG_Game["expLevels"].Count - 1].ToFloat();
        float newExp = Mathf.Clamp(currentExp + addedAmount, 0f, maxExp);
        int heroLevel = GetHeroLevel(heroId);
        if (heroLevel < CONFIG_Game["expLevels"].Count - 1 && newExp >= CONFIG_Game["expLevels"][heroLevel + 1].ToFloat())
        {
            UpdateAchievement(Achievement.achievementLevelUp);
            UpdateAchievement(Achievement.achievementLevelUpExpert);
            AnalyticManager.Instance.ReportEvent("LVL_" + (heroLevel + 1), heroId);
        }
        DATA_GAMESAVE["bosses"][heroId]["exp"] = newExp;
    }

    public static void ConvertToMultiChars()
    {
        if (DATA_GAMESAVE["transferedToMultiChars"].ToBool())
        {
            return;
        }
        for (int i = 0; i < DATA_GAMESAVE["bosses"][charId]["upgrades"].Count; i++)
        {
            if (DATA_GAMESAVE["bosses"][charId]["upgrades"][i].ToInt() < DATA_GAMESAVE["upgrades"][i].ToInt())
            {
                DATA_GAMESAVE["bosses"][charId]["upgrades"][i] = DATA_GAMESAVE["upgrades"][i].ToInt() * 5;
                DATA_GAMESAVE["upgrades"][i] = 0;
            }
        }
        DATA_GAMESAVE["transferedToMultiChars"] = true;
        DATA_GAMESAVE["bosses"][charId]["isPlayed"] = true;
        SaveGame();
    }

    public static int PlayThrough
    {
        get
        {
            if (!IsPlayerPrefsHasKey("PlayThrough", false))
            {
                SetPlayerPrefsInt("PlayThrough", 0, true, false);
            }
            return GetPlayerPrefsInt("PlayThrough", false);
        }
        set
        {
            SetPlayerPrefsInt("PlayThrough", value, true, false);
        }
    }

    public static bool SETTING_BGM
    {
        get
        {
            if (!IsPlayerPrefsHasKey("BGM", false))
            {
                SetPlayerPrefsInt("BGM", 1, true, false);
            }
            return IsPlayerPrefsHasKey("BGM", false) && GetPlayerPrefsInt("BGM", false) == 1;
        }
        set
        {
            SetPlayerPrefsInt("BGM", value ? 1 : 0, true, false);
        }
    }

    public static bool SETTING_SFX
    {
        get
        {
            if (!IsPlayerPrefsHasKey("SFX", false))
            {
                SetPlayerPrefsInt("SFX", 1, true, false);
            }
            return IsPlayerPrefsHasKey("SFX", false) && GetPlayerPrefsInt("SFX", false) == 1;
        }
        set
        {
            SetPlayerPrefsInt("SFX", value ? 1 : 0, true, false);
        }
    }

    public static bool SETTING_HD
    {
        get
        {
            if (!IsPlayerPrefsHasKey("HD", false))
            {
                SetPlayerPrefsInt("HD", 1, true, false);
            }
            return IsPlayerPrefsHasKey("HD", false) && GetPlayerPrefsInt("HD", false) == 1;
        }
        set
        {
            SetPlayerPrefsInt("HD", value ? 1 : 0, true, false);
        }
    }

    public static float sreenRate
    {
        get
        {
            return Screen.height / refScreenHeight;
        }
    }

    #region MONO
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        nativeResolution = Screen.currentResolution;
        instance = this;
        LoadAll();
    }

    void Start()
    {
        RefreshSettings();
        SetupAppsFlyer();
        StartCoroutine(CountTimePlayed());
        StartCoroutine(UpdatePerSecond());
    }

    public void SetupAppsFlyer()
    {
        Debug.Log("SETUP APPSFLYER START");
        AppsFlyer.setAppsFlyerKey(APPSFLYER_DEV_KEY);
        AppsFlyer.setAppID (ANDROID_APP_ID);
        AppsFlyer.init(APPSFLYER_DEV_KEY);
        Debug.Log("SETUP APPSFLYER END");
    }

    public static void TrackAppflyerPurchase(string purchaseId, float cost, string currency)
    {
        Debug.Log("TRACK APPSFLYER START");
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        eventValue.Add("af_revenue", "1");
        eventValue.Add("af_content_id", purchaseId);
        eventValue.Add("af_currency", currency);
        AppsFlyer.trackRichEvent("af_purchase", eventValue);
        Debug.Log("TRACK APPSFLYER END");
    }
    public static void AddVersusCooldown(string heroId)
    {
        if (!BufferManager.useVersusCooldown)
        {
            return;
        }
        if (versusCooldown == null)
        {
            versusCooldown = new Dictionary<string, DateTime>();
        }

        DateTime end = DateTime.Now + TimeSpan.FromMinutes(CONFIG_Game["versusCooldown"].ToInt());

        if (versusCooldown.ContainsKey(heroId))
        {
            versusCooldown[heroId] = end;
        }
        else
        {
            versusCooldown.Add(heroId, end);
        }
        
        SaveVersusCooldown(true);
    }

    IEnumerator UpdatePerSecond()
    {
        RegenStamina();

        yield return new WaitForSeconds(1f);

        StartCoroutine(UpdatePerSecond());
    }

    void FixedUpdate()
    {
        ClaimDailyGold();
        ClaimDailyDiamond();
        UpdateUpgradingStatus();
    }
    #endregion

#region HERO STAMINA SYSTEM
    void RegenStamina()
    {
        if (GameManager.instance != null)
        {
            return;
        }
        for (int i = 0; i < DATA_GAMESAVE["bosses"].Count; i++)
        {
            if (DATA_GAMESAVE["bosses"][i]["stamina"].ToFloat() < 1f)
            {
                DATA_GAMESAVE["bosses"][i]["stamina"] = Mathf.Clamp(
                    DATA_GAMESAVE["bosses"][i]["stamina"].ToFloat() + staminaPerSec, 0f, 1f);
            }
        }
    }
#endregion

#region SKILL UNLOCKING
    public static JsonData GetSkillUnlockRequirement(string heroId, int skillIndex)
    {
        return CONFIG_CHARACTERS[heroId]["skill_" + (skillIndex + 1)]["unlock"];
    }
#endregion

#region UPGRADING SYSTEM
    public static void StartUpgrading(string heroId, string statId)
    {
        int level = DATA_GAMESAVE["bosses"][heroId]["upgrades"][statId].ToInt();

        UpgradingHero upHero = null;
        for (int i = 0; i < upgradingList.Count; i++)
        {
            if (upgradingList[i].heroId == heroId)
            {
                upHero = upgradingList[i];
                break;
            }
        }
        if (upHero == null)
        {
            upHero = new UpgradingHero();
            upHero.heroId = heroId;
            upHero.stats = new List<UpgradingStat>();
            upgradingList.Add(upHero);
        }

        UpgradingStat upStat = null;
        for (int i = 0; i < upHero.stats.Count; i++)
        {
            if (upHero.stats[i].statId == statId)
            {
                upStat = upHero.stats[i];
            }
        }
        if (upStat == null)
        {
            upStat = new UpgradingStat();
            upStat.statId = statId;
            upHero.stats.Add(upStat);
        }
        upStat.startTime = DateTime.Now;
        upStat.endTime = DateTime.Now + TimeSpan.FromSeconds(GetUpgradingTimeAtLevel(level + 1));
    }
    public static UpgradingStat GetUpgradingStat(string heroId, string statId)
    {
        for (int i = 0; i < upgradingList.Count; i++)
        {
            if (upgradingList[i].heroId == heroId)
            {
                for (int j = 0; j < upgradingList[i].stats.Count; j++)
                {
                    if (upgradingList[i].stats[j].statId == statId)
                    {
                        return upgradingList[i].stats[j];
                    }
                }
            }
        }
        return null;
    }

    public static void BuildUpgradingList()
    {
        upgradingList = new List<UpgradingHero>();
        JsonData upgrading = DATA_GAMESAVE["upgrading"];
        for (int i = 0; i < upgrading.Count; i++)
        {
            UpgradingHero upHero = new UpgradingHero();
            upgradingList.Add(upHero);
            upHero.heroId = upgrading.GetKeyByIndex(i);
            upHero.stats = new List<UpgradingStat>();
            for (int j = 0; j < upgrading[i].Count; j++)
            {
                UpgradingStat upStat = new UpgradingStat();
                upHero.stats.Add(upStat);
                upStat.statId = upgrading[i].GetKeyByIndex(j);
                string[] arr = upgrading[i][j].ToString().Split('|');
                upStat.startTime = DateTime.Parse(arr[0]);
                upStat.endTime = DateTime.Parse(arr[1]);
            }
        }
    }

    public static void SaveUpgrading()
    {
        DATA_GAMESAVE["upgrading"] = JsonMapper.ToObject("{}");
        JsonData upgrading = DATA_GAMESAVE["upgrading"];
        for (int i = 0; i < upgradingList.Count; i++)
        {
            JsonData heroJson = JsonMapper.ToObject("{}");
            upgrading[upgradingList[i].heroId] = heroJson;
            for (int j = 0; j < upgradingList[i].stats.Count; j++)
            {
                heroJson[upgradingList[i].stats[j].statId] = upgradingList[i].stats[j].startTime.ToString() + "|" + upgradingList[i].stats[j].endTime.ToString();
            }
        }
    }

    public static void ReduceUpgradingByVideo(string charId, string statId)
    {
        UpgradingStat upStat = GetUpgradingStat(charId, statId);
        upStat.endTime -= TimeSpan.FromMinutes(videoReduceUpgradingTime);
        UpdateUpgradingStatus();
    }

    public static void SkipUpgrading(string charId, string statId)
    {
        UpgradingStat upStat = GetUpgradingStat(charId, statId);
        upStat.endTime = DateTime.Now;
        UpdateUpgradingStatus();
    }

    public static void UpdateUpgradingStatus()
    {
        DateTime now = DateTime.Now;
        for (int i = upgradingList.Count - 1; i >= 0 ; i--)
        {
            for (int j = upgradingList[i].stats.Count - 1; j >= 0; j--)
            {
                if (upgradingList[i].stats[j].endTime <= now )
                {
                    DebugManager.Log("UPGRADE FINISHED: " + upgradingList[i].stats[j].endTime);
                    string statId = upgradingList[i].stats[j].statId;
                    upgradingList[i].stats.RemoveAt(j);
                    SaveUpgrading();
                    ApplyUpgrade(upgradingList[i].heroId, statId, 1);
                    for (int sk = 1; sk <= maxHeroLevel; sk++)
                    {
                        CheckUnlockSkill(upgradingList[i].heroId, sk);
                    }
                    TutorialManagerGUI.OnFinishAction(TutorialActionGUI.WaitUpgrading);
                }
            }
            if (upgradingList[i].stats.Count == 0)
            {
                upgradingList.Remove(upgradingList[i]);
            }
        }
    }
#endregion

    IEnumerator CountTimePlayed()
    {
        yield return new WaitForSeconds(60f);
        timePlayed = DATA_GAMESAVE["timePlayed"].ToFloat() + Time.time;
        StartCoroutine(CountTimePlayed());
    }

    public static bool CheckUnclaimedDailyQuest()
    {
        bool isUnclaimed = false;
        for (int i = 0; i < dailyQuestsData.Count; i++)
        {
            JsonData q = dailyQuestsData[i];
            string questId = dailyQuestsData.GetKeyByIndex(i);
            if (!q["isClaimed"].ToBool() && q["progress"].ToFloat() >= 100)
            {
                isUnclaimed = true;
                break;
            }
        }
        return isUnclaimed;
    }

    public static void SortDailyQuest()
    {
        JsonData data = new JsonData();

        List<KeyValuePair<string, JsonData>> qsAwaited = new List<KeyValuePair<string, JsonData>>();
        List<KeyValuePair<string, JsonData>> qsRunning = new List<KeyValuePair<string, JsonData>>();
        List<KeyValuePair<string, JsonData>> qsUntouch = new List<KeyValuePair<string, JsonData>>();
        List<KeyValuePair<string, JsonData>> qsFinished = new List<KeyValuePair<string, JsonData>>();

        for (int i = 0; i < dailyQuestsData.Count; i++)
        {
            JsonData q = dailyQuestsData[i];
            string qId = dailyQuestsData.GetKeyByIndex(i);

            if (q["isClaimed"].ToBool())
            {
                qsFinished.Add(new KeyValuePair<string, JsonData>(qId, q));
            }
            else if (q["progress"].ToFloat() >= 100)
            {
                qsAwaited.Add(new KeyValuePair<string, JsonData>(qId, q));
            }
            else if (q["progress"].ToFloat() > 0)
            {
                qsRunning.Add(new KeyValuePair<string, JsonData>(qId, q));
            }
            else
            {
                qsUntouch.Add(new KeyValuePair<string, JsonData>(qId, q));
            }
        }

        qsRunning.Sort((KeyValuePair<string, JsonData> p, KeyValuePair<string, JsonData> q) =>
        {
            return -1 * ExtensionMethods.ToFloat(p.Value["progress"]).CompareTo(ExtensionMethods.ToFloat(q.Value["progress"]));
        });

        List<KeyValuePair<string, JsonData>> sortedAchs = new List<KeyValuePair<string, JsonData>>();
        sortedAchs.AddRange(qsAwaited);
        sortedAchs.AddRange(qsRunning);
        sortedAchs.AddRange(qsUntouch);
        sortedAchs.AddRange(qsFinished);
        for (int i = 0; i < sortedAchs.Count; i++)
        {
            data[sortedAchs[i].Key] = sortedAchs[i].Value;
        }

        dailyQuestsData = data;
    }
#region GALAXY
    public void InitGalaxyData()
    {
        if (!DATA_GAMESAVE.ContainsKey("galaxy"))
        {
            DATA_GAMESAVE["galaxy"] = new JsonData();
        }
        for (int i = 0; i < CONFIG_GALAXY.Count; i++)
        {
            string sid = CONFIG_GALAXY.GetKeyByIndex(i);
            if (!DATA_GAMESAVE["galaxy"].ContainsKey(sid))
            {
                DATA_GAMESAVE["galaxy"][sid] = new JsonData();
                DATA_GAMESAVE["galaxy"][sid]["isBossWeakened"] = false;
                DATA_GAMESAVE["galaxy"][sid]["finalBossKilled"] = false;
                DATA_GAMESAVE["galaxy"][sid]["isUnlocked"] = i == 0;
                DATA_GAMESAVE["galaxy"][sid]["conquers"] = 0;
                DATA_GAMESAVE["galaxy"][sid]["planets"] = new JsonData();
            }
            InitStarSystemData(DATA_GAMESAVE["galaxy"][sid]["planets"], sid);
        }
        SaveGame();
    }

    /*
    0: claimable
    1: buffable
    -1: claimed
    */
    public static int GetSystemBossBuffStatus(string systemId)
    {
        if (GetSystemAllPlanetsCompleted(systemId))
        {
            return -1;
        }
        else if (GetSystemAllBossesKilled(systemId))
        {
            return 0;
        }
        return 1;
    }

    public static bool GetSystemAllPlanetsCompleted(string systemId)
    {
        bool res = true;
        for (int i = 1; i < DATA_GAMESAVE["galaxy"][systemId]["planets"].Count; i++)
        {
            if (!DATA_GAMESAVE["galaxy"][systemId]["planets"][i]["isConquered"].ToBool())
            {
                res = false;
                break;
            }
        }
        return res;
    }

    public static bool GetSystemAllBossesKilled(string systemId)
    {
        bool res = true;
        for (int i = 1; i < DATA_GAMESAVE["galaxy"][systemId]["planets"].Count; i++)
        {
            if (DATA_GAMESAVE["galaxy"][systemId]["planets"][i]["bossKills"].ToInt() <= 0)
            {
                res = false;
                break;
            }
        }
        return res;
    }

    public static void UnlockStarSystem()
    {
        for (int i = 0; i < DATA_GAMESAVE["galaxy"].Count; i++)
        {
            if (!DATA_GAMESAVE["galaxy"][i]["isUnlocked"].ToBool())
            {
				isUnlockNewStar = true;
                DATA_GAMESAVE["galaxy"][i]["isUnlocked"] = true;
                DATA_GAMESAVE["newSystemUnlockId"] = DATA_GAMESAVE["galaxy"].GetKeyByIndex(i);
                Debug.Log("UNLOCK STAR SYSTEM: " + DATA_GAMESAVE["galaxy"].GetKeyByIndex(i));
                break;
            }
        }
    }

    public static void UnlockHeroSlot()
    {
        for (int i = 0; i < DATA_GAMESAVE["teamHeroes"].Count; i++)
        {
            if (DATA_GAMESAVE["teamHeroes"][i].ToString() == "Locked")
            {
                DATA_GAMESAVE["teamHeroes"][i] = "Empty";
                DATA_GAMESAVE["newHeroSlotIndex"] = i;
                Debug.Log(">>>>>>>>>>> UNLOCK HERO SLOT: " + i);
                break;
            }
        }
    }

    public static void ResetPlanetData(JsonData planetData)
    {
        planetData["currentDefeatedEnemies"] = JsonMapper.ToObject("[]");
        planetData["takenItemNodes"] = JsonMapper.ToObject("[]");
        planetData["currentPath"] = JsonMapper.ToObject("[]");
    }

    public static void ResetPlanetCurrentProg()
    {
        DATA_GAMESAVE["currentNodeId"] = "";
        DATA_GAMESAVE["currentNodeGID"] = "";
        DATA_GAMESAVE["currentEnemyHealth"] = 1;
        DATA_GAMESAVE["currentPlanet"] = "";
        DATA_GAMESAVE["playerLocation"] = "";
        DATA_GAMESAVE["currentNodeDefeated"] = false;

        ResetTeamHealth();
    }

    public static void ResetTeamHealth()
    {
        DATA_GAMESAVE["teamStaminaMax"] = -1;
        DATA_GAMESAVE["teamHealth"] = JsonMapper.ToObject("[]");
        DATA_GAMESAVE["teamRevived"] = JsonMapper.ToObject("[]");
        for (int i = 0; i < DATA_GAMESAVE["teamHeroes"].Count; i++)
        {
            DATA_GAMESAVE["teamHealth"].Add(1);
            DATA_GAMESAVE["teamRevived"].Add(0);
        }
        if (GameManager.instance != null)
        {
            GameManager.instance.isTeamHealthReset = true;
        }
    }

    public void InitStarSystemData(JsonData planetsData, string systemId)
    {
        JsonData odin1Data = null;
        if (systemId == "ODIN" && planetsData.ContainsKey("ODIN I") && planetsData.Count < 3)
        {//bug last update: ADD NEW ODIN IV, BUT FOUND 'ODIN I'
            odin1Data = planetsData["ODIN I"];
            planetsData.Remove("ODIN I");
        }

        for (int i = 0; i < CONFIG_GALAXY[systemId]["planets"].Count; i++)
        {
            string pId = CONFIG_GALAXY[systemId]["planets"].GetKeyByIndex(i);
            if (!planetsData.ContainsKey(pId))
            {
                DATA_GAMESAVE["galaxy"][systemId]["planets"][pId] = new JsonData();
            }
            if (!planetsData[pId].ContainsKey("isUnlocked"))
            {
                DATA_GAMESAVE["galaxy"][systemId]["planets"][pId]["isUnlocked"] = false;
            }

            if (!planetsData[pId].ContainsKey("bossKills"))
            {
                DATA_GAMESAVE["galaxy"][systemId]["planets"][pId]["bossKills"] = 0;
            }
            if (!planetsData[pId].ContainsKey("isConquered"))
            {
                DATA_GAMESAVE["galaxy"][systemId]["planets"][pId]["isConquered"] = false;
            }
            if (!planetsData[pId].ContainsKey("defeatedEnemies"))
            {
                DATA_GAMESAVE["galaxy"][systemId]["planets"][pId]["defeatedEnemies"] = JsonMapper.ToObject("[]");
            }
            if (!planetsData[pId].ContainsKey("currentDefeatedEnemies"))
            {
                DATA_GAMESAVE["galaxy"][systemId]["planets"][pId]["currentDefeatedEnemies"] = JsonMapper.ToObject("[]");
            }
            if (!planetsData[pId].ContainsKey("takenItemNodes"))
            {
                DATA_GAMESAVE["galaxy"][systemId]["planets"][pId]["takenItemNodes"] = JsonMapper.ToObject("[]");
            }
            if (!planetsData[pId].ContainsKey("currentPath"))
            {
                DATA_GAMESAVE["galaxy"][systemId]["planets"][pId]["currentPath"] = JsonMapper.ToObject("[]");
            }
            if (!planetsData[pId].ContainsKey("pastLinks"))
            {
                DATA_GAMESAVE["galaxy"][systemId]["planets"][pId]["pastLinks"] = JsonMapper.ToObject("[]");
            }
        }
        if (odin1Data != null)
        {
            planetsData["ODIN IV"] = odin1Data;
        }
    }

    public static PlanetMap InitMap(string mapId)
    {
        string[] arr = mapId.Split('_');
        int sid = int.Parse(arr[0]);
        int pid = int.Parse(arr[1]);
        string systemId = CONFIG_GALAXY.GetKeyByIndex(sid);
        string planetId = CONFIG_GALAXY[sid]["planets"].GetKeyByIndex(pid);
        if (!mapPool.ContainsKey(mapId) || mapPool[mapId] == null)
        {
            PlanetMap map = Instantiate(Resources.Load<GameObject>("Prefabs/GUI/Galaxy/MapTest/" + mapId)).GetOrAddComponent<PlanetMap>();
            if (!mapPool.ContainsKey(mapId))
            {
                mapPool.Add(mapId, map);
            }
            else
            {
                mapPool[mapId] = map;
            }
            map.systemId = systemId;
            map.planetId = planetId;
            map.planetConfig = CONFIG_GALAXY[systemId]["planets"][planetId];
            if (DATA_GAMESAVE["galaxy"].ContainsKey(systemId) && DATA_GAMESAVE["galaxy"][systemId]["planets"].ContainsKey(planetId))
            {
                map.planetData = DATA_GAMESAVE["galaxy"][systemId]["planets"][planetId];
            }
            if (pid == 0)
            {
                map.GetBoss().isSystemBoss = true;
            }
        }
        PlanetMap tMap = mapPool[mapId];
        tMap.gameObject.SetActive(false);
        return tMap;
    }

    public static GalaxyEnemyNode[] InitiateEnemiesHeroId(PlanetMap map, string systemId, string planetId)
    {
        JsonData planetData = DATA_GAMESAVE["galaxy"][systemId]["planets"][planetId];
        GalaxyEnemyNode[] enemies = map.nodes;
        for (int i = 1; i < enemies.Length; i++)
        {//index == 0 is hero node, skip it !
            enemies[i].RandomizeAll(planetData);
            enemies[i].RefreshPowerRating();
        }
        return enemies;
    }

    public static JsonData GetEnemyClassWheelData(string systemId, string planetId)
    {
        int totalEnemies = 0;
        JsonData planetConfig = CONFIG_GALAXY[systemId]["planets"][planetId];
        int[] classAmounts = new int[classOrder.Count];
        if (string.IsNullOrEmpty(planetConfig["boss"].ToString()))
        {
            for (int i = 0; i < classAmounts.Length; i++)
            {
                classAmounts[i] = -1;
            }
        }
        else
        {
            PlanetMap map = InitMap(planetConfig["type"].ToString());
            GalaxyEnemyNode[] enemies = InitiateEnemiesHeroId(map, systemId, planetId);
            for (int i = 0; i < enemies.Length; i++)
            {
                if (!string.IsNullOrEmpty(enemies[i].heroId))
                {
                    classAmounts[CONFIG_CHARACTERS[enemies[i].heroId]["type"].ToInt()]++;
                    totalEnemies++;
                }
            }
        }
        JsonData data = new JsonData();
        data["totalEnemies"] = totalEnemies;
        DATA_GAMESAVE["galaxy"][systemId]["planets"][planetId]["totalEnemies"] = totalEnemies;
        JsonData listData = JsonMapper.ToObject("[]");
        for (int i = 0; i < classOrder.Count; i++)
        {
            JsonData heroData = new JsonData();
            heroData["index"] = i;
            heroData["label"] = heroClasses[classOrder[i]];
            heroData["heroClass"] = classOrder[i];
            heroData["value"] = classAmounts[classOrder[i]];
            listData.Add(heroData);
        }
        data["listData"] = listData;
        return data;
    }

    public static bool IsShowingSurvivalMap()
    {
        return FormFight.isSurvival;
    }

    public static void LeaveCurrentPlanet()
    {
        string systemId = DATA_GAMESAVE["currentStarSystem"].ToString();
        string planetId = DATA_GAMESAVE["currentPlanet"].ToString();
        if (string.IsNullOrEmpty(systemId) || string.IsNullOrEmpty(planetId))
        {
            return;
        }
        JsonData data = DATA_GAMESAVE["galaxy"][systemId]["planets"][planetId];
        for (int i = 0; i < data["enemies"].Count; i++)
        {
            data["enemies"][i]["enemyId"] = string.Empty;
        }
        if (data.ContainsKey("items"))
        {
            data.Remove("items");
        }
        if (data.ContainsKey("buffs"))
        {
            data.Remove("buffs");
        }
        if (DATA_GAMESAVE.ContainsKey("galaxyMatchBuff"))
        {
            DATA_GAMESAVE.Remove("galaxyMatchBuff");
        }
        ResetPlanetData(data);
        ResetPlanetCurrentProg();
        SaveGame();
    }
#endregion

    public void FixVersusCooldown()
    {
        if (DATA_GAMESAVE.ContainsKey("versusCooldown") && !DATA_GAMESAVE.ContainsKey("versusCooldownFixed"))
        {
            DATA_GAMESAVE["versusCooldownFixed"] = DateTime.Today.Ticks;
            DATA_GAMESAVE.Remove("versusCooldown");
        }
    }

    public void Fix5Heroes()
    {
        if (DATA_GAMESAVE["teamHeroes"].Count == 6)
        {
            DATA_GAMESAVE["teamHeroes"].RemoveAt(5);
            DATA_GAMESAVE["teamHealth"].RemoveAt(5);
            DATA_GAMESAVE["teamRevived"].RemoveAt(5);
        }
    }

    public void FixAccountExp()
    {
        if (DATA_GAMESAVE["accountExp"].ToFloat() > 0)
        {
            return;
        }
        float totalExp = 0;
        for (int i = 0; i < DATA_GAMESAVE["bosses"].Count; i++)
        {
            totalExp += DATA_GAMESAVE["bosses"][i]["exp"].ToFloat();
        }
        DATA_GAMESAVE["accountExp"] = totalExp;
    }

	public void FixEmblem()
	{
        if (DATA_GAMESAVE.ContainsKey("isEmblemFixed") && DATA_GAMESAVE["isEmblemFixed"].ToBool())
        {
            return;
        }

        for (int i = 1; i < DATA_GAMESAVE["equipped"]["emblems"].Count; i++)
        {
            if (DATA_GAMESAVE["equipped"]["emblems"][i].ToInt() == 1)
            {
                DATA_GAMESAVE["equipped"]["emblems"][i] = 0;
            }
        }

        DATA_GAMESAVE["isEmblemFixed"] = true;
	}

    public void FixGreenArrow()
    {
        if (DATA_GAMESAVE["bosses"].ContainsKey("Green Arrow"))
        {
            for (int i = 0; i < DATA_GAMESAVE["bosses"]["Green Arrow"].Count; i++)
            {
                string key = DATA_GAMESAVE["bosses"]["Green Arrow"].GetKeyByIndex(i);
                if (DATA_GAMESAVE["bosses"]["GreenArrow"].ContainsKey(key))
                {
                    JsonData value = DATA_GAMESAVE["bosses"]["Green Arrow"][key];
                    if (value.IsString)
                    {
                        DATA_GAMESAVE["bosses"]["GreenArrow"][key] = value.ToString();
                    }
                    else if (value.IsInt || value.IsLong || value.IsDouble)
                    {
                        DATA_GAMESAVE["bosses"]["GreenArrow"][key] = value.ToFloat();
                    }
                    else if (value.IsBoolean)
                    {
                        DATA_GAMESAVE["bosses"]["GreenArrow"][key] = value.ToBool();
                    }
                }
            }
            DATA_GAMESAVE["bosses"].Remove("Green Arrow");
        }
    }

    public void InitCurrencyTypeIcons()
    {
        currencyTypeIcons = new Dictionary<string, Sprite>();
        string[] types = System.Enum.GetNames(typeof(CurrencyType));
        for (int i = 0; i < types.Length; i++)
        {
            currencyTypeIcons.Add(types[i], Resources.Load<Sprite>(iconPath_item + types[i]));
        }
    }

    public void InitItemIcons()
    {
        itemIcons = new Dictionary<string, Sprite>();
        for (int i = 0; i < mergedInventoryConfig.Count; i++)
        {
            string itemId = mergedInventoryConfig.GetKeyByIndex(i);
            itemIcons.Add(itemId, Resources.Load<Sprite>(iconPath_item + itemId));
        }
        for (int i = 0; i < baseHeroIds.Length; i++)
        {
            itemIcons.Add(baseHeroIds[i], GetHeroSprite(baseHeroIds[i], HeroSprite.CubePortrait));
        }
        string[] types = System.Enum.GetNames(typeof(CurrencyType));
        for (int i = 0; i < types.Length; i++)
        {
            itemIcons.Add(types[i], Resources.Load<Sprite>(iconPath_item + types[i]));
        }
    }

    public void LoadAll()
    {
        LOADED_ALL = false;
        CONFIG_GALAXY = LoadConfig("Galaxy");
        CONFIG_TOOLTIP = LoadConfig("Tooltips");
        CONFIG_HELP = LoadConfig("Help");
        CONFIG_ACHIEVEMENTS = LoadConfig("Achievements");

        CONFIG_Equips = LoadConfig("Equips");
        CONFIG_Game = LoadConfig("Game");
        CONFIG_Tips = LoadConfig("Tips");
        hitReduceShieldCD = CONFIG_Game["hitReduceShieldCD"].ToArrayFloat();
        minLoadTime = CONFIG_Tips["config"]["minLoadTime"].ToFloat();
        planetBonus_Ice_Cold = CONFIG_Game["planetBonus_Ice_Cold"].ToFloat();
        planetBonus_Blood_Vampire = CONFIG_Game["planetBonus_Blood_Vampire"].ToFloat();
        planetBonus_Toxic_DoT = CONFIG_Game["planetBonus_Toxic_DoT"].ToFloat();
        planetBonus_Dark_Backtrack = CONFIG_Game["planetBonus_Dark_Backtrack"].ToFloat();
        planetBonus_Fire_Burned = CONFIG_Game["planetBonus_Fire_Burned"].ToFloat();
        staminaPerSec = 0.01f / (CONFIG_Game["minutesPerStamina"].ToFloat() * 60f);
        staminaCostInit = CONFIG_Game["staminaCostInit"].ToFloat();
        staminaCostPerSlot = CONFIG_Game["staminaCostPerSlot"].ToFloat();
        classOppositionBonus = CONFIG_Game["classOppositionBonus"].ToFloat();
        focusManaRegenMult = CONFIG_Game["focusManaRegenMult"].ToFloat();
        videoReduceUpgradingTime = CONFIG_Game["videoReduceUpgradingTime"].ToInt();
        upgradeSkipSecsPerDiamond = CONFIG_Game["upgradeSkipSecsPerDiamond"].ToInt();
        expForTeamMembers = CONFIG_Game["expForTeamMembers"].ToFloat();
        globalDamageMult = CONFIG_Game["globalDamageMult"].ToFloat();
        systemBossStrengthenRate = CONFIG_Game["systemBossStrengthenRate"].ToInt();
        maxArmorPRdif = CONFIG_Game["maxArmorPRdif"].ToInt();
        maxEPRdif_add = CONFIG_Game["maxEPRdif_add"].ToFloat();
        maxEPRdif_mul = CONFIG_Game["maxEPRdif_mul"].ToFloat();
        armorInitFactor = CONFIG_Game["armorInitFactor"].ToFloat();
        armorTensIncr = CONFIG_Game["armorTensIncr"].ToFloat();
        jumpOnKnockedDownBonus = CONFIG_Game["jumpOnKnockedDownBonus"].ToFloat();
        prDiffResistFactor = CONFIG_Game["prDiffResistFactor"].ToFloat();

        upgradingTimeIncr = CONFIG_Game["upgradingTimeIncr"].ToFloat();

        systemBossOnlyPRdif = CONFIG_Game["systemBossOnlyPRdif"].ToBool();

        darkBacktrackRate = CONFIG_Game["darkBacktrackRate"].ToFloat();
        toxicSpellBonus = CONFIG_Game["toxicSpellBonus"].ToFloat();

        enemyOnlyPRdif = CONFIG_Game["enemyOnlyPRdif"].ToBool();

        expDifRate = CONFIG_Game["expDifRate"].ToFloat();
        firstTimeWinSystemBossBonus = CONFIG_Game["reward"]["systemBossBonus"].ToInt();

        videoExpBonus = CONFIG_Game["videoExpBonus"].ToFloat();
        videoGoldBonus = CONFIG_Game["videoGoldBonus"].ToFloat();
        videoFragBonus = CONFIG_Game["videoFragBonus"].ToFloat();

        //USE UPGRADE INFO
        upgradePriceBase = CONFIG_Game["upgradePriceBase"].ToFloat();
        upgradePriceRate = CONFIG_Game["upgradePriceRate"].ToFloat();

        upgradeRepPerGold = CONFIG_Game["upgradeRepPerGold"].ToFloat();
        rewardRepPerGold = CONFIG_Game["rewardRepPerGold"].ToFloat();

        rewardGalaxyMinGold = CONFIG_Game["rewardGalaxyMinGold"].ToInt();
        rewardGalaxyMaxGold = CONFIG_Game["rewardGalaxyMaxGold"].ToInt();

        CONFIG_VideoGift = LoadConfig("VideoGift");

        CONFIG_Tutorials = LoadConfig("Tutorial");
        CONFIG_TutorialsGUI = LoadConfig("TutorialGUI");

        CONFIG_Upgrades = LoadConfig("Upgrades");
        CONFIG_IAP = LoadConfig("IAP");

        CONFIG_GachaComponent = LoadConfig("GachaComponent");
        CONFIG_DailyQuest = LoadConfig("DailyQuest");
        CONFIG_DailyReward = LoadConfig("DailyReward");
        CONFIG_AI = LoadConfig("AI");

        CONFIG_CHARACTERS = LoadConfig("Characters");
        CONFIG_SKILLS = LoadConfig("Skills");
        DATA_GAMESAVE = LoadData("GameSave", false);
        DailyRefresh();
        startVersion = DATA_GAMESAVE["startVersion"].ToString();
        CheckGameEvents();

        maxAIPowerRating = GetMaxPowerRating();
        Debug.Log("MAX POWER RATING: " + maxAIPowerRating);

        ValidateTuts();

        #region ADS

        if (!DATA_GAMESAVE.ContainsKey("isAdsEnabled"))
        {
            DATA_GAMESAVE["isAdsEnabled"] = true;
        }
        isAdsEnabled = DATA_GAMESAVE["isAdsEnabled"].ToBool();

        #endregion

        #region X ANALOG

        bloodVampireRate = CONFIG_Game["bloodVampireRate"].ToFloat();
        bloodVampireChance = CONFIG_Game["bloodVampireChance"].ToFloat();

        if (!string.IsNullOrEmpty(DATA_GAMESAVE["character"].ToString()))
        {
            charId = DATA_GAMESAVE["character"].ToString();
            ConvertToMultiChars();
        }

        if (!DATA_GAMESAVE.ContainsKey("playerId") || string.IsNullOrEmpty(DATA_GAMESAVE["playerId"].ToString()))
        {
            startVersion = Application.version;
            DATA_GAMESAVE["startVersion"] = startVersion;
            DATA_GAMESAVE["playerId"] = playerId = Guid.NewGuid().ToString();
            AnalyticManager.Instance.ReportEvent("NewPlayer", DATA_GAMESAVE["playerId"].ToString());
        }
        else
        {
            playerId = DATA_GAMESAVE["playerId"].ToString();
        }

        if (DATA_GAMESAVE.ContainsKey("achievements"))
        {
            achievementsData = DATA_GAMESAVE["achievements"];
        }
        else
        {
            BuildAchievements();
        }
        #endregion

        ConvertToV20();
        FixSettings();
        FixGreenArrow();
        FixEmblem();
        FixAccountExp();
        Fix5Heroes();
        FixVersusCooldown();
        FixPlanetLock();
        Init_mergedInventoryConfig();
        storeCategoryIds = Enum.GetNames(typeof(StoreCategory));
        Init_categorizedInventoryConfig();
        InitCurrencyTypeIcons();
        InitItemIcons();
        Init_inventorySaveData();

        InitGalaxyData();

        InitPromoGroupConfig();

        dailyQuestsData = DATA_GAMESAVE["dailyQuests"];
        if (new DateTime(DATA_GAMESAVE["dailyQuestRandomTime"].ToLong()) < DateTime.Today)
        {
            RandomizeDailyQuests();
        }

        LoadSkillData();

        level_healthMultAdd = CONFIG_AI["StoryLevel"]["healthMultAdd"].ToFloat();
        level_manaMultAdd = CONFIG_AI["StoryLevel"]["manaMultAdd"].ToFloat();
        level_damageMultAdd = CONFIG_AI["StoryLevel"]["damageMultAdd"].ToFloat();

        burnUpgradeRate = CONFIG_Game["burnUpgradeRate"].ToFloat();
        spellUpgradeManaRate = CONFIG_Game["spellUpgradeManaRate"].ToFloat();

        ApplySettings();

        RefreshLoginDebug();

        if (isLoggedInDebug || Application.platform == RuntimePlatform.WindowsEditor)
        {
            Debug.Log("SAVE DATA " + name + ": " + DATA_GAMESAVE.ToFormatedJson());
        }

        BuildUpgradingList();
        LoadVersusCooldown();

        LOADED_ALL = true;

        OnApplicationFocus(true);

        SaveGame();
    }

    private void FixSettings()
    {
        if (!DATA_GAMESAVE.ContainsKey("settingFixed") || DATA_GAMESAVE["settingFixed"].ToString() != lastSettingFix)
        {
            DATA_GAMESAVE["settingFixed"] = lastSettingFix;
            SETTING_HD = false;
            SetHD(false);
            SaveGame();
        }
    }

    private void ValidateTuts()
    {
        JsonData data = DATA_GAMESAVE["tutorial"];
        for (int i = 1; i < CONFIG_Tutorials.Count; i++)
        {
            string tutId = CONFIG_Tutorials.GetKeyByIndex(i);
            if (!data.ContainsKey(tutId))
            {
                data[tutId] = new JsonData();
                data[tutId]["isDone"] = false;
            }
        }
    }

    private void FixPlanetLock()
    {
        if (DATA_GAMESAVE.ContainsKey("planetLockFixed20180203"))
        {
            return;
        }

        DATA_GAMESAVE["planetLockFixed20180203"] = true;

        for (int i = 0; i < DATA_GAMESAVE["galaxy"].Count; i++)
        {
            JsonData sysData = DATA_GAMESAVE["galaxy"][i];
            if (sysData["isUnlocked"].ToBool())
            {
                for (int j = sysData["planets"].Count - 1; j > 0; j--)
                {
                    if (sysData["planets"][j]["bossKills"].ToInt() > 0)
                    {
                        Debug.Log(sysData["planets"].GetKeyByIndex(j) + " boss killed > unlock next planet");
                        sysData["planets"][j-1]["isUnlocked"] = true;
                    }
                }
            }
        }

        string currPlanet = DATA_GAMESAVE["currentPlanet"].ToString();
        string currSys = DATA_GAMESAVE["currentStarSystem"].ToString();
        if (!string.IsNullOrEmpty(currPlanet) && !DATA_GAMESAVE["galaxy"][currSys]["planets"][currPlanet]["isUnlocked"].ToBool())
        {
            LeaveCurrentPlanet();
        }
    }

#region UPGRADE RATIONS
    public static int GetOwnedHeroesCount()
    {
        int ownedCount = 0;
        for (int i = 0; i < DATA_GAMESAVE["bosses"].Count; i++)
        {
            if (DATA_GAMESAVE["bosses"][i]["unlocked"].ToBool())
            {
                ownedCount++;
            }
        }
        return ownedCount;
    }
#endregion

    public static void ShareExp(float amount, string ownerId, bool isGalaxy) {
        List<string> idsTeamUp = new List<string>();
        if (isGalaxy)
        {
            for (int i = 0; i < DATA_GAMESAVE["teamHeroes"].Count; i++)
            {
                string hId = DATA_GAMESAVE["teamHeroes"][i].ToString();
                if (!hId.In("Locked", "Empty", ownerId))
                {
                    DATA_GAMESAVE["bosses"][hId]["exp"] = DATA_GAMESAVE["bosses"][hId]["exp"].ToFloat() + amount * expForTeamMembers;
                    idsTeamUp.Add(hId);
                }
            }
        }
    }

#region DEBUG USE
    public static void RefreshLoginDebug()
    {
        isLoggedInDebug = DATA_GAMESAVE.ContainsKey("debugLogin") && DATA_GAMESAVE["debugLogin"].ToInt() >= 0;
        if (isLoggedInDebug)
        {
            debugLoginId = DATA_GAMESAVE["debugLogin"].ToInt();
        }
    }
#endregion

    private void ConvertToV20() 
    {
        if (!DATA_GAMESAVE.ContainsKey("isV20"))
        {
            if (DATA_GAMESAVE["timePlayed"].ToFloat() > 0)
            {
                float refundedGolds = GetTotalGoldUpgraded();
                Debug.Log("REFUND GOLD " + refundedGolds);
                DATA_GAMESAVE["gold"] = DATA_GAMESAVE["gold"].ToFloat() + refundedGolds;
                ResetUpgrades();
                DATA_GAMESAVE["isAnalog"] = true;

                isQueuedV20Message = true;
            }

            DATA_GAMESAVE["isV20"] = true;
            SaveGame();
        }
    }

    public static void SetBGM(bool isOn)
    {
        AudioManager.instance.mixerGroupBGM.audioMixer.SetFloat("BGM_Volume", isOn ? 0 : -80);
    }

    public static void SetSFX(bool isOn)
    {
        AudioManager.instance.mixerGroupSFX.audioMixer.SetFloat("SFX_Volume", isOn ? 0 : -80);
    }

    public static void SetHD(bool isOn)
    {
        maxScreenHeight = isOn ? nativeResolution.height : 720;

        float rate = (float)Screen.currentResolution.width / Screen.currentResolution.height;
        if (Screen.currentResolution.height > maxScreenHeight || isOn && Screen.currentResolution.height < maxScreenHeight)
        {
            Screen.SetResolution(Mathf.RoundToInt(rate * maxScreenHeight), maxScreenHeight, true);
        }
        SETTING_Distortion = isOn;
        SaveGame();
    }

    public static void RefreshSettings()
    {
        SetBGM(SETTING_BGM);
        SetSFX(SETTING_SFX);
    }

    public void ApplySettings()
    {
        Application.targetFrameRate = SETTING_Lockfps ? 35 : 50;
    }

    public static void LoadSkillData()
    {
        JsonData smallSkillsData = CONFIG_SKILLS["small"];
        CONFIG_SmallSkillData = new Dictionary<string, SkillData>();
        for (int i = 0; i < smallSkillsData.Count; i++)
        {
            CONFIG_SmallSkillData.Add(smallSkillsData.GetKeyByIndex(i), SkillData.FromJson(smallSkillsData[i]));
        }
    }

    public static JsonData LoadData(string name, bool ignorePrefix = false)
    {
        string playerPrefsString = ConfigManager.GetPlayerPrefsString(name, ignorePrefix);
        Debug.Log("LOAD DATA full: " + name + ": " + playerPrefsString);
        if (string.IsNullOrEmpty(playerPrefsString))
        {
            JsonData refData = ConfigManager.LoadConfig(name);
            ConfigManager.SaveData(name, refData);
            return refData;
        }
        else
        {
            if (playerPrefsString.Contains("\"versusCooldown\":\"dmgBooster\""))
            {
                playerPrefsString = playerPrefsString.Replace("\"versusCooldown\":\"dmgBooster\"", "\"versusCooldown\":{},\"dmgBooster\"");
            }
            JsonData jsonData = JsonMapper.ToObject(playerPrefsString);

            return ValidateData(jsonData, name);
        }
    }

    public static JsonData ValidateData(JsonData data, string name)
    {
        return ValidateDataRecusive(data, LoadConfig(name));
    }

    public static JsonData ValidateDataRecusive(JsonData targetData, JsonData refData)
    {
        for (int i = 0; i < refData.Count; i++)
        {
            string key = refData.GetKeyByIndex(i);
            if (!targetData.ContainsKey(key))
            {
                targetData[key] = refData[key].CloneData();
            }
            else if (targetData[key] == null)
            {
                targetData[key] = new JsonData();
            }
            else
            {
                if (targetData[key].IsObject)
                {
                    targetData[key] = ValidateDataRecusive(targetData[key], refData[key]);
                }
            }
        }
        return targetData;
    }

    public static bool IsPlayerPrefsHasKey(string name, bool ignorePrefix = false)
    {
        return PlayerPrefs.HasKey((ignorePrefix ? "" : betaPrefix) + name);
    }

    public static string GetPlayerPrefsString(string name, bool ignorePrefix = false)
    {
        return PlayerPrefs.GetString((ignorePrefix ? "" : betaPrefix) + name);
    }

    public static void SetPlayerPrefsString(string name, string data, bool isSave = true, bool ignorePrefix = false)
    {
        PlayerPrefs.SetString((ignorePrefix ? "" : betaPrefix) + name, data);
        if (isSave) PlayerPrefs.Save();
    }

    public static float GetPlayerPrefsFloat(string name, bool ignorePrefix = false)
    {
        return PlayerPrefs.GetFloat((ignorePrefix ? "" : betaPrefix) + name);
    }

    public static void SetPlayerPrefsFloat(string name, float data, bool isSave = true, bool ignorePrefix = false)
    {
        PlayerPrefs.SetFloat((ignorePrefix ? "" : betaPrefix) + name, data);
        if (isSave) PlayerPrefs.Save();
    }

    public static int GetPlayerPrefsInt(string name, bool ignorePrefix = false)
    {
        return PlayerPrefs.GetInt((ignorePrefix ? "" : betaPrefix) + name);
    }

    public static void SetPlayerPrefsInt(string name, int data, bool isSave = true, bool ignorePrefix = false)
    {
        PlayerPrefs.SetInt((ignorePrefix ? "" : betaPrefix) + name, data);
        if (isSave) PlayerPrefs.Save();
    }

    public static void SaveData(string name, JsonData data)
    {
        // Written through a writer: JsonData.ToJson() keeps the text of its first call, so it would
        // miss every later change made inside nested objects.
        JsonWriter writer = new JsonWriter();
        data.ToJson(writer);
        SetPlayerPrefsString(name, writer.ToString());
    }

    public static JsonData LoadConfig(string name)
    {
        return JsonMapper.ToObject(ReadFile("Configs/" + name));
    }

    public static string ReadFile(string path)
    {
        return Resources.Load(path).ToString();
    }

	public static void SaveGame()
	{
		Debug.Log ("SAVING GAME");
		SaveData ("GameSave", DATA_GAMESAVE);
	}

	public static void AddCurrency(CurrencyType currencyType, float amount, bool save = true)
	{
        Debug.Log("ADD CURRENCY " + currencyType + " " + amount);
        int intAmount = Mathf.RoundToInt(amount);
        string curr = currencyType.ToString();
        int newVal = DATA_GAMESAVE[curr].ToInt() + intAmount;
        if (newVal < 0)
        {
            newVal = 0;
        }
        DATA_GAMESAVE[curr] = newVal;

        if (intAmount > 0)
        {
            UpdateDailyQuests_GainItem(curr, intAmount);
            if (currencyType == CurrencyType.gold)
            {
                AddGoldGained(amount);
            }
        }
        else if (intAmount < 0)
        {
            UpdateDailyQuests_UseItem(curr, -intAmount);
        }

        if (save)
        {
            SaveGame();
        }
    }

	public static float GetPRDifBonus(int level)
	{
        float factor = armorInitFactor + armorTensIncr * (level / 10);
        return factor * level / (1 + factor * level);
	}

    public static float GetUpgradeAmount(string id, int level)
    {
        float amount = 0;

        if (id.In("Armor", "Resist"))
        {
            float factor = armorInitFactor + armorTensIncr * (level / 10);
            amount = Mathf.Round(1000f * factor * level / (1 + factor * level)) / 1000f;
        }
        else
        {
            float incrPercent = CONFIG_Upgrades[id]["incr"][level/10].ToFloat();

            switch (id)
            {
                case "Health":
                case "Mana":
                    amount = incrPercent * level;
                    break;
                case "Melee":
                case "Spell":
                    amount = Mathf.Round(1000f * incrPercent * level / 100f) / 1000f;
                    break;
            }
        }
        return amount;
    }

	public static float GetCurrentUpgradeAmount(string id, string charId)
	{
		if (string.IsNullOrEmpty(charId))
		{
			return 0;
		}
		return GetUpgradeAmount (id, DATA_GAMESAVE ["bosses"][charId]["upgrades"][id].ToInt ());
	}

	public static int AddEmblem(string emblemId, int level)
	{
		int ret = 0;
		if (DATA_GAMESAVE["equipped"]["emblems"].ContainsKey(emblemId))
		{
			int exisLv = DATA_GAMESAVE["equipped"]["emblems"][emblemId].ToInt();
			if (exisLv < level && exisLv < maxEmblemLevel)
			{
                DATA_GAMESAVE["equipped"]["emblems"][emblemId] = level;
				ret = 0;
			}
			else //dup
			{
				ret = level * CONFIG_Game["emblemDupGold"].ToInt();
			}
		}
		else//new
		{
            DATA_GAMESAVE["equipped"]["emblems"][emblemId] = level;
			ret = 0;
		}

		UpdateAchievement(Achievement.achievementEmblemsCollector);

		return ret;
	}

    /* Story Mode */
	public static float GetStoryLevel()
	{
		return maxStageLevel - DATA_GAMESAVE ["story"] ["stage"].ToInt () + 1;
	}

	public static float GetStoryScore()
	{
		float returnValue = 0;
		for (int i = 0; i < DATA_GAMESAVE ["story"] ["score"].Count; i++)
		{
			returnValue += DATA_GAMESAVE ["story"] ["score"] [i].ToInt ();
		}
		return returnValue;
	}
#region POWER RATING
    [Obsolete("This method has been deprecated. Use HeroStats.powerRating instead.")]
    public static int GetPowerRating(string cId = null)
	{
		float ret = 0;
		return (int)ret;
	}

    public static int GetPowerRatingOmni(string cId, int hLevel, int health, int mana, int armor, int resist, int melee, int spell)
    {
        float ret = 0;
        if (!string.IsNullOrEmpty(cId))
        {
            float hp = GetTotalUpgradeAmountOmni(cId, "Health", health, hLevel) * statWeight["Health"];
            float mp = GetTotalUpgradeAmountOmni(cId, "Mana", mana, hLevel) * statWeight["Mana"];
            float arm = GetTotalUpgradeAmountOmni(cId, "Armor", armor, hLevel) * statWeight["Armor"];
            float res = GetTotalUpgradeAmountOmni(cId, "Resist", resist, hLevel) * statWeight["Resist"];
            float mlee = GetTotalUpgradeAmountOmni(cId, "Melee", melee, hLevel) * statWeight["Melee"];
            float spel = GetTotalUpgradeAmountOmni(cId, "Spell", spell, hLevel) * statWeight["Spell"];
            ret = ROUNDUP_POWERRATING_ADD + powerRatingStatRate * ((hp + mp + arm + res + mlee + spel) / 6);
        }
        return (int)ret;
    }

    public static int GetPowerRatingFromStats(string heroId, Dictionary<HeroStatId, float> stats)
    {
        if (stats == null || stats.Count == 0)
        {
            return 0;
        }
        int ret = 0;
        float weightedSum = 0;
        int matchedStats = 0;
        foreach (var item in statWeight)
        {
            HeroStatId sId = (HeroStatId)System.Enum.Parse(typeof(HeroStatId), item.Key);
            if (stats.ContainsKey(sId))
            {
                weightedSum += stats[sId] * item.Value;
                matchedStats++;
            }
        }
        if (matchedStats > 0)
        {
            ret = Mathf.RoundToInt(weightedSum / statWeight.Count);
        }
        return ret;
    }

    public static int GetAddedPowerRating(string statId, float amount)
    {
        return Mathf.RoundToInt(statWeight[statId] * amount / 6);
    }

    public static int GetPowerRatingAi(string cId, int upgradeLevel, int heroLevel)
	{
        return GetPowerRatingOmni(cId, heroLevel, upgradeLevel, upgradeLevel, upgradeLevel, upgradeLevel, upgradeLevel, upgradeLevel);
	}
#endregion

	public static float GetNetWorth()
	{
		return GoldGained;
	}

	public static int GoldGained
	{
		get
		{
			if (!IsPlayerPrefsHasKey("goldGained", true))
			{
				SetPlayerPrefsInt("goldGained", 0, true, true);
			}
			return GetPlayerPrefsInt("goldGained", true);
		}
		set
		{
			SetPlayerPrefsInt("goldGained", value, true, true);
            UpdateAchievement(Achievement.achievementGoldMiner);
		}
	}

	public static void AddGoldGained(float amount)
	{
		GoldGained += (int)amount;
	}

	public static TimeSpan GetVersusCooldown(string heroId)
	{
		TimeSpan ret;
		ret = new TimeSpan ();
		if (versusCooldown != null && versusCooldown.ContainsKey(heroId))
		{
			if (versusCooldown[heroId] > DateTime.Now)
			{
				ret = versusCooldown [heroId] - DateTime.Now;
			}
			else
			{
				versusCooldown.Remove(heroId);
			}
		}
		return ret;
	}

	public static void LoadVersusCooldown()
	{
        if (!BufferManager.useVersusCooldown)
        {
            return;
        }
		if (versusCooldown == null && DATA_GAMESAVE.ContainsKey ("versusCooldown") && DATA_GAMESAVE ["versusCooldown"].Count > 0)
		{
			versusCooldown = new Dictionary<string, DateTime> ();
			for (int i = 0; i < DATA_GAMESAVE ["versusCooldown"].Count; i++)
			{
				DateTime end = new DateTime (DATA_GAMESAVE ["versusCooldown"] [i].ToLong ());
				if (end > DateTime.Now)
				{
					versusCooldown.Add (DATA_GAMESAVE ["versusCooldown"].GetKeyByIndex (i), new DateTime (DATA_GAMESAVE ["versusCooldown"] [i].ToLong ()));
				}
			}
		}
	}

	public static void SaveVersusCooldown(bool save = true)
	{
        if (!BufferManager.useVersusCooldown)
        {
            return;
        }
        JsonData jsonData = new JsonData ();
		foreach (KeyValuePair<string, DateTime> item in versusCooldown)
		{
			jsonData [item.Key] = item.Value.Ticks;
		}
		if (versusCooldown.Count > 0)
		{
			DATA_GAMESAVE ["versusCooldown"] = jsonData;
		}
		else if (DATA_GAMESAVE.ContainsKey ("versusCooldown"))
		{
			DATA_GAMESAVE.Remove ("versusCooldown");
		}
		if (save)
		{
			SaveGame ();
		}
	}

	void OnApplicationQuit()
	{
        Debug.Log("ON APP QUIT");
		if (versusCooldown != null)
		{
			SaveVersusCooldown(false);
		}
        else if (DATA_GAMESAVE.ContainsKey("versusCooldown"))
        {
            DATA_GAMESAVE.Remove("versusCooldown");
        }
		DATA_GAMESAVE ["timePlayed"] = DATA_GAMESAVE ["timePlayed"].ToFloat() + Time.time;
		DATA_GAMESAVE ["lastGameRunningTime"] = DateTime.Now.Ticks;
        SaveUpgrading();
		SaveGame();
    }

    void OnApplicationFocus(bool focus)
    {
		if (GameManager.instance == null)
		{
	        if (focus)
	        {
	            if (DATA_GAMESAVE.ContainsKey("lastGameRunningTime") && DATA_GAMESAVE ["lastGameRunningTime"].ToLong() > 0)
	            {
					TimeSpan dif = DateTime.Now - new DateTime(DATA_GAMESAVE["lastGameRunningTime"].ToLong());
					for (int i = 0; i < DATA_GAMESAVE["bosses"].Count; i++)
					{
						if (DATA_GAMESAVE["bosses"][i]["stamina"].ToFloat() < 1f)
						{
							DATA_GAMESAVE["bosses"][i]["stamina"] = Mathf.Clamp(
								DATA_GAMESAVE["bosses"][i]["stamina"].ToFloat() + (float)dif.TotalSeconds * staminaPerSec, 0f, 1f);
						}
					}
					DATA_GAMESAVE["lastGameRunningTime"] = 0;
	            }
	        }
	        else
	        {
				DATA_GAMESAVE["lastGameRunningTime"] = DateTime.Now.Ticks;
				SaveGame();
	        }
		}
    }

    void OnDisable()
    {
        SaveGame();
    }

    void OnEnable()
    {
    }

    public static Dictionary<string, int> GetEmblemStats(string emblemId)
	{
		Dictionary<string, int> ret = new Dictionary<string, int>();
		for (int i = 0; i < CONFIG_Equips["emblem"][emblemId]["stats"].Count; i++)
		{
			int value = CONFIG_Equips["emblem"][emblemId]["stats"][i].ToInt();
			if (value > 0)
			{
				ret.Add(CONFIG_Equips["emblem"][emblemId]["stats"].GetKeyByIndex(i), value);
			}
		}
		return ret;
	}

	public static int GetHeroLevel(string heroId)
	{
		return DATA_GAMESAVE["bosses"][heroId]["level"].ToInt();
	}

	public static void RankUp(string heroId)
	{
        DATA_GAMESAVE["bosses"][heroId]["level"] = DATA_GAMESAVE["bosses"][heroId]["level"].ToInt() + 1;
    }

	public static float GetHeroLevelByExp(string heroId)
	{
		return GetHeroLevelByExp(DATA_GAMESAVE["bosses"][heroId]["exp"].ToFloat());
	}

	public static float GetHeroLevelByExp(float heroExp)
	{
		float heroLevel = 0;
		for (int i = CONFIG_Game["expLevels"].Count - 1; i >= 0; i--)
		{
			float lvExp = CONFIG_Game["expLevels"][i].ToFloat();
			if (lvExp <= heroExp)
			{
				if (i < CONFIG_Game["expLevels"].Count - 1)
				{
					float nextLevelExp = CONFIG_Game["expLevels"][i + 1].ToFloat() - lvExp;
					heroLevel = i + (heroExp - lvExp) / nextLevelExp;
				}
				else
				{
					heroLevel = i;
				}
				break;
			}
		}
		return heroLevel;
	}

	public static float GetTotalUpgradeAmount(string heroId, string statId, int level)
	{
		int heroLevel = GetHeroLevel(heroId);
		return GetTotalUpgradeAmountOmni(heroId, statId, level, heroLevel);
	}

    public static float GetHeroStatBonus(string heroId, HeroStatId statId)
    {
        return CONFIG_CHARACTERS[heroId][statId.ToString().ToLower() + "Bonus"].ToFloat();
    }

    public static HeroClass GetHeroClass(string heroId)
    {
        return (HeroClass)System.Enum.Parse(typeof(HeroClass), heroClasses[CONFIG_CHARACTERS[heroId]["type"].ToInt()]);
    }

    public static string GetHeroClassName(string heroId)
    {
        return heroClasses[CONFIG_CHARACTERS[heroId]["type"].ToInt()];
    }

    public static float GetBaseStat(string heroId, HeroStatId statId)
    {
        string sr = statId.ToString();
        float res = 0;
        if (statId == HeroStatId.Health || statId == HeroStatId.Mana)
        {
            res = CONFIG_Game["base" + sr].ToFloat();
        }
        else if (CONFIG_CHARACTERS[heroId].ContainsKey(sr))
        {
            res = CONFIG_CHARACTERS[heroId][sr].ToFloat();
        }
        return res;
    }

    public static float GetTotalUpgradeAmountOmni(string heroId, string statId, int level, int heroLevel)
	{
		float returnValue = 0;
        float heroBonus = 1;
		switch (statId)
		{
		case "Health":
		case "Mana":
			returnValue = CONFIG_Game ["base"+statId].ToFloat();
            break;
		}
        heroBonus = CONFIG_CHARACTERS[heroId][statId.ToLower() + "Bonus"].ToFloat();
        if (statId.In("Armor", "Resist"))
        {
            return (returnValue + GetUpgradeAmount(statId, level)) * heroBonus;
        }
        else
        {
            return (returnValue + GetUpgradeAmount(statId, level) + GetUpgradeAmount(statId, 10 * heroLevel)) * heroBonus;
        }
    }

    public static float GetAddedUpgradeAmount(string heroId, string statId, int level)
	{
        int mtp = 1;
        int rd = 1;
        if (statId == "Armor" || statId == "Resist")
        {
            mtp = 1000;
            rd = 10;
        }
        else if (statId == "Melee" || statId == "Spell")
        {
            mtp = 100;
        }
        float fr = Mathf.RoundToInt(GetTotalUpgradeAmount(heroId, statId, level) * mtp);
        float to = Mathf.RoundToInt(GetTotalUpgradeAmount(heroId, statId, level + 1) * mtp);
        return (to - fr) / rd;
	}

	public static bool UnlockHero(string heroId)
	{
		bool unlockNow = !DATA_GAMESAVE ["bosses"][heroId]["unlocked"].ToBool ();
		if (unlockNow)
		{
            DATA_GAMESAVE["bosses"][heroId]["unlocked"] = true;
            DATA_GAMESAVE["newHeroUnlock"].Add(heroId);
            if (DATA_GAMESAVE["teamHeroes"][0].ToString() == "Empty" 
                && DATA_GAMESAVE["teamHeroes"][1].ToString() == "Locked")
            {//add first heroes to team 1,1 if not
                DATA_GAMESAVE["teamHeroes"][0] = heroId;
            }
            if (string.IsNullOrEmpty(DATA_GAMESAVE["character"].ToString()))
            {
                DATA_GAMESAVE["character"] = heroId;
            }

			Debug.Log ("UNLOCK NEW HERO: " + heroId);

            UpdateAchievement(Achievement.achievementCommander);
            UpdateAchievement(Achievement.achievementClassCollect, CONFIG_CHARACTERS[heroId]["type"].ToInt());
            UpdateAchievement(Achievement.achievementClassCollectAll);

            SaveGame ();
			return true;
		}
		return false;
	}

    public static string GetClassString()
	{
		string returnValue = string.Empty;
		int i;
		for (i = 0; i < classOrder.Count; i++)
		{
			returnValue += "<color=#" + CONFIG_Game ["classColors"] [classOrder[i]].ToString() + ">" + heroClasses [classOrder [i]] + "</color> > ";
		}
		returnValue += "<color=#" + CONFIG_Game ["classColors"] [classOrder[0]].ToString() + ">" + heroClasses [classOrder [0]] + "</color>";
		return returnValue;
	}
    #region DEBUGING ONLY

    public static void DebugUnlockHeroes()
    {
        for (int i = 0; i < DATA_GAMESAVE["bosses"].Count; i++)
        {
            UnlockHero(DATA_GAMESAVE["bosses"].GetKeyByIndex(i));
            DATA_GAMESAVE["bosses"][i]["isPlayed"] = true;
            if (DATA_GAMESAVE["bosses"][i]["defeatedTimes"].ToInt() == 0)
            {
                DATA_GAMESAVE["bosses"][i]["defeatedTimes"] = 1;
            }
            DATA_GAMESAVE["bosses"][i]["isTransUnlocked"] = true;
            DATA_GAMESAVE["bosses"][i]["isSonicBlastUnlocked"] = true;
            for (int j = 0; j < DATA_GAMESAVE["bosses"][i]["unlockSkill"].Count; j++)
            {
                DATA_GAMESAVE["bosses"][i]["unlockSkill"][j] = true;
            }
        }
    }

    public static void DebugUnlockStarSystems()
    {
        for (int i = 0; i < DATA_GAMESAVE["galaxy"].Count; i++)
        {
            DATA_GAMESAVE["galaxy"][i]["isUnlocked"] = true;
        }
    }

    public static void DebugUnlockHeroSlots()
    {
        for (int i = 0; i < DATA_GAMESAVE["teamHeroes"].Count; i++)
        {
            if (DATA_GAMESAVE["teamHeroes"][i].ToString() == "Locked")
            {
                DATA_GAMESAVE["teamHeroes"][i] = "Empty";
            }
        }
    }

    public static void DebugSetHeroesMaxLevel()
    {
        for (int i = 0; i < DATA_GAMESAVE["bosses"].Count; i++)
        {
            string heroId = DATA_GAMESAVE["bosses"].GetKeyByIndex(i);
            AddExp(heroId, CONFIG_Game["expLevels"][CONFIG_Game["expLevels"].Count-1].ToFloat());
            for (int j = 0; j < DATA_GAMESAVE["bosses"][i]["upgrades"].Count; j++)
            {
                ApplyUpgrade(heroId, DATA_GAMESAVE["bosses"][i]["upgrades"].GetKeyByIndex(j), maxUpgradeLevel);
            }
        }
    }

    public static void DebugAddHeroesExp()
    {
        for (int i = 0; i < DATA_GAMESAVE["bosses"].Count; i++)
        {
            AddExp(DATA_GAMESAVE["bosses"].GetKeyByIndex(i), 10000);
        }
    }

    public static void DebugAddResources()
    {//resource
        for (int i = 0; i < DATA_GAMESAVE["gacha"].Count; i++)
        {
            DATA_GAMESAVE["gacha"][i] = DATA_GAMESAVE["gacha"][i].ToInt() + 9999;
        }
        AddCurrency(CurrencyType.gold, 1000000, false);
        AddCurrency(CurrencyType.rep, 50000, false);
        versusCooldown = null;
    }

    public static void UnlockAll()
    {
        for (int i = 0; i < DATA_GAMESAVE["bosses"].Count; i++)
        {
            UnlockHero(DATA_GAMESAVE["bosses"].GetKeyByIndex(i));
            AddExp(DATA_GAMESAVE["bosses"].GetKeyByIndex(i), 2000);
            DATA_GAMESAVE["bosses"][i]["isTransUnlocked"] = true;
            DATA_GAMESAVE["bosses"][i]["isSonicBlastUnlocked"] = true;
            for (int j = 0; j < DATA_GAMESAVE["bosses"][i]["unlockSkill"].Count; j++)
            {
                DATA_GAMESAVE["bosses"][i]["unlockSkill"][j] = true;
            }
        }
        AddCurrency(CurrencyType.gold, 1000000, false);
        AddCurrency(CurrencyType.rep, 10000, false);
        SaveGame();
    }
#endregion

    #region LOGIN SYSTEM

    public static int DebugLogin(string id, string pwd)
	{
        int id2login = -1;
        for (int i = 0; i < debugIds.Length; i++)
        {
            if (debugIds[i].ToLower() == id.ToLower() && debugPwds[i] == pwd)
            {
                id2login = i;
                break;
            }
        }
        if (id2login >= 0)
        {
            debugLoginId = id2login;
        }
        return id2login;
    }

    public static float GetEHP(float baseHP, float upgradeResist, float bonusResist)
    {
        return baseHP * (1 / ((1 - upgradeResist) * (2 - bonusResist)));
    }

    public static float GetEDmg(float baseDmg, float upgradeAmp, float bonusAmp)
    {
        return baseDmg * (1 + upgradeAmp) * (bonusAmp);
    }

    #endregion

    public static void ResetAll()
    {
        versusCooldown = null;
        DATA_GAMESAVE = ConfigManager.LoadConfig("GameSave");
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }

	#region UPGRADE SYSTEM
	public static int GetUpgradingTimeAtLevel(int level)
	{
        return Mathf.RoundToInt(1.42424f * level * level + 1.23636f * level + 0.466667f) * 2;
	}

    public static void ApplyUpgrade(string charId, string statId, int addedLevels = 1)
    {
        int nextLevel = Mathf.Clamp(DATA_GAMESAVE["bosses"][charId]["upgrades"][statId].ToInt() + addedLevels, 0, maxUpgradeLevel);
        int statIndex = statIds.IndexOf(statId);
        DATA_GAMESAVE["bosses"][charId]["upgrades"][statId] = nextLevel;

        DebugManager.Log(">> ApplyUpgrade charId " + charId + " statId " + statId + " nextLevel " + nextLevel);

        UpdateAchievement(Achievement.achievementUpgradeHeroEntry);
        UpdateAchievement(Achievement.achievementUpgradeHeroAdvanced);
        UpdateAchievement(Achievement.achievementUpgradeHeroExpert);
        UpdateDailyQuests_UpgradeStat(statId, 1);
        AnalyticManager.Instance.ReportEvent("UPGR_" + statId + "_" + nextLevel, charId);
        SaveGame();
    }

    public static float GetClosestHeight(float currentY)
    {
        float minDif = Mathf.Abs(currentY - GameManager.height0);
        int curentR = 0;
        if (Mathf.Abs(currentY - GameManager.height1) < minDif)
        {
            minDif = Mathf.Abs(currentY - GameManager.height1);
            curentR = 1;
        }
        if (Mathf.Abs(currentY - GameManager.height2) < minDif)
        {
            curentR = 2;
        }
        return GameManager.heights[curentR];
    }

    #endregion

    #region DAILY QUEST
    public static void FinishDailyQuest(string questId)
    {
    }

    /// <summary>
    /// after each AP ends
    /// </summary>
    public static void UpdateDailyQuests_AP()
    {
        bool isPlayerWon = GameManager.instance.gameWinner == 0;
        JsonData result = new JsonData();
        result["playClass"] = GameManager.instance.char0.heroClass.ToString();
        result["winClass"] = isPlayerWon ? result["playClass"] : null;
        result["playHero"] = GameManager.instance.char0.name;
        result["winHero"] = isPlayerWon ? result["playHero"] : null;
        result["fightClass"] = GameManager.instance.char1.heroClass.ToString();
        result["defeatClass"] = isPlayerWon ? result["fightClass"] : null;
        result["fightHero"] = GameManager.instance.char1.name;
        result["defeatHero"] = isPlayerWon ? result["fightHero"] : null;
        result["healthPercLeft"] = Mathf.RoundToInt(100f * GameManager.instance.char0.health / GameManager.instance.char0.maxHealth);
        result["mode"] = GameManager.gameType.ToString();
        for (int i = 0; i < dailyQuestsData.Count; i++)
        {
            if (!dailyQuestsData[i]["isClaimed"].ToBool())
            {
                bool checkPass = true;
                for (int j = 0; j < dailyQuestsData[i]["vars"].Count; j++)
                {
                    string vName = dailyQuestsData[i]["vars"].GetKeyByIndex(j);
                    if (vName.In("dif", "times"))
                    {
                        continue;
                    }

                    int intVar = 0;
                    string stringVar = "any";
                    if (dailyQuestsData[i]["vars"][j].IsInt)
                    {
                        intVar = dailyQuestsData[i]["vars"][j].ToInt();
                    }
                    else
                    {
                        stringVar = dailyQuestsData[i]["vars"][j].ToString();
                    }

                    if (result.ContainsKey(vName) && result[vName] != null)
                    {
                        if (intVar == 0 && stringVar == "any")
                        {
                            continue;
                        }

                        if (vName == "healthPercLeft")
                        {
                            if (result[vName].ToInt() < intVar)
                            {
                                checkPass = false;
                            }
                        }
                        else if (dailyQuestsData[i]["vars"][j].IsInt)
                        {
                            if (result[vName].ToInt() != intVar)
                            {
                                checkPass = false;
                            }
                        }
                        else if (!result[vName].ToString().Equals(stringVar, StringComparison.InvariantCultureIgnoreCase))
                        {
                            checkPass = false;
                        }
                    }
                    else
                    {
                        checkPass = false;
                    }

                    if (!checkPass)
                    {
                        break;
                    }
                }

                if (checkPass)
                {
                    AdvanceDailyQuest(dailyQuestsData.GetKeyByIndex(i));
                }
            }
        }
    }

    public static void UpdateDailyQuests_GainItem(string gainId, int times)
    {
        if (times <= 0)
        {
            return;
        }

        for (int i = 0; i < dailyQuestsData.Count; i++)
        {
            if (dailyQuestsData[i]["vars"].ContainsKey("gainId") && !dailyQuestsData[i]["isClaimed"].ToBool()
                && dailyQuestsData[i]["vars"]["gainId"].ToString() == gainId)
            {
                AdvanceDailyQuest(dailyQuestsData.GetKeyByIndex(i), times);
            }
        }
    }

    public static void UpdateDailyQuests_UseItem(string useId, int times)
    {
        if (times <= 0)
        {
            return;
        }

        for (int i = 0; i < dailyQuestsData.Count; i++)
        {
            if (dailyQuestsData[i]["vars"].ContainsKey("useId") && !dailyQuestsData[i]["isClaimed"].ToBool()
                && dailyQuestsData[i]["vars"]["useId"].ToString() == useId)
            {
                AdvanceDailyQuest(dailyQuestsData.GetKeyByIndex(i), times);
            }
        }
    }

    public static void UpdateDailyQuests_UpgradeStat(string upgradeStatId, int times = 1)
    {
        if (times <= 0)
        {
            return;
        }

        for (int i = 0; i < dailyQuestsData.Count; i++)
        {
            if (dailyQuestsData[i]["vars"].ContainsKey("upgradeStat") && !dailyQuestsData[i]["isClaimed"].ToBool())
            {
                string upgradeStatVar = dailyQuestsData[i]["vars"]["upgradeStat"].ToString();
                if (upgradeStatVar == "any" || upgradeStatVar == upgradeStatId)
                {
                    AdvanceDailyQuest(dailyQuestsData.GetKeyByIndex(i), times);
                }
            }
        }
    }

    public static void AdvanceDailyQuest(string questId, int times = 1)
    {
        if (!dailyQuestsData.ContainsKey(questId))
        {
            Debug.LogWarning("No such quest id in the list: " + questId);
            return;
        }

        int timesDone = dailyQuestsData[questId]["timesDone"].ToInt();
        int timesVar = dailyQuestsData[questId]["vars"]["times"].ToInt();
        if (timesDone >= timesVar)
        {
            return;
        }

        timesDone += times;
        dailyQuestsData[questId]["timesDone"] = timesDone;
        dailyQuestsData[questId]["progress"] = Mathf.Clamp(Mathf.RoundToInt(100f * timesDone / timesVar), 0, 100);

        if (questId != "bonus" && timesDone >= timesVar)
        {
            AdvanceDailyQuest("bonus");
        }

        Debug.Log(">>>> AdvanceDailyQuest " + questId + " done " + timesDone + "/" + timesVar);
    }

    public static void SkipAllTuts()
    {
        RandomizeDailyQuests();
    }

    public static void RandomizeDailyQuests()
    {
        bool isInited = false;
        if (DATA_GAMESAVE["dailyQuestRandomTime"].ToLong() == 0)
        {
            isInited = true;
        }
        DATA_GAMESAVE["dailyQuestRandomTime"] = DateTime.Today.Ticks;
        dailyQuestsData = new JsonData();
        DATA_GAMESAVE["dailyQuests"] = dailyQuestsData;
        JsonData qsSource = CONFIG_DailyQuest["quests"];

        int[] randIndexes = null;
        if (isInited)
        {
            DATA_GAMESAVE["dailyQuestRandomTime"] = DateTime.Today.AddYears(10).Ticks;
            qsSource = CONFIG_DailyQuest["specialQuests"];
            randIndexes = new int[1]{qsSource.GetIndexByKey("tutorialQuest1")};
        }
        else
        {
            randIndexes = Utils.GetRandomIndexes(qsSource.Count, CONFIG_DailyQuest["numQuestsPerDay"].ToInt());
        }
        for (int i = 0; i < randIndexes.Length; i++)
        {
            int index = randIndexes[i];
            string questId = qsSource.GetKeyByIndex(index);
            JsonData refData = qsSource[index];
            JsonData q = new JsonData();
            dailyQuestsData[questId] = q;
            q["id"] = questId;
            q["isUnlocked"] = false;
            q["isRevealed"] = true;
            q["isClaimed"] = false;
            q["progress"] = 0;
            q["timesDone"] = 0;

            if (refData.ContainsKey("instantRefresh"))
            {
                dailyQuestsData[questId]["instantRefresh"] = refData["instantRefresh"].ToBool();
            }

            q["label"] = refData["label"].ToString();

            q["vars"] = new JsonData();
            for (int j = 0; j < refData["vars"].Count; j++)
            {
                if (refData["vars"][j].IsArray)
                {
                    if (refData["vars"][j][0].IsString)
                    {
                        q["vars"][refData["vars"].GetKeyByIndex(j)] = refData["vars"][j][UnityEngine.Random.Range(0, refData["vars"][j].Count)].ToString();
                    }
                    else
                    {
                        q["vars"][refData["vars"].GetKeyByIndex(j)] = Utils.Random2_JsonIntArray(refData["vars"][j]);
                    }
                }
                else
                {
                    q["vars"][refData["vars"].GetKeyByIndex(j)] = refData["vars"][j];
                }
            }

            string qValue = refData["value"].ToString();
            for (int j = 0; j < q["vars"].Count; j++)
            {
                string vName = q["vars"].GetKeyByIndex(j);
                string vValue = q["vars"][j].ToString();
                if (!qValue.Contains("{" + vName + "}"))
                {
                    continue;
                }

                string realValue = vValue;
                if (vName.Contains("Hero"))
                {
                    realValue = CONFIG_CHARACTERS[vValue]["name"].ToString();
                }
                else if (vName.In("useId", "gainId"))
                {
                    if (currencyTypes.Contains(vValue))
                    {
                        realValue = currencyTypeNames[currencyTypes.IndexOf(vValue)];
                    }
                    else
                    {
                        realValue = mergedInventoryConfig[vValue]["name"].ToString();
                    }
                }
                qValue = qValue.Replace("{" + vName + "}", realValue);
            }

            //update the plural x(s), x(es)
            qValue = qValue.Replace("1 time(s)", "1 time").Replace("1 match(es)", "1 match").Replace("(s)", "s").Replace("(es)", "es");
            if (qValue[qValue.Length - 1] != '.') qValue += '.';
            
            q["value"] = qValue;

            q["rewards"] = new JsonData();
            float dif = q["vars"].ContainsKey("dif") ? q["vars"]["dif"].ToFloat() + 1 : 1;
            if (refData.ContainsKey("rewards"))
            {
                for (int j = 0; j < refData["rewards"].Count; j++)
                {
                    int val = Utils.Random2_JsonIntArray(refData["rewards"][j]);
                    q["rewards"][refData["rewards"].GetKeyByIndex(j)] = Mathf.RoundToInt(val * dif);
                }
            }
            else
            {
                int numRewards = Utils.Random2_JsonIntArray(CONFIG_DailyQuest["numQuestRewards"]);
                int[] idRewards = Utils.GetRandomIndexes(CONFIG_DailyQuest["questRewards"].Count, numRewards);
                for (int j = 0; j < idRewards.Length; j++)
                {
                    string rKey = CONFIG_DailyQuest["questRewards"].GetKeyByIndex(idRewards[j]);
                    int val = Utils.Random2_JsonIntArray(CONFIG_DailyQuest["questRewards"][idRewards[j]]);
                    q["rewards"][rKey] = Mathf.RoundToInt(val * dif);
                }
            }
        }
        if (!isInited)
        {
            JsonData b = new JsonData();
            int numRewards = Utils.Random2_JsonIntArray(CONFIG_DailyQuest["numBonusRewards"]);
            int[] idRewards = Utils.GetRandomIndexes(CONFIG_DailyQuest["bonusRewards"].Count, numRewards);
            for (int j = 0; j < idRewards.Length; j++)
            {
                string rKey = CONFIG_DailyQuest["bonusRewards"].GetKeyByIndex(idRewards[j]);
                int val = Utils.Random2_JsonIntArray(CONFIG_DailyQuest["bonusRewards"][idRewards[j]]);
                b[rKey] = Mathf.RoundToInt(val);
            }
            JsonData bq = new JsonData();
            dailyQuestsData["bonus"] = bq;
            bq["label"] = "Bonus";
            bq["rewards"] = b;
            bq["value"] = "Complete all other quests to get this bonus reward.";
            bq["vars"] = new JsonData();
            bq["vars"]["times"] = dailyQuestsData.Count-1;
            bq["vars"]["questsDone"] = dailyQuestsData.Count-1;

            bq["id"] = "bonus";
            bq["isUnlocked"] = false;
            bq["isRevealed"] = true;
            bq["isClaimed"] = false;
            bq["progress"] = 0;
            bq["timesDone"] = 0;
        }
        DATA_GAMESAVE["freshDailyQuests"] = true;
    }

    public static bool IsHeroId(string itemId)
    {
        return itemId.In(baseHeroIds);
    }
    #endregion

    #region GALAXY
    public static void SetGalaxyStageBuff(JsonData buffData)
    {//erase when leave the stage
        if (buffData == null || buffData.Count == 0)
        {
            return;
        }
        DATA_GAMESAVE["galaxyMatchBuff"] = new JsonData();
        DATA_GAMESAVE["galaxyMatchBuff"][buffData["buffId"].ToString()] = buffData["amount"].ToFloat();
    }

    public static JsonData RandomizeRewards(JsonData inputData)
    {
        JsonData di = new JsonData();
        int numRewards = Utils.Random2_JsonIntArray(inputData["numRewards"]);
        int[] randIndexes = Utils.GetRandomIndexes(inputData["rewards"].Count, numRewards);
        for (int i = 0; i < numRewards; i++)
        {
            string key = inputData["rewards"].GetKeyByIndex(randIndexes[i]);
            di[key] = Utils.Random2_JsonIntArray(inputData["rewards"][key]);
        }
        return di;
    }

    public static void AddItemsToInventory(JsonData itemsData)
    {
        for (int i = 0; i < itemsData.Count; i++)
        {
            AddItemToInventory(itemsData.GetKeyByIndex(i), itemsData[i].ToInt());
        }
    }

    public static Dictionary<string, int> JsonItemListToDict(JsonData jData)
    {
        Dictionary<string, int> res = new Dictionary<string, int>();
        for (int i = 0; i < jData.Count; i++)
        {
            res.Add(jData.GetKeyByIndex(i), jData[i].ToInt());
        }
        return res;
    }

    public static bool IsUpgradingHero(string heroId)
    {
        bool hasUps = false;
        if (upgradingList != null && upgradingList.Count > 0)
        {
            for (int i = 0; i < upgradingList.Count; i++)
            {
                if (upgradingList[i].stats.Count > 0)
                {
                    if (string.IsNullOrEmpty(heroId) || upgradingList[i].heroId == heroId)
                    {
                        hasUps = true;
                        break;
                    }
                }
            }
        }
        return hasUps;
    }
    #endregion

    #region COMPENSATE RESOURCES
    //GUI TASKS
    public static void TryCompensate()
    {
        if (!(DATA_GAMESAVE.ContainsKey(compensateId) && DATA_GAMESAVE.ContainsKey(compensateHeroId)))
        {
            instance.Compensate();
            if (DATA_GAMESAVE.ContainsKey("justCompensated"))
            {
                DATA_GAMESAVE.Remove("justCompensated");
                if (GUIManager2.instance != null)
                {
                    PopUpWarning.instance.Show("RESTORED", "Congratulations! Your resources and heroes have been restored.", 0.3f);
                }
            }
        }
    }

    public void Compensate()
    {
        bool isCurrencyRestored = false;
        JsonData pastData = null;
        if (!DATA_GAMESAVE.ContainsKey(compensateHeroId) && IsPlayerPrefsHasKey("GameSave", true))
        {
            if (pastData == null)
            {
                pastData = LoadData("GameSave", true);
            }

            int compensatedHeroes = 0;
            for (int i = 0; i < pastData["bosses"].Count; i++)
            {
                string hid = pastData["bosses"].GetKeyByIndex(i);
                if (pastData["bosses"][hid]["unlocked"].ToBool() && DATA_GAMESAVE["bosses"].ContainsKey(hid))
                {
                    Debug.Log("-------- Compensate hero " + hid);
                    compensatedHeroes++;
                    DATA_GAMESAVE["bosses"][hid]["unlocked"] = true;

                    if (pastData["bosses"][hid]["exp"].ToFloat() > DATA_GAMESAVE["bosses"][hid]["exp"].ToFloat())
                    {
                        DATA_GAMESAVE["bosses"][hid]["exp"] = pastData["bosses"][hid]["exp"].ToFloat();
                    }

                    for (int i2 = 0; i2 < pastData["bosses"][hid]["upgrades"].Count; i2++)
                    {
                        if (pastData["bosses"][hid]["upgrades"][i2].ToInt() > DATA_GAMESAVE["bosses"][hid]["upgrades"][i2].ToInt())
                        {
                            DATA_GAMESAVE["bosses"][hid]["upgrades"][i2] = pastData["bosses"][hid]["upgrades"][i2].ToInt();
                        }
                    }

                    UpdateAchievement(Achievement.achievementClassCollect, CONFIG_CHARACTERS[hid]["type"].ToInt());
                }
            }

            if (compensatedHeroes > 1)
            {
                UpdateAchievement(Achievement.achievementCommander);
                UpdateAchievement(Achievement.achievementClassCollectAll);
                UpdateAchievement(Achievement.achievementUpgradeHeroEntry);
                UpdateAchievement(Achievement.achievementUpgradeHeroAdvanced);
                UpdateAchievement(Achievement.achievementUpgradeHeroExpert);
                UpdateAchievement(Achievement.achievementLevelUp);
                UpdateAchievement(Achievement.achievementLevelUpExpert);
                if (!DATA_GAMESAVE["titles"].ContainsString("Veteran"))
                {
                    DATA_GAMESAVE["titles"].Add("Veteran");
                }
                DATA_GAMESAVE[compensateHeroId] = true;
            }
        }
        if (!DATA_GAMESAVE.ContainsKey(compensateId) && IsPlayerPrefsHasKey("GameSave", true))
        {
            if (pastData == null)
            {
                pastData = LoadData("GameSave", true);
            }
            DATA_GAMESAVE ["gold"] = Mathf.RoundToInt(pastData ["gold"].ToFloat () + DATA_GAMESAVE ["gold"].ToFloat ());
            UpdateAchievement(Achievement.achievementGoldMiner);
            isCurrencyRestored = true;
            DATA_GAMESAVE ["diamond"] = Mathf.RoundToInt(pastData ["diamond"].ToFloat () + DATA_GAMESAVE ["diamond"].ToFloat ());
            DATA_GAMESAVE ["rep"] = Mathf.RoundToInt(pastData ["rep"].ToFloat () + DATA_GAMESAVE ["rep"].ToFloat ());
            DATA_GAMESAVE ["accountExp"] = Mathf.RoundToInt(pastData ["accountExp"].ToFloat () + DATA_GAMESAVE ["accountExp"].ToFloat ());
        }

        if (isCurrencyRestored)
        {
            DATA_GAMESAVE ["justCompensated"] = true;
            Debug.Log("COMPENSATE gold " + GoldGained + " diamond " + DATA_GAMESAVE ["diamond"].ToFloat () + " rep " + DATA_GAMESAVE ["rep"].ToFloat ());
            if (!DATA_GAMESAVE["titles"].ContainsString("Veteran"))
            {
                DATA_GAMESAVE["titles"].Add("Veteran");
            }
            AnalyticManager.Instance.ReportEvent("Compensated", ((int)DATA_GAMESAVE ["gold"].ToFloat()).ToString());
            if (GUIManager2.instance != null)
            {
                GUIManager2.instance.topBar.RefreshResource(0f);
            }
        }
        DATA_GAMESAVE[compensateId] = true;
        SaveGame();
    }
    #endregion

    #region UPGRADE
    public static int GetUpgradeGold(int level)
    {
        return Utils.GetUpgradeGold(level, upgradePriceBase, upgradePriceRate);
    }
    public static int GetUpgradeRep(int level)
    {
        return Mathf.RoundToInt(GetUpgradeGold(level) * upgradeRepPerGold);
    }
    #endregion

    #region CHARACTERS
    public static Sprite GetMultiSprite(string path, int index = 0)
    {
        if (multiSpritePool == null)
        {
            multiSpritePool = new Dictionary<string, Sprite[]>();
        }
        if (!multiSpritePool.ContainsKey(path))
        {
            Sprite[] arr = Resources.LoadAll<Sprite>(path);
            multiSpritePool.Add(path, arr);
        }
        return multiSpritePool[path][index];
    }

    public static Sprite GetHeroSprite(string heroId, HeroSprite type)
    {
        return GetMultiSprite("Prefabs/GUI2/HeroFull/" + heroId, (int)type);
    }

    public static float ApplyResistOnSpell(float resist, float spell)
    {
        return (1f + spell) * (1f - resist);
    }
    #endregion

    #region BOOSTER SYSTEM

    public static void UseBooster(string boosterId)
    {
        if (!DATA_GAMESAVE.ContainsKey("activeBoosters"))
        {
            DATA_GAMESAVE["activeBoosters"] = JsonMapper.ToObject("[]");
        }
        if (!DATA_GAMESAVE["activeBoosters"].ContainsString(boosterId))
        {
            DATA_GAMESAVE["activeBoosters"].Add(boosterId);
        }
    }

    public static string[] GetActiveBoosters()
    {
        string[] arr = null;
        if (DATA_GAMESAVE.ContainsKey("activeBoosters"))
        {
            arr = DATA_GAMESAVE["activeBoosters"].ToArrayString();
        }
        return arr;
    }

    public static void RemoveBoosters()
    {
        if (DATA_GAMESAVE.ContainsKey("activeBoosters"))
        {
            DATA_GAMESAVE.Remove("activeBoosters");
        }
    }

    public static string GetRandomHeroId(params string[] excludeId)
    {
        string retId = null;
        if (excludeId.Length == 0)
        {
            retId = baseHeroIds.GetRandomELement();
        }
        else
        {
            List<string> tList = new List<string>(baseHeroIds);
            for (int i = 0; i < excludeId.Length; i++)
            {
                tList.Remove(excludeId[i]);
            }
            retId = tList.ToArray().GetRandomELement();
        }
        return retId;
    }

    #endregion

    #region MISC
    public static void AttachUIAudio(GameObject targetParent)
    {
        Button[] buttons = targetParent.GetComponentsInChildren<Button>(true);
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].onClick.AddListener(AudioManager.instance.OnButtonClick);
        }
        Toggle[] toggles = targetParent.GetComponentsInChildren<Toggle>(true);
        for (int i = 0; i < toggles.Length; i++)
        {
            toggles[i].onValueChanged.AddListener(AudioManager.instance.OnToggleClick);
        }
        EventTrigger[] etz = targetParent.GetComponentsInChildren<EventTrigger>(true);
        for (int i = 0; i < etz.Length; i++)
        {
            for (int j = 0; j < etz[i].triggers.Count; j++)
            {
                if (etz[i].triggers[j].eventID == EventTriggerType.PointerDown 
                    && etz[i].tag != "IgnoreAudio")
                {
                    etz[i].triggers[j].callback.AddListener(AudioManager.instance.OnButtonDown);
                    break;
                }
            }
        }
    }

    public static void SetWinCurrentNode()
    {
        string systemId = DATA_GAMESAVE["currentStarSystem"].ToString();
        string planetId = DATA_GAMESAVE["currentPlanet"].ToString();
        if (!string.IsNullOrEmpty(systemId) && !string.IsNullOrEmpty(planetId))
        {
            SaveCurrentNode(GetStarIndexById(systemId), GetPlanetIndexById(systemId, planetId));
        }
    }

    public static string GetStarIdByIndex(int starIndex)
    {
        return CONFIG_GALAXY.GetKeyByIndex(starIndex);
    }

    public static string GetPlanetIdByIndex(int starIndex, int planetIndex)
    {
        return CONFIG_GALAXY[starIndex]["planets"].GetKeyByIndex(planetIndex);
    }
    
    public static int GetStarIndexById(string starId)
    {
        return CONFIG_GALAXY.GetIndexByKey(starId);
    }

    public static int GetPlanetIndexById(string starId, string planetId)
    {
        return CONFIG_GALAXY[starId]["planets"].GetIndexByKey(planetId);
    }

    public static void SaveCurrentNode(int starIndex, int planetIndex)
    {
        string starId = GetStarIdByIndex(starIndex);
        string planetId = GetPlanetIdByIndex(starIndex, planetIndex);

        if (DATA_GAMESAVE["currentNodeDefeated"].ToBool())
        {
            //PLANET DATA
            Debug.Log("?SaveCurrentNode");
            if (!DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["currentPath"].ContainsString(DATA_GAMESAVE["playerLocation"].ToString() + ":" + DATA_GAMESAVE["currentNodeId"].ToString()))
            {
                DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["currentPath"].Add(DATA_GAMESAVE["playerLocation"].ToString() + ":" + DATA_GAMESAVE["currentNodeId"].ToString());
            }
            if (!DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["currentDefeatedEnemies"].ContainsString(DATA_GAMESAVE["currentNodeId"].ToString()))
            {
                DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["currentDefeatedEnemies"].Add(DATA_GAMESAVE["currentNodeId"].ToString());
            }
            DATA_GAMESAVE["playerLocation"] = DATA_GAMESAVE["currentNodeId"].ToString();

            if (DATA_GAMESAVE["currentNodeId"].ToString() == "Boss")
            {
                string[] pathLinks = DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["currentPath"].ToArrayString();
                for (int i = 0; i < pathLinks.Length; i++)
                {
                    if (!DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["pastLinks"].ContainsString(pathLinks[i]))
                    {
                        DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["pastLinks"].Add(pathLinks[i]);
                    }
                }
                string[] defeatedIds = DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["currentDefeatedEnemies"].ToArrayString();
                for (int i = 0; i < defeatedIds.Length; i++)
                {
                    if (!DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["defeatedEnemies"].ContainsString(defeatedIds[i]))
                    {
                        DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["defeatedEnemies"].Add(defeatedIds[i]);
                    }
                }
                if (DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["defeatedEnemies"].Count ==
                    DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["enemies"].Count)
                {
                    DATA_GAMESAVE["galaxy"][starId]["planets"][planetId]["isConquered"] = true;
                }
                if (planetIndex != 0)
                {
                    DATA_GAMESAVE["galaxy"][starId]["planets"][CONFIG_GALAXY[starIndex]["planets"].GetKeyByIndex(planetIndex - 1)]["isUnlocked"] = true;
                }

                LeaveCurrentPlanet();
            }

            DATA_GAMESAVE["currentNodeDefeated"] = false;
        }
    }


    #endregion

    #region ACHIEVEMENT

    public static void BuildAchievements()
    {
        if (DATA_GAMESAVE.ContainsKey("achievements"))
        {
            return;
        }

        achievementsData = new JsonData();
        DATA_GAMESAVE["achievements"] = achievementsData;
        for (int i = 0; i < CONFIG_ACHIEVEMENTS.Count; i++)
        {
            string configId = CONFIG_ACHIEVEMENTS.GetKeyByIndex(i);
            JsonData refData = CONFIG_ACHIEVEMENTS[i];
            int numClones = 1;
            if (refData.ContainsKey("clones"))
            {
                numClones = refData["clones"].ToInt();
            }
            for (int j = 0; j < numClones; j++)
            {
                JsonData ach = new JsonData();
                string id = configId + j;
                achievementsData[id] = ach;
                ach["id"] = id;
                ach["configId"] = configId;
                ach["isUnlocked"] = false;
                ach["isRevealed"] = true;
                ach["isClaimed"] = false;
                ach["progress"] = 0;
                ach["timesDone"] = 0;

                bool isOrdered = refData.ContainsKey("ordered") && refData["ordered"].ToBool();
                if (j == 0)
                {
                    if (refData.ContainsKey("requires"))
                    {
                        ach["requires"] = refData["requires"];
                    }
                }
                else if (j > 0 && isOrdered)
                {
                    ach["requires"] = configId + (j - 1);
                }

                if (refData["label"].IsString)
                {
                    ach["label"] = refData["label"].ToString() + (isOrdered ? " " + (j+1).ToRoman() : string.Empty);
                }
                else if (refData["label"].IsArray)
                {
                    ach["label"] = refData["label"][j].ToString();
                }

                ach["vars"] = new JsonData();
                if (refData.ContainsKey("vars"))
                {
                    for (int k = 0; k < refData["vars"].Count; k++)
                    {
                        string vName = refData["vars"].GetKeyByIndex(k);
                        if (refData["vars"][k].IsArray)
                        {
                            ach["vars"][vName] = refData["vars"][vName][j];
                        }
                        else if (refData["vars"][vName].IsString && refData["vars"][vName].ToString() == "all")
                        {
                            if (vName.Contains("Hero"))
                            {
                                ach["vars"][vName] = baseHeroIds[j];
                            }
                        }
                        else
                        {
                            ach["vars"][vName] = refData["vars"][vName];
                        }
                    }
                }
                if (!ach["vars"].ContainsKey("times"))
                {
                    ach["vars"]["times"] = 1;
                }

                string achValue = refData["value"].ToString();
                if (achValue.Contains("{"))
                {
                    for (int k = 0; k < ach["vars"].Count; k++)
                    {
                        string vName = ach["vars"].GetKeyByIndex(k);
                        string vValue = ach["vars"][k].ToString();
                        if (!achValue.Contains("{" + vName + "}"))
                        {
                            continue;
                        }

                        string realValue = vValue;
                        if (vName.Contains("Hero"))
                        {
                            realValue = CONFIG_CHARACTERS[vValue]["name"].ToString();
                        }
                        else if (vName == "heroGroup")
                        {
                            string[] strArr = vValue.Split('|');
                            realValue = string.Empty;
                            for (int l = 0; l < strArr.Length; l++)
                            {
                                realValue += (l > 0 ? " and " : string.Empty) + CONFIG_CHARACTERS[strArr[l]]["name"].ToString();
                            }
                        }
                        else if (vName.In("useId", "gainId"))
                        {
                            if (currencyTypes.Contains(vValue))
                            {
                                realValue = currencyTypeNames[currencyTypes.IndexOf(vValue)];
                            }
                            else
                            {
                                realValue = mergedInventoryConfig[vValue]["name"].ToString();
                            }
                        }
                        achValue = achValue.Replace("{" + vName + "}", realValue);
                    }

                    /// To solve the plural x(s), x(es)
                    achValue = achValue.Replace("1 time(s)", "1 time").Replace("1 match(es)", "1 match")
                        .Replace("1 round(s)", "1 round").Replace("1 emblem(s)", "1 emblem").Replace("1 hero(es)", "1 hero")
                        .Replace("(s)", "s").Replace("(es)", "es");
                    if (achValue[achValue.Length - 1] != '.') achValue += '.';
                }
                ach["value"] = achValue;

                JsonData addedData = new JsonData();
                ach["rewards"] = addedData;
                for (int k = 0; k < refData["rewards"].Count; k++)
                {
                    JsonData rewardData = refData["rewards"];
                    string rName = rewardData.GetKeyByIndex(k);
                    if (rewardData[k].IsArray)
                    {
                        addedData[rName] = rewardData[rName][j];
                    }
                    else
                    {
                        addedData[rName] = rewardData[k];
                    }
                }
            }
        }
        Debug.Log("BUILT ACHIEVEMENTS: \n" + achievementsData.ToFormatedJson());
    }

    public static JsonData BuildAchievementsListData()
    {
        SortAchievements();
        achievementsListData = JsonMapper.ToObject("[]");
        for (int i = 0; i < achievementsData.Count; i++)
        {
            if (achievementsData[i].ContainsKey("requires") &&
                !CheckFinishedAchievement(achievementsData[i]["requires"].ToString()))
            {
                continue;
            }
            achievementsListData.Add(achievementsData[i]);
        }
        return achievementsListData;
    }

    public static bool CheckUnclaimedAchievement()
    {
        bool isUnclaimed = false;
        for (int i = 0; i < achievementsData.Count; i++)
        {
            JsonData q = achievementsData[i];
            string achId = achievementsData.GetKeyByIndex(i);
            if (!q["isClaimed"].ToBool() && q["progress"].ToFloat() >= 100)
            {
                isUnclaimed = true;
                break;
            }
        }
        return isUnclaimed;
    }

    public static bool CheckFinishedAchievement(string achId)
    {
        return achievementsData[achId]["progress"].ToFloat() >= 100;
    }

    public static void SortAchievements()
    {
        if (achievementsData == null)
        {
            BuildAchievements();
        }

        JsonData data = new JsonData();

        List<KeyValuePair<string, JsonData>> achsAwaited = new List<KeyValuePair<string, JsonData>>();
        List<KeyValuePair<string, JsonData>> achsRunning = new List<KeyValuePair<string, JsonData>>();
        List<KeyValuePair<string, JsonData>> achsUntouch = new List<KeyValuePair<string, JsonData>>();
        List<KeyValuePair<string, JsonData>> achsFinished = new List<KeyValuePair<string, JsonData>>();

        for (int i = 0; i < achievementsData.Count; i++)
        {
            JsonData q = achievementsData[i];
            string qId = achievementsData.GetKeyByIndex(i);

            if (q["isClaimed"].ToBool())
            {
                achsFinished.Add(new KeyValuePair<string, JsonData>(qId, q));
            }
            else if (q["progress"].ToFloat() >= 100)
            {
                achsAwaited.Add(new KeyValuePair<string, JsonData>(qId, q));
            }
            else if (q["progress"].ToFloat() > 0)
            {
                achsRunning.Add(new KeyValuePair<string, JsonData>(qId, q));
            }
            else
            {
                achsUntouch.Add(new KeyValuePair<string, JsonData>(qId, q));
            }
        }
        
        achsRunning.Sort((KeyValuePair<string, JsonData> p, KeyValuePair<string, JsonData> q) =>
        {
            return -1 * ExtensionMethods.ToFloat(p.Value["progress"]).CompareTo(ExtensionMethods.ToFloat(q.Value["progress"]));
        });

        List<KeyValuePair<string, JsonData>> sortedAchs = new List<KeyValuePair<string, JsonData>>();
        sortedAchs.AddRange(achsAwaited);
        sortedAchs.AddRange(achsRunning);
        sortedAchs.AddRange(achsUntouch);
        sortedAchs.AddRange(achsFinished);
        for (int i = 0; i < sortedAchs.Count; i++)
        {
            data[sortedAchs[i].Key] = sortedAchs[i].Value;
        }

        achievementsData = data;
    }

    public static void SetAchievementProgress(string achId, int timesDone)
    {
        try
        {
            if (achievementsData == null)
            {
                BuildAchievements();
            }

            int timesVar = achievementsData[achId]["vars"]["times"].ToInt();
            if (timesDone >= timesVar && achievementsData[achId]["progress"].ToFloat() < 100)
            {//unlocked new achievement
                Debug.Log("UNLOCKED ACHIEVEMENT: " + achId);

                if (CornerNotification.instance != null)
                {
                    CornerNotification.instance.Show(true, achievementsData[achId]["label"].ToString().ToUpper(), "ACHIEVEMENT UNLOCKED", 5f);
                }
            }

            achievementsData[achId]["timesDone"] = timesDone;
            achievementsData[achId]["progress"] = Mathf.Clamp(Mathf.RoundToInt(100f * timesDone / timesVar), 0, 100);
        }
        catch (Exception e)
        {
            Debug.Log("SET ACHIEVEMENT PROGRESS EXCEPTION: " + e.ToString());
        }
    }

    public static void UpdateAchievement(Achievement achConfigId, int cloneIndex = -1)
    {//cloneIndex: only in case there're 2 or above achievements share the same config.
        ///For example: collect x class of heroes (each class count) --> maybe x = all heroes count
        int timesDone = 0;
        string ach = achConfigId.ToString();

        switch (achConfigId)
        {
            case Achievement.achievementTutorialFinish:
            {
                if (isAllTutsDone())
                {
                    SetAchievementProgress(ach + "0", 1);
                }
                break;
            }
            case Achievement.achievementEmblemsCollector:
            {
                timesDone = GetTotalUnlockedEmblems();
                break;
            }
            case Achievement.achievementStarBoss:
            {
                timesDone = GetTotalSystemBossesKilled();
                break;
            }
            case Achievement.achievementLevelUp:
            {
                timesDone = GetTotalHeroesHaveLevel(3);
                break;
            }
            case Achievement.achievementLevelUpExpert:
            {
                timesDone = GetTotalHeroesHaveLevel(5);
                break;
            }
            case Achievement.achievementUpgradeHeroEntry:
            {
                timesDone = GetTotalHeroesHaveMinUpgrade(5);
                break;
            }
            case Achievement.achievementUpgradeHeroAdvanced:
            {
                timesDone = GetTotalHeroesHaveMinUpgrade(20);
                break;
            }
            case Achievement.achievementUpgradeHeroExpert:
            {
                timesDone = GetTotalHeroesHaveMinUpgrade(maxUpgradeLevel);
                break;
            }
            case Achievement.achievementSurvival:
            {
                timesDone = GameManager.versusGameIndex;
                Debug.Log(">>>> achievementSurvival " + timesDone);
                break;
            }
            case Achievement.achievementPlayVersus:
            {
                timesDone = DATA_GAMESAVE["versusPlays"].ToInt();
                break;
            }
            case Achievement.achievementWinVersus:
            {
                timesDone = DATA_GAMESAVE["versusWins"].ToInt();
                break;
            }
            case Achievement.achievementCommander:
            {
                timesDone = GetTotalHeroesUnlocked();
                break;
            }
            case Achievement.achievementRelativeTeam:
            {
                for (int i = 0; i < CONFIG_ACHIEVEMENTS[ach]["vars"]["heroGroup"].Count; i++)
                {
                    string hidGroup = CONFIG_ACHIEVEMENTS[ach]["vars"]["heroGroup"][i].ToString();
                    if (GetHeroesTeamedUp(hidGroup))
                    {
                        SetAchievementProgress(ach + i, 1);
                    }
                }
                break;
            }
            case Achievement.achievementClassCollectAll:
            {
                SetAchievementProgress(achConfigId.ToString() + "0", GetTotalClassesUnlocked());
                break;
            }
            case Achievement.achievementClassCollect:
            {
                SetAchievementProgress(ach + cloneIndex,
                    GetTotalHeroesUnlockedOfClass((HeroClass)Enum.Parse(typeof(HeroClass), CONFIG_ACHIEVEMENTS[ach]["vars"]["class"][cloneIndex].ToString().ToUpper())));
                break;
            }
            case Achievement.achievementDefeatHero:
            {
                SetAchievementProgress(ach + cloneIndex, GetTotalWinsAgainstHero(baseHeroIds[cloneIndex], GameType.Galaxy));
                break;
            }
            case Achievement.achievementGoldMiner:
            {
                timesDone = GoldGained;
                break;
            }
            case Achievement.achievementNobodyLikesAds:
            {
                SetAchievementProgress(ach + "0", DATA_GAMESAVE["isAdsEnabled"].ToBool() ? 0 : 1);
                break;
            }
        }
        if (CONFIG_ACHIEVEMENTS[ach].ContainsKey("vars")
            && CONFIG_ACHIEVEMENTS[ach]["vars"].ContainsKey("times"))
        {
            JsonData varTimes = CONFIG_ACHIEVEMENTS[ach]["vars"]["times"];
            if (varTimes.IsArray)
            {
                for (int i = 0; i < varTimes.Count; i++)
                {
                    SetAchievementProgress(ach + i, timesDone);
                }
            }
        }
    }

    public static bool GetHeroesTeamedUp(string heroGroup)
    {
        bool result = true;
        string[] arr = heroGroup.Split('|');
        for (int i = 0; i < arr.Length; i++)
        {
            if (!DATA_GAMESAVE["teamHeroes"].ContainsString(arr[i]))
            {
                result = false;
                break;
            }
        }
        return result;
    }

    public static int GetTotalWinsAgainstHero(string heroId, GameType gameType)
    {
        return DATA_GAMESAVE["bosses"][heroId]["winsAgainst"][gameType.ToString()].ToInt();
    }

    public static int GetTotalHeroesUnlockedOfClass(HeroClass hClass)
    {
        int returnValue = 0;
        for (int i = 0; i < DATA_GAMESAVE["bosses"].Count; i++)
        {
            if (DATA_GAMESAVE["bosses"][i]["unlocked"].ToBool()
                && GetHeroClass(DATA_GAMESAVE["bosses"].GetKeyByIndex(i)) == hClass)
            {
                returnValue++;
            }
        }
        return returnValue;
    }

    public static int GetTotalClassesUnlocked()
    {
        List<int> classesList = new List<int>();
        for (int i = 0; i < DATA_GAMESAVE["bosses"].Count; i++)
        {
            if (DATA_GAMESAVE["bosses"][i]["unlocked"].ToBool())
            {
                int hClass = CONFIG_CHARACTERS[DATA_GAMESAVE["bosses"].GetKeyByIndex(i)]["type"].ToInt();
                if (!classesList.Contains(hClass))
                {
                    classesList.Add(hClass);
                }
            }
        }
        return classesList.Count;
    }

    public static int GetTotalHeroesUnlocked()
    {
        int returnValue = 0;
        for (int i = 0; i < DATA_GAMESAVE["bosses"].Count; i++)
        {
            if (DATA_GAMESAVE["bosses"][i]["unlocked"].ToBool())
            {
                returnValue++;
            }
        }
        return returnValue;
    }

    public static int GetHeroMinUpgradeLevel(string heroId)
    {
        int minLevel = maxUpgradeLevel;
        JsonData hData = DATA_GAMESAVE["bosses"][heroId]["upgrades"];
        for (int i = 0; i < hData.Count; i++)
        {
            int val = hData[i].ToInt();
            if (val < minLevel)
            {
                minLevel = val;
            }
        }
        return minLevel;
    }

    public static int GetTotalHeroesHaveMinUpgrade(int upgradeLevel)
    {
        int returnValue = 0;
        for (int i = 0; i < baseHeroIds.Length; i++)
        {
            if (GetHeroMinUpgradeLevel(baseHeroIds[i]) >= upgradeLevel)
            {
                returnValue++;
            }
        }
        return returnValue;
    }

    public static int GetTotalHeroesHaveLevel(int level)
    {
        int returnValue = 0;
        for (int i = 0; i < baseHeroIds.Length; i++)
        {
            if (GetHeroLevel(baseHeroIds[i]) >= level)
            {
                returnValue++;
            }
        }
        return returnValue;
    }

    public static int GetTotalSystemBossesKilled()
    {
        int returnValue = 0;
        for (int i = 0; i < DATA_GAMESAVE["galaxy"].Count; i++)
        {
            if (DATA_GAMESAVE["galaxy"][i]["finalBossKilled"].ToBool())
            {
                returnValue++;
            }
        }
        return returnValue;
    }

    public static int GetTotalUnlockedSystems()
    {
        int returnValue = 0;
        for (int i = 0; i < DATA_GAMESAVE["galaxy"].Count; i++)
        {
            if (DATA_GAMESAVE["galaxy"][i]["isUnlocked"].ToBool())
            {
                returnValue++;
            }
        }
        return returnValue;
    }

    public static int GetTotalUnlockedEmblems()
    {
        int returnValue = 0;
        for (int i = 0; i < DATA_GAMESAVE["equipped"]["emblems"].Count; i++)
        {
            if (DATA_GAMESAVE["equipped"]["emblems"][i].ToInt() > 0)
            {
                returnValue++;
            }
        }
        return returnValue;
    }

    #endregion

	#region SKILL UNLOCKING
	public static bool AnyHeroHasSkill(int skillIndex)
	{
        Debug.Log("CHECK ANY HERO HAS SKILL " + skillIndex);
		for (int i = 0; i < DATA_GAMESAVE["bosses"].Count; i++)
		{
			if (DATA_GAMESAVE["bosses"][i]["unlockSkill"][skillIndex].ToBool())
			{
				return true;
			}
		}
		return false;
	}

    public static bool CheckUnlockSkill(string idHero, int indexSkill)
    {
        JsonData unlockReqs = CONFIG_CHARACTERS[idHero]["skill_" + indexSkill]["unlock"];
        for (int i = 0; i < CONFIG_CHARACTERS[idHero]["skill_" + indexSkill]["unlock"].Count; i++)
        {
            if (DATA_GAMESAVE["bosses"][idHero]["upgrades"][unlockReqs.GetKeyByIndex(i)].ToInt()
                < unlockReqs[i].ToInt())
            {
                return false;
            }
        }
        if ((indexSkill == 2 || indexSkill == 3) && !DATA_GAMESAVE["bosses"][idHero]["unlockSkill"][indexSkill - 1].ToBool())
        {
            DATA_GAMESAVE["bosses"][idHero]["unlockSkill"][indexSkill - 1] = true;
            if (GUIManager2.instance != null)
            {
                PopUpWarning.instance.Show("SKILL " + indexSkill + " UNLOCKED"
                    , "Congratulations! " + CONFIG_CHARACTERS[idHero]["skill_" + indexSkill]["nameSkill"].ToString() + " has been unlocked for " + CONFIG_CHARACTERS[idHero]["name"] + "."
                    , 0f);
            }
        }
        else if (indexSkill == 4 && !DATA_GAMESAVE["bosses"][idHero]["isTransUnlocked"].ToBool())
        {
            DATA_GAMESAVE["bosses"][idHero]["isTransUnlocked"] = true;
            if (GUIManager2.instance != null)
            {
                PopUpWarning.instance.Show("TRUE FORM UNLOCKED"
                    , "Congratulations! " + CONFIG_CHARACTERS[idHero]["skill_4"]["nameSkill"].ToString() + " has been unlocked for " + CONFIG_CHARACTERS[idHero]["name"] + "."
                    , 0f);
            }
        }
        else if (indexSkill == 5 && !DATA_GAMESAVE["bosses"][idHero]["isSonicBlastUnlocked"].ToBool())
        {
            DATA_GAMESAVE["bosses"][idHero]["isSonicBlastUnlocked"] = true;
            if (GUIManager2.instance != null)
            {
                PopUpWarning.instance.Show("SONIC BLAST UNLOCKED"
                    , "Congratulations! " + CONFIG_CHARACTERS[idHero]["skill_5"]["nameSkill"].ToString() + " has been unlocked for " + CONFIG_CHARACTERS[idHero]["name"] + "."
                    , 0f);
            }
        }
        return true;
    }

	#endregion
    #region IAP
    public static bool isAllTutsDone()
    {
        return DATA_GAMESAVE["doneTutorialGUI"].ToBool() || DATA_GAMESAVE["skippedTutorialGUI"].ToBool();
    }

    public static void RecordIAP(string sku)
    {
        try
        {
            TrackAppflyerPurchase(sku, 1f, "USD");
			if (!DATA_GAMESAVE.ContainsKey("IAP"))
			{
	            DATA_GAMESAVE["IAP"] = JsonMapper.ToObject("{}");
			}
            if (!DATA_GAMESAVE["IAP"].ContainsKey("packs"))
            {
                DATA_GAMESAVE["IAP"]["packs"] = JsonMapper.ToObject("{}");
            }
            DATA_GAMESAVE["IAP"]["packs"].AddOrSetInt(sku, 1);
            AnalyticManager.Instance.ReportEvent("IAP_" + sku);
        }
        catch (Exception e)
        {
            Debug.Log("EXCEPTION: " + e.ToString());
        }
    }

    #endregion

    #region SCREENS

    public static bool isScreenEverOpened(ScreenIds id)
    {
        return DATA_GAMESAVE["openedScreens"].ContainsString(id.ToString());
    }

    public static void MarkScreenEverOpened(ScreenIds id)
    {
        if(!isScreenEverOpened(id))
        {
            DATA_GAMESAVE["openedScreens"].Add(id.ToString());
        }
    }

    #endregion
    #region HERO
    public static int GetMaxPowerRating()
    {
        return HeroStats.GetMaxHeroStats("Goku", GameType.Training).powerRating;
    }


    #endregion
    #region PROMO

    public static void InitPromoGroupConfig()
    {
        promoGroupConfig = JsonMapper.ToObject("{}");
        for (int i = 0; i < CONFIG_Game["promo"].Count; i++)
        {
            promoGroupConfig[CONFIG_Game["promo"].GetKeyByIndex(i)] = JsonMapper.ToObject("{}");
        }
        for (int i = 0; i < CONFIG_Equips["promo_pack"].Count; i++)
        {
            promoGroupConfig[CONFIG_Equips["promo_pack"][i]["group"].ToString()][CONFIG_Equips["promo_pack"].GetKeyByIndex(i)] = CONFIG_Equips["promo_pack"][i];
        }
    }

    public static void RefreshPromo(bool markNew = true, string forceRefreshGroup = null, string forceExcludeItem = null, bool forceRefreshAll = false)
    {
        int playerGem = DATA_GAMESAVE["diamond"].ToInt();
        categorizedInventoryConfig["promo"] = JsonMapper.ToObject("{}");
        long maxNewTick = 0;
        for (int i = 0; i < CONFIG_Game["promo"].Count; i++)
        {
            string groupId = CONFIG_Game["promo"].GetKeyByIndex(i);
            bool isForceRefreshThisGroup = false;
            if (!forceRefreshAll && DATA_GAMESAVE["promo"].ContainsKey(groupId))
            {
                JsonData promoData = DATA_GAMESAVE["promo"][groupId];
                DateTime nextRefresh = new DateTime(promoData["nextRefresh"].ToLong());
                if (forceRefreshGroup == groupId || nextRefresh <= DateTime.Now
                     || (promoData.ContainsKey("exclude") && promoData["exclude"].ContainsString(promoData["packId"].ToString())))
                {
                    isForceRefreshThisGroup = true;
                }
            }
            else
            {
                isForceRefreshThisGroup = true;
            }

            string chosenPackId = string.Empty;
            if (isForceRefreshThisGroup)
            {
                if (!DATA_GAMESAVE["promo"].ContainsKey(groupId))
                {
                    DATA_GAMESAVE["promo"][groupId] = JsonMapper.ToObject("{}");
                }
                DATA_GAMESAVE["promo"][groupId]["nextRefresh"] = DateTime.Now.AddHours(CONFIG_Game["promo"][groupId]["refresh"].ToInt()).Ticks;
                //Get the random package weight
                List<float> weights = new List<float>();
                List<string> ids = new List<string>();
                for (int j = 0; j < promoGroupConfig[groupId].Count; j++)
                {
                    if (DATA_GAMESAVE["promo"][groupId].ContainsKey("exclude") && DATA_GAMESAVE["promo"][groupId]["exclude"].ContainsString(promoGroupConfig[groupId].GetKeyByIndex(j)))
                    {
                        continue;
                    }
                    JsonData eachPackageData = promoGroupConfig[groupId][j];
                    int weight = eachPackageData["weight"].ToInt();
                    if (eachPackageData.ContainsKey("gemWeight"))
                    {
                        for (int k = eachPackageData["gemWeight"].Count - 1; k >= 0; k--)
                        {
                            int weightGemLimit = int.Parse(eachPackageData["gemWeight"].GetKeyByIndex(k));
                            if (playerGem >= weightGemLimit)
                            {
                                weight += eachPackageData["gemWeight"][k].ToInt();
                                break;
                            }
                        }
                    }
                    if (weight > 0)
                    {
                        weights.Add(weight);
                        ids.Add(promoGroupConfig[groupId].GetKeyByIndex(j));
                    }
                }
                if (weights.Count > 1 && forceExcludeItem != null && ids.Contains(forceExcludeItem))
                {
                    weights.RemoveAt(ids.IndexOf(forceExcludeItem));
                    ids.Remove(forceExcludeItem);
                }
                chosenPackId = weights.Count > 0 ? ids[Utils.RollChance(weights.ToArray())] : string.Empty;
                DATA_GAMESAVE["promo"][groupId]["packId"] = chosenPackId;
                maxNewTick = DateTime.Now.Ticks;
            }
            else
            {
                chosenPackId = DATA_GAMESAVE["promo"][groupId]["packId"].ToString();
            }
            if (!string.IsNullOrEmpty(chosenPackId))
            {
                categorizedInventoryConfig["promo"][chosenPackId] = CONFIG_Equips["promo_pack"][chosenPackId];
            }
        }
        if (markNew && maxNewTick > 0)
        {
            DATA_GAMESAVE["promoSeen"] = false;
        }
    }
#endregion

    #region DAILY REFRESH

    public static void DailyRefresh()
    {
        DateTime today = DateTime.Today;
        if (new DateTime(DATA_GAMESAVE["dailyRefresh"].ToLong()) < today)
        {
            DATA_GAMESAVE["dailyRefresh"] = today.Ticks;
            for (int i = 0; i < DATA_GAMESAVE["refreshed"].Count; i++)
            {
                DATA_GAMESAVE["refreshed"][i] = 0;
            }
            SaveGame();
        }
    }
    #endregion

    public static DateTime GetEventEndDate(GameEvent eId)
    {
        string eventName = eId.ToString();
        if (DATA_GAMESAVE["events"].ContainsKey(eventName))
        {
            return new DateTime(DATA_GAMESAVE["events"][eventName]["end"].ToLong());
        }
        else
        {
            return default(DateTime);
        }
    }

    public static void StartGameEvent(GameEvent eId, bool saveGame = true)
    {
        string eventName = eId.ToString();
        if (!DATA_GAMESAVE["events"].ContainsKey(eventName))
        {
            DATA_GAMESAVE["events"][eventName] = JsonMapper.ToObject("{}");
        }
        DATA_GAMESAVE["events"][eventName]["end"] = (DateTime.Now + TimeSpan.FromDays(CONFIG_Game["events"][eventName]["duration"].ToFloat())).Ticks;
        if (saveGame)
        {
            SaveGame();
        }
    }

    public static void CheckGameEvents()
    {
        if (DATA_GAMESAVE["events"][GameEvent.ftx2.ToString()]["end"].ToLong() == 0
            && DATA_GAMESAVE["doneTutorialGUI"].ToBool())
        {
            StartGameEvent(GameEvent.ftx2, false);
        }
    }
}
