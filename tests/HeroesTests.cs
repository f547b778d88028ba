using System;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class HeroesTests
{
	static JsonData Hero(string id) { return ConfigManager.DATA_GAMESAVE["bosses"][id]; }

	// The menu, then the upgrade screen of a hero.
	static FormUpdate OpenUpgrade(string heroId = "Goku")
	{
		World.BootToMenu();
		return OpenUpgradeInMenu(heroId);
	}

	// The hero list as the main menu's hero button opens it, then the hero's upgrade screen.
	static FormUpdate OpenUpgradeInMenu(string heroId = "Goku")
	{
		FromMainMenu.instance.OpenFormHero();
		World.Run(10);
		FormHero.instance.ShowHeroActive(FormHero.instance.cardHero.First(c => c.idHero == heroId));
		FormHero.instance.OpenFormPowerUp();
		World.Run(10);
		return FormUpdate.instance;
	}

	[Fact]
	public void HeroListShowsUnlockedHeroesFirstWithTheirPower()
	{
		World.Restart(World.GiveTutorialHero);
		FromMainMenu.instance.OpenFormHero();
		World.Run(10);
		FormHero form = FormHero.instance;
		Assert.Equal(GUIManager2.formCurrent, form);
		Assert.Equal(ConfigManager.DATA_GAMESAVE["bosses"].Count, form.cardHero.Length);
		Assert.Equal("Goku", form.cardHero[0].idHero);
		Assert.True(form.cardHero[0].openObject.activeSelf);
		Assert.True(form.cardHero[1].lockObject.activeSelf);
		Assert.Equal(HeroStats.GetPlayerHeroStats("Goku", GameType.Versus).powerRating + "", form.cardHero[0].powerUp.text);
		Assert.Equal("Goku", form.idHeroActive);
		Assert.True(form.buttonUpgrade.interactable);

		form.cardHero[3].toggle.isOn = true;
		Assert.Equal(form.cardHero[3].idHero, form.idHeroActive);
		Assert.False(form.buttonUpgrade.interactable);
		Assert.Equal(form.idHeroActive, form.h2a.heroT.name);
		Assert.Equal(ConfigManager.CONFIG_CHARACTERS[form.idHeroActive]["name"].ToString(), form.nameHero.text);
		form.openSortTab();
		Assert.True(form.sortName.gameObject.activeSelf);
	}

	[Fact]
	public void StatUpgradeSpendsGoldAndRepRunsItsTimeAndFinishes()
	{
		string folder = World.NewDataFolder();
		World.BootToMenu(folder);
		Hero("Goku")["upgrades"]["Health"] = 10; // rank C: a step of some minutes
		FormUpdate form = OpenUpgradeInMenu();
		IndexUpdate health = form.indexUpdate[0];
		int gold = ConfigManager.DATA_GAMESAVE["gold"].ToInt(), rep = ConfigManager.DATA_GAMESAVE["rep"].ToInt();
		int goldCost = health.CostGoldUpdate(), repCost = health.CostRepUpdate();
		form.OpenPopUpUpgradeIndex(health);
		Assert.True(form.popUpUpgradeIndex.buttonUpgrade.interactable);
		form.popUpUpgradeIndex.ClosePopUp();
		Assert.Equal(gold - goldCost, ConfigManager.DATA_GAMESAVE["gold"].ToInt());
		Assert.Equal(rep - repCost, ConfigManager.DATA_GAMESAVE["rep"].ToInt());
		Assert.True(ConfigManager.DATA_GAMESAVE["upgrading"]["Goku"].ContainsKey("Health"));

		// The game restarts while the upgrade runs; the row counts it down.
		World.BootToMenu(folder);
		form = OpenUpgradeInMenu();
		health = form.indexUpdate[0];
		Assert.True(health.updateProcess.activeSelf);
		Assert.EndsWith("s", health.textTimeUpdate.text);
		Assert.Equal(10, Hero("Goku")["upgrades"]["Health"].ToInt());

		// Time passes: the stored end of the upgrade is behind us.
		health.OpenPopUpSkipUpgrade(health);
		ConfigManager.GetUpgradingStat("Goku", "Health").endTime = DateTime.Now.AddSeconds(-1);
		health.UpdateTimes();
		World.Run(5);
		Assert.False(form.popUpSkipUpgrade.isOpened);
		Assert.Equal(11, Hero("Goku")["upgrades"]["Health"].ToInt());
		Assert.Equal(1, health.levelUpdate);
		Assert.False(health.updateProcess.activeSelf);
		Assert.Null(ConfigManager.GetUpgradingStat("Goku", "Health"));
	}

	[Fact]
	public void UpgradeNeedsGoldRepAndTheHeroRank()
	{
		FormUpdate form = OpenUpgrade();
		ConfigManager.DATA_GAMESAVE["gold"] = 0;
		TopBar.instance.RefreshResource();
		form.OpenPopUpUpgradeIndex(form.indexUpdate[0]);
		Assert.False(form.popUpUpgradeIndex.buttonUpgrade.interactable);
		form.popUpUpgradeIndex.ClosePopUp();
		Assert.Equal(100, ConfigManager.DATA_GAMESAVE["rep"].ToInt());
		Assert.Null(ConfigManager.GetUpgradingStat("Goku", "Health"));

		// Level 9 of rank D: the next step needs hero level 1.
		ConfigManager.DATA_GAMESAVE["gold"] = 100000;
		TopBar.instance.RefreshResource();
		Hero("Goku")["upgrades"]["Armor"] = 9;
		form.LoadDataUpgrade();
		form.indexUpdate[2].Enable();
		form.OpenPopUpUpgradeIndex(form.indexUpdate[2]);
		Assert.False(form.popUpUpgradeIndex.buttonUpgrade.interactable);
		Assert.Equal("Need 1", form.popUpUpgradeIndex.textUpgrade.text);
	}

	[Fact]
	public void RunningUpgradeIsShortenedByVideoAndSkippedForDiamonds()
	{
		World.BootToMenu();
		Hero("Goku")["upgrades"]["Mana"] = 20; // rank B: a step of about twenty minutes
		FormUpdate form = OpenUpgradeInMenu();
		IndexUpdate mana = form.indexUpdate[1];
		form.OpenPopUpUpgradeIndex(mana);
		form.popUpUpgradeIndex.ClosePopUp();
		DateTime end = ConfigManager.GetUpgradingStat("Goku", "Mana").endTime;
		mana.OpenPopUpSkipUpgrade(mana);
		PopUpSkipUpgrade skip = form.popUpSkipUpgrade;
		Assert.True(skip.isOpened);
		skip.OnClickVideo();
		skip.VideoCallBack(); // the SDK's call at the end of the video
		Assert.Equal(end.AddMinutes(-5), ConfigManager.GetUpgradingStat("Goku", "Mana").endTime);
		World.Run(2);

		int diamond = ConfigManager.DATA_GAMESAVE["diamond"].ToInt();
		Assert.True(mana.skipCost > diamond);
		skip.OnClickSkip();
		Assert.Equal(diamond, ConfigManager.DATA_GAMESAVE["diamond"].ToInt());
		Assert.True(PopUpYesNo.instance.isOpened);
		Assert.Equal(20, Hero("Goku")["upgrades"]["Mana"].ToInt());

		PopUpYesNo.instance.Close();
		ConfigManager.AddCurrency(CurrencyType.diamond, 500);
		int cost = mana.skipCost;
		skip.OnClickSkip();
		Assert.Equal(diamond + 500 - cost, ConfigManager.DATA_GAMESAVE["diamond"].ToInt());
		Assert.Equal(21, Hero("Goku")["upgrades"]["Mana"].ToInt());
		Assert.False(skip.isOpened);
		World.Run(3);
		Assert.Equal(1, mana.levelUpdate);
		Assert.False(mana.updateProcess.activeSelf);
	}

	[Fact]
	public void ExpFillsTheBarAndRankUpRaisesTheHeroLevel()
	{
		World.Restart(World.GiveTutorialHero);
		ConfigManager.AddExp("Goku", 150);
		Assert.Equal(1.25f, ConfigManager.GetHeroLevelByExp("Goku"));
		FormUpdate form = OpenUpgradeInMenu();
		Assert.True(form.btnRankUp.gameObject.activeSelf);
		form.OpenPopUpRankUp();
		Assert.True(form.popUpRankUp.isOpened);
		form.popUpRankUp.OnClickRankUp();
		Assert.Equal(1, ConfigManager.GetHeroLevel("Goku"));
		Assert.True(PopUpCongratulationRankUp.instance.isOpened);
		Assert.False(form.btnRankUp.gameObject.activeSelf);

		// A galaxy win shares exp with the other team members.
		ConfigManager.DATA_GAMESAVE["teamHeroes"][1] = "Hulk";
		ConfigManager.ShareExp(100, "Goku", true);
		Assert.Equal(100 * ConfigManager.expForTeamMembers, Hero("Hulk")["exp"].ToFloat());
		Assert.Equal(150, Hero("Goku")["exp"].ToFloat());
	}

	[Fact]
	public void EquippedEmblemIsSavedAndRaisesPower()
	{
		string folder = World.NewDataFolder();
		World.BootToMenu(folder);
		FormUpdate form = OpenUpgradeInMenu();
		form.TurnOnEmblem();
		Assert.False(form.emblemActive.activeSelf);
		Assert.True(PopUpWarning.instance.isOpened);

		ConfigManager.DATA_GAMESAVE["equipped"]["emblems"]["2"] = 1; // won in a planet boss fight
		ConfigManager.SaveGame();
		World.BootToMenu(folder);
		form = OpenUpgradeInMenu();
		int power = HeroStats.GetPlayerHeroStats("Goku").powerRating;
		form.TurnOnEmblem();
		Assert.True(form.emblemActive.activeSelf);
		Assert.False(form.emblemList[0].buttonEquipItem.interactable);
		form.emblemList[2].buttonEquipItem.onClick.Invoke();
		Assert.Equal("2", Hero("Goku")["emblem"].ToString());
		Assert.True(HeroStats.GetPlayerHeroStats("Goku").powerRating > power);
		Assert.Contains("(+", form.healthHero.text);

		form.UnequipEmblem();
		Assert.Equal("", Hero("Goku")["emblem"].ToString());
		Assert.Equal(power, HeroStats.GetPlayerHeroStats("Goku").powerRating);
	}

	[Fact]
	public void SkillUnlocksWhenTheUpgradeOfItsStatFinishes()
	{
		World.BootToMenu();
		Hero("Goku")["upgrades"]["Spell"] = 1;
		FormUpdate form = OpenUpgradeInMenu();
		CardCube beam = form.skillList[1]; // skill_2 needs Spell 2
		Assert.True(beam.lockObj.activeSelf);
		Assert.Equal("Spell", beam.unlockSkill[0].nameUnlockSkill.text);
		form.ClickToUnlock(beam);
		Assert.True(form.indexUpdate[5].twn_AlphaEffect.enabled);

		IndexUpdate spell = form.indexUpdate[5];
		form.OpenPopUpUpgradeIndex(spell);
		form.popUpUpgradeIndex.ClosePopUp();
		ConfigManager.GetUpgradingStat("Goku", "Spell").endTime = DateTime.Now.AddSeconds(-1);
		spell.UpdateTimes();
		World.Run(5);
		Assert.True(Hero("Goku")["unlockSkill"][1].ToBool());
		Assert.True(PopUpWarning.instance.isOpened);
		Assert.False(beam.lockObj.activeSelf);
		Assert.False(ConfigManager.CheckUnlockSkill("Goku", 3));
	}
}
