/*
 * Runs the planet landing screen. On enable it reads the saved game and galaxy config to pick the
 * star and planet, reuses or creates that planet's map under mapFatherObj, and restyles each Node
 * by whether it holds an item, an enemy hero, the landing zone or nothing. Saved "start:end" link
 * strings are turned into node ids to recolor LineNode links, and a pending defeated target moves
 * the player marker forward. ClickToNode and NextToNode either open a fight or collect an item or
 * buff, then write position and path back to DATA_GAMESAVE and save. Update turns zoom-button
 * holds and taps into PitchZoom value changes. idNodeStanding and idNodeSelected index nodeListAll
 * and are shared by every method.
 */
using EvneLin;
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using System;
using System.Collections;

public class FormLanding : FormBase2
{
    [SerializeField]
    public CanvasGroup cgPlanetSide;
    /// <summary>
    /// Static indices into CONFIG_GALAXY and its "planets" list. When no planet is saved, OnEnable
    /// keeps whatever values these already hold, so they must be set before the form is enabled for
    /// a fresh landing.
    /// </summary>
    public static int sttStar, sttPlanet;
    /// <summary>
    /// Index into listMap of the map now shown, set in OnEnable either to a reused entry or to the
    /// slot of a newly added one.
    /// </summary>
    public static int idListMap;
    public int idCardSelected, idSlotSelected;
    /// <summary>
    /// Both index nodeListAll. Standing is where the marker sits and selected is the target. The
    /// code indexes nodeListAll with Node.id and compares Node.id to LineNode.idEnd, so each node's
    /// id must equal its position in nodeListAll.
    /// </summary>
    public int idNodeStanding, idNodeSelected;
    /// <summary>
    /// Mean powerRating over nodes that have a heroId, truncated to int by OnEnable.
    /// </summary>
    public int avergageEnemyPower;
    /// <summary>
    /// heroId of the last node in nodeListAll named "boss" (in any case) or flagged isBoss.
    /// </summary>
    public string idBoss;

    /// <summary>
    /// One card per entry of the saved "teamHeroes" array. LoadTeam indexes it by slot position, so
    /// it needs at least as many cards as saved slots.
    /// </summary>
    public CardHero[] heroMyTeam;
    public GameObject leavePlanetButton;
    public Text textLeavePlanet;
    public ScrollRect scrollView;
    public RectTransform content;
    /// <summary>
    /// Enemy class wheel data for the current star and planet keys, refreshed on every OnEnable.
    /// </summary>
    public JsonData infoClassMap;
    /// <summary>
    /// Maps created so far, matched to a planet by their "star_planet(Clone)" name. Maps that are
    /// not in use are hidden and moved to the origin rather than destroyed, so revisiting a planet
    /// reuses its map.
    /// </summary>
    public List<GameObject> listMap;
    public GameObject mapFatherObj;
    public Text textButtonFight;
    public Button buttonFight;
    public GameObject effectStanding;
    public TweenPosition twnPos_EffectStanding;
    public GameObject effectSelected;
    public TweenScale twnScale_EffectSelected;
    public TweenAlpha twnAlpha_EffectSelected;
    /// <summary>
    /// Every Node under the active map's NodeParent, in GetComponentsInChildren order, rebuilt on
    /// every OnEnable.
    /// </summary>
    public static Node[] nodeListAll;

    /// <summary>
    /// Frames counted since ZoomStartTrigger. Update compares it with 1/(deltaTime*4), the number
    /// of frames in about a quarter second at the current frame rate, to tell a hold from a tap.
    /// </summary>
    public int countFrameZoom;
    public bool isUnlockNextPlanet;
    public bool isZoomPlus;
    public bool isZoom;
    /// <summary>
    /// Zoom slider visuals. A normalized zoom of 0..1 gives a bar height of 0..486 and an arrow y
    /// of -292..193.
    /// </summary>
    public RectTransform zoomCore, zoomArrow;
    private static FormLanding _instance;
    /// <summary>
    /// listMap is created here because OnEnable loops over it, and Unity runs Awake before the
    /// first OnEnable.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        listMap = new List<GameObject>();
    }
    /// <summary>
    /// Lazily caches the first FormLanding returned by Utils.FindSceneObjectsOfTypeAll. Indexing
    /// [0] throws if that result is empty.
    /// </summary>
    public static FormLanding instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<FormLanding>()[0];
            }
            return _instance;
        }
    }

    /// <summary>
    /// Unzoomed size of the active map. Update multiplies it by the zoom value to size the scroll
    /// content.
    /// </summary>
    Vector2 oriSRsize;
    /// <summary>
    /// sizeDelta of each map when first created, keyed "star_planet". It is stored once per key, so
    /// zoom scaling always starts from that first size.
    /// </summary>
    Dictionary<string, Vector2> oriMapSize = new Dictionary<string, Vector2>();
    PitchZoom currentPZ;
    /// <summary>
    /// PitchZoom value from the previous frame. Update resizes only when the current value differs
    /// from it.
    /// </summary>
    float oldZoomVal;
    /// <summary>
    /// Rebuilds the whole landing screen each time the form is shown. It selects the map, restyles
    /// nodes, reapplies saved link states, handles a just-won target, sets the selection and opens
    /// either the landed or the preview state.
    /// </summary>
    public void OnEnable()
    {
        isUnlockNextPlanet = false;
        // A non-empty saved "currentPlanet" means the player is already landed. Otherwise this is
        // a preview before landing, and the saved star key is overwritten from sttStar.
        bool isContinue = ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString() != string.Empty;
        bool isMapExisted = false;
        TopBar.backFormSpec = backForm;
        TopBar.backTab = 2;

        if (isContinue)
        {
            // Converts the saved star and planet keys back into indices for sttStar and sttPlanet.
            sttStar = ConfigManager.CONFIG_GALAXY.GetIndexByKey(ConfigManager.DATA_GAMESAVE["currentStarSystem"].ToString());
            sttPlanet = ConfigManager.CONFIG_GALAXY[sttStar]["planets"].GetIndexByKey(ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString());
        }
        else
            ConfigManager.DATA_GAMESAVE["currentStarSystem"] = ConfigManager.CONFIG_GALAXY.GetKeyByIndex(sttStar);

        textLeavePlanet.text = "Landed on " + ConfigManager.CONFIG_GALAXY[sttStar]["planets"].GetKeyByIndex(sttPlanet);
        infoClassMap = ConfigManager.GetEnemyClassWheelData(ConfigManager.CONFIG_GALAXY.GetKeyByIndex(sttStar), ConfigManager.CONFIG_GALAXY[sttStar]["planets"].GetKeyByIndex(sttPlanet));
        // Shows the map whose name matches the planet and hides the rest. For example, sttStar 2
        // and sttPlanet 1 look for "2_1(Clone)".
        for (int i = 0; i < listMap.Count; i++)
        {
            if ((sttStar + "_" + sttPlanet + "(Clone)") == listMap[i].name)
            {
                isMapExisted = true;
                listMap[i].SetActive(true);
                idListMap = i;
            }
            else
            {
                listMap[i].transform.localPosition = new Vector3(0, 0, 0);
                listMap[i].SetActive(false);

            }
        }
        if (!isMapExisted)
        {
            // The index is taken before Add, so idListMap points at the new entry.
            var newMap = ConfigManager.InitMap(sttStar + "_" + sttPlanet).gameObject;
            newMap.transform.SetParent(mapFatherObj.transform);
            newMap.transform.localPosition = new Vector3(0, 0, 0);

            idListMap = listMap.Count;
            listMap.Add(newMap);
            if (!oriMapSize.ContainsKey(sttStar + "_" + sttPlanet))
                oriMapSize.Add(sttStar + "_" + sttPlanet, newMap.GetComponent<RectTransform>().sizeDelta);
        }
        oriSRsize = oriMapSize[sttStar + "_" + sttPlanet];
        // Hooks the map's PitchZoom callbacks. StartZoom turns scrolling off so a pinch does not
        // also pan the view.
        currentPZ = listMap[idListMap].GetComponent<PitchZoom>();
        currentPZ.onZoomStart = StartZoom;
        currentPZ.onZoomStop = StopZoom;
        // Normalized zoom. With min 1, max 3 and value 2, val is 0.5, which gives a bar height of
        // 243 and an arrow y of -49.5.
        var val = (currentPZ.value - currentPZ.minValue) / (currentPZ.maxValue - currentPZ.minValue);

        zoomCore.sizeDelta = new Vector2(zoomCore.sizeDelta.x, 486f * val);
        zoomArrow.localPosition = new Vector3(zoomArrow.localPosition.x, val * 485f - 292f, 0);

        // The map must be active before Render and CreateObj run on it.
        if (!listMap[idListMap].activeSelf)
            listMap[idListMap].SetActive(true);

        listMap[idListMap].GetComponent<PlanetMap>().Render();
        // Asks the next-node effect for 5 objects up front. OnEffectNextNode asks for more when
        // the standing node has more links than listComponents holds.
        listMap[idListMap].GetComponent<PlanetMap>().effectNextNode.CreateObj(5);

        // Looks the map up by its hierarchy path, so mapFatherObj must be the "Map" object under
        // this path for Find to succeed.
        content.sizeDelta = gameObject.transform.Find("PlanetSide/Scroll View/Viewport/Content/Map/" + sttStar + "_" + sttPlanet + "(Clone)").GetComponent<RectTransform>().sizeDelta;
        nodeListAll = gameObject.transform.Find("PlanetSide/Scroll View/Viewport/Content/Map/" + sttStar + "_" + sttPlanet + "(Clone)/NodeParent").GetComponentsInChildren<Node>();

        // countNode is a float, so the division keeps fractions before the int cast. Enemy powers
        // of 100, 200 and 400 give 700/3, which becomes 233.
        float countNode = 0;
        avergageEnemyPower = 0;
        for (int i = 0; i < nodeListAll.Length; i++)
        {
            if (nodeListAll[i].objNode.heroId != string.Empty)
            {
                countNode++;
                avergageEnemyPower += nodeListAll[i].objNode.powerRating;
            }
        }
        avergageEnemyPower = (int)(avergageEnemyPower / countNode);
        // Every link is reset to state 0 first, so the saved states applied below start from a
        // clean map.
        LineNode[] lineNodeMap = gameObject.transform.Find("PlanetSide/Scroll View/Viewport/Content/Map/" + sttStar + "_" + sttPlanet + "(Clone)/LineParent").GetComponentsInChildren<LineNode>();
        for (int i = 0; i < lineNodeMap.Length; i++)
        {
            lineNodeMap[i].SetState(0); // Line Nodes Unactive
        }
        // Styling is decided in order: an item wins over a hero, then the node named "Landing
        // Zone", then empty nodes. Item nodes and empty nodes get the same blue icon and trap
        // image.
        for (int i = 0; i < nodeListAll.Length; i++)
        {
            if (nodeListAll[i].objNode.itemId != NodeItem.NONE)
            {
                nodeListAll[i].objNode.imgCore.sprite = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/Icon_NodeBlue");
                nodeListAll[i].objNode.basicObj.transform.parent.gameObject.SetActive(false);
                nodeListAll[i].objNode.imgItemTrap.gameObject.SetActive(true);
            }
            else if (!string.IsNullOrEmpty(nodeListAll[i].objNode.heroId))
            {
                nodeListAll[i].objNode.imgCore.sprite =
                    nodeListAll[i].objNode.isBoss
                        ? Resources.Load<Sprite>("Prefabs/GUI/Galaxy/Icon_Boss")
                        : Resources.Load<Sprite>("Prefabs/GUI/Galaxy/Icon_NodeRed");
                nodeListAll[i].objNode.basicObj.transform.parent.gameObject.SetActive(true);
                nodeListAll[i].objNode.imgItemTrap.gameObject.SetActive(false);
                nodeListAll[i].objNode.detailObj.gameObject.SetActive(false);
                nodeListAll[i].objNode.imgClass.gameObject.SetActive(false);
            }
            else if (nodeListAll[i].name == "Landing Zone")
            {
                nodeListAll[i].objNode.imgCore.sprite = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/Icon_Pass");
                nodeListAll[i].objNode.basicObj.transform.parent.gameObject.SetActive(false);
                nodeListAll[i].objNode.imgItemTrap.gameObject.SetActive(false);
            }
            else
            {
                nodeListAll[i].objNode.imgCore.sprite = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/Icon_NodeBlue");
                nodeListAll[i].objNode.basicObj.transform.parent.gameObject.SetActive(false);
                nodeListAll[i].objNode.imgItemTrap.gameObject.SetActive(true);
            }
        }
        //Check Node Standing and Node Selected
        if (isContinue)
        {
            // Saved positions are matched by node name. If a name is not found, the index keeps
            // its previous value.
            for (int i = 0; i < nodeListAll.Length; i++)
            {
                if (nodeListAll[i].name == ConfigManager.DATA_GAMESAVE["playerLocation"].ToString())
                {
                    idNodeStanding = i;
                }
                if (nodeListAll[i].name == ConfigManager.DATA_GAMESAVE["currentNodeId"].ToString())
                {
                    idNodeSelected = i;
                }
            }
            Debug.Log(idNodeStanding + "Đã Landing ở" + ConfigManager.DATA_GAMESAVE["playerLocation"].ToString());
        }
        else
        {
            // A fresh visit starts with the marker and the selection on node 0.
            idNodeStanding = 0;
            idNodeSelected = 0;
        }

        // Name lookup for the saved "start:end" strings. Add throws on a repeated name, so node
        // names within one map must be unique.
        Dictionary<string, Node> dictionaryNode = new Dictionary<string, Node>();
        for (int i = 0; i < nodeListAll.Length; i++)
        {
            dictionaryNode.Add(nodeListAll[i].name, nodeListAll[i]);
            if (nodeListAll[i].name.ToLower() == "boss" || nodeListAll[i].objNode.isBoss)
            {
                idBoss = nodeListAll[i].objNode.heroId;
            }
        }

        // Links from past visits, each stored as "startName:endName". For example "A:B" becomes
        // dictionaryNode["A"].id and dictionaryNode["B"].id. A name missing from the map throws
        // KeyNotFoundException. These links get state 3.
        string[] listLineDefeated = ConfigManager
                                        .DATA_GAMESAVE["galaxy"][ConfigManager.CONFIG_GALAXY.GetKeyByIndex(sttStar)]
                                                      ["planets"][ConfigManager.CONFIG_GALAXY[sttStar]["planets"].GetKeyByIndex(sttPlanet)]
                                                      ["pastLinks"].ToArrayString();

        int[] startNodes = new int[listLineDefeated.Length];
        int[] endNodes = new int[listLineDefeated.Length];

        for (int i = 0; i < listLineDefeated.Length; i++)
        {
            startNodes[i] = dictionaryNode[listLineDefeated[i].Split(':')[0]].id;
            endNodes[i] = dictionaryNode[listLineDefeated[i].Split(':')[1]].id;
        }
        SetStateLinelNodes(startNodes, endNodes, 3);

        //Node defeated
        if (isContinue)
        {
            // Links walked on this visit. Both ends get the passed icon with their panels hidden.
            // State 1 also runs LineNode_Unable from each start node.
            string[] listLines = ConfigManager
                                    .DATA_GAMESAVE["galaxy"][ConfigManager.CONFIG_GALAXY.GetKeyByIndex(sttStar)]
                                                  ["planets"][ConfigManager.CONFIG_GALAXY[sttStar]["planets"].GetKeyByIndex(sttPlanet)]
                                                  ["currentPath"].ToArrayString();

            startNodes = new int[listLines.Length];
            endNodes = new int[listLines.Length];

            for (int i = 0; i < listLines.Length; i++)
            {
                Node st = dictionaryNode[listLines[i].Split(':')[0]];
                Node end = dictionaryNode[listLines[i].Split(':')[1]];

                startNodes[i] = st.id;
                endNodes[i] = end.id;
                st.objNode.imgCore.sprite = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/Icon_Pass");
                end.objNode.imgCore.sprite = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/Icon_Pass");
                st.objNode.basicObj.transform.parent.gameObject.SetActive(false);
                end.objNode.basicObj.transform.parent.gameObject.SetActive(false);
                st.objNode.imgItemTrap.gameObject.SetActive(false);
                end.objNode.imgItemTrap.gameObject.SetActive(false);
            }
            SetStateLinelNodes(startNodes, endNodes, 1);//Line Nodes Defeated
        }

        //Check Current Node Standing
        bool isFightBoss = false;
        // True when the saved target differs from the saved location and is flagged defeated. In
        // that case the marker still has to advance onto the target.
        if (ConfigManager.DATA_GAMESAVE["playerLocation"].ToString() != ConfigManager.DATA_GAMESAVE["currentNodeId"].ToString() &&
            ConfigManager.DATA_GAMESAVE["currentNodeDefeated"].ToBool()) //Chuyển chỗ
        {
            // Check UnLock New Planet
            if (sttPlanet != 0)
            {
                // Reads "isUnlocked" of the planet one index lower, by position, before
                // SaveCurrentNode runs. DelayTime uses it to decide whether to announce an unlock.
                // Planet 0 skips this read.
                isUnlockNextPlanet =
                    ConfigManager.DATA_GAMESAVE["galaxy"][sttStar]["planets"][sttPlanet - 1]["isUnlocked"].ToBool();
            }

            //Save Position For Next Node
            ConfigManager.SaveCurrentNode(sttStar, sttPlanet);
            // A defeated boss ends the planet: DelayTime(0, true) leaves after 1.2 seconds, and
            // isFightBoss suppresses the tutorial event below.
            if (nodeListAll[idNodeSelected].objNode.isBoss)
            {
                StartCoroutine(DelayTime(0, true));
                isFightBoss = true;
            }
            // Must run while idNodeStanding is still the old node, because it looks up
            // idNodeSelected among that node's outgoing links.
            PlayAnimMoveToDestination();

            // After advancing, the default selection becomes the new node's first outgoing link.
            idNodeStanding = idNodeSelected;
            if (nodeListAll[idNodeStanding].lineNode.Length > 0)
            {
                idNodeSelected = nodeListAll[idNodeStanding].lineNode[0].idEnd;
            }

            MoveNodeStanding();

            Node standingNode = nodeListAll[idNodeStanding];
            standingNode.objNode.imgCore.sprite = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/Icon_Pass");
            standingNode.objNode.basicObj.transform.parent.gameObject.SetActive(false);
            if (standingNode.objNode.imgItemTrap != null)
            {
                standingNode.objNode.imgItemTrap.gameObject.SetActive(false);
            }
            Debug.Log("?Win Node");
        }

        // Applies the first-link default for every path through OnEnable. A node with no outgoing
        // links keeps the previous selection.
        if (nodeListAll[idNodeStanding].lineNode.Length > 0)
        {
            idNodeSelected = nodeListAll[idNodeStanding].lineNode[0].idEnd;
        }
        MoveNodeStanding();
        // Sets the fight/move button from the selection.
        CheckNextNode(nodeListAll[idNodeSelected]);
        scrollView.horizontalNormalizedPosition = 0.5f;
        scrollView.verticalNormalizedPosition = 0.5f;

        // Landed shows the leave button. Preview opens the landing question popup.
        if (isContinue)
            OpenTabLanded();
        else
            OpenTabView();

        LoadTeam();
        // A one-shot flag set by FormCube. When it is set and the landing question popup is open,
        // the popup goes straight to team editing.
        if (FormCube.instance.isBackFormLanding)
        {
            FormCube.instance.isBackFormLanding = false;
            if (PopUpQuestionLand.instance.gameObject.activeSelf)
            {
                PopUpQuestionLand.instance.OpenEditTeam();
            }
        }

        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.EnterFirstPlanet);

        // The tutorial event and the star-unlock reset are skipped while a boss win is being
        // processed.
        if (!isFightBoss)
        {
            ConfigManager.isUnlockNewStar = false;
            TutorialManagerGUI.instance.HandleEvent(TutEventConGUI.Open_PreLandScreen);
        }
    }
    /// <summary>
    /// Reparents both markers and zeroes their local position and scale, so they sit centered on
    /// their nodes whatever those nodes' transforms are. It then refreshes the next-node markers.
    /// </summary>
    public void MoveNodeStanding()
    {
        effectStanding.transform.SetParent(nodeListAll[idNodeStanding].transform);
        effectStanding.transform.localPosition = new Vector3(0, 0, 0);
        effectStanding.transform.localScale = new Vector3(1, 1, 1);

        effectSelected.transform.SetParent(nodeListAll[idNodeSelected].transform);
        effectSelected.transform.localPosition = new Vector3(0, 0, 0);
        effectSelected.transform.localScale = new Vector3(1, 1, 1);

        OnEffectNextNode();
    }
    /// <summary>
    /// Places one marker on the end node of each outgoing link of the standing node and hides the
    /// unused ones. Example: with 5 pooled markers and 2 links, markers 0 and 1 are shown and
    /// markers 2 to 4 are hidden.
    /// </summary>
    public void OnEffectNextNode()
    {
        if (listMap[idListMap].GetComponent<PlanetMap>().effectNextNode.listComponents.Count < nodeListAll[idNodeStanding].lineNode.Length)
        {
            listMap[idListMap].GetComponent<PlanetMap>().effectNextNode.CreateObj(
                nodeListAll[idNodeStanding].lineNode.Length);
        }
        for (int i = 0;
            i < listMap[idListMap].GetComponent<PlanetMap>().effectNextNode.listComponents.Count;
            i++)
        {
            if (i < nodeListAll[idNodeStanding].lineNode.Length)
            {
                listMap[idListMap].GetComponent<PlanetMap>().effectNextNode.listComponents[i].SetActive(true);
                //For Setting Effect Next Nodes 
                listMap[idListMap]
                    .GetComponent<PlanetMap>()
                    .effectNextNode.listComponents[i].transform.position = nodeListAll[nodeListAll[idNodeStanding].lineNode[i].idEnd].transform.position;
                listMap[idListMap].GetComponent<PlanetMap>().effectNextNode.listComponents[i].transform.localScale =
                    new Vector3(1, 1, .65f);
            }
            else
            {
                listMap[idListMap].GetComponent<PlanetMap>().effectNextNode.listComponents[i].SetActive(false);
            }
        }
    }
    /// <summary>
    /// Acts only when the selected node is a direct link from the standing node. The marker snaps
    /// to the standing node and is then reparented to the target; SetParent keeps its world
    /// position by default, so its localPosition becomes the offset to the target. Tweening from
    /// that offset to zero animates the move. The link is then marked state 1.
    /// </summary>
    public void PlayAnimMoveToDestination()
    {
        for (int i = 0; i < nodeListAll[idNodeStanding].lineNode.Length; i++)
        {
            if (nodeListAll[idNodeStanding].lineNode[i].idEnd == idNodeSelected)
            {
                effectStanding.transform.SetParent(nodeListAll[idNodeStanding].transform);
                effectStanding.transform.localPosition = Vector3.zero;
                effectStanding.transform.SetParent(nodeListAll[idNodeSelected].transform);
                twnPos_EffectStanding.from = effectStanding.transform.localPosition;
                twnPos_EffectStanding.to = Vector3.zero;
                twnPos_EffectStanding.PlayFromStart(false);
                nodeListAll[idNodeStanding].lineNode[i].SetState(1);//Set State Color Done
            }
        }
    }
    /// <summary>
    /// Each saved slot is a hero id, "Locked", empty or "Empty". Health and revive flags are read
    /// at the same index. countHeroNotRevived counts living heroes plus fallen heroes whose
    /// teamRevived is 0.
    /// </summary>
    public void LoadTeam()
    {
        string[] tempTeam = ConfigManager.DATA_GAMESAVE["teamHeroes"].ToArrayString();
        int countHeroAlive = 0;
        int countHeroNotRevived = 0;
        for (int i = 0; i < tempTeam.Length; i++)
        {
            heroMyTeam[i].idCard = i;
            if (tempTeam[i] != string.Empty && tempTeam[i] != "Locked" && tempTeam[i] != "Empty")
            {
                heroMyTeam[i].idHero = tempTeam[i];
                heroMyTeam[i].openObject.SetActive(true);
                heroMyTeam[i].lockObject.SetActive(false);
                heroMyTeam[i].nullObject.SetActive(false);

                heroMyTeam[i].classHero.sprite =
                        Resources.Load<Sprite>("Prefabs/GUI2/HeroClass/" +
                                               ConfigManager.CONFIG_CHARACTERS[heroMyTeam[i].idHero]["type"].ToInt());
                heroMyTeam[i].imageHero.sprite = Resources
                    .Load<Sprite>(
                        "Prefabs/GUI2/HeroFull/FormLanding/" + heroMyTeam[i].idHero);
                heroMyTeam[i].powerUp.text = HeroStats.GetPlayerHeroStats(heroMyTeam[i].idHero, GameType.Versus).powerRating + string.Empty;

                // countHeroAlive counts heroes with health left. When it stays 0, every hero is
                // down and the defeat check runs.
                if (ConfigManager.DATA_GAMESAVE["teamHealth"][i].ToFloat() > 0)
                {
                    countHeroAlive++;
                    countHeroNotRevived++;
                }
                else if (ConfigManager.DATA_GAMESAVE["teamRevived"][i].ToInt() == 0)
                {
                    countHeroNotRevived++;
                }
            }
            else if (tempTeam[i] == string.Empty || tempTeam[i] == "Empty")
            {
                heroMyTeam[i].openObject.SetActive(false);
                heroMyTeam[i].lockObject.SetActive(false);
                heroMyTeam[i].nullObject.SetActive(true);
            }
            else if (tempTeam[i] == "Locked")
            {
                heroMyTeam[i].openObject.SetActive(false);
                heroMyTeam[i].lockObject.SetActive(true);
                heroMyTeam[i].nullObject.SetActive(false);
            }
        }

        // Example: three heroes at 0 health with teamRevived 1, 0, 1 give countHeroAlive 0 and
        // countHeroNotRevived 1, so DelayTime(1, false) runs.
        if (countHeroAlive == 0)
        {
            StartCoroutine(DelayTime(countHeroNotRevived, false));
        }
    }

    /// <summary>
    /// Blocks input for 2 seconds. On a loss with countCanSurvive above zero, nothing else happens.
    /// With zero, OnYouLose runs after 1 second. On a win it waits 1.2 seconds, leaves the planet,
    /// goes back and shows a victory message chosen by planet index.
    /// </summary>
    IEnumerator DelayTime(int countCanSurvive, bool isWin)
    {
        GUIManager2.instance.BlockInputFor(2f);
        if (!isWin)
        {
            if (countCanSurvive > 0)
            {
            }
            else
            {
                yield return new WaitForSeconds(1f);
                OnYouLose(true);
            }
        }
        else
        {
            yield return new WaitForSeconds(1.2f);
            ConfigManager.LeaveCurrentPlanet();
            TopBar.backFormSpec = backForm;
            TopBar.backTab = 2;
            TopBar.instance.BackForm();
            // Planet index 0 holds the star boss. The unlock line names the star at sttStar + 1.
            if (sttPlanet == 0)
            {
                if (ConfigManager.isUnlockNewStar)
                {
                    ConfigManager.isUnlockNewStar = false;
                    PopUpWarning.instance.Show("VICTORY",
                        "Congratulations, you have defeated the star boss!" +
                        $"\n(Unlock Star <color=#FBD151FF>\"{ConfigManager.CONFIG_GALAXY.GetKeyByIndex(sttStar + 1)}\"</color>)");
                }
                else
                {
                    PopUpWarning.instance.Show("VICTORY", "Congratulations, you have defeated the star boss!");
                }
            }
            else
            {
                // If the lower-index planet was already unlocked before this win, no unlock line
                // is added. Otherwise index 1 announces "STAR BOSS" and higher indices name the
                // planet at sttPlanet - 1.
                if (isUnlockNextPlanet)
                {
                    PopUpWarning.instance.Show("VICTORY", "Congratulations, you have defeated the planet boss!");
                }
                else
                {
                    if (sttPlanet == 1)
                    {
                        PopUpWarning.instance.Show("VICTORY", "Congratulations, you have defeated the planet boss!" +
                                                              $"\n(Unlock Planet <color=#6DD1FFFF>\"STAR BOSS\"</color>)");
                    }
                    else
                    {
                        PopUpWarning.instance.Show("VICTORY", "Congratulations, you have defeated the planet boss!" +
                                               $"\n(Unlock Planet <color=#6DD1FFFF>\"{ConfigManager.CONFIG_GALAXY[sttStar]["planets"].GetKeyByIndex(sttPlanet - 1)}\"</color>)");
                    }
                }
            }

            if (GameManager.justDefeatedSystemBoss1st)
                PopUpRateUs.instance.Open(null);
        }
    }
    /// <summary>
    /// Does nothing unless yes is true. It then leaves the planet, closes any yes/no popup, goes
    /// back and reports the defeat.
    /// </summary>
    void OnYouLose(bool yes)
    {
        if (yes)
        {
            ConfigManager.LeaveCurrentPlanet();
            TopBar.backFormSpec = backForm;
            TopBar.backTab = 2;
            PopUpYesNo.instance.Close();
            TopBar.instance.BackForm();
            PopUpWarning.instance.Show("DEFEATED", "All of your heroes are defeated. Try again when they get stronger!");
        }
    }
    /// <summary>
    /// Landed state: the leave button is shown, and the back target changes from the one set in
    /// OnEnable to FormFight tab 0.
    /// </summary>
    public void OpenTabLanded()
    {
        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.ConfirmLanding);
        leavePlanetButton.SetActive(true);
        TopBar.backFormSpec = FormFight.instance;
        TopBar.backTab = 0;
    }
    /// <summary>
    /// Preview state: the landing question popup opens and the leave button is hidden. The back
    /// target stays as OnEnable set it.
    /// </summary>
    public void OpenTabView()
    {
        PopUpQuestionLand.instance.Open(null);
        leavePlanetButton.SetActive(false);

    }
    /// <summary>
    /// Switches the screen to the landed state, reloading the team first so the cards reflect the
    /// saved slots.
    /// </summary>
    public void LandingAnimation()
    {
        LoadTeam();
        OpenTabLanded();
    }
    /// <summary>
    /// The first click on a node selects it. Clicking the selected node again tries to move there.
    /// The selection tweens replay on every click. The old selection's details are hidden before
    /// the new one's are shown, and then the button state and marker are updated.
    /// </summary>
    public void ClickToNode(Node node)
    {
        twnScale_EffectSelected.PlayFromStart(false);
        twnAlpha_EffectSelected.PlayFromStart(false);
        if (idNodeSelected == node.id)
        {
            NextToNode(node);
        }
        else
        {
            ActiveNode(nodeListAll[idNodeSelected], false);
            ActiveNode(node, true);
            CheckNextNode(node);
            idNodeSelected = node.id;

            effectSelected.transform.SetParent(nodeListAll[idNodeSelected].transform);
            effectSelected.transform.localPosition = new Vector3(0, 0, 0);
        }
    }
    public void MoveButton()
    {
        NextToNode(nodeListAll[idNodeSelected]);
    }
    /// <summary>
    /// Returns true only when node is the end of a link from the standing node. In that case the
    /// button is enabled and reads "Fight" for an enemy node or "Move" otherwise. Any other node
    /// disables the button.
    /// </summary>
    public bool CheckNextNode(Node node)
    {

        for (int i = 0; i < nodeListAll[idNodeStanding].lineNode.Length; i++)
        {
            if (nodeListAll[idNodeStanding].lineNode[i].idEnd == node.id)
            {
                buttonFight.interactable = true;
                if (!string.IsNullOrEmpty(node.objNode.heroId))
                {
                    textButtonFight.text = "Fight";

                }
                else
                {
                    textButtonFight.text = "Move";

                }
                return true;
            }
        }
        textButtonFight.text = "Move";
        buttonFight.interactable = false;

        return false;
    }
    /// <summary>
    /// Returns false and does nothing for nodes that are not directly linked from the standing
    /// node. An enemy node hands its data to FormVSGalaxy and switches forms without saving a
    /// position. Any other node is entered right away: the reward or buff is applied, position and
    /// path are saved, and the marker advances.
    /// </summary>
    public bool NextToNode(Node nextNode)
    {
        for (int i = 0; i < nodeListAll[idNodeStanding].lineNode.Length; i++)
        {
            if (nodeListAll[idNodeStanding].lineNode[i].idEnd == nextNode.id)
            {
                //Fight Hero
                if (!string.IsNullOrEmpty(nextNode.objNode.heroId))
                {
                    FormVSGalaxy.instance.enemy = nextNode.objNode;
                    ChangeForm(FormVSGalaxy.instance, 0);
                }
                else
                {
                    //Item NextNode
                    effectStanding.transform.SetParent(nextNode.transform);
                    twnPos_EffectStanding.from = twnPos_EffectStanding.transform.localPosition;
                    twnPos_EffectStanding.to = Vector3.zero;
                    twnPos_EffectStanding.PlayFromStart(false);

                    nodeListAll[idNodeStanding].lineNode[i].SetState(1);
                    // gold and rp become currency. Any other item is added to the inventory under
                    // its enum name. The reward popup shows a single entry, and the node name goes
                    // into "takenItemNodes".
                    if (nextNode.objNode.itemId.ToString() != "NONE")
                    {
                        if (nextNode.objNode.itemId == NodeItem.gold)
                        {
                            ConfigManager.AddCurrency(CurrencyType.gold, nextNode.objNode.itemQuantity);
                            TopBar.instance.RefreshResource(0);
                        }
                        else if (nextNode.objNode.itemId == NodeItem.rp)
                        {
                            ConfigManager.AddCurrency(CurrencyType.rep, nextNode.objNode.itemQuantity);
                            TopBar.instance.RefreshResource(0);
                        }
                        else
                        {
                            ConfigManager.AddItemToInventory(nextNode.objNode.itemId.ToString(), nextNode.objNode.itemQuantity);
                        }
                        JsonData list = JsonMapper.ToObject("[]");
                        JsonData item = new JsonData();
                        item["icon"] = nextNode.objNode.itemId.ToString();
                        item["value"] = nextNode.objNode.itemQuantity;
                        list.Add(item);
                        PopUpCongratulation.instance.Show(list);

                        ConfigManager.DATA_GAMESAVE["galaxy"][ConfigManager.CONFIG_GALAXY.GetKeyByIndex(sttStar)]
                        ["planets"][ConfigManager.CONFIG_GALAXY[sttStar]["planets"].GetKeyByIndex(sttPlanet)]["takenItemNodes"].Add(nextNode.name);
                    }
                    else
                    {
                        // Clears the buff object, and CheckBuff_Debuff then writes only the
                        // non-zero amounts. The popup reports the entry at index 0. For example,
                        // an armor amount of 0.2 with all others 0 shows "Increase Armor: 20%",
                        // and -0.1 shows "Decrease Armor: -10%".
                        ConfigManager.DATA_GAMESAVE["galaxyMatchBuff"] = JsonMapper.ToObject("{}");

                        CheckBuff_Debuff(nextNode.objNode.buffHealthAmount, "Health");
                        CheckBuff_Debuff(nextNode.objNode.buffManaAmount, "Mana");

                        CheckBuff_Debuff(nextNode.objNode.buffArmorAmount, "Armor");
                        CheckBuff_Debuff(nextNode.objNode.buffResistAmount, "Resist");

                        CheckBuff_Debuff(nextNode.objNode.buffMeleeAmount, "Melee");
                        CheckBuff_Debuff(nextNode.objNode.buffSpellAmount, "Spell");

                        CheckBuff_Debuff(nextNode.objNode.buffCritRateAmount, "CritRate");
                        CheckBuff_Debuff(nextNode.objNode.buffCritMultAmount, "CritMult");

                        if (ConfigManager.DATA_GAMESAVE["galaxyMatchBuff"][0].ToFloat() > 0)
                        {
                            PopUpWarning.instance.Show("Mystery power !", "Increase " + ConfigManager.DATA_GAMESAVE["galaxyMatchBuff"].GetKeyByIndex(0) + ": " + ConfigManager.DATA_GAMESAVE["galaxyMatchBuff"][0].ToFloat() * 100 + "%");
                        }
                        else
                        {
                            PopUpWarning.instance.Show("Mystery power !", "Decrease " + ConfigManager.DATA_GAMESAVE["galaxyMatchBuff"].GetKeyByIndex(0) + ": " + ConfigManager.DATA_GAMESAVE["galaxyMatchBuff"][0].ToFloat() * 100 + "%");
                        }
                    }

                    // Location and target are both set to the new node. As a result, OnEnable's
                    // check for a defeated target that the marker has not reached is false after a
                    // plain move.
                    ConfigManager.DATA_GAMESAVE["playerLocation"] =
                        ConfigManager.DATA_GAMESAVE["currentNodeId"] = nextNode.name;
                    ConfigManager.DATA_GAMESAVE["currentNodeGID"] =
                    nextNode.GetComponent<GalaxyEnemyNode>().nodeGID;
                    //Add Data Nodes I've Defeated
                    if (!ConfigManager.DATA_GAMESAVE["galaxy"][ConfigManager.CONFIG_GALAXY.GetKeyByIndex(sttStar)]
                            ["planets"][ConfigManager.CONFIG_GALAXY[sttStar]["planets"].GetKeyByIndex(sttPlanet)]
                            ["currentPath"].ContainsString(nodeListAll[idNodeStanding].name + ":" + nextNode.name))
                    {
                        ConfigManager.DATA_GAMESAVE["galaxy"][ConfigManager.CONFIG_GALAXY.GetKeyByIndex(sttStar)]
                        ["planets"][ConfigManager.CONFIG_GALAXY[sttStar]["planets"].GetKeyByIndex(sttPlanet)]
                        ["currentPath"].Add(nodeListAll[idNodeStanding].name + ":" + nextNode.name);
                    }
                    Debug.Log("Save vị trí Node Standing:" + ConfigManager.DATA_GAMESAVE["playerLocation"].ToString());
                    ConfigManager.SaveGame();
                    // Runs on the old standing node before the index changes. Links not taken
                    // become state 2, and this spreads to nodes that can no longer be reached.
                    LineNode_Unable(nodeListAll[idNodeStanding]);
                    idNodeStanding = nextNode.id;
                    Node standingNode = nodeListAll[idNodeStanding];
                    standingNode.objNode.imgCore.sprite = Resources.Load<Sprite>("Prefabs/GUI/Galaxy/Icon_Pass");
                    standingNode.objNode.basicObj.transform.parent.gameObject.SetActive(false);
                    standingNode.objNode.imgItemTrap.gameObject.SetActive(false);
                    // The new standing node's first outgoing link becomes the default selection.
                    if (nodeListAll[idNodeStanding].lineNode.Length > 0)
                    {
                        idNodeSelected = nodeListAll[idNodeStanding].lineNode[0].idEnd;
                    }
                    MoveNodeStanding();
                    OnEffectNextNode();

                }
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Shows or hides a node's details on selection. Item nodes toggle their basic panel. Enemy
    /// nodes toggle details and class, and toggle the basic panel only when the node already shows
    /// the passed icon. Empty nodes are left unchanged.
    /// </summary>
    public void ActiveNode(Node node, bool isActive)
    {
        if (node.objNode.itemId != NodeItem.NONE)
        {
            node.objNode.basicObj.transform.parent.gameObject.SetActive(isActive);

        }
        else if (!string.IsNullOrEmpty(node.objNode.heroId))
        {
            if (node.objNode.imgCore.sprite == Resources.Load<Sprite>("Prefabs/GUI/Galaxy/Icon_Pass"))
            {
                node.objNode.basicObj.transform.parent.gameObject.SetActive(isActive);
            }
            node.objNode.detailObj.gameObject.SetActive(isActive);
            node.objNode.imgClass.gameObject.SetActive(isActive);
        }
        else
        {

        }
    }
    /// <summary>
    /// Sets every outgoing link of standNode that is not in state 1 to state 2. If every link in an
    /// end node's lineNodeBehind is then in state 2, and that list is not empty, the same is done
    /// from that end node. Example: A links to B (state 1) and to C. If C's lineNodeBehind holds
    /// only A→C, C's own outgoing links are closed as well.
    /// </summary>
    public void LineNode_Unable(Node standNode)
    {
        for (int i = 0; i < standNode.lineNode.Length; i++)
        {
            if (standNode.lineNode[i].state != 1)
            {
                standNode.lineNode[i].SetState(2);
                int countLineNodeDefeated = 0;
                foreach (LineNode j in nodeListAll[standNode.lineNode[i].idEnd].lineNodeBehind)
                {
                    if (j.state == 2)//Line Node Node Standing to Node_i
                    {
                        countLineNodeDefeated++;
                    }
                }
                if (countLineNodeDefeated == nodeListAll[standNode.lineNode[i].idEnd].lineNodeBehind.Count && nodeListAll[standNode.lineNode[i].idEnd].lineNodeBehind.Count != 0)
                {
                    LineNode_Unable(nodeListAll[standNode.lineNode[i].idEnd]);
                }
            }
        }
    }
    /// <summary>
    /// start[j] and end[j] form one pair of node indices. Each pair sets the state of the matching
    /// link, so start [0] with end [3] changes only the link from node 0 to node 3. State 1 then
    /// closes the alternative links through LineNode_Unable.
    /// </summary>
    public void SetStateLinelNodes(int[] start, int[] end, int state)
    {
        for (int j = 0; j < start.Length; j++)
        {
            for (int i = 0; i < nodeListAll[start[j]].lineNode.Length; i++)
            {
                if (nodeListAll[start[j]].lineNode[i].idEnd == end[j])
                {
                    nodeListAll[start[j]].lineNode[i].SetState(state);
                }
            }
        }
        if (state == 1)
        {
            for (int j = 0; j < start.Length; j++)
            {
                LineNode_Unable(nodeListAll[start[j]]);
            }
        }
    }

    public void OutZoomMap()
    {
        Debug.Log("0");
    }
    /// <summary>
    /// Creates the buff object if it is missing. Zero amounts are skipped, so only non-zero buffs
    /// become keys.
    /// </summary>
    public void CheckBuff_Debuff(float buffAmount, string keyBuff)
    {
        if (!ConfigManager.DATA_GAMESAVE.ContainsKey("galaxyMatchBuff"))
        {
            ConfigManager.DATA_GAMESAVE["galaxyMatchBuff"] = JsonMapper.ToObject("{}");
        }
        if (buffAmount != 0)
        {
            ConfigManager.DATA_GAMESAVE["galaxyMatchBuff"][keyBuff] = buffAmount;
        }
    }
    public void OpenPopUpLeavePlanet()
    {
        PopUpLeavePlanet.instance.Open(null);
    }
    /// <summary>
    /// Stops the scroll view from panning during a pinch. Update turns it back on when a single
    /// touch starts.
    /// </summary>
    public void StartZoom()
    {
        scrollView.horizontal = false;
        scrollView.vertical = false;
    }

    public void StopZoom()
    {

    }

    protected override void Update()
    {
        base.Update();
        // A new single-finger press turns panning back on after a pinch.
        if (Input.GetMouseButtonDown(0) && Input.touchCount == 1)
        {
            scrollView.horizontal = true;
            scrollView.vertical = true;
        }

        // During a hold, once about a quarter second has passed, the value changes by the full
        // range times deltaTime each frame, so a full sweep takes about one second. Example: range
        // 1..3 at deltaTime 0.02 gives a threshold of 12.5 frames, then 0.04 per frame.
        if (isZoom)
        {
            countFrameZoom++;
            if (countFrameZoom > 1 / (Time.deltaTime * 4))
            {
                if (isZoomPlus)
                {
                    currentPZ.value += (currentPZ.maxValue - currentPZ.minValue) * Time.deltaTime;
                }
                else
                {
                    currentPZ.value -= (currentPZ.maxValue - currentPZ.minValue) * Time.deltaTime;
                }
                countFrameZoom++;
                currentPZ.value = Mathf.Clamp(currentPZ.value, currentPZ.minValue, currentPZ.maxValue);
                currentPZ.targetValue = currentPZ.value;
            }
        }
        // A release before the hold threshold counts as a tap and steps the value by one fifth of
        // the range, for example 0.4 for a range of 2. The counter is then reset.
        if (!isZoom && countFrameZoom != 0 && countFrameZoom < 1 / (Time.deltaTime * 4))
        {
            if (isZoomPlus)
            {
                currentPZ.value += (currentPZ.maxValue - currentPZ.minValue) / 5;
            }
            else
            {
                currentPZ.value -= (currentPZ.maxValue - currentPZ.minValue) / 5;
            }
            currentPZ.value = Mathf.Clamp(currentPZ.value, currentPZ.minValue, currentPZ.maxValue);
            currentPZ.targetValue = currentPZ.value;
            countFrameZoom = 0;
        }

        // The content is resized to the original size times the zoom value, for example 2000x1000
        // at 1.5 gives 3000x1500. normalizedPosition is restored so the view keeps its relative
        // spot. The map itself is scaled by the same value so it fills the content.
        if (oldZoomVal != currentPZ.value)
        {
            var oldPivot = scrollView.normalizedPosition;
            scrollView.content.sizeDelta = oriSRsize * currentPZ.value;
            scrollView.normalizedPosition = oldPivot;
            currentPZ.transform.localScale = Vector3.one * currentPZ.value;

            var val = (currentPZ.value - currentPZ.minValue) / (currentPZ.maxValue - currentPZ.minValue);

            zoomCore.sizeDelta = new Vector2(zoomCore.sizeDelta.x, 486f * val);
            zoomArrow.localPosition = new Vector3(zoomArrow.localPosition.x, val * 485f - 292f, 0);
        }

        oldZoomVal = currentPZ.value;
    }

    /// <summary>
    /// Starts a hold from a zeroed frame count.
    /// </summary>
    public void ZoomStartTrigger(bool isPlus)
    {
        countFrameZoom = 0;
        isZoomPlus = isPlus;
        isZoom = true;
    }
    /// <summary>
    /// Ends the hold but keeps the frame count, so the next Update can tell whether it was a tap.
    /// </summary>
    public void ZoomEndTrigger(bool isPlus)
    {
        isZoomPlus = isPlus;
        isZoom = false;
    }
}
