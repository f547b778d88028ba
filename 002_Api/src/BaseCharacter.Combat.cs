/*
 * Runs the combat side of a fighter: aiming a charging medium skill, melee attacks, stun and
 * knockback, taking hits, and resetting or ending the character at spawn and death. TakeHit is the
 * central path. It adjusts raw damage, applies stun and knockback through SetStun and
 * SetKnockback, and cancels projectiles and charging through CancelAllCharging. It then scales,
 * rounds and subtracts damage, and feeds ulti charge, attacker stats and score, most of it on
 * bcEnemy, the opposing character. TrackMedium only raises a flag for the hip bone, and LateUpdate
 * applies the rotation after the animation pass. Spawn clears per-round state and Die hands the
 * win to GameManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Firebase.Analytics;
using System.Linq;

/// <summary>
/// "Get**" thuoc tinh chi su dung trong code, khong can phai set trong Inspector
/// </summary>
public partial class BaseCharacter : MonoBehaviour {

    /// <summary>
    /// Aims the medium skill each call and does nothing while it is being released. A vertical bomb
    /// stores oriFirePos as bombTarget. Other trackable skills turn animChargeContainer toward
    /// targetFirePos, either instantly or smoothly when isSmooth is set. The aim object then moves
    /// to oriFirePos.
    /// </summary>
    public void TrackMedium (bool isSmooth = false) {
        if (isReleasingMedium) return;
        // The pet turns to the target only when its flag for the selected skill slot is set, and
        // faceEnemyBlocked then holds that facing.
        if (myPet != null && myPet.trackTargetOnSkill[SelectedSkillSlot]) {
            myPet.FaceTarget (oriFirePos);
            myPet.faceEnemyBlocked = true;
        }
        if (skillDataSmall.type == "bomb") {
            if (skillDataSmall.trackType == TrackType.Vertical) {
                bombTarget = oriFirePos;
                // StartTracking runs only when the bomb target is not already tracking, so
                // repeated calls do not restart it.
                if (objBombTarget != null && !objBombTarget.isTracking) objBombTarget.StartTracking (isPlayer);
                // The projectile sits at the hard point offset by Vector3.back.
                if (skillMediumProjectile != null) skillMediumProjectile.transform.position = currentHardPoint.position + Vector3.back;
            }
        } else if (skillDataSmall.trackable) {
            Quaternion oriRot = animChargeContainer.transform.localRotation;
            animChargeContainer.LookAt (targetFirePos, Vector3.right);
            float rotOffset = 0;
            // LookAt produces a full rotation; this keeps only its local x and y angles and drops
            // z. The y angle is negated when the character is mirrored by a negative localScale.x.
            // rotOffset is 0, so x passes through unchanged.
            Quaternion newRot = Quaternion.Euler (animChargeContainer.transform.localRotation.eulerAngles.x + rotOffset, animChargeContainer.transform.localRotation.eulerAngles.y * (transform.localScale.x < 0 ? -1 : 1), 0);
            if (isSmooth) {
                // The turn is capped at 180 degrees per second; at 60 frames per second that is 3
                // degrees per frame.
                animChargeContainer.transform.localRotation = Quaternion.RotateTowards (oriRot, newRot, 180 * Time.deltaTime);
            } else {
                animChargeContainer.transform.localRotation = newRot;
            }
            if (bone_hip != null) {
                // Only a flag is set here; the bone turn happens in LateUpdate, after the Animator
                // has written the pose, because a rotation set earlier in the frame would be
                // overwritten.
                SyncHipRotation ();
            }
        }
        // The aim object is created once and reused afterwards. It is a 0.2-radius trigger on the
        // layer "Targ" plus teamId, and it is parented to the character's parent, so the
        // character's own scale and movement do not carry it.
        if (aimTargetObj == null) {
            aimTargetObj = new GameObject ();
            aimTargetObj.name = "AimTargetObj " + teamId;
            aimTargetObj.transform.SetParent (transform.parent);
            var aimCollider = aimTargetObj.AddComponent<CircleCollider2D> ();
            aimCollider.radius = 0.2f;
            aimTargetObj.layer = LayerMask.NameToLayer ("Targ" + teamId);
            aimCollider.isTrigger = true;
        }
        aimTargetObj.transform.position = oriFirePos;
    }

    /// <summary>
    /// Consumes the flag raised by SyncHipRotation once per frame. It turns the hip about world z
    /// by the container's local x angle, so the hip follows the aim set in TrackMedium.
    /// </summary>
    protected virtual void LateUpdate () {
        if (isLateHipRotNeeded) {
            isLateHipRotNeeded = false;
            bone_hip.Rotate (new Vector3 (0, 0, animChargeContainer.localRotation.eulerAngles.x), Space.World);
        }
    }

    public void SyncHipRotation () {
        isLateHipRotNeeded = true;
    }

    public void ShowWarningMana () {
        // Only the player's HUD reacts. The two tweens restart only when the first one is not
        // already running, so repeated calls during playback do not restart the flash.
        if (isPlayer && hud != null && hud.twnAlpha_manaWarning != null && !hud.twnAlpha_manaWarning.enabled) {
            hud.twnAlpha_manaWarning.ResetToBeginning ();
            hud.twnAlpha_manaWarning.PlayForward ();
            hud.twnAlpha_manaWarningT.ResetToBeginning ();
            hud.twnAlpha_manaWarningT.PlayForward ();
        }
    }

    /// <summary>
    /// Base speed grows with the height above height0, relative to the span from height0 to
    /// height2. For example, with base 10, height0 0, height2 4 and y 2, the speed is 10 + 10 × 2/4
    /// = 15; at height2 it doubles.
    /// </summary>
    private float knockdownFlySpeed {
        get {
            return _knockdownFlySpeed + _knockdownFlySpeed * Mathf.Abs(transform.position.y - GameManager.height0) / Mathf.Abs(GameManager.height2 - GameManager.height0);
        }
    }

    /// <summary>
    /// Copies the character's position and scale to the slash container, assigning each only when
    /// it differs.
    /// </summary>
    public void AlignAttackSlashTContainer () {
        if (attackSlashesTContainer != null) {
            if (attackSlashesTContainer.position != transform.position) {
                attackSlashesTContainer.position = transform.position;
            }
            if (attackSlashesTContainer.localScale != transform.localScale) {
                attackSlashesTContainer.localScale = transform.localScale;
            }
        }
    }

    public virtual void Attack () {
        // No attack while knocked down or while the weapon object is inactive.
        if (isKnockdown || (objWeapon != null && !objWeapon.activeSelf)) return;
        #region check if can attack
        string clipName = currentClipName;
        // Without hasMultiExcuse, a new attack is refused while an Attack or AttackT clip plays or
        // while rest time remains.
        if (!hasMultiExcuse) {
            if (clipName.In (clipNames_Attack) ||
                clipName.In (clipNames_AttackT) ||
                currentAttackRestTime > 0) {
                return;
            }
        }
        #endregion

        #region if this is melee attack, some stuffs to do
        // When this character is on ground level 0 and within meleeReach of an enemy that is
        // recovering from or flying in a knockdown, the enemy's recovery ends at once and its
        // standing hitbox returns, so the melee can connect.
        if (bcEnemy.currentKnockdownRecoverTime > 0 || bcEnemy.isKnockdownFlying) {
            if (heightLevel == 0) {
                if (Mathf.Abs (transform.position.x - bcEnemy.transform.position.x) <= meleeReach) {
                    bcEnemy.currentKnockdownRecoverTime = 0;
                    bcEnemy.hitBox.offset = hitBoxStand.offset;
                    bcEnemy.hitBox.size = hitBoxStand.size;
                    bcEnemy.hitBox.enabled = true;
                }
            }
        }
        #endregion

        #region perform
        AlignAttackSlashTContainer ();
        isUsingMelee = true;
        if (slashT_particle != null) {
            slashT_particle.Play ();
        }
        // The AttackT state is used only when transformed and when layer 0 of the Animator has
        // that state; otherwise the plain Attack state plays.
        if (isOnTrans && animator.HasState (0, Animator.StringToHash ("AttackT"))) {
            PlayAnimatorState ("AttackT");
        } else {
            PlayAnimatorState ("Attack");
        }
        if (onTriggerAttack != null) {
            onTriggerAttack ();
        }
        #endregion

        if (isPlayer) {
            TutorialManager.OnFinishAction (TutorialAction.AttackMelee);
        }
    }

    /// <summary>
    /// Returns "IdleStand" while the animator object is inactive, null when layer 0 has no clip,
    /// and otherwise the name of the first clip.
    /// </summary>
    public string currentClipName {
        get {
            if (!animator.gameObject.activeSelf) {
                return "IdleStand";
            }
            var clipInfos = animator.GetCurrentAnimatorClipInfo (0);
            if (clipInfos.Length > 0) {
                return clipInfos[0].clip.name;
            }
            return null;
        }
    }

    public void SetStun (float duration) {
        // No stun when the enemy is ELECTRIC and this character is FIRE, when carried, or when
        // transformed without canBeDisruptedOnTrans.
        if (bcEnemy.heroClass == HeroClass.ELECTRIC && heroClass == HeroClass.FIRE) return;
        if (isCarried || (isOnTrans && !canBeDisruptedOnTrans)) return;
        // Rage characters and non-positive durations are ignored. The longer stun wins: with 0.8
        // remaining and a new 0.5, the stun stays at 0.8, but actions still stop.
        if (duration > 0 && !isRage) {
            if (duration > currentStunTime) currentStunTime = duration;
            StopAllActions (isBlocking);
        }
    }

    /// <summary>
    /// Pushes the character away from the attacker at once and sets driftPos three times farther
    /// out. Bomb and ulti hits, hits marked isUlti or unable to knock back, melee from an ethereal
    /// or keen-melee owner, and knockback-immune targets are skipped.
    /// </summary>
    public void SetKnockback (AttackBox sourceAttack, bool blocked) {
        if (isKnockbackImmnue) return;
        if (sourceAttack.abType == AttackBoxType.Bomb || sourceAttack.abType == AttackBoxType.Ulti) return;
        if (sourceAttack.isUlti) return;
        if (!sourceAttack.canKnockback) return;
        if (sourceAttack.isMelee && (sourceAttack.owner.isEthereal || sourceAttack.owner.isKeenMelee)) return;
        // unit = 0.1, halved when blocked and tripled for Kame. A blocked Kame gives 0.1 × 0.5 × 3
        // = 0.15, so the push is 0.15 and the drift 0.45.
        float unit = 0.1f * (blocked ? 0.5f : 1) * (sourceAttack.abType == AttackBoxType.Kame ? 3 : 1);
        // An attacker on the left pushes right; an attacker on the right or at the same x pushes
        // left.
        Vector3 newPos = transform.position + (sourceAttack.owner.transform.position.x < transform.position.x ? unit : -unit) * Vector3.right;
        // Both positions are clamped to plus or minus half of mapWidth.
        newPos.x = Mathf.Clamp (newPos.x, -GameManager.mapWidth / 2, GameManager.mapWidth / 2);
        transform.position = newPos;
        float unitDrift = unit * 3;
        driftPos = transform.position + (sourceAttack.owner.transform.position.x < transform.position.x ? unitDrift : -unitDrift) * Vector3.right;
        driftPos.x = Mathf.Clamp (driftPos.x, -GameManager.mapWidth / 2, GameManager.mapWidth / 2);
    }

    /// <summary>
    /// Picks a standing point beside the enemy, with a 0.4 gap between the two hitbox edges. A
    /// character left of the enemy gets a point on the enemy's left. At equal x, a positive x picks
    /// the left side. backStab flips the side.
    /// </summary>
    public Vector3 GetMeleeApproachPos (bool backStab = false) {
        Vector3 pos = default (Vector3);
        float gap = 0.4f;
        bool approachFromRight = true;
        if (transform.position.x == bcEnemy.transform.position.x) {
            approachFromRight = transform.position.x > 0;
        } else {
            approachFromRight = transform.position.x < bcEnemy.transform.position.x;
        }
        if (backStab) {
            approachFromRight = !approachFromRight;
        }
        // Offset = half the enemy's hitbox width + half of our own + gap. For widths 1 and 0.8
        // that is 0.5 + 0.4 + 0.4 = 1.3.
        pos = bcEnemy.transform.position + (approachFromRight ? Vector3.left : Vector3.right) * (bcEnemy.hitBox.size.x / 2 + hitBox.size.x / 2 + gap);
        // The y value comes from the enemy's queued height level when one is set (0 or more) and
        // from its current level otherwise.
        pos.y = GameManager.heights[bcEnemy.queueHeightLevel >= 0 ? bcEnemy.queueHeightLevel : bcEnemy.heightLevel];
        return pos;
    }

    /// <summary>
    /// Applies one hit and returns the damage after resist, multipliers, blocking and rounding up.
    /// The return can be negative, in which case a healing number is shown. Health may drop to zero
    /// or below here without Die being called.
    /// </summary>
    public virtual float TakeHit (float damage, AttackBox sourceAttack, Vector3 hitPos, bool isRedirected = false, bool isSilent = false) {
        #region pre calc
        if (damage < 0) damage = 0;
        if (sourceAttack is SkillProjectile) {
            SkillProjectile sp = (SkillProjectile) sourceAttack;
            // Adds damage for distance flown. For example, a multiplier of 2 over 3 units adds 6.
            if (sp.distanceDamageBonusMult > 0) {
                damage += sp.distanceDamageBonusMult * (sourceAttack.transform.position - sp.oriLaunchPos).magnitude;
            }
        }
        if (sourceAttack != null) {
            // Melee hits and hits of power 3 or more turn the target toward the attacker. Melee
            // hits also extend the got-hit combo and reset its delay.
            if (sourceAttack.isMelee || sourceAttack.powerMult >= 3) {
                if (sourceAttack.isMelee) {
                    gotHitMeleeCombo++;
                    curGotHitMeleeComboDelay = maxGotHitMeleeComboDelay;
                }
                FaceEnemy ();
            }
        }
        bool blocked = false;
        // Blocking stops every hit except knockdown hits and redirected ones.
        if (isBlocking && sourceAttack != null && sourceAttack.hitType != AttackBox.HitType.Knockdown && !isRedirected) {
            blocked = true;
        }
        if (sourceAttack != null) {
            if (sourceAttack.isMelee && !isRedirected) {
                // Camera feedback and the attacker's heavy or normal melee hit counts apply to
                // direct melee hits only.
                CameraFollow.instance.OnHit (transform.position, sourceAttack.owner.isOnTrans && sourceAttack.isSloMoT, sourceAttack.owner.isOnTrans && sourceAttack.owner.isTransMelee);
                if (sourceAttack.powerMult > 1) {
                    bcEnemy.totalHeavyAttackHits++;
                } else {
                    bcEnemy.totalMeleeHits++;
                }
            }
            if (sourceAttack.owner.isOnTrans && sourceAttack.isDimT && !isRedirected) {
                CameraFollow.instance.Dim (true, 0.2f, 0.2f);
            }
            // Stun starts from the config value. A rage or keen-melee attacker turns a melee hit
            // into Heavy with 1.5× base: with a base of 1, that gives 1.5 × 1.5 = 2.25 seconds.
            // Normal hits stun for half the base. Knockdown hits get neither stun nor knockback
            // here.
            if (sourceAttack.canDisrupt) {
                float defStun = ConfigManager.stunTime;
                AttackBox.HitType hitType = sourceAttack.hitType;
                if (sourceAttack.owner.isRage || sourceAttack.owner.isKeenMelee) {
                    if (sourceAttack.isMelee) {
                        hitType = AttackBox.HitType.Heavy;
                        defStun *= 1.5f;
                    }
                }
                switch (hitType) {
                    case AttackBox.HitType.Normal:
                        SetStun (defStun * 0.5f);
                        break;
                    case AttackBox.HitType.Heavy:
                        SetStun (defStun * 1.5f);
                        break;
                }
                if (hitType != AttackBox.HitType.Knockdown) {
                    SetKnockback (sourceAttack, blocked);
                }
            }
            // Tutorial progress counts only skill hits on team 1 that are not redirected. Three
            // non-melee kame hits finish Hit3Times; a kame hit at full power finishes
            // FireSkill2Full.
            if (TutorialManager.instance != null && TutorialManager.instance.isOn &&
                teamId == 1 &&
                sourceAttack.skillData != null &&
                !isRedirected
            ) {
                if (TutorialManager.instance.listeningTutAction == TutorialAction.Hit3Times) {
                    if (sourceAttack.skillData.type == "kame" && !sourceAttack.isMelee) {
                        TutorialManager.instance.kameHitTimes++;
                        if (TutorialManager.instance.kameHitTimes == 3) {
                            TutorialManager.OnFinishAction (TutorialAction.Hit3Times);
                        }
                    }
                } else if (sourceAttack.skillData.type == "kame") {
                    if (sourceAttack.powerMult == sourceAttack.maxPowerMult) {
                        TutorialManager.OnFinishAction (TutorialAction.FireSkill2Full);
                    }
                }
            }
        }
        #endregion
        #region hit-after-math
        // Any hit restarts the health-regen delay. Projectiles flagged isCanceledOnGotHit are
        // disabled unless the target is carried or is transformed without canBeDisruptedOnTrans.
        currentGenHPDelay = genHPDelay;
        if (!isCarried && (!isOnTrans || canBeDisruptedOnTrans)) {
            for (int i = 0; i < myProjectiles.Count; i++) {
                if (myProjectiles[i].isCanceledOnGotHit) {
                    myProjectiles[i].gameObject.SetActive (false);
                }
            }
        }
        // Charging is cancelled on any hit, except that when the attacker is ELECTRIC and this
        // character is FIRE only knockdown hits cancel it. This mirrors the exemption in SetStun.
        if (sourceAttack.hitType == AttackBox.HitType.Knockdown || (bcEnemy.heroClass != HeroClass.ELECTRIC || heroClass != HeroClass.FIRE)) {
            if (!isCarried && (!isOnTrans || canBeDisruptedOnTrans)) {
                CancelAllCharging ();
            }
        }
        #endregion
        #region damage calc
        // The resist factor compares the defender's Armor with the attacker's Melee stat for melee
        // hits, and the defender's Resist with the attacker's Spell stat otherwise.
        float resist = 1;
        if (sourceAttack.isMelee) {
            //----- melee hit
            resist *= ConfigManager.ApplyResistOnSpell (heroStats.finalStats[HeroStatId.Armor], sourceAttack.owner.heroStats.finalStats[HeroStatId.Melee]);
        } else {
            //------ spell hit
            resist *= ConfigManager.ApplyResistOnSpell (heroStats.finalStats[HeroStatId.Resist], sourceAttack.owner.heroStats.finalStats[HeroStatId.Spell]);
        }
        // An immortal character takes 0. For example, damage 100 with resist 0.8 gives 80; an
        // electric overcharge makes it 100, and a prDiffResistBonus of 0.1 then leaves 90 before
        // the global and attacker multipliers.
        float finalDamage = isImmortal ? 0 : damage * resist * damageTakenMult;
        // overcharge increases dmg taken by 25%
        if (bcEnemy.heroClass == HeroClass.ELECTRIC && bcEnemy.overchargeDur > 0) {
            finalDamage *= 1.25f;
        }
        if (heroClass == HeroClass.DARK && bcEnemy.heroClass == HeroClass.ELECTRIC && overchargeDur > 0) {
            finalDamage *= 1.25f;
        }
        finalDamage -= finalDamage * prDiffResistBonus;
        finalDamage *= ConfigManager.globalDamageMult * bcEnemy.damageDealtMult;
        // Hitting a knocked-down target with a skill that carries its owner and is not a backstab
        // crit applies the config bonus and shows BRUTAL.
        if (isKnockdown && sourceAttack.skillData != null && sourceAttack.skillData.carryOwner && !sourceAttack.skillData.backstabCrit) {
            finalDamage *= ConfigManager.jumpOnKnockedDownBonus;
            GameManager.instance.ShowMessageEffectAt (this.transform.position, "BRUTAL", Color.white, 100, new Color (1, 0, 0, 1), 3);
        }
        if (onGettingAttacked != null) {
            onGettingAttacked ();
        }
        if (hud != null) {
            // The HUD fade uses health as it was before this hit is subtracted.
            hud.FadeHP (health / maxHealth);
        }
        if (blocked) {
            // A block lets only the remainder through. With shieldHealthToMana at 0.6, 40% of the
            // damage lands.
            finalDamage = finalDamage * (1 - shieldHealthToMana);
        }
        #endregion
        #region health minus
        // Rounds up, so 12.1 becomes 13. dmgTake is capped at the remaining health for scoring,
        // while health itself is allowed to go negative.
        finalDamage = Mathf.CeilToInt (finalDamage);
        float dmgTake = finalDamage;
        if (health < finalDamage) dmgTake = health;
        health -= finalDamage;
        // A number is shown only for disrupting hits or positive raw damage; a negative final
        // value shows as healing.
        if (sourceAttack.canDisrupt || damage > 0) {
            if (finalDamage >= 0) {
                GameManager.instance.ShowDmgNumEffectAt (hitPos, finalDamage, blocked);
            } else if (finalDamage < 0) {
                GameManager.instance.ShowHealingEffectAt (hitPos, (int) (-finalDamage));
            }
        }
        #endregion

        float ultiChargeAdd = 0;
        if (!isSilent) {
            #region calc ulti charge add
            // Base ulti charge is 0.02, 0.04 or 0.06 for Normal, Heavy and Knockdown hits. For
            // non-melee hits it is doubled for Kame and multiplied by 2.5 for Bomb, then scaled by
            // the attack's rate. A heavy bomb spell at rate 1 gives 0.04 × 2.5 = 0.1.
            switch (sourceAttack.hitType) {
                case AttackBox.HitType.Normal:
                    ultiChargeAdd = 0.02f;
                    break;
                case AttackBox.HitType.Heavy:
                    ultiChargeAdd = 0.04f;
                    break;
                case AttackBox.HitType.Knockdown:
                    ultiChargeAdd = 0.06f;
                    break;
            }
            if (!sourceAttack.isMelee) {
                switch (sourceAttack.abType) {
                    case AttackBoxType.Kame:
                        ultiChargeAdd *= 2;
                        break;
                    case AttackBoxType.Bomb:
                        ultiChargeAdd *= 2.5f;
                        break;
                }
            }
            ultiChargeAdd *= sourceAttack.ultiChargeAddRate;
            // This one skill id gives a fifth of the computed charge.
            if (sourceAttack.skillData != null && sourceAttack.skillData.id == "Spirit Bomb 4 T") {
                ultiChargeAdd /= 5f;
            }
            #endregion
            #region sonic cd reduce on hit
            // A hit cuts the sonic skill's cooldown by a config amount indexed by power minus 1,
            // clamped to 0 through 2, so power 1 uses index 0 and power 3 or more uses index 2.
            // The cooldown is floored at 0.01.
            if (CheckSkillCoolingDown (sonicId, false)) {
                skillsCooldown[sonicId] -= ConfigManager.hitReduceShieldCD[Mathf.Clamp ((int) sourceAttack.powerMult - 1, 0, 2)];
                if (skillsCooldown[sonicId] < 0.01f) skillsCooldown[sonicId] = 0.01f;
            }
            #endregion
            #region ulti charge accumulated
            // The hit character gains charge when it is not transformed and its transformation is
            // unlocked. The attacker gains charge under the same rule, but only from attacks that
            // add owner charge and are not ulti.
            if (!isOnTrans && isTransUnlocked) {
                AddUltiCharge (ultiChargeAdd * ConfigManager.ultiChargeTakeHitRate);
            }
            if (!bcEnemy.isOnTrans && bcEnemy.isTransUnlocked && sourceAttack.addsOwnerUltiCharge && !sourceAttack.isUlti) {
                bcEnemy.AddUltiCharge (ultiChargeAdd * ConfigManager.ultiChargeHitRate);
            }
            #endregion
        }
        #region player's stat update
        if (!isSilent && sourceAttack != null) {
            if (sourceAttack.skillData != null) {
                // Attacker stats are kept by skill type. Kame and bomb hits also count as
                // knockdowns when they land at maximum power.
                switch (sourceAttack.skillData.type) {
                    case "throw":
                        bcEnemy.skill1totalHits++;
                        bcEnemy.skill1totalDamage += finalDamage;
                        break;
                    case "kame":
                        bcEnemy.skill2totalHits++;
                        bcEnemy.skill2totalDamage += finalDamage;
                        if (sourceAttack.powerMult == sourceAttack.maxPowerMult)
                            bcEnemy.skill2totalKnockdowns++;
                        break;
                    case "bomb":
                        bcEnemy.skill3totalHits++;
                        bcEnemy.skill3totalDamage += finalDamage;
                        if (sourceAttack.powerMult == sourceAttack.maxPowerMult)
                            bcEnemy.skill3totalKnockdowns++;
                        break;
                    case "shield":
                        bcEnemy.totalShieldKnockdowns++;
                        break;
                }
            }
            if (sourceAttack.isMelee) {
                if (sourceAttack.powerMult > 1) {
                    bcEnemy.totalHeavyAttackDamage += finalDamage;
                } else {
                    bcEnemy.totalMeleeDamage += finalDamage;
                }
            }
        }
        #endregion
        #region score on hit
        // Score grows only when the non-player character is hit. It adds the percent of max health
        // lost plus the combo bonus: with max health 500, dmgTake 50 and a rate of 0.5, that is 10
        // + 5 = 15.
        if (!isPlayer) {
            float pctDamage = 100 * dmgTake / maxHealth;
            GameManager.instance.score += pctDamage + pctDamage * GameManager.instance.comboBonusRate;
            if (!isSilent) {
                GameManager.instance.AddCombo (sourceAttack.isMelee, sourceAttack.hitType);
            }
            // A hit that leaves health at zero or below records its damage as the last hit.
            if (health <= 0) {
                GameManager.instance.lastHitDamage = finalDamage;
                GameManager.instance.totalLastHitDamage += finalDamage;
            }
        }
        #endregion
        return finalDamage;
    }

    /// <summary>
    /// Clears every charging and release state so that no charged skill fires after an
    /// interruption. remainingKiblastShots returns to -1 and the release coroutine stops.
    /// </summary>
    private void CancelAllCharging () {
        if (currentMediumChargeTime > 0) {
            CancelMedium ();
        }
        remainingKiblastShots = -1;
        totalMedChargeMult = 0;
        if (isReleasingMedium) {
            isReleasingMedium = false;
            StopCoroutine (releaseMediumRoutine);
        }
        if (currentFireFinishingTime > 0) {
            currentFireFinishingTime = 0;
            isBreakingFireFinishingTime = true;
        }
        // Resetting the triggers drops any queued skill or attack trigger, so the Animator does
        // not enter those states later. UseUlti is reset only for characters whose config has an
        // "ulti" entry.
        ResetAnimatorTrigger ("UseKame");
        ResetAnimatorTrigger ("UseThrow");
        ResetAnimatorTrigger ("UseBomb");
        if (ConfigManager.CONFIG_CHARACTERS[gameObject.name].ContainsKey ("ulti"))
            ResetAnimatorTrigger ("UseUlti");
        ResetAnimatorTrigger ("FireSkill");
        ResetAnimatorTrigger ("Attack");
    }

    /// <summary>
    /// Brings the character back to a fresh fighting state for a round. Stats load first, health
    /// and mana refill, cooldowns, timers and callbacks are cleared, actions stop, and the effects
    /// are rebuilt.
    /// </summary>
    public virtual void Spawn () {
        canDie = true;
        LoadStats ();
        #region effect breath
        // The breath bubble is added only under water, only when a face mount exists, and only if
        // none is attached yet. It is kept following mount_face.
        if (EnvironmentManager.instance.isUnderWater && mount_face != null && effect_breath == null) {
            effect_breath = PoolManager.GetObject ("Prefabs/Effects/BreathBubble", false).GetComponent<ParticleSystem> ();
            effect_breath.transform.SetParent (transform);
            effect_breath.transform.ZeroToParent (true, false, false);
            var at = effect_breath.gameObject.GetOrAddComponent<AttachTransform> (false);
            at.target = mount_face;
            at.position = true;
        }
        #endregion
        #region pet spawn
        // The config is looked up by the GameObject name, and the pet prefab path is that name
        // followed by "Pet". The pet lives under the character's parent and gets this character as
        // its owner.
        if (ConfigManager.CONFIG_CHARACTERS[gameObject.name].ContainsKey ("hasPet") && ConfigManager.CONFIG_CHARACTERS[gameObject.name]["hasPet"].ToBool ()) {
            GameObject goPet = PoolManager.GetObject ("Prefabs/Characters/" + gameObject.name + "Pet", false);
            myPet = goPet.GetComponent<BasePet> ();
            myPet.transform.SetParent (transform.parent);
            myPet.petOwner = this;
            myPet.Spawn ();
        }
        #endregion
        isDead = false;
        #region trans mat fades
        if (transMatFades != null && transMatFades.Length > 0) {
            for (int i = 0; i < transMatFades.Length; i++) {
                transMatFades[i].InstantFadeOut ();
            }
        }
        #endregion
        currentBomb = null;
        isLackOfMana = false;
        currentBacktrackCooldown = -1;
        currentBacktrackRecordTime = -1;
        currentBacktrackTime = -1;
        curFrozenDur = -1;
        curFearDur = -1;
        dashXOverride = null;
        // A new dictionary empties every skill cooldown for the round.
        skillsCooldown = new Dictionary<string, float> ();
        #region reset animator params
        ResetBlockerAnimTriggers ();
        SetAnimatorBool ("IsDead", false);
        #endregion
        hitBox.enabled = true;
        clickBox.enabled = true;
        health = maxHealth;
        mana = maxMana;
        targetDashPos = transform.position;
        isDashing = false;
        #region might be related to effect
        heightLevel = 0;
        isFlying = false;
        curAnimSpeed = 1;
        animDebuffRate = 1;
        if (hud != null) {
            hud.txtHP.color = Color.white;
            hud.twnAlpha_debuff.PlayReverse ();
            hud.progUltimate.fill.color = mainColor * 0.85f;
            hud.progUltimate.fill.SetAlpha (0.85f);
        }
        #endregion
        onTriggerAttack = null;
        onDashFinish = null;
        StopAllActions ();
        spawnX = transform.position.x;
        if (attackSlashesTContainer != null) InitAttackSlashesT ();
        // The bomb target's maximum multiplier comes from the skill data in slot 2.
        objBombTarget.maxMult = GetSkillDataAt (2).maxMult;
        #region alive particles
        // Each alive particle system starts playing, and its start size is stored for later use.
        if (aliveParticles.Length > 0) {
            oriAliveParticleSize = new float[aliveParticles.Length];
            for (int i = 0; i < aliveParticles.Length; i++) {
                aliveParticles[i].Play ();
                oriAliveParticleSize[i] = aliveParticles[i].startSize;
            }
        }
        #endregion
        #region grayscale if has been won at least once
        // Applies only to team 1 when its name matches the hero id in char0stats. Mesh renderers,
        // extra renderers, alive particles, the pet and the HUD avatar all turn gray.
        if (teamId == 1 && name == GameManager.char0stats.heroId) {
            GrayOut (meshRenderers);
            GrayOut (extraMeshRenderers);
            GrayOutParticles ();
            if (myPet != null) GrayOut (myPet.meshRenderers);
            hud.imgAvatar.material = GameManager.instance.mat_UI_grayscale;
        } else {
            hud.imgAvatar.material = null;
        }
        #endregion
        // The original materials are captured after the gray-out above, so for a grayed character
        // they hold the grayscale shaders.
        if (meshRenderers.Length > 0) {
            oriMats = new Material[meshRenderers.Length];
            for (int i = 0; i < meshRenderers.Length; i++) {
                oriMats[i] = meshRenderers[i].material;
            }
        }
        #region halo ultiGlow
        ultiGlow = PoolManager.GetObject ("Prefabs/Effects/UltiGlow", true).GetComponent<ParticleSystem> ();
        ultiGlow.transform.SetParent (transform);
        ultiGlow.transform.ZeroToParent ();
        // Multiplying a Color scales its alpha too. ELECTRIC gives a 1.25× brighter glow, DARK and
        // TOXIC get half, and other classes use mainColor as is. The same tint is reused for the
        // true-form halo.
        Color c = mainColor;
        switch (heroClass) {
            case HeroClass.ELECTRIC:
                c *= 1.25f;
                break;
            case HeroClass.DARK:
                c *= 0.5f;
                break;
            case HeroClass.TOXIC:
                c *= 0.5f;
                break;
        }
        ultiGlow.TintColor (c);
        #endregion
        #region trueFormHalo
        trueFormHalo = PoolManager.GetObject ("Prefabs/Effects/TrueFormHalo", true).GetComponent<ParticleSystem> ();
        trueFormHalo.transform.SetParent (bodyParticleContainer);
        trueFormHalo.transform.ZeroToParent ();
        trueFormHalo.TintColor (c);
        #endregion
        // The team 1 character becomes the camera's enemy target.
        if (teamId == 1) {
            CameraFollow.instance.targetEnemy = transform;
        }
    }

    /// <summary>
    /// Swaps to the grayscale particles only when both arrays exist and are non-empty.
    /// </summary>
    public void GrayOutParticles () {
        if (aliveParticles != null && aliveParticles.Length > 0 && aliveParticles_grayscale != null && aliveParticles_grayscale.Length > 0) {
            SwapParticles (aliveParticles, aliveParticles_grayscale);
        }
    }

    /// <summary>
    /// For each index it disables the old system, stores the replacement in the caller's array and
    /// enables it, so later code that uses the from array works on the new systems. The to array
    /// must be at least as long as from.
    /// </summary>
    public static void SwapParticles (ParticleSystem[] from, ParticleSystem[] to) {
        for (int i = 0; i < from.Length; i++) {
            from[i].gameObject.SetActive (false);
            from[i] = to[i];
            to[i].gameObject.SetActive (true);
        }
    }

    /// <summary>
    /// Maps four standard shaders to their grayscale counterparts, one material at a time.
    /// Materials using any other shader keep it.
    /// </summary>
    public static void GrayOut (Renderer[] meshRenderers) {
        if (meshRenderers != null && meshRenderers.Length > 0) {
            for (int i = 0; i < meshRenderers.Length; i++) {
                for (int j = 0; j < meshRenderers[i].materials.Length; j++) {
                    if (meshRenderers[i].materials[j].shader == GameManager.instance.shaderStandard) {
                        meshRenderers[i].materials[j].shader = GameManager.instance.shaderGrayscale;
                    } else if (meshRenderers[i].materials[j].shader == GameManager.instance.shaderStandardAlpha) {
                        meshRenderers[i].materials[j].shader = GameManager.instance.shaderGrayscaleAlpha;
                    } else if (meshRenderers[i].materials[j].shader == GameManager.instance.shaderStandardAdd) {
                        meshRenderers[i].materials[j].shader = GameManager.instance.shaderGrayscaleAdd;
                    } else if (meshRenderers[i].materials[j].shader == GameManager.instance.shaderStandard2Sided) {
                        meshRenderers[i].materials[j].shader = GameManager.instance.shaderGrayscale2Sided;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restarts the position and alpha tweens of the glasses from the beginning.
    /// </summary>
    public void PlayAnimWin () {
        twnAlpha_Glasses.ResetToBeginning ();
        twnAlpha_Glasses.PlayForward ();
        twnPos_Glasses.ResetToBeginning ();
        twnPos_Glasses.PlayForward ();
    }

    // called from animation - timing
    public void OnAnimLaunchBombFinish () {
        // Casts the bomb ray only once: the waiting flag is cleared before CastBombRay runs.
        if (currentBomb != null) {
            SkillBomb sb = currentBomb.GetComponent<SkillBomb> ();
            if (sb.isWaitingForCastRay) {
                sb.isWaitingForCastRay = false;
                sb.CastBombRay ();
            }
        }
    }

    public virtual void Die () {
        // Runs once per life, and only while canDie is set. It cancels charging, stops the mini
        // shield, ends the transformation, zeroes positive health and plays a knockdown facing
        // away from the enemy.
        if (isDead || !canDie) return;
        CancelAllCharging ();
        if (isUsingMiniShield) StopUsingMiniShield ();
        if (isOnTrans) DoTransformation (true);
        SetAnimatorBool ("IsDead", true);
        isDead = true;
        if (health > 0) health = 0;
        PlayAnimGetHitKnockdown (bcEnemy.transform.position.x > transform.position.x);
        PlayDyingVoice ();
        // # tutorial
        if (TutorialManager.instance.listeningTutAction == TutorialAction.WaitTillEnemyDies) {
            hitBox.enabled = false;
            TutorialManager.OnFinishAction (TutorialAction.WaitTillEnemyDies);
            return;
        }
        if (TutorialManager.instance.listeningTutAction == TutorialAction.DestroyPortal) {
            hitBox.enabled = false;
            TutorialManager.OnFinishAction (TutorialAction.DestroyPortal);
            return;
        }
        // The enemy wins the match, and the alive particles and breath effect stop.
        GameManager.instance.isBothAlive = false;
        GameManager.instance.SetWin (bcEnemy);
        for (int i = 0; i < aliveParticles.Length; i++) {
            aliveParticles[i].Stop ();
        }
        if (effect_breath != null) {
            effect_breath.Stop ();
        }
    }

    public void PlayTeleportSound () {
        PlaySound (GameManager.instance.acTeleport);
    }

    public void PlayGetHitMiniShield () {
        PlaySound (GameManager.instance.acMiniShieldHit);
    }

    public void PlayDyingVoice () {
        if (voiceType == VoiceType.Human) {
            PlayVoice (isFemale ? GameManager.instance.acDie_girl : GameManager.instance.acDie);
        }
    }

    public void PlayGetHitLightVoice () {
        if (voiceType == VoiceType.Human) {
            PlayVoice (isFemale ? GameManager.instance.acGetHitLight_girl : GameManager.instance.acGetHitLight);
        }
    }

    public void PlayGetHitHeavyVoice () {
        if (voiceType == VoiceType.Human) {
            PlayVoice (isFemale ? GameManager.instance.acGetHitHeavy_girl : GameManager.instance.acGetHitHeavy);
        }
    }

    /// <summary>
    /// Plays a random clip and routes it to the voice mixer group at the character's pitch. Female
    /// voices play at 0.35 volume and others at 1. Rolloff is linear, with the minimum and maximum
    /// distance both 50.
    /// </summary>
    public void PlayVoice (AudioClip[] acs) {
        AudioSource asrc = PlaySound (acs);
        asrc.outputAudioMixerGroup = AudioManager.instance.mixerGroupSFX_Voice;
        asrc.pitch = voicePitch;
        asrc.volume = isFemale ? 0.35f : 1f;
        asrc.rolloffMode = AudioRolloffMode.Linear;
        asrc.maxDistance = 50;
        asrc.minDistance = 50;
    }

    public AudioSource PlaySound (AudioClip[] acs) {
        // Random.Range with integers excludes its upper bound, so any index from 0 to Length - 1
        // can be chosen.
        AudioClip ac = acs[UnityEngine.Random.Range (0, acs.Length)];
        return AudioManager.instance.Play (ac, true, transform.position);
    }

    /// <summary>
    /// The base class is never busy; characters that play blocking animations override this.
    /// </summary>
    public virtual bool isBusyPlayingAnim () {
        return false;
    }

    /// <summary>
    /// The emblem is parented to the stage container rather than to the character, and Init is
    /// given this transform.
    /// </summary>
    public void AttachEmblem (string id) {
        emblemId = id;
        objEmblem = PoolManager.GetObject ("Prefabs/Effects/Emblem", false).GetComponent<Emblem> ();
        objEmblem.transform.SetParent (GameManager.instance.stageContainer);
        objEmblem.Init (emblemId, transform);
    }
}
