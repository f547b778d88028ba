using System;
using LitJson;
using EvneLin;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;


public class FromMainMenu : FormBase2 {
	public GameObject container;
	public GameObject icon_AttentionQuest;
	public GameObject icon_AttentionDailyReward;
	public GameObject icon_AttentionVideoGift;
	public GameObject icon_AttentionStore;
	public GameObject icon_AttentionCube;
	public GameObject icon_AttentionHero;
	public GameObject icon_AttentionInventory;
	public Transform bgEmblemHContainer;
	public Transform bgHeroHContainer;

	public Button btnVideoReward;
	public Text txtVideoRewardTime;
	public UITweener[] introTweens;

	private static FromMainMenu _instance;
	public static FromMainMenu instance {
		get {
			if (_instance == null) {
				_instance = Utils.FindSceneObjectsOfTypeAll<FromMainMenu>()[0];
			}
			
			return _instance;
		}
	}
	protected override void Awake() {
		base.Awake();

		_instance = this;
	}

	protected override void Start() {
		base.Start();
		if (SystemInfo.supportsGyroscope) {
			Input.gyro.enabled = true;
		}
	}

	private bool isInitiated = false;
	
	private void Init() {
		if (isInitiated) {
			return;
		}

		isInitiated = true;

		PlayAnimIntro();

        if (TutorialManagerGUI.instance.listeningTutAction != TutorialActionGUI.None) {
            return;
        }

        ReturnToLastPlayingMode(GameType.Training);

        if (gameObject.activeSelf) {
            Welcome();
        }
	}
	#region Welcome

	public void Welcome() {
        if (!ConfigManager.DATA_GAMESAVE.ContainsKey("displayedWelcome21")) {
			ConfigManager.DATA_GAMESAVE["displayedWelcome21"] = true;

            if (ConfigManager.IsPlayerPrefsHasKey("GameSave", true)) {
                PopUpWarning.instance.Show("WELCOME TO SHADOW BATTLE 2.1", "You have now earned the title '<color=cyan>Veteran</color>'.\nYour resources and heroes will be restored after the tutorial.", 0.3f);
            } else {
                PopUpWarning.instance.Show("WELCOME TO SHADOW BATTLE 2.1", "You have now earned the title '<color=cyan>Rookie</color>'.", 0.3f);
            }

			ConfigManager.SaveGame();
		}
	}

	#endregion
	#region ReturnToLastPlayingMode

	public void ReturnToLastPlayingMode(GameType forcedType = GameType.None) {
		Debug.Log("ReturnToLastPlayingMode <<<<");

		if (forcedType == GameType.Galaxy || ConfigManager.gameTypeJustPlay == GameType.Galaxy) {
			FormLanding.sttStar = ConfigManager.CONFIG_GALAXY.GetIndexByKey(ConfigManager.DATA_GAMESAVE["currentStarSystem"].ToString());
			FormLanding.sttPlanet = ConfigManager.CONFIG_GALAXY[FormLanding.sttStar]["planets"].GetIndexByKey(ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString());

			if (FormLanding.sttPlanet >= 0) {
		        ChangeForm(FormLanding.instance);
				Debug.Log("?FormMainMenu/ReturnToLastPlayingMode" + GUIManager2.formCurrent.name);
			}
		} else if (forcedType == GameType.Versus || ConfigManager.gameTypeJustPlay == GameType.Versus) {
            ChangeForm(FormVersus2.instance);
		}
	}

	#endregion

	#region Opener

	public void OpenFormFight() {
        if (ConfigManager.GetTotalHeroesUnlocked() == 0) {
            PopUpWarning.instance.Show("NO HERO", "You have not unlocked any hero. Use CUBE to unlock a hero.");
        } else {
            ChangeForm(FormFight.instance);
        }
	}

	public void OpenFormCube() {
        ChangeForm(FormCube.instance);
	}

	public void OpenFormHero() {
        ChangeForm(FormHero.instance);
	}
	#endregion
	#region OpenPopUp

	public void OpenPopUpQuest() {
		PopUpAchievements.instance.tabOpen = 0;
		PopUpAchievements.instance.Open();
	}

	public void OpenPopUpTopPlayer() {
		PopUpWarning.instance.Show("COMING SOON", "Coming soon in the near future!");
	}

	public void OpenPopUpStore() {
		PopUpStore.instance.Open();
	}

    public void OpenPopUpInventory() {
        PopUpInventory.instance.Open();
    }
	#endregion

	#region OnEnable / OnDisable

	void OnEnable() {
		Debug.Log("+++ FromMainMenu");

		isQueuedVideoReward = false;

		if (!GUIManager2.isFirstLoad) {
			FormCube.instance.isBackFormLanding = false;
		}

        isOnEnableDelayed = true;
	}

    void OnDisable() {
        isOnEnableDelayed = false;
    }

    bool isOnEnableDelayed;

    void ActualOnEnable() {
        Debug.Log("+++ ActualOnEnable()");

		CheckAttention();

        TutorialManagerGUI.instance.TryShowNextTut();
        TutorialManagerGUI.instance.HandleEvent(TutEventConGUI.Open_HomeScreen);

		if (string.IsNullOrEmpty(TutorialManagerGUI.instance.currentTutId)) {
			ConfigManager.TryCompensate();
		}

		Init();
    }
	#endregion

	protected override void Update() {           
        base.Update();

        if (isOnEnableDelayed) {
            isOnEnableDelayed = false;
            ActualOnEnable();
        }

        float inertia = UnityEngine.Input.gyro.attitude.x;
        bgEmblemHContainer.transform.localPosition = Vector3.Lerp(bgEmblemHContainer.transform.localPosition, new Vector3(inertia * 100, 0.0f, 0.0f) , Time.deltaTime * 5.0F);
        RefreshVideoReward();
	}

    public void OnClickVideoReward() {
        #if UNITY_EDITOR
        Debug.Log("VIDEO!!");
        PopUpWarning.instance.Show("YOU GOT FREE RANDOM REWARDS!", "");
        #else
        Adunion4Unity.Instance.ShowVideoAd("14");    // 视频广告
        AdVedioCallBack.Instance.SetCallback(VideoCallBack);
        #endif
    }

    private void RefreshVideoReward() {
        icon_AttentionVideoGift.SetActive(true);

        if (!btnVideoReward.interactable) {
            txtVideoRewardTime.text = string.Empty;
            btnVideoReward.interactable = true;
        }

        btnVideoReward.GetComponent<Image>().color = Color.white;
    }

	public void PlayAnimIntro() {
		introTweens[0].transform.position = introTweens[0].GetComponent<TweenPosition>().from;

		Utils.PlayTweens(introTweens, true);
	}

    public override void Open(Callback_onClose onClose = null, params object[] onClose_params) {
        Debug.Log("+++ Open()");
		AdPayCallback.menuFlag = true;

        base.Open(onClose, onClose_params);


        container.SetActive(true);
	}

    public void VideoCallBack() {
        isQueuedVideoReward = true;
        OnApplicationFocus(true);
    }

    #region OnApplicationFocus

    bool isQueuedVideoReward;

    void OnFinishVideoReward(AdsCallback ac) {
        if (ac != null && ac.result == AdsCallback.RESULT.SUCCESS) {
            bool realVideoReward = ConfigManager.ClaimVideoReward(VideoReward.Random);

            if (realVideoReward) {
                RefreshVideoReward();
                isQueuedVideoReward = true;
            }
        }
    }

    void OnApplicationFocus(bool focus) {
        if (focus && isQueuedVideoReward) {
            isQueuedVideoReward = false;

            JsonData videoGiftRewards = ConfigManager.RandomizeRewards(ConfigManager.CONFIG_VideoGift);
            ConfigManager.AddItemsToInventory(videoGiftRewards);

            TopBar.instance.RefreshResource();
            PopUpCongratulation.instance.Show(ConfigManager.JsonItemListToDict(videoGiftRewards));
            instance.CheckAttention();
			
	        AnalyticManager.Instance.ReportEvent("VID1_random");  
        }
    }

    #endregion

    #region CheckAttention

    public void CheckAttention() {
		ConfigManager.RefreshPromo(true);

		icon_AttentionStore.SetActive(!ConfigManager.DATA_GAMESAVE["promoSeen"].ToBool());

		if (ConfigManager.DATA_GAMESAVE["day"].ToInt() != DateTime.Now.Day) {
			ConfigManager.DATA_GAMESAVE["gacha"]["gacha_daily"] = 1;
			ConfigManager.DATA_GAMESAVE["day"] = DateTime.Now.Day;
		}

		icon_AttentionCube.SetActive(false);

		for (int i = 0; i < ConfigManager.DATA_GAMESAVE["gacha"].Count; i ++) {
			if (ConfigManager.DATA_GAMESAVE["gacha"][i].ToInt() > 0) {
				icon_AttentionCube.SetActive(true);
			}
		}

		icon_AttentionHero.SetActive(false);

		if (ConfigManager.DATA_GAMESAVE["newHeroUnlock"].Count > 0) {
			icon_AttentionHero.SetActive(true);
		} else {
			for (int i = 0; i < ConfigManager.DATA_GAMESAVE["bosses"].Count; i ++) {
				string key = ConfigManager.DATA_GAMESAVE["bosses"].GetKeyByIndex(i);
				if ((int)ConfigManager.GetHeroLevelByExp(key) > ConfigManager.GetHeroLevel(key)) {
					icon_AttentionHero.SetActive(true);
					break;
				}
			}
		}

		icon_AttentionQuest.SetActive(false);
		PopUpAchievements.instance.icon_AttentionQuest.SetActive(false);

		for (int i = 0; i < ConfigManager.DATA_GAMESAVE["dailyQuests"].Count; i ++) {
            if (ConfigManager.DATA_GAMESAVE.ContainsKey("freshDailyQuests") && ConfigManager.DATA_GAMESAVE["freshDailyQuests"].ToBool()
				|| ConfigManager.CheckUnclaimedDailyQuest()) {
				icon_AttentionQuest.SetActive(true);
				PopUpAchievements.instance.icon_AttentionQuest.SetActive(true);
				break;
			}
		}

		CheckAttentionDailyQuest();

		ConfigManager.BuildAchievements();
		OnAchievementSyncFinish(true);
	}

	public bool CheckAttentionDailyQuest() {
		icon_AttentionDailyReward.SetActive(false);

		if (ConfigManager.DATA_GAMESAVE["dailyReward"]["month"].ToInt() != DateTime.Now.Month) {
			ConfigManager.DATA_GAMESAVE["dailyReward"]["month"] = DateTime.Now.Month;
			ConfigManager.DATA_GAMESAVE["dailyReward"]["dayAmount"] = 0;
			ConfigManager.DATA_GAMESAVE["dailyReward"]["indexRound"] = ConfigManager.DATA_GAMESAVE["dailyReward"]["indexRound"].ToInt() + 1;
            if (ConfigManager.DATA_GAMESAVE["dailyReward"]["indexRound"].ToInt() > ConfigManager.CONFIG_DailyReward["dailyReward"].Count - 1) {
				ConfigManager.DATA_GAMESAVE["dailyReward"]["indexRound"] = 0;
			}
		}

		int dailyRewardIndex = ConfigManager.DATA_GAMESAVE["dailyReward"]["dayAmount"].ToInt();

		if (ConfigManager.DATA_GAMESAVE["dailyReward"]["day"].ToInt() != DateTime.Now.Day && dailyRewardIndex < 28) {
			icon_AttentionDailyReward.SetActive(true);
			return true;
		}

		return false;
	}

	public void OnAchievementSyncFinish(bool success) {
		if (ConfigManager.CheckUnclaimedAchievement()) {
			icon_AttentionQuest.SetActive(true);
			PopUpAchievements.instance.icon_AttentionAchievement.SetActive(true);
		} else {
			PopUpAchievements.instance.icon_AttentionAchievement.SetActive(false);
		}
	}
	#endregion
}
