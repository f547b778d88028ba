using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses copies of prefabs: a copy is handed out again once it has been deactivated. Prefabs
/// loaded by path are kept in POOLprefab. Copies keep the prefab's name, since the game looks
/// characters and skills up by object name.
/// </summary>
public static class PoolManager
{
	public static Dictionary<string, GameObject> POOLprefab = new Dictionary<string, GameObject>();

	static Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

	/// <summary>
	/// Makes a new copy of prefab and adds it to the prefab's pool.
	/// </summary>
	public static GameObject InitObject(GameObject prefab)
	{
		List<GameObject> pool;
		if (!pools.TryGetValue(prefab, out pool)) {
			pool = new List<GameObject>();
			pools.Add(prefab, pool);
		}
		GameObject obj = Object.Instantiate(prefab);
		obj.name = prefab.name;
		pool.Add(obj);
		return obj;
	}

	public static GameObject GetObject(string resourcePath, bool active = true)
	{
		GameObject prefab;
		if (!POOLprefab.TryGetValue(resourcePath, out prefab)) {
			prefab = Resources.Load<GameObject>(resourcePath);
			POOLprefab.Add(resourcePath, prefab);
		}
		return GetObject(prefab, active);
	}

	/// <summary>
	/// Hands out an inactive pooled copy of prefab, or a new copy when all are in use. With active
	/// the copy is switched on; otherwise it is left as it is for the caller to switch on.
	/// </summary>
	public static GameObject GetObject(GameObject prefab, bool active = true)
	{
		GameObject obj = null;
		List<GameObject> pool;
		if (pools.TryGetValue(prefab, out pool)) {
			pool.RemoveAll(o => o == null);
			for (int i = 0; i < pool.Count; i++) {
				if (!pool[i].activeSelf) {
					obj = pool[i];
					break;
				}
			}
		}
		if (obj == null) {
			obj = InitObject(prefab);
		}
		if (active) {
			obj.SetActive(true);
		}
		return obj;
	}

	/// <summary>
	/// Destroys every pooled copy and forgets the prefabs, before a new match is set up.
	/// </summary>
	public static void Clear()
	{
		foreach (List<GameObject> pool in pools.Values) {
			for (int i = 0; i < pool.Count; i++) {
				if (pool[i] != null) {
					Object.Destroy(pool[i]);
				}
			}
		}
		pools.Clear();
		POOLprefab.Clear();
	}
}
