/*
 * Drives the reward, quest, achievement, ad, purchase and analytics flows of the menu and of a
 * match. It checks both the live save in ConfigManager.DATA_GAMESAVE and what the pop-ups show.
 * Most tests boot to the menu, run a few frames, then wrap their actions in a Log. The Log copies
 * console output so the test can search it, and fails on Dispose when any captured line holds
 * "Exception:". Ad, analytics and AppsFlyer outcomes are checked only through the text they print.
 * Writes through Save change the game's state directly.
 */
using System;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RewardsTests
{
	// The game's console lines while a test runs (still written through), to check that no
	// script threw on the job's path and what went to the analytics SDKs.
	sealed class Log : IDisposable
	{
		/// <summary>
		/// The writers in place when the Log is built; Dispose puts these back, so the console
		/// returns to what it was before.
		/// </summary>
		readonly TextWriter oldOut = Console.Out, oldErr = Console.Error;
		readonly StringWriter text = new StringWriter();

		public Log()
		{
			// Each stream is wrapped in a Tee, so output still reaches the original writer while a
			// copy collects in text. Errors and normal lines share one buffer.
			Console.SetOut(new Tee(oldOut, text));
			Console.SetError(new Tee(oldErr, text));
		}

		/// <summary>
		/// The text captured so far; tests read it while the Log is still open.
		/// </summary>
		public string Text { get { return text.ToString(); } }

		public void Dispose()
		{
			Console.SetOut(oldOut);
			Console.SetError(oldErr);
			// Restoring the writers first keeps this assertion's own failure out of the capture.
			// Any "Exception:" printed during the Log's lifetime fails the test, even if the
			// test's own asserts passed.
			Assert.DoesNotContain("Exception:", Text);
		}

		sealed class Tee : StringWriter
		{
			readonly TextWriter a, b;
			public Tee(TextWriter a, TextWriter b) { this.a = a; this.b = b; }
			/// <summary>
			/// Each overridden write goes to a first, then to b; the Tee's own StringWriter buffer
			/// is not read.
			/// </summary>
			public override void Write(char value) { a.Write(value); b.Write(value); }
			public override void Write(string value) { a.Write(value); b.Write(value); }
			public override void WriteLine(string value) { a.WriteLine(value); b.WriteLine(value); }
		}
	}

	/// <summary>
	/// Reads the static on each use, so after a reboot or Restart it refers to the newly loaded
	/// save, not one captured earlier.
	/// </summary>
	static JsonData Save { get { return ConfigManager.DATA_GAMESAVE; } }

	[Fact]
	public void InventoryListsOwnedItemsByCategory()
	{
		World.BootToMenu();
		World.Run(5);
		using (new Log()) {
			ConfigManager.AddItemToInventory("dmg_1", 2);
			FromMainMenu.instance.OpenPopUpInventory();
			World.Run(5);
			PopUpInventory inv = PopUpInventory.instance;
			// Tab indices come from each category id's position in storeCategoryIds, so the test
			// does not depend on their order.
			int potions = Array.IndexOf(ConfigManager.storeCategoryIds, "potions");
			int boosters = Array.IndexOf(ConfigManager.storeCategoryIds, "boosters");
			// Only the tabs whose categories hold items are active: potions from the starting
			// save, and boosters from the two dmg_1 just added. The range filter yields the active
			// tab indices in order.
			Assert.Equal(new[] { potions, boosters }, Enumerable.Range(0, inv.listMenu.items.Count).Where(i => inv.listMenu.items[i].gameObject.activeSelf));
			Assert.Equal(potions, inv.selectedCategoryIndex);
			Assert.Equal(new[] { "heal_1", "revive_1" }, inv.listContent.items.Select(r => ((ListItem_Inventory)r).iconId));

			// Clicking the boosters tab through its Button swaps the content list in the same
			// frame, with no World.Run between.
			inv.listMenu.items[boosters].GetComponent<Button>().onClick.Invoke();
			ListItem_Inventory row = (ListItem_Inventory)Assert.Single(inv.listContent.items);
			Assert.Equal("dmg_1", row.iconId);
			Assert.Equal("x2", row.txtQuantity.text);
			Assert.True(inv.listMenu.items[boosters].isSelected);
			Assert.False(inv.listMenu.items[potions].isSelected);

			// Once its items are used up, a category's tab is hidden and the first shown is selected.
			inv.Close();
			// Adding -2 removes both dmg_1 items, leaving the boosters category empty.
			ConfigManager.AddItemToInventory("dmg_1", -2);
			FromMainMenu.instance.OpenPopUpInventory();
			// No frames run before these checks, so the tabs and content are rebuilt inside
			// OpenPopUpInventory itself.
			Assert.False(inv.listMenu.items[boosters].gameObject.activeSelf);
			Assert.Equal(potions, inv.selectedCategoryIndex);
			Assert.Equal(2, inv.listContent.items.Count);
		}
	}

	[Fact]
	public void DailyRewardGrantsTodaysSlotOnce()
	{
		World.BootToMenu();
		World.Run(5);
		using (new Log()) {
			// The current round is picked by the save's indexRound. Each slot is an array read as
			// [0] kind, [1] currency or item id, and [2] amount.
			JsonData round = ConfigManager.CONFIG_DailyReward["dailyReward"][Save["dailyReward"]["indexRound"].ToInt()];
			// The test relies on the round's first slot paying money, so [1] names a currency key
			// in the save.
			Assert.Equal("money", round[0][0].ToString());
			string currency = round[0][1].ToString();
			int before = Save[currency].ToInt();

			// Scenes.DailyRewardButton is a child path under the main menu; invoking its onClick
			// runs the same handler as a tap.
			FromMainMenu.instance.transform.Find(Scenes.DailyRewardButton).GetComponent<Button>().onClick.Invoke();
			World.Run(5);
			Assert.Equal(before + round[0][2].ToInt(), Save[currency].ToInt());
			// A first claim sets dayAmount to 1 and stores today's day of the month, the values a
			// later open compares against.
			Assert.Equal(1, Save["dailyReward"]["dayAmount"].ToInt());
			Assert.Equal(DateTime.Now.Day, Save["dailyReward"]["day"].ToInt());
			Assert.True(PopUpDailyRewards.instance.listDailyRewards[0].imgClaimed.gameObject.activeSelf);
			Assert.False(PopUpDailyRewards.instance.listDailyRewards[1].imgClaimed.gameObject.activeSelf);
			Assert.True(PopUpCongratulation.instance.gameObject.activeSelf);

			PopUpDailyRewards.instance.Close();
			World.Run(20);
			// A second open on the same day leaves the currency and dayAmount as they were, so a
			// slot pays at most once a day.
			FromMainMenu.instance.transform.Find(Scenes.DailyRewardButton).GetComponent<Button>().onClick.Invoke();
			World.Run(5);
			Assert.Equal(before + round[0][2].ToInt(), Save[currency].ToInt());
			Assert.Equal(1, Save["dailyReward"]["dayAmount"].ToInt());
		}
	}

	[Fact]
	public void DailyQuestProgressesAndItsRewardIsClaimedOnce()
	{
		World.BootToMenu();
		World.Run(5);
		using (new Log()) {
			FromMainMenu.instance.OpenPopUpQuest();
			World.Run(5);
			PopUpAchievements popUp = PopUpAchievements.instance;
			ListDailyQuestItem row = (ListDailyQuestItem)Assert.Single(popUp.listDailyQuests.items);
			string id = row.itemData["id"].ToString();
			// A fresh quest has no progress, so its claim button is hidden.
			Assert.False(row.btnClaim.gameObject.activeSelf);

			// One advance completes the quest. TurnOnDailyQuest rebuilds the rows, so the row is
			// fetched again afterwards.
			ConfigManager.AdvanceDailyQuest(id);
			popUp.TurnOnDailyQuest();
			row = (ListDailyQuestItem)popUp.listDailyQuests.items[0];
			Assert.True(row.btnClaim.interactable);
			int gold = Save["gold"].ToInt(), diamond = Save["diamond"].ToInt();
			// The second click pays nothing: the balances below are checked against a single
			// reward.
			row.OnClickClaim();
			row.OnClickClaim();
			World.Run(5);
			JsonData rewards = row.itemData["rewards"]; // the claim drew a new set
			Assert.Equal(gold + rewards["gold"].ToInt(), Save["gold"].ToInt());
			Assert.Equal(diamond + rewards["diamond"].ToInt(), Save["diamond"].ToInt());
			Assert.True(row.itemData["isClaimed"].ToBool());
			Assert.Equal("CLAIMED", row.txtClaim.text);
		}
	}

	// J19, J20: a mark shows only where the code switches it on: the highlight on the selected tab
	// alone, the claimed mark on claimed days alone, no duplicate badge on a reward that is none.
	[Fact]
	public void TabsDaysAndRewardIconsShowTheirMarksOnlyWhereTheyApply()
	{
		World.BootToMenu();
		World.Run(5);
		using (new Log()) {
			ConfigManager.AddItemToInventory("dmg_1", 1);
			FromMainMenu.instance.OpenPopUpInventory();
			World.Run(5);
			PopUpInventory inv = PopUpInventory.instance;
			// activeInHierarchy also needs the parents shown. The two tabs are potions from the
			// start and boosters from the one dmg_1 added.
			Assert.Equal(2, inv.listMenu.items.Count(tab => tab.gameObject.activeInHierarchy));
			// Exactly one tab shows its objSelected highlight, and it is the selected one.
			Assert.Equal(new[] { inv.listMenu.items[inv.selectedCategoryIndex] }, inv.listMenu.items.Where(tab => tab.objSelected.activeInHierarchy));
			inv.Close();
			World.Run(20);

			FromMainMenu.instance.transform.Find(Scenes.DailyRewardButton).GetComponent<Button>().onClick.Invoke();
			World.Run(5);
			ListItemIcon[] days = PopUpDailyRewards.instance.listDailyRewards;
			// After today's first claim, only day 0 carries the claimed mark.
			Assert.Equal(new[] { 0 }, Enumerable.Range(0, days.Length).Where(i => days[i].imgClaimed.gameObject.activeInHierarchy));
			Assert.DoesNotContain(days, day => day.duplicatedObj.activeInHierarchy);
			// The congratulation pop-up lists exactly one reward, today's slot, with its duplicate
			// badge off.
			ListItemIcon reward = (ListItemIcon)Assert.Single(PopUpCongratulation.instance.listRewards.items);
			Assert.True(reward.gameObject.activeInHierarchy);
			Assert.False(reward.duplicatedObj.activeInHierarchy);
		}
	}

	// J21: claiming the new player's tutorial quest draws the day's normal set; claiming a normal
	// quest of that set leaves the others as they are.
	[Fact]
	public void TheTutorialQuestGivesWayToADailySetAndANormalClaimKeepsTheSet()
	{
		// The setup callback prepares the save for the restarted game. It skips the tutorials and
		// sets 1000 diamonds, enough for the paid refreshes below.
		World.Restart(() => {
			World.SkipTutorials();
			Save["diamond"] = 1000;
		});
		World.Run(50);
		using (new Log()) {
			FromMainMenu.instance.OpenPopUpQuest();
			World.Run(5);
			PopUpAchievements popUp = PopUpAchievements.instance;
			ListDailyQuestItem row = (ListDailyQuestItem)Assert.Single(popUp.listDailyQuests.items);
			Assert.Equal("tutorialQuest1", row.itemData["id"].ToString());
			ConfigManager.AdvanceDailyQuest("tutorialQuest1");
			popUp.TurnOnDailyQuest();
			row = (ListDailyQuestItem)popUp.listDailyQuests.items[0];
			Assert.True(row.btnClaim.gameObject.activeInHierarchy && row.btnClaim.interactable);
			row.OnClickClaim();
			World.Run(5);
			JsonData normal = ConfigManager.CONFIG_DailyQuest["quests"];
			// After the tutorial claim, the save holds numQuestsPerDay normal quests plus the
			// bonus entry. Every normal id comes from the quests config, and the draw time is
			// today's midnight ticks.
			Assert.Equal(ConfigManager.CONFIG_DailyQuest["numQuestsPerDay"].ToInt() + 1, Save["dailyQuests"].Count);
			Assert.All(Save["dailyQuests"].Keys.Where(k => k != "bonus"), id => Assert.True(normal.ContainsKey(id)));
			Assert.Equal(DateTime.Today.Ticks, Save["dailyQuestRandomTime"].ToLong());

			// A set holding the stat upgrade quest, redrawn for diamonds; the quest is done and claimed.
			PopUpCongratulation.instance.Close();
			World.Run(20);
			popUp.TurnOnDailyQuest();
			// Each refresh redraws the set, paying diamonds, until it contains upgradeStat. No
			// pass may open the yes/no prompt for lack of diamonds.
			while (!Save["dailyQuests"].ContainsKey("upgradeStat")) {
				popUp.OnClickRefresh();
				Assert.False(PopUpYesNo.instance.isOpened);
			}
			// Passing the quest's own times target lets one update complete it.
			ConfigManager.UpdateDailyQuests_UpgradeStat("Health", Save["dailyQuests"]["upgradeStat"]["vars"]["times"].ToInt());
			// The sorted keys before the claim are compared after it, showing that a normal claim
			// replaces no quest.
			string[] set = Save["dailyQuests"].Keys.OrderBy(k => k).ToArray();
			popUp.TurnOnDailyQuest();
			row = popUp.listDailyQuests.items.Cast<ListDailyQuestItem>().First(r => r.itemData["id"].ToString() == "upgradeStat");
			Assert.True(row.btnClaim.gameObject.activeInHierarchy && row.btnClaim.interactable);
			row.OnClickClaim();
			World.Run(5);
			Assert.Equal(set, Save["dailyQuests"].Keys.OrderBy(k => k));
			Assert.True(Save["dailyQuests"]["upgradeStat"]["isClaimed"].ToBool());
		}
	}

	[Fact]
	public void AchievementUnlocksWithANoticeAndIsClaimedFromItsTab()
	{
		World.BootToMenu();
		World.Run(5);
		using (new Log()) {
			// Tops gold up so GoldGained reaches exactly 1000; with 300 already gained, 700 is
			// added. That completes achievementGoldMiner0, stored as progress 100, and raises the
			// corner notice.
			ConfigManager.AddCurrency(CurrencyType.gold, 1000 - ConfigManager.GoldGained);
			Assert.Equal(100, Save["achievements"]["achievementGoldMiner0"]["progress"].ToInt());
			Assert.True(CornerNotification.instance.panel.activeSelf);
			Assert.Equal("GOLD MINER I", CornerNotification.instance.txtTitle.text);

			FromMainMenu.instance.OpenPopUpQuest();
			World.Run(5);
			PopUpAchievements.instance.TurnOnAchievement();
			ListAchievementItem row = PopUpAchievements.instance.listAchievement.items.Cast<ListAchievementItem>().First(r => r.itemData["id"].ToString() == "achievementGoldMiner0");
			Assert.True(row.btnClaim.interactable);
			int diamond = Save["diamond"].ToInt();
			row.OnClickClaim();
			World.Run(5);
			// Claiming this achievement gives 10 diamonds.
			Assert.Equal(diamond + 10, Save["diamond"].ToInt());
			Assert.True(Save["achievements"]["achievementGoldMiner0"]["isClaimed"].ToBool());
			// After 300 frames, the corner notice has hidden itself.
			World.Run(300);
			Assert.False(CornerNotification.instance.panel.activeSelf);
		}
	}

	[Fact]
	public void AdsFailToLoadWithNoNetworkAndTheNativeBridgeAnswers()
	{
		// The Log opens before booting, so the ad requests and analytics events made at startup
		// are captured.
		using (Log log = new Log()) {
			World.BootToMenu();
			World.Run(5);
			// With no network the interstitial does not load and CheckAds gives false; the failure
			// shows only as an analytics line.
			Assert.False(AdmobManager.Instance.CheckAds());
			Assert.Contains("Analytics event: AdmobInterRequestFailed", log.Text);
			// result starts at SUCCESS, so the assert below proves the callback ran at once and
			// set NOT_DONE.
			AdsCallback.RESULT result = AdsCallback.RESULT.SUCCESS;
			AdmobManager.Instance.ShowRewardBasedVideo(ac => result = ac.result);
			Assert.Equal(AdsCallback.RESULT.NOT_DONE, result);
			Assert.True(PopUpWarning.instance.gameObject.activeSelf);

			FromMainMenu.instance.Open();
			World.Run(2);
			Assert.False(AdPayCallback.menuFlag);
			Assert.Contains("delayed ad at position 15", log.Text);

			string paid = null;
			AdPayCallback.Instance.SetCallback(s => paid = s);
			// With this input the callback receives "ok", and PlayerPrefs NoAds becomes 1.
			AdPayCallback.Instance.handleResult("1,diamond1,ok");
			Assert.Equal("ok", paid);
			Assert.Equal(1, PlayerPrefs.GetInt("NoAds"));
		}
	}

	[Fact]
	public void OverTheMatchAVideoThatWillNotLoadIsToldOnItsPopUpAndPausingBringsTheScreenAd()
	{
		// A player past the tutorials starts a match once the loading bar has gone.
		World.Restart(() => Save["skippedTutorialGUI"] = Save["skippedTutorial"] = true);
		// The match starts only after the loading bar object is inactive; the next line waits for
		// GameManager.isGameStarted.
		World.RunUntil(() => !SceneLoadingBar.instance.gameObject.activeSelf);
		GUIManager2.instance.StartGame(GameType.Training, "Map0_1");
		World.RunUntil(() => GameManager.isGameStarted, 3000);
		using (Log log = new Log()) {
			// Four video requests with no video loaded. After them, the misc pop-up reads VIDEO
			// NOT LOADED and the input blocker is up.
			for (int i = 0; i < 4; i++) {
				AdmobManager.Instance.ShowRewardBasedVideo(null);
			}
			PopUpMisc misc = IngameGUIManager.instance.popUpMisc;
			Assert.True(misc.isOpened);
			Assert.Equal("VIDEO NOT LOADED", misc.txtTitle.text);
			Assert.True(IngameGUIManager.instance.inputBlocker.activeSelf);
			misc.OnClickYes();
			Assert.False(misc.gameObject.activeSelf);
			// The blocker stays a while after the pop-up is hidden and is gone within 200 frames.
			World.Run(200);
			Assert.False(IngameGUIManager.instance.inputBlocker.activeSelf);

			// The screen ad after a pause comes late: it is not logged after 200 frames but is
			// after 300, by which time AdPayCallback.pause is false again.
			GameManager.instance.OnPauseClicked();
			World.Run(200);
			Assert.DoesNotContain("screen ad at position 11", log.Text);
			World.Run(100);
			Assert.False(AdPayCallback.pause);
			Assert.Contains("screen ad at position 11", log.Text);
		}
	}

	[Fact]
	public void AnalyticsReportTheNewPlayerAndAppsFlyerTracksAPaidPurchase()
	{
		using (Log log = new Log()) {
			World.BootToMenu();
			World.Run(5);
			// The NewPlayer event carries the save's playerId with its hyphens replaced by
			// underscores.
			Assert.Contains("Analytics event: NewPlayer (val=" + Save["playerId"].ToString().Replace("-", "_") + ")", log.Text);

			// PayNextPurchase lets the next purchase through the purchasing module succeed.
			// Without it the purchase fails, as ADiamondPackIsGrantedOnlyWhenPaid shows.
			UnityEngine.Purchasing.StandardPurchasingModule.PayNextPurchase();
			Purchaser.Instance.BuyProductID("diamond1");
			World.Run(5);
			Assert.Contains("AppsFlyer event: af_purchase {af_revenue=1, af_content_id=diamond1, af_currency=USD}", log.Text);
			Assert.Equal(1, Save["IAP"]["packs"]["diamond1"].ToInt());
		}
	}

	[Fact]
	public void AnalyticsStayOffForPlayersFromBeforeTheAnalyticVersionAndForDebugLogins()
	{
		// A separate data folder lets the edited startVersion carry into the second boot.
		string folder = World.NewDataFolder();
		World.BootToMenu(folder);
		// Marks the player as having started on an older version. After rebooting from this
		// folder, even an explicit ReportEvent prints no analytics line.
		Save["startVersion"] = "2.1.9";
		ConfigManager.SaveGame();
		using (Log log = new Log()) {
			World.BootToMenu(folder);
			World.Run(5);
			AnalyticManager.Instance.ReportEvent("Probe");
			Assert.DoesNotContain("Analytics event:", log.Text);
		}

		World.BootToMenu();
		Save["debugLogin"] = 0;
		// A fresh boot with debugLogin 0 and RefreshLoginDebug called also keeps analytics silent;
		// no frames run before the probe.
		ConfigManager.RefreshLoginDebug();
		using (Log log = new Log()) {
			AnalyticManager.Instance.ReportEvent("Probe");
			Assert.DoesNotContain("Analytics event:", log.Text);
		}
	}

	[Fact]
	public void DailyRewardSlotsGrantPotionsAndCubesAndNothingAfterTheRoundsLastDay()
	{
		World.BootToMenu();
		World.Run(5);
		using (new Log()) {
			JsonData round = ConfigManager.CONFIG_DailyReward["dailyReward"][Save["dailyReward"]["indexRound"].ToInt()];
			foreach (string kind in new[] { "potion", "gacha" }) {
				// Picks the first of the round's 28 slots whose kind is potion, then gacha; First
				// throws if the round has none.
				int slot = Enumerable.Range(0, 28).First(i => round[i][0].ToString() == kind);
				string id = round[slot][1].ToString();
				// Potions are counted in the inventory, cubes in the save's gacha map under the
				// slot's id.
				int before = kind == "potion" ? ConfigManager.GetInventoryItemQuantity(id) : Save["gacha"][id].ToInt();
				Save["dailyReward"]["dayAmount"] = slot;
				// dayAmount is set to the slot index and day to a different day of the month, so
				// the next open pays that slot. On the 28th this gives 28 % 28 + 1 = 1; on the 5th
				// it gives 6, never today.
				Save["dailyReward"]["day"] = DateTime.Now.Day % 28 + 1;
				// Open grants at once: the quantity is read right after, with no frames run.
				PopUpDailyRewards.instance.Open();
				int after = kind == "potion" ? ConfigManager.GetInventoryItemQuantity(id) : Save["gacha"][id].ToInt();
				Assert.Equal(before + round[slot][2].ToInt(), after);
				Assert.Equal(slot + 1, Save["dailyReward"]["dayAmount"].ToInt());
				PopUpDailyRewards.instance.Close();
				World.Run(20);
			}

			// dayAmount 28 means every slot of the round is claimed. The open then pays nothing
			// and shows no congratulation or glow border, but still stamps today's day.
			Save["dailyReward"]["dayAmount"] = 28;
			Save["dailyReward"]["day"] = DateTime.Now.Day % 28 + 1;
			PopUpCongratulation.instance.Close();
			World.Run(20);
			PopUpDailyRewards.instance.Open();
			Assert.False(PopUpCongratulation.instance.isOpened);
			Assert.False(PopUpDailyRewards.instance.rtGlowBorder.gameObject.activeSelf);
			Assert.Equal(DateTime.Now.Day, Save["dailyReward"]["day"].ToInt());
		}
	}

	[Fact]
	public void QuestsAreRedrawnDailyOrForRisingDiamondsAndWithoutThemTheStoreIsOffered()
	{
		World.BootToMenu();
		World.Run(5);
		using (new Log()) {
			// Quests drawn yesterday are drawn anew on opening, for free.
			Save["dailyQuestRandomTime"] = DateTime.Today.AddDays(-1).Ticks;
			int diamond = Save["diamond"].ToInt();
			FromMainMenu.instance.OpenPopUpQuest();
			World.Run(5);
			PopUpAchievements popUp = PopUpAchievements.instance;
			Assert.Equal(ConfigManager.CONFIG_DailyQuest["numQuestsPerDay"].ToInt() + 1, popUp.listDailyQuests.items.Count);
			Assert.Equal(DateTime.Today.Ticks, Save["dailyQuestRandomTime"].ToLong());
			Assert.Equal(diamond, Save["diamond"].ToInt());

			// cost is the first paid refresh's price and step is added per refresh. With cost 10
			// and step 5, the label reads 10, then 15 after one refresh.
			int cost = ConfigManager.CONFIG_Game["refreshCost"]["dailyQuest"].ToInt(), step = ConfigManager.CONFIG_Game["refreshCostAdd"]["dailyQuest"].ToInt();
			Assert.Equal(cost.ToString(), popUp.txtRefreshCost.text);
			popUp.OnClickRefresh();
			Assert.Equal(diamond - cost, Save["diamond"].ToInt());
			Assert.Equal(1, Save["refreshed"]["dailyQuest"].ToInt());
			Assert.Equal((cost + step).ToString(), popUp.txtRefreshCost.text);

			// Gold earned, potions used and stat upgrades move the quests that ask for them, and
			// each finished quest moves the bonus quest.
			ConfigManager.AddCurrency(CurrencyType.gold, 1000);
			ConfigManager.AddItemToInventory("heal_1", -2);
			ConfigManager.UpdateDailyQuests_UpgradeStat("hp", 3);
			// Each normal quest either tracks one of the three actions above and ends at progress
			// 100, or stays at 0. done counts the finished ones, which the bonus quest's timesDone
			// must equal.
			JsonData quests = ConfigManager.dailyQuestsData;
			int done = 0;
			foreach (string id in quests.Keys.Where(k => k != "bonus")) {
				JsonData vars = quests[id]["vars"];
				bool moved = vars.ContainsKey("gainId") || vars.ContainsKey("useId") || vars.ContainsKey("upgradeStat");
				done += moved ? 1 : 0;
				Assert.Equal(moved ? 100 : 0, quests[id]["progress"].ToInt());
			}
			Assert.Equal(done, quests["bonus"]["timesDone"].ToInt());

			// The diamonds now equal cost, but the price has risen to cost plus step, so the
			// refresh is refused. Nothing is spent and the yes/no prompt opens; answering yes
			// opens the store on its diamond category.
			Save["diamond"] = cost;
			popUp.OnClickRefresh();
			Assert.Equal(cost, Save["diamond"].ToInt());
			Assert.True(PopUpYesNo.instance.isOpened);
			PopUpYesNo.instance.OnClickAnswer(true);
			World.Run(20);
			Assert.True(PopUpStore.instance.isOpened);
			Assert.Equal("diamond", ConfigManager.storeCategoryIds[PopUpStore.instance.selectedCategoryIndex]);
		}
	}

	[Fact]
	public void AnAchievementUnlockedWhileItsTabWasShownCanBeClaimedAndOpensTheNextStep()
	{
		World.BootToMenu();
		World.Run(5);
		using (new Log()) {
			FromMainMenu.instance.OpenPopUpQuest();
			World.Run(5);
			PopUpAchievements popUp = PopUpAchievements.instance;
			popUp.TurnOnAchievement();
			// Finds a row by achievement id, or null when absent. It reads the list at call time,
			// so it sees each rebuild.
			Func<string, ListAchievementItem> row = id => popUp.listAchievement.items.Cast<ListAchievementItem>().FirstOrDefault(r => r.itemData["id"].ToString() == id);
			// The gold miner's next step is not listed before the first one is reached.
			Assert.Null(row("achievementGoldMiner1"));

			ConfigManager.AddCurrency(CurrencyType.gold, 1000 - ConfigManager.GoldGained);
			// Reopening the tab rebuilds the rows. GoldMiner0 is then claimable and GoldMiner1 is
			// listed.
			popUp.TurnOnAchievement();
			Assert.True(row("achievementGoldMiner0").btnClaim.gameObject.activeInHierarchy);
			Assert.True(row("achievementGoldMiner0").btnClaim.interactable);
			Assert.NotNull(row("achievementGoldMiner1"));
		}
	}
}
