using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The player's controls over targetBC. Two schemes, chosen by isAnalog:
/// - analog: the left stick (AnalogControl) dashes along x by the drag's share of the dash
///   range and changes height on an up/down flick; the right buttons (AnalogControlV2Right)
///   hold melee (heavy when held on), skills 0-2 (charge while held, fire on release), shield
///   and the ultimate.
/// - tap: a tap on the enemy melees (or fires the selected skill when moving is locked), a tap
///   elsewhere dashes there and to the nearest height, a hold charges the selected skill aimed
///   at the finger and fires on release, a fast horizontal swipe is the heavy attack.
/// Nothing is done while disabled or isBlocked. The can* flags of the fighter gate each action.
/// </summary>
public class CharController : MonoBehaviour
{
	public static float minAnalogDashRange = 1f;

	public BaseCharacter targetBC;
	public AnalogControl actrlLeft;
	public AnalogControlV2Right actrlRightV2;
	public GameObject analogContainer;
	public GameObject[] skillLocks;

	public bool isBlocked;
	public bool canDragAim = true;
	public bool isAnalogOffBtnDown;
	public bool isAutoTrack;

	public float holdTime = 0.25f;
	public float swipeMinPixels = 120f;
	public float swipeMaxTime = 0.3f;

	private bool _isAnalog;
	private float pressTime;
	private Vector3 pressPos;
	private bool isChargingByHold;
	private int chargingSlot = -1;
	private int queuedMeleeHeight = -1;

	public bool isAnalog
	{
		get { return _isAnalog; }
		set {
			_isAnalog = value;
			analogContainer.SetActive(value);
			GameManager.instance.cg_skillSlots.alpha = value ? 0f : 1f;
			GameManager.instance.cg_skillSlots.blocksRaycasts = !value;
		}
	}

	/// <summary>
	/// The scheme chosen in the tutorial is kept in settings.isAnalog; analog until one is chosen.
	/// </summary>
	void Start()
	{
		var save = ConfigManager.DATA_GAMESAVE;
		isAnalog = !save.ContainsKey("settings") || !save["settings"].ContainsKey("isAnalog") || save["settings"]["isAnalog"].ToBool();
	}

	public void SetSkillUnlock(int index, bool isUnlocked)
	{
		skillLocks[index].SetActive(!isUnlocked);
	}

	private bool canAct
	{
		get { return enabled && !isBlocked && targetBC != null && !targetBC.isDead && GameManager.isGameStarted && !GameManager.instance.isPaused; }
	}

	void OnDisable()
	{
		isAnalogOffBtnDown = false;
		isChargingByHold = false;
		queuedMeleeHeight = -1;
		chargingSlot = -1;
	}

	void Update()
	{
		if (!canAct) {
			return;
		}
		if (!isAnalog) {
			UpdateTapControls();
		}
		if (chargingSlot >= 0 && targetBC.isChargingMedium && (isAutoTrack || !canDragAim)) {
			AimAt(targetBC.bcEnemy.transform.position);
		}
		// A melee asked for at another height waits until the height change is over.
		if (queuedMeleeHeight >= 0 && !targetBC.isChangingHeight) {
			if (targetBC.heightLevel == queuedMeleeHeight) {
				Melee();
			}
			queuedMeleeHeight = -1;
		}
	}

	void UpdateTapControls()
	{
		if (InputManager.GetMouseButtonDown(0)) {
			if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) {
				return;
			}
			isAnalogOffBtnDown = true;
			pressTime = Time.unscaledTime;
			pressPos = Input.mousePosition;
			isChargingByHold = false;
		}
		if (!isAnalogOffBtnDown) {
			return;
		}
		Vector3 worldPos = ScreenToWorld(Input.mousePosition);
		if (InputManager.GetMouseButtonUp(0)) {
			isAnalogOffBtnDown = false;
			Vector3 swipe = Input.mousePosition - pressPos;
			if (isChargingByHold) {
				isChargingByHold = false;
				ReleaseSkill();
			} else if (Mathf.Abs(swipe.x) >= swipeMinPixels && Mathf.Abs(swipe.x) > Mathf.Abs(swipe.y) && Time.unscaledTime - pressTime <= swipeMaxTime) {
				Heavy();
			} else if (IsOnEnemy(worldPos)) {
				if (targetBC.canMoveX) {
					Melee();
				} else {
					isAutoTrack = true;
					StartSkill(targetBC.SelectedSkillSlot);
					ReleaseSkill();
					isAutoTrack = false;
				}
			} else {
				MoveTo(worldPos);
			}
			return;
		}
		if (!isChargingByHold && Time.unscaledTime - pressTime >= holdTime && (Input.mousePosition - pressPos).magnitude < swipeMinPixels) {
			isChargingByHold = true;
			isAutoTrack = false;
			StartSkill(targetBC.SelectedSkillSlot);
		}
		if (isChargingByHold && canDragAim && targetBC.isChargingMedium) {
			AimAt(worldPos);
		}
	}

	Vector3 ScreenToWorld(Vector3 screenPos)
	{
		Vector3 p = CameraFollow.instance.cam.ScreenToWorldPoint(screenPos);
		p.z = 0f;
		return p;
	}

	bool IsOnEnemy(Vector3 worldPos)
	{
		Bounds b = targetBC.bcEnemy.clickBox.bounds;
		return b.Contains(new Vector3(worldPos.x, worldPos.y, b.center.z));
	}

	void AimAt(Vector3 pos)
	{
		if (targetBC.skillDataSmall != null) {
			targetBC.targetFirePos = pos;
		}
	}

	/// <summary>
	/// Tap scheme: dash to the tapped x, or change to the height nearest the tapped y.
	/// </summary>
	public void MoveTo(Vector3 worldPos)
	{
		if (!canAct) {
			return;
		}
		int level = 0;
		for (int i = 1; i < GameManager.heights.Length; i++) {
			if (Mathf.Abs(worldPos.y - GameManager.heights[i]) < Mathf.Abs(worldPos.y - GameManager.heights[level])) {
				level = i;
			}
		}
		if (level != targetBC.heightLevel) {
			targetBC.ToZone(level);
		} else if (targetBC.canMoveX) {
			DashToX(worldPos.x);
		}
	}

	/// <summary>
	/// Analog scheme: a dash along x by the drag's share (-1..1) of the dash range; never shorter
	/// than minAnalogDashRange.
	/// </summary>
	public void MoveBy(float amount)
	{
		if (!canAct || !targetBC.canMoveX || amount == 0f) {
			return;
		}
		float distance = Mathf.Lerp(ConfigManager.minDashRange, ConfigManager.maxDashRange, Mathf.Abs(amount));
		distance = Mathf.Max(distance, minAnalogDashRange);
		DashToX(targetBC.transform.position.x + Mathf.Sign(amount) * distance);
	}

	public void ChangeHeight(int direction)
	{
		if (!canAct) {
			return;
		}
		int level = Mathf.Clamp(targetBC.heightLevel + direction, 0, GameManager.heights.Length - 1);
		targetBC.ToZone(level);
	}

	/// <summary>
	/// DashTo keeps the dash inside the map, the tutorial's dashXOverride and clear of the enemy.
	/// </summary>
	void DashToX(float x)
	{
		Vector3 pos = targetBC.transform.position;
		if (Mathf.Abs(x - pos.x) < ConfigManager.minCharGap) {
			return;
		}
		targetBC.DashTo(new Vector3(x, pos.y, pos.z));
	}

	/// <summary>
	/// Melee: in reach it strikes at once; otherwise the fighter dashes next to the enemy with the
	/// strike queued, after first changing to the enemy's height.
	/// </summary>
	public void Melee()
	{
		if (!canAct) {
			return;
		}
		BaseCharacter enemy = targetBC.bcEnemy;
		if (enemy.heightLevel != targetBC.heightLevel) {
			if (targetBC.canMoveX) {
				queuedMeleeHeight = enemy.heightLevel;
				targetBC.ToZone(enemy.heightLevel);
			}
			return;
		}
		if (Mathf.Abs(enemy.transform.position.x - targetBC.transform.position.x) <= targetBC.meleeReach) {
			targetBC.Attack();
		} else if (targetBC.canMoveX) {
			// Like the heavy attack's charge, the approach ignores the dash limits that keep a
			// fighter clear of its enemy.
			targetBC.DashTo(targetBC.GetMeleeApproachPos(), true, false);
			targetBC.isAttackQueued = true;
		}
	}

	public void Heavy()
	{
		if (!canAct || !targetBC.canHeavy) {
			return;
		}
		targetBC.UseHeavyAttack(false);
		if (targetBC.isUsingHeavyAttack) {
			ReportSpecialAbility(-1);
			TutorialManager.OnFinishAction(TutorialAction.UseHeavy);
		}
	}

	public void Shield()
	{
		if (!canAct || !targetBC.canShield) {
			return;
		}
		targetBC.UseMiniShield();
		if (targetBC.isUsingMiniShield) {
			TutorialManager.OnFinishAction(TutorialAction.UseShield);
		}
	}

	public void Ultimate()
	{
		if (!canAct || targetBC.isOnTrans || !targetBC.isTransUnlocked || targetBC.ultiCharge < 1f) {
			return;
		}
		targetBC.DoTransformation();
	}

	/// <summary>
	/// Selects the slot and starts charging it. A busy fighter only queues the selection, and
	/// refuses the charge when the slot is locked, cooling down or short of mana.
	/// </summary>
	public void StartSkill(int slot)
	{
		if (!canAct) {
			return;
		}
		if (targetBC.SelectedSkillSlot != slot) {
			targetBC.SelectedSkillSlot = slot;
			if (targetBC.SelectedSkillSlot != slot) {
				return;
			}
		}
		chargingSlot = slot;
		AimAt(targetBC.bcEnemy.transform.position);
		targetBC.StartChargingMedium();
	}

	public void ReleaseSkill()
	{
		int slot = chargingSlot;
		chargingSlot = -1;
		if (slot < 0 || targetBC == null || !targetBC.isChargingMedium) {
			return;
		}
		bool isFull = targetBC.totalMedChargeMult >= targetBC.skillDataSmall.maxMult;
		targetBC.ReleaseMedium(isAutoTrack);
		ReportSpecialAbility(slot);
		switch (slot) {
			case 0:
				TutorialManager.OnFinishAction(isFull ? TutorialAction.FireSkill1Full : TutorialAction.FireSkill1Quick);
				break;
			case 1:
				if (!isFull) {
					TutorialManager.OnFinishAction(TutorialAction.FireSkill2Quick);
				}
				break;
			case 2:
				TutorialManager.OnFinishAction(isFull ? TutorialAction.FireSkill3Full : TutorialAction.FireSkill3Quick);
				break;
		}
	}

	/// <summary>
	/// While transformed, a skill from a transformed slot (or the heavy attack, slot -1) is the
	/// true form's special ability.
	/// </summary>
	void ReportSpecialAbility(int slot)
	{
		if (targetBC.isOnTrans && (slot < 0 || targetBC.transSkillSlots[slot])) {
			TutorialManager.OnFinishAction(TutorialAction.UseSpecialAbility);
		}
	}
}
