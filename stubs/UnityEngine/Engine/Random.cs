// Stand-in for the Unity engine's Random: int Range excludes the max, float Range includes it.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Rng = new System.Random();

		public static void InitState(int seed) { s_Rng = new System.Random(seed); }

		public static int Range(int min, int max) => max <= min ? min : s_Rng.Next(min, max);
		public static float Range(float min, float max) => min + (float)s_Rng.NextDouble() * (max - min);
	}
}
