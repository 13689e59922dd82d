// Stand-in for the Unity engine's Screen: the display's size and density, set by the host.
namespace UnityEngine
{
	public static class SleepTimeout
	{
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		static int s_Width = 1024, s_Height = 768;

		public static int width => s_Width;
		public static int height => s_Height;
		public static float dpi { get; set; } = 160f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		/// Host side: the screen's size in pixels.
		public static void SetSize(int width, int height) { s_Width = width; s_Height = height; }

		internal static void Reset()
		{
			s_Width = 1024; s_Height = 768; dpi = 160f; sleepTimeout = SleepTimeout.SystemSetting;
		}
	}
}
