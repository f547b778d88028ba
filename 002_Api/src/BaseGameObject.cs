using UnityEngine;

/// <summary>
/// Base of the screens and managers that take key presses. InputManager sends a key to
/// ProcessKey; a handler returns true when it used the key.
/// </summary>
public class BaseGameObject : MonoBehaviour
{
	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	public virtual bool ProcessKey(KeyCode key)
	{
		return false;
	}
}
