// Stand-in for the Unity engine's PlayerPrefs: int/float/string values kept in a JSON file
// (PlayerPrefs.json under Application.persistentDataPath), written by Save, after each frame and at exit.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}

		/// <summary>
		/// Every call takes this lock, so these prefs can be used from any thread, unlike Unity,
		/// which throws when PlayerPrefs is called off the main thread.
		/// </summary>
		static readonly object s_Lock = new object();
		static Store s_Store;
		static string s_LoadedFrom;
		static bool s_Dirty;

		static PlayerPrefs() { AppDomain.CurrentDomain.ProcessExit += (s, e) => Save(); }

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Store Data
		{
			get
			{
				string path = FilePath;
				if (s_Store != null && s_LoadedFrom == path) return s_Store;
				s_Store = null;
				try { if (File.Exists(path)) s_Store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)); }
				catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + path + ": " + e.Message); }
				s_Store ??= new Store();
				s_Store.ints ??= new Dictionary<string, int>();
				s_Store.floats ??= new Dictionary<string, float>();
				s_Store.strings ??= new Dictionary<string, string>();
				s_LoadedFrom = path;
				s_Dirty = false;
				return s_Store;
			}
		}

		static void Remove(Store d, string key) { d.ints.Remove(key); d.floats.Remove(key); d.strings.Remove(key); }

		public static void SetInt(string key, int value) { lock (s_Lock) { Store d = Data; Remove(d, key); d.ints[key] = value; s_Dirty = true; } }
		public static void SetFloat(string key, float value) { lock (s_Lock) { Store d = Data; Remove(d, key); d.floats[key] = value; s_Dirty = true; } }
		public static void SetString(string key, string value) { lock (s_Lock) { Store d = Data; Remove(d, key); d.strings[key] = value ?? ""; s_Dirty = true; } }

		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) { lock (s_Lock) return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) { lock (s_Lock) return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }

		public static bool HasKey(string key) { lock (s_Lock) { Store d = Data; return d.ints.ContainsKey(key) || d.floats.ContainsKey(key) || d.strings.ContainsKey(key); } }
		public static void DeleteKey(string key) { lock (s_Lock) { Remove(Data, key); s_Dirty = true; } }

		public static void Save()
		{
			lock (s_Lock)
			{
				if (s_Store == null || !s_Dirty) return;
				try
				{
					Directory.CreateDirectory(Path.GetDirectoryName(s_LoadedFrom));
					string tmp = s_LoadedFrom + ".tmp";
					File.WriteAllText(tmp, JsonConvert.SerializeObject(s_Store, Formatting.Indented));
					File.Move(tmp, s_LoadedFrom, true);
					s_Dirty = false;
				}
				catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot write " + s_LoadedFrom + ": " + e.Message); }
			}
		}

		/// Saves what is pending and forgets the cache, so the next read loads the file again.
		internal static void Reload() { lock (s_Lock) { Save(); s_Store = null; s_LoadedFrom = null; } }
	}
}
