// Stand-in for Spine's SkeletonGraphic (not the real one): a UI graphic holding its material; no skeleton is animated or drawn.
using UnityEngine.UI;

namespace Spine.Unity
{
	public class SkeletonGraphic : MaskableGraphic
	{
	}
}
