using UnityEngine;

/// <summary>
/// A collider on the "Wall" layer. A wall raised by a skill keeps that skill's AttackBox in ab, so
/// its owner's own attacks pass through it; map walls leave ab empty.
/// </summary>
public class Wall : MonoBehaviour
{
	public AttackBox ab;
}
