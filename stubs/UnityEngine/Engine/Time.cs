// Stand-in for the Unity engine's Time: game time advanced by a fixed step per frame (EngineLoop.FrameStep).
namespace UnityEngine
{
	public static class Time
	{
		static float s_TimeScale = 1f;

		public static float time { get; private set; }
		public static float deltaTime => EngineLoop.FrameStep * s_TimeScale;
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float step)
		{
			time += step * s_TimeScale;
			unscaledTime += step;
			realtimeSinceStartup += step;
			frameCount++;
		}

		internal static void Reset()
		{
			time = 0f; unscaledTime = 0f; realtimeSinceStartup = 0f; frameCount = 0; s_TimeScale = 1f;
		}
	}
}
