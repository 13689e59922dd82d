// Stand-in for the Unity engine's SystemInfo: a plain test device; deviceUniqueIdentifier is a stable id
// kept in a file beside the saved prefs.
using System;
using System.IO;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "device_id.txt");
				try
				{
					if (File.Exists(path)) { string id = File.ReadAllText(path).Trim(); if (id.Length > 0) return id; }
					string nid = Guid.NewGuid().ToString("N");
					File.WriteAllText(path, nid);
					return nid;
				}
				catch (IOException) { return "0123456789abcdef0123456789abcdef"; }
			}
		}
		public static string deviceModel { get; set; } = "StandIn Phone";
		public static string operatingSystem { get; set; } = "Android OS 7.0 / API-24";
		public static int systemMemorySize { get; set; } = 2048;
		public static int graphicsMemorySize { get; set; } = 512;
		public static string graphicsDeviceName { get; set; } = "StandIn GPU";
	}
}
