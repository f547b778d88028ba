using UnityEngine;

/// <summary>
/// Marks the root of the match scene's UI; GameManager keeps a reference to it.
/// </summary>
public class UIRoot : MonoBehaviour
{
}
