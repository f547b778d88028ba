/*
 * Runs the character's whole per-frame logic in one Update that advances timers, moves the
 * character and resolves state changes in a fixed order. Most timers follow one pattern: a
 * positive value counts down by Time.deltaTime, and on the first frame it is no longer positive it
 * is set to -1 and an end action runs once, so -1 means idle. Order matters because early returns
 * skip everything after them: an inactive animator, a pending pull toward suckPos, an active
 * ultimate, death and frozen state. Fields such as targetDashPos, heightLevel and isFlying are
 * written in turn by hooking, dashing, knockdown flight and recovery, and later steps see earlier
 * writes from the same frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public partial class BaseCharacter : MonoBehaviour {
	/// <summary>
	/// Protected and virtual, so a subclass override replaces all of this frame logic unless it
	/// calls base.Update.
	/// </summary>
	protected virtual void Update(){
		// While the animator's object is inactive nothing below runs, so every timer pauses
		// instead of advancing.
		if (!animator.gameObject.activeSelf) {
			return;
		}

		// A nonzero suckPos pulls the character in and blocks all other logic until it arrives.
		// Vector3.zero is the "no pull" sentinel, so a pull to exactly the origin cannot be
		// expressed.
		if (suckPos != Vector3.zero) {
			if (transform.position != suckPos) {
				// Lerp with factor deltaTime closes only about 1.7% of the remaining gap per frame
				// at 60 fps, so arrival depends on Unity's approximate Vector3 equality. Meanwhile
				// the model spins 360 degrees per second and shrinks toward zero scale.
				transform.position = Vector3.Lerp (transform.position, suckPos, Time.deltaTime * 1f);
				animator.transform.Rotate (Vector3.forward, Time.deltaTime * 360f);
				animator.transform.localScale = Vector3.Lerp (animator.transform.localScale, Vector3.zero, Time.deltaTime * 1f);
			} else {
				suckPos = Vector3.zero;
			}
			return;
		}

		// castTimeLasted counts up rather than down; a negative value means no cast is being
		// timed.
		if (castTimeLasted >= 0) {
			castTimeLasted += Time.deltaTime;
		}
		if (currentCapturedDuration > 0) {
			currentCapturedDuration -= Time.deltaTime;
		}

		// Example of the sentinel pattern: 0.01 left with deltaTime 0.016 gives -0.006; the next
		// frame sees a value above -1, pins it to -1 and stops the effect exactly once.
		if (overchargeDur > 0) {
			overchargeDur -= Time.deltaTime;
		} else if (overchargeDur > -1f){
			overchargeDur = -1f;
			if (effect_overcharge != null)
				effect_overcharge.Stop (true);
		}

		// The pet grows toward targetPetScalee at factor 5 times deltaTime. Only the z component
		// is compared, so the scale is treated as uniform.
		if (myPet != null && myPet.scaleWithPowerMult) {
			Vector3 scale = myPet.animContainer.transform.localScale;
			if (scale.z != targetPetScalee.z) {
				myPet.animContainer.transform.localScale = Vector3.Lerp (myPet.animContainer.transform.localScale, targetPetScalee, Time.deltaTime * 5f);
			}
		}


		// The clip name is read once into a local, so every check below sees the clip from the
		// start of the frame even if a trigger changes it midway.
		var currentClipName = this.currentClipName;

		if (currentClipName.In(idleClipNames))
		{
			onIdle ();
		}

		if (twnFly != null) {
			if (isFlying == false && alwaysFly) {
				// A character that always flies has its hover tween paused during a Knockdown clip
				// or while frozen. It restarts from the beginning once neither holds.
				if (currentClipName.Contains ("Knockdown") || curFrozenDur > 0) {
					if (twnFly.enabled) {
						twnFly.enabled = false;
					}
				} else {
					if (!twnFly.enabled) {
						twnFly.PlayFromStart ();
					}
				}
			}
		}


		if (currentBacktrackCooldown > 0) {
			currentBacktrackCooldown -= Time.deltaTime;
		}
		// When the backtrack window runs out, Backtrack(false) runs once and the timer parks at
		// -1.
		if (currentBacktrackTime > 0) {
			currentBacktrackTime -= Time.deltaTime;
		} else if (currentBacktrackTime > -1) {
			Backtrack (false);
		}

		// A knocked-down or dead character that has fallen back into an idle clip is forced into
		// the Knockdown state again.
		if (currentClipName.In(idleClipNames)){
			if (isKnockdown || isDead) {
				PlayAnimatorState("Knockdown");
			}
		}

		if (GameManager.isGameStarted && GameManager.instance.isBothAlive) {
			// posLastFrame of zero marks the first tracked frame, so no bogus distance from the
			// origin is recorded.
			if (posLastFrame != Vector3.zero) {
				distanceTraveledLastFrame = Vector2.Distance (transform.position, posLastFrame);
			}
			posLastFrame = transform.position;

			if (currentDebuffDur > 0) {
				currentDebuffDur -= Time.deltaTime;
				// Only the "hpPerSecond" key acts; any other entry in debuffData is ignored.
				for (var i = 0; i < debuffData.Count; i++) {
					switch (debuffData.GetKeyByIndex (i)) {
						case "hpPerSecond":
							if ((health > ConfigManager.minDoThealth) && !isCarried) {
								// The per-frame change is the entry value times debuff level,
								// resist-versus-spell factor, deltaTime and the global, dealt and
								// taken multipliers, with a further factor on toxic planets. A
								// negative entry value deals damage.
								var hpChange = debuffData [i].ToFloat () * currentDebuffLevel * ConfigManager.ApplyResistOnSpell (heroStats.finalStats [HeroStatId.Resist], bcEnemy.heroStats.finalStats [HeroStatId.Spell]) * Time.deltaTime * (1 - prDiffResistBonus) * ConfigManager.globalDamageMult * bcEnemy.damageDealtMult * damageTakenMult * (EnvironmentManager.instance != null && EnvironmentManager.instance.planetType == PlanetType.TOXIC ? ConfigManager.planetBonus_Toxic_DoT : 1);
							hpChange += hpChange * bcEnemy.heroStats.finalStats [HeroStatId.Spell] * ConfigManager.toxicSpellBonus;
							// The floor is minDoThealth, so damage over time can drain health only
							// down to that value and never kills on its own.
							health = Mathf.Clamp (health + hpChange, ConfigManager.minDoThealth, maxHealth);

							// Score grows with the fraction of max health changed, healing
							// included because of Abs. For example 5 of 500 health gives 1 point,
							// or 1.5 with a comboBonusRate of 0.5.
							var scoreIncr = 100 * Mathf.Abs (hpChange) / maxHealth;
							GameManager.instance.score += scoreIncr + (scoreIncr * GameManager.instance.comboBonusRate);
						} 

						// The regen delay is reset on every debuff frame, so passive health
						// regeneration stays off for as long as the DoT lasts.
						currentGenHPDelay = genHPDelay;
						break;
					}
				} 
			} else if (currentDebuffDur > -1) {
				currentDebuffDur = -1;
				if (effectDebuff != null) {
					effectDebuff.Stop ();
				}

				// On expiry the debuff's animation slowdown is removed by resetting animDebuffRate
				// to 1 and reapplying the animation speed.
				animDebuffRate = 1;
				ApplyAnimSpeed (-1);
			}

		}

		// isTransForever holds the timer in place. The HUD shows the remaining fraction, for
		// example 3 of 10 seconds is 0.3.
		if (currentTransDur > 0) {
			if (!isTransForever){
				currentTransDur -= Time.deltaTime;
			}
			if (hud != null) {
				hud.progUltimate.progress = currentTransDur / sonicBlastData.transformDur;
				hud.effectUltiReady.fillAmount = hud.progUltimate.progress;
			}
		} else if (currentTransDur > -1) {
			// The expired timer is left above -1, so DoTransformation(true) is retried every frame
			// until no attack, melee, charge, release or ki blast is active and the character is
			// idle or blocking.
			if (!isUsingHeavyAttack && !isAttackQueued && !currentClipName.In (clipNames_AttackT) && !currentClipName.In (clipNames_Attack) && !isUsingMelee && currentMediumChargeTime <= 0 && !isReleasingMedium && remainingKiblastShots < 0) {
				if (currentClipName.In (idleClipNames) || isBlocking) {
					DoTransformation (true);
				}
			}
		}

		// A slot change is buffered in tmpSelectedSkillSLot and applied only once
		// isReadyToChangeSkill allows it, so a request made mid-action is not lost.
		if (isPlayer && myLastSelectedSkillSlot != tmpSelectedSkillSLot) {
			tmpSelectedSkillSLot = myLastSelectedSkillSlot;
		}
		if (isPlayer && GameManager.instance.charCtrl.enabled && skillDataSmall != null && tmpSelectedSkillSLot >= 0) {
			if (_SelectedSkillSlot != tmpSelectedSkillSLot) {
				if (isReadyToChangeSkill ()) {
					SelectedSkillSlot = tmpSelectedSkillSLot;
				}
			}
		}

		// This counter is decremented once per frame rather than by time, so it delays
		// ClearEffectFly by a number of frames.
		if (queuedForEffectFlyClear > 0) {
			queuedForEffectFlyClear--;
		} else if (queuedForEffectFlyClear > -1) {
			queuedForEffectFlyClear = -1;
			ClearEffectFly ();
		}

		if (currentGenHPDelay > 0) {
			currentGenHPDelay -= Time.deltaTime;
		}
		if (currentFinishDashTime > 0){
			currentFinishDashTime -= Time.deltaTime;
		}

		// During an ultimate everything below is frozen, including skill cooldowns, stun,
		// movement, knockdown flight and the map-edge clamp.
		if (GameManager.instance.isUsingUlti) {
			return;
		}

		if (skillsCooldown != null && skillsCooldown.Count > 0) {
			// The keys are copied into a list first so the loop can write skillsCooldown values
			// while iterating.
			var lst = new List<string> (skillsCooldown.Keys);
			foreach (string key in lst) {
				if (isPlayer) {
					// The button fill is remaining over total cooldown, for example 3 of 10
					// seconds gives 0.3. The seconds label is rounded up, so 2.1 shows 3. The fill
					// is set before this frame's decrement.
					var totalCoolDown = ConfigManager.CONFIG_SmallSkillData [key].cooldown;
			        	float fillAmount = 0f;
					if (skillsCooldown.ContainsKey(key)) {
			            		fillAmount = skillsCooldown [key] / totalCoolDown;
					}
		            		// Only skills that match the current form are drawn: ultimate skills
		            		// while transformed, the others otherwise.
		            		if ((ConfigManager.CONFIG_SmallSkillData[key].isUlti && isOnTrans) || (!ConfigManager.CONFIG_SmallSkillData[key].isUlti && !isOnTrans)){
						if (ConfigManager.CONFIG_SmallSkillData [key].type == "throw") {
							if (GameManager.instance.charCtrl.isAnalog){
								// The analog control indexes slots differently from
								// skillSlotProgs: throw is 2 here and 0 there, kame is 3 and 1,
								// bomb is 0 and 2, shield is 4, and break is 1.
								GameManager.instance.charCtrl.actrlRightV2.SetCooldown (2, fillAmount, Mathf.CeilToInt (skillsCooldown [key]));
							} else {
								GameManager.instance.skillSlotProgs [0].fillAmount = fillAmount;
							}
						}
						else if (ConfigManager.CONFIG_SmallSkillData [key].type == "kame") {
							if (GameManager.instance.charCtrl.isAnalog){
								GameManager.instance.charCtrl.actrlRightV2.SetCooldown (3, fillAmount, Mathf.CeilToInt (skillsCooldown [key]));
							} else {
								GameManager.instance.skillSlotProgs [1].fillAmount = fillAmount;
							}
						}
						else if (ConfigManager.CONFIG_SmallSkillData [key].type == "bomb") {
							if (GameManager.instance.charCtrl.isAnalog){
								GameManager.instance.charCtrl.actrlRightV2.SetCooldown (0, fillAmount, Mathf.CeilToInt (skillsCooldown [key]));
							} else {
								GameManager.instance.skillSlotProgs [2].fillAmount = fillAmount;
							}
						}
					}
				}

				// Cooldowns tick only while positive, so one may end slightly below zero, and no
				// entry is ever removed.
				if (skillsCooldown [key] > 0) {
					skillsCooldown [key] -= Time.deltaTime;

					if (hud != null) {
						if (ConfigManager.CONFIG_SmallSkillData [key].type == "shield" && hud.imgShieldCD != null) {
							var totalCoolDown = ConfigManager.CONFIG_SmallSkillData [key].cooldown;
							float fillAmount = skillsCooldown [key] / totalCoolDown;
				         		hud.imgShieldCD1.fillAmount = fillAmount;

							if (isPlayer && GameManager.instance.charCtrl.isAnalog){
								GameManager.instance.charCtrl.actrlRightV2.SetCooldown (4, fillAmount, Mathf.CeilToInt (skillsCooldown [key]));
							}

				         		// Right after the decrement this ratio is below 1 while time
				         		// remains. On the frame the cooldown crosses zero it reaches 1 or
				         		// more, so the icon turns opaque and the pulse tween plays once.
				         		// Example: 0.01 left minus 0.016 gives -0.006, and 10.006 over 10
				         		// is at least 1.
				         		if ((totalCoolDown - skillsCooldown [key]) / totalCoolDown < 1) {
				        	 		hud.imgShieldCD.SetAlpha (0.3f);
				         		} else {
					 			hud.imgShieldCD.SetAlpha (1f);
					 			TweenScale twn = hud.imgShieldCD.GetComponent<TweenScale> ();
                        						twn.ResetToBeginning ();
                        						twn.PlayForward ();
				         		}
						} 
						// Same handling as the shield, for the "break" skill and its dash icon.
						if (ConfigManager.CONFIG_SmallSkillData [key].type == "break" && hud.imgDashCD != null) {
							var totalCoolDown = ConfigManager.CONFIG_SmallSkillData [key].cooldown;
							hud.imgDashCD1.fillAmount = skillsCooldown [key] / totalCoolDown;

							if (isPlayer && GameManager.instance.charCtrl.isAnalog){
								GameManager.instance.charCtrl.actrlRightV2.SetCooldown (1, hud.imgDashCD1.fillAmount, Mathf.CeilToInt (skillsCooldown [key]));
							}

				         		if ((totalCoolDown - skillsCooldown [key]) / totalCoolDown < 1) {
				        	 		hud.imgDashCD.SetAlpha (0.3f);
				         		} else {
					 			hud.imgDashCD.SetAlpha (1f);
					 			TweenScale twn = hud.imgDashCD.GetComponent<TweenScale> ();
                        						twn.ResetToBeginning ();
                        						twn.PlayForward ();
				         		}
						} 
					}
				}
			}
		}


		if (currentStunTime > 0) {
			currentStunTime -= Time.deltaTime;
		}
		if (currentAttackRestTime > 0) {
			currentAttackRestTime -= Time.deltaTime;
		}

		// prevFrameY holds the height as it stood before this frame's movement.
		prevFrameY = transform.position.y;

		if (hookedByEnemy) {
			Vector3 hookTrackPos;
			if (hookedToObject != null) {
				hookTrackPos = hookedToObject.transform.position;
				// A hook toward an object picks the lane whose height is nearest to it. Ties go to
				// the lower lane, and anything at or below lane 0 is lane 0.
				if (Mathf.Abs (hookTrackPos.y - GameManager.heights [0]) <= Mathf.Abs (hookTrackPos.y - GameManager.heights [1])) {
					heightLevel = 0;
				} else if (Mathf.Abs (hookTrackPos.y - GameManager.heights [1]) <= Mathf.Abs (hookTrackPos.y - GameManager.heights [2])) {
					heightLevel = 1;
				} else {
					heightLevel = 2;
				}
			} else {
				// Without a hook object the target sits hookEndDist beside the enemy, on this
				// character's side and at the enemy's lane height. Example: enemy x 2, own x 5,
				// hookEndDist 1 gives target x 3.
				hookTrackPos = new Vector3 (((bcEnemy.transform.position.x < transform.position.x) ? hookEndDist : -hookEndDist) + bcEnemy.transform.position.x, GameManager.heights [bcEnemy.heightLevel], transform.position.z);
				heightLevel = bcEnemy.heightLevel;
			}
			// The target lane decides whether the character counts as flying.
			isFlying = heightLevel > 0;

			// The hook ends on arrival within 0.1 units, or when the character is level with the
			// enemy's lane, within hookEndDist of it and at or past a map edge, where the target
			// may lie out of reach.
			if ((transform.position - hookTrackPos).magnitude <= 0.1f || 
			    (Mathf.Abs (transform.position.y - GameManager.heights [bcEnemy.heightLevel]) < 0.01f && 
			    Mathf.Abs (transform.position.x - bcEnemy.transform.position.x) <= hookEndDist && 
			    Mathf.Abs (transform.position.x) >= GameManager.mapWidth / 2f)) {
				hookedByEnemy = false;
				hitBox.enabled = true;
				if (onHookEnds != null) {
					onHookEnds ();
				}

			} else {
				// targetDashPos follows the hook target so the dash movement below does not pull
				// the character back once the hook ends.
				targetDashPos = hookTrackPos;
				transform.position = Vector3.MoveTowards (transform.position, 
					hookTrackPos, Time.deltaTime * hookMoveSpeed);
			}

		} else if (!isKnockdown) {
			// Outside a dash, a leftover Dash clip is finished and any queued attack is dropped.
			if (!isDashing) {
				if (currentClipName.Contains ("Dash")) {
					SetAnimatorTrigger ("dashFinish");
				}
				if (isAttackQueued) {
					isAttackQueued = false;
				}
				// A heavy ends once its charge is over (at the dash end or snapped by its hit) and
				// its box has struck or is gone.
				if (isUsingHeavyAttack && (abHeavyAttack.currentAttackLifeTime > 0 || !abHeavyAttack.gameObject.activeSelf)) {
					StopHeavyAttack ();
				}
			}

			// Forced moves apply only from idle: a forced lane comes first, then a forced x, where
			// 0 means none.
			if (currentClipName.In (idleClipNames)) {
				if (forcedDashHeight >= 0 && heightLevel != forcedDashHeight) {
					ToZone (forcedDashHeight);
				} else if (forcedDashPosX != 0) {
					if (transform.position.x != forcedDashPosX) {
						targetDashPos.x = forcedDashPosX;
						DashTo (targetDashPos);
					}
				}
			}
			if (targetDashPos != transform.position) {
				// A blocked path cancels horizontal travel by copying the current x. If the height
				// still differs, the character snaps to the nearest lane.
				if (isObstructedOn (targetDashPos - transform.position)) {
					targetDashPos.x = transform.position.x;
					if (targetDashPos.y != transform.position.y) {
						SnapToClosestHeight (true);
					}
				}
				else {
					var preMovePos = transform.position;
					// The step scales with animator speed and is 1.5 times faster during a heavy
					// attack. totalMovedDistance counts horizontal travel only.
					transform.position = Vector3.MoveTowards (transform.position, 
						targetDashPos, Time.deltaTime * moveSpeed * animator.speed * (isUsingHeavyAttack ? 1.5f : 1f));
					totalMovedDistance += Mathf.Abs (transform.position.x - preMovePos.x);
				}
			} else if (isDashing) {
				if (onDashFinish != null) {
					onDashFinish ();
				}
				SetAnimatorTrigger ("dashFinish");
				currentFinishDashTime = finishDashTime;

				isDashing = false;
				if (forcedDashPosX != 0) {
					if (transform.position.x == forcedDashPosX) {
						forcedDashPosX = 0;
					}
				}
				if (forcedDashHeight >= 0 && heightLevel == forcedDashHeight) {
					forcedDashHeight = -1;
				}
				if (queueHeightLevel >= 0) {
					heightLevel = queueHeightLevel;
					isFlying = heightLevel > 0;

					queueHeightLevel = -1;
				}
				if (isAttackQueued) {
					isAttackQueued = false;
					// A queued attack fires only if hasMultiExcuse is set, or if the enemy is on
					// the same lane within meleeReach.
					if (hasMultiExcuse || (bcEnemy.heightLevel == heightLevel && Mathf.Abs (bcEnemy.transform.position.x - transform.position.x) <= meleeReach)) {
						Attack ();
					}
				}

				if (isLandingQueued) {
					isLandingQueued = false;
					twnAlpha_Landing.transform.position = new Vector3 (transform.position.x, twnAlpha_Landing.transform.position.y, twnAlpha_Landing.transform.position.z);
					twnAlpha_Landing.ResetToBeginning ();
					twnAlpha_Landing.PlayForward ();
				}

				if (isPlayer){
					if (Mathf.Abs (transform.position.x - bcEnemy.transform.position.x) >= ConfigManager.minHeavyAttackRange) {
						TutorialManager.OnFinishAction(TutorialAction.ApproachHeavy);
					}
				}
			}

			// While stunned the character drifts toward driftPos at factor 5 times deltaTime. A
			// blocked drift collapses its x onto the current position.
			if (isStunned && driftPos != Vector3.zero && driftPos != transform.position) {
				targetDashPos = driftPos;
				if (isObstructedOn (driftPos - transform.position)) {
					driftPos.x = transform.position.x;
				}else {
					transform.position = Vector3.Lerp (transform.position,
						driftPos, Time.deltaTime * 5f);
				}
			}
			// The drift target is cleared once the stun ends or the position is reached, with zero
			// again meaning none.
			if (driftPos != Vector3.zero) {
				if (!isStunned || transform.position == driftPos) {
					driftPos = Vector3.zero;
				}
			}


		}

		if (skillDataSmall != null && !isKnockdown) {
			// The charge time is the time needed to climb from multiplier 1 to maxMult. Example:
			// maxMult 3 and multPerSec 0.5 give 4 seconds.
			mediumChargeMaxTime = (skillDataSmall.maxMult - 1) / skillDataSmall.multPerSec;

			if (!isReleasingMedium) {
				if (totalMedChargeMult > 0) {
					// While charging, the character turns to face targetFirePos.
					if (targetFirePos.x <= transform.position.x) {
						if (transform.localScale.x < 0) {
							SetFacingDirection (true);
						}
					} else if (targetFirePos.x > transform.position.x) {
						if (transform.localScale.x > 0) {
							SetFacingDirection (false);
						}
					}

					if (isPlayer) {
						GameManager.instance.targetLock.transform.position = CameraFollow.instance.cam.WorldToScreenPoint (oriFirePos);

						float t = 0;
						if (skillDataSmall.maxMult > 1) {
							// t maps the multiplier onto 0..1, so a multiplier of 2 with maxMult 3
							// gives 0.5. The maxMult > 1 guard avoids dividing by zero.
							t = (totalMedChargeMult - 1) / (skillDataSmall.maxMult - 1);
						}

						if (skillDataSmall.type == "kame" || skillDataSmall.trackOverride == "kame") {
							// The beam preview widens with charge, to 1.1 times rayHeight at t 0
							// and twice that at t 1. Its start point is beamAimRot if present,
							// else the first charge effect or the current hard point.
							GameManager.instance.targetLock.LaserPoint ((beamAimRot != null) ? beamAimRot.position : isBeamAimFromCharge ? mediumCharge [0].transform.position : currentHardPoint.position, oriFirePos, 1.1f * skillDataSmall.rayHeight * (t + 1), true);
						} else if (skillDataSmall.type == "throw" || skillDataSmall.trackOverride == "throw") {
							GameManager.instance.targetLock.LaserPoint (scatterAimRot.position, oriFirePos, (skillDataSmall.spread + skillDataSmall.spreadPerMult * (t + 1))*5 * (scatterAimRot.position - oriFirePos).magnitude, false);
						} else {
							GameManager.instance.targetLock.HideLaserPoint ();
						}
					}


					TrackMedium ();

					if (myPet != null && myPet.scaleWithPowerMult && skillDataSmall.maxMult>1) {
						if (myPet.trackTargetOnSkill [SelectedSkillSlot]) {
							// The pet grows from scale 1 at no charge to scale 2 at full charge.
							targetPetScalee = Vector3.one * (1 + (totalMedChargeMult - 1) / (skillDataSmall.maxMult - 1));
						}
					}

				} else {
					targetPetScalee = Vector3.one;
				}

				if (canChargeSkill) {
					if ((currentMediumChargeTime >= 0 && currentMediumChargeTime < mediumChargeMaxTime)) {
						isLackOfMana = false;  
						// Mana drains per second of charge, scaled by skill cost, spell upgrades,
						// multPerSec and the global rate. Two slot and trait combinations halve
						// the cost, and isElectrified makes it free.
						var toSubtract = Time.deltaTime * skillDataSmall.mana * (1 + heroStats.upgradeStats.addedValues [HeroStatId.Spell] * ConfigManager.spellUpgradeManaRate) * skillDataSmall.multPerSec * ConfigManager.MediumChargeManaRate;
						if ((isBiohazard && _SelectedSkillSlot == 2) ||
						    (isDragonborn && _SelectedSkillSlot == 1)) {
							toSubtract *= 0.5f;
						}
						if (isElectrified) {
							toSubtract = 0;
						}
						// Without enough mana for this frame, charging pauses and the warning is
						// shown again every frame.
						if (mana >= toSubtract) {
						
							var multiplier = 1f;
							if ((isDragonborn && skillDataSmall.type == "kame") || isElectrified) {
								// A multiplier of 20 fills the charge 20 times faster, so a
								// 4-second charge takes 0.2 seconds.
								multiplier = 20f;
							}
							currentMediumChargeTime = Mathf.Clamp (currentMediumChargeTime + Time.deltaTime * multiplier, 0, mediumChargeMaxTime);
							AddMana (-toSubtract);
							totalMedChargeMult = currentMediumChargeTime * skillDataSmall.multPerSec + 1;
						
						} else {
							ShowWarningMana ();
							isLackOfMana = true;
						}

					} else if (currentMediumChargeTime > mediumChargeMaxTime) {
						currentMediumChargeTime = mediumChargeMaxTime;
					}
				}


			} else if (bone_hip != null) {
				// While a release is in progress, the hip is kept in line with the aim.
				SyncHipRotation ();
			}

			if (remainingKiblastShots >= 0) {
				if (bone_hip != null) {
					SyncHipRotation ();
				}
			}


			// When the fire-finish timer ends, FireSkillDone is triggered once and the beam stops
			// following.
			if (currentFireFinishingTime > 0) {
				currentFireFinishingTime -= Time.deltaTime;
			} else if (currentFireFinishingTime > -1f) {
				currentFireFinishingTime = -1;
				SetAnimatorTrigger ("FireSkillDone");
				onStopBeamFollow ();
			}



		}



		if (isKnockdownFlying) {
			// The flight slows with growing deceleration, 40 units per second squared plus 15 more
			// for each second in flight.
			currentKnockdownFlySpeedAdd += Time.deltaTime * 15f;
			currentKnockdownFlySpeed -= Time.deltaTime * (40f + currentKnockdownFlySpeedAdd);
			// Passing a map edge reverses direction and cuts the speed to 10%, so the body bounces
			// off the wall.
			if (transform.position.x > GameManager.mapWidth / 2f) {
				knockdownFlyToLeft = true;
				currentKnockdownFlySpeed *= 0.1f;
			} else if (transform.position.x < -GameManager.mapWidth / 2f) {
				knockdownFlyToLeft = false;
				currentKnockdownFlySpeed *= 0.1f;
			}
			transform.position += (knockdownFlyToLeft ? Vector3.left : Vector3.right) * currentKnockdownFlySpeed * Time.deltaTime * (EnvironmentManager.instance.isUnderWater ? 0.5f : 1);
			if (transform.position.y > GameManager.height0) {
				// Above ground level the fall accelerates at 100 units per second squared, at a
				// tenth of the rate underwater, and the position is then floored at height0.
				currentFallSpeed += Time.deltaTime * 100f;
				transform.position += Vector3.down * currentFallSpeed * Time.deltaTime * (EnvironmentManager.instance.isUnderWater ? 0.1f : 1);
			}

			if (transform.position.y < GameManager.height0){
				transform.position = new Vector3 (transform.position.x, GameManager.height0, transform.position.z);
			}

			// The flight ends only when the speed is spent and the body is on the ground, which
			// starts the recovery timer and resets to lane 0.
			if (currentKnockdownFlySpeed <= 0) {
				if (transform.position.y <= GameManager.height0) {
					SetAnimatorBool ("isKnockdown", false);
					ResetAnimatorTrigger ("KnockdownRecover");
					SetAnimatorTrigger ("KnockdownFlyEnd");
					isKnockdownFlying = false;

					currentKnockdownRecoverTime = knockdownRecoverTime;
					targetDashPos = transform.position;

					heightLevel = 0;
					isFlying = false;
				}
			}
		}

		// The layer weight is refreshed every frame from flying and charge state.
		RefreshAnimLayerWeight ();

		if (name == "Vivi") {
			// Only for an object named "Vivi", animator layer 2 is fully on while flying in a Kame
			// clip and off otherwise.
			animator.SetLayerWeight (2, isFlying && currentClipName.Contains ("Kame") ? 1 : 0);
		}

		// Dead characters skip hit reactions, crowd control, regeneration, recovery, backtrack
		// recording and the map clamp.
		if (isDead) {
			return;
		}

		if (hookedByEnemy) {
			// Checking the current state first avoids restarting the hooked-hit animation every
			// frame.
			if (!animator.GetCurrentAnimatorStateInfo (0).IsName ("GetHitHeavy0")) {
				PlayAnimatorState("GetHitHeavy0");
			}
		}

  		// When this delay expires, the count of melee hits taken is reset to zero.
  		if (curGotHitMeleeComboDelay > 0) {
			curGotHitMeleeComboDelay -= Time.deltaTime;
		} else if (curGotHitMeleeComboDelay > -1) {
			curGotHitMeleeComboDelay = -1;
			if (gotHitMeleeCombo != 0) {
				gotHitMeleeCombo = 0;
			}
		}
		if (knockdownQueued) {
			// A queued knockdown plays facing the enemy's side. Its fly multiplier is then reset
			// to the default of 1.
			PlayAnimGetHitKnockdown ((bcEnemy.transform.position.x > transform.position.x), knockdownQueuedFlyMult);
			knockdownQueued = false;
			knockdownQueuedFlyMult = 1f;
		}

		// Fear moves the character to random positions every frame until it expires. It ends only
		// when the fear effect is playing, which is also when the timer is set to -1.
		if (curFearDur > 0) {
			curFearDur -= Time.deltaTime;
			ToRandomPosFear ();
		} 
		else if (effectFear != null && effectFear.isPlaying) {
			effectFear.Stop ();
			curFearDur = -1;
		}

		// Frozen returns early, so the character stays put and skips blocking, leashing,
		// regeneration and the map clamp. Thawing is keyed to the frozen effect still playing.
		if (curFrozenDur > 0) {
			curFrozenDur -= Time.deltaTime;
			return;
		}
		 else if (effectFrozen != null && effectFrozen.isPlaying) {
			effectFrozen.Stop ();
			curFrozenDur = -1;
			ApplyAnimSpeed (-1);
			if (meshRenderers.Length > 0) {
				for (int i = 0; i < meshRenderers.Length; i++) {
					// Thawing restores the Character layer on every mesh, makes the frozen
					// material fully transparent and resumes the hover tween unless a Knockdown
					// clip is playing.
					meshRenderers [i].gameObject.layer = LayerMask.NameToLayer ("Character");
				}
			}
			var color = myFrozenMat.color;
			color.a = 0;
			myFrozenMat.color = color;

			if (twnFly != null) {
				if (isFlying || alwaysFly) {
					if (!currentClipName.Contains ("Knockdown")) {
						twnFly.enabled = true;
					}
				}
			}

			GameManager.instance.frozenLight.gameObject.SetActive (false);
		}

		// When the block timer ends, BlockEnd is triggered, and a character with a mini shield
		// goes back to channelling.
		if (currentBlockTime > 0) {
			currentBlockTime -= Time.deltaTime;
		} else if (currentBlockTime > -1f) {
			currentBlockTime = -1;
			SetAnimatorTrigger ("BlockEnd");
			if (isUsingMiniShield) {
				PlayAnimatorState ("PowerUp_channel");
			}
		}

		if (currentClipName.In (idleClipNames) ||
		    currentClipName == "PowerUp_channel") {
			if (currentClipName.In (idleClipNames)) {
				// Returning to idle with a charge started but still below multiplier 1 cancels
				// that charge.
				if (currentMediumChargeTime >= 0 && totalMedChargeMult < 1f) {
					CancelMedium ();
				}


				if (!isDashing && !isKnockdown) {
					// Leash: a character too far from a living enemy dashes to 0.5 units inside
					// maxCharDistance. Example: enemy at 0, maximum 10, self at -12 gives a dash
					// to -9.5.
					if (Mathf.Abs (transform.position.x - bcEnemy.transform.position.x) > GameManager.maxCharDistance && !bcEnemy.isDead) {
						if (transform.position.x < bcEnemy.transform.position.x) {
							DashTo (new Vector3 (bcEnemy.transform.position.x - GameManager.maxCharDistance + 0.5f, transform.position.y, transform.position.z));
						} else {
							DashTo (new Vector3 (bcEnemy.transform.position.x + GameManager.maxCharDistance - 0.5f, transform.position.y, transform.position.z));
						}
					}
				}
			}
			if (!isDashing && !isCarried) {
				FaceEnemy ();
			}
		}
		if (GameManager.instance.isBothAlive && GameManager.isGameStarted) {
			if (genHPPerSec != 0 && currentGenHPDelay <= 0) {
				// genHPPerSec is a fraction of max health per second. Positive rates regenerate
				// only below max health, and negative rates drain only above zero.
				if (genHPPerSec > 0 && health < maxHealth || genHPPerSec < 0 && health > 0) {
					health += genHPPerSec * maxHealth * Time.deltaTime;
				}
			}

			if (currentClipName.In (idleClipNames) || isDashing) {
				// Mana regenerates only while the charge timer is parked at -1 or below, so
				// charging never refills mana.
				mana += ((currentMediumChargeTime <= -1) ? genMPPerSec * maxMana : 0) * Time.deltaTime;
			}
		}

 
		// When recovery ends, movement stops and the character is put back on lane 0 with its
		// standing hitbox before the recovery trigger and callbacks run.
		if (currentKnockdownRecoverTime > 0) {
			currentKnockdownRecoverTime -= Time.deltaTime;
		} else if (currentKnockdownRecoverTime > -1) {
			currentKnockdownRecoverTime = -1;

			StopAllMovements ();

			heightLevel = 0;
			isFlying = false;

			if (!isDead) {
				hitBox.offset = hitBoxStand.offset;
				hitBox.size = hitBoxStand.size;

				SetAnimatorTrigger ("KnockdownRecover"); 
				if (onKnockdownRecover != null) {
					onKnockdownRecover ();
				}

				transform.position += Vector3.right * 0.001f;


				if (myPet != null) {
					myPet.OnOwnerKnockdownRecover ();
				}
			}

		}


		if (currentMediumChargeTime <= 0 && !isReleasingMedium && remainingKiblastShots < 0 && currentFireFinishingTime <= 0) {
			// Once no charge or release is active, the charge container eases back to its original
			// rotation. Only the x component of the quaternion is checked.
			if (animChargeContainer.localRotation.x != 0) {
				animChargeContainer.localRotation = Quaternion.Lerp (animChargeContainer.localRotation, oriAnimChargeRot, Time.deltaTime * 7f * animator.speed);
			}
		}

		if (currentFireFinishingTime > 0 || animChargeContainer.localRotation.x != 0) {
			SyncHipRotation ();
		}

		if (heroClass == HeroClass.DARK) {
			// Dark-class characters record their position every backtrackRecordTime, newest at
			// index 0. The list is trimmed before the insert, so with maxBacktrackTicks 5 a full
			// list drops to 4 and returns to 5.
			if (currentBacktrackRecordTime > 0) {
				currentBacktrackRecordTime -= Time.deltaTime;
			} else {

				currentBacktrackRecordTime = backtrackRecordTime;
				while (backtrackPos.Count >= maxBacktrackTicks) {
					backtrackPos.RemoveAt (backtrackPos.Count - 1);
				}
				backtrackPos.Insert (0, transform.position);
			}

		}

		// After all movement, x is clamped to half the map width on either side, so the frame ends
		// inside the arena.
		if (transform.position.x > GameManager.mapWidth / 2f) {
			transform.position = new Vector3 (GameManager.mapWidth / 2f, transform.position.y, transform.position.z);
		} else if (transform.position.x < -GameManager.mapWidth / 2f) {
			transform.position = new Vector3 (-GameManager.mapWidth / 2f, transform.position.y, transform.position.z);
		}

		// Repeat shots fire when the per-shot timer runs out. It is left for FireRepeatSkill to
		// rearm or park the timer.
		if (repeat_skillId != null) {
			if (current_repeat_timePerShot > 0) {
				current_repeat_timePerShot -= Time.deltaTime;
			} else if (current_repeat_timePerShot > -1) {
				FireRepeatSkill ();
			}
		}

	}

	/// <summary>
	/// Layer 1 is set to 0.6 while flying and in a lower-body clip, charging or releasing, and to 0
	/// otherwise. The pet then refreshes its own layers.
	/// </summary>
	protected virtual void RefreshAnimLayerWeight(){
		var layerWeight = isFlying && ((currentClipName.In (BaseCharacter.lowerClipNames) || currentMediumChargeTime > 0) || isReleasingMedium) ? 0.6f : 0;
		animator.SetLayerWeight (1, layerWeight);
		if (myPet != null) {
			myPet.RefreshAnimLayerWeight ();
		}
	}


	/// <summary>
	/// The amount is scaled by the character's rate and the UltiChargeRate stat, with no cap here.
	/// Example: 10 times 0.5 times 1.2 adds 6.
	/// </summary>
	public void AddUltiCharge(float amount){
		this.ultiCharge += amount * this.ultiChargeAddRate * this.heroStats.finalStats[HeroStatId.UltiChargeRate];
	}
}
