// Stand-in for the Unity engine's Animator (not the real engine): parameters kept in dictionaries, layer weights, and the current state of layer 0 with its time; no transitions.
// Clips may animate the active flag of objects under the animator (AnimationClip.SetCurve with "m_IsActive").
using System.Collections.Generic;

namespace UnityEngine
{
	/// A clip of the controller; in this stand-in each state of layer 0 is named after its clip.
	public class AnimationClip : Object
	{
		public float length = 1f;
		public bool isLooping;

		// The clip's curves by object path: only the GameObject active flag ("m_IsActive") in this stand-in.
		internal readonly Dictionary<string, AnimationCurve> activeCurves = new Dictionary<string, AnimationCurve>();

		/// A null curve removes the property's curve.
		public void SetCurve(string relativePath, System.Type type, string propertyName, AnimationCurve curve)
		{
			if (type != typeof(GameObject) || propertyName != "m_IsActive") {
				throw new System.NotSupportedException("AnimationClip.SetCurve: only GameObject m_IsActive is animated in this stand-in");
			}
			if (curve == null) {
				activeCurves.Remove(relativePath);
			} else {
				activeCurves[relativePath] = curve;
			}
		}
	}

	/// The controller's clips name its states; the first one is the entry (default) state.
	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
	}

	public struct AnimatorStateInfo
	{
		internal string name;

		public bool IsName(string name)
		{
			return this.name != null && (name == this.name || name == "Base Layer." + this.name);
		}
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;

		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();

		[System.NonSerialized] AnimationClip state;
		[System.NonSerialized] float stateStartTime;
		[System.NonSerialized] bool started;

		// Every animator made, for the animation step of each frame; and each animated object's value from when the animator bound it (Write Defaults).
		static readonly List<Animator> all = new List<Animator>();
		readonly Dictionary<string, bool> activeDefaults = new Dictionary<string, bool>();

		public Animator()
		{
			all.Add(this);
		}

		public void SetTrigger(string name) { bools[name] = true; }
		public void ResetTrigger(string name) { bools[name] = false; }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public void SetInteger(string name, int value) { ints[name] = value; }

		public void SetLayerWeight(int layerIndex, float weight)
		{
			layerWeights[layerIndex] = weight;
		}

		/// Unity's hash of a state or parameter name (CRC-32 of its characters).
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (char ch in name) {
				crc ^= (byte)ch;
				for (int k = 0; k < 8; k++) {
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			return (int)~crc;
		}

		AnimationClip FindState(int hash)
		{
			if (runtimeAnimatorController == null) {
				return null;
			}
			foreach (AnimationClip c in runtimeAnimatorController.animationClips) {
				if (c != null && StringToHash(c.name) == hash) {
					return c;
				}
			}
			return null;
		}

		public bool HasState(int layerIndex, int stateID)
		{
			return layerIndex == 0 && FindState(stateID) != null;
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			AnimationClip clip = FindState(StringToHash(stateName));
			if (clip == null) {
				Debug.LogWarning("Animator.GotoState: State could not be found: " + stateName);
				return;
			}
			state = clip;
			started = true;
			float t = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
			stateStartTime = Time.time - t * clip.length / (speed != 0f ? speed : 1f);
		}

		/// The current state of layer 0: the entry state until Play; a state whose clip does not loop returns to the entry state once it has played through.
		AnimationClip CurrentState()
		{
			if (runtimeAnimatorController == null || runtimeAnimatorController.animationClips.Length == 0) {
				return null;
			}
			AnimationClip entry = runtimeAnimatorController.animationClips[0];
			if (!started) {
				state = entry;
				stateStartTime = Time.time;
				started = true;
			}
			if (state != entry && !state.isLooping && (Time.time - stateStartTime) * speed >= state.length) {
				stateStartTime += state.length / (speed != 0f ? speed : 1f);
				state = entry;
			}
			return state;
		}

		/// The animation step of a frame (after Update, before LateUpdate): each active animator writes its current state's curves at the state's time;
		/// what the state does not animate goes back to its default, as with Unity's Write Defaults.
		internal static void UpdateAll()
		{
			all.RemoveAll(a => a.destroyed || a.m_GameObject == null || a.m_GameObject.isAsset);
			foreach (Animator a in all.ToArray()) {
				if (!a.destroyed && a.isActiveAndEnabled) {
					a.WriteCurves();
				}
			}
		}

		void WriteCurves()
		{
			AnimationClip current = CurrentState();
			if (current == null) {
				return;
			}
			float time = (Time.time - stateStartTime) * speed;
			if (current.isLooping && current.length > 0f) {
				time %= current.length;
			}
			foreach (AnimationClip clip in runtimeAnimatorController.animationClips) {
				if (clip == null) {
					continue;
				}
				foreach (string path in clip.activeCurves.Keys) {
					Transform t = path == "" ? transform : transform.Find(path);
					if (t == null) {
						continue;
					}
					bool byDefault;
					if (!activeDefaults.TryGetValue(path, out byDefault)) {
						byDefault = activeDefaults[path] = t.gameObject.activeSelf;
					}
					AnimationCurve curve;
					bool active = current.activeCurves.TryGetValue(path, out curve) ? curve.Evaluate(time) > 0.5f : byDefault;
					if (t.gameObject.activeSelf != active) {
						t.gameObject.SetActive(active);
					}
				}
			}
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimationClip clip = layerIndex == 0 ? CurrentState() : null;
			var info = new AnimatorStateInfo();
			info.name = clip != null ? clip.name : null;
			return info;
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			AnimationClip clip = layerIndex == 0 ? CurrentState() : null;
			if (clip == null) {
				return new AnimatorClipInfo[0];
			}
			var info = new AnimatorClipInfo();
			info.clip = clip;
			return new AnimatorClipInfo[] { info };
		}
	}
}
