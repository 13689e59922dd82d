// Stand-in for the Unity engine's Profiler: memory figures from the .NET heap; samples are no-ops.
namespace UnityEngine
{
	public static class Profiler
	{
		public static bool enabled { get; set; }
		public static long usedHeapSize => System.GC.GetTotalMemory(false);
		public static void BeginSample(string name) { }
		public static void EndSample() { }
	}
}
