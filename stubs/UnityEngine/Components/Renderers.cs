// Stand-in for the Unity engine's renderers and particle system (not the real engine): they keep materials, sprites, points and play state; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;

		Material[] m_Materials = new Material[0];
		// Materials this renderer copied for itself on reading .material(s), as Unity does.
		readonly List<Material> ownInstances = new List<Material>();

		public Material[] sharedMaterials {
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		public Material material {
			get { return m_Materials.Length > 0 ? OwnInstance(0) : null; }
			set { SetFirst(value); }
		}

		public Material[] materials {
			get {
				for (int i = 0; i < m_Materials.Length; i++) {
					OwnInstance(i);
				}
				return (Material[])m_Materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		void SetFirst(Material m)
		{
			if (m_Materials.Length == 0) {
				m_Materials = new Material[1];
			}
			m_Materials[0] = m;
		}

		Material OwnInstance(int i)
		{
			Material m = m_Materials[i];
			if (m == null || ownInstances.Contains(m)) {
				return m;
			}
			Material copy = new Material(m);
			copy.name = m.name + " (Instance)";
			ownInstances.Add(copy);
			m_Materials[i] = copy;
			return copy;
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = { Vector3.zero, Vector3.forward };
		public float startWidth = 1f;
		public float endWidth = 1f;
		public float widthMultiplier = 1f;

		public void SetPosition(int index, Vector3 position)
		{
			positions[index] = position;
		}

	}

	public class TrailRenderer : Renderer
	{
		readonly List<Vector3> points = new List<Vector3>();

		public int positionCount { get { return points.Count; } }

		public void AddPosition(Vector3 position)
		{
			points.Add(position);
		}

		public void Clear()
		{
			points.Clear();
		}
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	/// Play state only, in scaled time: a looping system plays until Stop; one that does not loop ends by itself.
	public class ParticleSystem : Component
	{
		public bool loop = true;
		public float duration = 5f;
		public float startLifetime = 5f;
		public float startSize = 1f;
		public int maxParticles = 1000;

		[System.NonSerialized] bool playing;
		[System.NonSerialized] float playStartTime;
		[System.NonSerialized] float clearedAt = float.NegativeInfinity;

		/// After its emission ends, a system that does not loop stays playing while the last particles live, unless Clear removed them.
		public bool isPlaying {
			get {
				if (!playing || !gameObject.activeInHierarchy) {
					return false;
				}
				float emissionEnd = playStartTime + duration;
				return loop || Time.time < emissionEnd || (Time.time < emissionEnd + startLifetime && clearedAt < emissionEnd);
			}
		}

		List<ParticleSystem> Systems(bool withChildren)
		{
			var list = new List<ParticleSystem>();
			if (withChildren) {
				list.AddRange(GetComponentsInChildren<ParticleSystem>());
			} else {
				list.Add(this);
			}
			return list;
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) {
				if (!ps.isPlaying) {
					ps.playing = true;
					ps.playStartTime = Time.time;
				}
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) {
				ps.playing = false;
			}
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) {
				ps.clearedAt = Time.time;
			}
		}
	}
}
