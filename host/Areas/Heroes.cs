using UnityEngine;
using UnityEngine.UI;

// The hero screens' scene data: the hero list and its card template, the upgrade screen's six
// stat rows, skill cards and emblem rows, the rank-up pop-ups, and the hero animation prefabs.
public static partial class Scenes
{
	const string HeroesPrefabs = "HostPrefabs/Heroes/";

	// The stat rows, in the order FormUpdate.LoadDataUpgrade fills them; the code reads a row's
	// stat back from its object name.
	static readonly string[] heroesStatRows = { "Health", "Mana", "Armor", "Resist", "Melee", "Spell" };

	static partial void HeroesRegister()
	{
		SceneBuilder.ArraySizes["FormHero.pointInfoCore"] = 6;
		SceneBuilder.ArraySizes["FormHero.infoSkill"] = 5;
		SceneBuilder.ArraySizes["FormUpdate.indexUpdate"] = 6;
		SceneBuilder.ArraySizes["FormUpdate.skillList"] = 5;
		SceneBuilder.ArraySizes["CardCube.unlockSkill"] = 2;
		SceneBuilder.ArraySizes["PopUpRankUp.listIndex"] = 6;
		SceneBuilder.ArraySizes["PopUpCongratulationRankUp.listIndex"] = 6;
		// A hero's animation is a spine graphic with its own material; a class intro is a plain object.
		EngineLoop.RegisterAsset("Prefabs/GUI2/HeroAnim/", path => {
			GameObject hero = Prefabs.Build(path.Substring(path.LastIndexOf('/') + 1), typeof(RectTransform));
			Spine.Unity.SkeletonGraphic spine = SceneBuilder.Make("Skeleton", hero.transform, typeof(RectTransform), typeof(Spine.Unity.SkeletonGraphic)).GetComponent<Spine.Unity.SkeletonGraphic>();
			spine.material = new Material(Shader.Find("Spine/SkeletonGraphic"));
			return hero;
		});
		EngineLoop.RegisterAsset("Prefabs/GUI2/ClassIntroAnim/", path => Prefabs.Build(path.Substring(path.LastIndexOf('/') + 1), typeof(RectTransform)));
		// Templates the scene's factories copy: a hero card (a toggle) and an emblem row.
		EngineLoop.RegisterAsset(HeroesPrefabs + "CardHero", path => Prefabs.Build("CardHero", typeof(RectTransform), typeof(Image), typeof(Toggle), typeof(CardHero)));
		EngineLoop.RegisterAsset(HeroesPrefabs + "EmblemBase", path => Prefabs.Build("EmblemBase", typeof(RectTransform), typeof(EmblemBase)));
	}

	static partial void HeroesScene(GameObject root)
	{
		FormHero hero = root.GetComponentsInChildren<FormHero>(true)[0];
		FormUpdate update = root.GetComponentsInChildren<FormUpdate>(true)[0];

		hero.factoryHero.componentBase = Resources.Load<GameObject>(HeroesPrefabs + "CardHero");
		hero.factoryHero.gameObject.AddComponent<ToggleGroup>();
		update.factoryEmblem.componentBase = Resources.Load<GameObject>(HeroesPrefabs + "EmblemBase");
		// The equipped emblem's row is set at run time; the scene holds none.
		UnityEngine.Object.Destroy(update.emblemHeroUsing.gameObject);
		update.emblemHeroUsing = null;

		// The upgrade screen's pop-ups are the menu's own.
		update.popUpUpgradeIndex = HeroesOwn(root, update.popUpUpgradeIndex);
		update.popUpRankUp = HeroesOwn(root, update.popUpRankUp);
		PopUpSkipUpgrade skip = HeroesOwn(root, update.popUpSkipUpgrade);
		update.popUpSkipUpgrade = skip;
		// The rank-up congratulation plays its "Show" animation.
		PopUpCongratulationRankUp congrats = root.GetComponentsInChildren<PopUpCongratulationRankUp>(true)[0];
		congrats.animShow.runtimeAnimatorController = new RuntimeAnimatorController {
			animationClips = new[] { new AnimationClip { name = "Show", length = 1f } }
		};
		for (int i = 0; i < update.indexUpdate.Length; i++) {
			IndexUpdate row = update.indexUpdate[i];
			HeroesOwn(root, row.popUpSkipUpgrade);
			row.popUpSkipUpgrade = skip;
			row.name = heroesStatRows[i];
			row.idIndexUpdate = i;
			row.textRankUpdate.gameObject.AddComponent<Outline>();
		}
		update.popUpUpgradeIndex.textRank.gameObject.AddComponent<Outline>();
		// The rank-up button opens its pop-up, as the inspector wires it.
		update.btnRankUp.onClick.AddListener(update.OpenPopUpRankUp);
		// The skills button's icon (its first child) and each skill card's image, which the
		// skill tutorial focuses.
		new GameObject("Icon", typeof(RectTransform), typeof(Image)).transform.SetParent(update.buttonSkills_L.transform, false);
		foreach (CardCube skill in update.skillList) {
			skill.gameObject.AddComponent<Image>();
		}
	}

	// The menu's pop-up of the type (a child of the root container), in place of the blank one
	// the wiring pass made.
	static T HeroesOwn<T>(GameObject root, T blank) where T : PopUpBase2
	{
		T own = null;
		foreach (Transform t in root.GetComponent<GUIManager2>().rootContainer.transform) {
			own = own ?? t.GetComponent<T>();
		}
		if (blank != own) {
			UnityEngine.Object.Destroy(blank.gameObject);
		}
		return own;
	}
}
