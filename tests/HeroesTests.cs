/*
 * Drives the hero list and the upgrade screen, and checks both against the save in
 * ConfigManager.DATA_GAMESAVE and against formulas recomputed from the game configs. Each test
 * boots to the menu, sometimes on a named data folder so a later boot reads the same save, then
 * walks from the hero list to one hero's upgrade screen. Stat upgrades run against a stored end
 * time read through ConfigManager.GetUpgradingStat. An upgrade is finished by moving that time
 * into the past, or waiting it out, and then letting UpdateTimes or a frame run. Ranks, exp,
 * emblems and skills are checked the same way, through screen calls and the save entries they
 * change.
 */
using System;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class HeroesTests
{
	/// <summary>
	/// Reads the hero's entry in the current save on each call, so it follows a reboot.
	/// </summary>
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
		// ShowHeroActive on the hero's card picks which hero the upgrade screen opens for; First
		// throws if no card has that id.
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
		// There is one card per hero in the save; unlocked Goku comes first and the next card
		// shows its lock.
		Assert.Equal(ConfigManager.DATA_GAMESAVE["bosses"].Count, form.cardHero.Length);
		Assert.Equal("Goku", form.cardHero[0].idHero);
		Assert.True(form.cardHero[0].openObject.activeSelf);
		Assert.True(form.cardHero[1].lockObject.activeSelf);
		// Power: the six stats weighted (Health and Mana 1 each) over six; the new hero has level 0, no
		// upgrades and no Armor, Resist, Melee or Spell of its own.
		JsonData goku = ConfigManager.CONFIG_CHARACTERS["Goku"];
		// Worked: with a health of 600 and a mana of 300 from base times bonus, the card shows
		// round(900 / 6) = 150.
		float health = ConfigManager.CONFIG_Game["baseHealth"].ToFloat() * goku["healthBonus"].ToFloat();
		float mana = ConfigManager.CONFIG_Game["baseMana"].ToFloat() * goku["manaBonus"].ToFloat();
		Assert.Equal(Mathf.RoundToInt((health + mana) / 6) + "", form.cardHero[0].powerUp.text);
		Assert.Equal("Goku", form.idHeroActive);
		Assert.True(form.buttonUpgrade.interactable);

		// Switching another card's toggle on makes that hero active, fills the name and model from
		// its config and disables upgrading for it.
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
		// A named folder is used so the boot below can reopen the same save.
		string folder = World.NewDataFolder();
		World.BootToMenu(folder);
		Hero("Goku")["upgrades"]["Health"] = 10; // rank C: a step of some minutes
		FormUpdate form = OpenUpgradeInMenu();
		IndexUpdate health = form.indexUpdate[0];
		int gold = ConfigManager.DATA_GAMESAVE["gold"].ToInt(), rep = ConfigManager.DATA_GAMESAVE["rep"].ToInt();
		// Level 10 costs upgradePriceBase * upgradePriceRate^10 gold, and the row asks upgradeRepPerGold of it in rep.
		int goldCost = Mathf.RoundToInt(ConfigManager.CONFIG_Game["upgradePriceBase"].ToFloat() * Mathf.Pow(ConfigManager.CONFIG_Game["upgradePriceRate"].ToFloat(), 10));
		int repCost = Mathf.RoundToInt(goldCost * ConfigManager.CONFIG_Game["upgradeRepPerGold"].ToFloat());
		form.OpenPopUpUpgradeIndex(health);
		Assert.True(form.popUpUpgradeIndex.buttonUpgrade.interactable);
		// The charge is checked only after ClosePopUp, and the running upgrade is then listed
		// under upgrading for Goku.
		form.popUpUpgradeIndex.ClosePopUp();
		Assert.Equal(gold - goldCost, ConfigManager.DATA_GAMESAVE["gold"].ToInt());
		Assert.Equal(rep - repCost, ConfigManager.DATA_GAMESAVE["rep"].ToInt());
		Assert.True(ConfigManager.DATA_GAMESAVE["upgrading"]["Goku"].ContainsKey("Health"));

		// The game restarts while the upgrade runs; the row counts it down.
		World.BootToMenu(folder);
		form = OpenUpgradeInMenu();
		health = form.indexUpdate[0];
		Assert.True(health.updateProcess.activeSelf);
		// The remaining time text ends in s, and the stored level stays at 10 while the upgrade
		// runs.
		Assert.EndsWith("s", health.textTimeUpdate.text);
		Assert.Equal(10, Hero("Goku")["upgrades"]["Health"].ToInt());

		// Time passes: the stored end of the upgrade is behind us.
		health.OpenPopUpSkipUpgrade(health);
		// Moving the stored endTime one second into the past and calling UpdateTimes finishes the
		// upgrade: the open skip popup closes, Health reaches 11 and the running entry is removed.
		ConfigManager.GetUpgradingStat("Goku", "Health").endTime = DateTime.Now.AddSeconds(-1);
		health.UpdateTimes();
		World.Run(5);
		Assert.False(form.popUpSkipUpgrade.isOpened);
		Assert.Equal(11, Hero("Goku")["upgrades"]["Health"].ToInt());
		// levelUpdate reads 1 at level 11 here, as it does at level 21 in the mana test.
		Assert.Equal(1, health.levelUpdate);
		Assert.False(health.updateProcess.activeSelf);
		Assert.Null(ConfigManager.GetUpgradingStat("Goku", "Health"));
	}

	[Fact]
	public void UpgradeNeedsGoldRepAndTheHeroRank()
	{
		FormUpdate form = OpenUpgrade();
		// With no gold the upgrade button stays disabled and nothing is charged, so rep stays at
		// 100.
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
		// The save is edited directly, so the data is reloaded and the Armor row enabled again
		// before its popup is opened.
		form.LoadDataUpgrade();
		form.indexUpdate[2].Enable();
		form.OpenPopUpUpgradeIndex(form.indexUpdate[2]);
		Assert.False(form.popUpUpgradeIndex.buttonUpgrade.interactable);
		// The button label names the hero level needed, 1, in place of a price.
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
		// FinishVideo completes the ad video, and its reward takes five minutes off the running
		// upgrade's end time.
		AdVedioCallBack.FinishVideo();
		Assert.Equal(end.AddMinutes(-5), ConfigManager.GetUpgradingStat("Goku", "Mana").endTime);
		World.Run(2);

		int diamond = ConfigManager.DATA_GAMESAVE["diamond"].ToInt();
		// A skip that costs more diamonds than the player owns spends none, opens the yes/no popup
		// and leaves Mana at 20.
		Assert.True(mana.skipCost > diamond);
		skip.OnClickSkip();
		Assert.Equal(diamond, ConfigManager.DATA_GAMESAVE["diamond"].ToInt());
		Assert.True(PopUpYesNo.instance.isOpened);
		Assert.Equal(20, Hero("Goku")["upgrades"]["Mana"].ToInt());

		PopUpYesNo.instance.Close();
		ConfigManager.AddCurrency(CurrencyType.diamond, 500);
		int cost = mana.skipCost;
		// With 500 more diamonds the skip charges skipCost and finishes at once: Mana reaches 21
		// and the skip popup closes.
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
		// 150 exp gives a level of 1.25 by exp, while the stored hero level rises only on rank up,
		// which the button then offers.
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
		// Hulk gets the shared part, 100 × expForTeamMembers, while Goku's exp stays at the 150
		// given earlier.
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
		// With no emblem owned, the panel stays closed and a warning opens.
		Assert.True(PopUpWarning.instance.isOpened);

		ConfigManager.DATA_GAMESAVE["equipped"]["emblems"]["2"] = 1; // won in a planet boss fight
		// The emblem is saved and the game booted again on the folder, so the equip screen reads
		// it from the stored save.
		ConfigManager.SaveGame();
		World.BootToMenu(folder);
		form = OpenUpgradeInMenu();
		int power = HeroStats.GetPlayerHeroStats("Goku").powerRating;
		form.TurnOnEmblem();
		Assert.True(form.emblemActive.activeSelf);
		// Emblem 0 is not owned, so its equip button is disabled; equipping emblem 2 stores its
		// key on the hero and raises the power rating.
		Assert.False(form.emblemList[0].buttonEquipItem.interactable);
		form.emblemList[2].buttonEquipItem.onClick.Invoke();
		Assert.Equal("2", Hero("Goku")["emblem"].ToString());
		Assert.True(HeroStats.GetPlayerHeroStats("Goku").powerRating > power);
		Assert.Contains("(+", form.healthHero.text);

		// Unequipping clears the key and returns the power to its value before equipping.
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
		// Spell is at 1, so skill_2 is still locked and names Spell as the stat to raise.
		CardCube beam = form.skillList[1]; // skill_2 needs Spell 2
		Assert.True(beam.lockObj.activeSelf);
		Assert.Equal("Spell", beam.unlockSkill[0].nameUnlockSkill.text);
		form.ClickToUnlock(beam);
		// ClickToUnlock points at the Spell row, index 5, by turning on its alpha tween.
		Assert.True(form.indexUpdate[5].twn_AlphaEffect.enabled);

		IndexUpdate spell = form.indexUpdate[5];
		form.OpenPopUpUpgradeIndex(spell);
		form.popUpUpgradeIndex.ClosePopUp();
		// Finishing the Spell upgrade to 2 unlocks skill index 1 and opens a notice; skill 3 stays
		// locked.
		ConfigManager.GetUpgradingStat("Goku", "Spell").endTime = DateTime.Now.AddSeconds(-1);
		spell.UpdateTimes();
		World.Run(5);
		Assert.True(Hero("Goku")["unlockSkill"][1].ToBool());
		Assert.True(PopUpWarning.instance.isOpened);
		Assert.False(beam.lockObj.activeSelf);
		Assert.False(ConfigManager.CheckUnlockSkill("Goku", 3));
	}

	// A player past the tutorials who owns Goku, with the save as the edit leaves it, after a restart.
	static string BootOwner(Action edit = null)
	{
		// Goku is marked unlocked after the tutorials are skipped, so the caller's edit can rely
		// on owning him.
		return World.Restart(() => {
			World.SkipTutorials();
			Hero("Goku")["unlocked"] = true;
			if (edit != null) {
				edit();
			}
		});
	}

	[Fact]
	public void AFinishedUpgradeIsAppliedOnceThoughTheGameIsLeftWithoutQuitting()
	{
		// Health 1 was being raised when the game was quit; the upgrade ended while it was away.
		string folder = BootOwner(() => {
			Hero("Goku")["upgrades"]["Health"] = 1;
			ConfigManager.DATA_GAMESAVE["upgrading"]["Goku"] = JsonMapper.ToObject("{}");
			// The running entry is a start|end pair of DateTime strings, both in the past, so the
			// boot finds the upgrade already over.
			ConfigManager.DATA_GAMESAVE["upgrading"]["Goku"]["Health"] = DateTime.Now.AddMinutes(-2) + "|" + DateTime.Now.AddMinutes(-1);
		});
		// A few frames after boot, the finished upgrade has taken Health from 1 to 2.
		World.Run(5);
		Assert.Equal(2, Hero("Goku")["upgrades"]["Health"].ToInt());

		// The game is left without quitting and started again.
		World.BootToMenu(folder);
		World.Run(5);
		// Booting again on the same folder must not apply the upgrade a second time.
		Assert.Equal(2, Hero("Goku")["upgrades"]["Health"].ToInt());
	}

	[Fact]
	public void AnUpgradeEndingOnTheUpgradeScreenShowsItsNewLevelThere()
	{
		BootOwner();
		FormUpdate form = OpenUpgradeInMenu();
		IndexUpdate health = form.indexUpdate[0];
		form.OpenPopUpUpgradeIndex(health);
		form.popUpUpgradeIndex.ClosePopUp();
		World.Run(2);
		Assert.True(health.updateProcess.activeSelf);

		// The upgrade's time runs out; the screen's next frame comes before the next fixed step.
		DateTime end = ConfigManager.GetUpgradingStat("Goku", "Health").endTime;
		// Real time is waited out, since the end time is compared against the clock.
		while (DateTime.Now < end) {
			System.Threading.Thread.Sleep(50);
		}
		// Half a fixed step runs a frame with no fixed update, so the row must refresh from its
		// per-frame update; Health shows level 1 at once.
		EngineLoop.RunFrame(Time.fixedDeltaTime / 2);
		Assert.False(health.updateProcess.activeSelf);
		Assert.Equal(1, Hero("Goku")["upgrades"]["Health"].ToInt());
		Assert.Equal("1", health.textLevelUpdate.text);
	}

	// A stat's gain from hero level 2 to 3 (upgrade amounts at 20 and 30) from the Upgrades and Game
	// configs, on the upgrade screen's scale: Armor and Resist in percent, Melee and Spell times 100.
	static string RankUpGain(string stat)
	{
		JsonData game = ConfigManager.CONFIG_Game;
		bool percent = stat == "Armor" || stat == "Resist", absolute = stat == "Health" || stat == "Mana";
		Func<int, double> amount = level => {
			if (percent) {
				// level / 10 is integer division, so the factor and the incr entry change only
				// every ten levels; amount(30) uses entry 3 and amount(20) uses entry 2.
				double factor = game["armorInitFactor"].ToFloat() + game["armorTensIncr"].ToFloat() * (level / 10);
				// Worked: with a factor of 0.01 at both levels, 0.3 / 1.3 rounds to 0.231 and 0.2
				// / 1.2 rounds to 0.167, so the gain of 0.064 shows as +6.4%.
				return Math.Round(1000 * factor * level / (1 + factor * level)) / 1000;
			}
			double incr = ConfigManager.CONFIG_Upgrades[stat]["incr"][level / 10].ToFloat();
			// Health and Mana gain incr × level in full. Worked for Melee: incr 5 at level 30 and
			// incr 4 at level 20 give 1.5 and 0.8, and the gain is shown as +70.
			return absolute ? incr * level : Math.Round(10 * incr * level) / 1000;
		};
		double gain = amount(30) - amount(20);
		return "+" + (percent ? Math.Round(gain * 1000) / 10 + "%" : Math.Round(absolute ? gain : gain * 100) + "");
	}

	[Fact]
	public void AHeroWhoseExpReachedTheCapIsOfferedTheRankUpWithItsGainsOnTheUpgradeScale()
	{
		JsonData expLevels = null;
		BootOwner(() => {
			expLevels = ConfigManager.CONFIG_Game["expLevels"];
			Hero("Goku")["level"] = 2;
			// Level 2 with exp at the last entry of expLevels is the cap at which the rank up is
			// offered.
			Hero("Goku")["exp"] = expLevels[expLevels.Count - 1].ToInt();
		});
		FormUpdate form = OpenUpgradeInMenu();
		Assert.True(form.btnRankUp.gameObject.activeInHierarchy && form.btnRankUp.interactable);
		form.btnRankUp.onClick.Invoke();
		PopUpRankUp rankUp = form.popUpRankUp;
		Assert.True(rankUp.isOpened);
		Assert.Equal(new[] { "Health", "Mana", "Armor", "Resist", "Melee", "Spell" }, rankUp.listIndex.Select(r => r.nameCube.text));
		// Each row's gain text must match RankUpGain for its stat, and the congratulations popup
		// after the rank up must show the same gains.
		Assert.Equal(rankUp.listIndex.Select(r => RankUpGain(r.nameCube.text)), rankUp.listIndex.Select(r => r.info.text));

		rankUp.OnClickRankUp();
		Assert.Equal(3, Hero("Goku")["level"].ToInt());
		Assert.Equal(rankUp.listIndex.Select(r => RankUpGain(r.nameCube.text)), PopUpCongratulationRankUp.instance.listIndex.Select(r => r.info.text));
	}
}
