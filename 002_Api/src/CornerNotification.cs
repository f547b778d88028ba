using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A notice in the screen corner (e.g. an unlocked achievement): a title and a description shown
/// for a number of seconds, then hidden. It lives across scenes.
/// </summary>
public class CornerNotification : MonoBehaviour
{
	public static CornerNotification instance;

	public GameObject panel;
	public Text txtTitle;
	public Text txtDesc;
	public AudioClip acShow;

	float timeLeft;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		instance = this;
		panel.SetActive(false);
	}

	public void Show(bool playSound, string title, string desc, float duration)
	{
		txtTitle.text = title;
		txtDesc.text = desc;
		panel.SetActive(true);
		timeLeft = duration;
		if (playSound) {
			AudioManager.instance.Play(acShow);
		}
	}

	void Update()
	{
		if (timeLeft > 0f) {
			timeLeft -= RealTime.deltaTime;
			if (timeLeft <= 0f) {
				panel.SetActive(false);
			}
		}
	}
}
