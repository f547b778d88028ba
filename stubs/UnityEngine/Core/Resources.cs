// Stand-in for the Unity engine's Resources (not the real engine): text files from the output's Resources folder, prefabs from factories the host registered, blank art named after its path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };
		static readonly Type[] artTypes = { typeof(Sprite), typeof(Texture2D), typeof(Texture), typeof(Material), typeof(Shader), typeof(AudioClip) };

		internal static readonly Dictionary<string, Func<string, Object>> factories = new Dictionary<string, Func<string, Object>>();
		// Loaded assets by type and path: loading a path again gives the same object, as Unity does.
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object[]> loadedAll = new Dictionary<string, Object[]>();
		// Above zero while a factory builds a prefab: the GameObjects it makes are templates outside the scene.
		internal static int buildingAsset;

		public static Object Load(string path)
		{
			return Load<Object>(path);
		}

		/// A TextAsset for a text file at the path; else what the path's factory built; else, for art, a blank asset; else null.
		public static T Load<T>(string path) where T : Object
		{
			Type type = typeof(T);
			if (type.IsAssignableFrom(typeof(TextAsset))) {
				TextAsset text = LoadText(path);
				if (text != null) {
					return (T)(Object)text;
				}
			}
			Object built;
			if (TryBuild(path, out built)) {
				if (built is T) {
					return (T)built;
				}
				var go = built as GameObject;
				return go != null && typeof(Component).IsAssignableFrom(type) ? (T)(Object)go.GetComponent(type) : null;
			}
			if (Array.IndexOf(artTypes, type) < 0) {
				return null;
			}
			return (T)Cached(type.Name + ":" + path, () => Blank(type, path));
		}

		/// For art, the sub-assets of the file at the path (a sprite sheet cut into one sprite per HeroSprite slot).
		public static T[] LoadAll<T>(string path) where T : Object
		{
			Type type = typeof(T);
			string key = type.Name + ":" + path;
			Object[] all;
			if (!loadedAll.TryGetValue(key, out all)) {
				Object built;
				if (TryBuild(path, out built)) {
					all = built is T ? new Object[] { built } : new Object[0];
				} else if (Array.IndexOf(artTypes, type) >= 0) {
					Type slots = typeof(Resources).Assembly.GetType("HeroSprite");
					all = new Object[slots != null ? Enum.GetValues(slots).Length : 0];
					for (int i = 0; i < all.Length; i++) {
						all[i] = Blank(type, path);
						all[i].name += "_" + i;
					}
				} else {
					all = new Object[0];
				}
				loadedAll[key] = all;
			}
			var result = new T[all.Length];
			Array.Copy(all, result, all.Length);
			return result;
		}

		/// Every loaded object of the type: scene objects, active or not, and the prefabs built so far.
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			var gos = EngineLoop.AllObjects();
			foreach (Object o in loaded.Values) {
				var go = o as GameObject;
				if (go != null) {
					foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) {
						gos.Add(t.gameObject);
					}
				}
			}
			var found = new List<T>();
			foreach (GameObject go in gos) {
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

		static TextAsset LoadText(string path)
		{
			return (TextAsset)Cached("TextAsset:" + path, () => {
				foreach (string ext in textExtensions) {
					string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
					if (File.Exists(file)) {
						return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
					}
				}
				return null;
			});
		}

		/// False when no factory covers the path; a factory may build null for an asset that does not exist.
		static bool TryBuild(string path, out Object built)
		{
			built = null;
			Func<string, Object> factory;
			if (!factories.TryGetValue(path, out factory)) {
				string best = null;
				foreach (string prefix in factories.Keys) {
					if (path.StartsWith(prefix) && (best == null || prefix.Length > best.Length)) {
						best = prefix;
					}
				}
				if (best == null) {
					return false;
				}
				factory = factories[best];
			}
			built = Cached("Factory:" + path, () => {
				buildingAsset++;
				try {
					return factory(path);
				} finally {
					buildingAsset--;
				}
			});
			return true;
		}

		static Object Cached(string key, Func<Object> make)
		{
			Object o;
			if (!loaded.TryGetValue(key, out o)) {
				o = make();
				loaded[key] = o;
			}
			return o;
		}

		static Object Blank(Type type, string path)
		{
			string name = Path.GetFileName(path);
			if (type == typeof(Shader)) {
				return Shader.Find(name);
			}
			Object o;
			if (type == typeof(Sprite)) {
				o = Sprite.Create(new Texture2D(0, 0) { name = name }, new Rect(0f, 0f, 0f, 0f), new Vector2(0.5f, 0.5f));
			} else if (type == typeof(Texture) || type == typeof(Texture2D)) {
				o = new Texture2D(0, 0);
			} else if (type == typeof(Material)) {
				o = new Material(Shader.Find("Standard"));
			} else {
				o = (Object)Activator.CreateInstance(type, true);
			}
			o.name = name;
			return o;
		}

		internal static void Reset()
		{
			loaded.Clear();
			loadedAll.Clear();
			buildingAsset = 0;
		}
	}
}
