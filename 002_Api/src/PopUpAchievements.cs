/*
 * Popup with two tabs, daily quests and achievements; Open picks the tab from tabOpen. Each tab
 * rerenders its list from ConfigManager data, scrolls to the top and updates its attention icon.
 * Daily quests are rerolled when the stored roll time falls before today, or on demand for
 * diamonds at a price that rises with the stored refresh count. Closing makes the main menu
 * recheck its attention marks.
 */
using Firebase.Analytics;
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PopUpAchievements : PopUpBase2 {

    public Sprite[] questIconSprites;
    Sprite lastQuestIconSprite;

    public ListBase listDailyQuests;
    public ScrollRect srListQuest;

    public ScrollRect srListAch;

    public Color colorEquipped;

    public GameObject loading;
    public ListBase listAchievement;

    public GameObject textDailyQuestHide;
    public GameObject textDailyQuestActive;
    public GameObject textAchievementHide;
    public GameObject textAchievementActive;
    public GameObject icon_AttentionQuest;
    public GameObject icon_AttentionAchievement;

    public bool isRefreshed;

    static PopUpAchievements _instance;
    /// <summary>
    /// Picks a random sprite other than the last pick and returns its index in questIconSprites:
    /// with four sprites and index 2 picked last, the result is 0, 1 or 3. Remove drops only the
    /// first match and does nothing before any pick.
    /// </summary>
    public int GetRandomQuestIcon()
    {
        var items = new List<Sprite>(questIconSprites);
        items.Remove(lastQuestIconSprite);
        lastQuestIconSprite = items[UnityEngine.Random.Range(0, items.Count)];

        items = new List<Sprite>(questIconSprites);
        return items.IndexOf(lastQuestIconSprite);
    }

    /// <summary>
    /// Looked up through EvneLin.Utils on first use, taking the first result, then cached.
    /// </summary>
    public static new PopUpAchievements instance {
        get {
            if (_instance == null)
                _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpAchievements>()[0];
            return _instance;
        }
    }

    public void OnFinishClosing() {
        gameObject.SetActive(false);
    }

    public void RefreshDailyQuest() {
		// The save stores the last roll time as DateTime ticks, and any time before today's
		// midnight triggers a new roll.
		if (new DateTime(ConfigManager.DATA_GAMESAVE["dailyQuestRandomTime"].ToLong()) < DateTime.Today) {
			//Days haven't random yet
			ConfigManager.RandomizeDailyQuests();
		}

		ConfigManager.SortDailyQuest();
        listDailyQuests.RenderList(ConfigManager.dailyQuestsData);
        loading.gameObject.SetActive(false);
        cg_form.interactable = true;
        srListQuest.verticalNormalizedPosition = 1f;
        ConfigManager.DATA_GAMESAVE["freshDailyQuests"] = false; //trust and set directly
        icon_AttentionQuest.SetActive(ConfigManager.CheckUnclaimedDailyQuest());
    }

    /// <summary>
    /// The build and the finish callback run in the same call, so the loading indicator is hidden
    /// again before the frame ends.
    /// </summary>
    public void RefreshAchievement() {
		loading.gameObject.SetActive(true);
		cg_form.interactable = false;
		ConfigManager.BuildAchievementsListData();
		OnAchievementSyncFinish(true);
    }

    public void OnAchievementSyncFinish(bool success) {
        listAchievement.RenderList(ConfigManager.achievementsListData);
        loading.gameObject.SetActive(false);
        cg_form.interactable = true;
        srListAch.verticalNormalizedPosition = 1f;

        icon_AttentionAchievement.SetActive(ConfigManager.CheckUnclaimedAchievement());
    }

    public void OnClickGoogle() {
    }

	public override void Open(Callback_onClose onClose = null, params object[] onClose_params) {
		base.Open(onClose, onClose_params);
		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenScreenAchievement);
		if (tabOpen == 0)
		{
			TurnOnDailyQuest();
		} else
		{
			TurnOnAchievement();
		}
		
    }

	public override void Close()
	{
		base.Close();
		FromMainMenu.instance.CheckAttention();
	}

	public void TurnOnDailyQuest()
	{
		tabOpen = 0;
		textDailyQuestHide.SetActive(false);
		textDailyQuestActive.SetActive(true);
		textAchievementHide.SetActive(true);
		textAchievementActive.SetActive(false);
        RefreshDailyQuest();
        RefreshCost();
        btnRefresh.gameObject.SetActive(true);
    }

	public void TurnOnAchievement()
	{
		tabOpen = 1;
		textDailyQuestHide.SetActive(true);
		textDailyQuestActive.SetActive(false);
		textAchievementHide.SetActive(false);
		textAchievementActive.SetActive(true);
		
		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenAchievementTab);
		RefreshAchievement();
        btnRefresh.gameObject.SetActive(false);
    }

	int refreshCost = 5;
    public Button btnRefresh;
    public Text txtRefreshCost;

	public void OnClickRefresh() {
		// Requires at least refreshCost diamonds. After paying, the "dailyQuest" refresh count is
		// updated and saved, and RefreshCost sets the next price. Otherwise the player is offered
		// the store, which opens with this popup as its backPopUp.
		if (ConfigManager.DATA_GAMESAVE["diamond"].ToFloat() >= refreshCost) {
			ConfigManager.AddCurrency(CurrencyType.diamond, -refreshCost);
			ConfigManager.RandomizeDailyQuests();
			ConfigManager.DATA_GAMESAVE["refreshed"].AddOrSetInt("dailyQuest", 1);
			ConfigManager.SaveGame();
			RefreshDailyQuest();
			RefreshCost();
			TopBar.instance.RefreshResource();
		} else {
			PopUpYesNo.instance.Show("NOT ENOUGH DIAMOND", "Would you like to buy more diamond?", 0f, AnswerBuyDiamond);
		}
	}

	void AnswerBuyDiamond(bool ans) {
		if (ans) {
			Close();
			PopUpStore.instance.backPopUp = this;
			PopUpStore.instance.Open();
			PopUpStore.instance.selectedCategoryIndex = (int)StoreCategory.diamond;
		}
	}

	void RefreshCost() {
		ConfigManager.DailyRefresh();
		// The price is the config base plus the config step times the refresh count clamped to
		// 0..2: base 5, step 5 and three refreshes give 5 + 5 * 2 = 15. It shows red when it is
		// above the diamond balance.
		int refreshTimes = Mathf.Clamp(ConfigManager.DATA_GAMESAVE["refreshed"]["dailyQuest"].ToInt(), 0, 2);
		refreshCost = ConfigManager.CONFIG_Game["refreshCost"]["dailyQuest"].ToInt();
		int refreshCostAdd = ConfigManager.CONFIG_Game["refreshCostAdd"]["dailyQuest"].ToInt();
		if (refreshTimes > 0) {
			refreshCost += Mathf.RoundToInt(refreshCostAdd * refreshTimes);
		}
		txtRefreshCost.text = refreshCost.ToString();
		txtRefreshCost.color = refreshCost > ConfigManager.DATA_GAMESAVE["diamond"].ToFloat() ? Color.red : Color.black;
	}
}
