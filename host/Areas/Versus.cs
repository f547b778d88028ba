using System;
using UnityEngine;
using UnityEngine.UI;

// The versus mode's scene data: the hero carousel (a snapping scroll view whose cards are made
// from a card prefab) and the pre-match screen.
public static partial class Scenes
{
	const string VersusCardPath = "Host/Versus/HeroVersusCard";

	static partial void VersusRegister()
	{
		EngineLoop.RegisterAsset(VersusCardPath, path => VersusCard());
	}

	static partial void VersusScene(GameObject root)
	{
		var versus = root.GetComponentsInChildren<FormVersus2>(true)[0];
		var vs = root.GetComponentsInChildren<FormVSVersus>(true)[0];
		versus.backForm = root.GetComponentsInChildren<FormFight>(true)[0];
		vs.backForm = versus;

		// The carousel: the cards are made under the scroll view's content, which the snapping
		// script pages through.
		GameObject snap = versus.scrollSnapRect.gameObject;
		snap.AddComponent<RectTransform>().sizeDelta = new Vector2(1280, 500);
		ScrollRect scroll = snap.AddComponent<ScrollRect>();
		scroll.vertical = false;
		versus.listCardHero.gameObject.AddComponent<RectTransform>();
		versus.listCardHero.transform.SetParent(snap.transform, false);
		scroll.content = versus.listCardHero.GetComponent<RectTransform>();
		versus.content = versus.listCardHero.gameObject;
		UnityEngine.Object.DestroyImmediate(versus.listCardHero.componentBase);
		versus.listCardHero.componentBase = Resources.Load<GameObject>(VersusCardPath);
		versus.btnRefresh.gameObject.SetActive(false);
	}

	// Scene 0's ranking manager: the database (the test one, as isTest is on), the five tiered
	// boards and the global one under PVP_RANKING_DB, and a new player's profile.
	static partial void VersusBuffer(GameObject firebase)
	{
		FirebaseDB db = firebase.GetComponent<FirebaseDB>();
		db.databaseURL = "https://versus-ranking.example.invalid";
		db.databaseTestURL = "https://versus-ranking-test.example.invalid";
		db.PVP_RANKING_DB = "PVP_RANKING_DB";
		db.PVP_GLOBAL_RANKING_DB = "PVP_GLOBAL_RANKING_DB";
		db.PVP_RANKING_1 = "PVP_RANKING_1";
		db.PVP_RANKING_2 = "PVP_RANKING_2";
		db.PVP_RANKING_3 = "PVP_RANKING_3";
		db.PVP_RANKING_4 = "PVP_RANKING_4";
		db.PVP_RANKING_5 = "PVP_RANKING_5";
		PlayerProfile profile = firebase.GetComponent<ProfileManager>().myProfile;
		profile.m_rank_icon_id = "0";
		profile.m_pvp_name = "Player";
		profile.m_win_rate_string = "0%";
	}

	// A carousel card: the hero's art, name, class, power, emblem and level stars, its lock and
	// open states, the focus highlight and shade, and the cooldown text.
	static GameObject VersusCard()
	{
		GameObject card = Prefabs.Build("HeroVersusCard", typeof(RectTransform), typeof(Image), typeof(Button), typeof(HeroVersusScroll));
		card.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 420);
		HeroVersusScroll hero = card.GetComponent<HeroVersusScroll>();
		hero.button = card.GetComponent<Button>();
		hero.lockObject.SetActive(false);
		return card;
	}
}
