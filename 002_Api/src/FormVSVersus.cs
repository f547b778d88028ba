/*
 * Shows the hero animation and name for idHero when the form is enabled, with idHero set by
 * FormVersus2 before the form switch. It then starts a Versus game on a map picked at random from
 * ConfigManager.baseMapIds.
 */
using System;
using System.Security.Cryptography;
using Firebase.Auth;
using EvneLin;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

#pragma warning disable 0618

public class FormVSVersus : FormBase2 {
	public Hero2DAnim h2aPlayer;

	public string idHero;

	public Text nameHero;

	private static FormVSVersus _instance;
	public static FormVSVersus instance {
		get {
			if (_instance == null) {
				_instance = Utils.FindSceneObjectsOfTypeAll<FormVSVersus>()[0];
			}
			return _instance;
		}
	}

	void OnEnable() {
        h2aPlayer.Show(idHero, true);

		nameHero.text = ConfigManager.CONFIG_CHARACTERS[idHero]["name"].ToString();
	}

	public void OnClickStartGame() {
		// Integer Random.Range excludes its upper bound, so the map index runs from 0 to Length -
		// 1.
		GUIManager2.instance.StartGame(GameType.Versus, ConfigManager.baseMapIds[UnityEngine.Random.Range(0, ConfigManager.baseMapIds.Length)]);
	}
}
