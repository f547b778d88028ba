/*
 * Handles one upgradeable stat row for the hero selected in FormUpdate. Enable draws the level,
 * rank and value and loads any running timer. UpdateIndex spends gold and rep and starts a timed
 * upgrade through ConfigManager. Update shows the countdown while it runs. Once the end time
 * passes, the still-active updateProcess panel marks the single frame that applies the result: the
 * form is refreshed, the level bar advances and the skip popup closes. Level and rank are combined
 * as rankUpdate*10+levelUpdate to look up costs and upgrade amounts.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class IndexUpdate : MonoBehaviour
{
    public string nameKey;
    public int idIndexUpdate;
    public int levelUpdate;
    public int rankUpdate;
    public float valueUpdate;
    public float valueAddedNextUpdate;
    public DateTime endTimeUpgrade;
    public DateTime startTimeUpgrade;
    public float timeUpdate;
    public Text textRankUpdate;
    public Text textLevelUpdate;
    public Text textTimeUpdate;
    public Text textValue;
    public Text textUpdateFull;
    public TweenAlpha twn_AlphaEffect;
    public GameObject updateProcess;
    public GameObject updateFull;
    public GameObject starUpdateFull;
    public Image countUpdate;
    public Image percentTimeUpdate;
    public Image iconUpdate;
    public PopUpSkipUpgrade popUpSkipUpgrade;
    public int skipCost;
    /// <summary>
    /// Cached record of the running upgrade for this hero and stat. It is null when ConfigManager
    /// has none.
    /// </summary>
    ConfigManager.UpgradingStat upgradingStat;
    public void UpdateTimes()
    {
        upgradingStat = ConfigManager.GetUpgradingStat(FormUpdate.idHeroActive, nameKey);
        if(upgradingStat != null)
        {
            endTimeUpgrade = upgradingStat.endTime;
            startTimeUpgrade = upgradingStat.startTime;
        }
        else
        {
            // The default DateTime is the earliest possible value, so Update's DateTime.Now <
            // endTimeUpgrade check fails and no timer shows.
            endTimeUpgrade = startTimeUpgrade = default(DateTime);
        }
    }
    public void Enable()
    {
        skipCost = 0;
        // Hidden here, Update turns the panel back on next frame if UpdateTimes finds an end time
        // still ahead.
        updateProcess.SetActive(false);
        updateFull.SetActive(false);
        starUpdateFull.SetActive(false);
        textLevelUpdate.text = levelUpdate + string.Empty;
        // Each level fills a tenth of the bar, e.g. level 4 gives 0.4.
        countUpdate.fillAmount = 0.1f * levelUpdate;
        ShowRankUpdate(rankUpdate);
        SetTextValue(0);
        // The lookup key joins rank and level, e.g. rank 2 level 3 gives 23.
        valueAddedNextUpdate = ConfigManager.GetAddedUpgradeAmount(FormUpdate.idHeroActive, nameKey, rankUpdate * 10 + levelUpdate);
        // Must follow ShowRankUpdate, because it decides on the rank text that call writes.
        CheckUpdateFull(FormUpdate.idHeroActive);
        Debug.Log("Eneble" + textRankUpdate.text + "countUpdate.fillAmount" + countUpdate.fillAmount + "rankUpdate" + rankUpdate + "levelUpdate" + levelUpdate + "Level" + ConfigManager.GetHeroLevel(FormUpdate.idHeroActive));
        UpdateTimes();
    }
    public void UpdateIndex()
    {
        // Both currencies must cover the costs; otherwise nothing happens.
        if (TopBar.instance.getGold() >= CostGoldUpdate() && TopBar.instance.getRep() >= CostRepUpdate())
        {
            ConfigManager.AddCurrency(CurrencyType.gold, -CostGoldUpdate());
            ConfigManager.AddCurrency(CurrencyType.rep, -CostRepUpdate());
            TopBar.instance.RefreshResource();

            // An active panel also marks a running upgrade, which Update's completion branch waits
            // for.
            updateProcess.SetActive(true);
            SetTextValue(valueAddedNextUpdate);
            ConfigManager.StartUpgrading(FormUpdate.idHeroActive, nameKey);
            // Reads the times StartUpgrading just set, so Update starts counting down at once.
            UpdateTimes();
            ConfigManager.SaveUpgrading();
            ConfigManager.SaveGame();
        }
    }
    void Update()
    {
        if (DateTime.Now < endTimeUpgrade)
        {
            updateProcess.SetActive(true);
            System.TimeSpan time = System.TimeSpan.FromSeconds((endTimeUpgrade - DateTime.Now).TotalSeconds);
            textTimeUpdate.text = time.Hours + "h-" + time.Minutes + "m-" + time.Seconds + "s";
            // Fraction of time left, e.g. 150 s left of 600 s gives 0.25, so the bar empties as
            // time passes.
            percentTimeUpdate.fillAmount = (float)((endTimeUpgrade - DateTime.Now).TotalSeconds / (endTimeUpgrade - startTimeUpgrade).TotalSeconds);
            // The skip price rounds up, e.g. 150 s left at 60 seconds per diamond gives 2.5, which
            // becomes 3.
            skipCost = Mathf.CeilToInt((float)(endTimeUpgrade - DateTime.Now).TotalSeconds / ConfigManager.upgradeSkipSecsPerDiamond);
        }
        else if (updateProcess.activeSelf)
        {
            // Runs once per finished upgrade, because the panel is turned off at the end of this
            // branch.
            ConfigManager.UpdateUpgradingStatus();
            FormUpdate.instance.LoadDataUpgrade();
            SetTextValue(0);
            valueAddedNextUpdate = ConfigManager.GetAddedUpgradeAmount(FormUpdate.idHeroActive, nameKey, rankUpdate * 10 + levelUpdate);
            FormUpdate.instance.LoadHeroDetail();
            FormUpdate.instance.textPower.text = "Hero Power: " + HeroStats.GetPlayerHeroStats(FormUpdate.idHeroActive, GameType.Versus).powerRating;
            // Each finished upgrade adds one tenth to the bar. When it reads exactly 1, the level
            // shows 0 and the bar empties.
            countUpdate.fillAmount += 0.1f;
            if (countUpdate.fillAmount == 1)
            {
                ShowRankUpdate(rankUpdate);
                levelUpdate = 0;
                countUpdate.fillAmount = 0;
            }
            textLevelUpdate.text = levelUpdate + string.Empty;
            CheckUpdateFull(FormUpdate.idHeroActive);
            FormUpdate.instance.LoadTableSkill();
            Debug.Log("UpdateXong" + textRankUpdate.text + "countUpdate.fillAmount" + countUpdate.fillAmount + "rankUpdate" + rankUpdate + "levelUpdate" + levelUpdate + "Level" + ConfigManager.GetHeroLevel(FormUpdate.idHeroActive));
            updateProcess.SetActive(false);
            Debug.Log("ApplyUpdate" + nameKey);

            // The upgrade is over, so an open skip popup has nothing left to skip.
            if (popUpSkipUpgrade.gameObject.activeSelf)
            {
                popUpSkipUpgrade.Close();
                
            }
        }
    }
    public void SetTextValue(float valueNextUpdate)
    {
        // Chosen by the GameObject's name, these two stats show percentages. A non-zero next value
        // is added in gold rich text, e.g. 12 and 3 give "12%+<color=#FFD571FF>3%</color>".
        if (this.name == "Armor" || this.name == "Resist")
        {       
            // Neu nhu co gia tri
            if(valueNextUpdate != 0)
            {
                this.textValue.text = this.valueUpdate + "%+<color=#FFD571FF>" + valueNextUpdate + "%</color>";
            }
            else
            {
                this.textValue.text = this.valueUpdate + "%";
            }
        }
        else
        {
            // Neu nhu co gia tri
            if (valueNextUpdate != 0)
            {
                textValue.text = this.valueUpdate + "+<color=#FFD571FF>" + valueNextUpdate + "</color>";
            }
            else
            {
                textValue.text = this.valueUpdate + string.Empty;
            }
        }
    }
    public void CheckUpdateFull(string idHero)
    {
        // Max rank is detected from the displayed text "SS", which ShowRankUpdate sets for rank 5.
        if (textRankUpdate.text == "SS")
        {
            updateFull.SetActive(true);
            textUpdateFull.text = "Rank:SS\n(Max)";
            starUpdateFull.SetActive(false);
        }
        else
        {
            updateFull.SetActive(false);
            starUpdateFull.SetActive(false);
        }
    }
    public int CostGoldUpdate()
    {
        return ConfigManager.GetUpgradeGold(rankUpdate * 10 + levelUpdate);
    }
    public int CostRepUpdate()
    {
        // Rep costs 5% of the gold cost, rounded, e.g. 1000 gold gives 50 rep.
        return Mathf.RoundToInt(CostGoldUpdate() * 0.05f);
    }
    public void ShowRankUpdate(int rankUpdate)
    {
        // Ranks 0–5 map to D, C, B, A, S, SS, each with a text and outline color. Any other value
        // only logs an error and leaves the text as it was. The text needs an Outline component.
        switch (rankUpdate)
        {
            case 5:
                textRankUpdate.text = "SS";
                textRankUpdate.color = new Color(1, 1, 1);
                textRankUpdate.GetComponent<Outline>().effectColor = new Color(255f / 255f, 153f / 255f, 40f / 255f);
                break;
            case 4:
                textRankUpdate.text = "S";
                textRankUpdate.color = new Color(1, 1, 1);
                textRankUpdate.GetComponent<Outline>().effectColor = new Color(255f / 255f, 153f / 255f, 40f / 255f);
                break;
            case 3:
                textRankUpdate.text = "A";
                textRankUpdate.color = new Color(187f / 255f, 228f / 255f, 251f / 255f);
                textRankUpdate.GetComponent<Outline>().effectColor = new Color(8f / 255f, 120f / 255f, 255f / 255f);
                break;
            case 2:
                textRankUpdate.text = "B";
                textRankUpdate.color = new Color(199f / 255f, 216f / 255f, 226f / 255f);
                textRankUpdate.GetComponent<Outline>().effectColor = new Color(47f / 255f, 88f / 255f, 124f / 255f);
                break;
            case 1:
                textRankUpdate.text = "C";
                textRankUpdate.color = new Color(172f / 255f, 143f / 255f, 117f / 255f);
                textRankUpdate.GetComponent<Outline>().effectColor = new Color(43f / 255f, 30f / 255f, 28f / 255f);
                break;
            case 0:
                textRankUpdate.text = "D";
                textRankUpdate.color = new Color(172f / 255f, 143f / 255f, 117f / 255f);
                textRankUpdate.GetComponent<Outline>().effectColor = new Color(43f / 255f, 30f / 255f, 28f / 255f);
                break;
            default:
                Debug.LogError("Error: Rank Update");
                break;
        }
    }
    public void OpenPopUpSkipUpgrade(IndexUpdate indexUpdate)
    {
        popUpSkipUpgrade.OpenPopUp(indexUpdate);
    }
}
