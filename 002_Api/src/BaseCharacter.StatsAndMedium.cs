/*
 * Sets up a fighter's combat numbers from character config and save data, and drives lane
 * snapping, hit reactions and the charge-and-fire cycle of mid-tier skills. LoadStats reads config
 * keyed by the GameObject name, picks hero and upgrade levels by whether the player or an AI
 * controller owns this character, attaches the emblem, then copies final stats into runtime fields
 * and attack boxes. For medium skills, SetMediumChargeGroup builds the charge effects for a skill.
 * StartChargingMedium checks range, mana, cooldown and slot flags, spends mana, then starts
 * animation and charging. The totalMedChargeMult setter pushes the charge level to effects, UI,
 * bomb marker and pet, and UseSkillMedium creates or reuses skillMediumProjectile, launches it and
 * clears the field. These methods share skillDataSmall, mediumCharge, skillMediumProjectile,
 * remainingKiblastShots and bcEnemy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using UnityEngine.UI;

public partial class BaseCharacter : MonoBehaviour
{
    public virtual void LoadStats()
    {
        // Only the character the player controller targets counts as the player; every other
        // character takes the non-player paths below.
        isPlayer = GameManager.instance.charCtrl.targetBC == this;
        //load stuff from config data
        string charId = this.name;
        JsonData charData = null;
        JsonData configData = ConfigManager.CONFIG_CHARACTERS[charId];

        // Optional keys are guarded with ContainsKey, but "isTransMelee" and "type" are read
        // directly, so every character config is expected to carry them.
        if (configData.ContainsKey("ultiIgnoreShield"))
            ultiIgnoreShield = configData["ultiIgnoreShield"].ToBool();
        isTransMelee = ConfigManager.CONFIG_CHARACTERS[this.name]["isTransMelee"].ToBool();
        if (ConfigManager.CONFIG_CHARACTERS[this.name].ContainsKey("alwaysFly"))
            alwaysFly = ConfigManager.CONFIG_CHARACTERS[this.name]["alwaysFly"].ToBool();

        // "type" is an integer position in HeroClass declaration order, not a name.
        heroClass = EvneLin.Utils.GetEnumValueByIndex<HeroClass>(ConfigManager.CONFIG_CHARACTERS[this.name]["type"].ToInt());

        if (isPlayer)
        {
            // Player progress lives in the save under bosses/<character name>.
            charData = ConfigManager.DATA_GAMESAVE["bosses"][charId];
            isTransUnlocked = charData["isTransUnlocked"].ToBool();
            isSonicBlastUnlocked = charData["isSonicBlastUnlocked"].ToBool();
            if (GameManager.gameType == GameType.Galaxy || GameManager.gameType == GameType.Versus)
            {
             
                //load skill unlocks    
                for (int i = 0; i < charData["unlockSkill"].Count; i++)
                    GameManager.instance.charCtrl.SetSkillUnlock(i, charData["unlockSkill"][i].ToBool());
                // Slot 4 is set from the sonic blast flag after the loop, so it wins over whatever
                // the loop wrote at index 4.
                GameManager.instance.charCtrl.SetSkillUnlock(4, isSonicBlastUnlocked);
            }
                
            heroLevel = ConfigManager.GetHeroLevel(this.name);
        }
        else if (GameManager.instance.aiCtrl.targetBC == this)
        {
            

            if (GameManager.gameType == GameType.Galaxy)
            {
                // In Galaxy the AI level comes straight from the stored experience level.
                heroLevel = GameManager.aiExpLevel;
            }
            else if (GameManager.gameType == GameType.Story)
            {
                //stage-based hero level
                heroLevel = Mathf.RoundToInt(ConfigManager.maxHeroLevel * (GameManager.stageLevel / ConfigManager.maxStageLevel));
                //stage-based upgrade level
                GameManager.aiUpgradeLevel = (Mathf.Clamp(Mathf.RoundToInt(ConfigManager.maxUpgradeLevel * (GameManager.stageLevel / ConfigManager.maxStageLevel)), 0, ((heroLevel + 1) * 10) - 1));
            }
            else
            {
                // In other modes the AI mirrors the player's hero level and takes one sixth of the
                // player's summed upgrades, using integer division, so a sum of 40 gives 6.
                string ourCName = GameManager.instance.charCtrl.targetBC.name;
                heroLevel = ConfigManager.GetHeroLevel(ourCName);
                //player point upgrade-based upgrade level
                int upgradeSum = 0;
                for (int i = 0; i < ConfigManager.DATA_GAMESAVE["bosses"][ourCName]["upgrades"].Count; i++)
                {
                    upgradeSum += ConfigManager.DATA_GAMESAVE["bosses"][ourCName]["upgrades"][i].ToInt();
                }
                GameManager.aiUpgradeLevel = (upgradeSum / 6);
            }
            GameManager.aiPowerRating = Mathf.RoundToInt(ConfigManager.GetPowerRatingAi(this.name, GameManager.aiUpgradeLevel, heroLevel) * GameManager.aiPowerMult);
            // Outside Galaxy the AI always has transformation and sonic blast; in Galaxy they
            // follow the galaxy unlock flags.
            isTransUnlocked = GameManager.gameType == GameType.Galaxy ? GameManager.isGalaxyAwaken : true;
            isSonicBlastUnlocked = GameManager.gameType == GameType.Galaxy ? GameManager.isGalaxySonicBlastUnlocked : true;
        }
        if (GameManager.instance.aiCtrl.targetBC == this)
        {
          
            Debug.Log("AI HERO LEVEL " + heroLevel + "; AI UPGRADE LEVEL " + GameManager.aiUpgradeLevel);
        }

        //load and attach emblem
        if (heroStats.emblemStats != null)
        {
            // The emblem from the stats is only a default. After the first game, the emblem stored
            // for this team overrides it, even when that stored value is empty.
            emblemId = heroStats.emblemStats.emblemId;
            emblemLevel = heroStats.emblemStats.emblemLevel;
        }
        if (GameManager.instance.gameNumber != 0)
        {
            if (teamId == 0)
                emblemId = GameManager.instance.emblemId0;
            else
                emblemId = GameManager.instance.emblemId1;
        }
        if (!String.IsNullOrEmpty(emblemId))
        {
            // A non-empty emblem is written back per team (0 or any other id) so the next game
            // reuses it.
            if (teamId == 0)
                GameManager.instance.emblemId0 = emblemId;
            else
                GameManager.instance.emblemId1 = emblemId;
        }

        if(!String.IsNullOrEmpty(emblemId))
        AttachEmblem(emblemId);


		//load skill 5
		sonicId = ConfigManager.CONFIG_CHARACTERS[this.name]["sonic"].ToString();
		// The skill 5 data is found by the config's "sonic" id; the heavy attack always uses the
		// fixed "Heavy Attack" entry.
		sonicBlastData = ConfigManager.CONFIG_SmallSkillData[sonicId];
        heavyAttackData = ConfigManager.CONFIG_SmallSkillData["Heavy Attack"];

        //load stats
        List<string> categories = new List<string>{"Health", "Mana", "Armor", "Resist", "Melee", "Spell"};
        genHPPerSec = heroStats.finalStats[HeroStatId.GenHPPerSec];
        maxHealth = heroStats.finalStats[HeroStatId.Health];
        // Health and mana start full on every load.
        health = maxHealth;
        genMPPerSec = heroStats.finalStats[HeroStatId.GenMPPerSec];
        maxMana = heroStats.finalStats[HeroStatId.Mana];
        mana = maxMana;
        baseMeleeDamage = heroStats.finalStats[HeroStatId.BaseMeleeDamage];
        // The underwater or ground speed factor is applied once, at load time.
        moveSpeed = heroStats.finalStats[HeroStatId.MoveSpeed] * (EnvironmentManager.instance.isUnderWater ? underWaterSpeed : onGroundSpeed);
      
        manaPerMeleeHit = configData["manaPerMeleeHit"].ToFloat();
        hitStunTime = configData["hitStunTime"].ToFloat();
        meleeRestTime = configData["meleeRestTime"].ToFloat();
        critRate = heroStats.finalStats[HeroStatId.CritRate];
        critMult = heroStats.finalStats[HeroStatId.CritMult];
        shieldHealthToMana = configData["shieldHealthToMana"].ToFloat();
        canBlockHeavy = configData["canBlockHeavy"].ToBool();

        EquipSmallSkill(0);

        // Regeneration stats are divided by 100 after being read, e.g. a stat of 50 becomes 0.5.
        genHPPerSec *= 0.01f;
        genMPPerSec *= 0.01f;

        //refresh attackbox stats
        if (attackBoxes != null)
            foreach (AttackBox ab in attackBoxes)
            {
                // Every melee attack box gets the base damage and stun time. The heavy attack box
                // gets triple damage, so a base of 20 becomes 60.
                ab.stunTime = hitStunTime;
                ab.damage = baseMeleeDamage;
            }
        if(abHeavyAttack != null)
        {
            abHeavyAttack.damage = baseMeleeDamage * 3;
        }

        //power rating
        powerRating = heroStats.powerRating;
        Debug.Log("LOADSTATS POWERRATING: " + powerRating + " " + name);
        if (!isPlayer)
        {
            // Any non-player overwrites the AI power rating with its own truncated stat rating.
            GameManager.aiPowerRating = (int)powerRating;
        }
       
        //MAX 1 CHECK
        if (
            heroStats.finalStats[HeroStatId.Resist] >= 1f ||
            heroStats.finalStats[HeroStatId.Armor] >= 1f
        )
        {
            // Armor and resist are treated as fractions below 1. An out-of-range value is only
            // logged, not clamped.
            Debug.LogError("RESIST OR ARMOR IS GREATER THAN 1! " + name + "\n" + heroStats.ToString());
        }
     

    }
    /// <summary>
    /// Grants a resist bonus only in Galaxy. ConfigManager can limit it to team 1 or to system-boss
    /// fights, and it applies only when this character outrates its enemy. The allowed gap is
    /// enemyPR*mul+add-enemyPR, e.g. 1000*1.2+100-1000 = 300. At PR 1150 the gap ratio is 150/300 =
    /// 0.5, which is clamped to 0..1, scaled by maxArmorPRdif (10 gives 5) and looked up with
    /// GetPRDifBonus. Every other case resets the bonus to 0.
    /// </summary>
    public void RefreshPRDiffBonus()
    {
        if (GameManager.gameType == GameType.Galaxy && (!ConfigManager.enemyOnlyPRdif || teamId == 1) && (!ConfigManager.systemBossOnlyPRdif || GameManager.isSystemBoss))
        {
            if (powerRating > bcEnemy.powerRating)
            {
                float maxDifferencePR = (bcEnemy.powerRating * ConfigManager.maxEPRdif_mul + ConfigManager.maxEPRdif_add) - bcEnemy.powerRating;
                int multiIndex = Mathf.RoundToInt(Mathf.Clamp((powerRating - bcEnemy.powerRating) / maxDifferencePR, 0f, 1f) * ConfigManager.maxArmorPRdif);
                prDiffResistBonus = ConfigManager.GetPRDifBonus(multiIndex);
                Debug.Log("DIFF POWERRATING -> RESIST BONUS: " + prDiffResistBonus + " " + name);
            }
            else
                prDiffResistBonus = 0f;
        }
        else
            prDiffResistBonus = 0f;
    }
	/// <summary>
	/// Empty virtual hook for subclasses.
	/// </summary>
	public virtual void Run()
	{ 
		
	}
    /// <summary>
    /// Finds the nearest of the three lane heights with strict comparisons, so a tie keeps the
    /// lower lane. With heights 0, 3 and 6, a y of 2.6 picks lane 1. It then sets y to
    /// GameManager.heights at that index, clears any queued lane change or landing, and sets
    /// isFlying for any lane above 0.
    /// </summary>
    public void SnapToClosestHeight(bool stopDash = true)
    {
        //snap to closest height
        float dist = Mathf.Abs(transform.position.y - GameManager.height0);
        int targetHeight = 0;
        if (Mathf.Abs(transform.position.y - GameManager.height1) < dist)
        {
            dist = Mathf.Abs(transform.position.y - GameManager.height1);
            targetHeight = 1;
        }
        if (Mathf.Abs(transform.position.y - GameManager.height2) < dist)
        {
            // dist is not updated here because lane 2 is the last candidate.
            targetHeight = 2;
        }
        heightLevel = targetHeight;
        queueHeightLevel = -1;
        transform.position = new Vector3(transform.position.x, GameManager.heights[heightLevel], transform.position.z);
        isChangingHeight = false;
        // Callers that only need the lane fixed pass false to keep an ongoing dash.
        if (stopDash)
        {
            isDashing = false;
            targetDashPos = transform.position;
            SetAnimatorTrigger("dashFinish");
        }
        isFlying = heightLevel > 0;
        isLandingQueued = false;

    }
    public void SnapMeleeToEnemy(bool stopDashing = true, bool backstab = false)
    {
        // No snapping onto an enemy that is carried, flying from a knockdown or dead.
        if (bcEnemy.isCarried || bcEnemy.isKnockdownFlying || bcEnemy.isDead)
            return;
        Vector3 targetPos = GetMeleeApproachPos(backstab);
        // The approach point must lie strictly inside the map's half-width on both sides;
        // otherwise the character stays put and nothing else changes.
        if (targetPos.x > -GameManager.mapWidth / 2f && targetPos.x < GameManager.mapWidth / 2f)
        {
            transform.position = targetPos;
        }
        else
            return;
        targetDashPos = transform.position;
        FaceEnemy();
        // Adopting the enemy's lane keeps both fighters on the same height after the snap.
        if (stopDashing)
        {
            queueHeightLevel = -1;
            heightLevel = bcEnemy.heightLevel;
            isFlying = heightLevel > 0;
            isChangingHeight = false;
            isLandingQueued = false;
            isDashing = false;
            SetIdle();
        }
    }
    public void StopAllMovements()
    {
        // A lane change in progress cannot simply stop, so it is finished by snapping to the
        // nearest lane, which also ends the dash.
        if (!isChangingHeight)
        {
            isDashing = false;
            targetDashPos = transform.position;
            SetAnimatorTrigger("dashFinish");
        }
        else
        {
            SnapToClosestHeight();
        }
        // Queued attacks and an active heavy attack are always cancelled, whichever branch ran.
        isAttackQueued = false;
        StopHeavyAttack();
    }
    public void StopHeavyAttack()
    {
        if (isUsingHeavyAttack)
        {
            isUsingHeavyAttack = false;
            // The pending start trigger is cleared before the end trigger is set, so a queued
            // heavy attack cannot start again after ending. The heavy attack box is then switched
            // off.
            ResetAnimatorTrigger("AttackHeavy");
            SetAnimatorTrigger("AttackHeavyEnd");
            abHeavyAttack.gameObject.SetActive(false);
        }
    }
    public void PlayAnimBlock()
    {
        // Raging characters only block when idle.
        if (isRage && !isIdle) return;

    
        // A leftover BlockEnd trigger is cleared first so the new block is not ended at once.
        ResetAnimatorTrigger("BlockEnd");
        SetAnimatorTrigger("Block");
        PlayAnimatorState("Block");
        currentBlockTime = blockTime;
        // Clearing before Play restarts the shield effect from its start even if it is still
        // running.
        effectMiniShield.Clear();
        effectMiniShield.Play();
        PlayGetHitMiniShield();
        if (isPlayer)
        {
            TutorialManager.OnFinishAction(TutorialAction.UseBlock);
        }
        // Counts every accepted block.
        totalHandBlocks++;
    }
    public void PlayAnimGetHit(int hitIndex = -1)
    {
        // FIRE heroes show no light-hit reaction to an ELECTRIC enemy.
        if ((bcEnemy.heroClass == HeroClass.ELECTRIC) && (heroClass == HeroClass.FIRE))
        {
            return;
        }

        if (isCarried || (isOnTrans && !canBeDisruptedOnTrans))
        {
            return;
        }

        if (isRage && !isIdle) return;
        // Knocked-down characters always use index -2. A recovery timer that is already running is
        // extended by 0.1s per hit, delaying the get-up.
        if (isKnockdown)//TYPE -2 IS GET HIT KNOCKDOWN FLYING
        {
            hitIndex = -2;
            if (currentKnockdownRecoverTime > 0)
                currentKnockdownRecoverTime += 0.1f;
        }
        else if (hitIndex < 0)
            hitIndex = UnityEngine.Random.Range(0, 5);

        SetAnimatorInteger("HitIndex", hitIndex);
        SetAnimatorTrigger("GetHit");
        //toggle voice
        PlayGetHitLightVoice();
    }
    public void PlayAnimGetHitHeavy()
    {
        // Same immunity guards as the light hit, but with no knockdown or index handling.
        if ((bcEnemy.heroClass == HeroClass.ELECTRIC) && (heroClass == HeroClass.FIRE))
        {
            return;
        }
        if (isCarried || (isOnTrans && !canBeDisruptedOnTrans))
        {
            return;
        }

        if (isRage && !isIdle) return;
        SetAnimatorTrigger("GetHitHeavy");
        PlayGetHitHeavyVoice();
    }
    public void PlayAnimGetHitKnockdown(bool toLeft, float flyMult = 1)
    {
  
        // Dead characters are knocked back unless flagged immune. Living ones are protected while
        // on an undisruptable transformation or while captured.
        if (isDead && isDeadKnockdownImmune) {
            return;
        }
        if (!isDead && ((isOnTrans && !canBeDisruptedOnTrans)))
        {
            return;
        }
        if (currentCapturedDuration > 0 && !isDead) {
            return;
        }
        if (isCarried && carrier != null)
        {
            // A character being carried makes its carrier fade out so the knockdown can take over.
            carrier.FadeOut(-1);
        }
        StopRepeatSkill();
        if (isUsingMiniShield)
        {
            StopUsingMiniShield();
        }
        if (myPet != null)
        {
            myPet.OnOwnerKnockdown(toLeft, flyMult);
        }
  
        PlayGetHitHeavyVoice();
        // Clears every action trigger so nothing queued plays once the knockdown flight ends.
        ResetAnimatorTrigger("Attack");
        ResetAnimatorTrigger("KnockdownRecover");
        ResetAnimatorTrigger("Block");
        ResetAnimatorTrigger("GetHit");
        ResetAnimatorTrigger("GetHitHeavy");
        ResetAnimatorTrigger("UseKame");
        ResetAnimatorTrigger("UseThrow");
        ResetAnimatorTrigger("UseBomb");
        ResetAnimatorTrigger("FireSkill");
        ResetAnimatorTrigger("Attack");
        
        SetAnimatorBool("isKnockdown", true);
        SetAnimatorTrigger("GetHitKnockdown");
        PlayAnimatorState("KnockdownFly");
 
        // Movements are stopped before the lane is forced to 0, because StopAllMovements may snap
        // to a lane on its own.
        StopAllMovements();
        isKnockdownFlying = true;
        // The flight starts from the current position, with speed scaled by flyMult and fall and
        // extra speed reset to 0.
        knockdownOriPos = transform.position;
        heightLevel = 0;
        isFlying = false;
        knockdownFlyToLeft = toLeft;
        currentFallSpeed = 0;
        currentKnockdownFlySpeed = knockdownFlySpeed * flyMult;
        currentKnockdownFlySpeedAdd = 0;
     
    }
 

    public virtual void UseMiniShield()
    {
        // Knockdown always prevents focusing. hasMultiExcuse skips only the stun, volley and
        // control checks.
        if (isKnockdown)
            return;
        if (!hasMultiExcuse)
        {
            if (isStunned || remainingKiblastShots > 0 || isControlBlocked(true))
                return;
        }

        StopAllActions(true);
        // Setting -1 ends any kiblast volley in progress, distinct from 0 remaining.
        remainingKiblastShots = -1;
        isUsingMiniShield = true;
        effectFocus.Play(true);
        asFocus.Play();

        //error fix
        ResetAnimatorTrigger("FocusEnd");
        SetAnimatorTrigger("Focus");
    }

    public virtual void hitLand(float finalDamage, AttackBox sourceAB)
    {
        // Only melee hits that land return mana.
        if (sourceAB.isMelee)
        {
              AddMana(manaPerMeleeHit);
        }
    }
    public void RefreshMediumChargePos()
    {
        // Retargets the charge effects only when the pet defines a transformed hard point for the
        // skill type. Types without a case, such as disc and ulti, keep their mounts.
        switch (skillDataSmall.type)
        {
            case "throw":
                if (myPet != null && myPet.hardPoint_throw_T != null)
                {
                    if (isOnTrans)
                        SetMediumChargePos(myPet.hardPoint_throw_T);
                    else
                        SetMediumChargePos(myPet.hardPoint_throw);
                }
                break;
            case "kame":
                if (myPet != null && myPet.hardPoint_kame_T != null)
                {
                    if (isOnTrans)
                        SetMediumChargePos(myPet.hardPoint_kame_T);
                    else
                        SetMediumChargePos(myPet.hardPoint_kame);
                }
                break;
            case "bomb":
                if (myPet != null && myPet.hardPoint_bomb_T != null)
                {
                    if (isOnTrans)
                        SetMediumChargePos(myPet.hardPoint_bomb_T);
                    else
                        SetMediumChargePos(myPet.hardPoint_bomb);
                }
                break;
        }
    }
    void SetMediumChargePos(Transform attachTarget)
    {
        foreach (MediumCharge mc in mediumCharge)
        {
            // Each charge effect follows its target through an AttachTransform on the same object.
            mc.gameObject.GetComponent<AttachTransform>().target = attachTarget;
        }
    }

    public void CreateSkillMediumProjectile()
    {
        // Does nothing while a projectile is already waiting to be fired.
        if (skillMediumProjectile != null) return;
        string skid = skillDataSmall.id;
        if (remainingKiblastShots > 0)
        {
            // During a kiblast volley the projectile always comes from slot 0, not the current
            // skill.
            skid = GetSkillDataAt(0).id;
        }
        skillMediumProjectile = CreateSkillMediumProjectile(skid);
        // The Vector2 cast drops the hard point's depth, setting z to 0.
        skillMediumProjectile.transform.position = (Vector2)currentHardPoint.position;
    }

    /// <summary>
    /// Takes the prefab named by the skill id from the pool, under Prefabs/Effects, and records it
    /// in myProjectiles. It marks every child AttackBox as owned by this character so hits are
    /// credited here. The projectile is left parked, with multiplier 1, speed 0 and unlaunched,
    /// until UseSkillMedium fires it.
    /// </summary>
    public SkillProjectile CreateSkillMediumProjectile(SkillData sData)
    {
        SkillProjectile skillProj = null;
        skillProj = PoolManager.GetObject("Prefabs/Effects/" + sData.id).GetComponent<SkillProjectile>();

        myProjectiles.Add(skillProj);
        skillProj.skillData = sData;
        skillProj.skillIndex = SelectedSkillSlot;
        if (skillProj.isAutoParent)
        {
            skillProj.transform.SetParent(GameManager.instance.projectileContainer);
        }
        AttackBox[] abs = skillProj.GetComponentsInChildren<AttackBox>();
        for (int i = 0; i < abs.Length; i++)
            abs[i].owner = this;
        skillProj.SetMult(1f, sData.maxMult);
        skillProj.damage = sData.damage;
        skillProj.moveSpeed = 0f;
        skillProj.isLaunched = false;
        skillProj.pellets = sData.pellets;
        skillProj.pelletLevel = sData.pelletLevel;
        skillProj.pelletDelay = sData.pelletDelay;
        skillProj.pelletHits = 0;
        skillProj.isUlti = sData.isUlti;
        if (sData.type == "kame" && sData.isInstant)
        {
            // An instant beam is also remembered as the current second beam.
            current2ndBeam = skillProj;
        }
  
        return skillProj;
    }
    public SkillProjectile CreateSkillMediumProjectile(int sIndex, bool noT = false)
    {
        // The slot index is turned into a skill id, and noT is passed through to that lookup.
        string skid = GetSkillIdAt(sIndex, noT);
        return CreateSkillMediumProjectile(ConfigManager.CONFIG_SmallSkillData[skid]);
    }
    public SkillProjectile CreateSkillMediumProjectile(string sId)
    {
        return CreateSkillMediumProjectile(ConfigManager.CONFIG_SmallSkillData[sId]);
    }

    public Vector3 bombTarget
    {
        get
        {
            return _bombTarget;
        }
        set
        {
            _bombTarget = value;
            // The marker moves only while tracking and only when its x differs; its y and z stay
            // as they are.
            if (objBombTarget != null && objBombTarget.transform.position.x != _bombTarget.x && objBombTarget.isTracking)
            {
                objBombTarget.transform.position = new Vector3(_bombTarget.x, objBombTarget.transform.position.y, objBombTarget.transform.position.z);
            }
        }
    }
    /// <summary>
    /// Falls back to the equipped small skill and the current hard point when no skill data or hard
    /// point is passed.
    /// </summary>
    public virtual void UseSkillMedium(float mult, SkillData skd = null, Transform hardPoint = null)
    {

        TutorialManager.FinishTutorial("Technique");
        if (skd == null)
		{
			skd = skillDataSmall;
		}

		if (hardPoint == null)
		{
			hardPoint = currentHardPoint;
		}


		//SPECIAL ELECTRIFIED
		if (isElectrified)
		{
			if (skd.type == "kame")
			{
				if (GameManager.instance.aiCtrl.targetBC == this)
				{
					GameManager.instance.aiCtrl.electrifiedSlot1Uses++;
				}
				else if (GameManager.instance.aiCtrl2.targetBC == this)
				{
					GameManager.instance.aiCtrl2.electrifiedSlot1Uses++;
				}
			}
			else {
				if (GameManager.instance.aiCtrl.targetBC == this)
				{
					GameManager.instance.aiCtrl.electrifiedSlot1Uses = 0;
				}
				else if (GameManager.instance.aiCtrl2.targetBC == this)
				{
					GameManager.instance.aiCtrl2.electrifiedSlot1Uses = 0;
				}
			}
		}
        //for instants
        if (skd != skillDataSmall || skillMediumProjectile == null)
	    {
            skillMediumProjectile = CreateSkillMediumProjectile(skd);
        }
        skillMediumProjectile.transform.position = hardPoint.position;
        skillMediumProjectile.SetMult(mult, skd.maxMult);
        skillMediumProjectile.moveSpeed=  skd.moveSpeed;
        if (skd.type == "throw" && spreads != null)
        {
            // The spread entry is chosen by remaining volley shots plus one: 0 remaining uses
            // index 1, and -1 uses index 0.
            skillMediumProjectile.spreadDir = spreads[remainingKiblastShots + 1];
        }

        // Bombs carry the current target and snap the marker's x to it; all other skills get a
        // zero target.
        if (skillMediumProjectile.skillData.type == "bomb")
        {
            skillMediumProjectile.bombTarget = bombTarget;
            objBombTarget.transform.position = new Vector3(bombTarget.x, objBombTarget.transform.position.y, objBombTarget.transform.position.z);
        }
        else
        {
            skillMediumProjectile.bombTarget = new Vector3();
        }
        
        //SET DIR ACCORDING TO SKILL
        skillMediumProjectile.isAutoAimed = isAutoAim;
        // Teleporting and stop-on-target skills get oriFirePos itself, non-horizontal bombs go
        // straight up, and everything else gets a normalized direction.
        if (skd.isTeleport || skd.stopOnTarget)
        {
            skillMediumProjectile.Launch(oriFirePos, true);
        }
        else if (skd.type == "bomb" && !skd.isHorizontalBomb)
        {
            skillMediumProjectile.Launch(Vector3.up, true);
        }
        else
        {

            // The direction is measured from currentHardPoint, whichever hardPoint was passed in.
            Vector3 fireVector = (oriFirePos - currentHardPoint.position).normalized;
            skillMediumProjectile.Launch(fireVector, true);
        }

        if (mediumCharge != null)
        foreach(MediumCharge mc in mediumCharge)
        {
            mc.effectMain.Clear(true);
        }

        // Clearing the field lets the next charge create a new projectile.
        skillMediumProjectile = null;
    }
    public float totalMedChargeMult
    {
        get
        {
            return _totalMedChargeMult;
        }
        set
        {
            // Charge levels are whole numbers, so 2.7 is stored as 2. Every charge effect is
            // updated, which needs mediumCharge to be non-null.
            _totalMedChargeMult = Mathf.Floor(value);
            foreach (MediumCharge mc in mediumCharge)
            {
                mc.SetChargeMult(_totalMedChargeMult, skillDataSmall.maxMult);
            }
            if (_totalMedChargeMult > 0)
            {
                // The power UI and bomb marker are updated only when no kiblast volley is in
                // progress. For the player, a level of 0 or less hides the UI.
                if (remainingKiblastShots <= 0)
                {
                    if (isPlayer)
                    {
                        GameManager.instance.uiPowerMult.Show(skillDataSmall.type);
                        GameManager.instance.uiPowerMult.SetLevel(Mathf.FloorToInt(_totalMedChargeMult));
                    }
                    if (skillDataSmall.type == "bomb")
                    {
                        objBombTarget.SetMult(_totalMedChargeMult);
                    }
                }
            }
            else if (isPlayer)
            {
                GameManager.instance.uiPowerMult.Hide();
            }

            if (myPet != null)
            {
                // The pet always receives the level, including 0.
                myPet.SetSkillCharge(_totalMedChargeMult);
            }
        }
    }
    public void StartChargingMedium()
	{
        // A pet that aims at the target must be standing and on camera for charging to start.
        if (myPet != null && myPet.trackTargetOnSkill[SelectedSkillSlot])
        {
            if (myPet.isKnockdown || CameraFollow.IsOutsideCam(myPet.transform.position, petOutsideCamOffset))
                return;
        }
        // Weapon skills need the weapon object to be active when one exists.
        if (skillDataSmall.requireWeapon && objWeapon != null && !objWeapon.activeSelf)
            return;
        
        string currentClip = currentClipName;
		isLackOfMana = false;
        //REQUIREMENT CHECK: NOT IN KD AND IN RANGE OR ENEMY DEAD
        if (
            !isKnockdown &&
            ((Mathf.Abs(transform.position.x - bcEnemy.transform.position.x) <= GameManager.maxCharDistance) ||
            bcEnemy.isDead)
        )
        {

            //CHECK MANA
            float initMana = mana;
            // Cost is the base plus the base times the spell upgrade value times the rate, e.g.
            // 20+20*5*0.02 = 22. Biohazard slot 2, Dragonborn slot 1 and any electrified use halve
            // it to 11.
            float sm = skillDataSmall.mana + skillDataSmall.mana * heroStats.upgradeStats.addedValues[HeroStatId.Spell] * ConfigManager.spellUpgradeManaRate;
            if ((isBiohazard && _SelectedSkillSlot == 2) ||
                (isDragonborn && _SelectedSkillSlot == 1) ||
                isElectrified)
            {
                sm *= 0.5f;
            }
            // hasMultiExcuse bypasses the stun, volley, control, cooldown and mana checks.
            if (!hasMultiExcuse)
            {
                if (isStunned || remainingKiblastShots > 0 || isControlBlocked(false) || CheckSkillCoolingDown(skillDataSmall.id, true))
                {
                    return;
                }
                if (initMana < sm)
                {
                    ShowWarningMana();
                    return;
                }
            }

						// Slot flags are checked after the mana check but before mana is spent, so
						// a blocked slot costs nothing. Disc and ulti have no flag here.
						switch (skillDataSmall.type){
						case "throw":
							if (!canSkill0)
							{
								return;
							}

						skill1totalUses ++;
                            if (myPet != null)
                            {
                                myPet.RefreshScatterAnimRot();
                            }
							break;
						case "kame":
							if(!canSkill1){
								return;
							}
						skill2totalUses ++;
							break;
						case "bomb":
							if(!canSkill2){
								return;
							}
						skill3totalUses ++;
							break;
						}


            //MAIN
            isChargingMedium = true;
            RefreshMediumChargePos();
            animChargeContainer.transform.localRotation = oriAnimChargeRot;
            // Mana is spent only after every check has passed.
            AddMana(-sm);
            currentMediumChargeTime = 0f;
            // Stale fire and cancel triggers are cleared so the new charge animation is not cut
            // short.
            ResetAnimatorTrigger("FireSkillPre");
            ResetAnimatorTrigger("FireSkill");
            ResetAnimatorTrigger("CancelCharging");
            switch (skillDataSmall.type)
            {
                case "throw":
                    SetAnimatorTrigger("UseThrow");
                    asChargeUp = AudioManager.instance.Play(acChargeUp, true, transform.position, 1f, 0f, null, 128);
                    // The throw charge sound plays at lower volume than the others.
                    asChargeUp.volume = 0.2f;
                    break;
                case "kame":
                    SetAnimatorTrigger("UseKame");
                    asChargeUp = AudioManager.instance.Play(acChargeUp, true, transform.position, 1f, 0f, null, 128);
                    break;
                case "disc":
                    SetAnimatorTrigger("UseDisc");
                    break;
                case "bomb":
                    SetAnimatorTrigger("UseBomb");
                    asChargeUp = AudioManager.instance.Play(acChargeUp, true, transform.position, 1f, 0f, null, 128);
                    break;
                case "ulti":
                    SetAnimatorTrigger("UseUlti");
                    break;
            }

            foreach (MediumCharge mc in mediumCharge)
            {
                mc.StartCharging();
            }
            // Assigning through the property starts the effects, UI and pet at level 1.
            totalMedChargeMult = 1;
            if (isPlayer && GameManager.instance.charCtrl.enabled)
            {
                if(isInstantMax)
                {
                    // Instant max sets the charge time needed to reach max,
                    // (maxMult-1)/multPerSec, e.g. (5-1)/2 = 2s. It applies only to the player
                    // while the controller is enabled.
                    currentMediumChargeTime = mediumChargeMaxTime = (skillDataSmall.maxMult - 1) / skillDataSmall.multPerSec;
                    totalMedChargeMult = skillDataSmall.maxMult;
                }
            }

        }
    }

    MediumCharge CreateMediumCharge(SkillData sd, Transform mount = null)
    {

        //check if exists
        if (mediumCharges == null)
            mediumCharges = new Dictionary<KeyValuePair<SkillData, Transform>, MediumCharge>();
        // Charges are cached per skill and mount pair, so asking again returns the same instance
        // rather than a new one.
        if (mediumCharges.ContainsKey(new KeyValuePair<SkillData, Transform>(sd, mount)))
        {
            return mediumCharges[new KeyValuePair<SkillData, Transform>(sd, mount)];
        }
        // Loaded from Resources by skill id rather than the pool, and created with its effect
        // stopped.
        MediumCharge mc = Instantiate(Resources.Load<GameObject>("Prefabs/Effects/Charges/" + sd.id)).GetComponent<MediumCharge>();
        mediumCharges.Add(new KeyValuePair<SkillData, Transform>(sd, mount), mc);
        mc.name = "[Charge] " + sd.id;
        mc.owner = this;
        mc.sd = sd;
        mc.effectMain.Stop(true);
        // Mounted charges live under the projectile container and follow the mount's position
        // through AttachTransform.
        if (mount != null)
        {
            mc.transform.SetParent(GameManager.instance.projectileContainer);
            AttachTransform at = mc.gameObject.AddComponent<AttachTransform>();
            at.target = mount;
            at.position = true;
        }


        return mc;
    }
    public void SetMediumChargeGroup(SkillData sd)
    {
        // Skills without a charge effect leave the current group untouched.
        if (!sd.hasChargeEffect)
            return;
        if (mediumCharge != null)
        {
            for (int i = 0; i < mediumCharge.Count; i++)
            {
                // The previous group is hidden before a new list replaces it.
                mediumCharge[i].gameObject.SetActive(false);
            }
        }
        mediumCharge = new List<MediumCharge>();
        switch (sd.type)
        {
            case "throw":
                if (myPet == null || myPet.hardPoint_throw == null)
                {
                    // singleThrowHand 0 uses the right hand, 1 the left, and any other value both
                    // hands. A pet hard point, when present, takes priority.
                    if (singleThrowHand == 0)
                    {
                        mediumCharge.Add(CreateMediumCharge(sd, mount_handRight));
                    }
                    else if (singleThrowHand == 1)
                    {
                        mediumCharge.Add(CreateMediumCharge(sd, mount_handLeft));
                    }
                    else
                    {
                        mediumCharge.Add(CreateMediumCharge(sd, mount_handLeft));
                        mediumCharge.Add(CreateMediumCharge(sd, mount_handRight));
                    }
                }
                else
                {
                    mediumCharge.Add(CreateMediumCharge(sd, myPet.hardPoint_throw));
                }
                break;
            case "kame":
                if (myPet == null || myPet.hardPoint_kame == null)
                {
                    mediumCharge.Add(CreateMediumCharge(sd, mount_bellyFront));
                }
                else
                {
                    mediumCharge.Add(CreateMediumCharge(sd, myPet.hardPoint_kame));
                }
                break;
            case "bomb":
                if (myPet == null || myPet.hardPoint_bomb == null)
                {
                    mediumCharge.Add(CreateMediumCharge(sd, mount_headOver));
                }
                else
                {
                    mediumCharge.Add(CreateMediumCharge(sd, myPet.hardPoint_bomb));
                }
                break;
            case "ulti":
                if (myPet == null || myPet.hardPoint_ulti == null)
                {
                    mediumCharge.Add(CreateMediumCharge(sd, hardPoint_ulti));
                }
                else
                {
                    mediumCharge.Add(CreateMediumCharge(sd, myPet.hardPoint_ulti));
                }
                break;
        }
    }
    public void ShowTelePrepAt(Vector2 toPos)
    {
        // The teleport effect is taken from the pool on first use and reused afterwards.
        if (effectTeleport == null)
        {
            effectTeleport = PoolManager.GetObject("Prefabs/Effects/TeleportFadeOut", true).GetComponent<ParticleSystem>();
            effectTeleport.transform.SetParent(GameManager.instance.projectileContainer);
        }
        effectTeleport.transform.position = toPos;
        effectTeleport.gameObject.SetActive(true);
        effectTeleport.Play(true);
    }
    public void PrepTeleportToSkill(Vector2 projPos, SkillData skd)
    {
        // Shows the effect where GetTeleportPos places the character for this projectile position
        // and skill.
        Vector2 targetPos = GetTeleportPos(projPos, transform.position, skd);
        ShowTelePrepAt(targetPos);
    }
}
