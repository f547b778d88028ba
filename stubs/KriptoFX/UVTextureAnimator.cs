// Stand-in for KriptoFX's UVTextureAnimator (effect-pack script that scrolls a sprite sheet); not the real thing.
using UnityEngine;

public class UVTextureAnimator : MonoBehaviour
{
	// Sheet frames per second.
	public float Fps = 32;
}
