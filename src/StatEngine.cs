/*
 * Collects gameplay and session statistics as StatEvent records in a per-instance queue and posts
 * them in batches as one JSON array. The constructor stores the instance in the static me field
 * and loads the config that picks the server endpoints. The static entry points return early or
 * log an error while me is null, so the engine must be constructed first. Events pile up until
 * DoFlushStats serializes and clears them; it sends nothing while an earlier request is still
 * running, so the events wait for a later flush. Session start and close are paired through
 * session_opened, so repeated calls record one event each.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

[Serializable]
public class StatEngine {

	/// <summary>
	/// The live instance, set by the constructor; the static entry points reach the queue through
	/// it.
	/// </summary>
	[NonSerialized] public static StatEngine me = null;

	private List<StatEvent> events = new List<StatEvent>();

	/// <summary>
	/// When set, written ahead of the events in a batch; a flush does not clear it, so it is
	/// repeated in each request.
	/// </summary>
	private StatEvent player_info = null;

	[NonSerialized] private static string URL = "http://collect.stats.example/batch/";

	/// <summary>
	/// Spend-type codes passed to OnCriSpend and sent as the classificator text, e.g.
	/// T_BUY_RESOURSES is sent as "3".
	/// </summary>
	[NonSerialized] public static int T_FASTEN_BUILDING = 1;
	[NonSerialized] public static int T_FASTEN_ORDER = 2;
	[NonSerialized] public static int T_BUY_RESOURSES = 3;
	[NonSerialized] public static int T_FASTEN_UPGRADING = 4;
	[NonSerialized] public static int T_SKIP_QUEST_OBJ = 5;
	[NonSerialized] public static int T_BUY_SHOP = 6;

	/// <summary>
	/// GJCommon.current_timestamp at session open, used to work out the session length on close.
	/// </summary>
	private int session_start_time = 0;
	/// <summary>
	/// The last batch request; flushing is skipped until it is done.
	/// </summary>
	private WWW www = null;

	private bool session_opened = false;

	[NonSerialized] public static int temp_price = 0;

	[NonSerialized] private static GlobalConfig cfg = null;
	[NonSerialized] private static string SERVER_URL = null;
	[NonSerialized] private static string SERVER_OFFERS_IMG_URL = null;

	[NonSerialized] private static string userProfileUrl = "/profile/get";

	[NonSerialized] public static int salt = UnityEngine.Random.Range(0, int.MaxValue);
	[NonSerialized] public static int uuid = UnityEngine.Random.Range(0, int.MaxValue);

	[NonSerialized] private static string FLURRY_APP_ID = "YOUR_FLURRY_APP_ID";


	/// <summary>
	/// Chooses the test or production base URLs from the config flag.
	/// </summary>
	private static void InitServerURLs(bool is_test_serv) {
		if (is_test_serv) {
			SERVER_URL = "http://app-dev.game.example";
			SERVER_OFFERS_IMG_URL = "http://webmin-test.game.example/images/";
		} else {
			SERVER_URL = "http://mobile.game.example";
			SERVER_OFFERS_IMG_URL = "http://admin.game.example/images/";
		}
	}

	public StatEngine ()
	{
		me = this;

		Debug.Log("StatEngine: Loading config...");
		// Loads the GlobalConfig asset named config from Resources; if it is missing, the server
		// URLs stay unset.
		cfg = (GlobalConfig)Resources.Load ("config");	
		if (cfg == null) {
			Debug.LogError("StatEngine: Config load failed!");
		} else {
			InitServerURLs (cfg.test_server);
		}
	}

	public static void FlushStats() {
		if (me == null) return;

		me.DoFlushStats();
	}

	public static void OnCriSpend(int spend_type, int amount) {
		StatEngine.OnGameAttribute("cri_spend", "" + spend_type, amount, false);
		temp_price = 0;
	}

	public static void OnCriSpend(int spend_type, GameRes amount) {
		if (amount.cri == 0) return;
		StatEngine.OnCriSpend(spend_type, amount.cri);
	}

	private void DoFlushStats() {
		// A flush during a pending request returns without touching the queue, so the events are
		// kept rather than dropped.
		if (www != null) {
			if (!www.isDone) {
				return;
			}
		}

		// Nothing is sent until a player with a unique id exists; events queued before then stay
		// queued.
		if (MainGame.player == null) {
			return;
		}

		if (MainGame.player.unique_id == null) {
			return;
		}

		if (events.Count == 0) {
			return;
		}
		
		// With player_info and two events the body is [info,\n e1,\n e2].
		string req = "[";
		if (player_info != null) {
			req += player_info.ToJSON();
			if (events.Count != 0) {
				req += ",\n";
			}
		}
			
		for (int i = 0; i < events.Count; ++i) {
			StatEvent ev = events[i];
			req += ev.ToJSON();
			if (i < events.Count-1)	req += ",\n";
		}
		req += "]";
		// The queue is cleared before the request goes out, so events from a request that fails
		// are not resent.
		events.Clear();
		Debug.Log("Sending stats:\n" + req);
		
		WWWForm form = new WWWForm();
		Debug.LogWarning (req);
		// Takes WWWForm's default headers and overrides Content-Type so that the body is sent as
		// JSON.
		Dictionary<string, string> dict = form.headers;
		dict["Content-Type"] = "application/json";
		www = new WWW(URL, GJCommon.StringToByteArray(req), dict);
	}	

	public static void OnShopOpened() {
	}

	public static void OnShopClosed() {
		
	}

	public static void OnRefWindowOpened() {
	
	}

	public static void OnRefWindowClosed() {
	
	}

	public static void OnPlayerCreated() {
		if (me == null) {
			return;
		}
		me.events.Add(new StatEvent(StatEvent.T_PLAYER_REGISTERED, 0, 0, false));

		FlushStats();
	}

	public static void OnStartLoading() {
		if (me == null) {
			return;
		}

		// Records whether the key existed before setting it, so only the first launch on the
		// device reports false.
		StatEvent  ev = new StatEvent(StatEvent.T_START_LOADING, PlayerPrefs.HasKey("firstStart"));
		PlayerPrefs.SetInt("firstStart", 1);
		me.events.Add(ev);

		FlushStats();
	}

	public static void OnStopLoading(long totalLoad) {
		if (me == null) {
			return;
		}

		StatEvent  ev = new StatEvent(StatEvent.T_STOP_LOADING, totalLoad);
		me.events.Add(ev);
		
		FlushStats();
	}
	
	public virtual void SetPlayerInfo(Player player) {
	}	

	public static void SendPaymentFlag()
	{
		OnGameAttribute ("PaymentFlags", "last_payment", PaymentFlag.GetCurentFlag(), false);
	}
	/// <summary>
	/// A named classificator logs the whole crystal price once. Otherwise each bought resource
	/// other than crystals that has a nonzero buy price is logged on its own, with its own price
	/// and amount.
	/// </summary>
	public static void CriSpendSendStat(StatCriSpend stat)
	{
		if (stat == null)
			return;

 		if (stat.classificator != string.Empty) {
			if (stat.pay_res.cri != 0)
				CriSpend (stat.classificator, stat.pay_res.cri, stat.value, stat.ga_type);
		} else {
			if (stat.pay_res.cri != 0 && stat.buy_res != null)
			{
				List<GameResDescription> gameRes = stat.buy_res.GetResourcesDescription();
				foreach(GameResDescription resDescript in gameRes)
				{
					if(resDescript.type==GameResDescription.T_CRI )
						continue;
					int needPrice = (int)resDescript.buy_need_price;
					if (needPrice == 0)
						continue;
					CriSpend (resDescript.GetStatClassificator(), needPrice, (int)resDescript.need_amount, stat.ga_type);
				}
			}
		}
	}

	/// <summary>
	/// Queues a Payments event with the crystal cost and a Buy event with the quantity, flushes,
	/// then passes the data to GJStats with the classificator split at underscores: "res_wood"
	/// gives "res" and "wood", "res" gives "res" and "none", and any parts after the second are
	/// dropped.
	/// </summary>
	private static void CriSpend(string classificator, int cri, int value, string ga_type)
	{
		OnGameAttribute ("Payments", classificator, cri, false);
		OnGameAttribute ("Buy", classificator, value, false);
		
		FlushStats ();

		if (classificator == string.Empty)
			return;
		string[] spl_class = classificator.Split ('_');
		if (spl_class.Length > 1)
			GJStats.LogCriSpend (cri, spl_class [0], spl_class [1]);
		else
			GJStats.LogCriSpend (cri, classificator, "none");
	}

	public static void OnGameAttribute(string attr, int classificator, int value) {
		OnGameAttribute(attr, classificator.ToString(), value, false);
	}

	/// <summary>
	/// Unless do_flush is set, the event is only queued and waits for a later flush.
	/// </summary>
	public static void OnGameAttribute(string attr, string classificator, int value, bool do_flush) {
		if (me == null) {
			Debug.LogError("me is NULL!");
			return;
		}

		me.events.Add(new StatEvent(StatEvent.T_GAME_ATTRIBUTE, value, 0, attr, classificator));		


		if (do_flush)
			FlushStats();
	}

	public static void OnSessionClosed()
	{
		_OnSessionClosed ();
	}

	/// <summary>
	/// Opening does nothing if a session is already open; the payment flag is queued only when a
	/// player exists.
	/// </summary>
	public static void OnSessionStarted () {

		_OnSessionStarted (0, string.Empty, string.Empty);

		if (MainGame.player == null) {
			Debug.LogError("player is null at session start");
		}
		else {
			SendPaymentFlag ();

			Debug.Log ("Init flurry");

			Debug.Log ("End init flurry");
		}
	}

	/// <summary>
	/// Pausing closes the session and resuming opens a new one, so each stretch in the foreground
	/// is reported as its own session.
	/// </summary>
	public static void OnSessionPaused()
	{
		if (MainGame.player == null)
			return ;
		_OnSessionClosed ();
	}

	public static void OnSessionUnpaused()
	{
		if (MainGame.player == null)
			return ;
		_OnSessionStarted (0, string.Empty, string.Empty);
	}
	private static void _OnSessionClosed()
	{
		if (me == null)
			return;
		
		if (me.session_opened == false) return;

		// The length in seconds is clamped at zero if the clock went backwards, then multiplied by
		// 1000: 90 seconds is sent as 90000.
		int secs_ago = GJCommon.current_timestamp - me.session_start_time;
		if (secs_ago < 0) secs_ago = 0;
		me.events.Add(new StatEvent(StatEvent.T_SESSION_CLOSED, secs_ago*1000, 0, 0));

		me.session_opened = false;
	}
	public static void _OnSessionStarted(int addr, string ref_type, string ref_id) {
		if (me == null) {
			return;
		}	
		
		if (me.session_opened == true) return;
		
		me.events.Add(new StatEvent(StatEvent.T_SESSION_STARTED, addr, 0, ref_type, ref_id));
		me.session_start_time = GJCommon.current_timestamp;
		
		me.session_opened = true;
	}

	public static void OnQuestStatus(int quest_id, bool finished) {
		if (me == null) {
			return;
		}
		
		me.events.Add(new StatEvent(StatEvent.T_QUEST_STATUS, 0, 0, 0, 0, 0, 0, 0, finished, false, quest_id + "", ""));

		FlushStats();
	}

	/// <summary>
	/// Called to track level status
	/// </summary>
	public static void OnLevelStatus(bool tutorial) {
		if (me == null) {
			return;
		}
		Debug.Log ("## OnLevelStatus");
		// Only asks for the totals; the level event itself is queued by AddLevelEvent along with
		// those totals.
		RefFactory.RequestTotals ();	
	}

	public static void AddLevelEvent(Totals totals)
	{
		// Reads me and MainGame.player without null checks, so it must run after construction and
		// once a player is loaded.
		StatEvent  ev = new StatEvent(StatEvent.T_LEVEL_STATUS, MainGame.player.level, 0, totals.sessions, totals.paymentsMade, totals.paidTotal);
		me.events.Add(ev);
		Debug.Log ("## AddLevelEvent");
		FlushStats();
	}

	private static Totals GetTotals()
	{
		string my_path = SERVER_URL + userProfileUrl;
		var form = ConstructRequestWWW(userProfileUrl, "");
		while (!form.isDone) {
			new WaitForSeconds(0.2f);
		}
		if (form.error == null) {
			Debug.Log("<color=\"#fb0909\">## Totals response" + form.text + "</color>");
			Totals totals = ParseTotals(form.text);
			return totals;
		} else {
			Debug.LogError("StatEngine:  totals load error" + form.error + ". URL: " + my_path);
			return null;
		}
	}
	/// <summary>
	/// Pulls three integer fields by regex, without a full JSON parse; a field that is missing
	/// keeps its Totals default, and the first match wins. E.g. "sessionsCount": 12 gives sessions
	/// = 12. Only digits match, so negative values are ignored, and a value beyond int range makes
	/// int.Parse throw.
	/// </summary>
	public static Totals ParseTotals(string s)
	{
		Totals totals = new Totals ();
		Regex r = null;
		Match m = null;
		r = new Regex("\"sessionsCount\" *: *([0-9]+)");
		m = r.Match(s);
		if(m.Success)
			totals.sessions= int.Parse(m.Groups[1].Captures[0].ToString());			
		r = new Regex("\"paymentsMade\" *: *([0-9]+)");
		m = r.Match(s);
		if(m.Success)
			totals.paymentsMade= int.Parse(m.Groups[1].Captures[0].ToString());			
		r = new Regex("\"paidTotal\" *: *([0-9]+)");
		m = r.Match(s);
		if(m.Success)
			totals.paidTotal= int.Parse(m.Groups[1].Captures[0].ToString());	
		return totals;
	}

	private static WWW ConstructRequestWWW (string url, string payload) {
		// The time in milliseconds, cast to int; the same value is both signed and sent in the
		// body.
		int time = (int)(GJCommon.GetTicksInSeconds() * 1000);
		string signature = GenerateSignature (time);
		// The signature fragment goes right after the userId value, so it must carry its own
		// leading comma or be empty.
		string req = "{" +
			"\"appId\": \"fk\", " +
				"\"userId\": \"" + MainGame.player.unique_id + "\"" + signature + ", " +
				"\"time\": " + time + ", " +
				"\"payload\": {" + payload + "}, " + 
				"\"appVersion\": \"" + MainGame.VersionToString(AssetsVer.BUILD_VERSION) + "\" " +
				"}";
		WWWForm form = new WWWForm();
		Dictionary<string, string> headers = form.headers;
		headers["Content-Type"] = "application/json";


		Debug.Log ("##" + req);

		return new WWW(SERVER_URL + url, GJCommon.StringToByteArray (req), headers);
	}
	/// <summary>
	/// MD5 of the unique id, the time and the token joined together; when the token is empty the
	/// fragment is empty, so the request has no signature field.
	/// </summary>
	public static string GenerateSignature(int time) {
        string string_to_signed = (MainGame.player.unique_id+time+RefFactory.token);
        string signature = GJCommonJS.MD5Sum(string_to_signed);
			return RefFactory.token != string.Empty ? ", \"signature\": \"" + signature + "\"" : "";
	}

	/// <summary>
	/// Only queues the current payment flag; nothing is flushed here.
	/// </summary>
	public static void OnPaymentDone (string prod_id)
	{
		SendPaymentFlag ();
	}
}
