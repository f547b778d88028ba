using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds objects in code as Unity would load them from a scene or prefab file: components on
/// GameObjects, then one reflection pass that gives every empty serialized reference a blank
/// object of its declared type.
/// </summary>
public static class SceneBuilder
{
	// The scene's own instance of a type, used wherever a reference asks for that type.
	static readonly Dictionary<Type, Component> sceneInstances = new Dictionary<Type, Component>();

	// Arrays the code indexes by fixed slot ("Type.field" → length); other arrays load empty.
	public static readonly Dictionary<string, int> ArraySizes = new Dictionary<string, int>();

	// Fields whose object the code reads as a more specific part than the declared type.
	public static readonly Dictionary<string, Type> FieldTypes = new Dictionary<string, Type>();

	// Types that are only made at run time (fighters, skill projectiles from their prefabs): a reference to one
	// stays empty until the game sets it.
	static readonly Type[] runtimeOnly = { typeof(BaseCharacter), typeof(SkillProjectile) };

	// The plainest concrete part for an abstract one.
	static readonly Dictionary<Type, Type> concreteOf = new Dictionary<Type, Type> {
		{ typeof(UnityEngine.UI.Graphic), typeof(UnityEngine.UI.Image) },
		{ typeof(UnityEngine.UI.MaskableGraphic), typeof(UnityEngine.UI.Image) },
		{ typeof(Collider2D), typeof(BoxCollider2D) },
		{ typeof(Renderer), typeof(SpriteRenderer) },
	};

	const int MaxDepth = 3;

	public static void BeginScene()
	{
		sceneInstances.Clear();
	}

	/// A GameObject with the components, under the parent; its components become the scene's
	/// instances of their types (a prefab's template, built outside the scene, does not).
	public static GameObject Make(string name, Transform parent, params Type[] components)
	{
		var go = new GameObject(name);
		if (parent != null) {
			go.transform.SetParent(parent, false);
		}
		foreach (Type t in components) {
			Component c = go.AddComponent(t);
			if (!sceneInstances.ContainsKey(t) && go.scene.IsValid()) {
				sceneInstances[t] = c;
			}
		}
		return go;
	}

	public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
	{
		GameObject go = Make(name, parent, typeof(T));
		go.SetActive(active);
		return go.GetComponent<T>();
	}

	/// Fills the empty serialized references of every component under the roots.
	public static void Wire(params GameObject[] roots)
	{
		var queue = new Queue<KeyValuePair<Component, int>>();
		foreach (GameObject root in roots) {
			foreach (Component c in root.GetComponentsInChildren<Component>(true)) {
				queue.Enqueue(new KeyValuePair<Component, int>(c, 0));
			}
		}
		while (queue.Count > 0) {
			var next = queue.Dequeue();
			foreach (FieldInfo f in SerializedFields(next.Key.GetType())) {
				object value = f.GetValue(next.Key);
				object blank = Blank(f, value, next.Key, next.Value, queue);
				if (blank != null) {
					f.SetValue(next.Key, blank);
				}
			}
		}
	}

	static IEnumerable<FieldInfo> SerializedFields(Type type)
	{
		for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType) {
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) {
					continue;
				}
				if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) {
					yield return f;
				}
			}
		}
	}

	// What Unity's loader leaves in an empty field: a blank object, an empty array or list, an
	// empty string; null where the field already has a value or can't be made.
	static object Blank(FieldInfo f, object value, Component owner, int depth, Queue<KeyValuePair<Component, int>> queue)
	{
		Type type = f.FieldType;
		if (type == typeof(string)) {
			return value == null ? "" : null;
		}
		if (type.IsArray) {
			Type element = type.GetElementType();
			var array = value as Array;
			int size;
			if (!ArraySizes.TryGetValue(f.DeclaringType.Name + "." + f.Name, out size)) {
				return array == null ? Array.CreateInstance(element, 0) : null;
			}
			if (array == null || array.Length < size) {
				var grown = Array.CreateInstance(element, size);
				if (array != null) {
					Array.Copy(array, grown, array.Length);
				}
				array = grown;
			}
			for (int i = 0; i < array.Length; i++) {
				if (array.GetValue(i) == null || (array.GetValue(i) is UnityEngine.Object && !(UnityEngine.Object)array.GetValue(i))) {
					array.SetValue(Make(FieldType(f, element), f.Name + i, owner, depth, queue), i);
				}
			}
			return array;
		}
		if (value != null && (!(value is UnityEngine.Object) || (UnityEngine.Object)value)) {
			return null;
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
			return Activator.CreateInstance(type);
		}
		if (typeof(UnityEngine.Object).IsAssignableFrom(type)) {
			return Make(FieldType(f, type), f.Name, owner, depth, queue);
		}
		if (type.IsClass && !type.IsAbstract && type.IsSerializable && type.Assembly != typeof(object).Assembly && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type)) {
			return Activator.CreateInstance(type);
		}
		return null;
	}

	static Type FieldType(FieldInfo f, Type declared)
	{
		Type type;
		return FieldTypes.TryGetValue(f.DeclaringType.Name + "." + f.Name, out type) ? type : declared;
	}

	static object Make(Type type, string name, Component owner, int depth, Queue<KeyValuePair<Component, int>> queue)
	{
		if (type == typeof(GameObject)) {
			return Child(name, owner).gameObject;
		}
		if (type == typeof(Transform) || type == typeof(RectTransform)) {
			return Child(name, owner, type == typeof(RectTransform));
		}
		if (typeof(Component).IsAssignableFrom(type)) {
			Component existing;
			if (sceneInstances.TryGetValue(type, out existing) && existing) {
				return existing;
			}
			foreach (var kv in sceneInstances) {
				if (type.IsAssignableFrom(kv.Key) && kv.Value && IsSceneSingleton(type)) {
					return kv.Value;
				}
			}
			Type concrete;
			if (concreteOf.TryGetValue(type, out concrete)) {
				type = concrete;
			}
			if (type.IsAbstract || depth >= MaxDepth || Array.Exists(runtimeOnly, r => r.IsAssignableFrom(type))) {
				return null;
			}
			GameObject go = Child(name, owner).gameObject;
			if (typeof(UnityEngine.UI.Selectable).IsAssignableFrom(type)) {
				// A control is drawn by an image on its own object, as Unity's default controls are.
				go.AddComponent<UnityEngine.UI.Image>();
			}
			Component c = go.AddComponent(type);
			if (c is UITweener) {
				// A tween waits for the code to play it.
				((UITweener)c).enabled = false;
			}
			if (IsSceneSingleton(type)) {
				sceneInstances[type] = c;
			}
			queue.Enqueue(new KeyValuePair<Component, int>(c, depth + 1));
			return c;
		}
		if (type.IsAbstract) {
			return null;
		}
		// An asset: a blank one, named after the field.
		MethodInfo load = typeof(Resources).GetMethod("Load", 1, new[] { typeof(string) }).MakeGenericMethod(type);
		object asset = load.Invoke(null, new object[] { "Blank/" + name });
		if (asset == null) {
			asset = Activator.CreateInstance(type, true);
			((UnityEngine.Object)asset).name = name;
		}
		return asset;
	}

	// A type the game reaches through a static instance: one object of it serves the scene.
	static bool IsSceneSingleton(Type type)
	{
		const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase;
		for (Type t = type; t != null; t = t.BaseType) {
			FieldInfo f = t.GetField("instance", statics);
			PropertyInfo p = t.GetProperty("instance", statics);
			if ((f != null && f.FieldType.IsAssignableFrom(type)) || (p != null && p.PropertyType.IsAssignableFrom(type))) {
				return true;
			}
		}
		return false;
	}

	// Under a UI object the child is a UI object too.
	static Transform Child(string name, Component owner, bool rect = false)
	{
		var go = rect || owner.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		go.transform.SetParent(owner.transform, false);
		return go.transform;
	}
}
