/*
 * Computes a hero's combat stats and a power rating for player or enemy heroes in each game mode
 * by stacking layers of additions onto configured base values. HeroStats.CalcStats first picks the
 * hero level, upgrades, emblem, consumables and buffs. It then adds, for every stat id, the level,
 * upgrade, emblem, consumable, buff and hero-bonus layers in that fixed order, and each percentage
 * layer reads the running value. Power multiplier, system boss, versus level, fire crit additions,
 * class opposition and stamina are then applied in turn to the finished totals. Every layer's
 * deltas are kept in a separate dictionary and rated on their own, so the power rating can be
 * broken down by source.
 */
using System.Collections.Generic;
using System;
using EvneLin;

public class HeroStats
{
	/// <summary>
	/// Stats that get level, upgrade and hero-bonus additions; also the default list for
	/// ApplyStatsMultToFinal and the key set that HeroLevelStats and HeroStatUpgrades fill.
	/// </summary>
	public static List<HeroStatId> UpgradableHeroStats = new List<HeroStatId>(new HeroStatId[] {HeroStatId.Health, HeroStatId.Mana, HeroStatId.Armor, HeroStatId.Resist, HeroStatId.Melee, HeroStatId.Spell});
	/// <summary>
	/// For these stats a bonus or multiplier is scaled by the current value (for example 0.1 on
	/// Health 1000 passes 100), while other stats pass the raw rate to Utils.AddStat.
	/// </summary>
	public static List<HeroStatId> absoluteStats = new List<HeroStatId>(new HeroStatId[] {HeroStatId.Health, HeroStatId.Mana});
	public static List<HeroStatId> classOpStats = new List<HeroStatId>(new HeroStatId[] {HeroStatId.Health, HeroStatId.Melee, HeroStatId.Spell});
	public static List<HeroStatId> powerMultStats = new List<HeroStatId>(new HeroStatId[] {HeroStatId.Health, HeroStatId.Mana, HeroStatId.Melee, HeroStatId.Spell});
	public static List<HeroStatId> systemBossStats = new List<HeroStatId>(new HeroStatId[] {HeroStatId.Health, HeroStatId.Mana, HeroStatId.Melee, HeroStatId.Spell});
	public static List<HeroStatId> staminaStats = new List<HeroStatId>(new HeroStatId[] {HeroStatId.Melee, HeroStatId.Spell});
	public static List<HeroStatId> versusLevelStats = new List<HeroStatId>(new HeroStatId[] {HeroStatId.Health, HeroStatId.Mana, HeroStatId.Melee, HeroStatId.Spell});

	/// <summary>
	/// Keys are stamina thresholds and values are rates. ApplyStamina takes the first entry whose
	/// key is at or above the saved stamina and subtracts 1, so stamina 0.4 gives 0.7 - 1 = -0.3.
	/// </summary>
	public static Dictionary<float, float> STAMINA_RATES = new Dictionary<float, float>(){{0.2f, 0.2f}, {0.5f, 0.7f}, 
		{0.9f, 1f}, {1f, 1.2f}};

	/// <summary>
	/// Totals after every layer. CalcStats replaces this and all the per-layer dictionaries below
	/// on each call, so references obtained earlier keep the old values.
	/// </summary>
	private Dictionary<HeroStatId, float> _finalStats;
	public Dictionary<HeroStatId, float> finalStats {get {return _finalStats;}}
	private Dictionary<HeroStatId, float> _baseStats;
	public Dictionary<HeroStatId, float> baseStats {get {return _baseStats;}}
	private Dictionary<HeroStatId, float> _addedStats_heroBonus;
	public Dictionary<HeroStatId, float> addedStats_heroBonus {get {return _addedStats_heroBonus;}}
	private Dictionary<HeroStatId, float> _addedStats_heroLevel;
	public Dictionary<HeroStatId, float> addedStats_heroLevel {get {return _addedStats_heroLevel;}}	
	private Dictionary<HeroStatId, float> _addedStats_upgrade;
	public Dictionary<HeroStatId, float> addedStats_upgrade {get {return _addedStats_upgrade;}}
	private Dictionary<HeroStatId, float> _addedStats_emblem;
	public Dictionary<HeroStatId, float> addedStats_emblem {get {return _addedStats_emblem;}}
	private Dictionary<HeroStatId, float> _addedStats_consumable;
	public Dictionary<HeroStatId, float> addedStats_consumable {get {return _addedStats_consumable;}}
	private Dictionary<HeroStatId, float> _addedStats_buff;
	public Dictionary<HeroStatId, float> addedStats_buff {get {return _addedStats_buff;}}
	private Dictionary<HeroStatId, float> _addedStats_classOp;
	public Dictionary<HeroStatId, float> addedStats_classOp {get {return _addedStats_classOp;}}
	private Dictionary<HeroStatId, float> _addedStats_stamina;
	public Dictionary<HeroStatId, float> addedStats_stamina {get {return _addedStats_stamina;}}
	private Dictionary<HeroStatId, float> _addedStats_powerMult;
	public Dictionary<HeroStatId, float> addedStats_powerMult {get {return _addedStats_powerMult;}}
	private Dictionary<HeroStatId, float> _addedStats_systemBoss;
	public Dictionary<HeroStatId, float> addedStats_systemBoss {get {return _addedStats_systemBoss;}}
	private Dictionary<HeroStatId, float> _addedStats_versusLevel;
	public Dictionary<HeroStatId, float> addedStats_versusLevel {get {return _addedStats_versusLevel;}}

	/// <summary>
	/// Set from config at the start of each CalcStats; used for the fire crit additions and for
	/// class opposition.
	/// </summary>
	private HeroClass _heroClass;
	private HeroClass heroClass{get {return _heroClass;}}
	private int _powerRating;
	public int powerRating {get {return _powerRating;}}	
	/// <summary>
	/// Each prAdd value is the power rating of one layer's dictionary alone, computed at the end of
	/// CalcStats.
	/// </summary>
	private int _prAdd_base;
	public int prAdd_base {get {return _prAdd_base;}}
	private int _prAdd_heroBonus;
	public int prAdd_heroBonus {get {return _prAdd_heroBonus;}}
	private int _prAdd_heroLevel;
	public int prAdd_heroLevel {get {return _prAdd_heroLevel;}}
	private int _prAdd_upgrade;
	public int prAdd_upgrade {get {return _prAdd_upgrade;}}
	private int _prAdd_emblem;
	public int prAdd_emblem {get {return _prAdd_emblem;}}
	private int _prAdd_consumable;
	public int prAdd_consumable {get {return _prAdd_consumable;}}
	private int _prAdd_buff;
	public int prAdd_buff {get {return _prAdd_buff;}}
	private int _prAdd_classOp;
	public int prAdd_classOp {get {return _prAdd_classOp;}}
	private int _prAdd_stamina;
	public int prAdd_stamina {get {return _prAdd_stamina;}}
	private int _prAdd_powerMult;
	public int prAdd_powerMult {get {return _prAdd_powerMult;}}
	private int _prAdd_systemBoss;
	public int prAdd_systemBoss {get {return _prAdd_systemBoss;}}
	private int _prAdd_versusLevel;
	public int prAdd_versusLevel {get {return _prAdd_versusLevel;}}

	public string heroId;
	public int heroLevel;
	public GameType gameType;
	public bool isPlayer;
	public GalaxyEnemyNode node;
	public int versusGameIndex = 1;
	public string enemyHeroId;

	public HeroLevelStats heroLevelStats;
	public HeroStatUpgrades upgradeStats;
	public EmblemStats emblemStats;
	public ConsumableStats consumableStats;
	public BuffStats buffStats;

	/// <summary>
	/// Hero id from the last CalcStats; if heroId differs, the next calculation rebuilds the
	/// emblem, consumable and buff sources.
	/// </summary>
	private string calculatedHeroId;
	/// <summary>
	/// Only assigned by ApplyStamina, so it stays 0 except for a player in Galaxy mode.
	/// </summary>
	private float curStamina;

	/// <summary>
	/// A heroLevel below zero means the level is looked up in CalcStats. The supplied stat sources
	/// are only defaults, because the first CalcStats may replace them. The Galaxy enemy check only
	/// logs and still calculates.
	/// </summary>
	public HeroStats(string heroId, 
				     int heroLevel = -1, 
				     GameType gameType = GameType.Training, 
				     bool isPlayer = true, 
				     GalaxyEnemyNode node = null, 
				     int versusGameIndex = 1, 
				     HeroStatUpgrades upgradedStats = null, 
				     EmblemStats emblemStats = null, 
				     ConsumableStats consumableStats = null, 
				     BuffStats buffStats = null,
				     string enemyHeroId = null)
	{	
		this.heroId = heroId;
		this.heroLevel = heroLevel;
		this.gameType = gameType;
		this.isPlayer = isPlayer;
		this.node = node;
		this.versusGameIndex = versusGameIndex;
		this.upgradeStats = upgradedStats;
		this.emblemStats = emblemStats;
		this.consumableStats = consumableStats;
		this.buffStats = buffStats;
		this.enemyHeroId = enemyHeroId;

		if (gameType == GameType.Galaxy && !isPlayer && node == null)
			UnityEngine.Debug.LogError("ERROR: node is required if gameType is Galaxy and is not player.");

		CalcStats();
	}

	/// <summary>
	/// Level -1 makes CalcStats read the saved level, and the null upgrades make it load the saved
	/// upgrades for heroId.
	/// </summary>
	public static HeroStats GetPlayerHeroStats(string heroId, GameType gameType = GameType.Training, string opponentId = null)
	{
		// RULE: stamina only applied in solo player mode
		return new HeroStats(heroId, -1, gameType, true, null, 1, null, null, null, null, opponentId);
	}

	public static HeroStats GetEnemyHeroStats(string heroId, GameType gameType = GameType.Training, string opponentId = null, GalaxyEnemyNode node = null, int versusGameIndex = 1)
	{
		// RULE: stamina not applied in enemy hero mode
		return new HeroStats(heroId, -1, gameType, false, node, versusGameIndex, null, null, null, null, opponentId);
	}

	/// <summary>
	/// Uses the configured maximum hero level and the same maximum upgrade level for all six stats.
	/// For a Galaxy enemy with a node, CalcStats overrides both with the node's level and upgrade.
	/// </summary>
	public static HeroStats GetMaxHeroStats(string heroId, GameType gameType = GameType.Training, string opponentId = null, GalaxyEnemyNode node = null, int versusGameIndex = 1)
	{
		// RULE: max level/upgrade and stamina not applied in enemy hero mode
		UnityEngine.Debug.Log("GET MAX HERO STATS " + heroId);
		return new HeroStats(heroId, ConfigManager.maxHeroLevel, gameType, false, node, versusGameIndex, 
			             HeroStatUpgrades.GetAIStats(ConfigManager.maxUpgradeLevel), 
			             null, null, null, opponentId);
	}
	/// <summary>
	/// With the defaults, level 5 and upgrade level 50 are used. As with GetMaxHeroStats, a Galaxy
	/// node overrides them.
	/// </summary>
	public static HeroStats GetLinearHeroStats(string heroId, GameType gameType = GameType.Training, string opponentId = null, GalaxyEnemyNode node = null, int versusGameIndex = 1, int heroLevel = 5, int upgradeLevel = 50)
	{
		// RULE: stamina not applied in enemy hero mode
		UnityEngine.Debug.Log("GET LINEAR HERO STATS " + heroId);
		return new HeroStats(heroId, heroLevel, gameType, false, node, versusGameIndex, 
			             HeroStatUpgrades.GetAIStats(upgradeLevel), 
			             null, null, null, opponentId);
	}

	/// <summary>
	/// Rebuilds every stat dictionary and power rating from the current public fields, so callers
	/// can change heroId, heroLevel, gameType or the stat sources and call it again.
	/// </summary>
	public void CalcStats()
	{
		bool reinit = false;

		// On the first call calculatedHeroId is still null, so reinit is true and the emblem is
		// always rebuilt, along with consumables and buffs for a Galaxy player.
		if (heroId != calculatedHeroId)
			reinit = true;

		_heroClass = ConfigManager.GetHeroClass(heroId);

		Array allStats = Enum.GetValues(typeof(HeroStatId));

		_baseStats = new Dictionary<HeroStatId, float>();
		_finalStats = new Dictionary<HeroStatId, float>();
		_addedStats_heroBonus = new Dictionary<HeroStatId, float>();
		_addedStats_heroLevel = new Dictionary<HeroStatId, float>();
		_addedStats_upgrade = new Dictionary<HeroStatId, float>();
		_addedStats_emblem = new Dictionary<HeroStatId, float>();
		_addedStats_consumable = new Dictionary<HeroStatId, float>();
		_addedStats_buff = new Dictionary<HeroStatId, float>();
		_addedStats_classOp = new Dictionary<HeroStatId, float>();
		_addedStats_stamina = new Dictionary<HeroStatId, float>();
		_addedStats_powerMult = new Dictionary<HeroStatId, float>();
		_addedStats_systemBoss = new Dictionary<HeroStatId, float>();
		_addedStats_versusLevel = new Dictionary<HeroStatId, float>();

		// These three rates start at 1, so the loop below adds the computed value on top of 1
		// instead of storing it directly.
		finalStats.Add(HeroStatId.DebuffDurRate, 1f);
		finalStats.Add(HeroStatId.UltiChargeRate, 1f);
		finalStats.Add(HeroStatId.ExpRate, 1f);
		
		// A Galaxy enemy with a node always takes the node's level, whatever was passed in.
		// Otherwise a negative level is read from the save, for an enemy from enemyHeroId's level,
		// and it stays negative if neither applies.
		if (gameType == GameType.Galaxy && !isPlayer && node != null)
		{
			heroLevel = node.level;
		}
		else if (heroLevel < 0)
		{
			if (isPlayer)
			{
				heroLevel = ConfigManager.GetHeroLevel(heroId);
			}
			else if (!string.IsNullOrEmpty(enemyHeroId))
			{
				heroLevel = ConfigManager.GetHeroLevel(enemyHeroId);
			}
		}

		// The level object is kept between calls and only recalculated for the new level.
		if (heroLevelStats == null)
		{
			heroLevelStats = new HeroLevelStats(heroLevel);
		}
		else
		{
			heroLevelStats.CalcStats(heroLevel);
		}

		// A Galaxy node enemy always gets fresh uniform upgrades from the node. Anyone else keeps
		// an upgrade object that was passed in or calculated earlier, so saved upgrades are read
		// only while it is null.
		if (gameType == GameType.Galaxy && !isPlayer && node != null)
		{
			// RULE: enemy uses the node's upgrade level
			upgradeStats = HeroStatUpgrades.GetAIStats(node.upgrade);
		}
		else if (upgradeStats == null)
		{
			upgradeStats = HeroStatUpgrades.GetPlayerStats(heroId);
		}

		// On a recalculation for the same hero the emblem stays, so a versus emblem chosen by the
		// random roll in InitEmblem is kept.
		if (emblemStats == null || reinit)
		{
			emblemStats = InitEmblem();
		}

		// When reinit is true but the mode is not a Galaxy player, the existing consumableStats is
		// left as it was, including one passed to the constructor.
		if (consumableStats == null || reinit)
		{
			// RULE: only player get consumables stats (loaded prior to scene)
			if (gameType == GameType.Galaxy && isPlayer)
			{
				consumableStats = ConsumableStats.GetPlayerStats();
			}
		}

		if (buffStats == null || reinit)
		{
			// RULE: only player get buff stats (set in the middle of battle)
			if (gameType == GameType.Galaxy && isPlayer)
			{
				buffStats = new BuffStats(gameType, isPlayer);
			}
		}

		// For each stat id the layers run in a fixed order, so the emblem, consumable and buff
		// percentages apply to the value after level and upgrade additions, and the hero bonus
		// applies after all of them.
		foreach (HeroStatId id in allStats)
		{
			baseStats[id] = ConfigManager.GetBaseStat(heroId, id);
			float curValue = baseStats[id];

			if (UpgradableHeroStats.Contains(id))
			{
				addedStats_heroLevel.AddOrSet(id, heroLevelStats.addedValues[id]);
				curValue = Utils.AddStat(id, curValue, addedStats_heroLevel[id]);
			}

			if (upgradeStats != null && upgradeStats.addedValues.ContainsKey(id))
			{
				addedStats_upgrade.AddOrSet(id, upgradeStats.addedValues[id]);
				curValue = Utils.AddStat(id, curValue, addedStats_upgrade[id]);
			}

			// EmblemStats.CalcRates gives every stat id a rate, 0 if it is not configured, so this
			// step runs for every stat whenever an emblem exists. For example, current 800 at rate
			// 0.15 adds 120.
			if (emblemStats != null && emblemStats.rates.ContainsKey(id))
			{
				addedStats_emblem.AddOrSet(id, emblemStats.GetAddedValue(id, curValue));
				curValue = Utils.AddStat(id, curValue, addedStats_emblem[id]);
			}

			if (consumableStats != null && consumableStats.rates.ContainsKey(id))
			{
				addedStats_consumable.AddOrSet(id, consumableStats.GetAddedValue(id, curValue));
				curValue = Utils.AddStat(id, curValue, addedStats_consumable[id]);
			}

			if (buffStats != null && buffStats.rates.ContainsKey(id))
			{
				addedStats_buff.AddOrSet(id, buffStats.GetAddedValue(id, curValue));
				curValue = Utils.AddStat(id, curValue, addedStats_buff[id]);
			}
			
			if (UpgradableHeroStats.Contains(id))
			{
				// A configured bonus of 1.1 becomes 0.1. On Health at 500 this adds 50; on a
				// non-absolute stat the raw 0.1 goes to Utils.AddStat.
				float heroBonus = ConfigManager.GetHeroStatBonus(heroId, id) - 1f;
				addedStats_heroBonus.AddOrSet(id, (absoluteStats.Contains(id) ? curValue * heroBonus : heroBonus));
				curValue = Utils.AddStat(id, curValue, addedStats_heroBonus[id]);
			}

			// Only the three pre-seeded rates already have keys here; for those the computed value
			// is added to their starting 1.
			if (finalStats.ContainsKey(id))
			{
				finalStats[id] += curValue;
			}
			else
			{
				finalStats.Add(id, curValue);
			}
		}

		// Each of the following steps reads finalStats as left by the step before, so the order
		// matters. For example, the system boss rate applies to values already raised by the power
		// multiplier, and stamina applies after class opposition.
		ApplyPowerMult();		
		ApplySystemBoss();		
		ApplyVersusLevel();
		if (heroClass == HeroClass.FIRE)
		{
			// Works on the total after versus level and before class opposition; the key exists
			// because the loop filled every stat id.
			finalStats[HeroStatId.CritRate] += ConfigManager.CONFIG_Game["fireCritRateAdd"].ToFloat();
			finalStats[HeroStatId.CritMult] += ConfigManager.CONFIG_Game["fireCritMultAdd"].ToFloat();
		}		
		ApplyClassOpposition();
		ApplyStamina();

		// The total rating comes from finalStats and each layer is rated separately, so the prAdd
		// values are a per-source breakdown. A layer that did not apply has an empty dictionary.
		_powerRating = ConfigManager.GetPowerRatingFromStats(heroId, finalStats);
		_prAdd_base = ConfigManager.GetPowerRatingFromStats(heroId, baseStats);
		_prAdd_heroBonus = ConfigManager.GetPowerRatingFromStats(heroId, addedStats_heroBonus);
		_prAdd_heroLevel = ConfigManager.GetPowerRatingFromStats(heroId, addedStats_heroLevel);
		_prAdd_upgrade = ConfigManager.GetPowerRatingFromStats(heroId, addedStats_upgrade);
		_prAdd_emblem = ConfigManager.GetPowerRatingFromStats(heroId, addedStats_emblem);
		_prAdd_consumable = ConfigManager.GetPowerRatingFromStats(heroId, addedStats_consumable);
		_prAdd_buff = ConfigManager.GetPowerRatingFromStats(heroId, addedStats_buff);
		_prAdd_classOp = ConfigManager.GetPowerRatingFromStats(heroId, addedStats_classOp);
		_prAdd_stamina = ConfigManager.GetPowerRatingFromStats(heroId, addedStats_stamina);
		_prAdd_powerMult = ConfigManager.GetPowerRatingFromStats(heroId, addedStats_powerMult);
		_prAdd_systemBoss = ConfigManager.GetPowerRatingFromStats(heroId, addedStats_systemBoss);
		_prAdd_versusLevel = ConfigManager.GetPowerRatingFromStats(heroId, addedStats_versusLevel);

		// Recorded after the calculation, so the next call rebuilds sources only if heroId has
		// changed since.
		calculatedHeroId = heroId;

		{
			UnityEngine.Debug.Log("CALC HEROSTATS: " + this.ToString());
		}
	}

	/// <summary>
	/// Debug text with the inputs, the power ratings and every final stat. Stamina is appended only
	/// in the case where ApplyStamina sets it.
	/// </summary>
	public override string ToString()
	{
		string str = "\n";
		str += "heroId " + heroId + ", heroLevel " + heroLevel + ", gameType " + gameType.ToString() + ", isPlayer " + isPlayer + ", node " + node 
			+ ", enemyHeroId " + enemyHeroId + ", versusGameIndex " + versusGameIndex + ",\npowerRating " + powerRating 
			+ ", prAdd_base " + prAdd_base + ", prAdd_heroBonus " + prAdd_heroBonus + ", prAdd_classOp " 
			+ prAdd_classOp + ", prAdd_stamina " + prAdd_stamina + ", prAdd_systemBoss " + prAdd_systemBoss + ", prAdd_buff " + prAdd_buff + ", prAdd_consumable " + prAdd_consumable + ", prAdd_upgrade " + prAdd_upgrade + ", prAdd_emblem " 
			+ prAdd_emblem + ", prAdd_heroLevel " + prAdd_heroLevel + ", prAdd_powerMult " + prAdd_powerMult + ", prAdd_versusLevel " + prAdd_versusLevel;
		str += "\nSTATS:";
		int i = 0;
		foreach(KeyValuePair<HeroStatId, float> statKVP in finalStats)
		{
			str += (i > 0 ? ", " : " ") + statKVP.Key.ToString() + " " + statKVP.Value;
			i ++;
		}
		if (isPlayer && gameType == GameType.Galaxy)
		{
			str += ", stamina " + curStamina;
		}
		str += "\n\n";
		return str;
	}

	/// <summary>
	/// A multiplier of 1.25 becomes a rate of 0.25 for Health, Mana, Melee and Spell, and a
	/// multiplier of exactly 1 skips the step.
	/// </summary>
	private void ApplyPowerMult()
	{
		if (!isPlayer && gameType == GameType.Galaxy && node.powerMult != 1f)
		{
			float powerMult = node.powerMult - 1f;		
			_addedStats_powerMult = ApplyStatsMultToFinal(powerMult, HeroStats.powerMultStats);
		}
	}

	/// <summary>
	/// Save status 1 raises the boss by the configured strengthen rate. Status -1 lowers it by half
	/// that rate, so 0.2 gives -0.1. Any other status applies a rate of 0.
	/// </summary>
	private void ApplySystemBoss()
	{
		if (!isPlayer && gameType == GameType.Galaxy && node.isSystemBoss)
		{
			float systemRate = 0f;
			int status = ConfigManager.GetSystemBossBuffStatus(node.planet.systemId);
			if (status == 1)
			{
				systemRate = ConfigManager.systemBossStrengthenRate;
			}
			else if (status == -1)
			{
				systemRate = -ConfigManager.systemBossStrengthenRate / 2f;
			}
			_addedStats_systemBoss = ApplyStatsMultToFinal(systemRate, HeroStats.systemBossStats);
		}
	}

	/// <summary>
	/// Versus enemies grow with the game index: index 1 gives 0, and index 3 with a configured rate
	/// of 0.1 gives 0.2.
	/// </summary>
	private void ApplyVersusLevel()
	{
		if (!isPlayer && gameType == GameType.Versus)
		{
			float incrRate = 1f;
			incrRate = (versusGameIndex - 1) * ConfigManager.CONFIG_Game["versusIncrRate"].ToFloat();
			_addedStats_versusLevel = ApplyStatsMultToFinal(incrRate, HeroStats.versusLevelStats);
		}
	}

	/// <summary>
	/// Adds the deltas from GetAddedStatsMult straight into finalStats and returns them so the
	/// caller can store that layer. Every listed id must already be a key in finalStats.
	/// </summary>
	private Dictionary<HeroStatId, float> ApplyStatsMultToFinal(float mult, List<HeroStatId> statIds = null, bool isMultiply = false)
	{
		if (statIds == null)
		{
			statIds = HeroStats.UpgradableHeroStats;
		}
			
		Dictionary<HeroStatId, float> addedStatsMult = GetAddedStatsMult(mult, statIds, finalStats, isMultiply);
		foreach (HeroStatId id in statIds)
		{
			finalStats[id] += addedStatsMult[id];
		}
		return addedStatsMult;
	}

	/// <summary>
	/// Builds deltas for the listed stats without changing oriStats. Each delta is Utils.AddStat of
	/// the original and the computed value, minus the original, so it shows how AddStat combines
	/// them.
	/// </summary>
	private Dictionary<HeroStatId, float> GetAddedStatsMult(float mult, List<HeroStatId> statIds, Dictionary<HeroStatId, float> oriStats, bool isMultiply = false)
	{
		Dictionary<HeroStatId, float> addedStatsMult = new Dictionary<HeroStatId, float>();
		foreach (HeroStatId id in statIds)
		{
			// The rate is scaled by the original for absolute stats or when isMultiply is set,
			// unless the original is zero, in which case the raw rate is passed.
			float value = ((absoluteStats.Contains(id) || isMultiply) && oriStats[id] != 0f ? mult * oriStats[id] : mult);
			addedStatsMult.Add(id, Utils.AddStat(id, oriStats[id], value) - oriStats[id]);
		}
		return addedStatsMult;
	}

	/// <summary>
	/// Chooses the emblem from the mode. A player gets their saved emblem, a Galaxy boss its planet
	/// drop, and a versus enemy a random roll. It returns null when no emblem id is found.
	/// </summary>
	private EmblemStats InitEmblem()
	{
		EmblemStats stats = null;

		string emblemId = null;
		int emblemLevel = 0;
		bool isEmblemFree = false;
		
		if (isPlayer)
		{
			if (ConfigManager.DATA_GAMESAVE["bosses"].ContainsKey(heroId))
			{
				emblemId = ConfigManager.DATA_GAMESAVE["bosses"][heroId]["emblem"].ToString();
			}
		}
		else if (gameType == GameType.Galaxy)
		{
			// Non-boss Galaxy enemies get no emblem. A boss uses the planet's drop type, or the
			// configured free emblem if the player has unlocked none yet.
			if (node.isBoss)
			{
				if (node.planet.planetConfig.ContainsKey("dropType"))
				{
					emblemId = node.planet.planetConfig["dropType"].ToString();
				}
				else if (ConfigManager.GetTotalUnlockedEmblems() == 0)
				{
					emblemId = ConfigManager.CONFIG_Game["freeEmblemDropType"].ToString();
					isEmblemFree = true;
				}
			}
		}
		else if (gameType == GameType.Versus)
		{
			float dropChance = 0f;
			// Level 1 never gets an emblem, and level 2 has a chance of 0.25 + 2/5 = 0.65. From
			// level 4 upward the chance is above 1, so an emblem is always given.
			dropChance = (heroLevel > 1 ? 0.25f + heroLevel / 5f : 0f);
			// Weighted roll over all configured emblems: the hero's favorite has weight count/4
			// and the rest weight 1, so with 8 emblems the favorite weighs 2.
			float[] rates = new float[ConfigManager.CONFIG_Equips["emblem"].Count];
			int favEIndex = ConfigManager.CONFIG_Equips["emblem"].GetIndexByKey(ConfigManager.CONFIG_CHARACTERS[heroId]["favoriteEmblem"].ToString());
			for (int i = 0; i < rates.Length; i ++)
			{
				rates[i] = (i == favEIndex ? rates.Length / 4f : 1f);
			}
			// The index is rolled every time, but the emblem is only kept when the drop check
			// below passes.
			int rolledIndex = Utils.RollChance(rates);
			if (dropChance >= UnityEngine.Random.value)
			{	
				emblemId = ConfigManager.CONFIG_Equips["emblem"].GetKeyByIndex(rolledIndex);
			}
		}

		if (!string.IsNullOrEmpty(emblemId))
		{
			if (isPlayer)
			{
				emblemLevel = ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][emblemId].ToInt();
			}
			else if (gameType == GameType.Galaxy)
			{
				if (!isEmblemFree)
				{
					// Unity's integer Random.Range excludes its upper bound, so the +1 makes the
					// planet's maximum drop level reachable.
					emblemLevel = UnityEngine.Random.Range(node.planet.planetConfig["dropLevel"][0].ToInt(), node.planet.planetConfig["dropLevel"][1].ToInt() + 1);
				}
				else
				{
					emblemLevel = 1;
				}
			}
			else
			{
				emblemLevel = UnityEngine.Mathf.RoundToInt((heroLevel / 5f) * ConfigManager.maxEmblemLevel);
			}

			if (emblemLevel > 1)
			{
				emblemLevel = 1;
			}
							
			stats = new EmblemStats(emblemId, emblemLevel);
		}

		return stats;
	}

	/// <summary>
	/// Runs only when an opponent is set. If compareClasses rates this hero's class above the
	/// opponent's, the configured bonus is added to Health, Melee and Spell.
	/// </summary>
	private void ApplyClassOpposition()
	{
		if (string.IsNullOrEmpty(enemyHeroId))
		{
			return;
		}

		HeroClass enemyHeroClass = ConfigManager.GetHeroClass(enemyHeroId);
		if (ConfigManager.compareClasses(heroClass, enemyHeroClass) > 0)
		{
			_addedStats_classOp = ApplyStatsMultToFinal(ConfigManager.classOppositionBonus, HeroStats.classOpStats);
			switch (heroClass)
			{
				case HeroClass.FIRE:
					break;
				case HeroClass.DARK:
					break;
				case HeroClass.TOXIC:
					break;
				case HeroClass.ICE:
					break;
				case HeroClass.BLOOD:
					break;
				case HeroClass.ELECTRIC:
					break;
			}
		}
	}

	/// <summary>
	/// Applies only to a player in Galaxy mode and reads the hero's saved stamina from the save
	/// data.
	/// </summary>
	private void ApplyStamina()
	{
		if (!isPlayer || gameType != GameType.Galaxy)
		{
			return;
		}

		curStamina = ConfigManager.DATA_GAMESAVE["bosses"][heroId]["stamina"].ToFloat();
		float incrRate = 0f;
		// The entries are checked as the dictionary enumerates them. Stamina above every key,
		// which is above 1, leaves the rate at 0.
		foreach (KeyValuePair<float, float> kvp in STAMINA_RATES)
		{
			if (curStamina <= kvp.Key)
			{
				incrRate = kvp.Value - 1f;
				break;
			}
		}

		// isMultiply scales the rate by the current values, so with Melee at 100 and a rate of
		// -0.3, -30 is passed to Utils.AddStat.
		_addedStats_stamina = ApplyStatsMultToFinal(incrRate, HeroStats.staminaStats, true);
	}

	/// <summary>
	/// Builds a Galaxy player hero with explicit upgrades, emblem, consumables and buffs and logs
	/// the Health value of each layer. Because reinit is true on the first calculation, the passed
	/// emblem, consumables and buffs are rebuilt from the save and config.
	/// </summary>
	public static void Test()
	{
		HeroStats stats = new HeroStats("Goku", 5, GameType.Galaxy, true, ConfigManager.mapPool["0_1"].nodes[1], 1, new HeroStatUpgrades(50, 50, 50, 50, 50, 50), new EmblemStats("0", 10), new ConsumableStats(new string[]{"dmg_1", "tf_1"}), new BuffStats(GameType.Galaxy, true));
		float hp = stats.finalStats[HeroStatId.Health];
		float hpOri = stats.baseStats[HeroStatId.Health];
		float hpUpg = stats.addedStats_upgrade[HeroStatId.Health];
		float hpUpgComp = stats.upgradeStats.addedValues[HeroStatId.Health];
		float hpEmb = stats.addedStats_emblem[HeroStatId.Health];
		float hpCon = stats.addedStats_consumable[HeroStatId.Health];
		float hpBuff = stats.addedStats_buff[HeroStatId.Health];
		UnityEngine.Debug.Log("TEST HeroStats: " + hp + " " + hpOri + " " + hpUpg + " " + hpEmb + " " + hpCon + " " + hpBuff);
	}
}

/// <summary>
/// Level layer: every upgradable stat gets the configured upgrade amount for ten times the hero
/// level, so level 5 uses amount 50.
/// </summary>
public class HeroLevelStats
{
	private int heroLevel;
	public Dictionary<HeroStatId, float> addedValues;

	public HeroLevelStats(int heroLevel)
	{
		this.heroLevel = heroLevel;
		addedValues = new Dictionary<HeroStatId, float>();
		CalcStats(heroLevel);
	}

	/// <summary>
	/// Entries are overwritten in the same dictionary, so HeroStats can reuse one instance when the
	/// level changes.
	/// </summary>
	public void CalcStats(int heroLevel)
	{
		foreach (HeroStatId statId in HeroStats.UpgradableHeroStats)
		{
			addedValues.AddOrSet(statId, ConfigManager.GetUpgradeAmount(statId.ToString(), 10 * heroLevel));
		}
	}
}

/// <summary>
/// Upgrade layer: one level per upgradable stat, turned into flat added values with the configured
/// upgrade amounts.
/// </summary>
public class HeroStatUpgrades
{
	public Dictionary<HeroStatId, int> upgradeLevels;
	public Dictionary<HeroStatId, float> addedValues;

	public HeroStatUpgrades(int HealthLevel = 0, int ManaLevel = 0, int ArmorLevel = 0, int ResistLevel = 0, int MeleeLevel = 0, int SpellLevel = 0)
	{
		upgradeLevels = new Dictionary<HeroStatId, int>();
		upgradeLevels.Add(HeroStatId.Health, HealthLevel);
		upgradeLevels.Add(HeroStatId.Mana, ManaLevel);
		upgradeLevels.Add(HeroStatId.Armor, ArmorLevel);
		upgradeLevels.Add(HeroStatId.Resist, ResistLevel);
		upgradeLevels.Add(HeroStatId.Melee, MeleeLevel);
		upgradeLevels.Add(HeroStatId.Spell, SpellLevel);
		CalcStats();
	}

	public void CalcStats()
	{
		addedValues = new Dictionary<HeroStatId, float>();
		foreach (HeroStatId statId in HeroStats.UpgradableHeroStats)
		{
			addedValues.Add(statId, ConfigManager.GetUpgradeAmount(statId.ToString(), upgradeLevels[statId]));
		}
	}

	/// <summary>
	/// A hero with no save entry gets all six levels at 0. Otherwise each level is read by the
	/// stat's enum name from the hero's saved upgrades.
	/// </summary>
	public static HeroStatUpgrades GetPlayerStats(string heroId)
	{
		if (!ConfigManager.DATA_GAMESAVE["bosses"].ContainsKey(heroId))
		{
			return new HeroStatUpgrades();
		}
		return new HeroStatUpgrades(ConfigManager.DATA_GAMESAVE["bosses"][heroId]["upgrades"][HeroStatId.Health.ToString()].ToInt(),
					                ConfigManager.DATA_GAMESAVE["bosses"][heroId]["upgrades"][HeroStatId.Mana.ToString()].ToInt(),
					                ConfigManager.DATA_GAMESAVE["bosses"][heroId]["upgrades"][HeroStatId.Armor.ToString()].ToInt(),
					                ConfigManager.DATA_GAMESAVE["bosses"][heroId]["upgrades"][HeroStatId.Resist.ToString()].ToInt(),
					                ConfigManager.DATA_GAMESAVE["bosses"][heroId]["upgrades"][HeroStatId.Melee.ToString()].ToInt(),
					                ConfigManager.DATA_GAMESAVE["bosses"][heroId]["upgrades"][HeroStatId.Spell.ToString()].ToInt());
	}

	/// <summary>
	/// Gives all six stats the same level, as used for AI and maximum-stat heroes.
	/// </summary>
	public static HeroStatUpgrades GetAIStats(int upgradeLevel)
	{
		return new HeroStatUpgrades(upgradeLevel, upgradeLevel, upgradeLevel, upgradeLevel, upgradeLevel, upgradeLevel);
	}
}

/// <summary>
/// Emblem layer: percentage rates per stat from the emblem config, applied to the running value.
/// </summary>
public class EmblemStats
{
	public string emblemId;
	public int emblemLevel;
	public Dictionary<HeroStatId, float> rates;

	public EmblemStats(string emblemId, int emblemLevel)
	{
		this.emblemId = emblemId;
		this.emblemLevel = emblemLevel;
		CalcRates();
	}

	/// <summary>
	/// Every stat id gets an entry. Configured values are percentages, so 15 becomes 0.15, and
	/// missing stats get 0.
	/// </summary>
	public void CalcRates()
	{
		rates = new Dictionary<HeroStatId, float>();
		Array statIds = Enum.GetValues(typeof(HeroStatId));
		LitJson.JsonData statLevels = ConfigManager.CONFIG_Equips["emblem"][emblemId]["stats"];
		foreach (HeroStatId id in statIds)
		{
			string idStr = id.ToString();
			rates.Add(id, (statLevels.ContainsKey(idStr) ? statLevels[idStr].ToFloat() * 0.01f : 0f));
		}
	}

	/// <summary>
	/// Returns an amount to add, not a new total: rate 0.15 on 800 gives 120.
	/// </summary>
	public float GetAddedValue(HeroStatId statId, float oriValue)
	{
		return rates[statId] * oriValue;
	}

	/// <summary>
	/// Returns null when the hero has no save entry or no equipped emblem id. Otherwise it uses the
	/// level saved for that emblem.
	/// </summary>
	public static EmblemStats GetPlayerStats(string heroId)
	{
		if (ConfigManager.DATA_GAMESAVE["bosses"].ContainsKey(heroId))
		{
			string emblemId = ConfigManager.DATA_GAMESAVE["bosses"][heroId]["emblem"].ToString();
			if (!string.IsNullOrEmpty(emblemId))
			{
				int emblemLevel = ConfigManager.DATA_GAMESAVE["equipped"]["emblems"][emblemId].ToInt();
				return new EmblemStats(emblemId, emblemLevel);
			}
		}
		return null;
	}
}
