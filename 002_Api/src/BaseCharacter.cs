/*
 * Runs one fighter in a one-on-one match, holding its scene references, tuning values and runtime
 * state, and most state changes go through property setters that keep the HUD, animator and
 * effects in step. Skills are chosen through SelectedSkillSlot or ForceEquipSkillSlot, which
 * resolve a config id (GetSkillIdAt), set skillDataSmall and the hard point, and are fired by
 * ReleaseMedium's coroutine. That coroutine leaves a finishing timer that isControlBlocked and
 * isReadyToChangeSkill read. DoTransformation turns the per-character "transformEffects" flags on
 * or off, swaps materials and meshes, and re-equips the selected slot so its transformed variant
 * is used. Movement is requested through DashTo and ToZone, which only set targetDashPos,
 * isDashing and the queued height. Many timers use -1 (or any value not above 0) for "inactive",
 * and freeze and debuffs meet in ApplyAnimSpeed.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;

/// <summary>
/// Base character.
/// </summary>
public partial class BaseCharacter : MonoBehaviour
{
    /// <summary>
    /// Adds targetMat as one extra material slot on renderer unless the renderer already holds that
    /// exact material, so calling it again for the same material never stacks copies.
    /// </summary>
    public void AddMaterial (Material targetMat, Renderer renderer)
    {
        // Unity's == on materials compares object identity, so only the very same Material
        // instance counts as present; an equal-looking copy does not.
        for (int i = 0; i < renderer.sharedMaterials.Length; i++)
        {
            if (renderer.sharedMaterials [i] == targetMat)
            {
                return;
            }
        }

        // The sharedMaterials getter hands back a copy of the array, so the new array has to be
        // built here and assigned back whole. Writing into the copy alone would leave the renderer
        // unchanged.
        int len = renderer.sharedMaterials.Length + 1;
        Material[] mats = new Material[len];
        renderer.sharedMaterials.CopyTo(mats, 0);
        // With two existing materials, len is 3, slots 0 and 1 keep the old ones and targetMat
        // goes into slot 2, so it draws as an extra pass over the mesh.
        mats [len - 1] = targetMat;
        renderer.sharedMaterials = mats;
    }

    /// <summary>
    /// Puts the character in the frozen look. It expects curFrozenDur to be set already, as
    /// SetDebuff does, because ApplyAnimSpeed only stops the animator while that timer is above 0.
    /// </summary>
    public void SetFrozen ()
    {
        // Charging, volleys, movement, melee and blocking are cancelled first, so nothing keeps
        // running under the ice.
        StopAllActions ();

        // The frozen particle is fetched from the pool only on the first freeze and then kept in
        // effectFrozen, so later freezes reuse the same object.
        if (effectFrozen == null)
        {
            effectFrozen = PoolManager.GetObject ("Prefabs/Effects/Buffs/Frozen").GetComponent<ParticleSystem> ();
            effectFrozen.transform.SetParent (bodyParticleContainer);
            // ZeroToParent is applied right after parenting so the effect sits at the body
            // container's origin instead of where the pooled object was left.
            effectFrozen.transform.ZeroToParent ();
        }
        effectFrozen.gameObject.SetActive (true);
        effectFrozen.Play (true);

        GameManager.instance.ShowFrozenEffectAt (transform.position + Vector3.up * 0.5f);
        if (hud != null)
        {
            hud.txtDebuff.text = "FROZEN";
            // The debuff bar takes the fear colour here too, which replaces the colour SetDebuff
            // chose just before.
            hud.progDebuff.fill.color = GameManager.instance.colorFearBar;
        }
        // -1 keeps the stored base speed and only reapplies it, so with curFrozenDur above 0 the
        // animator speed becomes 0.
        ApplyAnimSpeed (-1);

        if (meshRenderers.Length > 0)
        {
            if (myFrozenMat == null)
            {
                // Each character gets its own copy of the shared frozen material, so the alpha and
                // height changed below never leak to other characters.
                myFrozenMat = new Material (GameManager.instance.frozenMat);
            }
            for (int i = 0; i < meshRenderers.Length; i++)
            {
                // AddMaterial refuses duplicates, so freezing a character twice still leaves one
                // extra frozen slot per renderer.
                AddMaterial (myFrozenMat, meshRenderers [i]);
                // Each frozen renderer is moved to the "Lighted" layer, which the frozenLight
                // turned on at the end can then light.
                meshRenderers [i].gameObject.layer = LayerMask.NameToLayer ("Lighted");
            }
            Color tC = myFrozenMat.color;
            // The frozen overlay is drawn at 80% opacity, whatever alpha the copied material
            // started with.
            tC.a = 0.8f;
            myFrozenMat.color = tC;

            // A frozenMapHeight of 0 keeps the material's own "_Height" value; any other value
            // overrides it for this character only.
            if (frozenMapHeight != 0)
            {
                myFrozenMat.SetFloat ("_Height", frozenMapHeight);
            }
        }
        if (isFlying && twnFly != null)
        {
            // The flying bob tween is switched off so a frozen flyer stops hovering in place.
            twnFly.enabled = false;
        }
        GameManager.instance.frozenLight.gameObject.SetActive (true);
    }

    /// <summary>
    /// Random escape move used while afraid: about half the time it picks a random lane, otherwise
    /// it dashes sideways. Nothing happens while a dash or height change is already running or
    /// while stunned.
    /// </summary>
    public void ToRandomPosFear ()
    {
        if (isDashing || isChangingHeight || isStunned)
            return;

        if (Random.value > 0.5f)
        {
            // Random.Range with ints excludes its upper bound, so this picks lane 0, 1 or 2, and
            // ToZone ignores the current lane.
            ToZone (Random.Range (0, 3));
        } else
        {
            // The offset is taken from the current x, so with mapWidth 20 it lies in -10..10 and
            // the target can fall off the map; DashTo clamps it back to ±10. No dash animation is
            // played and the tutorial x range is skipped.
            DashTo (transform.position + Vector3.right * Random.Range (-GameManager.mapWidth / 2f, GameManager.mapWidth / 2f), false, false);
        }
    }

    /// <summary>
    /// Starts (isOn true) or ends (isOn false) a backtrack: a short blink back to the most recent
    /// recorded position while the hit box is off.
    /// </summary>
    public void Backtrack (bool isOn)
    {
        if (isOn)
        {
            // A knocked-down or hooked character cannot start a backtrack, and no cooldown is
            // spent in that case.
            if (isKnockdown || hookedByEnemy)
                return;

            // The cooldown comes from the "darkBacktrackCooldown" game setting and is written
            // here, when the backtrack starts.
            currentBacktrackCooldown = (ConfigManager.CONFIG_Game ["darkBacktrackCooldown"]).ToFloat ();
            if (EnvironmentManager.instance.planetType == PlanetType.DARK)
            {
                // On a DARK planet the cooldown is multiplied by (2 - bonus): with a bonus of
                // 1.25, a 4 s cooldown becomes 3 s, while a bonus below 1 would make it longer.
                currentBacktrackCooldown *= 2 - ConfigManager.planetBonus_Dark_Backtrack;
            }
            GameManager.instance.ShowBacktrackEffectAt (transform.position);
            currentBacktrackTime = backtrackTime;
            // With the hit box off the character cannot be hit for the whole backtrackTime.
            hitBox.enabled = false;
            if (transMat != null)
            {
                for (int i = 0; i < meshRenderers.Length; i++)
                {
                    // Assigning .material gives each renderer its own instance of transMat; the
                    // end branch puts back oriMats by the same index, so oriMats must line up with
                    // meshRenderers.
                    meshRenderers [i].material = transMat;
                }
            }
            if (effectTransBuff != null)
            {
                effectTransBuff.Play (true);
            }
            // The last list entry is taken as the target; with an empty list the character stays
            // where it is but still becomes untouchable for the backtrack time.
            if (backtrackPos.Count > 0)
            {
                transform.position = backtrackPos [backtrackPos.Count - 1];
                // targetDashPos is moved along with the body so no pending dash pulls the
                // character back from the new spot.
                targetDashPos = transform.position;
                SnapToClosestHeight ();
                StopAllMovements ();
                SetIdle ();
            }

            PlayTeleportSound ();
        } else
        {
            // -1 marks the backtrack as inactive.
            currentBacktrackTime = -1;
            // While transformed, the transformed look and hit box state are left alone, because
            // DoTransformation also uses transMat and the ethereal effect keeps the hit box off.
            if (!isOnTrans)
            {
                // A carried character keeps its hit box off even after the backtrack ends.
                if (!isCarried)
                {
                    hitBox.enabled = true;
                }
                if (transMat != null)
                {
                    for (int i = 0; i < meshRenderers.Length; i++)
                    {
                        meshRenderers [i].material = oriMats [i];
                    }
                }
                if (effectTransBuff != null)
                {
                    effectTransBuff.Stop (true);
                }
            }
        }
    }

    /// <summary>
    /// Ends the true-form pose 0.35 s after it starts. Clearing isPlayingTrueFormAnim here is what
    /// lets isControlBlocked give control back.
    /// </summary>
    IEnumerator StopTrueFormAnim ()
    {
        yield return new WaitForSeconds (0.35f);
        SetAnimatorTrigger ("FocusEnd");
        isPlayingTrueFormAnim = false;
    }

    #region transform

    /// <summary>
    /// Does the transformation.
    /// </summary>
    public virtual bool DoTransformation (bool toNormal = false)
    {
        // Entering the form needs it unlocked and the character idle or dashing, and returns false
        // otherwise with nothing changed. Reverting (toNormal) skips those checks and always
        // returns true.
        if (!toNormal)
        {
            if (!isTransUnlocked || (!isIdle && !isDashing))
            {
                return false;
            }
        }

        if (myPet != null)
        {
            // The pet transforms or reverts along with its owner.
            myPet.DoTransformation (toNormal);
        }

        if (!toNormal)
        {
            if (meshRenderersT != null)
            {
                for (int i = 0; i < meshRenderersT.Length; i++)
                {
                    meshRenderersT [i].gameObject.SetActive (true);
                }
            }
        } else
        {
            if (meshRenderersT != null)
            {
                for (int i = 0; i < meshRenderersT.Length; i++)
                {
                    meshRenderersT [i].gameObject.SetActive (false);
                }
            }
        }

        // The ultimate charge is spent by writing the backing field, which skips the ultiCharge
        // setter; the HUD bar is set further down on each branch instead.
        _ultiCharge = 0;

        if (transMat != null)
        {
            for (int i = 0; i < meshRenderers.Length; i++)
            {
                // Both directions use .material, which makes per-renderer instances; reverting
                // restores from oriMats by index.
                meshRenderers [i].material = toNormal ? oriMats [i] : transMat;
            }
        }
        if (transMatAnims != null && transMatAnims.Length > 0)
        {
            for (int i = 0; i < transMatAnims.Length; i++)
            {
                // Material animators are rewound so each transformation starts them from the
                // beginning, and they only run while transformed.
                transMatAnims [i].Reset ();
                transMatAnims [i].enabled = !toNormal;
            }
        }

        // -1 means "no form timer"; entering starts it at the configured transformDur.
        currentTransDur = toNormal ? -1 : ConfigManager.transformDur;

        // The effects list is looked up under the GameObject's name, so the scene object must be
        // named exactly like its entry in CONFIG_CHARACTERS.
        JsonData transEffects = ConfigManager.CONFIG_CHARACTERS [name] ["transformEffects"];

        if (toNormal)
        {
            // Only the first AI controller whose target is this character has its electrified slot
            // counter reset; the else-if never resets both.
            if (GameManager.instance.aiCtrl.targetBC == this)
            {
                GameManager.instance.aiCtrl.electrifiedSlot1Uses = 0;
            } else if (GameManager.instance.aiCtrl2.targetBC == this)
            {
                GameManager.instance.aiCtrl2.electrifiedSlot1Uses = 0;
            }
	
            currentTransDur = -1;
            isOnTrans = false;
            SetAnimatorBool ("isTrans", false);
            if (hud != null)
            {
                hud.effectUltiReady.gameObject.SetActive (false);
                hud.progUltimate.progress = 0;
                hud.twnAlpha_title.PlayFromStart (false);
            }

            if (oriMesh != null)
            {
                oriMesh.SetActive (true);
            }
            if (transMesh != null)
            {
                transMesh.SetActive (false);
            }

            // Each key in transformEffects names one effect flag, and this loop turns each one
            // back off. Keys that match no case are ignored.
            for (int i = 0; i < transEffects.Count; i++)
            {
                switch (transEffects.GetKeyByIndex (i))
                {
                case "ethereal":
                    isEthereal = false;
                    hitBox.enabled = true;
                    // dist is the sum of both world-space half widths plus a 0.35 margin: two hit
                    // boxes 1 unit wide at scale 1 give 0.5 + 0.5 + 0.35 = 1.35.
                    float dist = Mathf.Abs (bcEnemy.hitBox.transform.lossyScale.x) * bcEnemy.hitBox.size.x / 2 +
                                 Mathf.Abs (hitBox.transform.lossyScale.x) * hitBox.size.x / 2 + 0.35f;
                    // The push-out happens only on the same lane. A now-solid body that overlaps
                    // the enemy is moved to the edge of that distance.
                    if (bcEnemy.heightLevel == heightLevel)
                    {
                        if (Mathf.Abs (bcEnemy.transform.position.x - transform.position.x) < dist)
                        {
                            // With equal x there is no side to keep, so the character is placed
                            // toward the map centre: an enemy at x > 0 gets this character on its
                            // left.
                            if (bcEnemy.transform.position.x == transform.position.x)
                            {
                                transform.position = new Vector3 (bcEnemy.transform.position.x + (bcEnemy.transform.position.x > 0 ? -dist : dist), transform.position.y, transform.position.z);
                            } else
                            {
                                // Otherwise the current side is kept: enemy at 2 and this at 1.5
                                // (gap 0.5 < 1.35) puts this at 2 - 1.35 = 0.65.
                                transform.position = new Vector3 (bcEnemy.transform.position.x + (transform.position.x < bcEnemy.transform.position.x ? -dist : dist), transform.position.y, transform.position.z);
                            }
                            StopAllMovements ();
                        }
                    }
                    break;
                case "isKnockdownImmune":
                    isKnockdownImmune = false;
                    break;
                case "keen":
                    isKeen = false;
                    break;
                case "keenMelee":
                    isKeenMelee = false;
                    if (isPlayer && GameManager.instance.charCtrl.isAnalog)
                    {
                        GameManager.instance.charCtrl.actrlRightV2.FlashButtonG (AnalogControlV2Right.MELEE, false);
                        GameManager.instance.charCtrl.actrlRightV2.FlashButtonG (AnalogControlV2Right.HEAVY, false);
                    }
                    break;
                case "electrified":
                    isElectrified = false;
                    // Speed 1 becomes the base animator speed again, undoing the 1.5 set on
                    // entering.
                    ApplyAnimSpeed (1);
                    break;
                case "dragonborn":
                    isDragonborn = false;
                    if (isPlayer)
                    {
                        if (GameManager.instance.charCtrl.isAnalog)
                        {
                            GameManager.instance.charCtrl.actrlRightV2.FlashButtonG (AnalogControlV2Right.BEAM, false);
                        } else
                        {
                            GameManager.instance.FlashSkillSlotHighlight (1, false);
                        }
                    }
                    break;
                case "biohazard":
                    isBiohazard = false;
                    if (isPlayer)
                    {
                        if (GameManager.instance.charCtrl.isAnalog)
                        {
                            GameManager.instance.charCtrl.actrlRightV2.FlashButtonG (AnalogControlV2Right.BOMB, false);
                        } else
                        {
                            GameManager.instance.FlashSkillSlotHighlight (2, false);
                        }
                    }
                    break;
                case "rage":
                    isRage = false;
                    if (isPlayer && GameManager.instance.charCtrl.isAnalog)
                    {
                        GameManager.instance.charCtrl.actrlRightV2.FlashButtonG (AnalogControlV2Right.MELEE, false);
                        GameManager.instance.charCtrl.actrlRightV2.FlashButtonG (AnalogControlV2Right.HEAVY, false);
                    }
                    // The rage case needs at least five attack boxes: index 4 loses its forced
                    // crit, and every box but the last gets knockback back.
                    attackBoxes [4].isForceCrit = false;
                    for (int k = 0; k < attackBoxes.Length - 1; k++)
                    {
                        attackBoxes [k].canKnockback = true;
                    }
                    break;
                case "subzero":
                    isSubZero = false;
                    break;
                case "bloodlust":
                    isBloodLust = false;
                    break;
                }
                // This runs once per effect key and stops all five analog button flashes, so any
                // flash started by the form is gone after the loop.
                if (isPlayer && GameManager.instance.charCtrl.isAnalog)
                {
                    for (int k = 0; k < 5; k++)
                    {
                        GameManager.instance.charCtrl.actrlRightV2.FlashButtonG (k, false);
                    }
                }
            }

            if (transMatColorFades != null && transMatColorFades.Length > 0)
            {
                for (int i = 0; i < transMatColorFades.Length; i++)
                {
                    // Turning enabled off and on again restarts the component through its
                    // OnDisable and OnEnable, after Reset has rewound it; SetupFadeOutDelay then
                    // sets it up for fading out.
                    transMatColorFades [i].Reset ();
                    transMatColorFades [i].enabled = false;
                    transMatColorFades [i].enabled = true;
                    transMatColorFades [i].SetupFadeOutDelay ();
                }
            }

            if (tmcTransOut != null)
            {
                tmcTransOut.Play (true);
            }

            if (transMatFades != null && transMatFades.Length > 0)
            {
                for (int i = 0; i < transMatFades.Length; i++)
                {
                    transMatFades [i].Reset ();
                    transMatFades [i].enabled = false;
                    transMatFades [i].enabled = true;
                    transMatFades [i].SetupFadeOutDelay ();
                }
            }

            // isOnTrans is already false here, so re-equipping the selected slot switches a
            // transformed variant back to its base skill.
            if (transSkillSlots [_SelectedSkillSlot])
            {
                EquipSmallSkill (_SelectedSkillSlot);
            }

            trueFormHalo.Stop (true);
        } else
        {
            if (isPlayer)
            {
                // For the player the ulti button is pressed and released in code and then hidden,
                // so the input control does not stay in a held state.
                GameManager.instance.charCtrl.actrlRightV2.buttonDown = AnalogControlV2Right.ULTI;
                GameManager.instance.charCtrl.actrlRightV2.OnButtonUp (AnalogControlV2Right.ULTI);
                GameManager.instance.charCtrl.actrlRightV2.ShowButtonUlti (false);
            }

            // Mana is raised to at least half: with maxMana 100, mana 30 becomes 50 while 70
            // stays. The change goes through the mana setter, so it counts in totalManaOwned.
            if (mana < maxMana * 0.5f)
            {
                mana = maxMana * 0.5f;
            }
            // The form begins from the nearest lane with every action stopped.
            StopAllActions ();
            SnapToClosestHeight ();
            isPlayingTrueFormAnim = true;
            // A leftover FocusEnd trigger is cleared first so it cannot cut the Focus pose short;
            // StopTrueFormAnim sets it again after 0.35 s.
            ResetAnimatorTrigger ("FocusEnd");
            SetAnimatorTrigger ("Focus");
            StartCoroutine (StopTrueFormAnim ());
            // The enemy is stunned for 0.4 s with a hit animation, unless it is transformed,
            // playing its own true-form pose, or knocked down.
            if (!bcEnemy.isOnTrans && !bcEnemy.isPlayingTrueFormAnim && !bcEnemy.isKnockdown)
            {
                bcEnemy.StopAllActions ();
                bcEnemy.PlayAnimGetHit ();
                bcEnemy.SetStun (0.4f);
            }

            AudioManager.instance.Play (GameManager.instance.acTrueForm);
            CameraFollow.instance.ShakeCamera (0.35f, 0.15f);
            // The numbers are passed straight to the GameManager's camera shake and slow-motion
            // routines.
            GameManager.instance.PlaySlowMotionEffect (0.1f, 0.7f);

            ultiGlow.Play (true);
            trueFormHalo.Play (true);

            TutorialManager.OnFinishAction (TutorialAction.UseTrans);
            usedTransSkill = false;

            if (transMatColorFades != null && transMatColorFades.Length > 0)
            {
                for (int i = 0; i < transMatColorFades.Length; i++)
                {
                    transMatColorFades [i].Reset ();
                    transMatColorFades [i].enabled = false;
                    transMatColorFades [i].enabled = true;
                }
            }

            if (transMatFades != null && transMatFades.Length > 0)
            {
                for (int i = 0; i < transMatFades.Length; i++)
                {
                    transMatFades [i].Reset ();
                    transMatFades [i].enabled = false;
                    transMatFades [i].enabled = true;
                }
            }

            // isOnTrans has to be true before the skill lookups below, such as GetSkillDataAt and
            // EquipSmallSkill, so they resolve the transformed skill ids.
            isOnTrans = true;
            SetAnimatorBool ("isTrans", true);
            if (hud != null)
            {
                hud.ol_title.effectColor = mainColor;
                hud.cg_title.alpha = 1;
                hud.progUltimate.progress = 1;
                // The HUD title shows the first effect key of the config list.
                hud.txtTitle.text = transEffects.GetKeyByIndex (0);
            }

            if (transMesh != null)
            {
                transMesh.SetActive (true);
                if (oriMesh != null)
                {
                    // The base mesh is hidden only when a transformed mesh exists to replace it.
                    oriMesh.SetActive (false);
                }
            }

            for (int i = 0; i < transEffects.Count; i++)
            {
                switch (transEffects.GetKeyByIndex (i))
                {
                case "isKnockdownImmune":
                    isKnockdownImmune = true;
                    break;
                case "ethereal":
                    isEthereal = true;
                    // An ethereal character keeps its hit box on if the enemy is of the ELECTRIC
                    // class.
                    if (bcEnemy.heroClass != HeroClass.ELECTRIC)
                    {
                        hitBox.enabled = false;
                    }
                    break;
                case "keen":
                    isKeen = true;
                    break;
                case "keenMelee":
                    isKeenMelee = true;
                    // A running Heavy Attack cooldown is cleared so the boosted melee can be used
                    // at once.
                    if (CheckSkillCoolingDown ("Heavy Attack"))
                    {
                        skillsCooldown ["Heavy Attack"] = 0;
                    }
                    if (isPlayer && GameManager.instance.charCtrl.isAnalog)
                    {
                        GameManager.instance.charCtrl.actrlRightV2.FlashButtonG (AnalogControlV2Right.MELEE);
                        GameManager.instance.charCtrl.actrlRightV2.FlashButtonG (AnalogControlV2Right.HEAVY);
                    }
                    break;
                case "electrified":
                    isElectrified = true;
                    // 1.5 becomes the base animator speed, which any active debuff rate still
                    // scales.
                    ApplyAnimSpeed (1.5f);
                    break;
                case "dragonborn":
                    isDragonborn = true;
                    if (isPlayer)
                    {
                        if (GameManager.instance.charCtrl.isAnalog)
                        {
                            GameManager.instance.charCtrl.actrlRightV2.FlashButtonG (AnalogControlV2Right.BEAM);
                        } else
                        {
                            GameManager.instance.FlashSkillSlotHighlight (1, true);
                        }
                    }
                    // With isOnTrans already true, this reads the transformed variant of slot 1
                    // when that slot has one, and clears its cooldown.
                    string skillIdD = GetSkillDataAt (1).id;
                    if (CheckSkillCoolingDown (skillIdD))
                    {
                        skillsCooldown [skillIdD] = 0;
                    }
                    break;
                case "biohazard":
                    isBiohazard = true;
                    if (isPlayer)
                    {
                        if (GameManager.instance.charCtrl.isAnalog)
                        {
                            GameManager.instance.charCtrl.actrlRightV2.FlashButtonG (AnalogControlV2Right.BOMB);
                        } else
                        {
                            GameManager.instance.FlashSkillSlotHighlight (2, true);
                        }
                    }
                    string skillIdB = GetSkillDataAt (2).id;
                    if (CheckSkillCoolingDown (skillIdB))
                    {
                        skillsCooldown [skillIdB] = 0;
                    }
                    break;
                case "rage":
                    isRage = true;
                    // Rage heals 5% of max health, for example 50 of 1000. AddHealth lets a
                    // blockHealing debuff cancel it.
                    float rageHealthAdd = maxHealth * 0.05f;
                    AddHealth (rageHealthAdd);
                    if (CheckSkillCoolingDown ("Heavy Attack"))
                    {
	                    skillsCooldown ["Heavy Attack"] = 0;
                    }
                    if (isPlayer && GameManager.instance.charCtrl.isAnalog)
                    {
                        GameManager.instance.charCtrl.actrlRightV2.FlashButtonG (AnalogControlV2Right.MELEE);
                        GameManager.instance.charCtrl.actrlRightV2.FlashButtonG (AnalogControlV2Right.HEAVY);
                    }
                    // Mirrors the revert case: box 4 always crits, and every box except the last
                    // stops knocking back.
                    attackBoxes [4].isForceCrit = true;
                    for (int k = 0; k < attackBoxes.Length - 1; k++)
                    {
                        attackBoxes [k].canKnockback = false;
                    }
                    break;
                case "subzero":
                    isSubZero = true;
                    break;
                case "bloodlust":
                    isBloodLust = true;
                    break;
                }
                // Runs once per effect key and flashes the analog button of each slot that has a
                // transformed variant.
                if (isPlayer && GameManager.instance.charCtrl.isAnalog)
                {
                    if (transSkillSlots [0])
                    {
                        GameManager.instance.charCtrl.actrlRightV2.FlashButtonG (AnalogControlV2Right.SCATTER);
                    }
                    if (transSkillSlots [1])
                    {
                        GameManager.instance.charCtrl.actrlRightV2.FlashButtonG (AnalogControlV2Right.BEAM);
                    }
                    if (transSkillSlots [2])
                    {
                        GameManager.instance.charCtrl.actrlRightV2.FlashButtonG (AnalogControlV2Right.BOMB);
                    }
                }
            }

            if (transSkillSlots [_SelectedSkillSlot])
            {
                EquipSmallSkill (_SelectedSkillSlot);
            }

            if (tepTransPre != null)
            {
                // The pre-transformation effect copies the renderers' current materials, which are
                // transMat by now, before it plays.
                refreshTransPreMats ();
                tepTransPre.Play (true);
            }

        }

        if (effectTransBuff != null)
        {
            if (toNormal)
            {
                effectTransBuff.Stop (true);
            } else
            {
                effectTransBuff.Play (true);
            }
        }

        return true;
    }

    #endregion

    #region skills

    /// <summary>
    /// Gets the skill data.
    /// </summary>
    /// <returns>The skill data.</returns>
    /// <param name="index">Skill slot index.</param>
    public SkillData GetSkillDataAt (int index, bool noT = false)
    {
        // Looks up a slot's skill data by id; noT forces the base skill even while transformed.
        return ConfigManager.CONFIG_SmallSkillData [GetSkillIdAt (index, noT)];
    }

    public string GetSkillIdAt (int index, bool noT = false)
    {
        // The base id is the entry at index in the character's "small" array.
        string tStr = ConfigManager.CONFIG_CHARACTERS [name] ["small"] [index].ToString ();
		// The transformed id is used only when three things hold: the character is transformed,
		// transSkillSlots marks the slot, and noT is false. It is then the character's "ulti"
		// entry if the config has one, or else the base id plus " T" (so "X" becomes "X T").
		if (isOnTrans && transSkillSlots[index] && !noT)
        {
			if (ConfigManager.CONFIG_CHARACTERS [name].ContainsKey ("ulti"))
			{
				tStr = ConfigManager.CONFIG_CHARACTERS [name] ["ulti"].ToString ();
			} else
			{
				tStr += " " + "T";
			}
        }
        return tStr;
    }


    /// <summary>
    /// Equips the skill.
    /// </summary>
    /// <param name="slotIndex">Skill slot index.</param>
    public void EquipSmallSkill (int slotIndex)
    {
        // Uses the same id rules as GetSkillIdAt, written out a second time, so a change to one
        // must be made to the other as well.
        string skillId = ConfigManager.CONFIG_CHARACTERS [name] ["small"] [slotIndex].ToString ();
        // An empty base id leaves the skill already equipped in place.
        if (string.IsNullOrEmpty (skillId))
            return;

        if (isOnTrans && transSkillSlots [slotIndex])
        {
			if (ConfigManager.CONFIG_CHARACTERS [name].ContainsKey ("ulti"))
			{
				skillId = ConfigManager.CONFIG_CHARACTERS [name] ["ulti"].ToString ();
			} else
			{
				skillId += " " + "T";
			}
        }
        EquipSmallSkill (skillId);
    }

    public Transform GetHardPoint (SkillData skd)
    {
        // Picks the launch point for a skill type. The transformed point is used only when the
        // character is transformed and that point is set; "disc" and "ulti" have only one. Any
        // other type returns null.
        Transform tS = null;

        switch (skd.type)
        {
        case "throw":
            if (isOnTrans && hardPoint_throw_T != null)
            {
                tS = hardPoint_throw_T;
            } else
            {
                tS = hardPoint_throw;
            }
            break;
        case "kame":
            if (isOnTrans && hardPoint_kame_T != null)
            {
                tS = hardPoint_kame_T;
            } else
            {
                tS = hardPoint_kame;
            }
            break;
        case "disc":
            tS = hardPoint_disc;
            break;
        case "bomb":
            if (isOnTrans && hardPoint_bomb_T != null)
            {
                tS = hardPoint_bomb_T;
            } else
            {
                tS = hardPoint_bomb;
            }
            break;
        case "ulti":
            tS = hardPoint_ulti;
            break;
        }
        return tS;
    }

    public void EquipSmallSkill (string skillId)
    {
        // Sets the active skill from its full id, so the id must exist in CONFIG_SmallSkillData.
        skillDataSmall = ConfigManager.CONFIG_SmallSkillData [skillId];

        currentHardPoint = GetHardPoint (skillDataSmall);
        if (skillDataSmall.type == "bomb")
        {
            // For bombs the charge container goes back to the rotation and position captured in
            // Awake.
            animChargeContainer.transform.localRotation = oriAnimChargeRot;
            animChargeContainer.transform.localPosition = oriAnimChargeContainerPos;
        }

		// A bomb counts as vertical unless its track is overridden to "kame" or it is marked
		// horizontal; the targetFirePos setter then drops the minimum cast distance.
		isUsingVerticalSkill = skillDataSmall.type == "bomb" && skillDataSmall.trackOverride != "kame" && !skillDataSmall.isHorizontalBomb;
        SetMediumChargeGroup (skillDataSmall);
    }

    public Vector3 targetFirePos {
        get {
            return _targetFirePos;
        }
        set {
            // The aim angle is measured from +x (0 to 180 degrees) and limited to limitAngle from
            // the horizontal. At 90, bombs are not limited at all, while other skills keep within
            // 40 degrees.
            float limitAngle = skillDataSmall != null && skillDataSmall.type == "bomb" ? 90 : 40;

            Transform chargeTrans = animChargeContainer;
            Vector3 tempV = (value - chargeTrans.position).normalized;
            float angle = Vector3.Angle (tempV, Vector3.right);
            // With a limit of 40: 60 degrees becomes 40 and 120 becomes 140, while 30 and 150 stay
            // as they are.
            if (angle > limitAngle && angle < 90)
            {
                angle = limitAngle;
            } else if (angle < 180 - limitAngle && angle >= 90)
            {
                angle = 180 - limitAngle;
            }
            float minCast = isUsingVerticalSkill ? 0 : skillDataSmall.minCastDist;
            // The sign of the rotation comes from whether the target is above the charge
            // container. oriFirePos lies along the limited direction at the target's distance,
            // kept between minCast and _knockdownFlySpeed.
            this.oriFirePos = chargeTrans.position + Quaternion.Euler (0, 0, (value.y > chargeTrans.position.y ? angle : -angle)) *
            Vector3.right *
            Mathf.Clamp ((value - chargeTrans.position).magnitude, minCast, _knockdownFlySpeed);
            // _targetFirePos is only one unit from the container in the limited direction, so it
            // marks a direction, not the aimed distance.
            _targetFirePos = chargeTrans.position + Quaternion.Euler (0, 0, (value.y > chargeTrans.position.y ? angle : -angle)) *
            Vector3.right;
        }
    }

    /// <summary>
    /// Returns a point one unit from oriPos, angle degrees above the horizontal (isTop) or below
    /// it, on the left or right side. For example, isLeft, isTop and 30 give about (-0.87, 0.5)
    /// from oriPos.
    /// </summary>
    public Vector3 CalcPosByAngle (float angle, Vector3 oriPos, bool isLeft, bool isTop)
    {
        if (isLeft)
        {
            return oriPos + Quaternion.Euler (0, 0, (isTop ? -angle : angle)) *
            Vector3.left;
        } else
        {
            return oriPos + Quaternion.Euler (0, 0, (isTop ? angle : -angle)) *
            Vector3.right;
        }
    }

    #endregion

    #region properties

    /// <summary>
    /// The value is mirrored into the animator's "IsAttackQueued" bool.
    /// </summary>
    public bool isAttackQueued {
        get {
            return this._isAttackQueued;
        }
        set {
            this._isAttackQueued = value;
            if (animator != null)
            {
                SetAnimatorBool ("IsAttackQueued", this._isAttackQueued);
            }
        }
    }

    public int teamId {
        get {
            return _teamId;
        }
        set {
            _teamId = value;
        }
    }

    public bool isFlying {
        get {
            return this._isFlying;
        }
        set {
            this._isFlying = value;
            // The mini shield follows the fly or stand anchor, so it stays on the body at either
            // height.
            effectMiniShield.transform.localPosition = this._isFlying ? posMiniShieldFly.transform.localPosition : posMiniShieldStand.transform.localPosition;
            if (this._isFlying)
            {
                // A flyer's hit box is the standing box shifted up by flyHitBoxOffset. On landing
                // it becomes the knockdown box if knocked down, and the standing box otherwise.
                hitBox.offset = hitBoxStand.offset + Vector2.up * flyHitBoxOffset;
            } else
            {
                if (isKnockdown)
                {
                    hitBox.offset = hitBoxKnockdown.offset;
                } else
                {
                    hitBox.offset = hitBoxStand.offset;
                }
            }
            if (effectFly != null)
            {
                for (int i = 0; i < effectFly.Length; i++)
                {
                    // The isPlaying checks keep a running effect from restarting and avoid
                    // stopping one that is already stopped.
                    if (!this._isFlying)
                    {
                        if (effectFly [i].isPlaying)
                        {
                            effectFly [i].Stop (true);
                        }
                    } else
                    {
                        if (!effectFly [i].isPlaying)
                        {
                            effectFly [i].Play (true);
                        }
                    }
                }
            }

            if (twnFly != null)
            {
                if (_isFlying)
                {
                    twnFly.PlayForward ();
                } else
                {
                    // On landing the tween is switched off unless alwaysFly is set, and the
                    // animator goes back to its Awake position to drop any bob offset.
                    if (!alwaysFly)
                    {
                        twnFly.enabled = false;
                    }
                    animator.transform.localPosition = oriAnimatorPos;
                }
            }
        }
    }

    public bool isDashing {
        get {
            return this._isDashing;
        }
        set {
            this._isDashing = value;
            // Ending a dash also ends any height change and the dash trail. Fly particles stop
            // only if the character is not flying.
            if (!_isDashing)
            {
                isChangingHeight = false;
                effectDash.Stop ();

                if (effectFly != null)
                {
                    for (int i = 0; i < effectFly.Length; i++)
                    {
                        if (!_isFlying && effectFly [i].isPlaying)
                        {
                            effectFly [i].Stop (true);
                        }
                    }
                }
            }
        }
    }

    public int heightLevel {
        get {
            return _heightLevel;
        }
        set {
            _heightLevel = value;
            // Every lane change is mirrored into the animator's "HeightLevel" integer.
            SetAnimatorInteger ("HeightLevel", _heightLevel);
        }
    }

    public void AddHealth (float val)
    {
        // Healing is dropped entirely while a debuff whose data has a "blockHealing" key is
        // running; only the key's presence is checked. The healing number is rounded up, so 4.2
        // shows 5.
        if (val > 0)
        {
            if (currentDebuffDur > 0)
            {
                if (debuffData.ContainsKey ("blockHealing"))
                {
                    return;
                }
            }

            GameManager.instance.ShowHealingEffectAt (transform.position, Mathf.CeilToInt (val));
        }
        // Zero or negative values skip the checks and the effect and go straight to the health
        // setter, which is how damage lands.
        health = health + val;
    }

    public void AddMana (float val)
    {
        mana = mana + val;
    }

    public float health {
        get {
            return _health;
        }
        set {
            _health = value;

            // Anything below 1 counts as 0, so a hit leaving 0.6 health is lethal, and values
            // above maxHealth are clamped.
            if (_health < 1)
            {
                _health = 0;
            } else if (_health > maxHealth)
            {
                _health = maxHealth;
            }
            if (hud != null)
            {
                hud.progHP.progress = _health / maxHealth;
                if (isDead)
                {
                    hud.txtHP.text = string.Empty;
                    hud.progHP.progress = 0;
                } else
                {
                    // The HUD shows whole points rounded down: 57.9 shows "57".
                    hud.txtHP.text = Mathf.FloorToInt (_health).ToString ();
                }
            }
            // Die runs once, when health reaches 0 while isDead is still false.
            if (_health <= 0 && !isDead)
            {
                Die ();
            }
        }
    }

    public float mana {
        get {
            return _mana;
        }
        set {
            // The old value is checked here: a negative stored mana resets both mana statistics
            // before this change is counted.
            if (_mana < 0)
            {
                totalManaUsed = 0;
                totalManaOwned = 0;
            }
            // Stored mana stays in 0..maxMana, and only the clamped change counts: going from 40
            // to 25 adds 15 to totalManaUsed, and setting 60 with maxMana 50 from 25 adds 25 to
            // totalManaOwned.
            value = Mathf.Clamp (value, 0, maxMana);
            if (value != _mana)
            {
                if (value < _mana)
                {
                    totalManaUsed += _mana - value;
                }
                if (value > _mana)
                {
                    totalManaOwned += value - _mana;
                }
            }

            _mana = value;
            if (_mana <= 0)
            {
                _mana = 0;
            }
            if (hud != null)
            {
                hud.progMP.progress = _mana / maxMana;
            }
        }
    }

    public void PlayAnimDashUp ()
    {
        // A stale dashFinish trigger is cleared so it cannot end the new dash at once. The state
        // then plays from its start on layer 0.
        ResetAnimatorTrigger ("dashFinish");

        PlayAnimatorState ("DashUp");
        if (isPlayer)
        {
            TutorialManager.OnFinishAction (TutorialAction.MoveUp);
        }
        // Each lane change counts once in the match statistics; the down dash does the same.
        totalHeightChanges++;
    }

    public void PlayAnimDashDown ()
    {
        ResetAnimatorTrigger ("dashFinish");

        PlayAnimatorState ("DashDown");
        if (isPlayer)
        {
            TutorialManager.OnFinishAction (TutorialAction.MoveDown);
        }
        totalHeightChanges++;
    }

    public bool isVertOverlapEnemy {
        get {
            // True when the x distance is at most the two hit box half widths plus minCharGap,
            // using local box sizes without scale: widths of 1 and 1 with a 0.2 gap give overlap
            // for |dx| ≤ 1.2.
            return transform.position.x <= bcEnemy.transform.position.x + hitBox.size.x / 2 + bcEnemy.hitBox.size.x / 2 + ConfigManager.minCharGap &&
            transform.position.x >= bcEnemy.transform.position.x - hitBox.size.x / 2 - bcEnemy.hitBox.size.x / 2 - ConfigManager.minCharGap;
        }
    }

    /// <summary>
    /// Moves this character to exactly that distance from the enemy, on the left or right side as
    /// asked, without changing y.
    /// </summary>
    public void SolveVertOverlap (bool toLeft)
    {
        if (toLeft)
        {
            transform.position = new Vector3 (bcEnemy.transform.position.x - hitBox.size.x / 2 - bcEnemy.hitBox.size.x / 2 - ConfigManager.minCharGap, transform.position.y, transform.position.z);
        } else
        {
            transform.position = new Vector3 (bcEnemy.transform.position.x + hitBox.size.x / 2 + bcEnemy.hitBox.size.x / 2 + ConfigManager.minCharGap, transform.position.y, transform.position.z);
        }
    }

    /// <summary>
    /// Starts a move to lane hLevel (0, 1 or 2). It returns without doing anything if the character
    /// is knocked down, already on that lane, or already changing height.
    /// </summary>
    public void ToZone (int hLevel)
    {
        if (isKnockdown || hLevel == heightLevel || isChangingHeight)
            return;

        // hasMultiExcuse bypasses the permission and busy checks below.
        if (hasMultiExcuse)
        {
            
        } else
        {
            if (isChangingHeight) return;

            string animName = currentClipName; 
            // Without that excuse, the move is refused in these cases: lane moves are not allowed,
            // the character is stunned, shots of a volley are left, a heavy attack or dash trail
            // is running, or control is blocked.
            if (!canMoveY || isStunned || remainingKiblastShots > 0 || isUsingHeavyAttack || effectDash.isPlaying || isControlBlocked() )
                return;
        }
        // Setting the shot counter to -1 ends a running volley loop in _ReleaseMedium after its
        // current wait, which can only happen through hasMultiExcuse.
        remainingKiblastShots = -1;

        if (isVertOverlapEnemy)
        {
            // If the target lane holds an overlapping enemy, the character steps out to its
            // current side first so the two never share a spot on a lane.
            if (bcEnemy.heightLevel == hLevel)
            {
                SolveVertOverlap (transform.position.x < bcEnemy.transform.position.x);
            }
        }
        float posY = 0;
        // Each lane has its own permission. A level outside 0..2 passes the switch and keeps posY
        // at 0.
        switch (hLevel)
        {
        case 0:
            if (!canMoveY0) return;
            posY = GameManager.height0;
            break;
        case 1:
            if (!canMoveY1) return;
            posY = GameManager.height1;
            break;
        case 2:
            if (!canMoveY2) return;
            posY = GameManager.height2;
            break;
        }

        // Leaving for lane 1 or 2 sets flying at once. Going to lane 0 leaves flying on and raises
        // isLandingQueued instead.
        if (hLevel > 0)
        {
            isFlying = true;
        }

        if (hLevel > heightLevel)
        {
            PlayAnimDashUp ();
        } else if (hLevel < heightLevel)
        {
            PlayAnimDashDown ();
        }

        // heightLevel itself is not changed here; the destination is held in queueHeightLevel
        // while isChangingHeight is set.
        queueHeightLevel = hLevel;
        isChangingHeight = true;

        // The dash keeps the current x, plays no dash animation and ignores the tutorial x range.
        DashTo (new Vector3 (transform.position.x, posY, transform.position.z), false, false);
        isLandingQueued = hLevel == 0;
    }

    public void PlayAnimDashForward ()
    {
        // Same order as the height dashes: a stale dashFinish is cleared before the state
        // restarts.
        ResetAnimatorTrigger ("dashFinish");
        PlayAnimatorState ("DashForward");
        if (isPlayer)
        {
            TutorialManager.OnFinishAction (TutorialAction.MoveForward);
            // A forward dash by the player completes both the move-forward and approach-melee
            // tutorial steps.
            TutorialManager.OnFinishAction (TutorialAction.ApproachMelee);
        }
    }

    public void PlayAnimDashBackward ()
    {
        ResetAnimatorTrigger ("dashFinish");
        PlayAnimatorState ("DashBackward");
        if (isPlayer)
        {
            TutorialManager.OnFinishAction (TutorialAction.MoveBackward);
        }
    }
		
    #endregion

    #region fields

    /// <summary>
    /// Signature of the parameterless callbacks in the Events fields.
    /// </summary>
    public delegate void CharEvent ();

    [Header ("References")]
    public BaseCharacter bcEnemy;
    public BasePet myPet;
    public CharHud hud;
    public BombTarget objBombTarget;
    public Emblem objEmblem;
    public HeroStats heroStats;
    public Animator animator;
    public BoxCollider2D hitBox;
    public BoxCollider2D hitBoxStand;
    public BoxCollider2D hitBoxKnockdown;
    public BoxCollider2D clickBox;
    public AttackBox abHeavyAttack;
    /// <summary>
    /// DoTransformation's rage effect indexes this array up to 4 and treats the last entry
    /// differently, so it needs at least five boxes.
    /// </summary>
    public AttackBox[] attackBoxes;

    [Header ("Mounts")]
    public Transform modelContainer;
    public Transform animChargeContainer;
    public Transform attackSlashesTContainer;
    public Transform beamAimRot;
    public Transform scatterAimRot;
    public Transform bodyParticleContainer;
    public Transform bone_hip;
    public Transform hardPoint_throw;
    public Transform hardPoint_throw_T;
    public Transform hardPoint_kame;
    public Transform hardPoint_kame_T;
    public Transform hardPoint_bomb;
    public Transform hardPoint_bomb_T;
    public Transform hardPoint_disc;
    public Transform hardPoint_ulti;
    public Transform mount_face;
    public Transform mount_handLeft;
    public Transform mount_handRight;
    public Transform mount_bellyFront;
    public Transform mount_headOver;
    public GameObject objWeapon;
    public GameObject oriMesh;
    public GameObject transMesh;
    public GameObject posMiniShieldFly;
    public GameObject posMiniShieldStand;
    public GameObject teleportProjTarget;

    [Header ("Effects")]
    public ParticleSystem effectDash;
    public ParticleSystem effectDebuff;
    public ParticleSystem effectFear;
    public ParticleSystem effectFocus;
    public ParticleSystem effectFrozen;
    public ParticleSystem effectMiniShield;
    public ParticleSystem effectTeleport;
    public ParticleSystem effectTransBuff;
    public ParticleSystem effectCarried;
    public ParticleSystem effect_breath;
    public ParticleSystem effect_overcharge;
    public ParticleSystem slashT_particle;
    public ParticleSystem trueFormHalo;
    public ParticleSystem ultiGlow;
    public ParticleSystem tmcTransOut;
    public ParticleSystem tepTransPre;
    public ParticleSystem[] effectFly;
    public ParticleSystem[] aliveParticles;
    public ParticleSystem[] aliveParticles_grayscale;
    /// <summary>
    /// oriMats is restored by index over this array, so both must keep the same order and length.
    /// </summary>
    public Renderer[] meshRenderers;
    public Renderer[] extraMeshRenderers;
    public Renderer[] meshRenderersT;
    public Material transMat;
    public MatAnim[] transMatAnims;
    public MatFade[] transMatColorFades;
    public MatFade[] transMatFades;
    public TweenPosition twnFly;
    public TweenAlpha twnAlpha_Landing;
    public TweenAlpha twnAlpha_Glasses;
    public TweenPosition twnPos_Glasses;
    public AudioClip acChargeUp;
    public AudioSource asFocus;
    public Color mainColor = Color.white;

    [Header ("Settings")]
    public HeroClass heroClass;
    public VoiceType voiceType;
    public bool isFemale;
    public float voicePitch = 1;
    /// <summary>
    /// isIdle matches the current clip against these names, and SetIdle plays entry 0.
    /// </summary>
    public string[] idleClipNames = { "IdleStand", "IdleFly" };
    public string[] clipNames_Attack = { "Attack" };
    public string[] clipNames_AttackT = { "AttackT" };
    // Clips played on the upper body while the fly pose stays on the lower layer.
    public static string[] lowerClipNames = { "Attack", "AttackT", "Block", "GetHit", "Focus" };
    /// <summary>
    /// One flag per skill slot; a true flag means the slot switches to a transformed skill id while
    /// isOnTrans.
    /// </summary>
    public bool[] transSkillSlots = new bool[3];
    /// <summary>
    /// For throw skills, the length of this array is the number of shots in one release volley.
    /// </summary>
    public short[] spreads;
    public int singleThrowHand = -1;
    public bool hasClassDebuff = true;
    public bool canBeDisruptedOnTrans;
    public bool isDeadKnockdownImmune;
    public bool isBeamAimFromCharge;
    public float flyHitBoxOffset;
    public float frozenMapHeight;
    public float meleeReach = 1.5f;
    public float blockTime = 0.4f;
    public float finishDashTime = 0.15f;
    public float knockdownRecoverTime = 1.2f;
    public float genHPDelay = 3f;
    public float maxGotHitMeleeComboDelay = 1f;
    public float hookEndDist = 1.5f;
    public float hookMoveSpeed = 15f;
    public float onGroundSpeed = 1f;
    public float underWaterSpeed = 0.7f;
    public float backtrackTime = 0.5f;
    public float backtrackRecordTime = 0.1f;
    /// <summary>
    /// Upper bound for the backtrackPos list; Backtrack teleports to its last entry.
    /// </summary>
    public int maxBacktrackTicks = 10;
    public float kiblastShotDelay = 0.12f;
    public Vector2 petOutsideCamOffset = Vector2.one;
    // Base knockdown slide speed.
    [SerializeField] protected float _knockdownFlySpeed = 12f;

    [Header ("Runtime")]
    public bool isPlayer;
    public bool isDead;
    public bool canDie = true;
    public string emblemId;
    public int emblemLevel;
    public int heroLevel;
    public float powerRating;
    public float prDiffResistBonus;
    public float spawnX;

    // Skills
    public SkillData skillDataSmall;
    public SkillData sonicBlastData;
    public SkillData heavyAttackData;
    public string sonicId;
    /// <summary>
    /// A skill id mapped to a value above 0 is cooling down; an id with no entry counts as ready.
    /// </summary>
    public Dictionary<string, float> skillsCooldown = new Dictionary<string, float> ();
    public Transform currentHardPoint;
    public SkillProjectile skillMediumProjectile;
    public SkillProjectile currentBomb;
    public SkillProjectile current2ndBeam;
    public SkillProjectile carrier;
    public List<SkillProjectile> myProjectiles = new List<SkillProjectile> ();
    public List<SkillProjectile> aliveProjectiles = new List<SkillProjectile> ();
    public List<MediumCharge> mediumCharge = new List<MediumCharge> ();
    Dictionary<KeyValuePair<SkillData, Transform>, MediumCharge> mediumCharges;
    public AudioSource asChargeUp;
    int _SelectedSkillSlot;
    // The slot the player last asked for; Update applies it once the character is ready.
    public static int myLastSelectedSkillSlot;
    /// <summary>
    /// Set alongside myLastSelectedSkillSlot when the player's slot change is accepted.
    /// </summary>
    int tmpSelectedSkillSLot;
    public bool isChargingMedium;
    public bool isReleasingMedium;
    Coroutine releaseMediumRoutine;
    public bool isLackOfMana;
    public bool isAutoAim;
    public bool isInstantMax;
    public bool isUsingVerticalSkill;
    public bool isBreakingFireFinishingTime;
    /// <summary>
    /// -1 means no charge is running; CancelMedium and the end of a release both set it back.
    /// </summary>
    public float currentMediumChargeTime = -1;
    public float mediumChargeMaxTime;
    public float currentFireFinishingTime = -1;
    /// <summary>
    /// 0 while a release waits out its cast time, -1 otherwise.
    /// </summary>
    public float castTimeLasted = -1;
    /// <summary>
    /// Shots still to fire after the current one in a release volley, or -1 when no volley runs.
    /// </summary>
    public int remainingKiblastShots = -1;
    float _totalMedChargeMult;
    Vector3 _targetFirePos;
    Vector3 _bombTarget;
    public Vector3 oriFirePos;
    Quaternion oriAnimChargeRot;
    Vector3 oriAnimChargeContainerPos;
    GameObject aimTargetObj;
    public string repeat_skillId;
    public float repeat_timePerShot = 0.2f;
    public int repeat_shotsLeft;
    /// <summary>
    /// Time until the next repeat shot, or -1 when no repeat skill runs.
    /// </summary>
    public float current_repeat_timePerShot = -1;

    // Permissions (tutorial and controllers turn these off)
    public bool canMove = true;
    public bool canMoveX = true;
    public bool canMoveFree = true;
    public bool canMoveY = true;
    public bool canMoveY0 = true;
    public bool canMoveY1 = true;
    public bool canMoveY2 = true;
    public bool canSkill0 = true;
    public bool canSkill1 = true;
    public bool canSkill2 = true;
    public bool canChargeSkill = true;
    public bool canShield = true;
    public bool canHeavy = true;
    public bool hasMultiExcuse;

    // Stats
    public float maxHealth;
    public float maxMana;
    float _health;
    float _mana;
    public float genHPPerSec;
    public float genMPPerSec;
    public float currentGenHPDelay;
    public float baseMeleeDamage;
    public float moveSpeed = 5f;
    public float manaPerMeleeHit;
    public float hitStunTime;
    public float meleeRestTime;
    public float critRate;
    public float critMult = 1;
    public float shieldHealthToMana;
    public bool canBlockHeavy;
    public float damageDealtMult = 1;
    public float damageTakenMult = 1;
    public float ultiChargeAddRate = 1;
    float _ultiCharge;

    // Movement
    int _teamId;
    int _heightLevel;
    bool _isFlying;
    bool _isDashing;
    bool _isAttackQueued;
    public Vector3 targetDashPos;
    /// <summary>
    /// Destination lane of a running height change, or -1.
    /// </summary>
    public int queueHeightLevel = -1;
    public bool isChangingHeight;
    public bool isLandingQueued;
    public bool alwaysFly;
    /// <summary>
    /// -1 means no forced move is queued.
    /// </summary>
    public int forcedDashHeight = -1;
    public float forcedDashPosX;
    /// <summary>
    /// When it holds at least two entries, DashTo clamps x between entry 0 and entry 1 if
    /// applyLimits is set.
    /// </summary>
    public float[] dashXOverride;
    public float minDashRangeOverride;
    public bool isDashClamped;
    public float currentFinishDashTime;
    public Vector3 driftPos;
    public Vector3 suckPos;
    public Vector3 posLastFrame;
    public float distanceTraveledLastFrame;
    public float prevFrameY;
    Vector3 oriAnimatorPos;
    public bool isCarried;
    public bool hookedByEnemy;
    public GameObject hookedToObject;

    // Combat state
    public bool isUsingMelee;
    public bool isUsingHeavyAttack;
    public bool isUsingMiniShield;
    public float currentAttackRestTime;
    public float currentStunTime;
    public float currentBlockTime = -1;
    public float currentCapturedDuration;
    public int gotHitMeleeCombo;
    public float curGotHitMeleeComboDelay = -1;
    public bool isKnockdownFlying;
    public bool knockdownFlyToLeft;
    public bool knockdownQueued;
    public float knockdownQueuedFlyMult = 1;
    public bool isKnockdownImmune;
    public bool isKnockbackImmnue;
    public bool isImmortal;
    public Vector3 knockdownOriPos;
    public float currentKnockdownRecoverTime = -1;
    public float currentKnockdownFlySpeed;
    public float currentKnockdownFlySpeedAdd;
    public float currentFallSpeed;
    public float curAnimSpeed = 1;
    public float animDebuffRate = 1;
    public float curFrozenDur = -1;
    public float curFearDur = -1;
    Material myFrozenMat;
    public float overchargeDur = -1;
    public float currentBacktrackCooldown = -1;
    public float currentBacktrackTime = -1;
    public float currentBacktrackRecordTime = -1;
    /// <summary>
    /// Recorded positions for Backtrack, which jumps to the last one.
    /// </summary>
    public List<Vector3> backtrackPos = new List<Vector3> ();
    public int queuedForEffectFlyClear = -1;
    bool isLateHipRotNeeded;
    public bool isPlayingTrueFormAnim;

    // Debuff
    public JsonData debuffData;
    public string currentDebuffType;
    public float currentDebuffDur = -1;
    public float currentDebuffLevel;

    // Transformation
    public bool isTransUnlocked;
    public bool isSonicBlastUnlocked;
    public bool isOnTrans;
    public bool isTransForever;
    public bool isTransMelee;
    public bool ultiIgnoreShield;
    public bool usedTransSkill;
    public float currentTransDur = -1;
    public bool isEthereal;
    public bool isKeen;
    public bool isKeenMelee;
    public bool isElectrified;
    public bool isDragonborn;
    public bool isBiohazard;
    public bool isRage;
    public bool isSubZero;
    public bool isBloodLust;

    // Pet
    public Vector3 targetPetScalee = Vector3.one;

    // Visual state
    public Material[] oriMats;
    public float[] oriAliveParticleSize;

    // Events
    public CharEvent onDashFinish;
    public CharEvent onGettingAttacked;
    public CharEvent onHookEnds;
    public CharEvent onKnockdownRecover;
    public CharEvent onTriggerAttack;

    // Match statistics
    public int skill1totalUses;
    public int skill2totalUses;
    public int skill3totalUses;
    public int skill1totalHits;
    public int skill2totalHits;
    public int skill3totalHits;
    public float skill1totalDamage;
    public float skill2totalDamage;
    public float skill3totalDamage;
    public int skill2totalKnockdowns;
    public int skill3totalKnockdowns;
    public int totalShieldKnockdowns;
    public int totalShieldBlocks;
    public int totalHeavyAttackHits;
    public float totalHeavyAttackDamage;
    public int totalMeleeHits;
    public float totalMeleeDamage;
    public int totalHandBlocks;
    public int totalHeightChanges;
    public int totalCrits;
    public float totalCritMult;
    public float totalManaUsed;
    public float totalManaOwned;
    public float totalMovedDistance;

    #endregion

    #region lifecycle and state

    protected virtual void Awake ()
    {
        // The animator's local position and the charge container's local pose are captured here so
        // isFlying and EquipSmallSkill can restore them.
        oriAnimatorPos = animator.transform.localPosition;
        oriAnimChargeRot = animChargeContainer.localRotation;
        oriAnimChargeContainerPos = animChargeContainer.localPosition;
        // Starting the dash target at the current position keeps the character from moving at
        // spawn; Start sets it again.
        targetDashPos = transform.position;
    }

    protected virtual void Start ()
    {
        targetDashPos = transform.position;
        effectDash.Stop ();
        if (twnFly != null)
        {
            // The fly tween runs from the start only for alwaysFly characters or ones already
            // flying.
            twnFly.enabled = alwaysFly || isFlying;
        }
    }

    public bool isKnockdown {
        get {
            // Counts both the knockdown flight and the recovery time after it.
            return isKnockdownFlying || currentKnockdownRecoverTime > 0;
        }
    }

    public bool isStunned {
        get {
            return currentStunTime > 0;
        }
    }

    public bool isIdle {
        get {
            string clip = currentClipName;
            // A null clip name counts as not idle.
            return clip != null && clip.In (idleClipNames);
        }
    }

    public bool isBlocking {
        get {
            return currentBlockTime > 0 || isUsingMiniShield;
        }
    }

    /// <summary>
    /// For non-player characters the slot switches at once. For the player the change is applied
    /// only when isReadyToChangeSkill allows it.
    /// </summary>
    public int SelectedSkillSlot {
        get {
            return _SelectedSkillSlot;
        }
        set {
            if (isPlayer)
            {
                // The request is kept; while a skill is busy Update applies it later.
                myLastSelectedSkillSlot = value;
                if (!isReadyToChangeSkill ())
                    return;
                tmpSelectedSkillSLot = value;
            }
            _SelectedSkillSlot = value;
            EquipSmallSkill (value);
        }
    }

    public void ForceEquipSkillSlot (int slotIndex)
    {
        // A charge in progress is cancelled first so it cannot be released as the newly equipped
        // skill. The slot then switches even if a skill is busy.
        if (isChargingMedium || currentMediumChargeTime >= 0)
        {
            CancelMedium ();
        }
        if (isPlayer)
        {
            myLastSelectedSkillSlot = slotIndex;
            tmpSelectedSkillSLot = slotIndex;
        }
        _SelectedSkillSlot = slotIndex;
        EquipSmallSkill (slotIndex);
    }

    public bool isReadyToChangeSkill ()
    {
        // A slot may change only when no charge, release, volley or finishing time is running.
        return !isChargingMedium && !isReleasingMedium && remainingKiblastShots < 0 && currentFireFinishingTime <= 0;
    }

    public float ultiCharge {
        get {
            return _ultiCharge;
        }
        set {
            // Clamped to 0..1, so 1.3 is stored as 1.
            _ultiCharge = Mathf.Clamp01 (value);
            // While transformed the ultimate bar shows the remaining form time instead.
            if (isOnTrans)
                return;
            if (hud != null)
            {
                hud.progUltimate.progress = _ultiCharge;
                // The ready effect and the player's ulti button show only at a full charge.
                hud.effectUltiReady.gameObject.SetActive (_ultiCharge >= 1);
            }
            if (isPlayer)
            {
                GameManager.instance.charCtrl.actrlRightV2.ShowButtonUlti (_ultiCharge >= 1);
            }
        }
    }

    public void LoseUlti ()
    {
        ultiCharge = 0;
        // The form is ended through the normal revert path in Update.
        if (isOnTrans && !isTransForever)
        {
            currentTransDur = 0;
        }
    }

    #endregion

    #region animator

    public void SetAnimatorTrigger (string triggerName)
    {
        // While the animator's object is inactive in the hierarchy the call is dropped, and no
        // trigger is kept for later; the other wrappers below follow the same rule.
        if (animator.gameObject.activeInHierarchy)
            animator.SetTrigger (triggerName);
    }

    public void ResetAnimatorTrigger (string triggerName)
    {
        if (animator.gameObject.activeInHierarchy)
            animator.ResetTrigger (triggerName);
    }

    public void SetAnimatorBool (string paramName, bool value)
    {
        if (animator.gameObject.activeInHierarchy)
            animator.SetBool (paramName, value);
    }

    public void SetAnimatorInteger (string paramName, int value)
    {
        if (animator.gameObject.activeInHierarchy)
            animator.SetInteger (paramName, value);
    }

    public void PlayAnimatorState (string stateName)
    {
        // Plays the state on layer 0 from normalized time 0, so it always restarts even if already
        // playing.
        if (animator.gameObject.activeInHierarchy)
            animator.Play (stateName, 0, 0);
    }

    /// <summary>
    /// A speed of zero or more becomes the base animation speed; -1 only reapplies it. The debuff
    /// rate scales it, and a frozen character stands still.
    /// </summary>
    public void ApplyAnimSpeed (float speed)
    {
        if (speed >= 0)
        {
            curAnimSpeed = speed;
        }
        // Example: electrified at 1.5 with a debuff rate of 0.5 gives 0.75, while any frozen time
        // left gives 0.
        animator.speed = curFrozenDur > 0 ? 0 : curAnimSpeed * animDebuffRate;
    }

    public void ResetBlockerAnimTriggers ()
    {
        // Every pending action trigger is cleared so none can fire after the action it belonged to
        // was interrupted.
        ResetAnimatorTrigger ("Attack");
        ResetAnimatorTrigger ("AttackHeavy");
        ResetAnimatorTrigger ("AttackHeavyEnd");
        ResetAnimatorTrigger ("Block");
        ResetAnimatorTrigger ("BlockEnd");
        ResetAnimatorTrigger ("GetHit");
        ResetAnimatorTrigger ("GetHitHeavy");
        ResetAnimatorTrigger ("GetHitKnockdown");
        ResetAnimatorTrigger ("KnockdownRecover");
        ResetAnimatorTrigger ("KnockdownFlyEnd");
        ResetAnimatorTrigger ("Focus");
        ResetAnimatorTrigger ("FocusEnd");
        ResetAnimatorTrigger ("FireSkillPre");
        ResetAnimatorTrigger ("FireSkill");
        ResetAnimatorTrigger ("FireSkillDone");
        ResetAnimatorTrigger ("CancelCharging");
        ResetAnimatorTrigger ("dashFinish");
        SetAnimatorBool ("isKnockdown", false);
    }

    public void onIdle ()
    {
        // Back in an idle clip, the melee swing is over and the pet may face the enemy again.
        isUsingMelee = false;
        if (myPet != null && !isChargingMedium && !isReleasingMedium)
        {
            myPet.faceEnemyBlocked = false;
        }
    }

    public void ClearEffectFly ()
    {
        if (effectFly == null)
            return;
        for (int i = 0; i < effectFly.Length; i++)
        {
            // Stop alone would let live particles fade out; Clear removes them at once, children
            // included.
            effectFly [i].Stop (true);
            effectFly [i].Clear (true);
        }
    }

    public void InitAttackSlashesT ()
    {
        // The slashes live beside the character so they stay where the swing happened;
        // AlignAttackSlashTContainer moves them at each attack.
        attackSlashesTContainer.SetParent (transform.parent);
        AlignAttackSlashTContainer ();
    }

    void refreshTransPreMats ()
    {
        // Gives the pre-transformation effect's renderer the same shared materials as the first
        // body renderer; nothing is copied if either is absent.
        Renderer r = tepTransPre.GetComponent<Renderer> ();
        if (r != null && meshRenderers.Length > 0)
        {
            r.sharedMaterials = meshRenderers [0].sharedMaterials;
        }
    }

    public void ResetModelRotation ()
    {
        modelContainer.localRotation = Quaternion.identity;
    }

    public void WeaponReturn ()
    {
        objWeapon.SetActive (true);
    }

    #endregion

    #region movement

    public void SetFacingDirection (bool faceLeft)
    {
        // A positive x scale faces left.
        Vector3 s = transform.localScale;
        // The absolute value keeps the scale's size and changes only the sign.
        s.x = Mathf.Abs (s.x) * (faceLeft ? 1 : -1);
        transform.localScale = s;
    }

    public void FaceEnemy ()
    {
        // With equal x the current facing is kept.
        if (bcEnemy.transform.position.x != transform.position.x)
        {
            SetFacingDirection (bcEnemy.transform.position.x < transform.position.x);
        }
    }

    /// <summary>
    /// Dashes to a point. playAnim plays the forward/backward dash; applyLimits applies the
    /// tutorial x range (dashXOverride). With isDashClamped the dash stops before the enemy on the
    /// same lane instead of passing it.
    /// </summary>
    public void DashTo (Vector3 pos, bool playAnim = true, bool applyLimits = true)
    {
        // While the character cannot move, is knocked down, carried or hooked, the call returns
        // and changes no state.
        if (!canMove || isKnockdown || isCarried || hookedByEnemy)
            return;
        if (applyLimits && dashXOverride != null && dashXOverride.Length > 1)
        {
            // The tutorial range, the enemy clamp and the map bounds apply in that order, so the
            // map bounds always win.
            pos.x = Mathf.Clamp (pos.x, dashXOverride [0], dashXOverride [1]);
        }
        if (isDashClamped && !bcEnemy.isDead && bcEnemy.heightLevel == heightLevel)
        {
            // Example: this at 0, enemy at 3, widths 1 and 1, minCharGap 0.2 give gap 1.2, so a
            // target of 5 becomes 1.8.
            float gap = hitBox.size.x / 2 + bcEnemy.hitBox.size.x / 2 + ConfigManager.minCharGap;
            if (transform.position.x < bcEnemy.transform.position.x)
            {
                pos.x = Mathf.Min (pos.x, bcEnemy.transform.position.x - gap);
            } else
            {
                pos.x = Mathf.Max (pos.x, bcEnemy.transform.position.x + gap);
            }
        }
        pos.x = Mathf.Clamp (pos.x, -GameManager.mapWidth / 2f, GameManager.mapWidth / 2f);
        targetDashPos = pos;
        // isDashing is set even when the target equals the current position.
        isDashing = true;
        if (playAnim && pos.x != transform.position.x)
        {
            // Forward is toward the enemy.
            if ((pos.x - transform.position.x) * (bcEnemy.transform.position.x - transform.position.x) > 0)
            {
                PlayAnimDashForward ();
            } else
            {
                PlayAnimDashBackward ();
            }
            effectDash.Play ();
        }
    }

    /// <summary>
    /// Queues a forced move; Update carries it out on the next idle frame, height first, then x.
    /// </summary>
    public void ForceDashTo (float posX, int height)
    {
        forcedDashPosX = posX;
        forcedDashHeight = height;
    }

    /// <summary>
    /// A plain move with no dash animation, as pets use; a height level of 0 or more is taken at
    /// once.
    /// </summary>
    public void MoveTo (Vector3 pos, int hLevel = -1)
    {
        targetDashPos = pos;
        if (hLevel >= 0)
        {
            heightLevel = hLevel;
        }
    }

    /// <summary>
    /// True when moving along dir on x would run into the enemy's body on the same lane.
    /// </summary>
    public bool isObstructedOn (Vector3 dir)
    {
        // Knocked-down or dead enemies, ethereal bodies and carried characters never obstruct.
        if (dir.x == 0 || bcEnemy.isDead || bcEnemy.isKnockdown || isEthereal || bcEnemy.isEthereal || isCarried)
            return false;
        if (bcEnemy.heightLevel != heightLevel || isChangingHeight || bcEnemy.isChangingHeight)
            return false;
        float gap = bcEnemy.transform.position.x - transform.position.x;
        // Only movement toward the enemy can be blocked.
        if (gap * dir.x <= 0)
            return false;
        // Example: widths 1 and 1 with minCharGap 0.2 block a move toward an enemy 1.2 units away
        // or closer.
        return Mathf.Abs (gap) <= hitBox.size.x / 2 + bcEnemy.hitBox.size.x / 2 + ConfigManager.minCharGap;
    }

    public Vector3 GetTeleportPos (Vector3 projPos, Vector3 launchPos, SkillData skd)
    {
        // The body goes where the projectile is, less the offset of the hard point it left from.
        Transform hp = GetHardPoint (skd);
        if (hp == null)
        {
            hp = currentHardPoint;
        }
        // Example: a hard point 0.5 right and 1 up of the body and a projectile at (4, 3) put the
        // body at (3.5, 2), before the clamps.
        Vector3 pos = projPos - (hp.position - transform.position);
        pos.x = Mathf.Clamp (pos.x, -GameManager.mapWidth / 2f, GameManager.mapWidth / 2f);
        // A carried body follows freely; a plain teleport lands on the nearest lane.
        pos.y = skd.carryOwner ? Mathf.Max (pos.y, GameManager.height0) : ConfigManager.GetClosestHeight (pos.y);
        pos.z = launchPos.z;
        return pos;
    }

    public void SetIdle ()
    {
        isUsingMelee = false;
        isAttackQueued = false;
        ResetBlockerAnimTriggers ();
        if (!isKnockdown)
        {
            // Knocked-down characters keep their knockdown animation; everyone else restarts the
            // first idle clip.
            PlayAnimatorState (idleClipNames [0]);
        }
    }

    /// <summary>
    /// Stops charging, volleys, heavy attack and movement. keepBlocking leaves a block or mini
    /// shield running.
    /// </summary>
    public void StopAllActions (bool keepBlocking = false)
    {
        CancelAllCharging ();
        StopRepeatSkill ();
        StopAllMovements ();
        isUsingMelee = false;
        if (!keepBlocking)
        {
            if (currentBlockTime > 0)
            {
                // A running block timer is cut to 0.
                currentBlockTime = 0;
            }
            if (isUsingMiniShield)
            {
                StopUsingMiniShield ();
            }
        }
    }

    /// <summary>
    /// Control is blocked by hard states; unless asked for a defensive action, also by a release,
    /// a block, a mini shield or a heavy attack in progress.
    /// </summary>
    public bool isControlBlocked (bool isDefensive = false)
    {
        // A running ultimate in GameManager blocks every character's control, including defensive
        // actions.
        if (isDead || isKnockdown || isCarried || hookedByEnemy || curFrozenDur > 0 || currentCapturedDuration > 0 || isPlayingTrueFormAnim || GameManager.instance.isUsingUlti)
            return true;
        if (isDefensive)
            return false;
        // A mini shield or block counts through isBlocking.
        return isReleasingMedium || currentFireFinishingTime > 0 || isBlocking || isUsingHeavyAttack;
    }

    #endregion

    #region skills helpers

    public bool CheckSkillCoolingDown (string skillId, bool showWarning = false)
    {
        // An id missing from the dictionary counts as ready. The COOLDOWN message appears only for
        // the player and only when asked.
        bool cooling = skillsCooldown != null && skillsCooldown.ContainsKey (skillId) && skillsCooldown [skillId] > 0;
        if (cooling && showWarning && isPlayer)
        {
            GameManager.instance.ShowMessageEffectAt (transform.position + Vector3.up, "COOLDOWN");
        }
        return cooling;
    }

    public void UseHeavyAttack (bool isForced = false)
    {
        if (!isForced)
        {
            // isForced skips every check, including the cooldown.
            if (!canHeavy || isKnockdown || isStunned || isUsingHeavyAttack || remainingKiblastShots > 0 || isControlBlocked () || CheckSkillCoolingDown (heavyAttackData.id, true))
                return;
        }
        StopAllActions ();
        // The cooldown starts as soon as the heavy attack begins.
        skillsCooldown [heavyAttackData.id] = heavyAttackData.cooldown;
        isUsingHeavyAttack = true;
        ResetAnimatorTrigger ("AttackHeavyEnd");
        SetAnimatorTrigger ("AttackHeavy");
        // The heavy attack's box is switched on here.
        abHeavyAttack.gameObject.SetActive (true);
        // The charge runs along the own lane to the melee spot beside the enemy; after it, the
        // heavy ends once its box has struck.
        Vector3 pos = GetMeleeApproachPos ();
        // Only x is taken from the approach position, so the character stays on its own lane.
        pos.y = transform.position.y;
        FaceEnemy ();
        DashTo (pos, false, false);
    }

    public void StopUsingMiniShield ()
    {
        isUsingMiniShield = false;
        effectFocus.Stop (true);
        asFocus.Stop ();
        ResetAnimatorTrigger ("Focus");
        SetAnimatorTrigger ("FocusEnd");
    }

    public void CancelMedium ()
    {
        // Puts the charge state back to "none", stops and clears every charge effect, and clears
        // the skill triggers before CancelCharging.
        isChargingMedium = false;
        currentMediumChargeTime = -1;
        totalMedChargeMult = 0;
        foreach (MediumCharge mc in mediumCharge)
        {
            mc.effectMain.Stop (true);
            mc.effectMain.Clear (true);
        }
        ResetAnimatorTrigger ("UseKame");
        ResetAnimatorTrigger ("UseThrow");
        ResetAnimatorTrigger ("UseBomb");
        ResetAnimatorTrigger ("UseDisc");
        ResetAnimatorTrigger ("FireSkillPre");
        SetAnimatorTrigger ("CancelCharging");
        if (asChargeUp != null)
        {
            asChargeUp.Stop ();
        }
        if (skillMediumProjectile != null)
        {
            skillMediumProjectile.gameObject.SetActive (false);
            // The half-built projectile is hidden and forgotten, so a later release cannot fire
            // it.
            skillMediumProjectile = null;
        }
        if (objBombTarget != null && objBombTarget.isTracking)
        {
            objBombTarget.Hide ();
        }
        if (isPlayer)
        {
            GameManager.instance.targetLock.HideLaserPoint ();
        }
        // The pet's scale target returns to normal size and the pet may face the enemy again.
        targetPetScalee = Vector3.one;
        if (myPet != null)
        {
            myPet.faceEnemyBlocked = false;
        }
    }

    /// <summary>
    /// Fires the charged skill. autoAim aims it at the enemy's body instead of the tracked point.
    /// </summary>
    public void ReleaseMedium (bool autoAim = false)
    {
        // Releasing twice or without a charge does nothing, so only one release coroutine runs at
        // a time.
        if (!isChargingMedium || isReleasingMedium)
            return;
        isChargingMedium = false;
        isAutoAim = autoAim;
        if (autoAim)
        {
            // The aim point goes through the targetFirePos setter, so the angle limit applies to
            // auto aim too.
            targetFirePos = bcEnemy.transform.position + (Vector3)bcEnemy.hitBox.offset;
            TrackMedium ();
        }
        if (asChargeUp != null)
        {
            asChargeUp.Stop ();
        }
        if (isPlayer)
        {
            GameManager.instance.targetLock.HideLaserPoint ();
        }
        // The coroutine is kept in releaseMediumRoutine so it can be referred to later.
        releaseMediumRoutine = StartCoroutine (_ReleaseMedium ());
    }

    /// <summary>
    /// Cast time, then the shot (a volley of one shot per spread entry for throws), then the
    /// finishing time that Update counts down. Clearing isReleasingMedium (a hit) stops it.
    /// </summary>
    public IEnumerator _ReleaseMedium ()
    {
        isReleasingMedium = true;
        // Skill and charge multiplier are taken at release, so re-equipping during the cast does
        // not change this shot.
        SkillData skd = skillDataSmall;
        float mult = totalMedChargeMult;
        // The cooldown starts at release, not when the shot lands.
        skillsCooldown [skd.id] = skd.cooldown;
        SetAnimatorTrigger ("FireSkillPre");
        if (skd.castTime > 0)
        {
            castTimeLasted = 0;
            yield return new WaitForSeconds (skd.castTime);
            castTimeLasted = -1;
            // If isReleasingMedium is cleared during a wait, the coroutine ends early. The resets
            // after the loop then do not run.
            if (!isReleasingMedium)
                yield break;
        }
        SetAnimatorTrigger ("FireSkill");
        int shots = skd.type == "throw" && spreads != null && spreads.Length > 0 ? spreads.Length : 1;
        // Example: three spread entries give a counter of 2. It fires at 1 and 0 with a delay
        // after each, then fires at -1 and leaves the loop: three shots, two delays.
        remainingKiblastShots = shots - 1;
        while (remainingKiblastShots >= 0)
        {
            remainingKiblastShots--;
            UseSkillMedium (mult, skd);
            if (remainingKiblastShots >= 0)
            {
                yield return new WaitForSeconds (kiblastShotDelay);
                if (!isReleasingMedium)
                    yield break;
            }
        }
        // After the last shot the charge data is cleared, and the skill's finishing time starts
        // counting.
        currentMediumChargeTime = -1;
        totalMedChargeMult = 0;
        currentFireFinishingTime = skd.fireFinishingTime;
        isReleasingMedium = false;
    }

    public void FireRepeatSkill ()
    {
        // Each repeat shot is a fresh projectile placed at its type's hard point, or at the
        // current one when the type has none.
        SkillProjectile sp = CreateSkillMediumProjectile (repeat_skillId);
        Transform hp = GetHardPoint (sp.skillData);
        sp.transform.position = (hp != null ? hp : currentHardPoint).position;
        sp.moveSpeed = sp.skillData.moveSpeed;
        // Aimed at the centre of the enemy's hit box, hit box offset included.
        sp.Launch ((bcEnemy.transform.position + (Vector3)bcEnemy.hitBox.offset - sp.transform.position).normalized);
        repeat_shotsLeft--;
        // Example: 3 shots left become 2, and the next shot is due in repeat_timePerShot; the last
        // shot clears the repeat state.
        if (repeat_shotsLeft > 0)
        {
            current_repeat_timePerShot = repeat_timePerShot;
        } else
        {
            StopRepeatSkill ();
        }
    }

    public void StopRepeatSkill ()
    {
        // Clears the skill id, the shots left and the timer together, so no repeat shot is
        // pending.
        repeat_skillId = null;
        repeat_shotsLeft = 0;
        current_repeat_timePerShot = -1;
    }

    public void onStopBeamFollow ()
    {
        if (current2ndBeam != null)
        {
            // Only the second beam is told to stop following; nothing happens if there is none.
            current2ndBeam.forceStopBeamFollow = true;
        }
    }

    /// <summary>
    /// Applies a debuff from CONFIG_SKILLS["debuff"][type]: "duration" (seconds, scaled by the
    /// DebuffDurRate stat), optional "animSpeedRate", and the flags "fear" and "frozen". A
    /// running debuff of the same type keeps the higher level.
    /// </summary>
    public void SetDebuff (int level, string type, AttackBox source)
    {
        if (isDead)
            return;
        JsonData data = ConfigManager.CONFIG_SKILLS ["debuff"] [type];
        // Example: a level-3 poison still running plus a new level-1 poison stays level 3, but the
        // duration is renewed. A different type replaces the old debuff whatever its level.
        if (currentDebuffDur > 0 && currentDebuffType == type && currentDebuffLevel > level)
        {
            level = (int)currentDebuffLevel;
        }
        debuffData = data;
        currentDebuffType = type;
        currentDebuffLevel = level;
        // Example: a 4 s duration with a DebuffDurRate of 0.75 lasts 3 s.
        currentDebuffDur = data ["duration"].ToFloat () * heroStats.finalStats [HeroStatId.DebuffDurRate];
        animDebuffRate = data.ContainsKey ("animSpeedRate") ? data ["animSpeedRate"].ToFloat () : 1;
        // Reapplies speed with the new debuff rate; a debuff without "animSpeedRate" sets the rate
        // back to 1.
        ApplyAnimSpeed (-1);
        if (effectDebuff != null)
        {
            effectDebuff.Play (true);
        }
        if (hud != null)
        {
            hud.txtDebuff.text = type.ToUpper ();
            hud.progDebuff.fill.color = GameManager.instance.colorDebuffBar;
            hud.twnAlpha_debuff.PlayForward ();
        }
        if (data.ContainsKey ("fear") && data ["fear"].ToBool ())
        {
            // Fear lasts exactly as long as the debuff, and its bar colour replaces the debuff
            // colour.
            curFearDur = currentDebuffDur;
            GameManager.instance.ShowFearEffectAt (transform.position + Vector3.up * 0.5f);
            if (effectFear != null)
            {
                effectFear.Play (true);
            }
            if (hud != null)
            {
                hud.progDebuff.fill.color = GameManager.instance.colorFearBar;
            }
        }
        if (data.ContainsKey ("frozen") && data ["frozen"].ToBool ())
        {
            // The freeze timer is set before SetFrozen so its animator speed update gives 0.
            // SetFrozen's "FROZEN" label then replaces the debuff name.
            curFrozenDur = currentDebuffDur;
            SetFrozen ();
        }
    }

    #endregion
}
