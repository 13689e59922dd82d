// Stand-in for the UniSeks.Utilities library: the same DictionaryExtensions and ThreadUtility as
// NorteNia.Utilities, under the name that some of the game's files open.
using System.Collections;
using System.Collections.Generic;

namespace UniSeks.Utilities
{
	public static class DictionaryExtensions
	{
		public static int GetInt(this Dictionary<string, object> dict, string key, int def = 0)
		{
			return NorteNia.Utilities.DictionaryExtensions.GetInt(dict, key, def);
		}

		public static string GetString(this Dictionary<string, object> dict, string key, string def = "")
		{
			return NorteNia.Utilities.DictionaryExtensions.GetString(dict, key, def);
		}

		public static ArrayList GetArray(this Dictionary<string, object> dict, string key)
		{
			return NorteNia.Utilities.DictionaryExtensions.GetArray(dict, key);
		}

		public static Dictionary<string, object> GetDict(this Dictionary<string, object> dict, string key)
		{
			return NorteNia.Utilities.DictionaryExtensions.GetDict(dict, key);
		}
	}

	public static class ThreadUtility
	{
		public static void Dispose()
		{
			NorteNia.Utilities.ThreadUtility.Dispose();
		}
	}
}
