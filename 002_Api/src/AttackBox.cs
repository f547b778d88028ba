/*
 * An attack hitbox runs on timers: it waits out a hit delay, stays live for a lifetime, then fades
 * and deactivates itself. Attack arms the delay and plays the muzzle effect. Update counts
 * currentAttackHitDelay down to ActualAttack, currentAttackLifeTime down to FadeOut, and
 * currentFadeOutTime down to Disable. Each timer uses -1 as idle, so a value at or below 0 but
 * above -1 fires its step once and then resets. ProcessCollision sorts a contact into an enemy
 * character, a pet, a wall or floor, or an opposing attack box, and powerMult from SetMult scales
 * damage, mana burn, debuff level and effects. OnEnable and OnDisable reset the per-use flags so
 * pooled boxes can be reused.
 */
using UnityEngine;
using System;

public class AttackBox : MonoBehaviour
{
	/// <summary>
	/// Setting a value copies the type and ulti and wall flags from it; setting null leaves those
	/// fields as they were. An id that differs from the GameObject name is logged but still kept.
	/// </summary>
	public SkillData skillData
	{
		get { return _skillData; }
		set
		{
			_skillData = value;

			if (_skillData != null && _skillData.id != name)
				Debug.LogError("WRONG SKILL DATA id " + _skillData.id + " :: name " + name);

			if (_skillData != null)
			{
				// The skill type, passed through ToUpperFirstLetter, must match an AttackBoxType
				// member name exactly, or Enum.Parse throws.
				abType = (AttackBoxType)Enum.Parse(typeof(AttackBoxType), _skillData.type.ToUpperFirstLetter());
                addsOwnerUltiCharge = skillData.addsOwnerUltiCharge;
                ignoreWalls = skillData.ignoreWalls;
                ultiChargeAddRate = skillData.ultiChargeAddRate;

				// Only bombs are forced to be unblockable; for other types isBlockable keeps its
				// current value and is never set back to true here.
				if (abType == AttackBoxType.Bomb)
					isBlockable = false;
			}
		}
	}
	/// <summary>
	/// Written at the start of ProcessCollision, and again at its end after any isAlwaysHitOnEnemy
	/// adjustment; early returns skip the second write.
	/// </summary>
	public Vector3 currentHitPos;
	private SkillData _skillData;
	public AttackBoxType abType;
	public GameObject effectContainer;
	public bool teleportOwnerOnHit;
	public bool ownerLoseUltiOnHit;
	public bool affectCharacters = true;
	public bool affectProjectiles = true;
	public bool affectFloors = true;
	public bool addsOwnerUltiCharge = true;
	public bool hideOwnerWeapon;
	public bool isUlti;
	public bool isNoFadeoutAudio;
	public bool isDestroyedOnHitBigger = true;
	public bool isAlwaysHitOnBox;
	public bool isAlwaysHitOnEnemy;
	public bool isForceDestroySmaller;
	public bool canKnockback = true;
	public bool isHiddenOnImpact;
	public bool isDestroyedWhenHitAny;
	public bool isCanceledOnGotHit;
	public bool ignoreWalls;
	public bool alwaysAttack;
	public bool useRayCast;
	public bool canDisrupt = true;
	public bool canDestroySameType = true;
	public bool isStopOnImpact;
	public bool isScaledWithMult = true;
	public bool isBlockable = true;
	public bool isEnableColReachGround;

	public float maxPowerMult = 1f;
	public float attackHitDelay = .1f;
	public float attackLifeTime = .1f;
	public float impactMultScale;
	public float fadeOutTime;
	/// <summary>
	/// OnHitFloor passes this to FadeOut; a value of 0 or less falls back to fadeOutTime.
	/// </summary>
	public float fadeOutTimeEnv = -1f;
	private float vampireRate;
	private float vampireChance;
	/// <summary>
	/// Base damage before powerMult, crit, frozen, electrified and ulti factors.
	/// </summary>
	public float damage = -1;
	public float powerMult = 1f;
	public float ultiChargeAddRate = 1f;
	public float maxImpactScale = 2f;
	
	public float debuffChanceOverride = -1;//0 - 1 for 0-100
	/// <summary>
	/// Multiplied by powerMult to give the flyMult handed to the knockdown animation.
	/// </summary>
	public float knockbackFlyPowerMult = .3333f;

	public bool isForceCrit;
	public bool isDimT, isSloMoT;
	/// <summary>
	/// Extra crit factor; OnDisable resets it to 1 together with isForceCrit.
	/// </summary>
	public float frcCritMult = 1f;
	public GameObject prefabHitT;
	public float stunTime;

	/// <summary>
	/// Together with isHitAlready, LateUpdate turns isHitEnabled off. Hits also disable the box
	/// when this is set.
	/// </summary>
	public bool isOnlyHitOnce = true;
	public bool isHitEnabled = true;
	/// <summary>
	/// Set in ShowHitEffect; when the lifetime ends with this false on a melee box, a miss effect
	/// is shown.
	/// </summary>
	public bool isHitAlready;
	public bool isMelee = true;
	public GameObject model;
	public HitType hitType;
	public GameObject prefabHit;
	public GameObject prefabMuzzle;
	public BaseCharacter owner;
	public Collider2D box;
	public GameObject goHit;
	public GameObject goMuzzle;
	/// <summary>
	/// Lifetime countdown; -1 means idle, and a value in (-1, 0] triggers FadeOut on the next
	/// Update.
	/// </summary>
	public float currentAttackLifeTime = -1f;
	private float currentAttackHitDelay = -1f;

	/// <summary>
	/// Captured in Awake as the base for the per-frame jitter in Update.
	/// </summary>
	private Vector2 oriBoxOffset;
	private bool isRayCasting;

	/// <summary>
	/// Index into owner.transSkillSlots for the bloodlust bonus; -1 means no slot, which skips that
	/// check.
	/// </summary>
	public int skillIndex = -1;
	private int nudgeFrames = -1;

	public int animIndex = -1;
	protected bool isWallHitProtected;	// This is to override the hitting in between hit the wall when using RaycastHit
	/// <summary>
	/// Shared by every box as the default off-camera margin; GetOutsideCam gets a copy, so the bomb
	/// override never changes it.
	/// </summary>
	public static Vector2 impactCamOffset = Vector2.one * 2f;

	public TweenScale twnScale;
	
	/// <summary>
	/// One-shot flag, consumed only by the next enemy character hit in ProcessCollision.
	/// </summary>
	private bool slowMotionOnHit;
	private float slowMotionOnHit_dur = .7f;

	protected float currentFadeOutTime = -1f;

	/// <summary>
	/// Cleared by Attack and set as soon as an enemy character passes the backtrack and shield
	/// checks, even if a melee height check then rejects the hit.
	/// </summary>
	public BaseCharacter bcHit;
    public string debuffType;
    public bool isAttackLifeTimeMultDependant;
    public string requireSubSkillId;
    public int requireSubSkillCount;

    /// <summary>
    /// mult is raised to at least 1. With maxMult above 1, the scale runs linearly from 1 at power
    /// 1 to 2 at full power; for example mult 2 and max 3 give 1.5. A maxMult of 1 or less keeps
    /// scale 1 and avoids dividing by zero. Hit type: below 2 is Normal, from 2 up to 3 is Heavy,
    /// and 3 or more is Knockdown unless the skill cannot knock down, in which case it stays Heavy.
    /// </summary>
    public virtual void SetMult (float mult, float maxMult)
	{
		if (mult < 1f)
			mult = 1f;

		powerMult = mult;
		maxPowerMult = maxMult;

        if (maxPowerMult > 1f)
        {
            if (isScaledWithMult)
				transform.localScale = Vector3.one * ((powerMult - 1f) / (maxPowerMult - 1f) + 1f);
        }
        else
        {
            if (isScaledWithMult)
				transform.localScale = Vector3.one;
        }

        if (powerMult < 2f)
			hitType = HitType.Normal;
		else if (powerMult < 3f)
			hitType = HitType.Heavy;
        else if (skillData == null || skillData.canKnockdown)
			hitType = HitType.Knockdown;
        else
            hitType = HitType.Heavy;
    }
	/// <summary>
	/// Ray-cast boxes only get a collider if one was assigned. The collider starts disabled so
	/// nothing hits before the attack is armed.
	/// </summary>
	protected virtual void Awake ()
	{
        if (!useRayCast && box == null)
            box = GetComponentInChildren<Collider2D>();

        if (box != null)
		{
			box.enabled = false;
			oriBoxOffset = box.offset;
		}
	}
	protected virtual void Start ()
	{
		// Start runs once per object, so a pooled melee box is doubled only once. The box must
		// carry a BoxCollider2D here, or GetComponent returns null.
		if (isMelee && name != "ABHeavyAttack" && box != null)
			box.GetComponent<BoxCollider2D>().size *= 2f;// This is to double he size of the attack box only
	}
	protected virtual void LateUpdate ()
	{
		// Runs after the frame's trigger callbacks, so a single-hit box stops accepting hits after
		// its first hit until OnEnable resets the flags.
		if (isHitAlready && isOnlyHitOnce)
			isHitEnabled = false;
	}

    private void OnDrawGizmos()
    {
    }

    /// <summary>
    /// Reached from Update when the hit delay expires. Bombs enable the box only for teleport or
    /// horizontal bombs. After enabling, it tests overlap directly against the owner's enemy hit
    /// box and then that enemy's pet, so a target already inside the box is hit this frame. The
    /// lifetime starts here regardless of whether anything is hit.
    /// </summary>
    public virtual void ActualAttack ()
	{
		if (hideOwnerWeapon && owner.objWeapon != null)
			owner.objWeapon.SetActive(false);

		if (box != null && currentAttackHitDelay <= 0f)
		{
			if (!(this is SkillBomb) || (skillData != null && (skillData.isTeleport || skillData.isHorizontalBomb)))
			{
				box.enabled = true;

				if (box.IsTouching(owner.bcEnemy.hitBox))
					ProcessCollision(owner.bcEnemy.hitBox, transform.position);
				else if (owner.bcEnemy.myPet != null && owner.bcEnemy.myPet.hitBox != null && box.IsTouching(owner.bcEnemy.myPet.hitBox))
					ProcessCollision(owner.bcEnemy.myPet.hitBox, transform.position);
			}
		}

		currentAttackLifeTime = attackLifeTime;

		if (!useRayCast)
			owner.castTimeLasted = -1f;
	}
	/// <summary>
	/// Each timer fires its step one frame after crossing zero. For example, Attack with
	/// attackHitDelay 0 sets the delay to 0, and the next Update calls ActualAttack and sets it to
	/// -1. A delay of -1 or less never fires.
	/// </summary>
	protected virtual void Update ()
	{
		if (currentAttackHitDelay > 0f)
			currentAttackHitDelay -= Time.deltaTime;
		else if (currentAttackHitDelay > -1f)
		{
			currentAttackHitDelay = -1f;

			ActualAttack();
        }

		if (currentAttackLifeTime > 0f)
		{
			// With isAttackLifeTimeMultDependant set, time drains slower at higher power: at
			// powerMult 2, a lifetime of .1 lasts .2 seconds.
			currentAttackLifeTime -= Time.deltaTime / (isAttackLifeTimeMultDependant ? powerMult : 1f);

            // Ray-cast boxes need skillData set, because its type is read here on every live
            // frame.
            if (useRayCast && skillData.type != "bomb" && isHitEnabled)
				CastRay();
        }
		else if (currentAttackLifeTime > -1f)
		{
			currentAttackLifeTime = -1f;
			
			if (!isHitAlready && isMelee)
				GameManager.instance.ShowMissEffectAt(transform.position);

			FadeOut();
		}

		if (currentFadeOutTime > 0f)
			currentFadeOutTime -= Time.deltaTime;
		else if (currentFadeOutTime > -1f)
		{
			currentFadeOutTime = -1f;
			Disable();
		}

		if (box != null && box.enabled && isHitEnabled)
		{
			if (isMelee || (skillData != null && (skillData.isInstant || skillData.isTeleport))) // should also have this for instant skills
			{
				// A random +- .01f so that the box can detect the character which is not detected since its out of physics time
				box.offset = new Vector2(oriBoxOffset.x + UnityEngine.Random.value * .01f, oriBoxOffset.y);
			}
		}
	}
	/// <summary>
	/// The base version only clears the owner's cast time; it is called on every live frame of a
	/// ray-cast box that can still hit.
	/// </summary>
	public virtual void CastRay ()
	{
		owner.castTimeLasted = -1f;
	}
	/// <summary>
	/// Resets the hit target and tween, disables the box, and arms the hit delay before activating
	/// the object, so OnEnable sees a fresh state. With a delay of 0 or less the box is enabled at
	/// once. In that case bombs are enabled only for teleport, whereas ActualAttack also accepts
	/// horizontal bombs.
	/// </summary>
	public virtual void Attack(bool showMuzzle = true)
	{
		bcHit = null;

        if (twnScale == null)
			twnScale = gameObject.GetComponent<TweenScale>();

		if (twnScale != null)
		{
			twnScale.ResetToBeginning();
			twnScale.PlayForward();
		}

		if (box != null)
			box.enabled = false;

		currentAttackHitDelay = attackHitDelay;

        gameObject.SetActive(true);

		if (box != null && currentAttackHitDelay <= 0f)
		{
			if (!(this is SkillBomb) || (skillData != null && skillData.isTeleport))
				box.enabled = true;
		}

		if (showMuzzle && prefabMuzzle != null)
		{
			goMuzzle = PoolManager.GetObject(prefabMuzzle);
			goMuzzle.transform.parent = GameManager.instance.projectileContainer;
			goMuzzle.transform.position = transform.position;

			ParticleSystem ps = goMuzzle.GetComponent<ParticleSystem>();
			if (ps != null)
			{
				ps.Clear(true);
				ps.Play(true);
			}
		}

		AutoAudio autoAudio = gameObject.GetComponent<AutoAudio>();
        if (autoAudio != null)
		{
			// At full power, or with isNoFadeoutAudio, the sound plays without fade; otherwise the
			// fade is scaled by powerMult.
			if (powerMult >= maxPowerMult || isNoFadeoutAudio)
				autoAudio.useFadeOut = false;
			else
			{
				autoAudio.useFadeOut = true;
                autoAudio.fadeMult = powerMult;
            }
				
		}
    }
	/// <summary>
	/// A hitPos equal to the zero vector counts as no position, and the box's own x is used
	/// instead; y is fixed at -2.5.
	/// </summary>
	public virtual void ShowFloorDetail (Vector3 hitPos = default (Vector3))
	{
		if (GetOutsideCam(impactCamOffset))
		{
			return;
		}

		int maxPart = 2;
		
		ParticleSystem p = PoolManager.GetObject("Prefabs/Effects/GroundDirtHit").GetComponent<ParticleSystem>();
		p.transform.SetParent(GameManager.instance.projectileContainer);

		if (hitPos == default (Vector3))
			p.transform.position = new Vector3(transform.position.x,-2.5f,0);
		else
			p.transform.position = new Vector3(hitPos.x,-2.5f,0);
		
		var partics = p.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < partics.Length; i++)
			partics[i].maxParticles = (int)powerMult * maxPart;
	}

    protected virtual void OnTriggerEnter2D (Collider2D col)
	{
		if (isHitEnabled)
			ProcessCollision(col);
	}
	/// <summary>
	/// With isOnlyHitOnce, a floor hit also ends the box's ability to hit. A hidden-on-impact box
	/// fades using fadeOutTimeEnv.
	/// </summary>
	public void OnHitFloor(bool useFloorDetail = true, Vector3 hitPos = default (Vector3), bool showEffect = true)
	{
        if (showEffect)
			ShowHitEffect(null, hitPos);

        if (useFloorDetail)
			ShowFloorDetail(hitPos);

		if (box != null && isOnlyHitOnce)
			box.enabled = false;

		if (isHiddenOnImpact)
			FadeOut(fadeOutTimeEnv);
	}
	/// <summary>
	/// Priority is a forced time above 0, then fadeOutTime, then immediate Disable. FadeOut(0)
	/// therefore still uses fadeOutTime when that is positive.
	/// </summary>
	public virtual void FadeOut (float forcedTime = -1)
	{
		if (box != null)
			box.enabled = false;

		if (forcedTime > 0f)
			currentFadeOutTime = forcedTime;
		else if (fadeOutTime > 0f)
			currentFadeOutTime = fadeOutTime;
		else
			Disable();
	}
	/// <summary>
	/// Deactivating runs OnDisable, which clears the timers and crit overrides.
	/// </summary>
	public void Disable ()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// ProcessCollision calls this before the melee height checks, so the ulti loss happens even
	/// when the hit is then rejected.
	/// </summary>
	public virtual void OnHitEnemy ()
	{
		if (ownerLoseUltiOnHit)
			owner.LoseUlti();
	}

	public void QueueSlowMotionNextHit (float duration = .7f) // A prefab ab is fired with next hit
	{
		slowMotionOnHit = true;
		slowMotionOnHit_dur = duration;
	}

	/// <summary>
	/// isAlwaysHitOnBox replaces hitPos with the box position, with z dropped to 0 by the Vector2
	/// cast. A null collider counts as a floor hit without dirt.
	/// </summary>
	public virtual void ProcessCollision (Collider2D col, Vector3 hitPos = default (Vector3))
	{
		if (isAlwaysHitOnBox && box != null)
			hitPos =  (Vector2)box.transform.position;

        currentHitPos = hitPos;

        if (col == null)
        {
            OnHitFloor(false, hitPos);
            return;
        }

		// A ranged box that touches the Wall layer stops here unless the wall's box belongs to the
		// same owner. Floor-tagged colliders get dirt; other walls show a hit for non-bombs and
		// horizontal bombs only. This path reads skillData, so it must be set.
		if (!isMelee && !ignoreWalls && !isWallHitProtected && affectFloors)
		{
			Wall wall = null;
            if (col.gameObject.layer == LayerMask.NameToLayer("Wall"))
            {
                wall = col.GetComponent<Wall>();
                if (wall == null || wall.ab == null || wall.ab.owner != owner)
                {
                    if (col.gameObject.tag == "Floor")
                        OnHitFloor(true, hitPos);
                    else if (skillData.type != "bomb" || skillData.isHorizontalBomb)
                        OnHitFloor(false, hitPos);

                    return;
                }
            }
        }

        BasePet pet = col.GetComponent<BasePet>();

        BaseCharacter bc = col.GetComponent<BaseCharacter>();
		// A pet is a BaseCharacter too; its hits are the pet branch's below (half to its owner).
		if (bc != null && pet == null && owner.teamId != bc.teamId && affectCharacters)
		{
            if (!owner.isOnTrans && bc.heroClass == HeroClass.DARK
					&& owner.heroClass != HeroClass.ELECTRIC && bc.currentBacktrackCooldown <= 0f)
            {
				// Backtrack chance is darkBacktrackRate, times twice the dark-planet bonus on a
				// dark planet. For example, 0.1 with a bonus of 1.5 gives 0.3. A successful
				// backtrack returns before any damage is dealt.
				if (ConfigManager.darkBacktrackRate * (EnvironmentManager.instance.planetType == PlanetType.DARK? ConfigManager.planetBonus_Dark_Backtrack * 2f: 1f) >= UnityEngine.Random.value)
                {
                    bc.Backtrack(true);
                    return;
                }
            }
			
			if (abType == AttackBoxType.Shield && bc.isKnockdownFlying)
				return;

			bcHit = bc;
			
			OnHitEnemy();
		
			// Places the hit at the box's x and half a unit above the target's feet.
			if (isAlwaysHitOnEnemy)
			{
                hitPos.y = bc.transform.position.y + .5f;
				hitPos.x = transform.position.x;
			}

            // Melee hits require both sides on the same height level, with the target not changing
            // height.
            if (isMelee)
            {
                if (bc.isChangingHeight)
                    return;

                if (bc.heightLevel != owner.heightLevel)
                    return;
            }
			
			if (isMelee && ConfigManager.CONFIG_SKILLS["melee"]. ContainsKey(owner.name))
            {
                for (int i = 0; i < ConfigManager.CONFIG_SKILLS["melee"][owner.name].Count; i++)
                {
                    string skillType = ConfigManager.CONFIG_SKILLS["melee"][owner.name].GetKeyByIndex(i);
                    switch (skillType)
                    {
                        case "burnMana":
                            
                            if (bc.heroClass != HeroClass.FIRE)
                            {
                                bc.hud.FadeMP(bc.mana / bc.maxMana);

                                // Burns a configured fraction of the target's max mana, scaled by
                                // power and doubled when the owner is electrified. For example,
                                // 0.1 * 100 * 1.5 gives -15. FIRE targets are immune, and FadeMP
                                // receives the mana ratio from before the burn.
                                float burnMana = -ConfigManager.CONFIG_SKILLS["melee"][owner.name][skillType].ToFloat() * bc.maxMana * powerMult * (owner.isElectrified ? 2 : 1);
                                bc.AddMana(burnMana);
                                GameManager.instance.ShowManaBurnEffectAt(bc.transform.position, Mathf.CeilToInt(burnMana));
                            }

                            break;
                    }
                }
            }

			if (skillData != null && skillData.burnMana > 0f)
			{
				if (bc.heroClass != HeroClass.FIRE)
				{ // for OTHER
					bc.hud.FadeMP(bc.mana / bc.maxMana);

					float burnMana = -skillData.burnMana * bc.maxMana * powerMult * (owner.isElectrified ? 2 : 1);
					bc.AddMana(burnMana);
                    GameManager.instance.ShowManaBurnEffectAt(bc.transform.position, Mathf.CeilToInt(burnMana));
				}
			}

			// for OTHER
			float dmgOfBC = 1f;
			// && binds before ||, so the 1.5 factor applies to any ulti, or to a bloodlust owner
			// whose trans slot at skillIndex is set.
			if (skillIndex >= 0 && owner.isBloodLust && owner.transSkillSlots[skillIndex] || isUlti)
                dmgOfBC = 1.5f;

			// A back attack means the target faces right (positive x scale) with the owner to its
			// right, or faces left with the owner to its left.
			bool isBackAttack = (bc.transform.localScale.x > 0 && owner.transform.position.x > bc.transform.position.x)
				|| (bc.transform.localScale.x < 0 && owner.transform.position.x < bc.transform.position.x);

            bool canBackstabCrit = skillData != null && skillData.backstabCrit && isBackAttack;

            bool forceCrit = false;
            float critMult = 1f;
            if (owner != null && !bc.isBiohazard)
            {
                // Crits are skipped only when the owner's enemy is ICE and the owner is FIRE.
                if (owner.bcEnemy.heroClass != HeroClass.ICE || owner.heroClass != HeroClass.FIRE)
                {
                    // The listed flags, including the ulti or bloodlust factor, force a crit.
                    // Otherwise the crit rate is rolled only if the target isn't blocking, or the
                    // hit is Knockdown, or it is Heavy and the owner is raging or the target
                    // cannot block heavy hits.
                    if (owner.isKeen || dmgOfBC > 1f || (isMelee && owner.isKeenMelee)
                        || isForceCrit || (skillData != null && (skillData.forceCrit || (bc.isKnockdown && skillData.knockdownCrit) || canBackstabCrit))
                        || ((!bc.isBlocking || hitType == HitType.Knockdown || (hitType == HitType.Heavy && (owner.isRage || !bc.canBlockHeavy)))
                        		&& owner.critRate >= UnityEngine.Random.value))
                    {
                        forceCrit = true;
                        // For example, critMult 2 on a keen melee owner gives 5. A critPowerAdd
                        // debuff of 0.5 then raises it to 7.5.
                        critMult = owner.critMult * (isMelee && owner.isKeenMelee ? 2.5f : 1f) * frcCritMult;
                        if (bc.currentDebuffDur > 0f && bc.debuffData.ContainsKey("critPowerAdd"))
                            critMult += critMult * bc.debuffData["critPowerAdd"].ToFloat();

                        owner.totalCrits++;
                        owner.totalCritMult += critMult;

                        if (isMelee && owner.isKeenMelee)
                            CameraFollow.instance.Dim(true, .2f, .2f);

                        if (canBackstabCrit)
                            GameManager.instance.ShowMessageEffectAt(hitPos, "BACKSTAB", Color.white, 100, new Color(1, 0, 0, 1), 3f);
                    }
                }
            }

            // For example, damage 10, power 2, crit 1.5, a frozen target and the ulti factor give
            // 10 * 2 * 1.5 * 2 * 1.5 = 90. The value TakeHit returns drives lifesteal and hitLand.
            float dmgTot = bc.TakeHit(damage * powerMult * (forceCrit ? critMult : 1f)
                * (owner.isElectrified && !isMelee ? .5f : 1f) * (bc.curFrozenDur > 0f ? 2 : 1)
                * dmgOfBC, this, hitPos == default (Vector3)? transform.position : hitPos);

			if (bc.heroClass != HeroClass.DARK) // for OTHER
			{
				// Backstab crits drain even without a vampire roll and heal 1.5 times more. DARK
				// targets never feed lifesteal.
				if ((vampireRate > 0f && UnityEngine.Random.value <= vampireChance) || canBackstabCrit)
				{
                    float healAmount = dmgTot * vampireRate * (canBackstabCrit ? 1.5f : 1f) * (EnvironmentManager.instance.planetType == PlanetType.BLOOD? ConfigManager.planetBonus_Blood_Vampire: 1f);
                    owner.AddHealth(healAmount);
                    if (canBackstabCrit)
					{
						for (int i = 0; i < 4; i++)
							PlayVampireEffect(bc.bone_hip.transform.position);
                    }
					else
						PlayVampireEffect(bc.bone_hip.transform.position);

					if (owner.currentDebuffType == "Poisoned" && UnityEngine.Random.value <= ConfigManager.CONFIG_Game["bloodPurifyRate"].ToFloat() && owner.currentDebuffDur > 0f)
					{
						owner.currentDebuffDur = 0;
						GameManager.instance.ShowMessageEffectAt(owner.transform.position, "PURGED");
					}
				}
			}

			if (slowMotionOnHit)
			{
                GameManager.instance.PlaySlowMotionEffect(.1f, slowMotionOnHit_dur);
				slowMotionOnHit = false;
			}

			if (teleportOwnerOnHit)
			{
				if (isMelee)
					owner.SnapMeleeToEnemy(false, true);
			}
			else if (isMelee && !owner.bcEnemy.isChangingHeight)
				owner.SnapMeleeToEnemy();

			ApplyDebuff(bc);

			owner.hitLand(dmgTot, this);
			
			// try custom hit detail & effect & shake
			ShowHitEffect(bc, hitPos, forceCrit, powerMult * knockbackFlyPowerMult);

			if (box != null && isOnlyHitOnce)
				box.enabled = false;

			if (isHiddenOnImpact)
				FadeOut(-1f);
		}
        else if (pet != null && owner.teamId != pet.petOwner.teamId && affectCharacters)
        {
            if (abType == AttackBoxType.Shield && pet.isKnockdownFlying)
                return;

            if (isAlwaysHitOnEnemy)
            {
                hitPos.y = pet.transform.position.y + .5f;
                hitPos.x = transform.position.x;
            }

            pet.TakeHit(damage * powerMult, this, hitPos == default(Vector3) ? transform.position : hitPos);
            pet.petOwner.TakeHit(damage * powerMult * .5f, this, hitPos, isRedirected: true);

            pet.petOwner.PlayAnimGetHit(animIndex);

            owner.hitLand(damage, this);

            // try custom hit detail & effect & shake
            ShowHitEffect(null, hitPos, false, powerMult * knockbackFlyPowerMult, pet);

            if (box != null && isOnlyHitOnce && !isMelee)
                box.enabled = false;

            if (isHiddenOnImpact)
                FadeOut();
        }
        else
		{
			AttackBox ab = col.GetComponent<AttackBox>();
			// Projectile clashes happen only for this box when it is ranged, against enemy boxes
			// that are ranged or melee above power 1. With canDestroySameType false, boxes with
			// the same name pass through each other.
			if (ab != null && ab.owner.teamId != owner.teamId && !isMelee)// your projectiles are friendly to your other characters (unless you have a new melee that has nothing to do with the energy ab)
			{
				if (!ab.isMelee || ab.powerMult > 1f)
				{
					if (affectProjectiles)
					if (canDestroySameType || ab.name != name)
					{
						// The other box breaks if it breaks on any hit, or if it breaks on bigger
						// hits and its power does not exceed ours. At equal power both boxes can
						// be hit in the same collision.
						if (isForceDestroySmaller || ab.isDestroyedWhenHitAny)
							if ((ab.isDestroyedOnHitBigger && ab.powerMult <= powerMult) || ab.isDestroyedWhenHitAny)
						{
							ab.ShowHitEffect(null, hitPos);
							ab.FadeOut(0);
						}

						if (isDestroyedOnHitBigger || isDestroyedWhenHitAny)
							if (ab.powerMult >= powerMult || isDestroyedWhenHitAny)
						{
								// The other box needs a parent here. A Sonic Blast parent counts
								// as a shield block for the owner's enemy and can give that enemy
								// mana scaled by this box's damage.
								if (ab.transform.parent.name.Contains("Sonic Blast"))
								{
									owner.bcEnemy.totalShieldBlocks++;

									if (ConfigManager.CONFIG_SKILLS["small"][ab.skillData.id].ContainsKey("damageToMana"))
										owner.bcEnemy.AddMana(ConfigManager.CONFIG_SKILLS["small"][ab.skillData.id]["damageToMana"].ToFloat() * damage * powerMult);
								}

								ShowHitEffect(null, hitPos);

                                if (isHiddenOnImpact)
                                    FadeOut(0);
							}
					}
				}
			}
		}
        currentHitPos = hitPos;
    }

	/// <summary>
	/// The class debuff comes from the owner's config type index when the owner has one; a
	/// non-empty debuffType replaces it. Unknown debuff names do nothing.
	/// </summary>
	public void ApplyDebuff (BaseCharacter colChar)
	{
        int type = ConfigManager.CONFIG_CHARACTERS[owner.name]["type"].ToInt();
        string heroDebuff = owner.hasClassDebuff ? ConfigManager.CONFIG_Game["classDebuffs"][type].ToString() : null;

        if (!string.IsNullOrEmpty(debuffType))
        {
            heroDebuff = debuffType;
        }

        if (!string.IsNullOrEmpty(heroDebuff) && ConfigManager.CONFIG_SKILLS["debuff"].ContainsKey(heroDebuff))
		{
			LitJson.JsonData debuffData = ConfigManager.CONFIG_SKILLS["debuff"][heroDebuff];

			// base char
			int debuffLevel = 1;

            if (debuffData.ContainsKey("maxLevel"))
            {
                int maxLevel = debuffData["maxLevel"].ToInt();
                // Melee applies level 1, shields apply maxLevel, and others apply (int)powerMult *
                // clamp(maxLevel / 3, 1, maxLevel). For example, maxLevel 9 at power 2.5 gives 2 *
                // 3 = 6, and maxLevel 2 clamps 0 up to 1.
                if (isMelee)
                    debuffLevel = 1;
                else if (abType == AttackBoxType.Shield)
                    debuffLevel = maxLevel;
                else
                    debuffLevel = (int)powerMult * Mathf.Clamp(maxLevel / 3, 1, maxLevel);
            }

            float chance = debuffData["chanceRate"].ToFloat();

			// other
			if (owner.isOnTrans)
			{
				if (debuffChanceOverride > -1)
					chance = debuffChanceOverride;
				if (isMelee && owner.isEthereal)
					chance = 1;
                if (owner.isSubZero)
                    chance = 1;

				if (heroDebuff == "Burned" && EnvironmentManager.instance.planetType == PlanetType.FIRE)
					chance = 1;
			}

			if (debuffLevel >= 0) // For OTHER (SHIELD)
				if (chance * (owner.isOnTrans ? 2 : 1) >= UnityEngine.Random.value || abType == AttackBoxType.Shield)
					colChar.SetDebuff(debuffLevel, heroDebuff, this);
		}
	}
	/// <summary>
	/// A pooled homing effect starts at the given position and flies to the owner.
	/// </summary>
	private void PlayVampireEffect (Vector3 fromPos)
	{
		HolmingProjectile hp = PoolManager.GetObject("Prefabs/Effects/VampireEffect").GetComponent<HolmingProjectile>();
		hp.transform.SetParent(GameManager.instance.projectileContainer);
		hp.transform.position = fromPos;
		hp.StartFlying(owner.transform);
	}
	public void Shake (bool isCrit = false)
	{
		if (GetOutsideCam(impactCamOffset))
		{
			return;
		}

		// Normal hits shake as Heavy on a crit or when the owner is raging. Off-camera boxes don't
		// shake at all.
		HitType usedHitType = hitType;
		if (hitType == HitType.Normal)
			if (isCrit || owner.isRage)
				usedHitType = HitType.Heavy;

        switch (usedHitType)
		{
		case HitType.Normal:
			CameraFollow.instance.ShakeCamera(.1f, .05f);
			break;
		case HitType.Heavy:
			CameraFollow.instance.ShakeCamera(.35f, .15f);
			break;
		case HitType.Knockdown:
			CameraFollow.instance.ShakeCamera(.7f, .3f);
			break;
		}
	}

	public bool GetOutsideCam(Vector2 offset)
	{
		// Bombs get a vertical margin of 20; offset is a struct copy, so the caller's value is
		// unchanged.
		if (skillData != null && skillData.type == "bomb")
			offset.y = 20f;

		return CameraFollow.IsOutsideCam(transform.position ,offset);
	}

	public virtual void ShowHitEffect (BaseCharacter bc, Vector3 hitPos = default(Vector3), bool isCrit = false, float flyMult = 1, BasePet bp = null)
	{
		// Effects are skipped when the box is outside the camera.
		bool outsideCam = GetOutsideCam(impactCamOffset);

		// Marks the box as having hit, except for a melee box hitting a pet.
		if (bp == null || !isMelee)
			isHitAlready = true;

		if (prefabHit != null && !outsideCam)
		{
			goHit = PoolManager.GetObject(owner.isOnTrans && prefabHitT != null ? prefabHitT : prefabHit);
			goHit.transform.parent = GameManager.instance.projectileContainer;

			if (hitPos == default(Vector3))
				hitPos = transform.position;

			Explosion ex = goHit.GetComponent<Explosion>();
			if (ex != null)
			{
				ex.atkBox = this;

                ex.EnableLines();

                // The explosion's offset grows with powerMult, and the position is clamped to
                // groundY unless ignoreWalls is set.
                hitPos += ex.hitOffset * powerMult;
			}

            if (!ignoreWalls && hitPos.y < ConfigManager.groundY)
                hitPos.y = ConfigManager.groundY;

            goHit.transform.position = hitPos;
			
			// Impact scale runs from 1 at power 1 to maxImpactScale at full power; with maxPowerMult
			// 1 or less it stays 1, as in SetMult.
			if (impactMultScale > 0f && maxPowerMult > 1f)
				goHit.transform.localScale = Vector3.one * ((maxImpactScale - 1f) * (powerMult - 1f) / (maxPowerMult - 1f) + 1f);
			else
				goHit.transform.localScale = Vector3.one;

            if (isCrit)
				GameManager.instance.ShowCritEffectAt(hitPos);
		}

        Shake(isCrit);

		HitType usedHitType = hitType;
        // Raging melee promotes Normal to Heavy for the reaction animation, separately from the
        // promotion in Shake.
        if (owner.isRage)
            if (isMelee && usedHitType == HitType.Normal)
				usedHitType = HitType.Heavy;

		if (bc != null)
		{
			// Dead targets always get the knockdown reaction, and knockdown-immune targets get
			// Heavy instead.
			if (bc.isDead)
				usedHitType = HitType.Knockdown;
			else if (bc.isKnockdownImmune && usedHitType == HitType.Knockdown)
				usedHitType = HitType.Heavy;

			if (canDisrupt)
				switch (usedHitType)
				{
				case HitType.Normal:
					// A Normal hit is blocked only if it is blockable, the target is unfrozen and
					// blocking, and the owner isn't keen.
					if (!isBlockable || bc.curFrozenDur > 0f || !bc.isBlocking || (owner != null && (owner.isKeen || (isMelee && owner.isKeenMelee))))
					{
						bc.PlayAnimGetHit(animIndex);
					}
					else
					{
						bc.PlayAnimBlock();
					}

					break;
				case HitType.Heavy:
					// Heavy hits on a target already knocked down play the normal hit animation.
					if (!bc.isKnockdown)
					{
						if (!isBlockable || bc.curFrozenDur > 0f || owner.isRage || !bc.isBlocking
                            || (owner != null && (owner.isKeen || (isMelee && owner.isKeenMelee))))
						{
							bc.PlayAnimGetHitHeavy();
						}
						else
						{
							bc.PlayAnimBlock();
						}
					}
					else
						bc.PlayAnimGetHit(animIndex);

					break;
				case HitType.Knockdown:
					// The direction flag is true when the target's enemy is to its right.
					bc.PlayAnimGetHitKnockdown(bc.bcEnemy.transform.position.x > bc.transform.position.x, flyMult);
					break;
				}
		}
	}

	/// <summary>
	/// Resets the hit flags for reuse. BLOOD owners fall back to the configured vampire rate when
	/// the skill sets none. With skillData null, the previous vampire values are kept.
	/// </summary>
	protected virtual void OnEnable ()
	{
		isHitEnabled = true;
		isHitAlready = false;
        if (_skillData != null)
        {
            if (owner.heroClass == HeroClass.BLOOD && _skillData.vampireRate == 0f)
            {
                vampireRate = ConfigManager.bloodVampireRate;
                vampireChance = ConfigManager.bloodVampireChance;
            }
            else
            {
                vampireRate = _skillData.vampireRate;
                vampireChance = _skillData.vampireChance;
            }
        }
		
		if (alwaysAttack)
			Attack();
	}
	
	/// <summary>
	/// Clearing both timers to -1 stops a pooled box from resuming its old countdown when
	/// re-enabled.
	/// </summary>
	protected virtual void OnDisable ()
	{
		currentAttackLifeTime = -1f;
		currentAttackHitDelay = -1f;
		isForceCrit = false;
		frcCritMult = 1f;

		if (hideOwnerWeapon && owner.objWeapon != null)
			owner.WeaponReturn();
	}

	/// <summary>
	/// Ordered by severity, following SetMult's power thresholds.
	/// </summary>
	public enum HitType
	{
		Normal,Heavy,Knockdown
	}
}
