// Stand-in for the Unity engine's audio (not the real engine): AudioSource, AudioMixer and AudioMixerGroup keep their settings and play state; no sound is made.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1,
		Custom = 2
	}

	/// Playback runs in real time (unscaled), from Play until Stop or, without loop, the clip's end. Play starts at time (0 unless set while stopped), or restarts a source already started.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public AudioMixerGroup outputAudioMixerGroup;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public int priority = 128;
		public float spatialBlend;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
		public float minDistance = 1f;
		public float maxDistance = 500f;

		[System.NonSerialized] bool playing;
		[System.NonSerialized] float startRealTime;
		[System.NonSerialized] float startPosition;

		float elapsed {
			get { return startPosition + (Time.realtimeSinceStartup - startRealTime) * pitch; }
		}

		public bool isPlaying {
			get { return playing && isActiveAndEnabled && clip != null && (loop || elapsed < clip.length); }
		}

		/// Playback position in seconds.
		public float time {
			get {
				if (!isPlaying) {
					return playing ? 0f : startPosition;
				}
				return loop && clip.length > 0f ? elapsed % clip.length : elapsed;
			}
			set {
				startPosition = value;
				startRealTime = Time.realtimeSinceStartup;
			}
		}

		public void Play()
		{
			if (playing) {
				startPosition = 0f;
			}
			playing = true;
			startRealTime = Time.realtimeSinceStartup;
		}

		public void Stop()
		{
			playing = false;
			startPosition = 0f;
		}
	}
}

namespace UnityEngine.Audio
{
	/// Exposed parameters are kept by name.
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			parameters[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			return parameters.TryGetValue(name, out value);
		}
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer;
	}
}
