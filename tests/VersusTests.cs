/*
 * Drives versus mode from the main menu through matches, and checks the PvP ranking boards. Each
 * test boots or restarts the game through World, edits the save directly through Save, then calls
 * the forms' handlers and runs frames with World.Run or RunUntil before it asserts on forms, save
 * fields and GameManager's statics. The ranking tests write to the Firebase database and read the
 * boards back through Board. Order matters: OpenVersus waits before its first tap, and WinRound
 * only changes health once the match has started.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Database;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class VersusTests
{
	static JsonData Save { get { return ConfigManager.DATA_GAMESAVE; } }

	/// <summary>
	/// Main menu, then fight screen, then versus, with 5 frames after each call so the form change
	/// takes effect. If PYRO is not unlocked in the save, the player stays on FormFight behind a
	/// warning pop-up, as the second test shows.
	/// </summary>
	static void OpenVersus()
	{
		World.Run(50); // the loading bar's fade-out ends before the player's first tap
		FromMainMenu.instance.OpenFormFight();
		World.Run(5);
		FormFight.instance.OpenFormVersus();
		World.Run(5);
	}

	/// <summary>
	/// One card per entry in the save's bosses, in the carousel's order.
	/// </summary>
	static List<GameObject> Cards { get { return FormVersus2.instance.listCardHero.listComponents; } }

	[Fact]
	public void PickingAHeroInTheCarouselStartsAVersusMatchWithIt()
	{
		World.Restart(World.GiveTutorialHero);
		Save["galaxy"]["PYRO"]["isUnlocked"] = true;
		Save["bosses"]["Thor"]["unlocked"] = true;
		OpenVersus();
		Assert.Equal(FormVersus2.instance, GUIManager2.formCurrent);
		Assert.Equal(Save["bosses"].Count, Cards.Count);
		Assert.Equal(new[] { "Goku", "Thor", "Hulk" }, Cards.Take(3).Select(c => c.GetComponent<CardHero>().idHero));
		// Hulk is not unlocked in this save, so its card shows its lock.
		Assert.True(Cards[2].GetComponent<CardHero>().lockObject.activeSelf);

		Cards[1].GetComponent<HeroVersusScroll>().CheckClick();
		// The selection lands over several frames, so the test waits for idHeroActive rather than
		// checking at once.
		World.RunUntil(() => FormVersus2.idHeroActive == "Thor", 300);
		FormVersus2.instance.OpenFormVSVersus();
		World.Run(5);
		Assert.Equal(FormVSVersus.instance, GUIManager2.formCurrent);
		Assert.Equal("Thor", Save["character"].ToString());

		FormVSVersus.instance.OnClickStartGame();
		// The match is ready once the game scene is active and the player's stats are set; the
		// first match of a run has index 1.
		World.RunUntil(() => SceneManager.GetActiveScene().name == BufferManager.GAME_SCENE && GameManager.char0stats != null, 1000);
		Assert.Equal(GameType.Versus, GameManager.gameType);
		Assert.Equal(1, GameManager.versusGameIndex);
		Assert.Contains(GameManager.mapId, ConfigManager.baseMapIds);
		Assert.Equal("Thor", GameManager.char0stats.heroId);
	}

	[Fact]
	public void VersusIsLockedUntilPyroAndAHeroOnCooldownCostsRisingDiamondsToFree()
	{
		World.Restart(World.GiveTutorialHero);
		OpenVersus();
		Assert.Equal(FormFight.instance, GUIManager2.formCurrent);
		Assert.True(PopUpWarning.instance.gameObject.activeSelf);

		// Unlocks PYRO, gives 15 diamonds and puts Goku to rest. The popup stack is cleared so the
		// warning does not stay over the fight screen.
		Save["galaxy"]["PYRO"]["isUnlocked"] = true;
		Save["diamond"] = 15;
		ConfigManager.AddVersusCooldown("Goku");
		GUIManager2.instance.ClearPopUpStack();
		FormFight.instance.BackForm();
		World.Run(5);
		OpenVersus();
		FormVersus2.instance.OpenFormVSVersus();
		World.Run(5);
		// With the only owned hero resting, the versus screen does not open, and its refresh
		// button offers the rest for 10 diamonds.
		Assert.Equal(FormVersus2.instance, GUIManager2.formCurrent);
		Assert.True(FormVersus2.instance.btnRefresh.gameObject.activeSelf);
		Assert.Equal("10", FormVersus2.instance.txtRefreshCost.text);

		FormVersus2.instance.OnClickRefresh();
		World.Run(5);
		// 15 - 10 = 5 diamonds are left, and the freed hero needs no refresh.
		Assert.Equal(5, Save["diamond"].ToInt());
		Assert.False(FormVersus2.instance.btnRefresh.gameObject.activeSelf);

		// The second refresh of the day costs more than the player has: nothing is spent.
		ConfigManager.AddVersusCooldown("Goku");
		World.Run(5);
		// The second refresh costs 20, more than the 5 diamonds held, so a yes/no pop-up appears,
		// nothing is spent and the rest stays.
		Assert.Equal("20", FormVersus2.instance.txtRefreshCost.text);
		FormVersus2.instance.OnClickRefresh();
		World.Run(5);
		Assert.Equal(5, Save["diamond"].ToInt());
		Assert.True(PopUpYesNo.instance.gameObject.activeSelf);
		Assert.True(ConfigManager.GetVersusCooldown("Goku").TotalSeconds > 0);
	}

	// The round ends as the game ends it: the loser's health reaches 0.
	static void WinRound(float playerHealth)
	{
		World.RunUntil(() => GameManager.isGameStarted, 3000);
		GameManager gm = GameManager.instance;
		// playerHealth is a fraction of max health; 0.5 leaves half. Setting the enemy to 0 lets
		// the game end the round itself.
		gm.char0.health = gm.char0.maxHealth * playerHealth;
		gm.char1.health = 0;
		World.RunUntil(() => !GameManager.isGameStarted || gm.scoreBoard.gameObject.activeSelf, 1500);
	}

	[Fact]
	public void WinningAVersusMatchGoesOnToANewOpponentWithTheHealthLeft()
	{
		World.Restart(World.GiveTutorialHero);
		Save["galaxy"]["PYRO"]["isUnlocked"] = true;
		Save["skippedTutorial"] = true; // no battle tutorial in the way
		OpenVersus();
		FormVersus2.instance.OpenFormVSVersus();
		World.Run(5);
		FormVSVersus.instance.OnClickStartGame();
		WinRound(0.5f);
		GameManager gm = GameManager.instance;
		World.RunUntil(() => gm.scoreBoard.gameObject.activeSelf, 1500);
		Assert.Equal(0, gm.gameWinner);
		// A win moves the index to 2, counts one versus win and puts Goku to rest.
		Assert.Equal(2, GameManager.versusGameIndex);
		Assert.Equal(1, Save["versusWins"].ToInt());
		Assert.True(ConfigManager.GetVersusCooldown("Goku").TotalSeconds > 0);
		string firstOpponent = GameManager.char1stats.heroId;

		gm.scoreBoard.OnClickContinue();
		World.RunUntil(() => !GameManager.isGameStarted, 100);
		World.RunUntil(() => GameManager.isGameStarted, 3000);
		Assert.False(gm.scoreBoard.gameObject.activeSelf);
		Assert.NotEqual(firstOpponent, gm.char1.heroStats.heroId);
		// The next match keeps the player's health ratio, 0.5 to two decimals.
		Assert.Equal(0.5f, gm.char0.health / gm.char0.maxHealth, 2);
		Assert.Equal(BufferManager.GAME_SCENE, SceneManager.GetActiveScene().name);
	}

	// J29: a new player's hero still rests after the game restarts on the save of its versus win.
	[Fact]
	public void ANewPlayersVersusCooldownOutlastsARestart()
	{
		string folder = World.Restart(() => {
			Save["galaxy"]["PYRO"]["isUnlocked"] = true;
			Save["skippedTutorial"] = true; // no battle tutorial in the way
			Save["bosses"]["Thor"]["unlocked"] = true;
		});
		OpenVersus();
		FormVersus2.instance.OpenFormVSVersus();
		World.Run(5);
		FormVSVersus.instance.OnClickStartGame();
		WinRound(1);
		string hero = GameManager.char0stats.heroId;
		double minutes = ConfigManager.GetVersusCooldown(hero).TotalMinutes;
		// Just after the win, the rest lies within the last minute of versusCooldown minutes.
		Assert.InRange(minutes, ConfigManager.CONFIG_Game["versusCooldown"].ToInt() - 1, ConfigManager.CONFIG_Game["versusCooldown"].ToInt());

		World.BootToMenu(folder);
		// Rebooting on the same folder reads the rest back from the saved data, at most a minute
		// less.
		Assert.InRange(ConfigManager.GetVersusCooldown(hero).TotalMinutes, minutes - 1, minutes);
	}

	static Dictionary<string, object> Board(string name)
	{
		FirebaseDB db = FirebaseDB.Instance;
		// Blocks on the read through Result; the value maps player ids to their entries.
		return (Dictionary<string, object>)FirebaseDatabase.DefaultInstance.GetReference(db.PVP_RANKING_DB).Child(name).GetValueAsync().Result.Value;
	}

	[Fact]
	public void ARankedPlayerIsUploadedToItsTierAndTheGlobalBoard()
	{
		World.BootToMenu();
		FirebaseDB db = FirebaseDB.Instance;
		string id = PlayerPrefs.GetString(db.PVP_PLAYER_ID, "");
		Assert.Equal(10, id.Length);

		ProfileManager.Instance.myProfile.m_pvp_point = 120;
		db.UpdateRanking();
		World.Run(200);
		// The tier 1 board and the global board each hold the player's entry; points and name are
		// stored as strings.
		foreach (string board in new[] { db.PVP_RANKING_1, db.PVP_GLOBAL_RANKING_DB }) {
			var me = (Dictionary<string, object>)Board(board)[id];
			Assert.Equal("120", me["PvPPoint"]);
			Assert.Equal("Player", me["PlayerName"]);
		}
	}

	[Fact]
	public void AFullBoardKeepsOnlyItsTop30()
	{
		World.BootToMenu();
		FirebaseDB db = FirebaseDB.Instance;
		string id = PlayerPrefs.GetString(db.PVP_PLAYER_ID, "");
		JsonData others = new JsonData();
		// Fills tier 1 with 30 players, -P01 to -P30, holding 10 to 300 points.
		for (int i = 1; i <= 30; i++) {
			string key = "-P" + i.ToString("00");
			others[key] = JsonMapper.ToObject(JsonMapper.ToJson(new PvPRankUserJson(key, "0", "0", key, "50%", (i * 10).ToString())));
		}
		FirebaseDatabase.DefaultInstance.GetReference(db.PVP_RANKING_DB).Child(db.PVP_RANKING_1).SetRawJsonValueAsync(others.ToJson());

		// 5 points is below the lowest entry of 10, so the full board keeps its 30 and leaves the
		// player off.
		ProfileManager.Instance.myProfile.m_pvp_point = 5;
		db.UpdateRanking();
		World.Run(5);
		Assert.Equal(30, Board(db.PVP_RANKING_1).Count);
		Assert.False(Board(db.PVP_RANKING_1).ContainsKey(id));

		// 25 points beats -P01 (10) and -P02 (20). -P01 drops out, and -P03 to -P30 (28 players)
		// stay above, so the player ranks 29th.
		ProfileManager.Instance.myProfile.m_pvp_point = 25;
		db.UpdateRanking();
		World.Run(5);
		var board = Board(db.PVP_RANKING_1);
		Assert.Equal(30, board.Count);
		Assert.False(board.ContainsKey("-P01"));
		Assert.Equal("29", ((Dictionary<string, object>)board[id])["RankNo"]);
	}
}
