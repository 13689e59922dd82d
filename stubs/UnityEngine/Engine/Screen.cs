// Stand-in for the Unity engine's Screen: the display's size, density and orientation, set by the host.
namespace UnityEngine
{
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class Screen
	{
		static int s_Width = 1024, s_Height = 768;

		public static int width => s_Width;
		public static int height => s_Height;
		public static float dpi { get; set; } = 160f;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool fullScreen { get; set; } = true;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static bool showCursor { get; set; } = true;
		public static bool lockCursor { get; set; }
		public static Resolution currentResolution => new Resolution { width = s_Width, height = s_Height, refreshRate = 60 };
		public static Resolution[] resolutions => new[] { currentResolution };
		public static void SetResolution(int width, int height, bool fullscreen) { SetSize(width, height); fullScreen = fullscreen; }

		/// Host side: the screen's size in pixels.
		public static void SetSize(int width, int height) { s_Width = width; s_Height = height; }

		internal static void Reset()
		{
			s_Width = 1024; s_Height = 768; dpi = 160f; orientation = ScreenOrientation.LandscapeLeft; sleepTimeout = SleepTimeout.SystemSetting;
		}
	}
}
