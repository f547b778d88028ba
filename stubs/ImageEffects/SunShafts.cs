// Stand-in for Standard Assets' SunShafts image effect (not the real one): a component that can be enabled; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class SunShafts : MonoBehaviour
	{
	}
}
