/*
 * Runs the landing confirmation popup, where the player checks the target planet and edits the
 * hero team before landing. Open rebuilds the hero cards from the unlocked bosses in the save and
 * fills the team slots from the saved "teamHeroes". It also shows enemy class counts and team
 * power against the enemy average. OpenEditTeam and CloseEditTeam tween between two fixed layouts,
 * and closing also moves the team into the front slots. A card click and a slot click, in either
 * order, meet in ApplyChangeHero, which writes the slot back to DATA_GAMESAVE. LandingPlanet saves
 * the new location and resets team health.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LitJson;

public class PopUpQuestionLand : PopUpBase2
{
    public GameObject systemBossWarning;

    /// <summary>
    /// Team slot cards; each slot's idCard is its slot index, and its idHero is a hero id or
    /// string.Empty.
    /// </summary>
    public CardHero[] heroMyTeam;
    /// <summary>
    /// Selectable hero cards, rebuilt on every Open, with idCard equal to the array index.
    /// </summary>
    public CardHero[] listAllHero;

    /// <summary>
    /// -2 means no card is chosen, -1 means cardNone is chosen (clear the slot), and 0 or more is
    /// an index into listAllHero.
    /// </summary>
    public int idCardSelected;
    /// <summary>
    /// -1 means no slot is chosen; otherwise it is an index into heroMyTeam.
    /// </summary>
    public int idSlotSelected;

    public CardHero cardNone;
    public CardHero cardAddHero;

    public Image imageBoss;

    public Text[] textEnemyClass;
    public Text textRecommended;

    public Image[] imageEnemyClass;
    public Image imageRecommended;

    public RectTransform mainPopup;
    public RectTransform objEditTeam_Done;

    public Button buttonEditTeam;
    public Button buttonDone;

    /// <summary>
    /// Active while edit mode is closed; ClickToSlotHero reads it to decide whether to open edit
    /// mode. lockClickLand is always toggled to the opposite state.
    /// </summary>
    public GameObject lockClickEditTeam;
    public GameObject lockClickLand;

    public FactoryObject factoryCard;
    public TweenPosition tabQuestionLand;


    private static PopUpQuestionLand _instance;

    /// <summary>
    /// Looked up lazily on first access, taking the first match, and cached in _instance after
    /// that.
    /// </summary>
    public static PopUpQuestionLand instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<PopUpQuestionLand>()[0];
            }
            return _instance;
        }
    }

    public override void Open(FormBase2.Callback_onClose onClose = null, params System.Object[] onClose_params)
    {
        // Clears both selections so a leftover choice from the last opening cannot trigger
        // ApplyChangeHero.
        idCardSelected = -2;
        idSlotSelected = -1;

        lockClickEditTeam.SetActive(true);
        lockClickLand.SetActive(false);

        buttonEditTeam.GetComponent<Image>().SetAlpha(1f);
        buttonDone.GetComponent<Image>().SetAlpha(0f);

        // These three positions are the closed edit-mode layout, matching the "to" values that
        // CloseEditTeam tweens toward.
        mainPopup.localPosition = new Vector3(0f, 92f, 0f);
        objEditTeam_Done.localPosition = new Vector3(0f, -524f, 0f);
        tabQuestionLand.transform.localPosition = new Vector3(0f, 227f, 0f);

        // Removes highlights from the previous opening; the card loop runs over the old
        // listAllHero before it is rebuilt below.
        for (int i = 0; i < heroMyTeam.Length; i++)
        {
            SetActiveSlotHero(i, false);
        }

        for (int i = 0; i < listAllHero.Length; i++)
        {
            SetActiveCardHero(i, false);
        }

        // Scales the popup linearly with aspect ratio: a 4:3 screen (about 1.33) gives about 0.75,
        // and a 16:9 screen (about 1.78) gives (0.447 / 0.44) * 0.25 + 0.75, about 1.0.
        float screenScale = 0.25f * ((float)Screen.width / Screen.height - 1.33f) / 0.44f + 0.75f;
        mainPopup.localScale = new Vector3(screenScale, screenScale, 1f);

        // Keys of the save's "bosses" entries flagged unlocked; these keys are used as hero ids
        // below.
        List<string> listFilter = new List<string>();
        for (int i = 0; i < ConfigManager.DATA_GAMESAVE["bosses"].Count; i++)
        {
            if (ConfigManager.DATA_GAMESAVE["bosses"][i]["unlocked"].ToBool())
            {
                listFilter.Add(ConfigManager.DATA_GAMESAVE["bosses"].GetKeyByIndex(i));
            }
        }
        factoryCard.CreateObj(listFilter.Count);
        listAllHero = new CardHero[listFilter.Count];
        for (int i = 0; i < listFilter.Count; i++)
        {
            listAllHero[i] = factoryCard.listComponents[i].GetComponent<CardHero>();
            listAllHero[i].idCard = i;
            listAllHero[i].idHero = listFilter[i];
            listAllHero[i].background.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroRare/" + ConfigManager.CONFIG_CHARACTERS[listAllHero[i].idHero]["rare"].ToString());
            listAllHero[i].frame.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroRare/" + ConfigManager.CONFIG_CHARACTERS[listAllHero[i].idHero]["rare"].ToString() + "Frame");

            listAllHero[i].imageHero.sprite = ConfigManager.GetHeroSprite(listAllHero[i].idHero, HeroSprite.Portrait);
            listAllHero[i].classHero.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroClass/" + ConfigManager.CONFIG_CHARACTERS[listAllHero[i].idHero]["type"].ToInt());
            listAllHero[i].powerUp.text = HeroStats.GetPlayerHeroStats(listAllHero[i].idHero, GameType.Versus).powerRating + "";

            // Star bar width is 40 per hero level, so a level 3 hero gets 120 wide.
            listAllHero[i].star.rectTransform.sizeDelta = new Vector2(40 * ConfigManager.GetHeroLevel(listAllHero[i].idHero), 48);
            // Copies the card into a local so each listener captures its own card, not the shared
            // loop index.
            CardHero card = listAllHero[i];
            listAllHero[i].GetComponent<Toggle>().onValueChanged.AddListener((a) =>
            {
                ClickToCardHero(card);
            });
        }

        // Keeps the add-hero card after the newly created cards.
        cardAddHero.transform.SetAsLastSibling();

        int lastValue = -1;
        string[] teamSaved = ConfigManager.DATA_GAMESAVE["teamHeroes"].ToArrayString();
        // Counts slots holding a real hero, meaning anything other than null, empty, "Locked" or
        // "Empty".
        int countTeamHeroes = 0;
        for (int i = 0; i < teamSaved.Length; i++)
        {
            if (!string.IsNullOrEmpty(teamSaved[i]) && teamSaved[i] != "Locked" && teamSaved[i] != "Empty")
            {
                countTeamHeroes++;
            }
        }
        
        // A save with no team gets the first unlocked hero put in slot 0, both in the save and in
        // the local copy used for drawing.
        if(countTeamHeroes == 0 && listFilter.Count > 0)
        {
            ConfigManager.DATA_GAMESAVE["teamHeroes"][0] = listFilter[0];
            teamSaved[0] = listFilter[0];
        }

        // Assumes heroMyTeam has at least as many slots as the saved team array.
        for (int i = 0; i < teamSaved.Length; i++)
        {
            heroMyTeam[i].idCard = i;
            SetHeroSlotTeam(i, teamSaved[i]);
            if (!string.IsNullOrEmpty(teamSaved[i]) && teamSaved[i] != "Locked" && teamSaved[i] != "Empty")
            {
                // Shows the lock overlay on that hero's card in the list, marking it as already in
                // the team.
                On_Off_CardHero(heroMyTeam[i].idHero, false);
                // lastValue tracks the last slot that is not locked, whether filled or empty.
                lastValue = i;
            }
            else if (teamSaved[i] == string.Empty || teamSaved[i] == "Empty")
            {
                lastValue = i;
            }
            else if (teamSaved[i] == "Locked")
            {
                // Only the locked slot directly after the last open one gets a hint, and only
                // while i <= (galaxy count + 1) / 2. Example: open slots 0 and 1 and 6 galaxy
                // entries give slot 2 the hint, since 2 <= 3, naming galaxy entry 2. Later locked
                // slots fail i == lastValue + 1 and show "Secret".
                if (i > 0 && i == lastValue + 1 && i <= (ConfigManager.CONFIG_GALAXY.Count + 1) / 2)
                {
                    heroMyTeam[i].unlock.color = new Color(0.4274f, 0.8196f, 1f);
                    heroMyTeam[i].unlock.text = "Defeat\n" + ConfigManager.CONFIG_GALAXY[lastValue * 2]["type"].ToString().ToLower().ToUpperFirstLetter() + "'s boss";
                }
                else
                {
                    heroMyTeam[i].unlock.color = new Color(0.3276f, 0.3276f, 0.3276f);
                    heroMyTeam[i].unlock.text = "Secret";
                }
            }
        }

        FormLanding.instance.LoadTeam();
        ResetRecommended();

        JsonData infoData = FormLanding.instance.infoClassMap;
        // Six enemy class entries: a positive count shows "xN" with a white icon; zero hides the
        // count and greys the icon.
        for (int i = 0; i < 6; i++)
        {
            if (infoData["listData"][i]["value"].ToInt() > 0)
            {
                textEnemyClass[i].text = "x" + infoData["listData"][i]["value"].ToInt();
                textEnemyClass[i].gameObject.SetActive(true);
                imageEnemyClass[i].color = Color.white;
            }
            else
            {
                textEnemyClass[i].gameObject.SetActive(false);
                imageEnemyClass[i].color = Color.gray;
            }
        }


        imageBoss.sprite = Resources.Load<Sprite>("Prefabs/GUI/Avatar/" + FormLanding.instance.idBoss);

        // Called only after the popup content is filled in.
        base.Open(onClose, onClose_params);

        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenLandConfirm);

        // Shown only on planet index 0 when the star system's boss buff status is 0 or more.
        systemBossWarning.SetActive(FormLanding.sttPlanet == 0 && 
            !(ConfigManager.GetSystemBossBuffStatus(ConfigManager.CONFIG_GALAXY.GetKeyByIndex(FormLanding.sttStar)) < 0));
    }

    public void ResetRecommended()
    {
        // Adds up the Versus power rating of every real hero in the slots; empty and locked slots
        // add nothing.
        int teamPower = 0;
        for (int i = 0; i < heroMyTeam.Length; i++)
        {
            if (!string.IsNullOrEmpty(heroMyTeam[i].idHero) && heroMyTeam[i].idHero != "Locked" && heroMyTeam[i].idHero != "Empty")
            {
                teamPower += HeroStats.GetPlayerHeroStats(heroMyTeam[i].idHero, GameType.Versus).powerRating;
            }
        }
        textRecommended.text = "Recommended " + teamPower + "/" + FormLanding.instance.avergageEnemyPower;
        // Fill is the team-to-enemy ratio. Example: 1200 team power against a 1500 average gives
        // 0.8.
        imageRecommended.fillAmount = (float)teamPower / FormLanding.instance.avergageEnemyPower;
    }

    public void LandingPlanet()
    {
        // CheckTeamNull shows its own warning, so an empty team just leaves the popup open.
        if (!CheckTeamNull())
        {
            ConfigManager.DATA_GAMESAVE["currentStarSystem"] = ConfigManager.CONFIG_GALAXY.GetKeyByIndex(FormLanding.sttStar);
            ConfigManager.DATA_GAMESAVE["currentPlanet"] = ConfigManager.CONFIG_GALAXY[FormLanding.sttStar]["planets"].GetKeyByIndex(FormLanding.sttPlanet);
            ConfigManager.DATA_GAMESAVE["playerLocation"] = "Landing Zone";
            ConfigManager.DATA_GAMESAVE["currentNodeId"] = "Landing Zone";
            ConfigManager.DATA_GAMESAVE["currentNodeGID"] = string.Empty;
            // Every team member starts the landing with health 1 and a revived count of 0;
            // teamRevived is indexed by the teamHealth count.
            for (int i = 0; i < ConfigManager.DATA_GAMESAVE["teamHealth"].Count; i++)
            {
                ConfigManager.DATA_GAMESAVE["teamHealth"][i] = 1;
                ConfigManager.DATA_GAMESAVE["teamRevived"][i] = 0;
            }

            FormLanding.instance.LandingAnimation();
            // Saved after all location and health fields are written, so they are stored together.
            ConfigManager.SaveGame();

            Close();
        }
    }

    /// <summary>
    /// Returns true, after showing a warning, only when every slot is empty.
    /// </summary>
    public bool CheckTeamNull()
    {
        int countEmptySlot = 0;
        for (int i = 0; i < heroMyTeam.Length; i++)
        {
            // Only string.Empty counts as an empty slot. SetHeroSlotTeam turns "Empty", "Locked"
            // and null into string.Empty, so a locked slot counts as empty here.
            if (heroMyTeam[i].idHero == string.Empty)
            {
                countEmptySlot++;
            }
        }

        if (countEmptySlot == heroMyTeam.Length)
        {
            PopUpWarning.instance.type.text = "WARNING !";
            PopUpWarning.instance.info.text = "Team needs at least 1 hero.\n(Please add a hero to the team)";
            PopUpWarning.instance.Open();
            return true;
        }
        return false;
    }

    public void CancelPlanet()
    {
        Close();

        // Closes first, then returns through TopBar to the landing form's back form on tab 2.
        TopBar.backFormSpec = FormLanding.instance.backForm;
        TopBar.backTab = 2;
        TopBar.instance.BackForm();
    }

    public void OpenEditTeam()
    {
        // Editing needs at least two unlocked heroes, because a single hero has nothing to swap
        // with.
        if(ConfigManager.GetTotalHeroesUnlocked() < 2)
        {
            PopUpWarning.instance.Show("NOT AVAILABLE", "You have only one hero. Use CUBE to get a new hero.");
            return;
        }

        lockClickEditTeam.SetActive(false);
        lockClickLand.SetActive(true);

        buttonEditTeam.GetComponent<TweenAlpha>().from = 1f;
        buttonEditTeam.GetComponent<TweenAlpha>().to = 0f;
        buttonEditTeam.GetComponent<TweenAlpha>().PlayFromStart();

        buttonDone.GetComponent<TweenAlpha>().from = 0f;
        buttonDone.GetComponent<TweenAlpha>().to = 1f;
        buttonDone.GetComponent<TweenAlpha>().PlayFromStart();

        // Moves the popup up by 120, brings the edit panel up from -524 to -154 and shifts the tab
        // up by 40. CloseEditTeam plays the exact reverse.
        mainPopup.GetComponent<TweenPosition>().from = new Vector3(0f, 92f, 0f);
        mainPopup.GetComponent<TweenPosition>().to = new Vector3(0f, 212f, 0f);
        mainPopup.GetComponent<TweenPosition>().PlayFromStart();

        objEditTeam_Done.GetComponent<TweenPosition>().from = new Vector3(0f, -524f, 0f);
        objEditTeam_Done.GetComponent<TweenPosition>().to = new Vector3(0f, -154f, 0f);
        objEditTeam_Done.GetComponent<TweenPosition>().PlayFromStart();

        tabQuestionLand.from = new Vector3(0f, 227f, 0f);
        tabQuestionLand.to = new Vector3(0f, 267f, 0f);
        tabQuestionLand.PlayFromStart();

        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenSecondHeroSlot);
    }

    public void CloseEditTeam()
    {
        // The layout stays in edit mode while the team is empty; the tutorial step below still
        // finishes either way.
        if (!CheckTeamNull())
        {
            lockClickEditTeam.SetActive(true);
            lockClickLand.SetActive(false);

            buttonEditTeam.GetComponent<TweenAlpha>().from = 0f;
            buttonEditTeam.GetComponent<TweenAlpha>().to = 1f;
            buttonEditTeam.GetComponent<TweenAlpha>().PlayFromStart();

            buttonDone.GetComponent<TweenAlpha>().from = 1f;
            buttonDone.GetComponent<TweenAlpha>().to = 0f;
            buttonDone.GetComponent<TweenAlpha>().PlayFromStart();

            mainPopup.GetComponent<TweenPosition>().from = new Vector3(0f, 212f, 0f);
            mainPopup.GetComponent<TweenPosition>().to = new Vector3(0f, 92f, 0f);
            mainPopup.GetComponent<TweenPosition>().PlayFromStart();

            objEditTeam_Done.GetComponent<TweenPosition>().from = new Vector3(0f, -154f, 0f);
            objEditTeam_Done.GetComponent<TweenPosition>().to = new Vector3(0f, -524f, 0f);
            objEditTeam_Done.GetComponent<TweenPosition>().PlayFromStart();

            tabQuestionLand.from = new Vector3(0f, 267f, 0f);
            tabQuestionLand.to = new Vector3(0f, 227f, 0f);
            tabQuestionLand.PlayFromStart();

            // Clears the slot choice so a later card click does not change a slot.
            idSlotSelected = -1;

            // Records the indices of filled slots in ascending order, clears their highlights and
            // writes them to the save.
            List<int> listHeaderNotNull = new List<int>();
            for (int i = 0; i < heroMyTeam.Length; i++)
            {
                if (!string.IsNullOrEmpty(heroMyTeam[i].idHero) && heroMyTeam[i].idHero != "Locked" && heroMyTeam[i].idHero != "Empty")
                {
                    listHeaderNotNull.Add(i);
                    SetActiveSlotHero(i, false);
                    ConfigManager.DATA_GAMESAVE["teamHeroes"][i] = heroMyTeam[i].idHero;
                }
            }

            // Moves heroes to the front slots. Example: [Empty, A, Empty, B] gives indices [1, 3];
            // A moves 1→0 and B moves 3→1, leaving [A, B, Empty, Empty]. Since i <=
            // listHeaderNotNull[i], the target slot is always empty or already cleared.
            for (int i = 0; i < listHeaderNotNull.Count; i++)
            {
                if (i != listHeaderNotNull[i])
                {
                    SetHeroSlotTeam(i, heroMyTeam[listHeaderNotNull[i]].idHero);
                    SetHeroSlotTeam(listHeaderNotNull[i], string.Empty);

                    ConfigManager.DATA_GAMESAVE["teamHeroes"][i] = heroMyTeam[i].idHero;
                    ConfigManager.DATA_GAMESAVE["teamHeroes"][listHeaderNotNull[i]] = heroMyTeam[listHeaderNotNull[i]].idHero;
                }
            }
        }

        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.CloseTeamSetup);
    }

    /// <summary>
    /// Called from the toggle listener on any value change, so both turning a card on and turning
    /// it off come here.
    /// </summary>
    public void ClickToCardHero(CardHero card)
    {
        for (int i = 0; i < listAllHero.Length; i++)
        {
            SetActiveCardHero(i, false);
        }

        idCardSelected = card.idCard;
        // For idCard -1, SetActiveCardHero highlights cardNone instead of a list card.
        SetActiveCardHero(card.idCard, true);

        if (idSlotSelected != -1)
        {
            ApplyChangeHero();
        }
    }

    public void ClickToSlotHero(CardHero card)
    {
        // SetActiveSlotHero ignores -1, so the first slot click has nothing to clear.
        SetActiveSlotHero(idSlotSelected, false);
        idSlotSelected = card.idCard;
        SetActiveSlotHero(card.idCard, true);
        // Draws the selected slot last so its enlarged 1.06 scale is not covered by the slots next
        // to it.
        card.transform.SetAsLastSibling();

        if (idCardSelected != -2)
        {
            ApplyChangeHero();
        }

        // Clicking a slot while edit mode is closed also opens it, subject to OpenEditTeam's
        // two-hero check.
        if(lockClickEditTeam.active)
        {
            OpenEditTeam();
        }
    }

    private void ApplyChangeHero()
    {
        // idCardSelected -1 short-circuits before listAllHero is indexed and goes to the clearing
        // branch.
        if (idCardSelected != -1 && listAllHero[idCardSelected].idHero != string.Empty)
        {
            //on
            On_Off_CardHero(heroMyTeam[idSlotSelected].idHero, true);
            //off
            On_Off_CardHero(listAllHero[idCardSelected].idHero, false);
            SetHeroSlotTeam(idSlotSelected, listAllHero[idCardSelected].idHero);
        }
        else
        {
            //on
            On_Off_CardHero(heroMyTeam[idSlotSelected].idHero, true);
            SetHeroSlotTeam(idSlotSelected, string.Empty);
        }
        // Writes after SetHeroSlotTeam, so the save gets the slot's final idHero, which is
        // string.Empty when the slot was cleared.
        ConfigManager.DATA_GAMESAVE["teamHeroes"][idSlotSelected] = heroMyTeam[idSlotSelected].idHero;
        ResetRecommended();
        // Only the card choice is reset; the slot stays selected, so the next card click goes into
        // the same slot.
        idCardSelected = -2;
        for (int i = 0; i < listAllHero.Length; i++)
        {
            SetActiveCardHero(i, false);
        }

        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.EquipSecondHeroSlot);
    }

    /// <summary>
    /// Any other string is treated as a hero id. "Locked" and "Empty" both store string.Empty, so a
    /// slot's lock state survives only in lockObject, not in idHero.
    /// </summary>
    public void SetHeroSlotTeam(int idSlot, string idHero)
    {
        if (!string.IsNullOrEmpty(idHero) && idHero != "Locked" && idHero != "Empty")//co hero
        {
            heroMyTeam[idSlot].idHero = idHero;
            heroMyTeam[idSlot].openObject.SetActive(true);
            heroMyTeam[idSlot].lockObject.SetActive(false);
            heroMyTeam[idSlot].nullObject.SetActive(false);

            // Team slots use the "QL_" rarity background and the column portrait, unlike the list
            // cards built in Open.
            heroMyTeam[idSlot].background.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroRare/QL_" + ConfigManager.CONFIG_CHARACTERS[idHero]["rare"].ToString());
            heroMyTeam[idSlot].classHero.sprite = Resources.Load<Sprite>("Prefabs/GUI2/HeroClass/" + ConfigManager.CONFIG_CHARACTERS[idHero]["type"].ToInt());
            heroMyTeam[idSlot].imageHero.sprite = ConfigManager.GetHeroSprite(idHero, HeroSprite.ColumnPortrait);
            heroMyTeam[idSlot].star.rectTransform.sizeDelta = new Vector2(40 * ConfigManager.GetHeroLevel(idHero), 48);
            heroMyTeam[idSlot].nameHero.text = ConfigManager.CONFIG_CHARACTERS[idHero]["name"].ToString();
            heroMyTeam[idSlot].powerUp.text = HeroStats.GetPlayerHeroStats(idHero, GameType.Versus).powerRating + "";
        }
        else if (string.IsNullOrEmpty(idHero) || idHero == "Empty")//khong co hero
        {
            heroMyTeam[idSlot].idHero = string.Empty;
            heroMyTeam[idSlot].openObject.SetActive(false);
            heroMyTeam[idSlot].lockObject.SetActive(false);
            heroMyTeam[idSlot].nullObject.SetActive(true);
        }
        else if (idHero == "Locked")
        {
            heroMyTeam[idSlot].idHero = string.Empty;
            heroMyTeam[idSlot].openObject.SetActive(false);
            heroMyTeam[idSlot].lockObject.SetActive(true);
            heroMyTeam[idSlot].nullObject.SetActive(false);
        }
    }

    public void ChangeFormCube()
    {
        // Sets the cube form's selected index and the flag to return to the landing form before
        // switching to it.
        FormCube.instance.indexCardSelected = 5;
        FormCube.instance.isBackFormLanding = true;
        ChangeForm(FormCube.instance);
    }

    /// <summary>
    /// status true hides the card's lock overlay (hero free to pick); false shows it (hero in the
    /// team). All cards with that id change.
    /// </summary>
    private void On_Off_CardHero(string nameHero, bool status)
    {
        for (int i = 0; i < listAllHero.Length; i++)
        {
            if (listAllHero[i].idHero == nameHero)
            {
                listAllHero[i].lockObject.SetActive(!status);
            }
        }
    }

    /// <summary>
    /// -1 means no slot and is ignored; a highlighted slot is enlarged to 1.06.
    /// </summary>
    private void SetActiveSlotHero(int idCard, bool status)
    {
        if (idCard != -1)
        {
            heroMyTeam[idCard].activeObj.SetActive(status);

            if(status)
            {
                heroMyTeam[idCard].transform.localScale = new Vector3(1.06f, 1.06f, 1.06f);
            }
            else
            {
                heroMyTeam[idCard].transform.localScale = Vector3.one;
            }
        }
    }

    private void SetActiveCardHero(int idCard, bool status)
    {
        // -2 means no card and does nothing. Choosing a real card also removes the cardNone
        // highlight, but deselecting one leaves cardNone unchanged.
        if (idCard != -2)
        {
            if (idCard != -1)
            {
                listAllHero[idCard].activeObj.SetActive(status);
            }
            else
            {
                cardNone.activeObj.SetActive(status);
            }

            if(idCard != -1 && status == true)
            {
                cardNone.activeObj.SetActive(false);
            }
        }
    }
}
