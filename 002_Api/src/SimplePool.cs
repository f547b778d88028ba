using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one instance per Resources path: the first request instantiates the prefab, later ones
/// return the same object, active again.
/// </summary>
public class SimplePool
{
	private Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();

	public GameObject GetObject(string resourcePath)
	{
		GameObject go;
		if (!objects.TryGetValue(resourcePath, out go) || go == null) {
			go = Object.Instantiate(Resources.Load<GameObject>(resourcePath));
			go.name = resourcePath.Substring(resourcePath.LastIndexOf('/') + 1);
			objects[resourcePath] = go;
		}
		go.SetActive(true);
		return go;
	}
}
