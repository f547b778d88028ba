// Stand-in for the Unity engine's player loop (not the real engine, and not Unity's API): the host runs frames, resets the world and feeds input through this class; scripts get their messages in Unity's order.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public float due;
		}

		internal class PendingDestroy
		{
			public Object target;
			public float due;
		}

		// Scene roots in order, and every script of the scene in the order it was added.
		internal static readonly List<Transform> roots = new List<Transform>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();
		// While a scene is built or a copy is made, Awake/OnEnable wait until every object and field is in place.
		internal static int deferDepth;
		static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static bool inFrame;
		static double fixedAccumulator;

		/// Set by Application.Quit.
		public static bool QuitRequested { get; internal set; }

		/// The folder Application.persistentDataPath names (PlayerPrefs lives there).
		public static string DataPath { get; set; } = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "Game");

		// ---- host API ----

		/// One frame: fixed steps (FixedUpdate, physics, WaitForFixedUpdate), Start for new scripts, Update, coroutines,
		/// Invokes, the animators, LateUpdate, end-of-frame coroutines, then the destroys and scene loads that wait for the frame's end.
		public static void RunFrame(float deltaTime)
		{
			inFrame = true;
			try {
				Time.BeginFrame(deltaTime);
				Input.BeginFrame();
				RunStarts();
				fixedAccumulator += Time.deltaTime;
				while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime - 1e-6) {
					fixedAccumulator -= Time.fixedDeltaTime;
					Time.BeginFixed();
					CallAll("FixedUpdate");
					Physics2D.Step();
					Coroutines.Resume(Coroutines.Phase.Fixed);
					Time.EndFixed();
				}
				RunStarts();
				CallAll("Update");
				Coroutines.Resume(Coroutines.Phase.Update);
				RunInvokes();
				Animator.UpdateAll();
				CallAll("LateUpdate");
				Coroutines.Resume(Coroutines.Phase.EndOfFrame);
				RunDestroys();
			} finally {
				inFrame = false;
			}
			SceneManager.EndOfFrame();
		}

		/// Destroys every object now, and resets time, input, the quit flag, loaded assets and the PlayerPrefs cache.
		/// Registered scenes and asset factories stay.
		public static void Reset()
		{
			pendingDestroys.Clear();
			invokes.Clear();
			deferred.Clear();
			deferDepth = 0;
			// An OnDestroy may make new objects: those go too (a few rounds at most).
			for (int round = 0; round < 10 && roots.Count > 0; round++) {
				foreach (Transform root in roots.ToArray()) {
					if (!root.gameObject.destroyed) {
						DestroyNow(root.gameObject);
					}
				}
			}
			roots.Clear();
			behaviours.Clear();
			Coroutines.Clear();
			fixedAccumulator = 0;
			inFrame = false;
			QuitRequested = false;
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			Application.targetFrameRate = -1;
			SceneManager.Reset();
			Resources.Reset();
			PlayerPrefs.Reset();
		}

		public static void RegisterScene(int index, string name, Action build)
		{
			SceneManager.Register(index, name, build);
		}

		/// A factory for Resources.Load of a path: the exact path wins, else the longest prefix; it gets the full path.
		public static void RegisterAsset(string pathOrPrefix, Func<string, Object> factory)
		{
			Resources.factories[pathOrPrefix] = factory;
		}

		/// Input.GetKeyDown(key) and GetKey(key) are true during the next frame.
		public static void SendKey(KeyCode key)
		{
			Input.QueueKey(key);
		}

		/// The fingers on the screen, at these positions, until the next send (none lifts them all):
		/// Input.touchCount and Input.GetTouch read them.
		public static void SendTouches(params Vector2[] positions)
		{
			Input.SetTouches(positions);
		}

		/// OnApplicationFocus(focus) and OnApplicationPause(!focus) on every script of an active object.
		public static void SendFocus(bool focus)
		{
			if (focus) {
				Broadcast("OnApplicationPause", false);
				Broadcast("OnApplicationFocus", true);
			} else {
				Broadcast("OnApplicationFocus", false);
				Broadcast("OnApplicationPause", true);
			}
		}

		internal static void RequestQuit()
		{
			if (QuitRequested) {
				return;
			}
			QuitRequested = true;
			Broadcast("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		// ---- scripts ----

		static void Broadcast(string method, params object[] args)
		{
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (b.awoken && !b.destroyed && b.m_GameObject.activeInHierarchy) {
					Call(b, method, args);
				}
			}
		}

		static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) {
				return found;
			}
			for (Type t = type; found == null && t != null && t != typeof(Behaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (m.Name == name && m.GetParameters().Length == argCount && !m.ContainsGenericParameters) {
						found = m;
						break;
					}
				}
			}
			methods[key] = found;
			return found;
		}

		/// Calls a script's own method by name; an exception is logged and the loop goes on, as in Unity.
		internal static object Call(MonoBehaviour b, string name, params object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), name, args.Length);
			if (m == null) {
				return null;
			}
			try {
				return m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
			} catch (Exception e) {
				Debug.LogException(e);
				return null;
			}
		}

		static void CallAll(string name)
		{
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (b.started && b.onEnabled && !b.destroyed) {
					Call(b, name);
				}
			}
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (!b.started && b.onEnabled && !b.destroyed) {
					b.started = true;
					var routine = Call(b, "Start") as System.Collections.IEnumerator;
					if (routine != null && b.onEnabled) {
						b.StartCoroutine(routine);
					}
				}
			}
		}

		/// Brings a script's Awake/OnEnable/OnDisable up to date with its object's active state and its enabled flag.
		internal static void Refresh(MonoBehaviour b)
		{
			GameObject go = b.m_GameObject;
			if (b.destroyed || go == null || go.isAsset) {
				return;
			}
			if (deferDepth > 0) {
				if (!deferred.Contains(b)) {
					deferred.Add(b);
				}
				return;
			}
			if (!b.awoken && go.activeInHierarchy) {
				b.awoken = true;
				Call(b, "Awake");
			}
			bool active = go.activeInHierarchy;
			bool on = !b.destroyed && b.awoken && b.m_Enabled && active;
			if (on && !b.onEnabled) {
				b.onEnabled = true;
				Call(b, "OnEnable");
			} else if (!on && b.onEnabled) {
				b.onEnabled = false;
				Call(b, "OnDisable");
				if (!active) {
					b.StopAllCoroutines();
				}
			}
		}

		internal static void RefreshTree(Transform t)
		{
			foreach (Component c in t.gameObject.components.ToArray()) {
				if (c is MonoBehaviour) {
					Refresh((MonoBehaviour)c);
				}
			}
			foreach (Transform child in t.children.ToArray()) {
				RefreshTree(child);
			}
		}

		internal static void EndDefer()
		{
			if (--deferDepth > 0) {
				return;
			}
			while (deferred.Count > 0) {
				MonoBehaviour[] list = deferred.ToArray();
				deferred.Clear();
				foreach (MonoBehaviour b in list) {
					Refresh(b);
				}
			}
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in invokes.ToArray()) {
				if (!invokes.Contains(inv) || Time.time < inv.due) {
					continue;
				}
				if (inv.target.destroyed) {
					invokes.Remove(inv);
					continue;
				}
				invokes.Remove(inv);
				Call(inv.target, inv.method);
			}
		}

		// ---- objects ----

		/// Every scene object, active or not, parents before children.
		internal static List<GameObject> AllObjects()
		{
			var list = new List<GameObject>();
			foreach (Transform root in roots) {
				Collect(root, list);
			}
			return list;
		}

		static void Collect(Transform t, List<GameObject> list)
		{
			list.Add(t.gameObject);
			foreach (Transform c in t.children) {
				Collect(c, list);
			}
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			pendingDestroys.Add(new PendingDestroy { target = obj, due = Time.time + delay });
		}

		static void RunDestroys()
		{
			foreach (PendingDestroy p in pendingDestroys.ToArray()) {
				if (Time.time >= p.due) {
					pendingDestroys.Remove(p);
					if (!p.target.destroyed) {
						DestroyNow(p.target);
					}
				}
			}
		}

		/// OnDisable then OnDestroy for the scripts concerned, then the objects are gone (== null).
		internal static void DestroyNow(Object obj)
		{
			if (obj is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			var go = obj as GameObject;
			if (go == null) {
				var c = obj as Component;
				if (c != null) {
					var b = c as MonoBehaviour;
					if (b != null) {
						Unload(b);
					}
					c.m_GameObject.components.Remove(c);
				}
				obj.destroyed = true;
				behaviours.RemoveAll(x => x.destroyed);
				return;
			}
			var tree = new List<GameObject>();
			Collect(go.transform, tree);
			foreach (GameObject g in tree) {
				foreach (Component c in g.components.ToArray()) {
					var b = c as MonoBehaviour;
					if (b != null && b.onEnabled) {
						b.onEnabled = false;
						Call(b, "OnDisable");
					}
				}
			}
			foreach (GameObject g in tree) {
				foreach (Component c in g.components.ToArray()) {
					if (c is MonoBehaviour) {
						Unload((MonoBehaviour)c);
					}
				}
			}
			Transform parent = go.transform.parent;
			(parent != null ? parent.children : roots).Remove(go.transform);
			foreach (GameObject g in tree) {
				g.destroyed = true;
				foreach (Component c in g.components) {
					c.destroyed = true;
				}
			}
			behaviours.RemoveAll(x => x.destroyed);
		}

		static void Unload(MonoBehaviour b)
		{
			if (b.onEnabled) {
				b.onEnabled = false;
				Call(b, "OnDisable");
			}
			b.StopAllCoroutines();
			invokes.RemoveAll(i => i.target == b);
			if (b.awoken) {
				Call(b, "OnDestroy");
			}
		}
	}
}
