/*
 * Fills the account statistics popup each time it is enabled. OnEnable reads exp, wins and losses
 * from the save data and daily gold and diamond from ConfigManager, then writes the texts. It then
 * starts CountTimePlayed, which redraws the play time and schedules itself again every second.
 * userName, level and their texts are not written here, and the avatar button only opens
 * popUpAvatarChange.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using LitJson;
using System.Security.Cryptography;


public class PopUpUserInfo : PopUpBase2
{
	public string userName;
	public int level;
	public int exp;
	public int goldPerDay;
	public int diamondPerDay;
	public int timePlay;
	public int totalBattle;
	public int winRate;

	public Text userNameText; 
	public Text levelText;
	public Text expText;
	public Text goldText;
	public Text diamondText;
	public Text timePlayText;
	public Text totalBattleText;
	public Text winRateText;

	public FormBase2 popUpAvatarChange;

	static PopUpUserInfo _instance;
	public static PopUpUserInfo instance
	{
		get {
			if(PopUpUserInfo._instance == null)
			{
				PopUpUserInfo._instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpUserInfo>()[0];
			}
			return PopUpUserInfo._instance;
		}
	}

	public void OnEnable()
	{
		exp = Mathf.RoundToInt(ConfigManager.DATA_GAMESAVE["accountExp"].ToFloat ());
		goldPerDay = Mathf.RoundToInt (ConfigManager.GetDailyGold());
		diamondPerDay = Mathf.RoundToInt (ConfigManager.GetDailyDiamond());

		float winsFloat = ConfigManager.DATA_GAMESAVE ["wins"].ToFloat ();
		float lossesFloat = ConfigManager.DATA_GAMESAVE ["losses"].ToFloat ();
		totalBattle = Mathf.RoundToInt (winsFloat + lossesFloat);
		if (totalBattle != 0) {
			// Rounded percentage: 7 wins and 3 losses give 7 * 100 / 10 = 70. With no battles the
			// rate is set to 0 instead of dividing by zero.
			winRate = Mathf.RoundToInt (winsFloat * 100 / totalBattle);
		} else {
			winRate = 0;
		}
			
		expText.text = "Exp: " + exp;
		goldText.text = "" + goldPerDay;
		diamondText.text = "" + diamondPerDay;
		totalBattleText.text = "Total battle: " + totalBattle;
		winRateText.text = "Win: " + winRate + "%";

		StartCoroutine (CountTimePlayed ());
	}

	IEnumerator CountTimePlayed()
	{
		// Adds the saved seconds to Time.time, so the shown total grows live while the save value
		// stays the same. For example, 90061 seconds shows as 1d-1h-1m-1s.
		timePlay =  Mathf.RoundToInt(ConfigManager.DATA_GAMESAVE["timePlayed"].ToFloat() + Time.time);
		TimeSpan ts = TimeSpan.FromSeconds(timePlay);
		string time = ts.Days + "d-" + ts.Hours + "h-" + ts.Minutes + "m-" + ts.Seconds + "s";
		timePlayText.text = "Time play: " + time;
		yield return new WaitForSeconds (1f);
		StartCoroutine (CountTimePlayed ());
	}

	public void OnClickToPopUpAvatarChange()
	{
		popUpAvatarChange.Open ();
	}
}
