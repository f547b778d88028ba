/*
 * Shows every boss in the save data as a hero card, unlocked ones first and then locked ones, and
 * opens FormVSVersus for the active card. OnEnable rebuilds the lists and the cards. The first
 * Update after that scrolls to idCardActive. Each FixedUpdate then re-checks whether the select
 * button is usable and whether the refresh button for the active hero's versus cooldown should
 * show. Refreshing spends diamonds at a price that rises with the refreshes counted in the save
 * data. The static idCardActive and idHeroActive keep the selection across enables.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Firebase.Auth;
using EvneLin;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

#pragma warning disable 0618

public class FormVersus2 : FormBase2 {
	public Button btnSelect;

	public static int idCardActive = 0;
	public static string idHeroActive;
	public GameObject content;
	public List<string> listHeroUnlock;
	public List<string> listHeroLock;
	public CardHero cardHeroBase;
	public ScrollSnapRect scrollSnapRect;
	public FactoryObject listCardHero;
	public int countFrameClick = 0;
	public bool isFirst = false;
	public bool isClick = false;

	private static FormVersus2 _instance;
	public static FormVersus2 instance {
		get {
			if (_instance == null) {
				_instance = Utils.FindSceneObjectsOfTypeAll<FormVersus2>()[0];
			}
			return _instance;
		}
		
	}
	
	protected override void Awake() {
		base.Awake();
	}

	public void OpenFormVSVersus() {
		// Opening needs the active card to be unlocked (openObject active) with an empty countdown
		// text, the same test that sets btnSelect.interactable. The chosen hero is also written to
		// the save data as "character".
		if (listCardHero.listComponents[idCardActive].GetComponent<CardHero>().openObject.activeSelf && listCardHero.listComponents[idCardActive].GetComponent<HeroVersusScroll>().timeCountdown.text == string.Empty) {
			FormVSVersus.instance.idHero = idHeroActive;
			ConfigManager.DATA_GAMESAVE["character"] = idHeroActive;
			Debug.Log("OpenFormVSVersus" + idHeroActive);
	        ChangeForm(FormVSVersus.instance);
		}
    }

	void OnEnable() {
		isFirst = false;

		listHeroUnlock = new List<string>();
		listHeroLock = new List<string>();
		// Walks the bosses by index and keeps their save order inside each list, so unlocked
		// heroes come before locked ones on the cards.
		for(int i = 0; i < ConfigManager.DATA_GAMESAVE["bosses"].Count; i++) {
			if (ConfigManager.DATA_GAMESAVE["bosses"][i]["unlocked"].ToBool()) {
				listHeroUnlock.Add(ConfigManager.DATA_GAMESAVE["bosses"].GetKeyByIndex(i));
			}else{
				listHeroLock.Add(ConfigManager.DATA_GAMESAVE["bosses"].GetKeyByIndex(i));
			}
		}
		// Asks for one card per boss, so the two fills below cover indices 0 to unlocked-1 and
		// unlocked to count-1. For example, 5 bosses with 3 unlocked fill cards 0–2 as unlocked
		// and 3–4 as locked.
		listCardHero.CreateObj(ConfigManager.DATA_GAMESAVE["bosses"].Count);
		ShowHeroCards(0, listHeroUnlock, true);
		ShowHeroCards(listHeroUnlock.Count, listHeroLock, false);	
	}
		
	protected override void Update() {
		base.Update();
		// OnEnable resets isFirst, so the snap to idCardActive happens once per enable, on the
		// first Update.
		if (!isFirst ) {
			isFirst = true;
			Debug.Log("Update" + idCardActive);
			scrollSnapRect.SetPage(idCardActive);
		}
		if (isClick) {
			countFrameClick ++;
		}
	}

	#region ShowHeroCards
	public void ShowHeroCards(int idStart,List<string> list , bool isUnlock) {
		for(int i = 0; i < list.Count; i ++) {
			listCardHero.listComponents[idStart + i].GetComponent<CardHero>().idHero = list[i];
			listCardHero.listComponents[idStart + i].GetComponent<CardHero>().idCard = idStart + i;
			listCardHero.listComponents[idStart + i].GetComponent<CardHero>().background.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroRare/" + ConfigManager.CONFIG_CHARACTERS[list[i]]["rare"].ToString());			
			listCardHero.listComponents[idStart + i].GetComponent<CardHero>().imageHero.sprite = ConfigManager.GetHeroSprite(list[i], HeroSprite.BigPortrait);


			listCardHero.listComponents[idStart + i].GetComponent<CardHero>().nameHero.text = ConfigManager.CONFIG_CHARACTERS[list[i]]["name"].ToString();
			listCardHero.listComponents[idStart + i].GetComponent<CardHero>().classHero.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroClass/" + ConfigManager.CONFIG_CHARACTERS[list[i]]["type"].ToInt());
			listCardHero.listComponents[idStart + i].GetComponent<CardHero>().powerUp.text = HeroStats.GetPlayerHeroStats(list[i], GameType.Versus).powerRating + string.Empty;

			// An empty emblem string hides the emblem image. Any other value is parsed as an int
			// index into GUIManager2.instance.listEmblemBase.
			if (ConfigManager.DATA_GAMESAVE["bosses"][list[i]]["emblem"].ToString() == string.Empty) {
				listCardHero.listComponents[idStart + i].GetComponent<CardHero>().emblem.enabled = false;
			} else {
				listCardHero.listComponents[idStart + i].GetComponent<CardHero>().emblem.enabled = true; 

				listCardHero.listComponents[idStart + i].GetComponent<CardHero>().emblem.sprite = GUIManager2.instance.listEmblemBase[int.Parse(ConfigManager.DATA_GAMESAVE["bosses"][list[i]]["emblem"].ToString())].iconEmblemVersus;
			}
			if (!isUnlock) {
				listCardHero.listComponents[idStart + i].GetComponent<CardHero>().lockObject.SetActive(true);
				listCardHero.listComponents[idStart + i].GetComponent<CardHero>().openObject.SetActive(false);
			} else {
				listCardHero.listComponents[idStart + i].GetComponent<CardHero>().lockObject.SetActive(false);
				listCardHero.listComponents[idStart + i].GetComponent<CardHero>().openObject.SetActive(true);

				

				// The star strip is 40 units wide per hero level and keeps its height, so level 3
				// gives a width of 120.
				float width = 40 * ConfigManager.GetHeroLevel(list[i]);
				listCardHero.listComponents[idStart + i].GetComponent<CardHero>().star.rectTransform.sizeDelta = new Vector2(width,listCardHero.listComponents[idStart + i].GetComponent<CardHero>().star.rectTransform.sizeDelta.y);
			}	

		}
	}
	#endregion

	void FixedUpdate()
    {
		OnSelectionChange();
    }
	#region OnSelectionChange
	void OnSelectionChange() {
		btnSelect.interactable = listCardHero.listComponents[idCardActive].GetComponent<CardHero>().openObject.activeSelf && listCardHero.listComponents[idCardActive].GetComponent<HeroVersusScroll>().timeCountdown.text == string.Empty;
		// btnRefresh shows only while the active hero has a versus cooldown later than now.
		// SetActive is called only when the state changes.
		if (!string.IsNullOrEmpty(idHeroActive) && ConfigManager.versusCooldown != null && ConfigManager.versusCooldown.ContainsKey(idHeroActive) && ConfigManager.versusCooldown[idHeroActive] > DateTime.Now) {
			if (instance.btnRefresh.gameObject.activeSelf == false) {
				instance.btnRefresh.gameObject.SetActive(true);
			}
			RefreshCost();
		} else {
			if (instance.btnRefresh.gameObject.activeSelf == true) {
				instance.btnRefresh.gameObject.SetActive(false);
			}
		}
	}
	#endregion

	/// <summary>
	/// Returns 0 when no card matches, so an unknown id falls back to the first card.
	/// </summary>
	public int FindCardByName(string idHero) {
		for(int i = 0; i < listCardHero.listComponents.Count; i ++) {
			if (idHero == listCardHero.listComponents[i].GetComponent<CardHero>().idHero) {
				return i;
			}
		}
		return 0;
	}

	public Button btnRefresh;

	public Text txtRefreshCost;

	private int refreshCost = 15;

	public void OnClickRefresh() {
		// Uses the refreshCost last computed by RefreshCost, which is 15 until RefreshCost first
		// runs.
		if (ConfigManager.DATA_GAMESAVE["diamond"].ToFloat() >= refreshCost) {
			ConfigManager.AddCurrency(CurrencyType.diamond, -refreshCost);

			// The "versus" refresh count is what RefreshCost reads to raise the next price.
			// Removing the cooldown entry then lets the hero be picked right away.
			ConfigManager.DATA_GAMESAVE["refreshed"].AddOrSetInt("versus", 1);

			ConfigManager.versusCooldown.Remove(idHeroActive);
			ConfigManager.SaveGame();

			RefreshCost();
			TopBar.instance.RefreshResource();
			// Because the cooldown entry is gone, this hides btnRefresh and re-enables selection
			// right away instead of waiting for the next FixedUpdate.
			OnSelectionChange();
		} else {
			PopUpYesNo.instance.Show("NOT ENOUGH DIAMOND", "Would you like to buy more diamond?", 0.0f, AnswerBuyDiamond);
		}
	}

	void AnswerBuyDiamond(bool ans) {
		if (ans) {
			PopUpStore.instance.Open();
			// The diamond category is chosen after Open, so it depends on the store reading
			// selectedCategoryIndex after opening.
			PopUpStore.instance.selectedCategoryIndex = (int)StoreCategory.diamond;
		}
	}

	/// <summary>
	/// DailyRefresh runs before the counter is read. The cost is the base plus costAdd times the
	/// refresh count clamped to 0–2, rounded. With a base of 15, costAdd of 10 and a count of 1,
	/// the cost is 25; a count of 5 clamps to 2 and gives 35. The price turns red when it is above
	/// the diamonds held.
	/// </summary>
	private void RefreshCost() {
		ConfigManager.DailyRefresh();

		float numRefreshed = Mathf.Clamp(ConfigManager.DATA_GAMESAVE["refreshed"]["versus"].ToInt(), 0, 2);
		refreshCost = ConfigManager.CONFIG_Game["refreshCost"]["versus"].ToInt();
		int costAdd = ConfigManager.CONFIG_Game["refreshCostAdd"]["versus"].ToInt();

		if (numRefreshed > 0) {
			refreshCost += Mathf.RoundToInt(costAdd * numRefreshed);
		}

		txtRefreshCost.text = refreshCost.ToString();
		txtRefreshCost.color = (refreshCost <= ConfigManager.DATA_GAMESAVE["diamond"].ToFloat()) ? Color.black : Color.red;
	}
}
