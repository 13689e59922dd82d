/*
 * Sends gameplay and purchase events to a social event log, GJAppsFlyer, GJAdjust and
 * GameAnalytics, and sets push-notification tags. The public loggers call IsStatsDisabled and
 * return early on a test server. Tags are set before that check, so they are sent even there.
 * IsStatsDisabled also refreshes the static session_length that LogTimedEvent reports.
 * GAResourceEvent only writes to the local log.
 */
using UnityEngine;
using System.Collections.Generic;
using GameAnalyticsSDK;

[System.Serializable]
public class GJStats
{
	/// <summary>
	/// Difference between GJCommon.GetNowTimestamp() and MainGame.start_session_time, refreshed by
	/// each IsStatsDisabled call.
	/// </summary>
	[System.NonSerialized]
	private static int session_length;

	private static bool IsStatsDisabled()
	{
		session_length = GJCommon.GetNowTimestamp() - MainGame.start_session_time;

		if (MainGame.cfg != null && MainGame.cfg.test_server)
		{
			Debug.Log("Log: disabled because of a test server");
			return true;
		}

		return false;
	}

	/// <summary>
	/// Parses with the current culture's number format and throws FormatException on non-numeric
	/// text. The result is rounded to two decimals, so "4.999" becomes 5.
	/// </summary>
	public static float PriceToFloat(string s)
	{
		float ret = float.Parse(s);
		return Mathf.Round(ret * 100) / 100;
	}

	public static void LogPurchase(string gross, string currency, string type, string id)
	{
		LogPurchase(gross, currency, type, id, string.Empty);
	}

	/// <summary>
	/// If no product matches id, the business event is skipped. Prices are multiplied by 100 before
	/// the int cast in GABusinessEvent, so 4.99 becomes about 499, with any fraction dropped rather
	/// than rounded. Special offers are reported only for product ids containing "novice_pack",
	/// using offer_id, which is empty from the four-argument overload.
	/// </summary>
	public static void LogPurchase(string gross, string currency, string type, string id, string offer_id)
	{
		GJPushNotifications.SetTag("paid_user", 1);

		if (IsStatsDisabled())
			return;

		if (gross == string.Empty || currency == string.Empty)
		{
			Debug.LogWarning("GJStats.Purchase gross = " + gross + ", curr = " + currency);
			return;
		}

		float fgross = PriceToFloat(gross);

		Debug.Log("GJStats.LogPurchase currency = " + currency + " net = " + fgross);


		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("fb_currency", currency);
		parameters.Add("fb_content_type", type);
		parameters.Add("fb_content_id", id);

		parameters.Add("fb_num_items", 1);

		GJSocial.LogEvent("fb_mobile_purchase", fgross, parameters);
		GJAppsFlyer.Purchase(fgross, currency, type, id);

		AtomDonatePrice p = MainGame.prices.GetProd(id);

		if (p != null)
		{
			if (p.type == AtomDonatePrice.CRISTAL)
			{
				GABusinessEvent(p.count + "Crystals", currency, fgross * 100, "Bank", "CrystalOffer");
			} else if (p.type == AtomDonatePrice.GOLD)
			{
				GABusinessEvent(p.count + "Coins", currency, fgross * 100, "Bank", "CoinOffer");
			} else if (p.type == AtomDonatePrice.SPECIAL_OFFERS)
			{
				if (p.prod_id.IndexOf("novice_pack") != -1)
				{
					GABusinessEvent(offer_id, currency, fgross * 100, "Offer", type);
				}
			}
		}
	}

	/// <summary>
	/// Nothing is sent while the tutorial is active, and the amount is narrowed from double to
	/// float.
	/// </summary>
	public static void LogCriSpend(double value, string type, string content_id)
	{
		if (IsStatsDisabled())
			return;

		if (MainGame.player.tutorial_active)
			return;

		GAResourceEvent(content_id, "cristals", (float)value, type, true);
	}

	public static void LogNewLevel(int new_level)
	{
		GJPushNotifications.SetTag("level", new_level);

		if (IsStatsDisabled())
			return;

		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("fb_level", new_level + "");

		GJSocial.LogEvent("fb_mobile_level_achieved", 0, parameters);

		GADesignEvent("Level:" + new_level);
	}

	public static void LogTutorial()
	{
		Debug.Log("Log: LogTutorial");

		GJPushNotifications.SetTag("tutorial", 1);

		if (IsStatsDisabled())
			return;

		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("fb_success", "1");
		parameters.Add("fb_content_id", string.Empty);

		GJSocial.LogEvent("fb_mobile_tutorial_completion", 0, null);


		GADesignEvent("TutorialComplete");
		GJAdjust.SendEvent("tutorial");
		GJAppsFlyer.TrackEvent("tutorial");
	}

	public static void LogCustomEvent(string event_id)
	{
		if (IsStatsDisabled())
			return;

		GADesignEvent(event_id);
	}

	/// <summary>
	/// If parsing fails, TryParse leaves id2 at 0, and the event is still sent with that value.
	/// </summary>
	public static void LogFacebookEvent(string id)
	{
		if (IsStatsDisabled())
			return;


		float id2 = 0;
		if (!float.TryParse(GJSocial.fb_id, out id2))
			Debug.LogError("Couldn't parse FB id: " + GJSocial.fb_id);

		GADesignEvent("Social:FB:" + id, id2);
	}

	/// <summary>
	/// The counter is kept as text in unistorage and increases only when stats are enabled. Session
	/// labels are zero-padded: 3 gives "General:Session:03" and 10 gives "General:Session:10";
	/// counts above 10 send nothing.
	/// </summary>
	public static void LogLaunch()
	{
		if (IsStatsDisabled())
			return;

		int launch_counter = MainGame.player.unistorage.GetIntValueOrDefault("launch_counter", 0);
		launch_counter ++;
		MainGame.player.unistorage.SetValue("launch_counter", launch_counter + string.Empty);

		GADesignEvent("General:Launch", launch_counter * 1f);

		if (MainGame.player.session_count <= 10)
		{
			if (MainGame.player.session_count == 10)
				LogCustomEvent("General:Session:" + MainGame.player.session_count);
			else
				LogCustomEvent("General:Session:0" + MainGame.player.session_count);
		}
	}

	public static void LogTimedEvent(string event_id)
	{
		if (IsStatsDisabled())
			return;

		GADesignEvent(event_id, session_length * 1.0f);
	}

	public static void LogPackPurchaseCount()
	{
		if (IsStatsDisabled())
			return;

		int packs_purchased = MainGame.player.unistorage.GetIntValueOrDefault("packs_purchased", 0);
		packs_purchased ++;
		MainGame.player.unistorage.SetValue("packs_purchased", packs_purchased + string.Empty);

		GADesignEvent("Purchase_Number", packs_purchased * 1f);
	}

	public static void GADesignEvent(string id)
	{
		Debug.Log("GJStats.GADesignEvent: id = " + id);
		GameAnalytics.NewDesignEvent(id, 0);
	}

	public static void GADesignEvent(string id, float v)
	{
		Debug.Log("GJStats.GADesignEvent: id = " + id + ", v = " + v);
		GameAnalytics.NewDesignEvent(id, v);
	}

	/// <summary>
	/// An id containing ':' only logs an error; the event is still sent.
	/// </summary>
	public static void GABusinessEvent(string id, string currency, float net, string cart, string item_type)
	{
		Debug.Log("GJStats.GABusinessEvent: id = " + id + ", currency = " + currency + ", net = " + net + ", item_type = " + item_type + ", cart = " + cart);
		if (id.IndexOf(":") != -1)
			Debug.LogError("GJStats.GABusinessEvent can't contain : sign!");

		GameAnalytics.NewBusinessEvent(currency, (int)net, item_type, id, cart);
	}

	public static void GAResourceEvent(string id, string currency, float amount, string item_type, bool is_sink)
	{
		Debug.Log("GJStats.GAResourceEvent: item_type = " + item_type + ", item_id = " + id + ", currency = " + currency + ", amount = " + amount);
	}
}
