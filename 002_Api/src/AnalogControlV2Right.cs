using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The right-hand buttons of the analog scheme, wired to OnButtonDown/OnButtonUp with the ids
/// below (also the indices of twnAlpha_Highlights_g; 2 is the heavy highlight on the melee
/// button). Melee strikes on release, or turns into the heavy attack when held heavyHoldTime;
/// skills charge while held and fire on release; the shield is up while held; ultimate acts on press.
/// Cooldown slots (SetCooldown): 0 bomb, 1 break, 2 throw, 3 kame, 4 shield.
/// </summary>
public class AnalogControlV2Right : MonoBehaviour
{
	public const int MELEE = 0, BOMB = 1, HEAVY = 2, SCATTER = 3, BEAM = 4, ULTI = 5, SHIELD = 6;

	public GameObject btnDashMelee;
	public GameObject btnScatter;
	public GameObject btnBeam;
	public GameObject btnBomb;
	public GameObject btnShield;
	public GameObject btnUlti;
	public TweenAlpha[] twnAlpha_Highlights_g;
	public Image[] imgCooldowns;
	public Text[] txtCooldowns;
	public float heavyHoldTime = 0.35f;

	public int buttonDown = -1;
	public int ultiButtonIndex = -1;

	private float _buttonGap;
	private Vector3[] oriButtonPos;
	private float buttonDownTime;
	private bool usedHeavy;

	private GameObject[] buttons
	{
		get { return new GameObject[] { btnDashMelee, btnScatter, btnBeam, btnBomb, btnShield, btnUlti }; }
	}

	/// <summary>
	/// Extra space (canvas units) pushing each button out from the cluster's centre; 0 keeps the
	/// layout.
	/// </summary>
	public float buttonGap
	{
		get { return _buttonGap; }
		set {
			_buttonGap = value;
			var btns = buttons;
			if (oriButtonPos == null) {
				oriButtonPos = new Vector3[btns.Length];
				for (int i = 0; i < btns.Length; i++) {
					oriButtonPos[i] = btns[i].transform.localPosition;
				}
			}
			for (int i = 0; i < btns.Length; i++) {
				btns[i].transform.localPosition = oriButtonPos[i] + oriButtonPos[i].normalized * _buttonGap;
			}
		}
	}

	static int SlotOf(int id)
	{
		switch (id) {
			case SCATTER: return 0;
			case BEAM: return 1;
			case BOMB: return 2;
		}
		return -1;
	}

	public void OnButtonDown(int id)
	{
		CharController ctrl = GameManager.instance.charCtrl;
		buttonDown = id;
		buttonDownTime = Time.unscaledTime;
		usedHeavy = false;
		ctrl.isAutoTrack = true;
		switch (id) {
			case SHIELD:
				ctrl.Shield();
				break;
			case ULTI:
				ctrl.Ultimate();
				break;
			default:
				if (SlotOf(id) >= 0) {
					ctrl.StartSkill(SlotOf(id));
				}
				break;
		}
	}

	public void OnButtonUp(int id)
	{
		if (buttonDown != id) {
			return;
		}
		buttonDown = -1;
		CharController ctrl = GameManager.instance.charCtrl;
		if (id == MELEE && !usedHeavy) {
			ctrl.Melee();
		} else if (SlotOf(id) >= 0) {
			ctrl.ReleaseSkill();
		} else if (id == SHIELD && ctrl.targetBC.isUsingMiniShield) {
			ctrl.targetBC.StopUsingMiniShield();
		}
		ctrl.isAutoTrack = false;
	}

	void Update()
	{
		if (buttonDown == MELEE && !usedHeavy && Time.unscaledTime - buttonDownTime >= heavyHoldTime) {
			usedHeavy = true;
			GameManager.instance.charCtrl.Heavy();
		}
		BaseCharacter bc = GameManager.instance.charCtrl.targetBC;
		if (bc != null) {
			ultiButtonIndex = FindSpecialButton(bc);
			bool ultiReady = bc.isTransUnlocked && !bc.isOnTrans && bc.ultiCharge >= 1f;
			if (btnUlti.activeSelf != ultiReady) {
				ShowButtonUlti(ultiReady);
			}
		}
	}

	public void FlashButtonG(int index, bool isOn = true)
	{
		TweenAlpha twn = twnAlpha_Highlights_g[index];
		twn.gameObject.SetActive(isOn);
		if (isOn) {
			twn.PlayFromStart();
		}
	}

	public void SetCooldown(int index, float fillAmount, int seconds)
	{
		imgCooldowns[index].fillAmount = fillAmount;
		txtCooldowns[index].text = fillAmount > 0f && seconds > 0 ? seconds.ToString() : string.Empty;
	}

	public void ShowButtonUlti(bool isShown)
	{
		btnUlti.SetActive(isShown);
	}

	/// <summary>
	/// The button of the fighter's special ability: the first slot whose skill changes in the true
	/// form, -1 when none does.
	/// </summary>
	static int FindSpecialButton(BaseCharacter bc)
	{
		if (bc.transSkillSlots != null) {
			int[] slotButtons = { SCATTER, BEAM, BOMB };
			for (int i = 0; i < slotButtons.Length && i < bc.transSkillSlots.Length; i++) {
				if (bc.transSkillSlots[i]) {
					return slotButtons[i];
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Clears presses, flashes and cooldowns.
	/// </summary>
	public void ResetAll()
	{
		buttonDown = -1;
		for (int i = 0; i < twnAlpha_Highlights_g.Length; i++) {
			twnAlpha_Highlights_g[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < imgCooldowns.Length; i++) {
			SetCooldown(i, 0f, 0);
		}
		ShowButtonUlti(false);
	}
}
