/*
 * Runs the end-of-match results screen. Show sets the title, colours, stats and reward lists, and
 * starts the container tween. OnTwnWUFinished then reveals the title backdrop and the stat rows
 * one at a time. For the optional video bonus, OnClickVideoReward requests a video.
 * VideoCallBack_Double then queues the bonus and runs it through OnApplicationFocus into
 * DoubleRewards, which grants the rewards a second time, saves and updates the list.
 * RefreshVideoReward updates the button's state. isDoubleReward, which is reset in OnEnable,
 * limits each showing to one doubling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using LitJson;

public class ScoreBoard : MonoBehaviour {

	public ListBase listRewards;
	public ListBase listStats;
	public ButtonVideoReward btnVideoReward;

	float shakeDelay = 0.005f;
	float shakeAmount = 5f;
	public ProgressBar progExp;

	public Image[] stars;
	public GameObject crossAds;
	public GameObject btnUpgradeContainer;
	public Text txtBtnMainMenu;
	public GameObject containerScore;
	public GameObject containerCredit;
	public AudioSource asVictory;
	public AudioClip acVictory;
	public AudioClip acDefeated;

	public TweenWidthU twnWU_container;
	public TweenAlpha twnAlpha_subContainer;
	public CanvasGroup cg_subContainer;

	public Text txtWinBG;
	public Image bg;

	public Text txtWin;

	public Color cWin;
	public Color cLose;

	public Vector3 oriTextPos;
	
	float currentShakeDelay;

	JsonData rewardItems;
	float baseRewardExp;
	bool isQueuedVideoReward = false;

	/// <summary>
	/// Set by the first DoubleRewards call and cleared in OnEnable.
	/// </summary>
	bool isDoubleReward = false; // if EndGame two times, prevent user gain extra

	public Color colorAlly;
	public Color colorEnemy;
	public Outline[] olDialog;
	public Graphic[] gsDialog;

	public void OnClickContinue() {
		// A Versus match with no winner yet continues to the next round instead of closing the
		// board.
		if (GameManager.gameType == GameType.Versus && GameManager.instance.gameWinner == 0) {
			GameManager.instance.OnClickContinue();
			return;
		}
		GameManager.instance.CloseScoreBoard(true);
	}

	void Start () {
	
	}
	
	void Update () {
		// Countdown that jitters the backdrop title about every shakeDelay seconds. A value at or
		// below -1 stops the jitter.
		if (currentShakeDelay > 0) {
			currentShakeDelay -= Time.deltaTime;
		}
		else {
			if (currentShakeDelay > -1) {
				currentShakeDelay = shakeDelay;
				if (txtWinBG.gameObject.activeSelf) {
					// Each axis gets an offset between -5 and 5 around oriTextPos.
					txtWinBG.transform.localPosition = oriTextPos + new Vector3(Random.Range(-shakeAmount, shakeAmount), Random.Range(-shakeAmount, shakeAmount), 0);
				}
			}
		}
	}

	public void Show(bool isWin, float score, int maxCombo, float rewardExp, JsonData rewardItems) {
		gameObject.SetActive (true);

		this.rewardItems = rewardItems;
		this.baseRewardExp = rewardExp;

		if (GameManager.gameType == GameType.Galaxy) {
			btnUpgradeContainer.SetActive(false);
			txtBtnMainMenu.text = "CONTINUE";
		}
		
		crossAds.SetActive(ConfigManager.isAdsEnabled);
		
		if (isWin) {
			asVictory = AudioManager.instance.Play(acVictory, false, Vector3.zero, 2f);
		}
		else {
			AudioManager.instance.Play(acDefeated, false, Vector3.zero, 2f);
		}
		
		bg.GetComponent<TweenAlpha>().ResetToBeginning();
		bg.GetComponent<TweenAlpha>().PlayForward();
		
		// Galaxy wins can replace this text with a more specific one below and shrink the font to
		// 70.
		txtWin.text = isWin ? (GameManager.gameType == GameType.Galaxy && GameManager.isPlanetBoss ? "BOSS DEFEATED" : "VICTORY") : "DEFEATED";
		if (isWin) {
			if (GameManager.gameType == GameType.Galaxy) {
				txtWin.fontSize = 70;
				if (GameManager.instance.isSystemConquered) {
					txtWin.text = "SYSTEM CONQUERED";
				}
				else if (GameManager.instance.isPlanetConquered) {
					txtWin.text = "PLANET COMPLETE";
				}
				else if (GameManager.instance.isAllBossesKilled) {
					txtWin.text = "ALL BOSSES DEFEATED";
				}
				else if (GameManager.isSystemBoss) {
					txtWin.text = "STAR BOSS";
				}
				else {
					txtWin.fontSize = 100;
				}
			}
			else if (GameManager.gameType == GameType.Versus) {
				txtWin.fontSize = 100;
				// The round shown is one less than versusGameIndex; for example, an index of 3
				// shows "ROUND 2 WIN".
				txtWin.text = "ROUND " + (GameManager.versusGameIndex-1) + " WIN";
			}
		}
		// The backdrop copies the final title but stays hidden until PlaySequenceStats shows it.
		txtWinBG.fontSize = txtWin.fontSize;
		txtWinBG.text = txtWin.text;
		txtWinBG.gameObject.SetActive(false);
		txtWinBG.color = isWin ? cWin : cLose;
		txtWin.GetComponent<Outline>().effectColor = isWin ? cWin : cLose;

		float heroLevel = ConfigManager.GetHeroLevel(GameManager.instance.charCtrl.targetBC.name);
		
		JsonData statsData = JsonMapper.ToObject("[]");
		// Each stat becomes a row with a label, a value and empty "add"/"addVal" arrays. The
		// first-time line appears only after a first system-boss win.
		Dictionary<string, string> stats = new Dictionary<string, string>();
		stats.Add("SCORE", Mathf.CeilToInt(score).ToString());
		stats.Add("MAX COMBO", maxCombo.ToString());
		if (GameManager.instance.isFirstTimeWinSystemBoss) stats.Add("<color=#63E5FF>FIRST TIME</color>", "<color=#63E5FF>" + ConfigManager.firstTimeWinSystemBossBonus.ToString() + " EXP</color>");
		
		foreach (KeyValuePair<string, string> kvp in stats) {
			JsonData dt = new JsonData();
			
			dt["label"] = kvp.Key;
			dt["value"] = kvp.Value;
			dt["add"] = JsonMapper.ToObject("[]");
			dt["addVal"] = JsonMapper.ToObject("[]");
			
			statsData.Add(dt);
		}
		listStats.RenderList(statsData, false);
		
		// The rows start hidden so that PlaySequenceStats can reveal them one by one.
		for (int i=0; i<listStats.items.Count; i++) {
			listStats.items[i].gameObject.SetActive(false);
			listStats.items[i].txtValue.GetComponent<Outline>().effectColor = isWin ? cWin : cLose;
		}
		
		cg_subContainer.alpha = 0f;
		twnWU_container.PlayFromStart();

		JsonData rewardData = JsonMapper.ToObject("[]");
		// rewardItems is read as an object keyed by reward id. Values are rounded and zeros
		// dropped, so 12.6 gold shows 13 and 0.4 gives no row.
		for (int i=0; i<rewardItems.Count; i++) {
			int value = Mathf.RoundToInt(rewardItems[i].ToFloat());
			if (value == 0) continue;
			JsonData dt = new JsonData();
			dt["id"] = rewardItems.GetKeyByIndex(i);
			// The id also serves as the icon key for the row's icon lookup.
			dt["icon"] = dt["id"].ToString();
			dt["value"] = value;
			rewardData.Add(dt);
		}
		listRewards.RenderList(rewardData, false);

		if(isWin) {
			// Only the RGB comes from the win or loss colour, and each graphic keeps its own
			// alpha. The loop writes that alpha into the colour fields themselves.
			for(int i=0; i < gsDialog.Length; i++) {
				colorAlly.a = gsDialog[i].color.a;
				gsDialog[i].color = colorAlly;
			}
			for(int i=0; i < olDialog.Length; i++) {
				colorAlly.a = olDialog[i].effectColor.a;
				olDialog[i].effectColor = colorAlly;
			}
		}
		else {
			for(int i=0; i < gsDialog.Length; i++) {
				colorEnemy.a = gsDialog[i].color.a;
				gsDialog[i].color = colorEnemy;
			}
			for(int i=0; i < olDialog.Length; i++) {
				colorEnemy.a = olDialog[i].effectColor.a;
				olDialog[i].effectColor = colorEnemy;
			}
		}
		
		// The video-reward button is switched on here; the code never switches it off.
		if (ConfigManager.DATA_GAMESAVE["isFirstTime"].ToBool() || GameManager.instance.admobEnabled == false)
		{
			//Enable VideoReward btn		
			btnVideoReward.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Starts the fade-in, the title pop and the timed stat reveal once the container has widened.
	/// </summary>
	public void OnTwnWUFinished() {
		twnAlpha_subContainer.PlayFromStart();
		txtWin.GetComponent<TweenScale>().PlayFromStart();
		StartCoroutine(PlaySequenceStats());
	}

	/// <summary>
	/// Shakes the camera 0.1 s in, shows the backdrop 0.3 s later and then reveals one stat row
	/// every 0.15 s.
	/// </summary>
	IEnumerator PlaySequenceStats() {
		yield return new WaitForSeconds(0.1f);
		CameraFollow.instance.ShakeCamera(0.35f, 0.15f);
		yield return new WaitForSeconds(0.3f);
		txtWinBG.gameObject.SetActive(true);
		for (int i=0; i<listStats.items.Count; i++) {
			listStats.items[i].gameObject.SetActive(true);
			yield return new WaitForSeconds(0.15f);
		}
	}

	void OnDisable() {
		Debug.Log("+++ OnDisable");
	}
    
    public void StartCor(IEnumerator cor) {
        StartCoroutine(cor);
    }

	void OnEnable()
	{
		AdVedioCallBack.Instance.DoDelay("12");
		Debug.Log ("+++ ScoreBoard.Enable()");
		// Reset on each enable, so every showing of the board allows one doubling.
		isDoubleReward = false;
		isQueuedVideoReward = false;

		if (GameManager.instance.admobEnabled) {
            Singleton<AdmobManager>.Instance.RequestRewardBasedVideo ();
			RefreshVideoReward();
		}

		RefreshVideoReward();
	}

	public void OnClickVideoReward() {
		Adunion4Unity.Instance.ShowVideoAd ("14");
		// The callback registered here is what triggers the doubling.
		AdVedioCallBack.Instance.SetCallback (VideoCallBack_Double);
	}

	public void OnFinishVideoReward(AdsCallback ac) {
		if(ac != null && ac.result == AdsCallback.RESULT.SUCCESS){			
			// Queue double reward
			isQueuedVideoReward = true;
		}
	}

	/// <summary>
	/// Applies a queued bonus once the app has focus again, clearing the flag first so that it runs
	/// only once.
	/// </summary>
	void OnApplicationFocus(bool focus) {
		Debug.Log ("+++ OnApplicationFocus()");
		if (focus && isQueuedVideoReward) {
			Debug.Log ("+++ Enter if");
			isQueuedVideoReward = false;
				
			DoubleRewards();
			RefreshVideoReward();
            AnalyticManager.Instance.ReportEvent("VID1_double");
		}		
	}

	public void DoubleRewards() {
		if (isDoubleReward) return;
		isDoubleReward = true;
		
		// The same amounts as the first payout are granted again: destiny fragments as an integer,
		// gold rounded and base experience rounded.
		int destinyFragCount = rewardItems.ContainsKey("frag_destiny") ? rewardItems["frag_destiny"].ToInt() : 0;
		int goldCount = rewardItems.ContainsKey("gold") ? Mathf.RoundToInt(rewardItems["gold"].ToFloat()) : 0;
		int baseCount = Mathf.RoundToInt(baseRewardExp);
		
		ConfigManager.AddCurrency(CurrencyType.frag_destiny, destinyFragCount, false);
		ConfigManager.AddCurrency(CurrencyType.gold, goldCount, false);
		ConfigManager.AddExp(GameManager.instance.char0.name, baseCount);
		// Account experience is stored as a double. For example, 100 plus a base of 40 is saved as
		// 140.
		ConfigManager.DATA_GAMESAVE["accountExp"] = (double)(ConfigManager.DATA_GAMESAVE["accountExp"].ToFloat() + baseCount);
		ConfigManager.ShareExp(baseCount, GameManager.instance.charCtrl.targetBC.name, GameManager.gameType == GameType.Galaxy);
		
		ConfigManager.SaveGame();
		
		
		// listData and items share indices because both come from the same RenderList. Each reward
		// row must have a "Text/Plus" child. Gold shown as 13 becomes 26.
		for (int i=0; i<listRewards.listData.Count; i++) {
			if (listRewards.listData[i]["id"].ToString() == "gold") {
				listRewards.listData[i]["value"] = (int)(listRewards.listData[i]["value"].ToFloat() + goldCount);
				listRewards.items[i].transform.Find("Text/Plus").gameObject.SetActive(true);
			}
			else if (listRewards.listData[i]["id"].ToString() == "exp") {
				listRewards.listData[i]["value"] = (int)(listRewards.listData[i]["value"].ToFloat() + baseCount);
				listRewards.items[i].transform.Find("Text/Plus").gameObject.SetActive(true);
			}
			else if (listRewards.listData[i]["id"].ToString() == "frag_destiny") {
				listRewards.listData[i]["value"] = (int)(listRewards.listData[i]["value"].ToFloat() + destinyFragCount);
				listRewards.items[i].transform.Find("Text/Plus").gameObject.SetActive(true);
			}
		}
		
		listRewards.RenderList(listRewards.listData);
	}

	public void RefreshVideoReward()
	{
		Debug.Log ("+++ RefreshVideoReward()");
		// Does nothing while the button is hidden. Otherwise it offers the bonus until it is used,
		// and after that it deactivates the button and marks it as activated.
		if (btnVideoReward.gameObject.activeSelf)
		{
			if (!isDoubleReward) {
				if (!btnVideoReward.isActivated) {
					btnVideoReward.Activate(true);
					Debug.Log ("+++ has Activate()");
				}
				btnVideoReward.txtTime.text = "AVAILABLE";
				btnVideoReward.txtTitle.text = "DOUBLE REWARD";
			} else {
				if (btnVideoReward.isActivated) {
					btnVideoReward.Activate(false);
				}
				btnVideoReward.txtTime.text = ">> ACTIVATED <<";
			}
		}
	}

	public void VideoCallBack_Double( )
	{
		isQueuedVideoReward = true;
		OnApplicationFocus(true);
	}
}
