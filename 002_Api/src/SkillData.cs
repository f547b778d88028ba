/*
 * Builds a skill record from one JSON object by copying each recognised key into a typed field.
 * FromJson first creates an instance that holds the declared defaults. It then overwrites a field
 * only when its key exists, using four small helpers that share one pattern. Keys not listed here
 * are ignored. A new field needs both a declaration and a read line in FromJson, or it always
 * keeps its default.
 */
using System;
using LitJson;

/// <summary>
/// One small skill from CONFIG_SKILLS["small"][id]. Every key is optional except "id" and
/// "type"; an absent key leaves the default below.
/// </summary>
public class SkillData
{
	/// <summary>
	/// Read with no ContainsKey check, so every config entry must carry id and type.
	/// </summary>
	public string id;
	public string type;
	/// <summary>
	/// Left null when the config has no trackOverride key.
	/// </summary>
	public string trackOverride;
	/// <summary>
	/// TrackType.None, the enum's zero value, unless the config names another member.
	/// </summary>
	public TrackType trackType;

	public bool trackable;
	public bool isUlti;
	public bool isInstant;
	public bool isTeleport;
	public bool isHorizontalBomb;
	public bool stopOnTarget;
	public bool requireWeapon;
	public bool hasChargeEffect;
	public bool carryOwner;
	public bool backstabCrit;
	public bool forceCrit;
	public bool knockdownCrit;
	public bool canKnockdown;
	public bool ignoreWalls;
	public bool hideIndicator;
	public bool canPierceOnGround;
	public bool canBeamPierceShield;
	public bool addsOwnerUltiCharge;

	public float damage;
	public float mana;
	public float cooldown;
	/// <summary>
	/// maxMult, multPerSec, ultiChargeAddRate and pelletKnockdownFlyMult start at 1, not 0, so an
	/// absent key yields 1 for them.
	/// </summary>
	public float maxMult = 1f;
	public float multPerSec = 1f;
	public float minCastDist;
	public float moveSpeed;
	public float rayHeight;
	public float spread;
	public float spreadPerMult;
	public float transformDur;
	public float castTime;
	public float fireFinishingTime;
	public float ultiChargeAddRate = 1f;
	public float burnMana;
	public float vampireRate;
	public float vampireChance;
	public float pelletDelay;
	public float pelletKnockdownFlyMult = 1f;
	public int pellets;
	public int pelletLevel;
	public int pelletsToKnockdown;

	public static SkillData FromJson(JsonData data)
	{
		// The new instance carries the initializer defaults that each read below falls back to.
		var sd = new SkillData();
		sd.id = data["id"].ToString();
		sd.type = data["type"].ToString();
		sd.trackOverride = Str(data, "trackOverride", null);
		// Enum.Parse matches the member name case-sensitively, so "Vertical" parses but "vertical"
		// throws ArgumentException.
		if (data.ContainsKey("trackType")) {
			sd.trackType = (TrackType)Enum.Parse(typeof(TrackType), data["trackType"].ToString());
		}

		// Passing the field itself as the default means an absent key leaves that field unchanged.
		sd.trackable = Bool(data, "trackable", sd.trackable);
		sd.isUlti = Bool(data, "isUlti", sd.isUlti);
		sd.isInstant = Bool(data, "isInstant", sd.isInstant);
		sd.isTeleport = Bool(data, "isTeleport", sd.isTeleport);
		sd.isHorizontalBomb = Bool(data, "isHorizontalBomb", sd.isHorizontalBomb);
		sd.stopOnTarget = Bool(data, "stopOnTarget", sd.stopOnTarget);
		sd.requireWeapon = Bool(data, "requireWeapon", sd.requireWeapon);
		sd.hasChargeEffect = Bool(data, "hasChargeEffect", sd.hasChargeEffect);
		sd.carryOwner = Bool(data, "carryOwner", sd.carryOwner);
		sd.backstabCrit = Bool(data, "backstabCrit", sd.backstabCrit);
		sd.forceCrit = Bool(data, "forceCrit", sd.forceCrit);
		sd.knockdownCrit = Bool(data, "knockdownCrit", sd.knockdownCrit);
		sd.canKnockdown = Bool(data, "canKnockdown", sd.canKnockdown);
		sd.ignoreWalls = Bool(data, "ignoreWalls", sd.ignoreWalls);
		sd.hideIndicator = Bool(data, "hideIndicator", sd.hideIndicator);
		sd.canPierceOnGround = Bool(data, "canPierceOnGround", sd.canPierceOnGround);
		sd.canBeamPierceShield = Bool(data, "canBeamPierceShield", sd.canBeamPierceShield);
		sd.addsOwnerUltiCharge = Bool(data, "addsOwnerUltiCharge", sd.addsOwnerUltiCharge);

		// Example: an entry holding only id, type and damage 5 gives damage 5, mana 0 and maxMult
		// 1.
		sd.damage = Float(data, "damage", sd.damage);
		sd.mana = Float(data, "mana", sd.mana);
		sd.cooldown = Float(data, "cooldown", sd.cooldown);
		sd.maxMult = Float(data, "maxMult", sd.maxMult);
		sd.multPerSec = Float(data, "multPerSec", sd.multPerSec);
		sd.minCastDist = Float(data, "minCastDist", sd.minCastDist);
		sd.moveSpeed = Float(data, "moveSpeed", sd.moveSpeed);
		sd.rayHeight = Float(data, "rayHeight", sd.rayHeight);
		sd.spread = Float(data, "spread", sd.spread);
		sd.spreadPerMult = Float(data, "spreadPerMult", sd.spreadPerMult);
		sd.transformDur = Float(data, "transformDur", sd.transformDur);
		sd.castTime = Float(data, "castTime", sd.castTime);
		sd.fireFinishingTime = Float(data, "fireFinishingTime", sd.fireFinishingTime);
		sd.ultiChargeAddRate = Float(data, "ultiChargeAddRate", sd.ultiChargeAddRate);
		sd.burnMana = Float(data, "burnMana", sd.burnMana);
		sd.vampireRate = Float(data, "vampireRate", sd.vampireRate);
		sd.vampireChance = Float(data, "vampireChance", sd.vampireChance);
		sd.pelletDelay = Float(data, "pelletDelay", sd.pelletDelay);
		sd.pelletKnockdownFlyMult = Float(data, "pelletKnockdownFlyMult", sd.pelletKnockdownFlyMult);
		// The three int fields are read through ToInt; every other number above goes through
		// ToFloat.
		sd.pellets = Int(data, "pellets", sd.pellets);
		sd.pelletLevel = Int(data, "pelletLevel", sd.pelletLevel);
		sd.pelletsToKnockdown = Int(data, "pelletsToKnockdown", sd.pelletsToKnockdown);
		return sd;
	}

	/// <summary>
	/// Each helper returns def when the key is missing and otherwise converts the stored value with
	/// the matching To call, so all four behave alike.
	/// </summary>
	static string Str(JsonData d, string key, string def)
	{
		return d.ContainsKey(key) ? d[key].ToString() : def;
	}

	static bool Bool(JsonData d, string key, bool def)
	{
		return d.ContainsKey(key) ? d[key].ToBool() : def;
	}

	static float Float(JsonData d, string key, float def)
	{
		return d.ContainsKey(key) ? d[key].ToFloat() : def;
	}

	static int Int(JsonData d, string key, int def)
	{
		return d.ContainsKey(key) ? d[key].ToInt() : def;
	}
}
