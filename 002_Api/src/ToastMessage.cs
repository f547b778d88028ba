using UnityEngine;

/// <summary>
/// Short on-screen message. There is no native toast on this platform, so the message goes to the
/// log and is kept for its duration in message.
/// </summary>
public class ToastMessage : MonoBehaviour
{
	static ToastMessage _instance;
	public static ToastMessage instance
	{
		get
		{
			if (_instance == null) {
				_instance = FindObjectOfType<ToastMessage>();
			}
			if (_instance == null) {
				GameObject go = new GameObject("ToastMessage");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<ToastMessage>();
			}
			return _instance;
		}
	}

	public float showDuration = 2f;
	public string message;

	float timeLeft;

	public void showToastOnUiThread(string toastString)
	{
		message = toastString;
		timeLeft = showDuration;
		Debug.Log("[Toast] " + toastString);
	}

	void Update()
	{
		if (timeLeft > 0f) {
			timeLeft -= RealTime.deltaTime;
			if (timeLeft <= 0f) {
				message = null;
			}
		}
	}
}
