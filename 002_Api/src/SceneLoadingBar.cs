/*
 * A persistent loading overlay driven by the static Show. Showing activates it at full alpha and,
 * if it was not already shown, picks a new tip and resets the load timer. Hiding waits until the
 * overlay has been up for the minimum load time, and Update retries the hide each frame. Then the
 * alpha tween fades it out, and OnFinishFadeOut deactivates it once alpha reaches 0.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;

public class SceneLoadingBar : MonoBehaviour
{
	public GameObject testBuild;
	public TweenScale twnScale_logo;
	public TextIcon txtTip;
	public TweenAlpha twnAlpha_tip;
	public CanvasGroup cg;
	public TweenAlpha twnAlpha;

	float currentLoadTime = -1;
	int lastTipIndex = -1;

	public static SceneLoadingBar instance;
	bool isQueuedHide = false;
	static float curMinLoadTime;

	public static bool isShown = false;

	void Update()
	{
		currentLoadTime += Time.deltaTime;

		if (curMinLoadTime > 0) {
			// Grows the logo until it is 5% larger at the end of the minimum time. For example,
			// with a 2 s minimum, after 1 s the scale is 1.025.
			twnScale_logo.transform.localScale = Vector3.one * (1+ (0.05f * currentLoadTime / curMinLoadTime));
		}
			
		if (isQueuedHide) {
			Show (false, curMinLoadTime);
		}
	}

	void Awake()
	{
		DontDestroyOnLoad (this.gameObject);
		instance = this;
	}

	public void OnFinishFadeOut()
	{
		if (cg.alpha <= 0) {
			this.gameObject.SetActive (false);
		}
	}

	public static void Show(bool _isShown, float minLoadTime = -1)
	{
		if (instance == null) {
			return;
		}

		if (_isShown) {
			instance.gameObject.SetActive (true);
			instance.twnAlpha.enabled = false;
			instance.cg.alpha = 1;
			if (!isShown) { // not show from previous scene 
				instance.ShowTip ();
				instance.twnScale_logo.transform.localScale = Vector3.one;
			}
			isShown = _isShown;
			instance.isQueuedHide = false;
		} else {
			if (minLoadTime < 0) {
				minLoadTime = ConfigManager.minLoadTime;
			}
			curMinLoadTime = minLoadTime;
			if (instance.currentLoadTime < minLoadTime) {
				instance.isQueuedHide = true;
				return;
			} else {
				instance.twnAlpha.PlayFromStart ();
				isShown = _isShown;
				instance.isQueuedHide = false;
			}
		
		}

	}

	JsonData tipsContent;
	List<string> tips;
	void ShowTip()
	{
		if (tipsContent == null) {
			tipsContent = ConfigManager.CONFIG_Tips ["content"];
		}

		// Tips are drawn without repeats until the list is empty, and then the list is refilled
		// from the config.
		if (tips == null || tips.Count == 0) {
			tips = new List<string> ();
			for (int i = 0; i < tipsContent.Count; i++) {
				tips.Add (tipsContent [i].ToString ());
			}
		}

		int randomIndex = Random.Range (0, tips.Count);

		string selectedTip = tips [randomIndex];
		tips.RemoveAt (randomIndex);

		txtTip.text = "[TIP] " + selectedTip;

		twnAlpha_tip.PlayFromStart ();
		currentLoadTime = 0;
	}
}
