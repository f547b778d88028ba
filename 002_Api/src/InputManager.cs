using UnityEngine;

/// <summary>
/// Reads the keys the game handles and hands each press to the live BaseGameObjects' ProcessKey
/// until one takes it. Forms are left out: GUIManager2 passes keys on to its pop-ups and forms.
/// While isKeysEnabled is false (input blocked), keys and clicks are ignored.
/// </summary>
public class InputManager : MonoBehaviour
{
	public static bool isKeysEnabled = true;

	static readonly KeyCode[] handledKeys = { KeyCode.Escape, KeyCode.F2, KeyCode.F3 };

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		if (!isKeysEnabled) return;
		for (int i = 0; i < handledKeys.Length; i++) {
			if (Input.GetKeyDown(handledKeys[i])) {
				DispatchKey(handledKeys[i]);
			}
		}
	}

	public static bool DispatchKey(KeyCode key)
	{
		BaseGameObject[] objs = FindObjectsOfType<BaseGameObject>();
		for (int i = 0; i < objs.Length; i++) {
			if (objs[i] is FormBase2 || !objs[i].enabled || !objs[i].gameObject.activeInHierarchy) continue;
			if (objs[i].ProcessKey(key)) {
				return true;
			}
		}
		return false;
	}

	public static bool GetMouseButtonDown(int button)
	{
		return isKeysEnabled && Input.GetMouseButtonDown(button);
	}

	public static bool GetMouseButtonUp(int button)
	{
		return isKeysEnabled && Input.GetMouseButtonUp(button);
	}
}
