/*
 * Builds one card per gacha_pack config entry each time the screen is enabled, filling in its
 * name, short description and owned count from the save data, and then selects a card.
 * ShowInfoCube moves the highlight between cards and fills the detail panel (top prizes, and a buy
 * or open button) for the chosen box. indexCardSelected is the state these share, so it must stay
 * a valid index into listAllCard. Update shows a countdown to local midnight on card 1 while no
 * daily box is held. OpenPopUpBuy hands the selected box to the buy popup and gets ResetAmount
 * back as its close callback; OpenFormCubeSpin passes the box id to the spin screen through a
 * static field.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class FormCube : FormBase2
{
	/// <summary>
	/// Index into listAllCard of the highlighted card. OnEnable turns 0 into 1, and sets it back to
	/// 0 when exactly one of the first box is owned.
	/// </summary>
	public int indexCardSelected;
	/// <summary>
	/// Last text written by Update, as hours:minutes:seconds left until local midnight.
	/// </summary>
	public string countdownDaily;
	public Text namCubeActive;
	public Text infoCubeActive;
	public Text countDestinyText;
	public Text costText;
	public Image costTypeImage;
	public Button buyButton;
	public Button openButton;
	public GameObject topPrizes;
	public FactoryObject factoryTypeCube;
	/// <summary>
	/// Rebuilt in OnEnable with one entry per gacha_pack config entry, in config order, so each
	/// card's idCard equals its index here.
	/// </summary>
	public CardCube[] listAllCard;
	/// <summary>
	/// Slots for the selected box's top prizes; slots past the config's topPrizes count are hidden.
	/// </summary>
	public CardCube[] componentCube;

	/// <summary>
	/// When set, OnEnable makes FormLanding the top bar's back target.
	/// </summary>
	public bool isBackFormLanding;

	#region instance
	
	private static FormCube _instance;
	public static FormCube instance
	{
		get
		{
			// The first object that the scene search returns is cached, so later reads skip the
			// search; an empty result makes the [0] lookup throw.
			if (FormCube._instance == null)
			{
				FormCube._instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<FormCube>()[0];
			}
			return FormCube._instance;
		}
	}
	
	#endregion


	public void OnEnable()
	{
		Debug.Log("+++ FormCube.OnEnable()");
		
		// A fresh screen opens with card 1 selected; the loop below can still move the selection
		// to 0.
		if (indexCardSelected == 0)
		{
			indexCardSelected = 1;
		}
		// Scales the prize strip with the aspect ratio: 4:3 (1.33) gives 0.85, 16:9 (about 1.78)
		// gives about 1.0, and wider screens go above 1 with no clamp.
		float _scale = ((float)Screen.width / Screen.height - 1.33f) * 0.15f/0.44f + 0.85f;

		topPrizes.transform.localScale =  new Vector3(_scale, _scale, 1);

		// One object is requested per config entry, and listComponents is then read by index, so
		// it must hold at least that many.
		factoryTypeCube.CreateObj(ConfigManager.CONFIG_Equips["gacha_pack"].Count);
		listAllCard = new CardCube[ConfigManager.CONFIG_Equips["gacha_pack"].Count];
		for (int i = 0; i < ConfigManager.CONFIG_Equips["gacha_pack"].Count; i++)
		{
			listAllCard[i] = factoryTypeCube.listComponents[i].GetComponent<CardCube>();
			// Stacks the cards downward 152 units apart from y = 608: card 0 sits at 608, card 1
			// at 456 and card 2 at 304.
			listAllCard[i].rectTransform().localPosition = new Vector3(listAllCard[i].rectTransform().localPosition.x, 608 -152*i ,listAllCard[i].rectTransform().localPosition.z);
			listAllCard[i].idCard = i;
			// idCube is the key for every later lookup, both in the config and in the save's gacha
			// counts.
			listAllCard[i].idCube = ConfigManager.CONFIG_Equips["gacha_pack"].GetKeyByIndex(i);
			listAllCard[i].imageCube.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + ConfigManager.CONFIG_Equips["gacha_pack"].GetKeyByIndex(i));
			listAllCard[i].nameCube.text = ConfigManager.CONFIG_Equips["gacha_pack"][i]["name"].ToString();
			listAllCard[i].info.text = ConfigManager.CONFIG_Equips["gacha_pack"][i]["shortDesc"].ToString();
			var card = listAllCard[i];
			// A reused card drops the listener of its last visit first.
			listAllCard[i].GetComponent<Button>().onClick.RemoveAllListeners();
			listAllCard[i].GetComponent<Button>().onClick.AddListener(() => { ShowInfoCube(card);});
			// A locked box is hidden unless one of the checks below finds it owned or affordable.
			if (ConfigManager.CONFIG_Equips["gacha_pack"][i]["isLocked"].ToBool())
			{
				listAllCard[i].gameObject.SetActive(false);
			}
			else
			{
				listAllCard[i].gameObject.SetActive(true);
			}
			// Owning any of a box shows its count and makes the card visible even if the box is
			// locked.
			if (ConfigManager.DATA_GAMESAVE["gacha"][listAllCard[i].idCube].ToInt() > 0)
			{
				listAllCard[i].amount.text = "x" + ConfigManager.DATA_GAMESAVE["gacha"][listAllCard[i].idCube].ToInt();
				listAllCard[i].gameObject.SetActive(true);
			}
			else
			{
				listAllCard[i].amount.text = String.Empty;
			}
			// For a fragment-priced box, the count shows how many opens the fragments cover, by
			// integer division: 6200 fragments show "x2".
			if (ConfigManager.CONFIG_Equips["gacha_pack"][listAllCard[i].idCube].ContainsKey("currencyType") && ConfigManager.CONFIG_Equips["gacha_pack"][listAllCard[i].idCube]["currencyType"].ToString() == "frag_destiny" && ConfigManager.DATA_GAMESAVE["frag_destiny"].ToInt() >= 2500)
			{
				listAllCard[i].amount.text = "x" + ConfigManager.DATA_GAMESAVE["frag_destiny"].ToInt()/2500;
				listAllCard[i].gameObject.SetActive(true);
			}
			// Owning exactly one of the first box hides every other card and selects card 0. Card
			// 0's idCube is already set, because the first pass of the loop filled it.
			if (ConfigManager.DATA_GAMESAVE["gacha"][listAllCard[0].idCube].ToInt() == 1  &&  i != 0)
			{
				listAllCard[i].gameObject.SetActive(false);
				indexCardSelected = 0;
			}
			// All cards are reset to unhighlighted white at half alpha; the ShowInfoCube call
			// after the loop then highlights the selected card.
			listAllCard[i].nameCube.color = Color.white;
			listAllCard[i].info.color = Color.white;
			listAllCard[i].nameCube.SetAlpha(0.5f);
			listAllCard[i].info.SetAlpha(0.5f);
			listAllCard[i].imageActive.gameObject.SetActive(false);
		}
		ShowInfoCube(listAllCard[indexCardSelected]);
		if (isBackFormLanding)
		{
			TopBar.backFormSpec = FormLanding.instance;
		}
		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenScreenCube);
		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenScreenCube_second);
	}

	/// <summary>
	/// Moves the highlight from the card at indexCardSelected to cardCube and rebuilds the detail
	/// panel; a null argument reselects the current card. Each card's click and OnEnable call it.
	/// </summary>
	public void ShowInfoCube(CardCube cardCube)
	{
		if (cardCube == null)
		{
			cardCube = listAllCard[indexCardSelected];
		}
		// The previous card is reset first; its alpha goes back to full only if that box is owned,
		// and to half otherwise.
		listAllCard[indexCardSelected].imageActive.gameObject.SetActive(false);
		listAllCard[indexCardSelected].nameCube.color = Color.white;
		listAllCard[indexCardSelected].info.color = Color.white;
		if (ConfigManager.DATA_GAMESAVE["gacha"][listAllCard[indexCardSelected].idCube].ToInt() > 0)
		{
			listAllCard[indexCardSelected].nameCube.SetAlpha(1);
			listAllCard[indexCardSelected].info.SetAlpha(1);
		}
		else
		{
			listAllCard[indexCardSelected].nameCube.SetAlpha(0.5f);
			listAllCard[indexCardSelected].info.SetAlpha(0.5f);
		}
		// The index changes only after the old card is reset, because the lines above reach the
		// old card through it.
		indexCardSelected = cardCube.idCard;
		cardCube.imageActive.gameObject.SetActive(true);
		listAllCard[indexCardSelected].nameCube.color = Color.black;
		listAllCard[indexCardSelected].info.color = Color.black;
		cardCube.nameCube.SetAlpha(1);
		cardCube.info.SetAlpha(1);
		// These defaults are restored on every call because the fragment branch below shows the
		// counter and may disable Open.
		countDestinyText.gameObject.SetActive(false);
		openButton.interactable = true;
		namCubeActive.text = ConfigManager.CONFIG_Equips["gacha_pack"][cardCube.idCube]["name"].ToString();
		infoCubeActive.text = ConfigManager.CONFIG_Equips["gacha_pack"][cardCube.idCube]["desc"].ToString();
		for (int i = 0; i < componentCube.Length; i++)
		{
			// With 3 top prizes and 5 slots, slots 0–2 are filled and slots 3–4 are hidden.
			if (i < ConfigManager.CONFIG_Equips["gacha_pack"][cardCube.idCube]["topPrizes"].Count)
			{
				componentCube[i].gameObject.SetActive(true);
				componentCube[i].imageCube.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + ConfigManager.CONFIG_Equips["gacha_pack"][cardCube.idCube]["topPrizes"].GetKeyByIndex(i));
				componentCube[i].imageType.sprite = null;
				// When no item icon exists for the prize key, the prize is treated as a hero:
				// "_gacha" is stripped from the key to find the character, whose rarity frame and
				// portrait are then loaded.
				if (componentCube[i].imageCube.sprite == null)
				{
					string _key = ConfigManager.CONFIG_Equips["gacha_pack"][cardCube.idCube]["topPrizes"].GetKeyByIndex(i).Replace("_gacha", String.Empty);
					componentCube[i].imageType.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroRare/" + ConfigManager.CONFIG_CHARACTERS[_key]["rare"].ToString());
					componentCube[i].imageCube.sprite = ConfigManager.GetHeroSprite(_key, HeroSprite.CubeTopPrizePortrait);
				}
				componentCube[i].nameCube.text = String.Empty + ConfigManager.CONFIG_Equips["gacha_pack"][cardCube.idCube]["topPrizes"][i].ToString();
				continue;
			}
			componentCube[i].gameObject.SetActive(false);
		}
		// Any owned box shows Open. An unowned box with a price shows Buy with its price and
		// currency icon, except a fragment-priced box, which shows Open enabled only from 2500
		// fragments. An unowned box with no price shows neither button.
		if (ConfigManager.DATA_GAMESAVE["gacha"][cardCube.idCube].ToInt() > 0)
		{
			buyButton.gameObject.SetActive(false);
			openButton.gameObject.SetActive(true);
		}
		else if (ConfigManager.CONFIG_Equips["gacha_pack"][cardCube.idCube].ContainsKey("price"))
		{
			if (ConfigManager.CONFIG_Equips["gacha_pack"][cardCube.idCube]["currencyType"].ToString() == "frag_destiny")
			{
				buyButton.gameObject.SetActive(false);
				countDestinyText.gameObject.SetActive(true);
				countDestinyText.text = "Owned: " + ConfigManager.DATA_GAMESAVE["frag_destiny"].ToInt() + "/" + 2500;
				openButton.gameObject.SetActive(true);
				if (ConfigManager.DATA_GAMESAVE["frag_destiny"].ToInt() < 2500)
				{
					openButton.interactable = false;
				}
			}
			else
			{
				costText.text = String.Empty + ConfigManager.CONFIG_Equips["gacha_pack"][cardCube.idCube]["price"].ToInt();
				costTypeImage.sprite = Resources.Load<Sprite>("Prefabs/GUI2/ItemIcons/" + ConfigManager.CONFIG_Equips["gacha_pack"][cardCube.idCube]["currencyType"].ToString());
				buyButton.gameObject.SetActive(true);
				openButton.gameObject.SetActive(false);
			}

		}
		else
		{
			buyButton.gameObject.SetActive(false);
			openButton.gameObject.SetActive(false);
		}
		if (cardCube.idCube ==  "gacha_tutorial")
		{
			TutorialManagerGUI.OnFinishAction(TutorialActionGUI.SelectCubeType_tutorial);
		}

	}

	protected override void Update()
	{
		base.Update();
		// This runs each frame, but only while no daily box is held.
		if (ConfigManager.DATA_GAMESAVE["gacha"]["gacha_daily"].ToInt() == 0)
		{
			var now = DateTime.Now;
			// Midnight is built from tomorrow's date at time zero, so diff is the time left today:
			// at 22:30:15 the text reads "01:29:45".
			var midnight = new DateTime(now.AddDays(1).Year, now.AddDays(1).Month, now.AddDays(1).Day);
			var diff = midnight - now;
			var hours = diff.Hours;
			var minutes = diff.Minutes;
			var seconds = diff.Seconds;
			countdownDaily = hours.ToString("D2") + ":" + minutes.ToString("D2") + ":" + seconds.ToString("D2");
			// Always writes to card 1, replacing the short description that OnEnable set.
			listAllCard[1].info.text = "Free in " + countdownDaily;

		}
	}


	/// <summary>
	/// Close callback of PopUpBuy. It refreshes each card's count and switches to Open if the
	/// selected box is now owned; it does not change card visibility or the fragment count.
	/// </summary>
	public void ResetAmount(params object[] parameters)
	{
		// reset Amount
		for (int i = 0; i < ConfigManager.CONFIG_Equips["gacha_pack"].Count; i++)
		{
			if (ConfigManager.DATA_GAMESAVE["gacha"][listAllCard[i].idCube].ToInt() > 0)
			{
				listAllCard[i].amount.text = "x" + ConfigManager.DATA_GAMESAVE["gacha"][listAllCard[i].idCube].ToInt();
			}
			else
			{
				listAllCard[i].amount.text = string.Empty;
			}
		}
		if (ConfigManager.DATA_GAMESAVE["gacha"][listAllCard[indexCardSelected].idCube].ToInt() > 0)
		{
			buyButton.gameObject.SetActive(false);
			openButton.gameObject.SetActive(true);
		}
	}
	
	public void OpenPopUpBuy()
	{
		// Packs the selected box's id, name, description, price and currency for the popup; the
		// box config needs both price and currencyType, which ShowInfoCube also reads before it
		// shows Buy.
		JsonData _item = new JsonData();
		_item["id"] = listAllCard[indexCardSelected].idCube;
		_item["icon"] = listAllCard[indexCardSelected].idCube;
		_item["label"] = listAllCard[indexCardSelected].nameCube.text;
		_item["desc"] = listAllCard[indexCardSelected].info.text;
		_item["value"] = ConfigManager.CONFIG_Equips["gacha_pack"][listAllCard[indexCardSelected].idCube]["price"].ToInt();
		_item["currencyType"] = ConfigManager.CONFIG_Equips["gacha_pack"][listAllCard[indexCardSelected].idCube]["currencyType"].ToString();
		PopUpBuy.instance.Show(_item, false);
		// Assigned on every open, so it replaces any earlier close callback.
		PopUpBuy.instance.callback_onClose = ResetAmount; 
	}

	public void OpenFormCubeSpin()
	{
		// Set before ChangeForm because FormCubeSpin.OnEnable reads it to build its reward table.
		FormCubeSpin.idCube = listAllCard[indexCardSelected].idCube;
		ChangeForm(FormCubeSpin.instance);
		FormCubeSpin.instance.spinCubeMisc();
	}
}
