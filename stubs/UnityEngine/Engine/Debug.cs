// Stand-in for the Unity engine's Debug: log lines to the console (stdout).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object s_Lock = new object();

		public static bool isDebugBuild { get; set; } = true;
		/// Where log lines go (the console's standard output unless the host sets another writer).
		public static TextWriter Output { get; set; } = Console.Out;
		/// Set to false to silence Debug.Log (warnings and errors still print).
		public static bool logEnabled { get; set; } = true;

		static void Write(string prefix, object message)
		{
			lock (s_Lock) Output.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}

		public static void Log(object message) { if (logEnabled) Write("", message); }
		public static void LogWarning(object message) => Write("Warning: ", message);
		public static void LogError(object message) => Write("Error: ", message);
		public static void LogException(Exception exception) => Write("Exception: ", exception);
	}
}
