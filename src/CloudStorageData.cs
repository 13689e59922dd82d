/*
 * Holds one cloud save record (storage id, xp, cri, savedata id and encoded save data) and
 * converts it to and from a bucket format: a "storageId" plus a "buckets" list of entries with
 * "id", "data" and "access", keyed "xp", "cri", "sid" and "sdata". ParseStorageGet takes a decoded
 * dictionary or a string. Strings starting with '{' are JSON-decoded and passed to the dictionary
 * overload; other non-empty strings are scanned with regexes. ToDictionary, ToJson and ToJSON
 * write the buckets back with access 7, without storageId.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityScript.Lang;
using Boo.Lang.Runtime;
using NorteNia.Utilities;
using Commons;

[Serializable]
public class CloudStorageData
{
	/// <summary>
	/// Filled from "storageId" and compared with the local storage id from PlayerPrefs.
	/// </summary>
	public string id;

	/// <summary>
	/// Used to choose between saves; level is derived from it.
	/// </summary>
	public int xp;

	/// <summary>
	/// Encoded player save from the "sdata" bucket, passed to SaveToFile on restore.
	/// </summary>
	public string data;

	public int cri;

	public string savedata_id;

	public CloudStorageData()
	{
	}

	/// <summary>
	/// A null payload gives null. Buckets with other ids are ignored, and missing ones leave
	/// defaults: null strings and 0 ints. For example, a bucket with id "xp" and data "1200" sets
	/// xp to 1200. int.Parse throws on non-numeric xp or cri data.
	/// </summary>
	public static CloudStorageData ParseStorageGet(Dictionary<string, object> payload)
	{
		float ticksInSeconds = GJCommon.GetTicksInSeconds();
		CloudStorageData result;
		if (RuntimeServices.EqualityOperator(payload, null))
		{
			result = null;
		}
		else
		{
			CloudStorageData cloudStorageData = new CloudStorageData();
			ticksInSeconds = GJCommon.GetTicksInSeconds();
			cloudStorageData.id = payload.GetString("storageId");
			ArrayList array = payload.GetArray("buckets");
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(array);
			while (enumerator.MoveNext())
			{
				object current = enumerator.Current;
				Dictionary<string, object> dictionary;
				if (!(current is Dictionary<string, object>))
				{
					// Entries that are not already dictionaries go through Boo's runtime coercion.
					current = RuntimeServices.Coerce(current, typeof(Dictionary<string, object>));
				}
				dictionary = (Dictionary<string, object>)current;
				string @string = dictionary.GetString("data");
				UnityRuntimeServices.Update(enumerator, dictionary);
				string string2 = dictionary.GetString("id");
				UnityRuntimeServices.Update(enumerator, dictionary);
				if (string2 == "sdata")
				{
					cloudStorageData.data = @string;
				}
				else if (string2 == "xp")
				{
					cloudStorageData.xp = int.Parse(@string);
				}
				else if (string2 == "cri")
				{
					cloudStorageData.cri = int.Parse(@string);
				}
				else if (string2 == "sid")
				{
					cloudStorageData.savedata_id = @string;
				}
			}
			UnityEngine.Debug.LogWarning(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Time spent #3: ", GJCommon.GetTicksInSeconds() - ticksInSeconds), " sec."));
			UnityEngine.Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Parsed: ", cloudStorageData.ToString()), ", parsed xp: "), cloudStorageData.xp));
			result = cloudStorageData;
		}
		return result;
	}

	public static CloudStorageData ParseStorageGet(string s)
	{
		UnityEngine.Debug.Log(RuntimeServices.op_Addition("ParseStorageGet: ", s));
		float ticksInSeconds = GJCommon.GetTicksInSeconds();
		CloudStorageData result;
		if (s == string.Empty)
		{
			result = null;
		}
		else if (s[0] == '{')
		{
			// The as-cast turns a non-dictionary decode result into null, which makes the
			// dictionary overload return null.
			result = CloudStorageData.ParseStorageGet(new StreamingJsonDecoder().Decode(s) as Dictionary<string, object>);
		}
		else
		{
			CloudStorageData cloudStorageData = new CloudStorageData();
			ticksInSeconds = GJCommon.GetTicksInSeconds();
			Regex regex = null;
			Match match = null;
			// Each pattern needs "id" before "data" in the same bucket and data without double
			// quotes; only the first match is used. For example, "id": "xp", "data": "1200" yields
			// xp 1200.
			regex = new Regex("\"storageId\" *: *\"([^\"]*)\"");
			match = regex.Match(s);
			if (match.Success)
			{
				cloudStorageData.id = match.Groups[1].Captures[0].ToString();
			}
			regex = new Regex("\"id\" *: *\"sdata\" *, *\"data\" *: *\"([^\"]*)\"");
			match = regex.Match(s);
			if (match.Success)
			{
				cloudStorageData.data = match.Groups[1].Captures[0].ToString();
			}
			regex = new Regex("\"id\" *: *\"xp\" *, *\"data\" *: *\"([^\"]*)\"");
			match = regex.Match(s);
			if (match.Success)
			{
				cloudStorageData.xp = int.Parse(match.Groups[1].Captures[0].ToString());
			}
			regex = new Regex("\"id\" *: *\"cri\" *, *\"data\" *: *\"([^\"]*)\"");
			match = regex.Match(s);
			if (match.Success)
			{
				cloudStorageData.cri = int.Parse(match.Groups[1].Captures[0].ToString());
			}
			regex = new Regex("\"id\" *: *\"sid\" *, *\"data\" *: *\"([^\"]*)\"");
			match = regex.Match(s);
			if (match.Success)
			{
				cloudStorageData.savedata_id = match.Groups[1].Captures[0].ToString();
			}
			UnityEngine.Debug.LogWarning(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Time spent #3: ", GJCommon.GetTicksInSeconds() - ticksInSeconds), " sec."));
			UnityEngine.Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Parsed: ", cloudStorageData.ToString()), ", parsed xp: "), cloudStorageData.xp));
			result = cloudStorageData;
		}
		return result;
	}

	public virtual int level
	{
		// Computed from xp on every read through game data; it is not stored.
		get
		{
			return MainGame.game_data.GetLevelFromXP(this.xp);
		}
	}

	public override string ToString()
	{
		return RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("[id: ", this.id), ", xp: "), this.xp), ", cri: "), this.cri), ", savedata_id: "), this.savedata_id), "]");
	}

	public virtual string ToJSON()
	{
		// Builds only a "buckets" fragment, with no outer braces or storageId, and inserts values
		// without escaping. Because it lacks a leading '{', ParseStorageGet(string) scans it with
		// the regexes.
		return RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("\"buckets\": [ {\"id\": \"xp\", \"data\": \"", this.xp), "\", \"access\": 7}, {\"id\": \"cri\", \"data\": \""), this.cri), "\", \"access\": 7}, {\"id\": \"sid\", \"data\": \""), this.savedata_id), "\", \"access\": 7}, "), "{\"id\": \"sdata\", \"data\": \""), this.data), "\", \"access\": 7}]");
	}

	public virtual Dictionary<string, object> ToDictionary()
	{
		// Bucket order xp, cri, sid, sdata matches ToJSON; storageId is not written.
		CloudStorageData cloudStorageData = this;
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		List<object> list = new List<object>();
		list.Add(cloudStorageData.constructBucket("xp", this.xp, 7));
		list.Add(cloudStorageData.constructBucket("cri", this.cri, 7));
		list.Add(cloudStorageData.constructBucket("sid", this.savedata_id, 7));
		list.Add(cloudStorageData.constructBucket("sdata", this.data, 7));
		dictionary["buckets"] = list;
		return dictionary;
	}

	/// <summary>
	/// A null dataObj is stored as an empty string, as ToJSON does. Numbers are stored as strings, for
	/// example xp 1200 becomes "1200".
	/// </summary>
	private Dictionary<string, object> constructBucket(string nameId, object dataObj, int access)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["id"] = nameId;
		dictionary["data"] = (dataObj == null) ? string.Empty : dataObj.ToString();
		dictionary["access"] = access;
		return dictionary;
	}

	public virtual string ToJson()
	{
		// Unlike ToJSON, this encodes a full JSON object, so ParseStorageGet(string) decodes it
		// instead of using regexes.
		return new StreamingJsonEncoder().Encode(this.ToDictionary());
	}
}
