using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;

/// <summary>
/// Plays one-shot sounds on their own AudioSource (removed when the clip ends) and the UI click
/// sounds; the mixer groups carry the music, sound and voice volumes.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public static AudioManager instance;

	public AudioMixerGroup mixerGroupBGM;
	public AudioMixerGroup mixerGroupSFX;
	public AudioMixerGroup mixerGroupSFX_Voice;

	public AudioClip acButtonClick;
	public AudioClip acButtonDown;
	public AudioClip acGoldBought;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		instance = this;
	}

	/// <summary>
	/// Plays clip once on a new AudioSource, placed at position in 3D when is3D, after delay seconds.
	/// It goes to mixerGroup, or to the sound group when none is given.
	/// </summary>
	public AudioSource Play(AudioClip clip, bool is3D = false, Vector3 position = default(Vector3), float volume = 1f, float delay = 0f, AudioMixerGroup mixerGroup = null, int priority = 128)
	{
		GameObject go = new GameObject("Audio " + clip.name);
		go.transform.SetParent(transform);
		go.transform.position = position;
		AudioSource src = go.AddComponent<AudioSource>();
		src.clip = clip;
		src.volume = volume;
		src.spatialBlend = is3D ? 1f : 0f;
		src.priority = priority;
		src.outputAudioMixerGroup = mixerGroup != null ? mixerGroup : mixerGroupSFX;
		StartCoroutine(PlayAndRelease(src, delay));
		return src;
	}

	IEnumerator PlayAndRelease(AudioSource src, float delay)
	{
		if (delay > 0f) {
			yield return new WaitForSeconds(delay);
		}
		src.Play();
		yield return new WaitForSecondsRealtime(src.clip.length);
		Destroy(src.gameObject);
	}

	/// <summary>
	/// Lowers the source's volume to 0 over duration seconds, then stops it.
	/// </summary>
	public void FadeOut(AudioSource src, float duration)
	{
		StartCoroutine(DoFadeOut(src, duration));
	}

	IEnumerator DoFadeOut(AudioSource src, float duration)
	{
		float startVolume = src.volume;
		float t = 0f;
		while (t < duration) {
			t += RealTime.deltaTime;
			src.volume = startVolume * (1f - Mathf.Clamp01(t / duration));
			yield return null;
		}
		src.Stop();
		src.volume = startVolume;
	}

	public void OnButtonClick()
	{
		Play(acButtonClick);
	}

	public void OnToggleClick(bool isOn)
	{
		if (isOn) {
			Play(acButtonClick);
		}
	}

	public void OnButtonDown(BaseEventData eventData)
	{
		Play(acButtonDown);
	}

	public void OnGoldBought()
	{
		Play(acGoldBought);
	}
}
