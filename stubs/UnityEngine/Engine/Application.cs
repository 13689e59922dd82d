// Stand-in for the Unity engine's Application: paths, platform, language, Quit (a flag the host's loop
// reads), OpenURL (logged).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
	}

	public static class Application
	{
		static string s_PersistentDataPath;
		/// <summary>
		/// By default this is one fixed folder under the system temp path for every app, whereas
		/// Unity gives each application its own folder.
		/// </summary>
		static readonly string s_DefaultDataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");

		static string s_Created;
		public static string persistentDataPath
		{
			get
			{
				string p = s_PersistentDataPath ?? s_DefaultDataPath;
				if (s_Created != p) { Directory.CreateDirectory(p); s_Created = p; }
				return p;
			}
		}
		/// Host side: the folder that persistentDataPath names (PlayerPrefs live there).
		public static void SetPersistentDataPath(string path)
		{
			PlayerPrefs.Reload();
			s_PersistentDataPath = path;
		}

		/// <summary>
		/// This is settable and defaults to Android whatever machine runs it; Unity's is read-only
		/// and reports the real platform.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static int targetFrameRate { get; set; } = -1;
		public static string version { get; set; } = "1.0";
		public static string bundleIdentifier { get; set; } = "com.example.game";

		/// URLs that OpenURL was given, oldest first.
		public static readonly List<string> OpenedURLs = new List<string>();

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineLoop.QuitRequested = true;
			PlayerPrefs.Save();
		}
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
			OpenedURLs.Add(url);
		}

		internal static void ResetState()
		{
			OpenedURLs.Clear();
		}
	}
}
