/*
 * Pause menu whose toggles mirror the static ConfigManager settings for visual effects and
 * frame-rate locking.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour {

    public Toggle tLightshaft;
    public Toggle tDistortion;
    public Toggle tLockfps;
    public Toggle tGrass;
    public Toggle tLeaf;

	void Start () {
	
	}
	
	void Update () {
	
	}

    /// <summary>
    /// Runs each time the menu is shown, so the toggles pick up any settings changed since the last
    /// opening.
    /// </summary>
    void OnEnable() {
        tLightshaft.isOn = ConfigManager.SETTING_Lightshaft;
        tDistortion.isOn = ConfigManager.SETTING_Distortion;
        tLockfps.isOn = ConfigManager.SETTING_Lockfps;
        tGrass.isOn = ConfigManager.SETTING_Grass;
        tLeaf.isOn = ConfigManager.SETTING_Leaf;
    }

}
