using UnityEngine;

/// <summary>
/// Scene object of the match that GameManager turns on outside debug builds and off when the
/// debug panel shows; it holds no logic of its own.
/// </summary>
public class TestManager : MonoBehaviour
{
}
