// Stand-in for the Unity engine's SystemInfo: a plain test device; deviceUniqueIdentifier is a stable id
// kept in a file beside the saved prefs.
using System;
using System.IO;

namespace UnityEngine
{
	public enum DeviceType { Unknown, Handheld, Console, Desktop }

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
		public static string deviceName { get; set; } = "StandIn";
		public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
		public static string operatingSystem { get; set; } = "Android OS 7.0 / API-24";
		public static int systemMemorySize { get; set; } = 2048;
		public static int graphicsMemorySize { get; set; } = 512;
		public static string graphicsDeviceName { get; set; } = "StandIn GPU";
		public static string graphicsDeviceVendor { get; set; } = "StandIn";
		public static string graphicsDeviceVersion { get; set; } = "OpenGL ES 2.0";
		public static int graphicsShaderLevel => 30;
		public static int processorCount => Environment.ProcessorCount;
		public static string processorType => "ARMv7";
		public static int maxTextureSize => 4096;
		public static bool supportsImageEffects => false;
		public static bool supportsRenderTextures => true;
		public static bool supportsAccelerometer => true;
		public static bool supportsVibration => true;
	}
}
