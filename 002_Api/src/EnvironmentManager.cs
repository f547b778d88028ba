using UnityEngine;

/// <summary>
/// The root of a loaded map. It registers itself as the instance, applies the graphics settings
/// to its layers, and while enabled scrolls the background and foreground against the camera
/// for depth (parallax 0 stays with the world, 1 stays with the camera).
/// </summary>
public class EnvironmentManager : MonoBehaviour
{
	public static EnvironmentManager instance;

	public PlanetType planetType;
	public bool isUnderWater;
	public Transform backgroundContainer;
	public Transform foregroundContainer;
	public Transform grassContainer;
	public ParticleSystem effectLeaf;
	public GameObject[] staticLightShafts;
	public Wall wallLeft;
	public Wall wallRight;
	public float backgroundParallax = 0.5f;
	public float foregroundParallax = -0.3f;

	private Vector3 oriBackgroundPos;
	private Vector3 oriForegroundPos;

	void Awake()
	{
		instance = this;
		oriBackgroundPos = backgroundContainer.localPosition;
		oriForegroundPos = foregroundContainer.localPosition;
		grassContainer.gameObject.SetActive(ConfigManager.SETTING_Grass);
		effectLeaf.gameObject.SetActive(ConfigManager.SETTING_Leaf);
		for (int i = 0; i < staticLightShafts.Length; i++) {
			staticLightShafts[i].SetActive(!ConfigManager.SETTING_Lightshaft);
		}
	}

	void LateUpdate()
	{
		float camX = CameraFollow.instance.transform.position.x;
		backgroundContainer.localPosition = oriBackgroundPos + Vector3.right * camX * backgroundParallax;
		foregroundContainer.localPosition = oriForegroundPos + Vector3.right * camX * foregroundParallax;
	}

	void OnDestroy()
	{
		if (instance == this) {
			instance = null;
		}
	}
}
