/*
 * Checks the menu side of the game by booting the world through the World helpers, driving the
 * singletons (loading bar, GUI manager, top bar, pop-ups) as a player would, and reading back the
 * UI and the save held in ConfigManager.DATA_GAMESAVE. Each test boots or restarts first, because
 * the singletons and the pop-up stack carry over from whatever ran before. Tests about what
 * survives a restart take a fresh data folder from World.NewDataFolder and boot twice into it, so
 * the second boot reads what the first one wrote.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuJobsTests
{
	/// <summary>
	/// The getter reads GUIManager2.instance on every access, so after a reboot it gives the new
	/// manager's stack rather than an old one.
	/// </summary>
	static List<PopUpBase2> Stack { get { return GUIManager2.instance.popUpStack; } }
	/// <summary>
	/// Also read on every access, so after BootToMenu it gives the save that was just loaded.
	/// </summary>
	static JsonData Save { get { return ConfigManager.DATA_GAMESAVE; } }

	[Fact]
	public void LoadingBarKeepsItsMinimumTimeThenFadesAndNeverRepeatsATip()
	{
		World.BootToMenu();
		// Passes only if booting held the bar for at least minLoadTime seconds of game time.
		Assert.True(Time.time >= ConfigManager.minLoadTime);
		// The set starts with the tip the menu's own loading bar drew.
		var shown = new HashSet<string> { SceneLoadingBar.instance.txtTip.text };
		World.RunUntil(() => !SceneLoadingBar.instance.gameObject.activeSelf);
		Assert.Equal(0f, SceneLoadingBar.instance.cg.alpha);

		SceneLoadingBar.Show(true);
		shown.Add(SceneLoadingBar.instance.txtTip.text);
		SceneLoadingBar.Show(false);
		World.Run(2);
		Assert.True(SceneLoadingBar.isShown);
		// The frame limit is minLoadTime times 60; a minimum of 2 seconds allows 120 frames.
		World.RunUntil(() => !SceneLoadingBar.isShown, (int)(ConfigManager.minLoadTime * 60));
		World.RunUntil(() => !SceneLoadingBar.instance.gameObject.activeSelf);

		// The menu's bar drew the first tip; each tip comes once before any comes again.
		JsonData tips = ConfigManager.CONFIG_Tips["content"];
		// Starting at shown.Count, the loop shows just enough bars to reach tips.Count. With 5
		// tips and 2 already seen it shows 3 more, so one repeated tip leaves the set short and
		// the check below fails. The zero minimum hides each bar at once.
		for (int i = shown.Count; i < tips.Count; i++) {
			SceneLoadingBar.Show(true);
			shown.Add(SceneLoadingBar.instance.txtTip.text);
			SceneLoadingBar.Show(false, 0);
		}
		for (int i = 0; i < tips.Count; i++) {
			// Tips are shown with the "[TIP] " prefix added to the configured text.
			Assert.Contains("[TIP] " + tips[i], shown);
		}
	}

	[Fact]
	public void LoadingBarShownAgainDuringItsFadeOutStaysUp()
	{
		World.BootToMenu();
		// The fade-out tween is still running right after boot, so the Show below lands in the
		// middle of it.
		Assert.True(SceneLoadingBar.instance.twnAlpha.enabled);
		SceneLoadingBar.Show(true);
		World.Run(100);
		Assert.True(SceneLoadingBar.isShown);
		Assert.True(SceneLoadingBar.instance.gameObject.activeSelf);
		Assert.Equal(1f, SceneLoadingBar.instance.cg.alpha);
	}

	[Fact]
	public void LoadingBarHiddenWithAMinimumRetriesWithThatMinimum()
	{
		World.BootToMenu();
		World.RunUntil(() => !SceneLoadingBar.instance.gameObject.activeSelf);
		// A minimum longer than the configured one.
		float minimum = ConfigManager.CONFIG_Tips["config"]["minLoadTime"].ToFloat() + 1.5f;
		SceneLoadingBar.Show(true);
		float shownAt = Time.time;
		SceneLoadingBar.Show(false, minimum);
		World.RunUntil(() => !SceneLoadingBar.isShown, 500);
		// The bar must hide no earlier than 0.05 s before the minimum and no later than 0.1 s
		// after it.
		Assert.InRange(Time.time - shownAt, minimum - 0.05f, minimum + 0.1f);
	}

	[Fact]
	public void APopUpOpenOnTheMainMenuLeavesTheNextScreenWithItsHomeButton()
	{
		// Restart skips the tutorials, which then leaves the main menu reachable.
		World.Restart(World.SkipTutorials);
		TopBar.instance.OpenPopUpUserInfo();
		FromMainMenu.instance.OpenFormHero();
		World.Run(2);
		Assert.Equal(FormHero.instance, GUIManager2.formCurrent);
		Assert.True(GUIManager2.instance.buttonBackHome.activeSelf);
		Assert.False(GUIManager2.instance.buttonUserInfo.activeSelf);
	}

	[Fact]
	public void LeavingAScreenClosesEveryPopUpAndBackClosesThePopUpFirst()
	{
		// The tutorial hero unlocks a fighter; without one the fight screen would refuse to open,
		// as the end of this test shows.
		World.Restart(World.GiveTutorialHero);
		TopBar.instance.OpenPopUpSetting();
		TopBar.instance.OpenPopUpUserInfo();
		FromMainMenu.instance.OpenFormFight();
		World.Run(2);
		Assert.Empty(Stack);
		Assert.False(PopUpSetting.instance.gameObject.activeSelf);
		Assert.False(PopUpUserInfo.instance.gameObject.activeSelf);
		Assert.False(FromMainMenu.instance.gameObject.activeSelf);

		TopBar.instance.OpenPopUpSetting();
		// The first back only closes the settings pop-up and stays on the fight screen.
		TopBar.instance.BackForm();
		Assert.Empty(Stack);
		Assert.Equal(FormFight.instance, GUIManager2.formCurrent);
		TopBar.instance.BackForm();
		World.Run(2);
		Assert.Equal(FromMainMenu.instance, GUIManager2.formCurrent);
		Assert.True(GUIManager2.instance.buttonUserInfo.activeSelf);
		Assert.False(GUIManager2.instance.buttonBackHome.activeSelf);

		// With no hero unlocked the fight screen stays shut.
		for (int i = 0; i < Save["bosses"].Count; i++) {
			// Locking every hero sets up the refusal checked below.
			Save["bosses"][i]["unlocked"] = false;
		}
		FromMainMenu.instance.OpenFormFight();
		Assert.Equal(FromMainMenu.instance, GUIManager2.formCurrent);
		Assert.Equal("NO HERO", PopUpWarning.instance.type.text);
	}

	[Fact]
	public void EscapeOnTheMainMenuAsksToQuitUnlessInputIsBlocked()
	{
		World.BootToMenu();
		// While input is blocked the escape key must be ignored.
		GUIManager2.instance.BlockInputFor(1f);
		EngineLoop.SendKey(KeyCode.Escape);
		World.Run(2);
		Assert.Empty(Stack);

		// Fifty frames run past the one-second block before escape is sent again.
		World.Run(50);
		EngineLoop.SendKey(KeyCode.Escape);
		World.Run(2);
		Assert.Equal(PopUpYesNo.instance, Assert.Single(Stack));
		// A second escape closes the quit question instead of answering it.
		EngineLoop.SendKey(KeyCode.Escape);
		World.Run(2);
		Assert.Empty(Stack);
		Assert.False(EngineLoop.QuitRequested);

		EngineLoop.SendKey(KeyCode.Escape);
		World.Run(2);
		PopUpYesNo.instance.OnClickAnswer(true);
		Assert.True(EngineLoop.QuitRequested);
	}

	[Fact]
	public void FirstActivationGivesTheDailyCubeOnceADayAndStartsTheMonthsRewardRound()
	{
		// An empty folder makes this boot the first one, which triggers the daily and monthly
		// rewards.
		string folder = World.NewDataFolder();
		World.BootToMenu(folder);
		World.Run(2);
		Assert.Equal(1, Save["gacha"]["gacha_daily"].ToInt());
		Assert.Equal(DateTime.Now.Day, Save["day"].ToInt());
		Assert.Equal(DateTime.Now.Month, Save["dailyReward"]["month"].ToInt());
		Assert.Equal(1, Save["dailyReward"]["indexRound"].ToInt());
		Assert.True(FromMainMenu.instance.icon_AttentionCube.activeSelf);
		Assert.True(FromMainMenu.instance.icon_AttentionDailyReward.activeSelf);

		// The cubes are opened; a second start the same day gives no other daily one.
		Save["gacha"]["gacha_daily"] = Save["gacha"]["gacha_tutorial"] = 0;
		// Saving first makes the second boot read the zeroed cubes from disk.
		ConfigManager.SaveGame();
		World.BootToMenu(folder);
		World.Run(2);
		Assert.Equal(0, Save["gacha"]["gacha_daily"].ToInt());
		Assert.Equal(1, Save["dailyReward"]["indexRound"].ToInt());
		Assert.False(FromMainMenu.instance.icon_AttentionCube.activeSelf);

		Save["gold"] = 777;
		TopBar.instance.RefreshResource();
		Assert.Equal("777", TopBar.instance.goldText.text);
	}

	[Fact]
	public void APlayerOfTheOldVersionIsRestoredAndWelcomedAsVeteranANewOneAsRookie()
	{
		// The first pass is a new player and the second an old one, each in a fresh folder.
		foreach (bool oldPlayer in new[] { false, true }) {
			string folder = World.NewDataFolder();
			World.BootToMenu(folder);
			Save["skippedTutorialGUI"] = true;
			ConfigManager.SaveGame();
			if (oldPlayer) {
				// The old version's save is read from PlayerPrefs under "GameSave"; its 500 gold
				// should be added to the new save.
				PlayerPrefs.SetString("GameSave", "{\"gold\": 500, \"diamond\": 7}");
				PlayerPrefs.Save();
			}
			// Gold is taken after the first boot so that only the restore can change it.
			int gold = Save["gold"].ToInt();

			World.BootToMenu(folder);
			World.Run(2);
			Assert.Contains(oldPlayer ? "Veteran" : "Rookie", PopUpWarning.instance.info.text);
			Assert.Equal(gold + (oldPlayer ? 500 : 0), Save["gold"].ToInt());
			Assert.Equal(oldPlayer, Save["titles"].ContainsString("Veteran"));
			Assert.True(Save["displayedWelcome21"].ToBool());
		}
	}

	[Fact]
	public void VideoGiftGivesRandomRewardsAfterEveryVideo()
	{
		World.BootToMenu();
		// Gold, diamonds and heal_1 count are joined into one string, so a change in any of them
		// makes it differ.
		Func<string> wealth = () => Save["gold"] + "/" + Save["diamond"] + "/" + ConfigManager.GetInventoryItemQuantity("heal_1");
		Button gift = FromMainMenu.instance.btnVideoReward;
		for (int video = 0; video < 2; video++) {
			// The gift button invites the tap every time.
			Assert.True(gift.gameObject.activeInHierarchy && gift.interactable);
			Assert.True(FromMainMenu.instance.icon_AttentionVideoGift.activeSelf);
			string before = wealth();
			gift.onClick.Invoke();
			AdVedioCallBack.FinishVideo();
			Assert.NotEqual(before, wealth());
			Assert.Equal(PopUpCongratulation.instance, Stack[Stack.Count - 1]);
			PopUpCongratulation.instance.Close();
			World.Run(2);
		}
	}

	/// <summary>
	/// Both the BGM and SFX parameters are read through the mixer behind the BGM group.
	/// </summary>
	static float Volume(string name)
	{
		float value;
		AudioManager.instance.mixerGroupBGM.audioMixer.GetFloat(name, out value);
		return value;
	}

	[Fact]
	public void SettingsAreKeptAndAppliedAtTheNextStartAndCreditsCloseWithThem()
	{
		string folder = World.NewDataFolder();
		World.BootToMenu(folder);
		TopBar.instance.OpenPopUpSetting();
		PopUpSetting setting = PopUpSetting.instance;
		Assert.True(setting.toggleBGM.isOn);
		setting.toggleBGM.isOn = false;
		setting.toggleSFX.isOn = false;
		setting.toggleHD.isOn = true;
		// -80 dB is the lowest volume a Unity mixer parameter takes; the toggle applies it at
		// once.
		Assert.Equal(-80f, Volume("BGM_Volume"));

		// There is no SaveGame call here, so the toggles must have stored themselves.
		World.BootToMenu(folder);
		Assert.Equal(-80f, Volume("BGM_Volume"));
		Assert.Equal(-80f, Volume("SFX_Volume"));
		TopBar.instance.OpenPopUpSetting();
		Assert.False(PopUpSetting.instance.toggleBGM.isOn);
		Assert.True(PopUpSetting.instance.toggleHD.isOn);

		PopUpSetting.instance.OpenPopUpCredits();
		Assert.Equal("Version " + Application.version, PopUpCredits.instance.txtVersion.text);
		EngineLoop.SendKey(KeyCode.Escape);
		World.Run(2);
		Assert.Empty(Stack);
	}

	[Fact]
	public void UserInfoShowsTheAccountFiguresAndOpensTheAvatarChoice()
	{
		string folder = World.NewDataFolder();
		World.BootToMenu(folder);
		TopBar.instance.OpenPopUpUserInfo();
		// With no battles in a fresh save the rate shows as 0%.
		Assert.Equal("Win: 0%", PopUpUserInfo.instance.winRateText.text);

		Save["wins"] = 3;
		Save["losses"] = 1;
		Save["accountExp"] = 1234;
		Save["timePlayed"] = 3600;
		Save["galaxy"][0]["planets"][0]["isConquered"] = true;
		ConfigManager.SaveGame();
		World.BootToMenu(folder);
		TopBar.instance.OpenPopUpUserInfo();
		PopUpUserInfo info = PopUpUserInfo.instance;
		Assert.Equal("Exp: 1234", info.expText.text);
		// 3 wins and 1 loss make 4 battles and a win rate of 3/4, shown as 75%.
		Assert.Equal("Total battle: 4", info.totalBattleText.text);
		Assert.Equal("Win: 75%", info.winRateText.text);
		// The shown gold is the daily gold of the one planet marked as conquered.
		Assert.Equal(ConfigManager.CONFIG_GALAXY[0]["planets"][0]["dailyGold"].ToString(), info.goldText.text);
		// 3600 seconds shows as 0 days, 1 hour and 0 minutes; the seconds part is left unchecked.
		Assert.StartsWith("Time play: 0d-1h-0m-", info.timePlayText.text);

		info.OnClickToPopUpAvatarChange();
		PopUpAvatarChange avatar = Assert.IsType<PopUpAvatarChange>(Stack[Stack.Count - 1]);
		// OK closes the avatar choice and leaves the user info on top of the stack.
		avatar.OnClickToOk();
		Assert.Equal(info, Stack[Stack.Count - 1]);
	}
}
