/*
 * Builds analytics event records and turns them into JSON text. Each constructor stamps the
 * creation time and fills only the fields its event kind needs. The type code picks the branch in
 * ToJSON, which reads those fields. For every kind except the two loading events, a shared header
 * with the current player's login is written first. The loading events write their own header
 * instead, with device, version, user id and memory details. Player figures such as login, coins
 * and crystals are read when ToJSON runs, not when the event is built.
 */
using System;
using UnityEngine;

[Serializable]
public class StatEvent
{
	[NonSerialized]
	public static int T_GAME_ATTRIBUTE;
	[NonSerialized]
	public static int T_LEVEL_STATUS = 1;
	[NonSerialized]
	public static int T_PAYMENT_DONE = 2;
	[NonSerialized]
	public static int T_PLAYER_INFO = 3;
	[NonSerialized]
	public static int T_PLAYER_REGISTERED = 4;
	[NonSerialized]
	public static int T_QUEST_STATUS = 5;
	[NonSerialized]
	public static int T_SESSION_CLOSED = 6;
	[NonSerialized]
	public static int T_SESSION_STARTED = 7;
	[NonSerialized]
	public static int T_SOCIAL_INFO = 8;
	[NonSerialized]
	public static int T_START_LOADING = 9;
	[NonSerialized]
	public static int T_STOP_LOADING = 10;
	/// <summary>
	/// Indexed by the type codes, so the order must match the T_ constants 0 to 10. A type outside
	/// that range makes EVENT_IDS[type] throw in ToJSON.
	/// </summary>
	[NonSerialized]
	public static string[] EVENT_IDS = new string[] { "GAME_ATTRIBUTE", "LEVEL_STATUS", "PAYMENT_DONE", "PLAYER_INFO", "PLAYER_REGISTERED", "QUEST_STATUS", "SESSION_CLOSED", "SESSION_STARTED", "SOCIAL_INFO", "START_LOADING", "STOP_LOADING" };
	[NonSerialized]
	public static string APP = "FableKingdom";
	[NonSerialized]
	public static string NET = "Android";
	private int type;
	private string ps1;
	private string ps2;
	private int pi1;
	private int pi2;
	private int pi3;
	private int pi4;
	private int pi5;
	private int pl1;
	private int pl2;
	private long pl3;
	private bool pb1;
	private bool pb2;
	private int sessions;
	private int paymentsMade;
	private int paymentsTotal;
	private long date;

	public StatEvent(int type, int int1, int int2, int int3, int int4, int int5, long long1, long long2, bool boolean1, bool boolean2, string string1, string string2)
	{
		InitDate();
		this.type = type;
		this.ps1 = string1;
		this.ps2 = string2;
		this.pi1 = int1;
		this.pi2 = int2;
		this.pi3 = int3;
		this.pi4 = int4;
		this.pi5 = int5;
		this.pb1 = boolean1;
		this.pb2 = boolean2;
		this.pl1 = (int)long1;
		this.pl2 = (int)long2;
	}

	public StatEvent(int type, int int1, int int2, int int3)
	{
		InitDate();
		this.type = type;
		this.pi1 = int1;
		this.pi2 = int2;
		this.pi3 = int3;
	}

	public StatEvent(int type, int int1, int int2, bool boolean1)
	{
		InitDate();
		this.type = type;
		this.pi1 = int1;
		this.pi2 = int2;
		this.pb1 = boolean1;
	}

	/// <summary>
	/// The last three ints go into sessions and the payment counters. Only the LEVEL_STATUS branch
	/// of ToJSON reads them.
	/// </summary>
	public StatEvent(int type, int int1, int int2, int int3, int int4, int int5)
	{
		InitDate();
		this.type = type;
		this.pi1 = int1;
		this.pi2 = int2;
		this.sessions = int3;
		this.paymentsMade = int4;
		this.paymentsTotal = int5;
	}

	public StatEvent(int type, int int1, int int2, string string1, string string2)
	{
		InitDate();
		this.type = type;
		this.ps1 = string1;
		this.ps2 = string2;
		this.pi1 = int1;
		this.pi2 = int2;
	}

	/// <summary>
	/// The flag is kept in pb2, which IsFirstLaunch turns into the firstLaunch value of
	/// START_LOADING.
	/// </summary>
	public StatEvent(int type, bool firstLaunch)
	{
		InitDate();
		this.type = type;
		this.pb2 = firstLaunch;
	}

	/// <summary>
	/// Kept in pl3 and written as totalTime only for STOP_LOADING.
	/// </summary>
	public StatEvent(int type, long totalLoadTime)
	{
		InitDate();
		this.type = type;
		this.pl3 = totalLoadTime;
	}

	/// <summary>
	/// Capturing the time here means the JSON reports when the event was created, even if it is
	/// serialized later.
	/// </summary>
	private void InitDate()
	{
		date = GJCommon.current_timestamp_milliseconds;
	}

	private string GetParam1Boolean()
	{
		return pb1 ? "true" : "false";
	}

	public virtual string ToJSON()
	{
		string text = "{";
		// Loading events skip this header because their branches write type, app, net and date
		// themselves, with no login field.
		if (type != T_START_LOADING && type != T_STOP_LOADING)
		{
			text = text + "\"type\":\"" + EVENT_IDS[type] + "\", \"app\":\"" + APP + "\", \"net\":\"" + NET + "\", \"date\":" + date + ", " + "\"login\": \"" + MainGame.player.unique_id + "\", ";
		}
		if (type == T_GAME_ATTRIBUTE)
		{
			text = text + "\"attribute\":\"" + ps1 + "\", \"classificator\":\"" + ps2 + "\", \"value\":" + pi1;
		}
		else if (type == T_LEVEL_STATUS)
		{
			text = text + "\"level\":" + pi1 + "," + "\"coins\":" + MainGame.player.coins + "," + "\"crystals\":" + MainGame.player.cri + "," + "\"sessions\":" + sessions + "," + "\"paymentsMade\":" + paymentsMade + "," + "\"paymentsTotal\":" + paymentsTotal;
		}
		else
		{
			// The early returns give the same result as falling through to the closing brace at
			// the end.
			if (type == T_PAYMENT_DONE)
			{
				text = text + "\"productId\":\"" + ps1 + "\"";
				return text + "}";
			}
			if (type == T_PLAYER_INFO)
			{
				text = text + "\"step\":" + 0 + ", \"level\":" + 0 + ", \"friends\":" + 0 + ", \"bucks\":" + 0 + ", \"bigBucks\":" + 0 + "";
			}
			else if (type == T_PLAYER_REGISTERED)
			{
				text = text + "\"registered\":" + "true" + ", \"refType\":\"" + "\", \"refId\":\"" + "\"";
			}
			else if (type == T_QUEST_STATUS)
			{
				text = text + "\"quest\":\"" + ps1 + "\", \"finished\":" + GetParam1Boolean();
			}
			else
			{
				if (type == T_SESSION_CLOSED)
				{
					text = text + "\"duration\":" + pi1;
					return text + "}";
				}
				if (type == T_SESSION_STARTED)
				{
					text = text + "\"refType\":\"" + ps1 + "\", \"refId\":\"" + ps2 + "\"";
				}
				else if (type == T_SOCIAL_INFO)
				{
					text = text + "\"gender\":" + 0 + ", \"birthdate\":\"" + 0 + "\", \"country\":\"" + 0 + "\", \"city\":\"" + 0 + "\", \"friends\":" + 0 + "";
				}
				else if (type == T_START_LOADING)
				{
					// The salt and memory sizes are written unquoted, as JSON numbers.
					text = text + "\"type\":\"" + EVENT_IDS[type] + "\"," + "\"app\":\"" + APP + "\"," + "\"net\":\"" + NET + "\"," + "\"date\":" + date + "," + "\"deviceInfo\":" + ComposeDeviceInfo() + "," + "\"version\":\"" + GJBundleVersion.GetBundleVersion() + "\"," + "\"uuid\":\"" + GetUserId() + "\"," + "\"firstLaunch\":" + IsFirstLaunch() + "," + "\"salt\":" + StatEngine.salt + "," + "\"memGr\":" + SystemInfo.graphicsMemorySize + "," + "\"memTtl\":" + SystemInfo.systemMemorySize + "";
				}
				else if (type == T_STOP_LOADING)
				{
					// The managed heap size in bytes is divided by 1048576 to get whole megabytes.
					// For example, 52428800 bytes gives 50.
					text = text + "\"type\":\"" + EVENT_IDS[type] + "\"," + "\"app\":\"" + APP + "\"," + "\"net\":\"" + NET + "\"," + "\"date\":" + date + "," + "\"deviceInfo\":" + ComposeDeviceInfo() + "," + "\"version\": \"" + GJBundleVersion.GetBundleVersion() + "\", " + "\"uuid\": \"" + GetUserId() + "\", " + "\"totalTime\":" + pl3 + "," + "\"salt\":" + StatEngine.salt + "," + "\"memGr\":" + SystemInfo.graphicsMemorySize + "," + "\"memTtl\":" + SystemInfo.systemMemorySize + "," + "\"memUsed\":" + GC.GetTotalMemory(false) / 1048576;
				}
			}
		}
		return text + "}";
	}

	/// <summary>
	/// On Android, the "Android OS " prefix is dropped and only the text before the first '/' is
	/// kept. So "Android OS 10 / API-29" becomes "10 ", which is joined to the model with '|'. The
	/// result is cut to 94 characters, and double quotes are swapped for single quotes so the
	/// quoted JSON string stays well formed.
	/// </summary>
	private string ComposeDeviceInfo()
	{
		string text = SystemInfo.operatingSystem;
		if (text.IndexOf("Android OS ") != -1)
		{
			text = text.Replace("Android OS ", string.Empty).Split("/"[0])[0];
		}
		string str = text + "|" + SystemInfo.deviceModel;
		if (str.Length > 94)
		{
			str = str.Substring(0, 94);
		}
		return "\"" + str.Replace("\"", "'") + "\"";
	}

	/// <summary>
	/// Gives 0 when the stored flag is true and 1 when it is false, so the JSON value is the
	/// inverse of the constructor's firstLaunch argument.
	/// </summary>
	private int IsFirstLaunch()
	{
		int result;
		if (pb2)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// A saved player id in PlayerPrefs wins. StatEngine.uuid is used only when no such key exists.
	/// </summary>
	private string GetUserId()
	{
		string result;
		if (PlayerPrefs.HasKey("player_id"))
		{
			result = PlayerPrefs.GetString("player_id");
		}
		else
		{
			result = StatEngine.uuid.ToString();
		}
		return result;
	}
}
