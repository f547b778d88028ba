using UnityEngine;

/// <summary>
/// Plays the AudioSource on its object each time the object is enabled, after delay seconds.
/// With useFadeOut the sound fades to silence over fadeMult seconds, so stronger attacks sound
/// longer.
/// </summary>
public class AutoAudio : MonoBehaviour
{
	public float delay;
	public bool useFadeOut;
	public float fadeMult = 1f;

	AudioSource src;
	float oriVolume;
	float elapsed;
	bool played;

	void OnEnable()
	{
		if (src == null) {
			src = gameObject.GetOrAddComponent<AudioSource>();
			oriVolume = src.volume;
		}
		src.volume = oriVolume;
		elapsed = 0f;
		played = false;
	}

	void Update()
	{
		if (!played) {
			elapsed += Time.deltaTime;
			if (elapsed >= delay) {
				played = true;
				src.Play();
			}
			return;
		}
		if (useFadeOut && src.volume > 0f) {
			src.volume = Mathf.Max(0f, src.volume - oriVolume * Time.deltaTime / fadeMult);
		}
	}

	void OnDisable()
	{
		src.Stop();
	}
}
