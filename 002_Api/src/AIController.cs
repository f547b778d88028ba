using UnityEngine;
using LitJson;

/// <summary>
/// The computer's fighter (targetBC). Every reaction time it picks one move from distance,
/// height, mana, cooldowns and its flags: transform when the ultimate is full, shield against a
/// charging enemy, melee or heavy in reach, heavy from range, change height at random, charge a
/// skill and fire it once charged ("skill pursuit"), or close in / keep its range.
/// Difficulty levels come from CONFIG_AI["levels"][level] (see ApplyDifLevel).
/// </summary>
public class AIController : MonoBehaviour
{
	public BaseCharacter targetBC;
	public int aiLevel;

	public bool enableMelee = true;
	public bool enableSkills = true;
	public bool canUseHeavyRange = true;
	public bool canKnockdown = true;
	public bool canShootAtAnyRange;
	public bool alwaysMaxCharge;
	public float randomHeightChance = 0.2f;
	public float reactionTime = 0.8f;
	public float shieldChance;
	public float aimError;

	public TutorialAction tutAction = TutorialAction.None;
	/// <summary>Negative: aim with the level's error; otherwise this exact height offset.</summary>
	public float forceAimOffsetY = -1f;
	/// <summary>Above 0: every charge stops at this multiplier.</summary>
	public float targetMedMultOverride = -1f;
	/// <summary>Kame shots fired in a row while electrified; counted by BaseCharacter.</summary>
	public int electrifiedSlot1Uses;

	public float heavyRange = 3f;
	public float minShootRange = 3f;
	public float keepRange = 5f;
	public float maxPursuitTime = 4f;

	public string currentDecision = string.Empty;

	private float currentThinkTime;
	private bool isPursuingSkill;
	private float pursuitTime;
	private float pursuitRandomMult;
	private Vector2 pursuitAimOffset;

	/// <summary>
	/// Sets the flags of a difficulty level from CONFIG_AI["levels"][level] (clamped to the
	/// list). Unless ignoreOverrides, the match's forced settings in GameManager (canKnockdown,
	/// canUseHeavy, canUseShield, canUseSkill1-3; -1 = not forced) are applied on top.
	/// </summary>
	public void ApplyDifLevel(int level, bool ignoreOverrides = false)
	{
		JsonData levels = ConfigManager.CONFIG_AI["levels"];
		aiLevel = Mathf.Clamp(level, 0, levels.Count - 1);
		JsonData cfg = levels[aiLevel];
		reactionTime = cfg["reactionTime"].ToFloat();
		enableMelee = cfg["enableMelee"].ToBool();
		enableSkills = cfg["enableSkills"].ToBool();
		canUseHeavyRange = cfg["canUseHeavyRange"].ToBool();
		canKnockdown = cfg["canKnockdown"].ToBool();
		canShootAtAnyRange = cfg["canShootAtAnyRange"].ToBool();
		alwaysMaxCharge = cfg["alwaysMaxCharge"].ToBool();
		randomHeightChance = cfg["randomHeightChance"].ToFloat();
		shieldChance = cfg["shieldChance"].ToFloat();
		aimError = cfg["aimError"].ToFloat();

		if (ignoreOverrides) {
			return;
		}
		if (GameManager.canKnockdown >= 0) {
			canKnockdown = GameManager.canKnockdown > 0;
		}
		if (GameManager.canUseHeavy >= 0) {
			canUseHeavyRange = GameManager.canUseHeavy > 0;
		}
		if (GameManager.canUseShield >= 0) {
			shieldChance = GameManager.canUseShield > 0 ? shieldChance : 0f;
		}
		if (targetBC != null) {
			if (GameManager.canUseSkill1 >= 0) {
				targetBC.canSkill0 = GameManager.canUseSkill1 > 0;
			}
			if (GameManager.canUseSkill2 >= 0) {
				targetBC.canSkill1 = GameManager.canUseSkill2 > 0;
			}
			if (GameManager.canUseSkill3 >= 0) {
				targetBC.canSkill2 = GameManager.canUseSkill3 > 0;
			}
		}
	}

	/// <summary>
	/// Clears the AI's running state. Before the match starts it also sets the match's level:
	/// GameManager.aiLevel when forced, else the fighter's hero level. actNow makes the first
	/// move come at once instead of after the reaction time.
	/// </summary>
	public void InitAI(bool actNow = false)
	{
		isPursuingSkill = false;
		pursuitTime = 0f;
		electrifiedSlot1Uses = 0;
		if (!GameManager.isGameStarted && targetBC != null) {
			ApplyDifLevel(GameManager.aiLevel >= 0 ? GameManager.aiLevel : Mathf.RoundToInt(targetBC.heroLevel));
		}
		currentThinkTime = actNow ? 0f : reactionTime;
		currentDecision = "init";
	}

	/// <summary>
	/// Starts charging the selected skill at the enemy (aimOffset added to the aim); it is fired
	/// once the charge reaches the wanted multiplier.
	/// </summary>
	public void StartSkillPursuit(Vector2 aimOffset)
	{
		pursuitAimOffset = aimOffset;
		pursuitTime = 0f;
		SkillData sd = targetBC.GetSkillDataAt(targetBC.SelectedSkillSlot);
		pursuitRandomMult = Mathf.Floor(Random.Range(1f, sd.maxMult + 1f));
		AimAtEnemy();
		targetBC.StartChargingMedium();
		isPursuingSkill = true;
		currentDecision = "skill " + targetBC.SelectedSkillSlot;
	}

	void Update()
	{
		if (targetBC == null || targetBC.isDead || !GameManager.isGameStarted || GameManager.instance.isPaused) {
			return;
		}
		if (isPursuingSkill) {
			UpdatePursuit();
			return;
		}
		if (currentThinkTime > 0f) {
			currentThinkTime -= Time.deltaTime;
			return;
		}
		currentThinkTime = reactionTime * Random.Range(0.7f, 1.3f);
		Decide();
	}

	void UpdatePursuit()
	{
		pursuitTime += Time.deltaTime;
		if (pursuitTime > 0.1f && !targetBC.isChargingMedium) {
			// The fighter refused or dropped the charge.
			isPursuingSkill = false;
			return;
		}
		AimAtEnemy();
		float wanted = targetMedMultOverride > 0f ? targetMedMultOverride : (alwaysMaxCharge ? targetBC.skillDataSmall.maxMult : pursuitRandomMult);
		if (targetBC.totalMedChargeMult >= wanted || !targetBC.canChargeSkill || pursuitTime >= maxPursuitTime) {
			targetBC.ReleaseMedium(false);
			isPursuingSkill = false;
			currentThinkTime = reactionTime;
		}
	}

	void AimAtEnemy()
	{
		if (targetBC.skillDataSmall == null) {
			return;
		}
		float offsetY = forceAimOffsetY >= 0f ? forceAimOffsetY : pursuitAimOffset.y + Random.Range(-aimError, aimError);
		targetBC.targetFirePos = targetBC.bcEnemy.transform.position + new Vector3(pursuitAimOffset.x, offsetY, 0f);
	}

	void Decide()
	{
		BaseCharacter enemy = targetBC.bcEnemy;
		if (enemy == null || enemy.isDead) {
			currentDecision = "wait";
			return;
		}
		float distance = Mathf.Abs(enemy.transform.position.x - targetBC.transform.position.x);
		bool sameHeight = enemy.heightLevel == targetBC.heightLevel;
		bool isScripted = tutAction != TutorialAction.None;

		if (!isScripted && targetBC.isTransUnlocked && !targetBC.isOnTrans && targetBC.ultiCharge >= 1f) {
			currentDecision = "transform";
			targetBC.DoTransformation();
			return;
		}
		// The shield raised against a charge comes down once that charge is over.
		if (targetBC.isUsingMiniShield && !enemy.isChargingMedium && !enemy.isReleasingMedium) {
			targetBC.StopUsingMiniShield();
		}
		if (!isScripted && enemy.isChargingMedium && Random.value < shieldChance) {
			currentDecision = "shield";
			targetBC.UseMiniShield();
			return;
		}
		if (Random.value < randomHeightChance && !targetBC.isChangingHeight) {
			int level = (targetBC.heightLevel + Random.Range(1, GameManager.heights.Length)) % GameManager.heights.Length;
			currentDecision = "height " + level;
			targetBC.ToZone(level);
		}
		if (enableMelee && sameHeight && distance <= targetBC.meleeReach) {
			if (canKnockdown && Random.value < 0.3f) {
				currentDecision = "heavy";
				targetBC.UseHeavyAttack(false);
			} else {
				currentDecision = "melee";
				targetBC.Attack();
			}
			return;
		}
		if (enableMelee && canUseHeavyRange && sameHeight && distance >= ConfigManager.minHeavyAttackRange && distance <= heavyRange) {
			currentDecision = "heavy range";
			targetBC.UseHeavyAttack(false);
			return;
		}
		int slot = PickSkillSlot();
		if (enableSkills && slot >= 0 && (canShootAtAnyRange || distance >= minShootRange)) {
			if (targetBC.SelectedSkillSlot != slot) {
				targetBC.SelectedSkillSlot = slot;
			}
			StartSkillPursuit(Vector2.zero);
			return;
		}
		float dir = Mathf.Sign(enemy.transform.position.x - targetBC.transform.position.x);
		float wantedDistance = enableMelee ? targetBC.meleeReach : keepRange;
		float move = Mathf.Clamp(distance - wantedDistance, -ConfigManager.maxDashRange, ConfigManager.maxDashRange);
		if (enableMelee && move > 0) {
			// Out of reach it closes in by at least a dash, so it never holds just outside its reach.
			move = Mathf.Max(move, ConfigManager.minDashRange);
		}
		if (Mathf.Abs(move) >= ConfigManager.minDashRange) {
			Vector3 pos = targetBC.transform.position;
			currentDecision = move > 0 ? "approach" : "retreat";
			targetBC.DashTo(new Vector3(pos.x + dir * move, pos.y, pos.z));
		} else {
			currentDecision = "hold";
		}
	}

	/// <summary>
	/// A random usable slot (allowed, not cooling down, affordable), or -1. After three kame shots
	/// in a row while electrified the kame slot rests if another is usable.
	/// </summary>
	int PickSkillSlot()
	{
		bool[] allowed = { targetBC.canSkill0, targetBC.canSkill1, targetBC.canSkill2 };
		int[] usable = new int[3];
		int count = 0;
		for (int i = 0; i < 3; i++) {
			SkillData sd = targetBC.GetSkillDataAt(i);
			if (allowed[i] && !targetBC.CheckSkillCoolingDown(sd.id) && targetBC.mana >= sd.mana) {
				usable[count++] = i;
			}
		}
		if (count == 0) {
			return -1;
		}
		int pick = usable[Random.Range(0, count)];
		if (electrifiedSlot1Uses >= 3 && targetBC.GetSkillDataAt(pick).type == "kame" && count > 1) {
			pick = usable[(System.Array.IndexOf(usable, pick) + 1) % count];
		}
		return pick;
	}
}
