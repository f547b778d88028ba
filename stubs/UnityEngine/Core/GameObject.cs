// Stand-in for the Unity engine's GameObject (not the real engine): a named, tagged holder of components in a Transform hierarchy, active or not.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool dontDestroyOnLoad;
		// Made while Resources builds a prefab: a template outside the scene, never awakened or updated.
		internal readonly bool isAsset;
		string goName;

		/// <summary>
		/// Any string is kept here as the tag, unlike Unity, which throws when the tag is not
		/// defined in the project's tag list.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Any int is kept here as the layer, unlike Unity, which accepts only layers 0 to 31.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name, params Type[] components)
		{
			goName = name;
			isAsset = Resources.buildingAsset > 0;
			this.components.Add(new Transform { gameObject = this });
			if (!isAsset) {
				EngineLoop.roots.Add(transform);
			}
			foreach (Type t in components) {
				AddComponent(t);
			}
		}

		internal override string GetName() { return goName; }
		internal override void SetName(string value) { goName = value; }

		public Transform transform { get { return (Transform)components[0]; } }

		public GameObject gameObject { get { return this; } }

		public Scene scene
		{
			// Every object in the scene that is not marked DontDestroyOnLoad gets the active scene
			// here, unlike Unity, which gives the scene the object actually belongs to.
			get { return isAsset ? default(Scene) : dontDestroyOnLoad ? Scene.dontDestroyScene : SceneManager.GetActiveScene(); }
		}

		public bool activeSelf { get { return m_ActiveSelf; } }

		// Active itself and through every parent (what Unity checks for children lookups).
		internal bool activeChain
		{
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					if (!t.gameObject.m_ActiveSelf) {
						return false;
					}
				}
				return true;
			}
		}

		public bool activeInHierarchy { get { return !isAsset && !destroyed && activeChain; } }

		[Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) {
				return;
			}
			m_ActiveSelf = value;
			EngineLoop.RefreshTree(transform);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) {
				return transform;
			}
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) {
					AddComponent(req.m_Type0);
				}
			}
			if (componentType == typeof(RectTransform)) {
				return transform is RectTransform ? transform : SwapToRectTransform();
			}
			Component c = AttachNew(componentType);
			if (c is MonoBehaviour) {
				EngineLoop.Refresh((MonoBehaviour)c);
			}
			return c;
		}

		// Adds the component without running its lifecycle (Instantiate runs it once the copy is complete).
		internal Component AttachNew(Type componentType)
		{
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour && !isAsset) {
				EngineLoop.behaviours.Add((MonoBehaviour)c);
			}
			return c;
		}

		RectTransform SwapToRectTransform()
		{
			Transform old = transform;
			var rt = new RectTransform { gameObject = this };
			rt.TakeOver(old);
			components[0] = rt;
			old.destroyed = true;
			return rt;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) {
				if (c is T) {
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c)) {
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components) {
				if (c is T) {
					list.Add((T)(object)c);
				}
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			if (includeInactive || activeChain) {
				CollectInChildren(transform, includeInactive, list);
			}
			return list.ToArray();
		}

		static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> list)
		{
			foreach (Component c in t.gameObject.components) {
				if (c is T) {
					list.Add((T)(object)c);
				}
			}
			foreach (Transform child in t.children) {
				if (includeInactive || child.gameObject.m_ActiveSelf) {
					CollectInChildren(child, includeInactive, list);
				}
			}
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent) {
				if (t.gameObject.activeInHierarchy || t.gameObject.isAsset) {
					var c = t.gameObject.GetComponent<T>();
					if (c != null) {
						return c;
					}
				}
			}
			return default(T);
		}

		// ---- finding ----

		/// Finds an active object by name, or by a path of names from a root ("A/B/C").
		public static GameObject Find(string name)
		{
			if (name.Contains("/")) {
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (Transform root in EngineLoop.roots.ToArray()) {
					if (root.name != rootName) {
						continue;
					}
					Transform t = slash < 0 ? root : root.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy) {
						return t.gameObject;
					}
				}
				return null;
			}
			foreach (GameObject go in EngineLoop.AllObjects()) {
				if (go.name == name && go.activeInHierarchy) {
					return go;
				}
			}
			return null;
		}
	}
}
