/*
 * Menu for the fight screen. On enable it reports tutorial steps and shows the versus lock while
 * the save marks PYRO as not unlocked. OpenFormGalaxy goes to the landing screen when a current
 * planet is saved; otherwise it opens the galaxy map, may step to the next galaxy, and starts a
 * landing on TERRA's last configured planet if TERRA II has no boss kills. Versus shows a warning
 * instead while locked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LitJson;

public class FormFight : FormBase2
{
	public GameObject[] locks;
	public static bool isSurvival;

	#region instance
	private static FormFight _instance;
	public static FormFight instance
	{
		get
		{
			if (FormFight._instance == null)
			{
				FormFight._instance = EvneLin.Utils.FindSceneObjectsOfTypeAll<FormFight>()[0];
			}
			return FormFight._instance;
		}
	}
	#endregion

	public void OpenFormGalaxy()
	{
		if (ConfigManager.DATA_GAMESAVE["currentPlanet"].ToString() != string.Empty)
		{
			ChangeForm(FormLanding.instance);
			return;
		}
		ChangeForm(FormGalaxys.instance);
		if (!ConfigManager.DATA_GAMESAVE["galaxy"]["TERRA"]["finalBossKilled"].ToBool())
		{
			FormGalaxys.instance.buttonNext();
		}
		if (ConfigManager.DATA_GAMESAVE["galaxy"]["TERRA"]["planets"]["TERRA II"]["bossKills"].ToInt() == 0)
		{
			// This is the last index of TERRA's planet config: 4 planets give index 3.
			int _indexPlanet = ConfigManager.CONFIG_GALAXY["TERRA"]["planets"].Count - 1;
			FormGalaxys.instance.ClickToPlanet(FormGalaxys.instance.planetObj[_indexPlanet]);
			FormGalaxys.instance.ClickToPlanet(FormGalaxys.instance.planetObj[_indexPlanet]);
			PopUpQuestionLand.instance.LandingPlanet();
		}
	}

	public void OpenFormVersus()
	{
		// locks[2] is the versus lock, which OnEnable sets from PYRO's isUnlocked flag.
		if (locks[2].activeSelf)
		{
			PopUpWarning.instance.Show("LOCKED", "Defeat first Star Boss to unlock this mode.");
			return;
		}
		ChangeForm(FormVersus2.instance);
	}

	private void OnEnable()
	{
		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenFightScreen);
		TutorialManagerGUI.OnFinishAction(TutorialActionGUI.OpenFightScreen_Boss);
		TutorialManagerGUI.OnFinishAction (TutorialActionGUI.OpenFightScreen_2ndSystem);
		// check lock
		locks[2].SetActive(!ConfigManager.DATA_GAMESAVE["galaxy"]["PYRO"]["isUnlocked"].ToBool());
	}

	public void OpenFormArena()
	{
		PopUpWarning.instance.Show("COMING SOON", "This feature will be available in a future update.");
	}
}
