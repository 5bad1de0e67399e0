// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
namespace UnityEngine
{
	// Advanced by PlayerLoop.Step, one frame at a time.
	public static class Time
	{
		static float s_time;
		static float s_deltaTime;
		static int s_frameCount;
		static float s_realtimeSinceStartup;
		static float s_unscaledTime;
		static float s_levelLoadTime;

		public static float time
		{
			get { return s_time; }
		}

		public static float deltaTime
		{
			get { return s_deltaTime; }
		}

		public static int frameCount
		{
			get { return s_frameCount; }
		}

		public static float realtimeSinceStartup
		{
			get { return s_realtimeSinceStartup; }
		}

		public static float unscaledTime
		{
			get { return s_unscaledTime; }
		}

		public static float timeSinceLevelLoad
		{
			get { return s_time - s_levelLoadTime; }
		}

		internal static void Advance(float deltaTime)
		{
			s_frameCount++;
			s_deltaTime = deltaTime;
			s_time += deltaTime;
			s_unscaledTime += deltaTime;
			// In this stub, realtimeSinceStartup advances only by each given frame delta, unlike
			// Unity, where it follows the real clock.
			s_realtimeSinceStartup += deltaTime;
		}

		internal static void LevelLoaded()
		{
			s_levelLoadTime = s_time;
		}

		internal static void ResetState()
		{
			s_time = 0.0f;
			s_deltaTime = 0.0f;
			s_frameCount = 0;
			s_realtimeSinceStartup = 0.0f;
			s_unscaledTime = 0.0f;
			s_levelLoadTime = 0.0f;
		}
	}
}
