// Stand-in for the NorteNia.Utilities library: DictionaryExtensions, typed reads from the
// dictionaries that the JSON decoders give (Commons.StreamingJsonDecoder, Facebook.MiniJSON), and
// ThreadUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace NorteNia.Utilities
{
	public static class DictionaryExtensions
	{
		/// <summary>
		/// A missing key, a null value or a value that is not a number gives def. Numbers of
		/// any type and numeric strings are converted; a fraction is cut off.
		/// </summary>
		public static int GetInt(this Dictionary<string, object> dict, string key, int def = 0)
		{
			long v;
			return ToLong(Get(dict, key), out v) ? (int)v : def;
		}

		public static long GetLong(this Dictionary<string, object> dict, string key, long def = 0)
		{
			long v;
			return ToLong(Get(dict, key), out v) ? v : def;
		}

		/// <summary>A missing key or a null value gives def; other values give their text.</summary>
		public static string GetString(this Dictionary<string, object> dict, string key, string def = "")
		{
			object v = Get(dict, key);
			if (v == null)
				return def;
			return Convert.ToString(v, CultureInfo.InvariantCulture);
		}

		/// <summary>Null when the key is missing or holds no array; a List is copied.</summary>
		public static ArrayList GetArray(this Dictionary<string, object> dict, string key)
		{
			object v = Get(dict, key);
			if (v is ArrayList)
				return (ArrayList)v;
			if (v is IList)
				return new ArrayList((IList)v);
			return null;
		}

		/// <summary>Null when the key is missing or holds no object.</summary>
		public static Dictionary<string, object> GetDict(this Dictionary<string, object> dict, string key)
		{
			return Get(dict, key) as Dictionary<string, object>;
		}

		/// <summary>The object under key with each value as text; null when there is none.</summary>
		public static Dictionary<string, string> GetDictionaryString(this Dictionary<string, object> dict, string key)
		{
			Dictionary<string, object> d = GetDict(dict, key);
			if (d == null)
				return null;
			var res = new Dictionary<string, string>();
			foreach (string k in d.Keys)
				res[k] = GetString(d, k, null);
			return res;
		}

		/// <summary>The object under key with each value as an int; null when there is none.</summary>
		public static Dictionary<string, int> GetDictionaryInt(this Dictionary<string, object> dict, string key)
		{
			Dictionary<string, object> d = GetDict(dict, key);
			if (d == null)
				return null;
			var res = new Dictionary<string, int>();
			foreach (string k in d.Keys)
				res[k] = GetInt(d, k);
			return res;
		}

		static object Get(Dictionary<string, object> dict, string key)
		{
			object v;
			return dict.TryGetValue(key, out v) ? v : null;
		}

		static bool ToLong(object v, out long res)
		{
			res = 0;
			double d;
			if (v is string)
			{
				if (long.TryParse((string)v, NumberStyles.Integer, CultureInfo.InvariantCulture, out res))
					return true;
				if (!double.TryParse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
					return false;
				res = (long)d;
				return true;
			}
			if (v is double || v is float)
				res = (long)Convert.ToDouble(v);
			else if (v is IConvertible)
				res = Convert.ToInt64(v);
			else
				return false;
			return true;
		}
	}

	/// <summary>
	/// The library's worker threads. The stand-in starts none, so Dispose has none to stop.
	/// </summary>
	public static class ThreadUtility
	{
		public static void Dispose()
		{
		}
	}
}
