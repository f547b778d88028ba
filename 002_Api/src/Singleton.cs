/*
 * Gives each subclass its own static Instance: the latest Awake sets it, and otherwise a scene
 * search fills it.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>();
			}
			return _instance;
		}
	}

	public virtual void Awake()
	{
		_instance = this as T;
	}
}
