/*
 * Drives an attack projectile from launch to expiry on top of AttackBox. Launch records the start
 * state, may start pellet volleys, places teleport shots, and measures beam length with a box
 * cast. It then calls ActualLaunch at once or after GetLaunchDelay seconds, and ActualLaunch
 * starts the attack, the lifetime and the movement. Each Update counts down the move delay,
 * lifetime and bomb-drop timers, keeps instant beams on the owner's hard point, moves the
 * projectile and, for carryOwner skills, drags the owner with it. Timers use -1 for "inactive",
 * and OnEnable/OnDisable reset per-use state and the owner's bookkeeping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvneLin;

public class SkillProjectile : AttackBox {
    [Header("SKILL PROJECTILE")]
    public float distanceDamageBonusMult = 0;
    public Vector3 oriLaunchPos = new Vector3();
    public float timeSinceLaunch = 0;
    public float moveDelay = 0;
	protected float curMoveDelay = 0;
	public float carryOwner_safeOffset = 0.1f;
	public bool carryOwner_autoMelee = false;
	public bool alignModelRotation = true;
	public bool carryOwner_rotate = false;
	public float zapRadius = 0;
	public bool isAutoParent = true;
	public int pellets;
	public int pelletLevel;
	public float pelletDelay;
	public SkillProjectile pelletOriSP;
	public int pelletHits = 0;
	public bool isFromGround;
	public bool isTeleport = false;
	public float growTime = 0;
	private Vector3 targetGrowSize;
	private float currentGrowTime = -1;
	public LayerMask beamBlockLayers;
	public LineBeamAnimator beamLine;
	public float beamMaxLength = 30;
	public float hookEndDistance = 3f;

	public bool isMuzzleRotSynced = false;
	public float muzzleLifeTime;
	public ParticleSystem builtinMuzzle;

	public float maxLineFps = 80f;
	public LineRenderer[] lines;
	public GameObject targetObj;
	public ParticleSystemRenderer psrRay;
	public ParticleSystem beamRay;
	public ParticleSystem[] effectFly;
	public Vector3 bombTarget;
	public float bombDropDelay = 0.1f;
	private float currentBombDropDelay = -1;
	public bool isDroppingBomb = false;
	public short spreadDir = 0;
	public Transform inner;
	public float lifeTime;
	protected float currentLifeTime = -1;
	public bool isHolming = false;
	public float innerRotSpeed = 3f;
	public float curveAmount = 125f;
	public float limitDistanceFromEdges = 1f;
	public GameObject floorDetailPrefab;
	public bool isMoving = false;
	public float moveSpeed = 1f;
	public Vector3 targetDirection;
	private bool lifeTimeHitPlayed = false;

	private static int beamFollowFrames = 2;
	public bool beamAlwaysFollows = false;
	public bool forceStopBeamFollow = false;
	private int currentBeamFollowFrames = -1;
	public bool reachedStopTarget = false;
	public bool effectOnTimeOut = true;

	private float carryOwner_curLerpSpeed = 20;
	private float carryOwner_initLerpSpeed = 20;
	public TrailRenderer[] trails;
	public bool isAutoAimed = false;
	public bool isLaunched = false;
	public bool ownerIdleOnDisable = true;
	private Vector3 ownerLaunchPos;

	/// <summary>
	/// Each call uses up one level, waits pelletDelay and chains the next call before spawning, so
	/// volleys come pelletDelay apart. With pelletLevel 3 and pellets 4, three volleys of 4 come at
	/// d, 2d and 3d.
	/// </summary>
	public IEnumerator InitPellets(SkillProjectile oriSP) {
		if (pelletLevel <= 0 || pellets <= 0) {
			yield break;
		}
		pelletLevel--;
		yield return new WaitForSeconds(pelletDelay);
		if (pelletLevel > 0) {
			StartCoroutine(InitPellets(oriSP));
		}
		var prefabClone = gameObject;
		Quaternion oriRot = model.transform.localRotation;
		for (int i = 0; i < pellets; i++) {
			// The copy is taken from this live projectile, so its fields are overwritten below.
			// Setting pelletLevel to 0 keeps copies from starting volleys of their own.
			var pellet = PoolManager.GetObject(prefabClone, false).GetComponent<SkillProjectile>();
			pellet.transform.SetParent(GameManager.instance.projectileContainer);
			pellet.skillData = skillData;
			pellet.owner = owner;
			pellet.pelletOriSP = oriSP;
			pellet.pelletLevel = 0;
			pellet.powerMult = powerMult;
			pellet.transform.position = transform.position;
			// The spread limit grows with the index, so pellet 0 gets a limit of 0 and stays on
			// targetDirection while later pellets fan wider.
			pellet.spreadDir = CalcSpreadRotationShort(owner.currentHardPoint.position, targetDirection, skillData.spreadPerMult * i);
			pellet.Launch(targetDirection, false);
		}
	}

	/// <summary>
	/// Update calls Expire once this value counts down into (-1, 0].
	/// </summary>
	public void TimeOut(float time) {
		currentLifeTime = time;
	}

	protected override void Awake() {
		base.Awake();
		isMelee = false;
	}

	protected override void Start() {
		base.Start();
	}

	protected override void Update() {
		base.Update();
        if (isLaunched) {
            if (!forceStopBeamFollow && skillData.isInstant && abType != AttackBoxType.Bomb) {
                // && binds tighter than ||, so beamAlwaysFollows alone keeps the beam following.
                // Otherwise it follows for beamFollowFrames frames after launch while both
                // lifetimes remain. Frames spent knocked down, changing height or dashing are not
                // counted.
                if (currentBeamFollowFrames > 0 && currentLifeTime > 0 && currentAttackLifeTime > 0 || beamAlwaysFollows) {
                    if (!owner.isKnockdown && !owner.isChangingHeight && !owner.isDashing) {
                        if (currentBeamFollowFrames > 0) {
                            currentBeamFollowFrames--;
                        }
                        // Only x and y follow the hard point; z stays as launched.
                        transform.position = new Vector3(owner.currentHardPoint.position.x, owner.currentHardPoint.position.y, transform.position.z);
                        DrawLines();
                    }
                }
            }
            timeSinceLaunch += Time.deltaTime;
        }
		if (curMoveDelay > 0) {
			curMoveDelay -= Time.deltaTime;
		}
		if (currentGrowTime > 0)
		{
			currentGrowTime -= Time.deltaTime;
			transform.localScale = targetGrowSize * (growTime - currentGrowTime) / growTime;
		}
		else if (currentGrowTime > -1)
		{
			currentGrowTime = -1;
			transform.localScale = targetGrowSize;
		}
		if (currentLifeTime > 0)
		{
			currentLifeTime -= Time.deltaTime;
		}

		// A zero bombTarget means "no bomb". The drop delay counts to zero, then one frame
		// switches to dropping, shows effects and fires straight down unless the shot is from the
		// ground.
		if (bombTarget != new Vector3()) {
			if (currentBombDropDelay > 0) {
				currentBombDropDelay -= Time.deltaTime;
			} else if (currentBombDropDelay > -1) {
				currentBombDropDelay = -1;
				isDroppingBomb = true;
				if (effectContainer != null) {
					effectContainer.SetActive(true);
				}
				if (!isFromGround) {
					Launch(Vector3.down, false);
				}
			}
		}

		// Above the map top (mapHeight/2 + 2), a shot without a bomb target is deactivated. A shot
		// with a bomb target instead jumps to the target x, stops and starts the drop delay. The
		// -1 and isDroppingBomb checks let that happen only once.
		if (!skillData.isHorizontalBomb && transform.position.y > GameManager.mapHeight / 2 + 2) {
			if (bombTarget == new Vector3()) {
				gameObject.SetActive(false);
			} else if (currentBombDropDelay == -1 && !isDroppingBomb) {
				transform.position = new Vector3(bombTarget.x, transform.position.y, transform.position.z);
				currentBombDropDelay = bombDropDelay;
				if (owner.objBombTarget != null && !skillData.hideIndicator) {
					owner.objBombTarget.PlayAnimDropDelay(bombDropDelay);
				}
				isMoving = false;
				owner.currentBomb = this;
			}
		} else {
			// Ground bombs skip the rise and start the drop delay on their first frame below the
			// top.
			if (isFromGround && !isDroppingBomb) {
				currentBombDropDelay = bombDropDelay;
				isDroppingBomb = true;
				if (owner.objBombTarget != null && bombDropDelay > 0 && skillData.castTime <= 0) {
					owner.objBombTarget.PlayAnimDropDelay(bombDropDelay);
				}
			}
		}

		if (isStopOnImpact && isHitAlready) {
			isMoving = false;
		}

		// -1 means no lifetime is running. lifeTimeHitPlayed stops Expire firing twice before
		// OnDisable resets it, and the return skips movement on the expiring frame.
		if (currentLifeTime <= 0 && currentLifeTime > -1 && !lifeTimeHitPlayed) {
			lifeTimeHitPlayed = true;
			Expire();
			return;
		}
		if (isMoving && curMoveDelay <= 0) {
			Vector3 curveForce = new Vector3();
			// Here targetDirection is a destination point, not a direction. Lerp covers
			// Time.deltaTime * moveSpeed of the remaining gap per frame (5 * 0.02 = 10%), so the
			// shot eases in and stops within 0.01.
			if (skillData.stopOnTarget && !reachedStopTarget) {
				transform.position = Vector3.Lerp(transform.position, targetDirection, Time.deltaTime * moveSpeed);
				if ((transform.position - targetDirection).magnitude < 0.01f) {
					isMoving = false;
					reachedStopTarget = true;
				}
			} else {
				if (model != null) {
					// Homing turns the model toward the centre of the enemy's hit box by at most
					// curveAmount degrees per second, then takes its new forward as the direction.
					if (isHolming) {
						if (inner != null && innerRotSpeed > 0) {
							inner.Rotate(model.transform.forward, Time.deltaTime * 360f * innerRotSpeed);
						}
						Quaternion toRot = Quaternion.LookRotation(owner.bcEnemy.transform.position + (Vector3)owner.bcEnemy.hitBox.offset - transform.position, Vector3.forward);
						model.transform.rotation = Quaternion.RotateTowards(model.transform.rotation, toRot, curveAmount * Time.deltaTime);
						targetDirection = model.transform.forward;
					} else if (!isTeleport) {
						model.transform.rotation = Quaternion.LookRotation(targetDirection);
					}
					// Movement follows the model's forward. An owner animator sped above 1 speeds
					// the shot up, but a slower animator never slows it.
					transform.position += (model.transform.forward + curveForce) * Time.deltaTime * moveSpeed * (owner.animator.speed > 1 ? owner.animator.speed : 1);
				}
			}
		}

		// A currentLifeTime of -1 also passes the <= 1 test, so a shot with no lifetime is given
		// 0.1s too. The flag is cleared so only one shot consumes it.
		if (skillData.fireFinishingTime > 0 && owner.isBreakingFireFinishingTime && currentLifeTime <= 1) {
			TimeOut(0.1f);
			owner.isBreakingFireFinishingTime = false;
		}

		if (skillData.carryOwner && isLaunched && curMoveDelay <= 0) {
			// Clamps the carrier inside the map width minus carryOwner_safeOffset, so the owner
			// placed from it stays in bounds.
			if (transform.position.x > GameManager.mapWidth / 2 - carryOwner_safeOffset) {
				transform.position = new Vector3(GameManager.mapWidth / 2 - carryOwner_safeOffset, transform.position.y, transform.position.z);
			} else if (transform.position.x < -GameManager.mapWidth / 2 + carryOwner_safeOffset) {
				transform.position = new Vector3(-GameManager.mapWidth / 2 + carryOwner_safeOffset, transform.position.y, transform.position.z);
			}
			Vector3 inPos = owner.GetTeleportPos(transform.position, ownerLaunchPos, skillData);
			var dist = (inPos - owner.transform.position).magnitude;
			// Within 0.2 units the owner snaps into place. Otherwise the lerp speed rises by 250
			// per second from carryOwner_initLerpSpeed, e.g. 20 -> 45 after 0.1s, so the catch-up
			// speeds up the longer it lags.
			if (dist < 0.2f) {
				owner.transform.position = inPos;
			} else {
				carryOwner_curLerpSpeed += Time.deltaTime * 250;
				owner.transform.position = Vector3.Lerp(owner.transform.position, inPos, Time.deltaTime * carryOwner_curLerpSpeed);
			}
			if (timeSinceLaunch > 0.2f && owner.effectCarried != null && !owner.effectCarried.isPlaying) {
				owner.effectCarried.Play(true);
			}
			owner.targetDashPos = owner.transform.position;
			// update carrier's modelContainer rotation (rotate towards the target's relative position)
			if (carryOwner_rotate) {
				// Adds a 90 degree yaw, negated when the owner faces left (negative x scale), so
				// the owner's model lines up with the carrier's travel.
				var rot = model.transform.rotation * Quaternion.Euler(0, owner.transform.localScale.x < 0 ? -90 : 90, 0);
				owner.modelContainer.rotation = Quaternion.Lerp(owner.modelContainer.rotation, rot, Time.deltaTime * 15);
			}
		}
	}

	// Determines what should happen when the lifetime of the projectile ended
	public void Expire() {
		// Only non-instant shots may show a hit effect with no target on timeout; instant shots
		// just fade.
		if (skillData != null && !skillData.isInstant) {
			if (effectOnTimeOut) {
				ShowHitEffect(null);
			}
			FadeOut(-1);
		} else {
			FadeOut(-1);
		}
	}

	public override void FadeOut(float forcedTime = -1) {
		// Clearing the lifetime here keeps Update from expiring a shot that is already fading, and
		// the owner's second-beam slot is released if it holds this shot.
		currentLifeTime = -1;
        if (owner.current2ndBeam == this) {
            owner.current2ndBeam = null;
        }
		base.FadeOut(forcedTime);
	}

	public void ShowEffectFly(bool isShown) {
		if (effectFly != null) {
			for (int i = 0; i < effectFly.Length; i++) {
				if (isShown) {
					effectFly[i].Play(true);
				} else {
					effectFly[i].Stop(true);
				}
			}
		}
	}

	public virtual void Launch(Vector3 direction, bool showMuzzle = true) {
        timeSinceLaunch = 0;
		oriLaunchPos = transform.position;
		// The move delay holds back both movement and owner carrying in Update.
		curMoveDelay = moveDelay;
		// Only the first projectile of a pellet burst has pelletLevel set; its pellets launch
		// with level 0, so they start no volleys of their own.
		if (pelletLevel > 0) {
			StartCoroutine(InitPellets(this));
		}
        isLaunched = true;
        // GetTeleportPos uses this start position for as long as the carry lasts.
        ownerLaunchPos = owner.transform.position;
		if (skillData.isInstant && abType != AttackBoxType.Bomb) {
			// Arms the short follow window used at the top of Update.
			currentBeamFollowFrames = beamFollowFrames;
			forceStopBeamFollow = false;
		}
		// A packed spread angle overrides the given direction: the model's rotation is rebuilt
		// from it and its forward becomes the direction.
		if (spreadDir != 0) {
			model.transform.rotation = CalcSpreadRotation(spreadDir, owner.transform.localScale.x);
			direction = model.transform.forward;
		}
		// Zeroing z keeps the direction in the 2D play plane.
		direction.z = 0;
		targetDirection = direction;
		// A teleport treats the direction as a position and jumps there; carrying skills first
		// snap y to the closest allowed height.
		if (isTeleport) {
			if (skillData.carryOwner) {
				targetDirection.y = ConfigManager.GetClosestHeight(targetDirection.y);
			}
			transform.position = targetDirection;
			if (model != null) {
				model.transform.localScale = new Vector3(owner.bcEnemy.transform.localScale.x, 1, 1);
			}
			owner.currentBomb = this;
		} else if (spreadDir == 0 && alignModelRotation && model != null) {
			model.transform.rotation = Quaternion.LookRotation(targetDirection);
		}

		if (skillData.carryOwner) {
			carryOwner_curLerpSpeed = carryOwner_initLerpSpeed;
		}

		if (isFromGround) {
            transform.position = new Vector3(transform.position.x, ConfigManager.groundY, transform.position.z);
        }

		if (beamLine != null) {
			if (beamLine.impact != null) {
				beamLine.impact.gameObject.SetActive(false);
			}
			// A thin cast (0.1 wide, rayHeight * powerMult tall) along the model's forward finds
			// what stops the beam. The owner's own attack boxes, attack boxes with powerMult at or
			// below this shot's when isDestroyedOnHitBigger is set, and the owner's walls (or any
			// wall with ignoreWalls) are skipped. The nearest remaining hit sets the end, else the
			// beam runs beamMaxLength.
			RaycastHit2D[] allHits = Physics2D.BoxCastAll(transform.position, new Vector2(0.1f, skillData.rayHeight * powerMult), 0f, model.transform.forward, beamMaxLength, beamBlockLayers);
			if (allHits != null) {
				float minDistance = -1;
				Transform minHitTransform = null;
				Vector2 minHitPoint = new Vector2();
				foreach (RaycastHit2D rH in allHits) {
					var ab = rH.collider.GetComponent<AttackBox>();
					if (ab != null && (ab.owner == owner || (ab.powerMult <= powerMult && isDestroyedOnHitBigger))) {
						continue;
					}
					if (rH.collider.gameObject.layer == LayerMask.NameToLayer("Wall")) {
						var wall = rH.collider.GetComponent<Wall>();
						if (ignoreWalls || wall != null && wall.ab != null && wall.ab.owner == owner) {
							continue;
						}
					}
					var distance = Vector2.Distance(rH.point, transform.position);
					if (minDistance < 0 || distance < minDistance) {
						minDistance = distance;
						minHitTransform = rH.collider.transform;
						minHitPoint = rH.point;
					}
				}
				if (minHitTransform != null) {
					beamLine.endPos = transform.position + targetDirection * Vector2.Distance(minHitPoint, beamLine.transform.position);
				} else {
					beamLine.endPos = transform.position + targetDirection * beamMaxLength;
				}
				beamLine.widthMult = powerMult;
				beamLine.maxMult = maxPowerMult;
				beamLine.UpdateBeam();
			}
		}

		// The base delay is 0, so launch is immediate unless an override returns more. Lifetime
		// and movement then start only when ActualLaunch runs.
		var launchDelay = GetLaunchDelay(direction);
		if (launchDelay > 0) {
			StartCoroutine(DelayLaunch(launchDelay, direction, showMuzzle));
		} else {
			ActualLaunch(direction, showMuzzle);
		}

		// These carry flags hold until OnDisable clears them.
		if (skillData.carryOwner) {
			owner.StopAllMovements();
			owner.isCarried = true;
			owner.carrier = this;
		}
	}

	public virtual float GetLaunchDelay(Vector3 direction) {

		return 0;
	}

	IEnumerator DelayLaunch(float delay, Vector3 direction, bool showMuzzle = true) {
		yield return new WaitForSeconds(delay);
		ActualLaunch(direction, showMuzzle);
	}

	/// <summary>
	/// The teleport target indicator is hidden once the attack really starts.
	/// </summary>
	public override void ActualAttack() {
		base.ActualAttack();
		if (skillData.isTeleport && owner.teleportProjTarget.activeSelf) {
			owner.teleportProjTarget.SetActive(false);
		}
	}

	public void ActualLaunch(Vector3 direction, bool showMuzzle = true) {
		if (model != null) {
			model.SetActive(true);
		}

		// Clearing trails keeps a reused object from drawing a streak from where it last was.
		if (trails != null) {
			for (int i = 0; i < trails.Length; i++) {
				trails[i].Clear();
			}
		}

		// show effect flies
		ShowEffectFly(true);

		// change the built-in muzzle lifetime if it's the case.
		if (builtinMuzzle != null && muzzleLifeTime > 0) {
			// Scales the muzzle particle lifetime with powerMult.
			builtinMuzzle.startLifetime = muzzleLifeTime * powerMult;
		}
		Attack(showMuzzle);
		if (lifeTime > 0) {
			currentLifeTime = lifeTime;
		}
		isMoving = true;

		if (goMuzzle != null && isMuzzleRotSynced && model != null) {
			goMuzzle.transform.rotation = model.transform.rotation;
		}
		if (beamLine != null && beamLine.impact != null) {
			beamLine.impact.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Packs an angle in steps of 1/50 degree, e.g. 37.3 -&gt; 1865 -&gt; 37.3. Euler angles up to
	/// 360 become at most 18000, within short range.
	/// </summary>
	public static short FloatToShort(float f) {
		return (short)Mathf.RoundToInt(f * 50);
	}

	public static float ShortToFloat(short s) {
		return ((float)s) / 50;
	}

	public static short CalcSpreadRotationShort(Vector3 position, Vector3 targetDirection, float spread, bool isRandom = true) {
		// The offset distance is random in [0, spread] unless isRandom is false. Random.Range(0,
		// 2) picks side 0 or 1, and only the look rotation's pitch (euler x) is packed.
		var points = Utils.CalcPerpendicularPoints2D(position, position + targetDirection, (isRandom) ? Random.Range(0f, spread) : spread);
		return FloatToShort(Quaternion.LookRotation((Vector2)targetDirection + points[Random.Range(0, 2)] - (Vector2)position).eulerAngles.x);
	}

	public Quaternion CalcSpreadRotation(short rot, float scaleX) {
		// Yaw 90 faces left (negative scaleX) and 270 faces right; the pitch carries the spread.
		return Quaternion.Euler(ShortToFloat(rot), scaleX < 0 ? 90 : 270, 0);
	}

	protected override void OnTriggerEnter2D(Collider2D col) {
		base.OnTriggerEnter2D(col);
	}

	void OnDestroy() {
	}

	protected override void OnEnable() {
		base.OnEnable();
		// The bomb and stop-on-target state is reset, and effects and lines are hidden until
		// launch shows them. The owner may not be set yet on an enable, hence the null check.
		currentBombDropDelay = -1;
		isDroppingBomb = false;
		reachedStopTarget = false;
		ShowEffectFly(false);
		if (lines != null) {
			for (int i = 0; i < lines.Length; i++) {
				lines[i].gameObject.SetActive(false);
			}
		}
		if (effectContainer != null) {
			effectContainer.SetActive(false);
		}
        if (owner != null) {
		    owner.aliveProjectiles.Add(this);
        }
	}

	protected override void OnDisable() {
		base.OnDisable();
		var rgd = GetComponent<Rigidbody2D>();
		if (rgd != null) {
			// Zeroing the rigidbody's motion stops a reused object from moving off with old
			// velocity.
			rgd.velocity = Vector3.zero;
			rgd.angularVelocity = 0;
		}
		currentLifeTime = -1;
		lifeTimeHitPlayed = false;
		if (this is SkillBomb) {
			owner.currentBomb = null;
		}
		if (owner.myProjectiles.Contains(this)) {
			owner.myProjectiles.Remove(this);
		}
		if (skillData.type == "bomb" && owner.objBombTarget != null) {
			owner.objBombTarget.Hide();
		}

		// Releasing a carry hands control back to the owner. Unless knocked down, the owner either
		// snaps into a melee heavy attack (carryOwner_autoMelee with something hit) or snaps to
		// the closest height, with idling before and after when ownerIdleOnDisable is set.
		if (skillData.carryOwner) {
			owner.isCarried = false;
			if (owner.effectCarried != null) {
				owner.effectCarried.Stop(true);
			}
			owner.carrier = null;
			owner.hitBox.enabled = true;
			// return control to owner
			if (!owner.isKnockdown) {
				if (ownerIdleOnDisable) {
					owner.StopAllActions(false);
				}
				if (carryOwner_autoMelee && bcHit != null) {
					owner.SnapMeleeToEnemy(true, false);
					owner.UseHeavyAttack(true);
				} else {
					owner.SnapToClosestHeight(true);
				}
				if (ownerIdleOnDisable) {
					owner.SetIdle();
				}

				if (carryOwner_rotate) {
					owner.ResetModelRotation();
				}
			}
		}

        if (owner != null) {
		    owner.aliveProjectiles.Remove(this);
        }
	}

	public override void CastRay() {
		base.CastRay();
		Vector3 castDirection = targetDirection;
		if (isFromGround) {
			castDirection = Vector3.up;
		}
		// A square cast 30 units along the direction, or straight up for ground shots. Hits are
		// processed in array order until one blocks: an enemy-team character, another owner's wall
		// (unless ignoreWalls) or an enemy shield. The blocking hit is still processed, since the
		// check runs at the top of the next pass.
		RaycastHit2D[] allHits = Physics2D.BoxCastAll(transform.position, new Vector2(skillData.rayHeight * powerMult, skillData.rayHeight * powerMult), 0f, castDirection, 30);
		if (allHits != null) {
			int hitAmount = 0;
			for (int i = 0; i < allHits.Length; i++) {
				if (hitAmount > 0) {
					break;
				}
				BasePet bp = null;
				BaseCharacter bc = null;

				bc = allHits[i].collider.GetComponent<BaseCharacter>();
				bp = allHits[i].collider.GetComponent<BasePet>();

				if (!ignoreWalls) {
					Wall wall = null;
					if (allHits[i].collider.gameObject.layer == LayerMask.NameToLayer("Wall")) {
						wall = allHits[i].collider.GetComponent<Wall>();
						if (wall != null && wall.ab != null && wall.ab.owner != owner) {
							hitAmount++;
						}
					}
				}
				if (bc != null && bc.teamId != owner.teamId) {
					hitAmount++;
				}
				// Puts the contact on the beam's own line at the hit's distance, rather than at
				// the collider's surface point.
				Vector3 laserPos = transform.position + castDirection * Vector2.Distance(transform.position, allHits[i].point);
				ProcessCollision(allHits[i].collider, laserPos);

				var ab = allHits[i].collider.GetComponent<AttackBox>();
				if (ab != null && ab.owner != owner && ab.abType == AttackBoxType.Shield) {
					// allow beams to pierce through shield if this skill can piece on ground
					if (!skillData.canPierceOnGround || ab.owner.heightLevel != 0) {
						// and if this skill can pierce through a shield
						if (!skillData.canBeamPierceShield) {
							hitAmount++;
						}
					}
				}
			}
		}
	}

	public override void ShowHitEffect(BaseCharacter bc, Vector3 hitPos = new Vector3(), bool isCrit = false, float flyMult = 1, BasePet bp = null) {
		base.ShowHitEffect(bc, hitPos, isCrit, flyMult, bp);
		// Any bomb hit also hides the owner's drop indicator.
		if (skillData != null && skillData.type == "bomb" && owner.objBombTarget != null) {
			owner.objBombTarget.Hide();
		}
	}

	public void DrawLines() {
		if (lines != null) {
			for (int q = 0; q < lines.Length; q++) {
				// Enables the first line groups up to powerMult, e.g. 2.5 -> groups 0, 1 and 2.
				// Each line runs from its local origin to currentHitPos, and the texture fps is
				// maxLineFps / powerMult (80 / 2 = 40).
				if (q < powerMult) {
					LineRenderer[] lineRendererss = lines[q].GetComponentsInChildren<LineRenderer>();
					for (int i = 0; i < lineRendererss.Length; i++) {
						lineRendererss[i].SetPosition(0, Vector3.zero);
						lineRendererss[i].SetPosition(1, lineRendererss[i].transform.parent.InverseTransformPoint(currentHitPos));
						lineRendererss[i].GetComponent<UVTextureAnimator>().Fps = maxLineFps / powerMult;
	                    lineRendererss[i].gameObject.SetActive(true);
					}
				}
			}
		}
	}

	public override void ProcessCollision(Collider2D col, Vector3 hitPos = new Vector3()) {
		base.ProcessCollision(col, hitPos);

		DrawLines();
	}

    public override void OnHitEnemy() {
        base.OnHitEnemy();
        // Pellet hits are counted on the burst's first projectile. Once they reach
        // pelletsToKnockdown, the owner's enemy has a knockdown queued with the burst's fly
        // multiplier.
        if (pelletOriSP != null && pelletOriSP.skillData.pelletsToKnockdown > 0) {
            pelletOriSP.pelletHits++;
            if (pelletOriSP.pelletHits >= pelletOriSP.skillData.pelletsToKnockdown) {
                owner.bcEnemy.knockdownQueued = true;
                owner.bcEnemy.knockdownQueuedFlyMult = pelletOriSP.skillData.pelletKnockdownFlyMult;
            }
        }
    }
}
