// Stand-in for the Firebase Realtime Database (not the real one): one in-memory tree per database URL, kept for the process, so what is written can be read back.
using System;
using System.Collections.Generic;
using LitJson;

namespace Firebase.Database
{
	public class FirebaseDatabase
	{
		static readonly Dictionary<string, FirebaseDatabase> s_ByUrl = new Dictionary<string, FirebaseDatabase>();

		// The tree: a node is a Dictionary<string, object> of children, or a leaf (string, long, double or bool).
		internal Dictionary<string, object> root = new Dictionary<string, object>();

		public static FirebaseDatabase DefaultInstance
		{
			get
			{
				string url = FirebaseApp.DefaultInstance.databaseUrl;
				FirebaseDatabase db;
				if (!s_ByUrl.TryGetValue(url, out db)) {
					db = new FirebaseDatabase();
					s_ByUrl[url] = db;
				}
				return db;
			}
		}

		// With one process as both client and server, going on- or offline changes nothing it can read back.
		public bool IsOnline { get; private set; }

		public void GoOnline()
		{
			IsOnline = true;
		}

		public void GoOffline()
		{
			IsOnline = false;
		}

		public DatabaseReference GetReference(string path)
		{
			return new DatabaseReference(this, Split(path));
		}

		internal static string[] Split(string path)
		{
			return (path ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
		}

		internal object Get(string[] path)
		{
			object node = root;
			foreach (string key in path) {
				var dict = node as Dictionary<string, object>;
				if (dict == null || !dict.TryGetValue(key, out node)) {
					return null;
				}
			}
			return node;
		}

		// Writing null deletes the node; parents left empty go too, as Firebase keeps no empty nodes.
		internal void Set(string[] path, object value)
		{
			if (path.Length == 0) {
				root = value as Dictionary<string, object> ?? new Dictionary<string, object>();
				return;
			}
			var parents = new List<Dictionary<string, object>> { root };
			for (int i = 0; i < path.Length - 1; i++) {
				object child;
				if (!parents[i].TryGetValue(path[i], out child) || !(child is Dictionary<string, object>)) {
					child = new Dictionary<string, object>();
					parents[i][path[i]] = child;
				}
				parents.Add((Dictionary<string, object>)child);
			}
			if (value != null) {
				parents[path.Length - 1][path[path.Length - 1]] = value;
				return;
			}
			for (int i = path.Length - 1; i >= 0; i--) {
				parents[i].Remove(path[i]);
				if (i == 0 || parents[i].Count > 0) {
					break;
				}
			}
		}
	}

	public class Query
	{
		protected readonly FirebaseDatabase m_Database;
		protected readonly string[] m_Path;
		readonly int m_LimitLast;

		internal Query(FirebaseDatabase database, string[] path, int limitLast = 0)
		{
			m_Database = database;
			m_Path = path;
			m_LimitLast = limitLast;
		}

		public Query LimitToLast(int limit)
		{
			return new Query(m_Database, m_Path, limit);
		}

		// Children come ordered by key (numeric keys first, by value), then cut to the last ones.
		public FirebaseTask<DataSnapshot> GetValueAsync()
		{
			object value = Json.Copy(m_Database.Get(m_Path));
			var dict = value as Dictionary<string, object>;
			if (dict != null) {
				var keys = new List<string>(dict.Keys);
				keys.Sort(Json.CompareKeys);
				if (m_LimitLast > 0 && keys.Count > m_LimitLast) {
					keys.RemoveRange(0, keys.Count - m_LimitLast);
				}
				var ordered = new Dictionary<string, object>();
				foreach (string k in keys) {
					ordered[k] = dict[k];
				}
				value = ordered;
			}
			string key = m_Path.Length > 0 ? m_Path[m_Path.Length - 1] : null;
			return new FirebaseTask<DataSnapshot>(new DataSnapshot(key, value));
		}
	}

	public class DatabaseReference : Query
	{
		internal DatabaseReference(FirebaseDatabase database, string[] path) : base(database, path) { }

		public FirebaseDatabase Database { get { return m_Database; } }

		public DatabaseReference Child(string pathString)
		{
			var path = new List<string>(m_Path);
			path.AddRange(FirebaseDatabase.Split(pathString));
			return new DatabaseReference(m_Database, path.ToArray());
		}

		public FirebaseTask SetRawJsonValueAsync(string jsonValue)
		{
			object value;
			try {
				// Wrapped in an array, as LitJson reads only objects and arrays at the top.
				value = Json.ToTree(JsonMapper.ToObject("[" + jsonValue + "]")[0]);
			} catch (JsonException e) {
				return new FirebaseTask(e);
			}
			m_Database.Set(m_Path, value);
			return new FirebaseTask();
		}
	}

	public class DataSnapshot
	{
		internal DataSnapshot(string key, object value)
		{
			Key = key;
			Value = value;
		}

		public string Key { get; private set; }
		// A Dictionary<string, object> for a node with children, else the leaf value; null when nothing is there.
		public object Value { get; private set; }
		public bool Exists { get { return Value != null; } }
	}

	static class Json
	{
		internal static object ToTree(JsonData data)
		{
			if (data == null) {
				return null;
			}
			if (data.IsObject || data.IsArray) {
				var dict = new Dictionary<string, object>();
				if (data.IsObject) {
					foreach (string k in data.Keys) {
						object v = ToTree(data[k]);
						if (v != null) {
							dict[k] = v;
						}
					}
				} else {
					for (int i = 0; i < data.Count; i++) {
						object v = ToTree(data[i]);
						if (v != null) {
							dict[i.ToString()] = v;
						}
					}
				}
				return dict.Count > 0 ? dict : null;
			}
			if (data.IsString) return (string)data;
			if (data.IsBoolean) return (bool)data;
			if (data.IsInt) return (long)(int)data;
			if (data.IsLong) return (long)data;
			if (data.IsDouble) return (double)data;
			return null;
		}

		internal static object Copy(object node)
		{
			var dict = node as Dictionary<string, object>;
			if (dict == null) {
				return node;
			}
			var copy = new Dictionary<string, object>();
			foreach (var kv in dict) {
				copy[kv.Key] = Copy(kv.Value);
			}
			return copy;
		}

		internal static int CompareKeys(string a, string b)
		{
			int ia, ib;
			bool na = int.TryParse(a, out ia), nb = int.TryParse(b, out ib);
			if (na && nb) return ia.CompareTo(ib);
			if (na != nb) return na ? -1 : 1;
			return string.CompareOrdinal(a, b);
		}
	}
}
