using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The match's menus: pause menu, yes/no pop-up, input blocker, control-gap slider, the way back
/// to the main menu.
/// </summary>
public class IngameGUIManager : MonoBehaviour
{
	public static IngameGUIManager instance;

	public PauseMenu pauseMenu;
	public PopUpMisc popUpMisc;
	public Slider sliderAnalogRightGap;
	public GameObject btnNextWatch;
	public GameObject btnMainMenu;
	public GameObject inputBlocker;
	public bool isQuitting;

	private float currentBlockTime = -1f;

	void Awake()
	{
		instance = this;
	}

	public void ShowPauseMenu(bool isShown)
	{
		pauseMenu.gameObject.SetActive(isShown);
	}

	/// <summary>
	/// Pause menu's main-menu button: asks before leaving the match.
	/// </summary>
	public void OnClickMainMenu()
	{
		popUpMisc.ShowPopUp("QUIT", "Leave this match and go back to the main menu?", yes => {
			if (yes) {
				Quit();
			}
		});
	}

	public void Quit()
	{
		if (isQuitting) {
			return;
		}
		isQuitting = true;
		Time.timeScale = 1f;
		SceneLoadingBar.Show(true);
		SceneManager.LoadScene(BufferManager.MENU_SCENE);
	}

	public void OnSliderAnalogRightGapChanged(float value)
	{
		GameManager.instance.charCtrl.actrlRightV2.buttonGap = value;
		ConfigManager.DATA_GAMESAVE["controlGap"] = value;
		ConfigManager.SaveGame();
	}

	/// <summary>
	/// Swallows every touch for the given real-time seconds.
	/// </summary>
	public void BlockInputFor(float seconds)
	{
		inputBlocker.SetActive(true);
		currentBlockTime = seconds;
	}

	void Update()
	{
		if (currentBlockTime > 0f) {
			currentBlockTime -= RealTime.deltaTime;
		} else if (currentBlockTime > -1f) {
			currentBlockTime = -1f;
			inputBlocker.SetActive(false);
		}
	}
}
