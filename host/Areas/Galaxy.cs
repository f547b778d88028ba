using System;
using UnityEngine;
using UnityEngine.UI;

// The galaxy's scene data: the star and planet screen, the landing screen and its map container,
// the land-confirm pop-up, the pre-fight screen, and the planet map prefabs.
public static partial class Scenes
{
	static partial void GalaxyRegister()
	{
		SceneBuilder.ArraySizes["FormFight.locks"] = 3;
		SceneBuilder.ArraySizes["FormGalaxys.starObj"] = 3;
		SceneBuilder.ArraySizes["FormGalaxys.planetObj"] = 4;
		SceneBuilder.ArraySizes["FormLanding.heroMyTeam"] = 5;
		SceneBuilder.ArraySizes["PopUpQuestionLand.heroMyTeam"] = 5;
		SceneBuilder.ArraySizes["PopUpQuestionLand.textEnemyClass"] = 6;
		SceneBuilder.ArraySizes["PopUpQuestionLand.imageEnemyClass"] = 6;
		SceneBuilder.ArraySizes["FormVSGalaxy.heroMyTeam"] = 5;
		// A planet or star boss fight plays boss music.
		SceneBuilder.ArraySizes["GameManager.bgms_boss"] = 1;
		EngineLoop.RegisterAsset("Prefabs/GUI/Galaxy/MapTest/", PlanetMapPrefab);
		EngineLoop.RegisterAsset(GalaxyCard, path => {
			CardHero card = Prefabs.Build("CardHero", typeof(RectTransform), typeof(Image), typeof(Toggle), typeof(CardHero)).GetComponent<CardHero>();
			card.lockObject.SetActive(false);
			card.activeObj.SetActive(false);
			return card.gameObject;
		});
		// The line a map node draws to each next node: a LineNode whose first child is the
		// stretched line image.
		EngineLoop.RegisterAsset(GalaxyLine, path => {
			GameObject line = Part("LineNode", null, typeof(RectTransform), typeof(LineNode));
			line.GetComponent<LineNode>().image = Part("Image", line.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
			return line;
		});
	}

	static partial void GalaxyScene(GameObject root)
	{
		var galaxys = root.GetComponentsInChildren<FormGalaxys>(true)[0];
		var fight = root.GetComponentsInChildren<FormFight>(true)[0];
		var landing = root.GetComponentsInChildren<FormLanding>(true)[0];
		var vsGalaxy = root.GetComponentsInChildren<FormVSGalaxy>(true)[0];
		var land = root.GetComponentsInChildren<PopUpQuestionLand>(true)[0];

		// Star and planet screen: two tabs (stars, planets); names sized by their labels.
		galaxys.backForm = fight;
		galaxys.tabObject = new[] { new GameObject("TabStars"), new GameObject("TabPlanets") };
		foreach (GameObject tab in galaxys.tabObject) {
			tab.transform.SetParent(galaxys.transform, false);
		}
		foreach (Star star in galaxys.starObj) {
			SizedLabel(star.txtNameStar);
		}
		for (int i = 0; i < galaxys.planetObj.Length; i++) {
			galaxys.planetObj[i].id = i;
			SizedLabel(galaxys.planetObj[i].txtNamePlanet);
		}
		galaxys.effectLandingPlanet.AddComponent<AttachTransform>();
		galaxys.twnScale_EffectSelectedStar = Tween<TweenScale>(galaxys.effectSelectedStar);
		galaxys.twnAlpha_EffectSelectedStar = Tween<TweenAlpha>(galaxys.effectSelectedStar);
		galaxys.twnScale_EffectSelectedPlanet = Tween<TweenScale>(galaxys.effectSelectedPlanet);
		galaxys.twnAlpha_EffectSelectedPlanet = Tween<TweenAlpha>(galaxys.effectSelectedPlanet);

		// Landing screen: the map sits in PlanetSide/Scroll View/Viewport/Content/Map; the
		// standing and selected markers tween themselves.
		landing.backForm = galaxys;
		Transform side = Part("PlanetSide", landing.transform, typeof(RectTransform)).transform;
		ScrollRect scroll = Part("Scroll View", side, typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
		Transform viewport = Part("Viewport", scroll.transform, typeof(RectTransform)).transform;
		landing.content = Part("Content", viewport, typeof(RectTransform)).GetComponent<RectTransform>();
		landing.mapFatherObj = Part("Map", landing.content, typeof(RectTransform));
		scroll.content = landing.content;
		landing.scrollView = scroll;
		landing.twnPos_EffectStanding = Tween<TweenPosition>(landing.effectStanding);
		landing.twnScale_EffectSelected = Tween<TweenScale>(landing.effectSelected);
		landing.twnAlpha_EffectSelected = Tween<TweenAlpha>(landing.effectSelected);

		// Land-confirm pop-up: hero cards made from a card template (a prefab, so its copies
		// show); the edit and done buttons fade, the panels slide.
		land.factoryCard.componentBase = Resources.Load<GameObject>(GalaxyCard);
		land.cardNone.idCard = -1;
		Tween<TweenAlpha>(land.buttonEditTeam.gameObject);
		Tween<TweenAlpha>(land.buttonDone.gameObject);
		Tween<TweenPosition>(land.mainPopup.gameObject);
		Tween<TweenPosition>(land.objEditTeam_Done.gameObject);

		// Pre-fight screen: heal potions, revive potions, then boosters.
		vsGalaxy.backForm = landing;
		vsGalaxy.itemGeneral = new[] { PotionGroup(vsGalaxy, "Heal", "heal_1", "heal_2"), PotionGroup(vsGalaxy, "Revive", "revive_1"), PotionGroup(vsGalaxy, "Booster", "dmg_1", "tf_1", "def_1") };
	}

	// A GameObject with the components under the parent. Unlike SceneBuilder.Make it does not
	// become the scene's instance of its types, so later wiring never points at these parts.
	static GameObject Part(string name, Transform parent, params Type[] components)
	{
		var go = new GameObject(name);
		if (parent != null) {
			go.transform.SetParent(parent, false);
		}
		foreach (Type t in components) {
			go.AddComponent(t);
		}
		return go;
	}

	static T Tween<T>(GameObject go) where T : UITweener
	{
		T t = go.AddComponent<T>();
		t.enabled = false;
		return t;
	}

	// A label whose parent is sized to it.
	static void SizedLabel(Text label)
	{
		label.transform.parent.gameObject.AddComponent<RectTransform>();
		label.gameObject.AddComponent<ContentSizeFitterHelper>();
	}

	static ListItemChild PotionGroup(FormVSGalaxy form, string name, params string[] itemIds)
	{
		GameObject go = Part(name, form.transform, typeof(RectTransform), typeof(Image), typeof(Toggle), typeof(ListItemChild));
		var group = go.GetComponent<ListItemChild>();
		group.toggle = go.GetComponent<Toggle>();
		group.tableListItem = Part("List", go.transform, typeof(RectTransform));
		group.itemChild = new ItemConsumable[itemIds.Length];
		for (int i = 0; i < itemIds.Length; i++) {
			GameObject item = Part(itemIds[i], group.tableListItem.transform, typeof(RectTransform), typeof(Image), typeof(Button), typeof(ItemConsumable));
			group.itemChild[i] = item.GetComponent<ItemConsumable>();
			group.itemChild[i].idConsumable = i;
			group.itemChild[i].nameKey = itemIds[i];
			group.itemChild[i].itemFather = group;
		}
		SceneBuilder.Wire(go);
		return group;
	}

	const string GalaxyLine = "HostPrefabs/Galaxy/LineNode";
	const string GalaxyCard = "HostPrefabs/Galaxy/CardHero";

	// A planet map "<system>_<planet>": its background, the landing zone, then two branches to the boss, one
	// through an enemy, one through an item and a mystery (buff) node.
	//   Landing Zone → Enemy → Boss
	//   Landing Zone → Item → Mystery → Boss
	static UnityEngine.Object PlanetMapPrefab(string path)
	{
		string mapId = path.Substring(path.LastIndexOf('/') + 1);
		string[] ids = mapId.Split('_');
		LitJson.JsonData planet = ConfigManager.CONFIG_GALAXY[int.Parse(ids[0])]["planets"][int.Parse(ids[1])];

		GameObject map = Part(mapId, null, typeof(RectTransform), typeof(PlanetMap), typeof(PitchZoom));
		map.GetComponent<RectTransform>().sizeDelta = new Vector2(1600, 900);
		PitchZoom zoom = map.GetComponent<PitchZoom>();
		zoom.minValue = 0.6f;
		zoom.maxValue = 1.4f;
		Part("BG", map.transform, typeof(RectTransform), typeof(Image));
		Transform nodeParent = Part("NodeParent", map.transform, typeof(RectTransform)).transform;
		Transform lineParent = Part("LineParent", map.transform, typeof(RectTransform)).transform;

		GalaxyEnemyNode landing = MapNode(nodeParent, "Landing Zone", new Vector2(-600, 0));
		GalaxyEnemyNode enemy = MapNode(nodeParent, "Enemy", new Vector2(-100, 200));
		enemy.heroId = ConfigManager.baseHeroIds[0];
		GalaxyEnemyNode item = MapNode(nodeParent, "Item", new Vector2(-200, -200));
		item.itemId = NodeItem.gold;
		item.itemQuantity = 150;
		GalaxyEnemyNode mystery = MapNode(nodeParent, "Mystery", new Vector2(200, -200));
		GalaxyEnemyNode boss = MapNode(nodeParent, "Boss", new Vector2(600, 0));
		boss.heroId = planet["boss"].ToString();
		boss.isBoss = true;
		boss.level = 2;

		GalaxyEnemyNode[] nodes = { landing, enemy, item, mystery, boss };
		for (int i = 0; i < nodes.Length; i++) {
			nodes[i].nodeGID = mapId + "_" + i;
			nodes[i].GetComponent<Node>().id = i;
			nodes[i].GetComponent<Node>().objNode = nodes[i];
			nodes[i].GetComponent<Node>().linePrefab = Resources.Load<GameObject>(GalaxyLine);
			nodes[i].GetComponent<Node>().lineParent = lineParent.gameObject;
		}
		Link(lineParent, landing, enemy, item);
		Link(lineParent, enemy, boss);
		Link(lineParent, item, mystery);
		Link(lineParent, mystery, boss);
		Link(lineParent, boss);

		SceneBuilder.Wire(map);
		map.GetComponent<PlanetMap>().effectNextNode.componentBase.SetActive(false);
		return map;
	}

	// A node: its button, its icon, and its detail (name, power, avatar, class, stars) in a panel
	// that the landing screen shows or hides.
	static GalaxyEnemyNode MapNode(Transform parent, string name, Vector2 position)
	{
		GameObject go = Part(name, parent, typeof(RectTransform), typeof(Image), typeof(Button), typeof(Node), typeof(GalaxyEnemyNode));
		go.GetComponent<RectTransform>().anchoredPosition = position;
		var node = go.GetComponent<GalaxyEnemyNode>();
		node.imgCore = go.GetComponent<Image>();
		GameObject info = Part("Info", go.transform, typeof(RectTransform));
		node.basicObj = Part("Basic", info.transform, typeof(RectTransform));
		node.textName = Part("Name", node.basicObj.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
		node.textPower = Part("Power", node.basicObj.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
		node.imgAvatar = Part("Avatar", node.basicObj.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
		node.detailObj = Part("Detail", info.transform, typeof(RectTransform));
		node.imgClass = Part("Class", info.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
		node.starList = Part("Stars", node.detailObj.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
		node.textNameBoss2 = Part("BossName", node.detailObj.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
		node.imgItemTrap = Part("ItemTrap", go.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
		GameObject reward = Part("Reward", go.transform, typeof(RectTransform));
		node.twnAlpha_reward = Tween<TweenAlpha>(reward);
		node.twnPos_reward = Tween<TweenPosition>(reward);
		return node;
	}

	// The lines out of a node, each registered on its end node as one coming in.
	static void Link(Transform lineParent, GalaxyEnemyNode from, params GalaxyEnemyNode[] to)
	{
		Node start = from.GetComponent<Node>();
		from.nextNodes = to;
		start.lineNode = new LineNode[to.Length];
		for (int i = 0; i < to.Length; i++) {
			Node end = to[i].GetComponent<Node>();
			GameObject go = Part(from.name + "-" + to[i].name, lineParent, typeof(RectTransform), typeof(LineNode));
			LineNode line = go.GetComponent<LineNode>();
			line.image = Part("Image", go.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
			line.idStart = start.id;
			line.idEnd = end.id;
			start.lineNode[i] = line;
			if (end.lineNodeBehind == null) {
				end.lineNodeBehind = new System.Collections.Generic.List<LineNode>();
			}
			end.lineNodeBehind.Add(line);
		}
	}
}
