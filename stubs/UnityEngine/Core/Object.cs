// Stand-in for the Unity engine's Object (not the real engine): names, Instantiate as a deep copy of a hierarchy, Destroy, and Unity's null semantics for destroyed objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;

		internal int instanceId = ++nextId;
		internal bool destroyed;
		string objName = "";

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return objName; }
		internal virtual void SetName(string value) { objName = value; }

		// An asset copied by Instantiate takes its own copy of what it holds in collections.
		internal virtual void OnCloned() { }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		public static implicit operator bool(Object o) { return IsAlive(o); }

		public static bool operator ==(Object a, Object b)
		{
			bool aLive = IsAlive(a), bLive = IsAlive(b);
			if (!aLive || !bLive) {
				return !aLive && !bLive;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) {
				return false;
			}
			return this == (Object)other;
		}

		public override int GetHashCode() { return instanceId; }

		// ---- Instantiate ----

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, null, false, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Clone(original, parent, false, null);
		}

		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
		{
			return (T)Clone(original, parent, instantiateInWorldSpace, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Clone(original, null, false, Tuple.Create(position, rotation));
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Clone(original, parent, false, Tuple.Create(position, rotation));
		}

		static Object Clone(Object original, Transform parent, bool worldSpace, Tuple<Vector3, Quaternion> pose)
		{
			if (!IsAlive(original)) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject srcGo = original is Component ? ((Component)original).gameObject : original as GameObject;
			if (srcGo == null) {
				Object copy = (Object)original.MemberwiseClone();
				copy.instanceId = ++nextId;
				copy.name = original.name + "(Clone)";
				copy.OnCloned();
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			EngineLoop.deferDepth++;
			GameObject go;
			try {
				go = CloneTree(srcGo, parent, map, pairs);
				foreach (var p in pairs) {
					if (p.Key is Behaviour) {
						((Behaviour)p.Value).m_Enabled = ((Behaviour)p.Key).m_Enabled;
					}
					CopyFields(p.Key, p.Value, map, 0);
				}
				foreach (var p in pairs) {
					if (p.Value is MonoBehaviour) {
						EngineLoop.Refresh((MonoBehaviour)p.Value);
					}
				}
				go.name = srcGo.name + "(Clone)";
				Transform t = go.transform, st = srcGo.transform;
				if (pose != null) {
					t.position = pose.Item1;
					t.rotation = pose.Item2;
				} else if (parent != null && worldSpace) {
					t.position = st.position;
					t.rotation = st.rotation;
				}
			} finally {
				EngineLoop.EndDefer();
			}
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			go.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = go;
			Transform st = src.transform;
			go.transform.SetLocal(st.localPosition, st.localRotation, st.localScale);
			if (st is RectTransform) {
				go.AddComponent<RectTransform>().CopyRect((RectTransform)st);
			}
			map[st] = go.transform;
			if (parent != null) {
				go.transform.SetParent(parent, false);
			}
			foreach (Component c in src.components.ToArray()) {
				if (c is Transform) {
					continue;
				}
				Component copy = go.AttachNew(c.GetType());
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			for (int i = 0; i < st.childCount; i++) {
				CloneTree(st.GetChild(i).gameObject, go.transform, map, pairs);
			}
			return go;
		}

		// The fields Unity would serialize: public or [SerializeField] ones of the game's classes; every field of the engine's own
		// stand-in classes (they hold what the engine keeps natively). References into the copied hierarchy point into the copy.
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object) && !IsCoreType(t); t = t.BaseType) {
				bool engineType = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !IsSerializable(f.FieldType)) {
						continue;
					}
					if (!engineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) {
						continue;
					}
					f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
				}
			}
		}

		static bool IsCoreType(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform);
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) {
				return true;
			}
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t == typeof(object)) {
				return false;
			}
			if (t.IsArray) {
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				return IsSerializable(t.GetGenericArguments()[0]);
			}
			if (t.IsValueType) {
				return true;
			}
			return t.Assembly == typeof(Object).Assembly && ((t.Attributes & TypeAttributes.Serializable) != 0 || (t.Namespace != null && t.Namespace.StartsWith("UnityEngine")));
		}

		static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) {
				return null;
			}
			if (v is Object) {
				Object mapped;
				return map.TryGetValue((Object)v, out mapped) ? mapped : v;
			}
			Type t = v.GetType();
			if (t.IsValueType || v is string) {
				return v;
			}
			if (v is Array) {
				var a = (Array)v;
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) {
					na.SetValue(CloneValue(a.GetValue(i), map, depth), i);
				}
				return na;
			}
			if (v is IList) {
				var nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) {
					nl.Add(CloneValue(e, map, depth));
				}
				return nl;
			}
			if (depth >= 10) {
				return null;
			}
			object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, n, map, depth + 1);
			return n;
		}

		// ---- Destroy ----

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsAlive(obj)) {
				EngineLoop.QueueDestroy(obj, t);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsAlive(obj)) {
				EngineLoop.DestroyNow(obj);
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (go == null) {
				return;
			}
			if (go.transform.parent != null) {
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.dontDestroyOnLoad = true;
		}

		// ---- Finding ----

		public static T FindObjectOfType<T>() where T : Object
		{
			T[] all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var found = new List<T>();
			foreach (GameObject go in EngineLoop.AllObjects()) {
				if (!go.activeInHierarchy) {
					continue;
				}
				if (go is T) {
					found.Add((T)(Object)go);
				}
				foreach (Component c in go.components) {
					if (c is T) {
						found.Add((T)(Object)c);
					}
				}
			}
			return found.ToArray();
		}
	}
}
