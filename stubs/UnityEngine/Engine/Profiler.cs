// Stand-in for the Unity engine's Profiler: memory figures from the .NET heap.
namespace UnityEngine
{
	public static class Profiler
	{
		public static long usedHeapSize => System.GC.GetTotalMemory(false);
	}
}
