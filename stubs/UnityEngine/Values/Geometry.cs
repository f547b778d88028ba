// Stand-in for the Unity engine's Rect and Bounds (not the real engine): axis-aligned rectangles and boxes.
namespace UnityEngine
{
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
		{
		}

		public Vector2 position { get { return new Vector2(x, y); } }
		public Vector2 size { get { return new Vector2(width, height); } }
		public Vector2 center { get { return new Vector2(x + width / 2f, y + height / 2f); } }
		public Vector2 min { get { return new Vector2(xMin, yMin); } }
		public Vector2 max { get { return new Vector2(xMax, yMax); } }
		/// <summary>
		/// Takes the smaller edge, so flipped rects still give min below max and Contains accepts
		/// them; Unity's xMin is x itself and xMax is x + width, so with a negative width both
		/// differ.
		/// </summary>
		public float xMin { get { return Mathf.Min(x, x + width); } }
		public float xMax { get { return Mathf.Max(x, x + width); } }
		public float yMin { get { return Mathf.Min(y, y + height); } }
		public float yMax { get { return Mathf.Max(y, y + height); } }

		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			extents = size * 0.5f;
		}

		public Vector3 size {
			get { return extents * 2f; }
			set { extents = value * 0.5f; }
		}

		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		public bool Contains(Vector3 point)
		{
			Vector3 lo = min, hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}

		public override string ToString() { return string.Format("Center: {0}, Extents: {1}", center, extents); }
	}
}
