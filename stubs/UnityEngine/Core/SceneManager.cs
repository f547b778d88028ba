// Stand-in for the Unity engine's SceneManager (not the real engine): a scene is a builder the host registered; loading destroys what is not DontDestroyOnLoad and runs it.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0
	}

	public struct Scene
	{
		readonly bool valid;
		readonly string m_Name;
		readonly int m_BuildIndex;

		internal Scene(int buildIndex, string name)
		{
			valid = true;
			m_BuildIndex = buildIndex;
			m_Name = name;
		}

		internal static Scene dontDestroyScene { get { return new Scene(-1, "DontDestroyOnLoad"); } }

		public string name { get { return m_Name; } }
		public int buildIndex { get { return valid ? m_BuildIndex : -1; } }
		public bool IsValid() { return valid; }
	}

	public static class SceneManager
	{
		static readonly Dictionary<int, string> names = new Dictionary<int, string>();
		static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
		static readonly List<AsyncOperation> asyncLoads = new List<AsyncOperation>();
		static Scene active;
		static bool loading;
		static int queuedIndex = -1;

		internal static void Register(int index, string name, Action build)
		{
			names[index] = name;
			builders[index] = build;
		}

		public static Scene GetActiveScene() { return active; }

		/// Inside a frame the load happens at the frame's end, as in Unity; from the host it happens now.
		public static void LoadScene(int sceneBuildIndex)
		{
			if (!builders.ContainsKey(sceneBuildIndex)) {
				Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			queuedIndex = sceneBuildIndex;
			if (!EngineLoop.inFrame && !loading) {
				RunQueued();
			}
		}

		public static void LoadScene(string sceneName)
		{
			int index = IndexOf(sceneName);
			if (index < 0) {
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			LoadScene(index);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		/// Loads over the next frames: progress stops at 0.9 until allowSceneActivation is true, then the scene loads at a frame's end.
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			int index = IndexOf(sceneName);
			if (index < 0) {
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			var op = new AsyncOperation { sceneIndex = index };
			asyncLoads.Add(op);
			return op;
		}

		static int IndexOf(string sceneName)
		{
			foreach (var kv in names) {
				if (kv.Value == sceneName) {
					return kv.Key;
				}
			}
			return -1;
		}

		internal static void EndOfFrame()
		{
			foreach (AsyncOperation op in asyncLoads.ToArray()) {
				if (op.progress < 0.9f) {
					op.progress = 0.9f;
				} else if (op.allowSceneActivation) {
					asyncLoads.Remove(op);
					Load(op.sceneIndex);
					op.progress = 1f;
					op.isDone = true;
				}
			}
			RunQueued();
		}

		static void RunQueued()
		{
			while (queuedIndex >= 0) {
				int index = queuedIndex;
				queuedIndex = -1;
				Load(index);
			}
		}

		// Unloads every scene object not kept by DontDestroyOnLoad, then builds the scene; its scripts wake once it is all built.
		static void Load(int index)
		{
			loading = true;
			try {
				foreach (Transform root in EngineLoop.roots.ToArray()) {
					if (!root.gameObject.dontDestroyOnLoad && !root.gameObject.destroyed) {
						EngineLoop.DestroyNow(root.gameObject);
					}
				}
				active = new Scene(index, names[index]);
				EngineLoop.deferDepth++;
				try {
					builders[index]();
				} finally {
					EngineLoop.EndDefer();
				}
			} finally {
				loading = false;
			}
		}

		internal static void Reset()
		{
			asyncLoads.Clear();
			queuedIndex = -1;
			loading = false;
			active = default(Scene);
		}
	}
}
