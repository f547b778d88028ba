// Stand-in for the Unity engine's Time (not the real engine): game time advanced by the host's frames; real time is the sum of the frames' unscaled deltas.
namespace UnityEngine
{
	public static class Time
	{
		static float m_Time, m_DeltaTime, m_FixedTime;
		static bool inFixedStep;

		/// Scaled seconds since the start (the fixed-step time inside FixedUpdate).
		public static float time { get { return inFixedStep ? m_FixedTime : m_Time; } }

		/// This frame's scaled duration (Time.fixedDeltaTime inside FixedUpdate).
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : m_DeltaTime; } }

		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void BeginFrame(float unscaledDelta)
		{
			frameCount++;
			unscaledDeltaTime = unscaledDelta;
			unscaledTime += unscaledDelta;
			realtimeSinceStartup += unscaledDelta;
			m_DeltaTime = unscaledDelta * timeScale;
			m_Time += m_DeltaTime;
		}

		internal static void BeginFixed()
		{
			m_FixedTime += fixedDeltaTime;
			inFixedStep = true;
		}

		internal static void EndFixed()
		{
			inFixedStep = false;
		}

		internal static void Reset()
		{
			m_Time = m_DeltaTime = m_FixedTime = 0f;
			inFixedStep = false;
			unscaledDeltaTime = unscaledTime = realtimeSinceStartup = 0f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
