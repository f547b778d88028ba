// Stand-in for the Unity engine's Camera and Light (not the real engine): the camera maps world and screen points from its pose and Screen's size; nothing is drawn.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;

		/// The first enabled camera tagged MainCamera, else the first enabled camera.
		public static Camera main {
			get {
				Camera first = null;
				foreach (Camera c in Object.FindObjectsOfType<Camera>()) {
					if (!c.isActiveAndEnabled) {
						continue;
					}
					if (c.CompareTag("MainCamera")) {
						return c;
					}
					if (first == null) {
						first = c;
					}
				}
				return first;
			}
		}

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		/// Half the visible width and height at distance depth in front of the camera.
		Vector2 HalfView(float depth)
		{
			float halfHeight = orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
			return new Vector2(halfHeight * aspect, halfHeight);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfView(local.z);
			return new Vector3((local.x / half.x + 1f) / 2f * pixelWidth, (local.y / half.y + 1f) / 2f * pixelHeight, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfView(position.z);
			Vector3 local = new Vector3((position.x / pixelWidth * 2f - 1f) * half.x, (position.y / pixelHeight * 2f - 1f) * half.y, position.z);
			return transform.position + transform.rotation * local;
		}
	}

	public class Light : Behaviour
	{
	}
}
