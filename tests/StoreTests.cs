/*
 * Drives cube purchases and openings, the gold and diamond store, in-app packs and promo offers
 * through the menu's forms and pop-ups. It checks the balances in the live save and what the
 * screens show. Copies of the save, made by serialising it to JSON and parsing it back, hold the
 * values from before a spin. That lets a random prize's effect be checked for whichever prize came
 * out. Real-money purchases fail unless StandardPurchasingModule.PayNextPurchase is called first.
 * The shared helpers assume the form or pop-up they use is already current.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests
{
	static JsonData Save { get { return ConfigManager.DATA_GAMESAVE; } }

	/// <summary>
	/// Opens the cube form, waits five frames for its cards and clicks the card with the given cube
	/// id. Array.Find gives null for an unknown id, and the click then throws
	/// NullReferenceException.
	/// </summary>
	static CardCube OpenCubeScreenOn(string cubeId)
	{
		FromMainMenu.instance.OpenFormCube();
		World.Run(5);
		CardCube card = Array.Find(FormCube.instance.listAllCard, c => c.idCube == cubeId);
		card.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		return card;
	}

	[Fact]
	public void BuyingACubeSpendsItsDiamondPriceAndOffersToOpenIt()
	{
		World.BootToMenu();
		int diamonds = Save["diamond"].ToInt();
		OpenCubeScreenOn("gacha_green");
		Assert.Equal(GUIManager2.formCurrent, FormCube.instance);
		Assert.True(FormCube.instance.buyButton.gameObject.activeSelf);
		// The green cube's diamond price shows as 50, the amount later taken.
		Assert.Equal("50", FormCube.instance.costText.text);

		FormCube.instance.OpenPopUpBuy();
		Assert.True(PopUpBuy.instance.isOpened);
		PopUpBuy.instance.OnClickBuy();
		World.Run(5);
		Assert.Equal(diamonds - 50, Save["diamond"].ToInt());
		// Buying adds the cube to the save's gacha count rather than opening it, so the open
		// button replaces the buy button.
		Assert.Equal(1, Save["gacha"]["gacha_green"].ToInt());
		Assert.True(PopUpCongratulation.instance.isOpened);
		Assert.True(FormCube.instance.openButton.gameObject.activeSelf);
		Assert.False(FormCube.instance.buyButton.gameObject.activeSelf);
	}

	/// <summary>
	/// Starts the spin, lets it run 30 frames, stops it, then waits for the congratulation pop-up
	/// that shows the prize.
	/// </summary>
	static void SpinToTheEnd()
	{
		FormCube.instance.OpenFormCubeSpin();
		World.Run(30);
		FormCubeSpin.instance.StopSpin();
		World.RunUntil(() => PopUpCongratulation.instance.isOpened, 1500);
	}

	[Fact]
	public void OpeningTheDailyCubeUsesItAndGrantsTheDrawnPrize()
	{
		World.BootToMenu();
		World.Run(5);
		Assert.Equal(1, Save["gacha"]["gacha_daily"].ToInt());
		// Serialising and parsing gives a copy apart from the live save, so later checks see the
		// values from before the spin.
		JsonData before = JsonMapper.ToObject(Save.ToJson());
		OpenCubeScreenOn("gacha_daily");
		SpinToTheEnd();

		Assert.Equal(0, Save["gacha"]["gacha_daily"].ToInt());
		// The prize is found through the reward index of the component at INDEX_CARD_REWARD,
		// looked up in cubeComponentInfoList.
		CubeComponentInfo prize = FormCubeSpin.cubeComponentInfoList[FormCubeSpin.instance.cubeComponentSpin[FormCubeSpin.INDEX_CARD_REWARD].indexReward];
		Assert.Equal(prize.key, PopUpCongratulation.instance.listRewards.listData[0]["icon"].ToString());
		// A potion prize adds one to the inventory count, counting an absent entry as zero. Any
		// other prize is a currency whose save key and amount come from the gacha component
		// config.
		if (prize.type == "potion") {
			JsonData potions = before["inventory"]["potions"];
			Assert.Equal((potions.ContainsKey(prize.key) ? potions[prize.key].ToInt() : 0) + 1, ConfigManager.GetInventoryItemQuantity(prize.key));
		} else {
			string currency = ConfigManager.CONFIG_GachaComponent[prize.key]["type"].ToString();
			Assert.Equal(before[currency].ToInt() + ConfigManager.CONFIG_GachaComponent[prize.key]["amount"].ToInt(), Save[currency].ToInt());
		}
		// No cube left: back on the cube list.
		Assert.Equal(FormCube.instance, GUIManager2.formCurrent);
	}

	[Fact]
	public void ADestinyCubeCostsItsFragmentsAndGivesAHero()
	{
		World.BootToMenu();
		// 2600 fragments pay one destiny cube and leave 100, so the price here is 2500.
		Save["frag_destiny"] = 2600;
		OpenCubeScreenOn("gacha_destiny");
		Assert.True(FormCube.instance.openButton.interactable);
		JsonData before = JsonMapper.ToObject(Save.ToJson());
		SpinToTheEnd();

		Assert.Equal(100, Save["frag_destiny"].ToInt());
		string hero = PopUpCongratulation.instance.listRewards.listData[0]["icon"].ToString();
		Assert.True(Save["bosses"][hero]["unlocked"].ToBool());
		// Whether the drawn hero was already unlocked picks the branch; only a new hero that is
		// not Common brings the rating offer.
		if (before["bosses"][hero]["unlocked"].ToBool()) {
			// A hero already owned becomes experience.
			Assert.True(Save["bosses"][hero]["exp"].ToFloat() > before["bosses"][hero]["exp"].ToFloat());
			Assert.False(PopUpRateUs.instance.isOpened);
		} else {
			Assert.Equal(ConfigManager.CONFIG_CHARACTERS[hero]["rare"].ToString() != "Common", PopUpRateUs.instance.isOpened);
		}
	}

	// J15: each destiny cube paid in fragments takes its fragments and no cube; every new Rare or
	// Epic hero is offered the rating, also after a duplicate hero came out of an earlier open;
	// each reward pop-up plays its reward's sound as soon after opening as the first did.
	[Fact]
	public void DestinyCubesPaidInFragmentsLeaveTheCubeCountAndOfferTheRatingForEachNewRareHero()
	{
		int price = 0;
		World.Restart(() => {
			World.SkipTutorials();
			// Six heroes are unlocked first, so duplicate heroes can come out of the opens.
			foreach (string hero in new[] { "Goku", "Hulk", "Ironman", "Blood1", "Ice1", "Zeus" }) {
				Save["bosses"][hero]["unlocked"] = true;
			}
			price = ConfigManager.CONFIG_Equips["gacha_pack"]["gacha_destiny"]["price"].ToInt();
			// The price is read from config inside the callback. Twelve prices' worth of fragments
			// is exactly enough for the twelve opens; a price of 2500 gives 30000.
			Save["frag_destiny"] = 12 * price;
		});
		World.Run(50);
		float soundDelay = 0;
		for (int open = 0; open < 12; open++) {
			JsonData before = JsonMapper.ToObject(Save.ToJson());
			OpenCubeScreenOn("gacha_destiny");
			Assert.True(FormCube.instance.openButton.interactable);
			SpinToTheEnd();

			// Each open takes exactly one price of fragments and leaves the cube count at 0, shown
			// as x0.
			Assert.Equal(before["frag_destiny"].ToInt() - price, Save["frag_destiny"].ToInt());
			Assert.Equal(0, Save["gacha"]["gacha_destiny"].ToInt());
			Assert.Equal("x0", FormCubeSpin.instance.amountCube.text);
			string hero = PopUpCongratulation.instance.listRewards.listData[0]["icon"].ToString();
			bool isNew = !before["bosses"][hero]["unlocked"].ToBool();
			Assert.Equal(isNew && ConfigManager.CONFIG_CHARACTERS[hero]["rare"].ToString() != "Common", PopUpRateUs.instance.isOpened);
			AutoAudio sound = PopUpCongratulation.instance.listRewards.items[0].GetComponent<AutoAudio>();
			// The first reward's sound delay is the reference every later open must match.
			if (open == 0) soundDelay = sound.delay;
			Assert.Equal(soundDelay, sound.delay);
			if (PopUpRateUs.instance.isOpened) {
				// The rating pop-up is dismissed with Later, so the next pass starts without it.
				PopUpRateUs.instance.OnClickLater();
			}
			PopUpCongratulation.instance.Close();
			World.Run(20);
		}
	}

	static ListItem_Store StoreRow(string itemId)
	{
		// ConvertAll casts the rows to ListItem_Store, and Find gives null when no row has the id;
		// the promo test relies on this to show a pack is gone.
		return PopUpStore.instance.listContent.items.ConvertAll(i => (ListItem_Store)i).Find(r => r.itemData["id"].ToString() == itemId);
	}

	[Fact]
	public void TheStoreSellsForGoldAndForDiamonds()
	{
		World.BootToMenu();
		FromMainMenu.instance.OpenPopUpStore();
		World.Run(5);
		Assert.Equal(0, PopUpStore.instance.selectedCategoryIndex);
		// The store opens on its first category, with the emblems tab hidden.
		Assert.False(PopUpStore.instance.listMenu.items[(int)StoreCategory.emblems].gameObject.activeSelf);
		PopUpStore.instance.listMenu.items[(int)StoreCategory.potions].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		// The potions tab lists one row per potion in the categorised inventory config.
		Assert.Equal(ConfigManager.categorizedInventoryConfig["potions"].Count, PopUpStore.instance.listContent.items.Count);

		int gold = Save["gold"].ToInt(), diamonds = Save["diamond"].ToInt(), heals = ConfigManager.GetInventoryItemQuantity("heal_1");
		StoreRow("heal_1").btnBuy.onClick.Invoke();
		// One plus click raises the quantity to 2; the price 200 means 100 gold per heal_1.
		PopUpBuy.instance.OnClickPlus();
		Assert.Equal("200", PopUpBuy.instance.txtPrice.text);
		PopUpBuy.instance.OnClickBuy();
		Assert.Equal(gold - 200, Save["gold"].ToInt());
		Assert.Equal(heals + 2, ConfigManager.GetInventoryItemQuantity("heal_1"));

		// gold_1 costs 10 diamonds and adds 1000 gold, on top of the 200 gold already spent.
		TopBar.instance.OpenPopUpBuyGold();
		StoreRow("gold_1").btnBuy.onClick.Invoke();
		PopUpBuy.instance.OnClickBuy();
		World.Run(5);
		Assert.Equal(diamonds - 10, Save["diamond"].ToInt());
		Assert.Equal(gold - 200 + 1000, Save["gold"].ToInt());
		Assert.True(PopUpCongratulation.instance.isOpened);
	}

	[Fact]
	public void WithoutEnoughMoneyNothingIsSpentAndThePriceFlashes()
	{
		World.BootToMenu();
		Save["diamond"] = 40;
		TopBar.instance.OpenPopUpBuyGold();
		StoreRow("gold_2").btnBuy.onClick.Invoke();
		PopUpBuy.instance.OnClickBuy();
		// 40 diamonds are too few for gold_2. Nothing is spent, the pop-up stays open and the
		// warning colour tween is enabled.
		Assert.Equal(40, Save["diamond"].ToInt());
		Assert.True(PopUpBuy.instance.isOpened);
		Assert.True(PopUpBuy.instance.twnColorWarning.enabled);

		// The quantity typed is kept within 1..100.
		PopUpBuy.instance.ifQuantity.text = "abc";
		// Non-numeric text falls back to 1, and 500 is held at 100, so the price 5000 means 50
		// diamonds per gold_2.
		Assert.Equal(1, PopUpBuy.instance.quantity);
		PopUpBuy.instance.ifQuantity.text = "500";
		Assert.Equal("5000", PopUpBuy.instance.txtPrice.text);
	}

	[Fact]
	public void ADiamondPackIsGrantedOnlyWhenPaid()
	{
		World.BootToMenu();
		int diamonds = Save["diamond"].ToInt();
		TopBar.instance.OpenPopUpBuyDiamond();
		// Real-money packs show a formatted price string rather than an in-game cost.
		Assert.Equal("$0.99", StoreRow("diamond1").txtValue.text);
		StoreRow("diamond1").btnBuy.onClick.Invoke();
		PopUpBuy.instance.OnClickBuy();
		World.Run(5);
		// Without PayNextPurchase the purchase fails: a warning opens, and neither the diamonds
		// nor the ads flag change.
		Assert.True(PopUpWarning.instance.isOpened);
		Assert.Equal(diamonds, Save["diamond"].ToInt());
		Assert.True(Save["isAdsEnabled"].ToBool());

		PopUpWarning.instance.Close();
		StandardPurchasingModule.PayNextPurchase();
		StoreRow("diamond1").btnBuy.onClick.Invoke();
		PopUpBuy.instance.OnClickBuy();
		World.Run(5);
		// A paid diamond1 adds 50 diamonds, turns isAdsEnabled off and counts the pack once.
		Assert.Equal(diamonds + 50, Save["diamond"].ToInt());
		Assert.False(Save["isAdsEnabled"].ToBool());
		Assert.Equal(1, Save["IAP"]["packs"]["diamond1"].ToInt());
		Assert.True(PopUpCongratulation.instance.isOpened);
	}

	[Fact]
	public void DuringDoubleDiamondsOnlyThePacksFirstPurchaseIsDoubled()
	{
		World.BootToMenu();
		// Setting the ftx2 event's end a day ahead makes the double-diamonds badge show.
		Save["events"]["ftx2"]["end"] = DateTime.Now.AddDays(1).Ticks;
		int diamonds = Save["diamond"].ToInt();
		TopBar.instance.OpenPopUpBuyDiamond();
		Assert.True(StoreRow("diamond2").ftx2.activeSelf);
		for (int i = 0; i < 2; i++) {
			StandardPurchasingModule.PayNextPurchase();
			StoreRow("diamond2").btnBuy.onClick.Invoke();
			PopUpBuy.instance.OnClickBuy();
		}
		// diamond2 gives 275. The first purchase is doubled to 550 and the second adds 275, so 275
		// * 3 in all. Its badge is then gone, while diamond3, not yet bought, keeps it.
		Assert.Equal(diamonds + 275 * 3, Save["diamond"].ToInt());
		Assert.False(StoreRow("diamond2").ftx2.activeSelf);
		Assert.True(StoreRow("diamond3").ftx2.activeSelf);
	}

	[Fact]
	public void PromoOffersCountDownExpireAndAPaidOnceOnlyPackIsNotOfferedAgain()
	{
		World.BootToMenu();
		FromMainMenu.instance.OpenPopUpStore();
		World.Run(5);
		// The first category lists one row per entry of the promo config.
		Assert.Equal(ConfigManager.CONFIG_Game["promo"].Count, PopUpStore.instance.listContent.items.Count);
		string starter = Save["promo"]["starter"]["packId"].ToString();
		ListItem_Store row = StoreRow(starter);
		// A freshly drawn starter offer counts down from just under 24 hours.
		Assert.Matches("^23:5[0-9]:", row.txtTimeLeft.text);

		// An offer with a moment left runs out while the store is shown.
		PopUpStore.instance.Close();
		// nextRefresh is 300 ms ahead. Opening keeps the same pack; sleeping 400 ms of real time
		// and running frames then turns the label to EXPIRED and disables buying.
		Save["promo"]["starter"]["nextRefresh"] = DateTime.Now.AddMilliseconds(300).Ticks;
		FromMainMenu.instance.OpenPopUpStore();
		Assert.Equal(starter, Save["promo"]["starter"]["packId"].ToString());
		System.Threading.Thread.Sleep(400);
		World.Run(60);
		Assert.Equal("EXPIRED", row.txtTimeLeft.text);
		Assert.False(row.btnBuy.interactable);

		// Opening the store again draws a new offer for the group.
		PopUpStore.instance.Close();
		FromMainMenu.instance.OpenPopUpStore();
		World.Run(5);
		starter = Save["promo"]["starter"]["packId"].ToString();
		row = StoreRow(starter);
		Assert.True(row.btnBuy.interactable);

		int gold = Save["gold"].ToInt();
		StandardPurchasingModule.PayNextPurchase();
		row.btnBuy.onClick.Invoke();
		PopUpBuy.instance.OnClickBuy();
		World.Run(5);
		Assert.Equal(gold + ConfigManager.CONFIG_Equips["promo_pack"][starter]["content"]["gold"].ToInt(), Save["gold"].ToInt());
		// A paid pack joins the group's exclude list and a different pack is drawn, so no row for
		// it remains.
		Assert.True(Save["promo"]["starter"]["exclude"].ContainsString(starter));
		Assert.NotEqual(starter, Save["promo"]["starter"]["packId"].ToString());
		Assert.Null(StoreRow(starter));
	}
}
