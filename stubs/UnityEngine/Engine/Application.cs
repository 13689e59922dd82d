// Stand-in for the Unity engine's Application: paths, platform, language, network state, Quit (a flag the
// host's loop reads), OpenURL (logged).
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

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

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

		public static string temporaryCachePath { get { string p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; } }
		public static string dataPath => AppContext.BaseDirectory;
		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
		public static bool isWebPlayer => false;
		public static bool genuine => true;
		public static bool genuineCheckAvailable => false;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static string version { get; set; } = "1.0";
		public static string bundleIdentifier { get; set; } = "com.example.game";
		public static string identifier => bundleIdentifier;
		public static string productName { get; set; } = "Game";
		public static string companyName { get; set; } = "Company";
		public static string unityVersion => "5.6.0f1";
		public static string cloudProjectId => "";
		public static bool isShowingSplashScreen => false;

		public static int loadedLevel { get; private set; }
		public static string loadedLevelName { get; private set; } = "Main";
		public static bool isLoadingLevel => false;
		public static int levelCount => 1;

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
		public static void LoadLevel(int index) { loadedLevel = index; Debug.Log("Application.LoadLevel: " + index); }
		public static void LoadLevel(string name) { loadedLevelName = name; Debug.Log("Application.LoadLevel: " + name); }
		public static void ExternalCall(string functionName, params object[] args) { }
		public static bool CanStreamedLevelBeLoaded(int levelIndex) => true;

		internal static void ResetState()
		{
			OpenedURLs.Clear();
			loadedLevel = 0;
			loadedLevelName = "Main";
		}
	}
}
