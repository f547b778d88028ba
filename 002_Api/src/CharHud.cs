using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One fighter's HUD: health, mana and ultimate bars, debuff bar, true-form title, cooldown
/// icons and round marks. BaseCharacter writes most of it; the trailing bars (progHPFade,
/// progMPFade) show the last loss and slide down to the new value after fadeDelay.
/// </summary>
public class CharHud : MonoBehaviour
{
	public BaseCharacter owner;
	public Image imgAvatar;
	public GameObject[] scoreMarksBG;
	public GameObject[] scoreMarks;

	public ProgressBar progHP;
	public ProgressBar progMP;
	public ProgressBar progHPFade;
	public ProgressBar progMPFade;
	public ProgressBar progUltimate;
	public ProgressBar progDebuff;
	public Image effectUltiReady;
	public Image imgShieldCD;
	public Image imgShieldCD1;
	public Image imgDashCD;
	public Image imgDashCD1;

	public Text txtHP;
	public Text txtDebuff;
	public Text txtTitle;
	public Outline ol_title;
	public CanvasGroup cg_title;

	public TweenAlpha twnAlpha_title;
	public TweenAlpha twnAlpha_manaWarning;
	public TweenAlpha twnAlpha_manaWarningT;
	public TweenAlpha twnAlpha_debuff;

	public float fadeDelay = 0.4f;
	public float fadeSpeed = 3f;

	private float targetHPFade = 1f;
	private float targetMPFade = 1f;
	private float currentHPFadeDelay = -1f;
	private float currentMPFadeDelay = -1f;

	public void FadeHP(float value)
	{
		targetHPFade = value;
		currentHPFadeDelay = fadeDelay;
	}

	public void FadeMP(float value)
	{
		targetMPFade = value;
		currentMPFadeDelay = fadeDelay;
	}

	/// <summary>
	/// Redraws every bar from the owner at once, with no trailing fade.
	/// </summary>
	public void Sync()
	{
		float hp = owner.health / owner.maxHealth;
		float mp = owner.mana / owner.maxMana;
		progHP.progress = hp;
		txtHP.text = owner.isDead ? string.Empty : Mathf.FloorToInt(owner.health).ToString();
		progMP.progress = mp;
		targetHPFade = hp;
		targetMPFade = mp;
		progHPFade.progress = hp;
		progMPFade.progress = mp;
		currentHPFadeDelay = -1f;
		currentMPFadeDelay = -1f;
		if (!owner.isOnTrans) {
			progUltimate.progress = Mathf.Clamp01(owner.ultiCharge);
			effectUltiReady.fillAmount = progUltimate.progress;
			effectUltiReady.gameObject.SetActive(owner.ultiCharge >= 1f);
		}
	}

	/// <summary>
	/// Back to a fresh round: full trailing bars, empty ultimate and debuff, no title, cooldown
	/// icons ready.
	/// </summary>
	public void ResetAll()
	{
		targetHPFade = 1f;
		targetMPFade = 1f;
		currentHPFadeDelay = -1f;
		currentMPFadeDelay = -1f;
		progHPFade.progress = 1f;
		progMPFade.progress = 1f;
		progUltimate.progress = 0f;
		effectUltiReady.fillAmount = 0f;
		effectUltiReady.gameObject.SetActive(false);
		progDebuff.progress = 0f;
		txtDebuff.text = string.Empty;
		cg_title.alpha = 0f;
		txtTitle.text = string.Empty;
		imgShieldCD1.fillAmount = 0f;
		imgDashCD1.fillAmount = 0f;
		imgShieldCD.SetAlpha(1f);
		imgDashCD.SetAlpha(1f);
	}

	void Update()
	{
		if (currentHPFadeDelay > 0f) {
			currentHPFadeDelay -= Time.deltaTime;
		} else if (progHPFade.progress != targetHPFade) {
			progHPFade.progress = Mathf.MoveTowards(progHPFade.progress, targetHPFade, fadeSpeed * Time.deltaTime);
		}
		if (currentMPFadeDelay > 0f) {
			currentMPFadeDelay -= Time.deltaTime;
		} else if (progMPFade.progress != targetMPFade) {
			progMPFade.progress = Mathf.MoveTowards(progMPFade.progress, targetMPFade, fadeSpeed * Time.deltaTime);
		}
		// While transformed BaseCharacter drains the bar itself.
		if (owner != null && !owner.isOnTrans) {
			float charge = Mathf.Clamp01(owner.ultiCharge);
			if (progUltimate.progress != charge) {
				progUltimate.progress = charge;
				effectUltiReady.fillAmount = charge;
			}
			if (effectUltiReady.gameObject.activeSelf != (charge >= 1f)) {
				effectUltiReady.gameObject.SetActive(charge >= 1f);
			}
		}
	}
}
