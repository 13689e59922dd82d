// Stand-in for the Unity engine's Time: game time advanced by a fixed step per frame (EngineLoop.FrameStep).
namespace UnityEngine
{
	public static class Time
	{
		static float s_TimeScale = 1f;

		public static float time { get; private set; }
		public static float deltaTime => EngineLoop.FrameStep * s_TimeScale;
		public static float smoothDeltaTime => deltaTime;
		public static float unscaledDeltaTime => EngineLoop.FrameStep;
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad => time;
		public static float fixedTime => time;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static int frameCount { get; private set; }
		public static int captureFramerate { get; set; }
		public static float timeScale { get => s_TimeScale; set => s_TimeScale = value < 0f ? 0f : value; }

		internal static void Advance(float step)
		{
			time += step * s_TimeScale;
			unscaledTime += step;
			realtimeSinceStartup += step;
			frameCount++;
		}

		internal static void Reset()
		{
			time = 0f; unscaledTime = 0f; realtimeSinceStartup = 0f; frameCount = 0; s_TimeScale = 1f; fixedDeltaTime = 0.02f;
		}
	}
}
