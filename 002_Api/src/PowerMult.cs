/*
 * Drives the power-multiplier gauge and keeps GameManager's targetLock in step with it. Show fades
 * the gauge in and loads the icon for the skill type. SetLevel either stretches a single bar for
 * "throw" or lights one of three stages for other types. Hide fades the gauge out and resets the
 * cached level and type. The next Show and SetLevel therefore always redraw.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerMult : MonoBehaviour {

	public Image imgL1BG;
    public Text txt;
    public Image imgIcon;

	public UITweener twnL1;
	public UITweener twnL2;
	public UITweener twnL3;
	public UITweener twnT1;
	public UITweener twnT2;
	public UITweener twnT3;
	public UITweener twnAll;

	public bool isShown;

	/// <summary>
	/// Width range of the first bar for "throw"; SetLevel scales the width between these values.
	/// </summary>
	float minL1 = 527f;
	float maxL1 = 726f;

	Image imgL1;
	Image imgL2;
	Image imgL3;
	Image imgT1;
	Image imgT2;
	Image imgT3;

	/// <summary>
	/// -1 means nothing is drawn yet, so the first SetLevel call never returns early.
	/// </summary>
	int currentLevel = -1;
	string currentSkillType;

	void Awake() {
		imgL1 = twnL1.gameObject.GetComponent<Image>();
		imgL2 = twnL2.gameObject.GetComponent<Image>();
		imgL3 = twnL3.gameObject.GetComponent<Image>();
		imgT1 = twnT1.gameObject.GetComponent<Image>();
		imgT2 = twnT2.gameObject.GetComponent<Image>();
		imgT3 = twnT3.gameObject.GetComponent<Image>();
	}

	void Start () {
	
	}
	
	void Update () {
	
	}

	public void Hide() {
		if (isShown) {
			isShown = false;
			twnAll.duration = 0.3f;
			twnAll.PlayReverse();
            currentSkillType = null;
			currentLevel = -1;
            GameManager.instance.targetLock.Hide();
        }
	}

	public void Show(string skillType) {
		if (!isShown) {
			isShown = true;
			twnAll.duration = 0.5f;
			twnAll.PlayFromStart();
			// The target lock starts at level zero, and a flag tells it whether the skill is a
			// throw.
			GameManager.instance.targetLock.SetLevel(0f, skillType == "throw");
		}
        // The icon is reloaded only when the skill type changes, even if the gauge is already
        // shown.
        if (currentSkillType != skillType) {
            currentSkillType = skillType;
            imgIcon.sprite = Resources.Load<Sprite>("Prefabs/GUI/SkillTypes/" + skillType);
            imgIcon.SetNativeSize();
        }
	}

	public void SetText(string str) {
		txt.text = str;
	}

	public void SetLevel(int level) {
		if (currentLevel == level) return;
		currentLevel = level;
		
		if (currentSkillType == "throw") {
			// A transparent background means the staged display was last shown. The first throw
			// level therefore lights only the first bar and text and hides stages 2 and 3.
			if (imgL1BG.color.a == 0f) {
				imgL1BG.SetAlpha(1f);
				
				twnL1.PlayFromStart();
				twnT1.PlayFromStart();
				
				imgL2.SetAlpha(0f);
				twnL2.enabled = false;
				imgL3.SetAlpha(0f);
				twnL3.enabled = false;
				
				imgT2.SetAlpha(0f);
				twnT2.enabled = false;
				imgT3.SetAlpha(0f);
				twnT3.enabled = false;
			}
			
			// The float cast avoids integer division. For example, with level 5 and maxMult 10 the
			// width is 527 + 199 × 0.5 = 626.5.
			float newSize = minL1 + (maxL1-minL1) * ((float)level / GameManager.instance.char0.skillDataSmall.maxMult);
			imgL1.rectTransform.sizeDelta = new Vector2(newSize, imgL1.rectTransform.sizeDelta.y);
			// Pads to two digits, so level 5 shows "x05" and level 12 shows "x12".
			SetText("x" + (level<10? "0":string.Empty) + level);
			GameManager.instance.targetLock.SetLevel((float)level / GameManager.instance.char0.skillDataSmall.maxMult, true);
		}
		else {
			// The ratio is tripled for staged skills, so with maxMult 3 a level of 1 passes 1.0 to
			// the target lock.
			GameManager.instance.targetLock.SetLevel((float)level / GameManager.instance.char0.skillDataSmall.maxMult * 3f, false);
			
			imgL1.rectTransform.sizeDelta = new Vector2(minL1, imgL1.rectTransform.sizeDelta.y);
			SetText(string.Empty);
			imgL1BG.SetAlpha(0f);
			
			// The L bars build up, so stage 2 keeps L1 and stage 3 keeps L1 and L2, while only the
			// T image of the current stage stays lit. Levels outside 1–3 change no stage.
			switch (level) {
			case 1:
				twnL1.PlayFromStart();
				twnT1.PlayFromStart();
				
				imgL2.SetAlpha(0f);
				twnL2.enabled = false;
				imgL3.SetAlpha(0f);
				twnL3.enabled = false;
				
				imgT2.SetAlpha(0f);
				twnT2.enabled = false;
				imgT3.SetAlpha(0f);
				twnT3.enabled = false;
				break;
			case 2:
				twnL2.PlayFromStart();
				twnT2.PlayFromStart();
				
				imgL3.SetAlpha(0f);
				twnL3.enabled = false;
				
				imgT1.SetAlpha(0f);
				twnT1.enabled = false;
				imgT3.SetAlpha(0f);
				twnT3.enabled = false;
				break;
			case 3:
				twnL3.PlayFromStart();
				twnT3.PlayFromStart();
				
				imgT1.SetAlpha(0f);
				twnT1.enabled = false;
				imgT2.SetAlpha(0f);
				twnT2.enabled = false;
				break;
			}
		}
	}
}
