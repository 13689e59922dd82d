// Shared by the stand-ins for Facebook.MiniJSON and Commons.StreamingJsonDecoder/Encoder: turns
// JSON text into plain .NET values (and back) through Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Plugins
{
	internal static class JsonTree
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			DateParseHandling = DateParseHandling.None,
			FloatParseHandling = FloatParseHandling.Double,
		};

		/// <summary>
		/// Objects become Dictionary&lt;string, object&gt;; arrays become an ArrayList or a
		/// List&lt;object&gt;; whole numbers an int when they fit and intsWhenTheyFit is set,
		/// else a long; other numbers a double. Malformed text gives null.
		/// </summary>
		public static object Parse(string json, bool arrayList, bool intsWhenTheyFit)
		{
			if (json == null)
				return null;
			JToken token;
			try
			{
				token = JsonConvert.DeserializeObject<JToken>(json, settings);
			}
			catch (JsonException)
			{
				return null;
			}
			return token == null ? null : ToPlain(token, arrayList, intsWhenTheyFit);
		}

		static object ToPlain(JToken token, bool arrayList, bool intsWhenTheyFit)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var dict = new Dictionary<string, object>();
					foreach (JProperty p in ((JObject)token).Properties())
						dict[p.Name] = ToPlain(p.Value, arrayList, intsWhenTheyFit);
					return dict;
				case JTokenType.Array:
					IList list = arrayList ? new ArrayList() : new List<object>();
					foreach (JToken item in (JArray)token)
						list.Add(ToPlain(item, arrayList, intsWhenTheyFit));
					return list;
				case JTokenType.Integer:
					object v = ((JValue)token).Value;
					if (v is System.Numerics.BigInteger big)
						return (double)big;
					long l = (long)v;
					if (intsWhenTheyFit && l >= int.MinValue && l <= int.MaxValue)
						return (int)l;
					return l;
				case JTokenType.Float:
					return Convert.ToDouble(((JValue)token).Value);
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return ((JValue)token).Value;
			}
		}

		public static string Write(object value)
		{
			return JsonConvert.SerializeObject(value);
		}
	}
}
