/*
 * Runs the hero upgrade screen. When it is enabled, it reads the active hero's save entry and
 * character config, both keyed by the static idHeroActive. From them it fills the upgrade stat
 * rows, skill cards, experience bar, emblem list and stat detail panel, then scales and moves
 * panels to fit the screen aspect ratio. The upgrade and emblem tabs switch by swapping their
 * hidden and active objects, and tabOpen decides which tab opens again. Equipping or removing an
 * emblem writes its index into the save data, saves the game, and rebuilds the detail panel and
 * power text, whose bonuses come from emblemHeroUsing.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class FormUpdate : FormBase2 {
	private static FormUpdate _instance;
	public static FormUpdate instance{
        get{
            // Finds the scene instance on first use and caches it; later reads return the cached
            // reference.
            if(_instance == null)
            {
                _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<FormUpdate>()[0];
            }
			return _instance;
		}
	}
	
//================== PROPERTIES ==================
	public TweenAlpha buttonSkills_L;
	public TweenAlpha buttonSkills_R;

	public GameObject emblemHideContainer;

	/// <summary>
	/// Shared key for every save and config lookup in this class, so it must be set before the
	/// object is enabled.
	/// </summary>
	public static string idHeroActive;
	public Hero2DAnim h2a;
	//Image
	public Image iconEmblemFull;
    public Image iconHeroClass;
    public Text textHeroClass;
    public Text textPower;
    public Text expHeroText;
    public Image expHeroImage;
    public Image starHero;
    public Image expHeroImageFull;
    public Button btnRankUp;
	public Toggle toggleHeroDetail;
	//Objs
	public TweenAlpha tableHeroDetail;
	public TweenAlpha tableSkill;
	//Text

	public Text nameHero;
	public Text healthHero;
	public Text manaHero;
	public Text defenseHero;
	public Text resistanceHero;
	public Text speedHero;
	public Text meleeAttackHero;
	public Text rangeAttackHero;
	public Text critRateHero;
	public Text critDamageHero;
	public Text manaRegen;

	private int healthEmblem;
	private int manaEmblem;
	private int armorEmblem;
	private int resistEmblem;
	private int meleeEmblem;
	private int spellEmblem;
	private float manaRegenEmblem;
	private int critRateEmblem;
	private int critDamageEmblem;

	public GameObject upgradeHide;
	public GameObject upgradeActive;
	//Script
	public IndexUpdate[] indexUpdate;
	
	public GameObject emblemHide;
	public GameObject emblemActive;
	//EmblemUsingObj
	public GameObject emblemUsingObj;
	public Image iconItemUsing;
	public Text textLevelItemUsing;
	public Text nameEmblemUsing;
	public Text descEmblemUsing;
	public Text textPercentItemUsing;
	public Text textBaseItemUsing;

	public FactoryObject factoryEmblem;
	public EmblemBase[] emblemList;
	//Emblem đang dùng
	public EmblemBase emblemHeroUsing;
	
	public PopUpUpgradeIndex popUpUpgradeIndex;

	public PopUpSkipUpgrade popUpSkipUpgrade;

	public PopUpRankUp popUpRankUp;

	public RectTransform heroAndEmblemFull;
	public RectTransform IndexHeroObj;
	public TweenPosition tableRight;
	
	public CardCube[] skillList;

	public float rateScreen;
	public bool isTableSkill = false;
	public bool isFrist= false;
//================== FUNCTIONS ==================
	public void OnEnable(){
		// Reading the save entry and config here assumes idHeroActive exists in both tables.
		JsonData heroSaveData = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive];
		JsonData heroConfig = ConfigManager.CONFIG_CHARACTERS[idHeroActive];

		// Setting the toggle off before EnableHeroDetail makes the detail table fade from 1 to 0,
		// so every opening starts with it hidden. That call also closes the skill table if it was
		// left open.
		toggleHeroDetail.isOn = false;
		EnableHeroDetail ();
		//UI
		LoadDataUpgrade();
		LoadTableSkill();
		iconHeroClass.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroClass/"+heroConfig["type"].ToString());
		textHeroClass.text = ConfigManager.heroClasses[heroConfig["type"].ToInt()];
		textPower.text = "Hero Power: "+HeroStats.GetPlayerHeroStats(idHeroActive).powerRating;

		#region ExpHero
		// levelHeroBefore is a fractional level taken from raw exp, while levelHeroNow is the
		// level actually reached. A gap of 1 or more means enough exp for a rank-up that hasn't
		// been claimed: with 4.2 against 3, the bar fills and the rank-up button appears.
		float levelHeroBefore = ConfigManager.GetHeroLevelByExp(heroSaveData["exp"].ToFloat());
		int levelHeroNow = ConfigManager.GetHeroLevel(idHeroActive);
		btnRankUp.gameObject.SetActive(false);
		expHeroImageFull.gameObject.SetActive(false);
		// Below level 5, or with a rank-up waiting, the bar shows progress toward the next threshold;
		// otherwise it stays full and the text repeats the size of the last step.
		if(levelHeroBefore < ConfigManager.maxHeroLevel || levelHeroBefore - levelHeroNow >= 1){
			if(levelHeroBefore - levelHeroNow >= 1){
				expHeroText.text = string.Empty;
				expHeroImage.fillAmount = 1;
				btnRankUp.gameObject.SetActive(true);
				expHeroImageFull.gameObject.SetActive(true);
			}
			else{
				// With made-up thresholds of 100 for the current level and 250 for the next, and
				// 160 exp, expDone is 60 and the text reads "Exp: 60 / 150". The bar takes the
				// fractional part, for example 3.4 − 3 = 0.4.
				float expDone = heroSaveData["exp"].ToFloat() - ConfigManager.CONFIG_Game["expLevels"][levelHeroNow].ToInt();
				expHeroImage.fillAmount = levelHeroBefore - levelHeroNow;
				expHeroText.text = "Exp: "+Mathf.RoundToInt(expDone)+" / "+(ConfigManager.CONFIG_Game["expLevels"][levelHeroNow + 1].ToInt() - ConfigManager.CONFIG_Game["expLevels"][levelHeroNow].ToInt());
			}
		}
		else{
			expHeroImage.fillAmount = 1;
			// At the cap there is no next step, so both sides show the gap between expLevels[4]
			// and expLevels[5].
			expHeroText.text = "Exp: "+(ConfigManager.CONFIG_Game["expLevels"][5].ToInt() - ConfigManager.CONFIG_Game["expLevels"][4].ToInt())+" / "+(ConfigManager.CONFIG_Game["expLevels"][5].ToInt() - ConfigManager.CONFIG_Game["expLevels"][4].ToInt());
		}
		// The star strip widens by 40 per level, so level 3 gives 120 by 48.
		starHero.rectTransform.sizeDelta = new Vector2(40*levelHeroNow,48);

		#endregion

		h2a.Show(idHeroActive);
		
		// UpdateEmblem has to run first, because it rebuilds emblemList, which the next line
		// indexes.
		UpdateEmblem();
		// The save stores the emblem as an index string, and an empty string means none. The
		// emblem is equipped only if that index's emblem has a level other than zero. Otherwise
		// UnequipEmblem clears the entry and saves.
		if(heroSaveData["emblem"].ToString() != string.Empty && GUIManager2.instance.listEmblemBase[int.Parse(heroSaveData["emblem"].ToString())].level != 0){
			UsingEmblem(emblemList[int.Parse(heroSaveData["emblem"].ToString())]);
		}else{
			UnequipEmblem();
		}
		LoadHeroDetail();
		// TurnOnEmblem checks this container's activeSelf, so its visibility must be set before
		// the tab is chosen below.
		emblemHideContainer.SetActive (ConfigManager.GetTotalUnlockedEmblems() > 0);

		// tabOpen keeps the last tab: 1 reopens the emblem tab and any other value the upgrade
		// tab. If no emblem is unlocked, TurnOnEmblem only shows a warning and returns.
		if(tabOpen == 1){
			TurnOnEmblem();
		}else{
			TurnOnUpgrade();
		}

// CountRes :
		rateScreen = ((float)Screen.width/Screen.height - 1.333f)/0.444f;
		// rateScreen is 0 at a width/height ratio of 1.333 and 1 at 1.777. This panel then scales
		// from 0.75 up to 1.0 over that range.
		float _ratePanel = 0.25f*rateScreen + 0.75f;
		heroAndEmblemFull.localScale = new Vector3(_ratePanel,_ratePanel,1);

		// Same line, but from 0.8 at rateScreen 0 to 1.0 at rateScreen 1.
		_ratePanel = 0.2f*rateScreen + 0.8f;
		IndexHeroObj.localScale = new Vector3(_ratePanel,_ratePanel,1);

		// rateScreen above 0.6 means a ratio above about 1.6 (1.333 + 0.6 × 0.444). Only these
		// wider screens show the equipped-emblem panel.
		if(rateScreen > 0.6f){
			//Emblem
			emblemUsingObj.SetActive(true);

			factoryEmblem.rectTransform().localScale = Vector3.one;
			// The x position is 250 at a ratio of 1.6 and 300 at 1.778, moving 50 for every 0.178
			// of ratio.
			factoryEmblem.rectTransform().position = new Vector3(50f*((float)Screen.width/Screen.height - 1.6f)/0.178f + 250f,factoryEmblem.rectTransform().position.y ,factoryEmblem.rectTransform().position.z);
			for(int i = 0 ; i < emblemList.Length;i++){
				emblemList[i].buttonEquipItem.rectTransform().localPosition = new Vector3(225,emblemList[i].buttonEquipItem.rectTransform().localPosition.y,emblemList[i].buttonEquipItem.rectTransform().localPosition.z);
				emblemList[i].backgroundItem.rectTransform().localScale = Vector3.one;
			}
			//Card
			for(int i = 0 ; i < skillList.Length;i++){
				// Skill cards are stacked from y 450 in steps of 164: 450, 286, 122, and so on.
				skillList[i].rectTransform().localPosition = new Vector3(skillList[i].rectTransform().localPosition.x,450-164*i,0);
			}
		}
		else{
			//Emblem
			emblemUsingObj.SetActive(false);

			factoryEmblem.rectTransform().position = new Vector3(0,factoryEmblem.rectTransform().position.y ,factoryEmblem.rectTransform().position.z);
			// _ratePanel1 goes from 0 at a ratio of 1.333 to 1 at 1.6. Over that range the equip
			// buttons move from x 210 to 280 and the backgrounds widen from scale 1 to 1.25.
			float _ratePanel1 = ((float)Screen.width/Screen.height - 1.333f)/0.267f;
			for(int i = 0 ; i < emblemList.Length;i++){
				emblemList[i].buttonEquipItem.rectTransform().localPosition = new Vector3(210f + _ratePanel1*70f,emblemList[i].buttonEquipItem.rectTransform().localPosition.y,emblemList[i].buttonEquipItem.rectTransform().localPosition.z);
				emblemList[i].backgroundItem.rectTransform().localScale = new Vector3(1f + _ratePanel1*0.25f,emblemList[i].backgroundItem.rectTransform().localScale.y,emblemList[i].backgroundItem.rectTransform().localScale.z);
			}
			//Card
			for(int i = 0 ; i < skillList.Length;i++){
				// Narrower screens use a tighter 145 step: 450, 305, 160, and so on.
				skillList[i].rectTransform().localPosition = new Vector3(skillList[i].rectTransform().localPosition.x,450-145*i,0);
			}
		}

		ConfigManager.MarkScreenEverOpened(ScreenIds.Upgrade);
	}
	
	/// <summary>
	/// Shows the upgrade tab, enables each IndexUpdate row, and reports the opening to the
	/// tutorial.
	/// </summary>
	public void TurnOnUpgrade(){
		tabOpen = 0;
		upgradeHide.SetActive(false);
		upgradeActive.SetActive(true);
		
		emblemHide.SetActive(true);
		emblemActive.SetActive(false);

		for (int i = 0; i < indexUpdate.Length; i++)
		{
			indexUpdate[i].Enable();
		}

		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenScreenUpgrade);
		TutorialManagerGUI.instance.HandleEvent(TutEventConGUI.Open_UpgradeScreen);
	}

	
	/// <summary>
	/// Does nothing except warn when the container is hidden, meaning no emblem is unlocked, so
	/// tabOpen stays as it was.
	/// </summary>
	public void TurnOnEmblem(){

		if(!emblemHideContainer.activeSelf){
			PopUpWarning.instance.Show("NO EMBLEM","You have not unlocked any Emblem yet. Defeat a Planet Boss to get one.",0,true);
			return;
		}

		tabOpen = 1;

		// Closes the skill table so it doesn't stay over the emblem tab.
		if(isTableSkill){
			EnableSkill(false);
		}

		upgradeHide.SetActive(true);
		upgradeActive.SetActive(false);
		
		emblemHide.SetActive(false);
		emblemActive.SetActive(true);

		// Hides both upgrade popups, since they belong to the upgrade tab that is being hidden.
		popUpUpgradeIndex.gameObject.SetActive(false);
		
		popUpSkipUpgrade.gameObject.SetActive(false);
		
		//TUTORIAL
		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenScreenEmblem);
		TutorialManagerGUI.instance.HandleEvent(TutEventConGUI.Open_EmblemScreen);

		ConfigManager.MarkScreenEverOpened(ScreenIds.Emblem);
	}

	/// <summary>
	/// The tween direction follows the toggle: on fades 0→1, off fades 1→0. It always restarts from
	/// the beginning, then closes the skill table if it is open.
	/// </summary>
	public void EnableHeroDetail(){
		if(toggleHeroDetail.isOn){
			tableHeroDetail.from = 0;
			tableHeroDetail.to = 1;
		}
		else{
			tableHeroDetail.from = 1;
			tableHeroDetail.to = 0;
		}
		tableHeroDetail.PlayFromStart();

		if(isTableSkill){EnableSkill(false);}
	}

	/// <summary>
	/// Flips isTableSkill and cross-fades the skill table and both arrow buttons in opposite
	/// directions. The argument only decides whether the detail toggle is switched off first.
	/// </summary>
	public void EnableSkill(bool offTableHeroDetail){
		if(offTableHeroDetail && toggleHeroDetail.isOn){
			toggleHeroDetail.isOn = false;
		}

		if(isTableSkill){
			isTableSkill = false;
			tableSkill.from = 1;
			tableSkill.to = 0;
			
			buttonSkills_L.from = 0;
			buttonSkills_L.to = 1;

			buttonSkills_R.from = 1;
			buttonSkills_R.to = 0;
		}
		else{
			isTableSkill = true;
			tableSkill.from = 0;
			tableSkill.to = 1;
			
			buttonSkills_L.from = 1;
			buttonSkills_L.to = 0;
			
			buttonSkills_R.from = 0;
			buttonSkills_R.to = 1;
			TutorialManagerGUI.OnFinishAction (TutorialActionGUI.OpenSkills);
		}

		// Both buttons are activated before playing, so one that is fading in is visible.
		// EndTweenAlpha deactivates whichever ends at alpha 0.
		buttonSkills_L.gameObject.SetActive(true);
		buttonSkills_R.gameObject.SetActive(true);

		buttonSkills_L.PlayFromStart();
		buttonSkills_R.PlayFromStart();
		
		tableSkill.PlayFromStart();
	}

	/// <summary>
	/// Acts only on exact end values: alpha 0 deactivates the object and alpha 1 activates it,
	/// while any value in between leaves it as it is.
	/// </summary>
	public void EndTweenAlpha(CanvasGroup canvasGroup){
		if(canvasGroup.GetComponent<CanvasGroup>().alpha == 0){
			canvasGroup.gameObject.SetActive(false);
		}
		else if(canvasGroup.GetComponent<CanvasGroup>().alpha == 1){
			canvasGroup.gameObject.SetActive(true);
		}
	}


	/// <summary>
	/// Records the emblem and its index in the save, then copies its icon, name, text and level
	/// from the GUIManager2 entry at that index. idEmblem indexes both emblemList and
	/// listEmblemBase.
	/// </summary>
	public void UsingEmblem(EmblemBase emblem){
		iconEmblemFull.gameObject.SetActive(true);
		iconItemUsing.gameObject.SetActive(true);

		emblemHeroUsing = emblem;
		// emblemHeroUsing must be set before LoadHeroDetail runs below, because that method takes
		// its bonus rows from it.
		ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["emblem"] = emblem.idEmblem;
		iconItemUsing.sprite = GUIManager2.instance.listEmblemBase[emblem.idEmblem].iconEmblem;
		nameEmblemUsing.text = GUIManager2.instance.listEmblemBase[emblem.idEmblem].nameEmblem;
		descEmblemUsing.text = GUIManager2.instance.listEmblemBase[emblem.idEmblem].desc;
		textLevelItemUsing.text = "Lv."+GUIManager2.instance.listEmblemBase[emblem.idEmblem].level;
		textBaseItemUsing.text = emblem.textBaseItem.text;
		textPercentItemUsing.text = emblem.textPercentItem.text;
		iconEmblemFull.sprite = GUIManager2.instance.listEmblemBase[emblem.idEmblem].iconEmblem;

		// Every entry is first reset to the unequipped look, so only the chosen one ends up marked
		// and highlighted.
		for(int i = 0 ; i < emblemList.Length;i++){
			emblemList[i].textEquipItem.text = "EQUIP";
			emblemList[i].textEquipItem2.text = string.Empty;
			emblemList[i].backgroundItem.color = new Color(0,0,0,0.4f);
		}

		emblem.textEquipItem.text = "EQUIPPED";
		emblem.textEquipItem2.text = "*";
		emblem.backgroundItem.color = new Color(1.000f, 0.835f, 0.443f, 0.4f);
		LoadHeroDetail();
		
		textPower.text = "Hero Power: "+HeroStats.GetPlayerHeroStats(idHeroActive).powerRating;
		
		// Saves right away, so the equip choice is written to the save without waiting for the
		// screen to close.
		ConfigManager.SaveGame();

		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.EquipEmblem);
	}

	/// <summary>
	/// Hides the emblem icons, restores the look of the previously equipped entry if there was one,
	/// and stores an empty string, which OnEnable reads as no emblem.
	/// </summary>
	public void UnequipEmblem(){
		iconEmblemFull.gameObject.SetActive(false);
		iconItemUsing.gameObject.SetActive(false);

		if(emblemHeroUsing != null){
			emblemHeroUsing.textEquipItem.text = "EQUIP";
			emblemHeroUsing.textEquipItem2.text = string.Empty;
			emblemHeroUsing.backgroundItem.color = new Color(0,0,0,0.4f);
		}
		
		emblemHeroUsing = null;
		ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["emblem"] = string.Empty;
		
		// With emblemHeroUsing now null, the detail panel is rebuilt without any bonus suffixes
		// before the power text is refreshed.
		LoadHeroDetail();
		
		ConfigManager.SaveGame();
		textPower.text = "Hero Power: "+HeroStats.GetPlayerHeroStats(idHeroActive).powerRating;
	}

	/// <summary>
	/// Rebuilds the emblem list with one factory entry per GUIManager2 emblem. Each entry's
	/// idEmblem equals its index.
	/// </summary>
	public void UpdateEmblem(){
		factoryEmblem.CreateObj(GUIManager2.instance.listEmblemBase.Length);
		emblemList = new EmblemBase[GUIManager2.instance.listEmblemBase.Length];
		for(int i = 0 ; i < GUIManager2.instance.listEmblemBase.Length ; i++){
			emblemList[i] = factoryEmblem.listComponents[i].GetComponent<EmblemBase>();
			emblemList[i].idEmblem = i;

			// Entries are stacked from y 665 in steps of 190: 665, 475, 285, and so on.
			emblemList[i].rectTransform().localPosition = new Vector3(emblemList[i].rectTransform().localPosition.x,665 - 190*i ,emblemList[i].rectTransform().localPosition.z);
			
			emblemList[i].iconItem.sprite = GUIManager2.instance.listEmblemBase[i].iconEmblemBlack;
			// The stat texts are cleared because the loop below appends to them.
			emblemList[i].textBaseItem.text = string.Empty;
			emblemList[i].textPercentItem.text = string.Empty;
			
			emblemList[i].valueBuff = GUIManager2.instance.listEmblemBase[i].valueBuff;
			// temp is a new variable in each pass, so each listener equips its own entry.
			// Capturing i would make every button use the final value of the loop counter.
			EmblemBase temp = emblemList[i];
			// CreateObj reuses the entries, so each drops the listeners of the last opening first.
			emblemList[i].buttonEquipItem.GetComponent<Button>().onClick.RemoveAllListeners();
			emblemList[i].buttonEquipItem.GetComponent<Button>().onClick.AddListener(() =>
			{
				UsingEmblem(temp);
				
			});
			
			emblemList[i].buttonEquipItem2.GetComponent<Button>().onClick.RemoveAllListeners();
			emblemList[i].buttonEquipItem2.GetComponent<Button>().onClick.AddListener(() =>
			{
				UsingEmblem(temp);
				
			});
			
			emblemList[i].buttonEquipItem3.GetComponent<Button>().onClick.RemoveAllListeners();
			emblemList[i].buttonEquipItem3.GetComponent<Button>().onClick.AddListener(() =>
			{
				UsingEmblem(temp);
			});
			
			// valueBuff and keyBuff share positions. Each nonzero buff adds one line, beginning
			// with a newline, naming the key and showing its value as a percent.
			for(int j = 0; j < GUIManager2.instance.keyBuff.Length;j++){
				if(GUIManager2.instance.listEmblemBase[i].valueBuff[j] != 0f){
					emblemList[i].textBaseItem.text += "\n"+GUIManager2.instance.keyBuff[j];
					emblemList[i].textPercentItem.text += "\n"+GUIManager2.instance.listEmblemBase[i].valueBuff[j]+"%";
				}
			}
			//Cho phép hoặc không cho phép Equip Item
			if(GUIManager2.instance.listEmblemBase[i].level != 0){
				emblemList[i].buttonEquipItem.interactable = true;
				emblemList[i].buttonEquipItem2.interactable = true;
				emblemList[i].buttonEquipItem3.interactable = true;
			}
			else{
				emblemList[i].buttonEquipItem.interactable = false;
				emblemList[i].buttonEquipItem2.interactable = false;
				emblemList[i].buttonEquipItem3.interactable = false;
			}
		}
	}
	
	/// <summary>
	/// Fills the stat panel from the upgrade totals and the character config. It assumes
	/// indexUpdate[0..5] follow the order Health, Mana, Armor, Resist, Melee, Spell, matching the
	/// save keys read with each one.
	/// </summary>
	public void LoadHeroDetail(){
		
		JsonData heroConfig = ConfigManager.CONFIG_CHARACTERS[idHeroActive];
		nameHero.text = heroConfig["name"].ToString();
		int _healthUpdate = Mathf.RoundToInt(ConfigManager.GetTotalUpgradeAmount(idHeroActive,indexUpdate[0].name,ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Health"].ToInt()));
		healthHero.text = string.Empty + _healthUpdate ;
		int _manaUpdate = Mathf.RoundToInt(ConfigManager.GetTotalUpgradeAmount(idHeroActive,indexUpdate[1].name,ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Mana"].ToInt()));
		manaHero.text = string.Empty + _manaUpdate ;
		// Armor and resist rates are rounded to one decimal place: 0.1234 × 1000 rounds to 123,
		// and 123 / 10 gives "12.3%".
		defenseHero.text = string.Empty + Mathf.RoundToInt(ConfigManager.GetTotalUpgradeAmount(idHeroActive,indexUpdate[2].name,ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Armor"].ToInt())*1000f)/10f + "%";
		resistanceHero.text = string.Empty + Mathf.RoundToInt(ConfigManager.GetTotalUpgradeAmount(idHeroActive,indexUpdate[3].name,ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Resist"].ToInt())*1000f)/10f + "%";

		speedHero.text = heroConfig["MoveSpeed"].ToString();
		// Melee and spell add the config bonus to the upgrade total, both as fractions scaled by
		// 100: 0.5 plus 0.2 shows 70.
		int _meleeUpdate = Mathf.RoundToInt(100*heroConfig["meleeBonus"].ToFloat() + ConfigManager.GetTotalUpgradeAmount(idHeroActive,indexUpdate[4].name,ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Melee"].ToInt())*100);
		meleeAttackHero.text = string.Empty + _meleeUpdate;
		int _spellUpdate = Mathf.RoundToInt(100*heroConfig["spellBonus"].ToFloat() + ConfigManager.GetTotalUpgradeAmount(idHeroActive,indexUpdate[5].name,ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Spell"].ToInt())*100);
		rangeAttackHero.text = string.Empty + _spellUpdate;
		critRateHero.text = heroConfig["CritRate"].ToFloat()*100 + "%";
		critDamageHero.text = heroConfig["CritMult"].ToFloat()*100+"%";

		float _manaRegen = heroConfig["GenMPPerSec"].ToFloat();
		manaRegen.text = string.Empty + _manaRegen; 

		// Bonus suffixes are added only when an emblem is equipped. Flat stats get the buff as a
		// percent of the shown value (10 on 500 health adds "+50"), while rate stats show the buff
		// percent as it is.
		for(int i = 0; i < GUIManager2.instance.keyBuff.Length;i++){
			if(emblemHeroUsing != null && emblemHeroUsing.valueBuff[i] != 0f){
				switch (GUIManager2.instance.keyBuff[i]) {
				case "Health":
					healthHero.text += "<color=#5EE833FF> (+"+emblemHeroUsing.valueBuff[i]*_healthUpdate/100+")</color>";
					break;
				case "Mana":
					manaHero.text += "<color=#5EE833FF> (+"+emblemHeroUsing.valueBuff[i]*_manaUpdate/100+")</color>";
					break;
				case "Armor":
					defenseHero.text += "<color=#5EE833FF> (+"+emblemHeroUsing.valueBuff[i]+"%)</color>";
					break;
				case "Resist":
					resistanceHero.text += "<color=#5EE833FF> (+"+emblemHeroUsing.valueBuff[i]+"%)</color>";
					break;
				case "Melee":
					meleeAttackHero.text += "<color=#5EE833FF> (+"+emblemHeroUsing.valueBuff[i]*_meleeUpdate/100+")</color>";
					break;
				case "Spell":
					rangeAttackHero.text += "<color=#5EE833FF> (+"+emblemHeroUsing.valueBuff[i]*_spellUpdate/100+")</color>";
					break;
				case "CritRate":
					critRateHero.text += "<color=#5EE833FF> (+"+emblemHeroUsing.valueBuff[i]+"%)</color>";
					break;
				case "CritMult":
					critDamageHero.text += "<color=#5EE833FF> (+"+emblemHeroUsing.valueBuff[i]+"%)</color>";
					break;
				// HPRegen matches a case but adds nothing, so it doesn't reach the unknown-key
				// message in the default case.
				case "HPRegen":
					break;
				case "MPRegen":
					manaRegen.text += "<color=#5EE833FF> (+"+emblemHeroUsing.valueBuff[i]*_manaRegen/100+")</color>";
					break;
				default:
					print("FormUpdate: Lỗi kiểu Buff");
					break;
				}
			}
		}
	}

	/// <summary>
	/// Each stored upgrade count holds two values: 23 gives rank 23 / 10 = 2 and level 23 % 10 = 3.
	/// valueUpdate uses the same formulas as the detail panel, without emblem bonuses.
	/// </summary>
	public void LoadDataUpgrade(){
		indexUpdate[0].nameKey = "Health";
		indexUpdate[0].rankUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Health"].ToInt()/10;
		indexUpdate[0].levelUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Health"].ToInt()%10;
		indexUpdate[0].valueUpdate = Mathf.RoundToInt(ConfigManager.GetTotalUpgradeAmount(idHeroActive,indexUpdate[0].name,ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Health"].ToInt()));
		
		indexUpdate[1].nameKey = "Mana";
		indexUpdate[1].rankUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Mana"].ToInt()/10;
		indexUpdate[1].levelUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Mana"].ToInt()%10;
		indexUpdate[1].valueUpdate = Mathf.RoundToInt(ConfigManager.GetTotalUpgradeAmount(idHeroActive,indexUpdate[1].name,ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Mana"].ToInt()));
		
		indexUpdate[2].nameKey = "Armor";
		indexUpdate[2].rankUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Armor"].ToInt()/10;
		indexUpdate[2].levelUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Armor"].ToInt()%10;
		indexUpdate[2].valueUpdate = Mathf.RoundToInt(ConfigManager.GetTotalUpgradeAmount(idHeroActive,indexUpdate[2].name,ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Armor"].ToInt())*1000)/10f;
		
		indexUpdate[3].nameKey = "Resist";
		indexUpdate[3].rankUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Resist"].ToInt()/10;
		indexUpdate[3].levelUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Resist"].ToInt()%10;
		indexUpdate[3].valueUpdate = Mathf.RoundToInt(ConfigManager.GetTotalUpgradeAmount(idHeroActive,indexUpdate[3].name,ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Resist"].ToInt())*1000)/10f;
		
		indexUpdate[4].nameKey = "Melee";
		indexUpdate[4].rankUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Melee"].ToInt()/10;
		indexUpdate[4].levelUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Melee"].ToInt()%10;
		indexUpdate[4].valueUpdate = Mathf.RoundToInt(100*ConfigManager.CONFIG_CHARACTERS[idHeroActive]["meleeBonus"].ToFloat() + ConfigManager.GetTotalUpgradeAmount(idHeroActive,indexUpdate[4].name,ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Melee"].ToInt())*100);
		
		indexUpdate[5].nameKey = "Spell";
		indexUpdate[5].rankUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Spell"].ToInt()/10;
		indexUpdate[5].levelUpdate = ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Spell"].ToInt()%10;
		indexUpdate[5].valueUpdate = Mathf.RoundToInt(100*ConfigManager.CONFIG_CHARACTERS[idHeroActive]["spellBonus"].ToFloat() + ConfigManager.GetTotalUpgradeAmount(idHeroActive,indexUpdate[5].name,ConfigManager.DATA_GAMESAVE["bosses"][idHeroActive]["upgrades"]["Spell"].ToInt())*100);
	}
	
	/// <summary>
	/// Fills card i from config key "skill_" + (i + 1). An unlocked skill shows its info text, and
	/// a locked one shows its requirement rows instead.
	/// </summary>
	public void LoadTableSkill(){
		for(int i = 0 ; i < skillList.Length; i++){
			skillList[i].nameCube.text = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["skill_"+(i+1)]["nameSkill"].ToString();
			
			if(ConfigManager.CheckUnlockSkill(idHeroActive,i+1)){
				skillList[i].lockObj.SetActive(false);
				skillList[i].info.gameObject.SetActive(true);
				skillList[i].info.text = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["skill_"+(i+1)]["info"].ToString();
			}
			else{
				skillList[i].lockObj.SetActive(true);
				skillList[i].info.gameObject.SetActive(false);
				// One row is shown per entry in the skill's unlock object, with its key as the
				// name and its value as the level. Extra rows are hidden, and extra entries beyond
				// the row count are not shown.
				for(int j = 0 ; j < skillList[i].unlockSkill.Length; j++){
					if(j < ConfigManager.CONFIG_CHARACTERS[idHeroActive]["skill_"+(i+1)]["unlock"].Count){
						skillList[i].unlockSkill[j].gameObject.SetActive(true);
						skillList[i].unlockSkill[j].nameUnlockSkill.text = ConfigManager.CONFIG_CHARACTERS[idHeroActive]["skill_"+(i+1)]["unlock"].GetKeyByIndex(j);
						skillList[i].unlockSkill[j].rankUnlockSkill.text = "D";
						skillList[i].unlockSkill[j].levelUnlockSkill.text = string.Empty + ConfigManager.CONFIG_CHARACTERS[idHeroActive]["skill_"+(i+1)]["unlock"][j].ToInt();
					}
					else{
						skillList[i].unlockSkill[j].gameObject.SetActive(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Flashes each upgrade row whose object name matches the name text of a visible requirement
	/// row. This relies on unlock keys equal to the IndexUpdate object names.
	/// </summary>
	public void ClickToUnlock(CardCube skillUnlock){
		if(skillUnlock.gameObject.activeSelf){
			for(int i = 0 ; i < skillUnlock.unlockSkill.Length; i++){
				for(int j = 0 ; j < indexUpdate.Length;j++){
					if(skillUnlock.unlockSkill[i].gameObject.activeSelf && skillUnlock.unlockSkill[i].nameUnlockSkill.text == indexUpdate[j].name){
						indexUpdate[j].twn_AlphaEffect.PlayFromStart();
					}
				}
			}
		}
	}

	/// <summary>
	/// Hands off to the rank-up popup, reached from the button shown when a rank-up is waiting.
	/// </summary>
	public void OpenPopUpRankUp(){
		popUpRankUp.OpenPopUp();
	}

	/// <summary>
	/// Passes the clicked stat row on to the upgrade popup.
	/// </summary>
	public void OpenPopUpUpgradeIndex(IndexUpdate indexUpdate){
		popUpUpgradeIndex.OpenPopUp(indexUpdate);
	}
}
