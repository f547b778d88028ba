// Stand-in for the Unity engine's 2D physics (not the real engine): colliders as axis-aligned boxes and circles in world space, box casts, and trigger messages each fixed step.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		public Rigidbody2D attachedRigidbody {
			get { return GetComponentInParent<Rigidbody2D>(); }
		}

		internal bool isLive {
			get { return this != null && enabled && gameObject.activeInHierarchy; }
		}

		internal Vector2 worldCenter {
			get { return transform.TransformPoint(offset); }
		}

		/// Half size of the world-space box around the shape (rotation is not applied).
		internal abstract Vector2 worldHalfExtents { get; }

		internal abstract Vector2 ClosestPoint(Vector2 p);

		public Bounds bounds {
			get { return new Bounds(worldCenter, worldHalfExtents * 2f); }
		}

		public bool IsTouching(Collider2D collider)
		{
			// The overlap is tested at the moment of the call, unlike Unity, which answers from
			// the contacts found at the last physics step.
			return isLive && collider != null && collider.isLive && Physics2D.Overlaps(this, collider);
		}

		internal static Vector2 AbsScale(Transform t)
		{
			Vector3 s = t.lossyScale;
			return new Vector2(Math.Abs(s.x), Math.Abs(s.y));
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal override Vector2 worldHalfExtents {
			get { return Vector2.Scale(size, AbsScale(transform)) * 0.5f; }
		}

		internal override Vector2 ClosestPoint(Vector2 p)
		{
			Vector2 c = worldCenter, h = worldHalfExtents;
			return new Vector2(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y));
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal float worldRadius {
			get {
				Vector2 s = AbsScale(transform);
				return radius * Math.Max(s.x, s.y);
			}
		}

		internal override Vector2 worldHalfExtents {
			get { return new Vector2(worldRadius, worldRadius); }
		}

		internal override Vector2 ClosestPoint(Vector2 p)
		{
			Vector2 c = worldCenter;
			Vector2 d = p - c;
			float r = worldRadius;
			return d.sqrMagnitude <= r * r ? p : c + d.normalized * r;
		}
	}

	/// <summary>
	/// Holds velocities only: nothing in this stub moves a body by them, unlike Unity, whose
	/// physics steps move a Rigidbody2D by its velocity.
	/// </summary>
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public float distance { get; internal set; }

		public Transform transform {
			get { return collider != null ? collider.transform : null; }
		}

		public static implicit operator bool(RaycastHit2D hit)
		{
			return hit.collider != null;
		}
	}

	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		static readonly Dictionary<Type, MethodInfo> triggerEnterMethods = new Dictionary<Type, MethodInfo>();

		static List<Collider2D> LiveColliders()
		{
			var list = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>()) {
				if (c.isLive) {
					list.Add(c);
				}
			}
			return list;
		}

		internal static bool Overlaps(Collider2D a, Collider2D b)
		{
			var ca = a as CircleCollider2D;
			var cb = b as CircleCollider2D;
			if (ca != null) {
				float r = ca.worldRadius;
				return (b.ClosestPoint(ca.worldCenter) - ca.worldCenter).sqrMagnitude <= r * r;
			}
			if (cb != null) {
				return Overlaps(b, a);
			}
			Vector2 d = a.worldCenter - b.worldCenter;
			Vector2 h = a.worldHalfExtents + b.worldHalfExtents;
			return Math.Abs(d.x) <= h.x && Math.Abs(d.y) <= h.y;
		}

		/// Sweeps an axis-aligned box (the game casts only at angle 0) and returns every live collider on the layers it meets, nearest first; colliders the box starts in are hit at distance 0.
		public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			// The angle argument is never read, unlike Unity, which turns the box by it.
			Vector2 dir = direction.normalized;
			Vector2 half = size * 0.5f;
			var hits = new List<RaycastHit2D>();
			foreach (Collider2D c in LiveColliders()) {
				if ((layerMask & (1 << c.gameObject.layer)) == 0) {
					continue;
				}
				float t = SweepBox(origin, half, dir, c);
				if (t < 0f || t > distance) {
					continue;
				}
				Vector2 at = origin + dir * t;
				Vector2 boxPoint = new Vector2(Mathf.Clamp(c.worldCenter.x, at.x - half.x, at.x + half.x), Mathf.Clamp(c.worldCenter.y, at.y - half.y, at.y + half.y));
				RaycastHit2D hit = new RaycastHit2D();
				hit.collider = c;
				hit.distance = t;
				hit.point = c.ClosestPoint(boxPoint);
				hits.Add(hit);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		/// Distance along dir at which a box of half size half first meets the collider, 0 if it starts inside, -1 if never.
		static float SweepBox(Vector2 origin, Vector2 half, Vector2 dir, Collider2D c)
		{
			Vector2 center = c.worldCenter;
			var circle = c as CircleCollider2D;
			if (circle == null) {
				return RayBox(origin, dir, center, half + c.worldHalfExtents);
			}
			float r = circle.worldRadius;
			float best = Min(RayBox(origin, dir, center, half + new Vector2(r, 0f)), RayBox(origin, dir, center, half + new Vector2(0f, r)));
			for (int sx = -1; sx <= 1; sx += 2) {
				for (int sy = -1; sy <= 1; sy += 2) {
					best = Min(best, RayCircle(origin, dir, center + new Vector2(sx * half.x, sy * half.y), r));
				}
			}
			return best;
		}

		static float Min(float a, float b)
		{
			if (a < 0f) {
				return b;
			}
			return b < 0f ? a : Math.Min(a, b);
		}

		static float RayBox(Vector2 o, Vector2 d, Vector2 c, Vector2 h)
		{
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			for (int i = 0; i < 2; i++) {
				float lo = c[i] - h[i], hi = c[i] + h[i];
				if (Math.Abs(d[i]) < 1E-9f) {
					if (o[i] < lo || o[i] > hi) {
						return -1f;
					}
					continue;
				}
				float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
				tMin = Math.Max(tMin, Math.Min(t1, t2));
				tMax = Math.Min(tMax, Math.Max(t1, t2));
			}
			if (tMax < tMin || tMax < 0f) {
				return -1f;
			}
			return Math.Max(tMin, 0f);
		}

		static float RayCircle(Vector2 o, Vector2 d, Vector2 c, float r)
		{
			Vector2 m = o - c;
			float cc = m.sqrMagnitude - r * r;
			if (cc <= 0f) {
				return 0f;
			}
			float b = Vector2.Dot(m, d);
			float disc = b * b - cc;
			if (b > 0f || disc < 0f) {
				return -1f;
			}
			return -b - (float)Math.Sqrt(disc);
		}

		/// Called by the engine loop after each fixed step: sends OnTriggerEnter2D for pairs of live colliders, one of them a trigger, that began to overlap.
		internal static void Step()
		{
			List<Collider2D> live = LiveColliders();
			var now = new HashSet<(Collider2D, Collider2D)>();
			var entered = new List<(Collider2D, Collider2D)>();
			for (int i = 0; i < live.Count; i++) {
				for (int j = i + 1; j < live.Count; j++) {
					Collider2D a = live[i], b = live[j];
					// Only pairs with a trigger are checked, and no Rigidbody2D is needed, unlike
					// Unity, where a pair with no Rigidbody2D makes no contact; only
					// OnTriggerEnter2D is sent here, with none of the Stay, Exit or collision
					// messages Unity also sends.
					if (!a.isTrigger && !b.isTrigger) {
						continue;
					}
					if (!Overlaps(a, b)) {
						continue;
					}
					Rigidbody2D ra = a.attachedRigidbody;
					if (ra != null && ra == b.attachedRigidbody) {
						continue;
					}
					now.Add((a, b));
					if (!touching.Contains((a, b)) && !touching.Contains((b, a))) {
						entered.Add((a, b));
					}
				}
			}
			touching = now;
			foreach (var pair in entered) {
				// As in Unity, a collider switched off by an earlier callback of the step gets no more.
				if (!pair.Item1.isLive || !pair.Item2.isLive) {
					continue;
				}
				SendTriggerEnter(pair.Item1, pair.Item2);
				SendTriggerEnter(pair.Item2, pair.Item1);
			}
		}

		/// As in Unity, the message goes to every script on the collider's object and on its rigidbody's object, enabled or not.
		static void SendTriggerEnter(Collider2D self, Collider2D other)
		{
			if (self == null || other == null) {
				return;
			}
			var targets = new List<GameObject> { self.gameObject };
			Rigidbody2D rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) {
				targets.Add(rb.gameObject);
			}
			foreach (GameObject go in targets) {
				foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) {
					MethodInfo m = FindTriggerEnter(mb.GetType());
					if (m == null) {
						continue;
					}
					try {
						m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { other });
					} catch (TargetInvocationException e) {
						Debug.LogException(e.InnerException);
					}
				}
			}
		}

		static MethodInfo FindTriggerEnter(Type type)
		{
			MethodInfo found;
			if (triggerEnterMethods.TryGetValue(type, out found)) {
				return found;
			}
			for (Type t = type; t != null && found == null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					ParameterInfo[] ps = m.GetParameters();
					if (m.Name == "OnTriggerEnter2D" && (ps.Length == 0 || ps.Length == 1 && ps[0].ParameterType == typeof(Collider2D))) {
						found = m;
						break;
					}
				}
			}
			triggerEnterMethods[type] = found;
			return found;
		}
	}
}
