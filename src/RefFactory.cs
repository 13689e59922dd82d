/*
 * Runs the game's conversation with the referral server as a state machine that handles one
 * request at a time. Each request method stores one pending WWW in www and sets cur_state to the
 * matching WAIT_ value. Update polls that request, parses the JSON reply and branches on
 * cur_state. Because only one request can be pending, most social, gift and offer entry points
 * retry on a GJTimer until cur_state is OK. Startup chains through the handlers: register, login,
 * ref types, profile, exclusive offers, payment list, presets, incomes, leaderboards when enabled,
 * then a storage read handed to CloudStorage. Every body is signed with the session token from
 * login, and an auto-ping checks the connection every ten seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Commons;
using UniSeks.Utilities;
using System.Text;
using System.Security.Cryptography;

[Serializable]
public partial class RefFactory
{
	/// <summary>
	/// Starts at -99, below every named state, so the cur_state &gt;= WAIT_LOGIN guard in OnInit
	/// lets the first init through. Every handler in Update keys on this one value, and most public
	/// calls wait for it to equal OK before sending.
	/// </summary>
	public static int cur_state = -99;
	
	/// <summary>
	/// Left at the default 0. This and NEED_REGISTRATION are set just before Login or Register
	/// replaces them with a WAIT_ state.
	/// </summary>
	public static int NEED_LOGIN;
	public static int NEED_REGISTRATION = -2;
	public static int WAIT_REGISTRATION = -1;
	public static int WAIT_LOGIN = 1;
	public static int WAIT_REF_CREATE = 2;
	public static int WAIT_REF_USE = 3;
	public static int WAIT_INV_CODE = 4;
	public static int WAIT_ACCEPT = 5;
	public static int WAIT_REFTYPES_BAL = 6;
	public static int WAIT_SPECIAL_OFFERS = 7;
	public static int WAIT_PING = 8;
	public static int WAIT_PRESET_LIST = 9;
	public static int WAIT_STORAGE_GET = 10;
	public static int WAIT_STORAGE_PUT = 11;
	public static int WAIT_LINK_CHECK = 12;
	public static int WAIT_LINK_COM_MINE = 13;
	public static int WAIT_LINK_COM_THEIR = 14;
	public static int WAIT_STORAGE_GET_2 = 15;
	public static int WAIT_STATS_RECEIVE = 16;
	public static int WAIT_INCOME_LIST = 17;
	public static int WAIT_INCOME_ACCEPT = 18;
	public static int WAIT_PAYMENT_LIST = 19;
	public static int WAIT_LEADERBORDS = 20;
	public static int WAIT_LEADER_TOP100 = 21;
	public static int WAIT_LEADER_NEAR100 = 22;
	public static int WAIT_CUR_LEADERBORD = 23;
	public static int WAIT_LEADER_SUBMIT = 24;
	public static int WAIT_LEADER_GETSCORE = 25;
	public static int WAIT_STORAGE_GET_FULL_DATA = 26;
	/// <summary>
	/// Set by CheckForError on any transport error. Ping still runs from this state, so the next
	/// auto-ping is the way back to OK.
	/// </summary>
	public static int BAD_INTERNET = 27;
	public static int WAIT_ACCEPTED_REQUESTS = 28;
	public static int WAIT_TO_ACCEPT_REQUEST = 29;
	public static int WAIT_TO_REQUEST_DELET = 30;
	public static int WAIT_SOCIAL_PUT = 31;
	public static int WAIT_SOCIAL_FRIEND = 32;
	public static int WAIT_SEND_GIFT = 33;
	public static int WAIT_INCOME_ACCEPT_GIFT = 34;
	public static int WAIT_BUY_OFFER = 35;
	public static int WAIT_FOR_TOTALS = 36;
	
	/// <summary>
	/// The idle state. A request started while cur_state holds any other value replaces the pending
	/// www, so most callers test for OK first.
	/// </summary>
	public static int OK = 100;
	
	/// <summary>
	/// Session token taken from the login reply. While it is empty, GenerateSignature returns an
	/// empty signature, and that is what register and login requests carry.
	/// </summary>
	public static string token = string.Empty;
	
	/// <summary>
	/// Ref code kept while /ref-code/use is pending, so a login that completes with it still set
	/// sends it again through UseRef. It is cleared only after a successful use.
	/// </summary>
	public static string sending_code = string.Empty;
	
	private static int token_got_time;
	
	/// <summary>
	/// Recorded together with last_storage_get_id by ConstructStorageGetRequest; true when the
	/// sdata bucket was requested.
	/// </summary>
	public static bool is_waiting_full_storage_data;
	public static string last_storage_get_id;
	
	private static List<WWW> wwws_async = new List<WWW>();
	
	/// <summary>
	/// Seconds between auto-pings, passed to GJTimer.AddTimer.
	/// </summary>
	private static int AUTO_PING_PERIOD = 10;
	
	/// <summary>
	/// Set by SetRefAccept and cleared only when /ref-code/accept succeeds, so a login that
	/// finishes in between repeats the accept before anything else.
	/// </summary>
	public static bool need_accept;
	
	
	
	/// <summary>
	/// Read from and written to the PlayerPrefs key was_linked. SendSocialPut and GetSocialFriends
	/// keep retrying until it is true.
	/// </summary>
	public static bool was_linked;
	
	public static bool deep_link_ref;
	/// <summary>
	/// The first Ping after start runs DeepLinking.Process instead of pinging; this flag makes
	/// later calls send /ping.
	/// </summary>
	public static bool deep_link_was_checked;
	
	
	public static string SERVER_URL = "http://sys1.refserver.example:6669";
	
	/// <summary>
	/// Static initializers run in text order, so SERVER_URL is already set when this compares it.
	/// InitServerURLs later assigns both fields together.
	/// </summary>
	public static string SERVER_OFFERS_IMG_URL = (SERVER_URL == "http://mobile.refserver.example"?"http://static.test.app.gameassets.example/":"http://admin.refserver.example/images/");
	
	/// <summary>
	/// The one pending request that Update polls. Null means there is nothing to poll, and several
	/// success branches clear it.
	/// </summary>
	private static WWW www;
	private static WWW auto_www;
	/// <summary>
	/// True while an auto-ping timer is queued, so AddAutoPing arms at most one timer at a time.
	/// </summary>
	private static bool auto_ping_on;
	private static string platform = string.Empty;
	/// <summary>
	/// Reward waiting for its window's OK button. ShowRefReward and OnProfileGet store it, and
	/// GiveReward hands it out and clears it.
	/// </summary>
	private static GameRes reward;
	
	// AFTER_STOREGE_PUT
	public static int AFTER_STORAGE_PUT_DO_NOTHING;
	public static int AFTER_STORAGE_PUT_DO_PART_2 = 1;
	/// <summary>
	/// Copied from the do_after argument of StoragePut. The WAIT_STORAGE_PUT handler runs
	/// CloudStorage.DoPart2 when it equals AFTER_STORAGE_PUT_DO_PART_2, then resets it to do
	/// nothing.
	/// </summary>
	private static int after_storage_put;
	
	/// <summary>
	/// Type passed to LinkCheck. It is handed back to CloudStorage.OnLinkChecked together with the
	/// owner id from the reply.
	/// </summary>
	private static int link_check_type;
	
	
	/// <summary>
	/// Set by the WAIT_INV_CODE handler when doing_normal_init is false, in place of moving on to
	/// the offer list.
	/// </summary>
	public static bool done_init_sequence;
	public static bool doing_normal_init = true;
	
	
	public static Boo.Lang.ICallable editor_on_profile_get;
	
	private static int SEND_STATS_PING_COUNTER = 10;
	private static int ping_counter;
	
	
	/// <summary>
	/// Makes StartAutoPing take effect only once, so Register and Login, which both call it, never
	/// start a second ping chain.
	/// </summary>
	private static bool avtoping_was_added;
	/// <summary>
	/// True after a successful login or ping. False after a transport error during a ping, and
	/// whenever Update sees BAD_INTERNET. The bank and social windows are told after ping results
	/// through InternetChecked.
	/// </summary>
	public static bool internet_connevtion_ok;
	
	public static bool exclusives_loaded;
	
	
	/// <summary>
	/// Gifts not yet sent, sent one at a time from the front. An entry leaves the list only after
	/// the server answers code 0.
	/// </summary>
	public static List<Gift> gifts_to_send = new List<Gift>();
	
	
	
	
	/// <summary>
	/// Skips a gift whose ingame_id is already queued, so a recipient holds at most one waiting
	/// gift, then tries to send at once.
	/// </summary>
	public static void AddGiftToSend(Gift gf)
	{
		for(var i=0;i<gifts_to_send.Count;i++)
			if(gf.ingame_id == gifts_to_send[i].ingame_id)
				return;
		
		gifts_to_send.Add(gf);
		CheckIfNeedToSendGift();
	}
	
	/// <summary>
	/// Sends only the head of the queue, and only from OK. The WAIT_SEND_GIFT handler removes the
	/// head on success and calls back here for the next one, and each good ping calls here too, so
	/// a gift queued while busy goes out later. The recipient goes in the outer body; the gift id
	/// and social data go under attributes.
	/// </summary>
	public static void CheckIfNeedToSendGift()
	{
		if(cur_state == OK && gifts_to_send.Count>0)
		{
			Gift fst = gifts_to_send[0];
			
			cur_state = WAIT_SEND_GIFT;
			var outer_req = new Dictionary<string,object>();
			outer_req["recepient"]    	 = fst.ingame_id;
			outer_req["type"]    	 = "gift";
			var jreq = new Dictionary<string,object>();
			jreq["gift_id"]    	 = fst.gift_id;
			jreq["socialdata"] = GJSocial.GetSocialDataString();
			
			outer_req["attributes"] = jreq;
			ConstructRequest("/gift/send",outer_req);
			
			GJStats.LogCustomEvent("Social:FB:GiftSend:"+fst.gift_id);
		}
	}
	
	/// <summary>
	/// Picks the live or the test server pair and restores was_linked from PlayerPrefs. It has to
	/// run before the first request, because ConstructRequestWWW reads SERVER_URL on every call.
	/// </summary>
	public static void InitServerURLs(bool is_test_serv)
	{
		if(PlayerPrefs.HasKey("was_linked"))
			was_linked = (PlayerPrefs.GetString("was_linked")=="true");
		
		if(is_test_serv)
		{
			SERVER_URL = "http://app-dev.refserver.example";
			SERVER_OFFERS_IMG_URL = "http://webmin-test.refserver.example/images/";
		}
		else
		{
			SERVER_URL = "http://mobile.refserver.example";
			SERVER_OFFERS_IMG_URL = "http://admin.refserver.example/images/";
		}
	}
			

	/// <summary>
	/// The signature is the MD5 of the player's unique id, the request time and the token joined as
	/// text. For example, id abc, time 5000 and token t give the MD5 of abc5000t.
	/// </summary>
	public static string GenerateSignature(int time)
	{
		if(token == string.Empty)
			return string.Empty;
		else
		{
			string md5 = MainGame.player.unique_id + time + token;
			return GJCommonJS.MD5Sum(md5);
		}
	}
	
	public static WWW ConstructRequestWWW(string url, object payload)
	{
		// Time in milliseconds from the game clock, cast to int. The same number goes into both
		// the body and the signature, so the two stay in step.
		int time = (int)(GJCommon.GetTicksInSeconds()*1000);
		string sign = GenerateSignature(time);
		var snd = new Dictionary<string,object>();
		snd["appId"]    	 = "fk";
		snd["userId"] 		 = MainGame.player.unique_id;
		snd["time"]     	 = time;
		snd["appVersion"] = MainGame.VersionToString(AssetsVer.BUILD_VERSION);
		snd["payload"]  	 = payload;
		snd["signature"]     = sign;
		
		// Every request shares this envelope. The endpoint's own data sits under payload, which is
		// null for endpoints that need none.
		string sbody = new StreamingJsonEncoder().Encode(snd);
		
		var headers = new Dictionary<string,string>();
		headers["Content-Type"] = "application/json";
		
		Debug.Log("Sending to refserver "+url+": "+sbody.Length+" bytes");
		
		// Giving a body and headers makes WWW send a POST. ConstructRequest stores the returned
		// object as the single pending request.
		return new WWW(SERVER_URL+url, System.Text.Encoding.UTF8.GetBytes(sbody), headers);
	}
	
	/// <summary>
	/// Replaces any pending request without looking at it, so the state the caller sets decides how
	/// Update reads the reply.
	/// </summary>
	private static void ConstructRequest(string url, object payload)
	{
		www = ConstructRequestWWW(url,payload);
	}
	
	/// <summary>
	/// The login reply carries the token, so it is logged as [hidden] while cur_state is
	/// WAIT_LOGIN. Returns null when the top level of the JSON is not an object, and handlers call
	/// GetInt on the result directly.
	/// </summary>
	public static Dictionary<string,object> ParseResponse(string s)
	{
		Debug.Log("Received from server "+cur_state+" with "+(cur_state == WAIT_LOGIN ? "[hidden]" : s));
		
		float tstart = GJCommon.GetTicksInSeconds();
		
		object response = new StreamingJsonDecoder().Decode(s);
		
		Dictionary<string,object> dresponse = response as Dictionary<string,object>;
		return dresponse;
	}
	
	
	/// <summary>
	/// Reads three counters from the /profile/get payload requested by RequestTotals. The
	/// WAIT_FOR_TOTALS handler passes the result to StatEngine.
	/// </summary>
	public static Totals ParseTotals(Dictionary<string,object> payload)
	{
		Totals tot = new Totals();
		
		tot.sessions = payload.GetInt("sessionsCount");
		tot.paymentsMade = payload.GetInt("paymentsMade");
		tot.paidTotal = payload.GetInt("paidTotal");
		return tot;
	}
	
	
	
	
	/// <summary>
	/// Counts the entries per ref type under referralIncomes; a type key holding a two-item array
	/// gives that type the value 2. A null payload or a missing key gives an empty map, which
	/// OnProfileGet treats as nothing to reward.
	/// </summary>
	public static Dictionary<string,int> ParseUsedCodesFromResponse(Dictionary<string,object> payload)
	{
		var res = new Dictionary<string,int>();
		
		if(payload != null)
		{
			Dictionary<string,object> dict = payload.GetDict("referralIncomes");
			
			if(dict!=null)
			{
				foreach( string i in dict.Keys)
					res.Add(i,dict.GetArray(i).Count);	
			}
		}
		
		return res;
	}
	
	
	/// <summary>
	/// Starts the login chain only when the referral system is on and cur_state is below
	/// WAIT_LOGIN, before any login has begun. A player without ref_reg registers first, and the
	/// success handler for registration then logs in.
	/// </summary>
	public static void OnInit()
	{
		if(!MainGame.REFCODE_SYSTEM_ENABLED)
			return;
		
		if(cur_state>=WAIT_LOGIN)
			return;
		
		doing_normal_init = true;
		done_init_sequence = false;
		
		InitPlatformVariable();
		
		if(!MainGame.player.ref_reg)
		{
			cur_state = NEED_REGISTRATION; 
			Register();
		}
		else
		{
			cur_state = NEED_LOGIN; 
			Login();
		}
	}
	
	
	/// <summary>
	/// Always android here. The value goes into the register, offer, leaderboard and preset
	/// requests.
	/// </summary>
	private static void InitPlatformVariable()
	{
		platform = "android";
	}
	
	
	/// <summary>
	/// Makes a password only when none is stored, so later re-registrations reuse it unless the
	/// login handler's code-5 branch cleared it. Four random bytes read as an unsigned number,
	/// taken modulo 999899999 and plus 100000, give a value from 100000 to 999999998; a raw value
	/// of 1000000000 gives 100001 + 100000 = 200001.
	/// </summary>
	public static void Register()
	{
		StartAutoPing();
		
		cur_state = WAIT_REGISTRATION;
		if(MainGame.player.ref_password == string.Empty)
		{
			byte[] rnd = new byte[4];
			using(var rng = new RNGCryptoServiceProvider())
				rng.GetBytes(rnd);
			MainGame.player.ref_password = ""+(100000 + (int)(BitConverter.ToUInt32(rnd,0) % 999899999u));
			
			// Saving before the request keeps the same password that the server receives, even if
			// the app stops before the reply arrives.
			MainGame.player.SerializeAndSave(false);
		}
		
		var pl = new Dictionary<string,object>();
		pl["pass"]    	 = MainGame.player.ref_password;
		pl["platform"]   = platform;
		pl["lang"]		 = GJL.GetLocaleCode();
		
		var entries = new Dictionary<string,object>();
		
		entries["ads"] =  ValnelinHelper.GetAdvertisingId();
		
		pl["entries"]  = entries;
		ConstructRequest("/register",pl);
	}
	
	
	/// <summary>
	/// Sends the stored password along with device, locale and tracking ids. On success the
	/// WAIT_LOGIN handler stores the token and continues the chain.
	/// </summary>
	private static void Login()
	{
		Debug.Log("##"+" Login");
		StartAutoPing();
		
		cur_state = WAIT_LOGIN;
		var pl = new Dictionary<string,object>();
		pl["pass"]    	= MainGame.player.ref_password;
		
		string currentAppsFlyerId = "";
		
		currentAppsFlyerId = AppsFlyer.getAppsFlyerUID();
		
		String androidversion = SystemInfo.operatingSystem;
		
		// Keeps only the version text between the Android OS prefix and the first slash: Android
		// OS 11 / API-30 becomes 11 with its trailing space.
		if (androidversion.IndexOf("Android OS ")!=-1) androidversion = androidversion.Replace("Android OS ","").Split("/"[0])[0];
		
		
		String virtual_deviceInfo = androidversion + "|" + SystemInfo.deviceModel;
		// Cut to 94 characters, with double quotes turned into single quotes, before it goes into
		// the body.
		if (virtual_deviceInfo.Length>94) virtual_deviceInfo = 	virtual_deviceInfo.Substring(0,94);
		pl["deviceInfo"] = virtual_deviceInfo.Replace("\"","\'");
		pl["lang"]  	 = GJL.GetLocaleCode();
		var entries = new Dictionary<string,object>();
		
		entries["appflyId"] = currentAppsFlyerId;
		entries["ads"] = ValnelinHelper.GetAdvertisingId();	
		entries["oneSignalId"] = GJPushNotifications.GetPushID();			

		pl["entries"]   = entries;			
		Debug.Log("##"+" Login");
		ConstructRequest("/login",pl);
		
		// Queues a stats report that checks every five seconds and sends only once the login reply
		// has brought the state back to OK.
		TrySendStats();
	}
	
	/// <summary>
	/// The token parameter is the social access token, sent under params only for TYPE_FB; inside
	/// this method it hides the static session token. On success, mine ends the storage flow and
	/// theirs saves CloudStorage.storage_data and restarts.
	/// </summary>
	public static void LinkCommit(bool mine, string new_id, int type, string token)
	{
		cur_state = mine?WAIT_LINK_COM_MINE:WAIT_LINK_COM_THEIR;
		var pl = new Dictionary<string,object>();
		pl["linkType"]    	 = CloudStorage.TYPES_STR[type];
		pl["socialId"]    	 = new_id;
		pl["resolveMethod"]    	 = mine?"mine":"theirs";
		
		if(type == CloudStorage.TYPE_FB)
		{
			var parms = new Dictionary<string,object>();
			parms["accessToken"] = token;
			pl["params"]    	 = parms;
		}
		ConstructRequest("/link/commit",pl);	
	}
	
	/// <summary>
	/// Asks who owns the current device id or social id. The ownerId in the reply goes to
	/// CloudStorage.OnLinkChecked with the type kept in link_check_type.
	/// </summary>
	public static void LinkCheck(int type)
	{
		cur_state = WAIT_LINK_CHECK;
		link_check_type = type;
		string id = null;
		
		if(type == CloudStorage.TYPE_ID)
		{
			id = GJCommon.GetDeviceUniqueID(); 
		}
		else if(type == CloudStorage.TYPE_FB)
		{
			id = GJSocial.fb_id; 
			if(id == string.Empty)
			{
				CloudStorage.End();
				cur_state = OK;
			}
		}
		else if(type == CloudStorage.TYPE_GC)
		{
			Debug.Log("LinkCheck by TYPE_GC");
			id = "";
			if(id == string.Empty || id=="no")
			{
				CloudStorage.End();
				cur_state = OK;
				return;
			}
		}
		
		var pl = new Dictionary<string,object>();
		pl["linkType"]    	 = CloudStorage.TYPES_STR[type];
		pl["socialId"]    	 = id;
		
		ConstructRequest("/link/check",pl);
	}
		
	
	/// <summary>
	/// Shares /profile/get with RequestTotals. Only cur_state tells Update to read the invite code
	/// and used codes here instead of totals.
	/// </summary>
	private static void GetInvCode()
	{
		cur_state = WAIT_INV_CODE;
		
		ConstructRequest("/profile/get", null);
	}
	
	
	public static void RequestTotals()
	{
		cur_state = WAIT_FOR_TOTALS;
		
		ConstructRequest("/profile/get", null);		
	}
	
	
	private static void GetReftypesBalance()
	{
		Debug.Log("asking for GetReftypesBalance");
		
		cur_state = WAIT_REFTYPES_BAL;
		var pl = new Dictionary<string,object>();
		pl["locale"] = GJL.GetLocaleCode();
		ConstructRequest("/reftype/list",pl);
	}
	
	
	/// <summary>
	/// int.Parse throws on text that is not a whole number. The int overload waits for OK before it
	/// sends.
	/// </summary>
	public static void BuyOffer(string offer_id)
	{
		BuyOffer(int.Parse(offer_id));
	}
	private static void BuyOfferTrully(int offer_id)
	{
		Debug.Log("Buy Offer");
		
		cur_state = WAIT_BUY_OFFER;
		var pl = new Dictionary<string,object>();
		pl["offerId"] = offer_id;
		pl["platform"] = platform;
		ConstructRequest("/offer/buy",pl);
	}
	
	
	private static void GetSpecialOffersInfo()
	{
		Debug.Log("asking for GetSpecialOffersInfo");
		
		cur_state = WAIT_SPECIAL_OFFERS;
		var pl = new Dictionary<string,object>();
		pl["locale"] = GJL.GetLocaleCode();
		pl["platform"] = platform;
		ConstructRequest("/exclusive/list",pl);
	}
	private static void GetLeaderbordInfo()
	{
		Debug.Log("asking for GetLeaderbordInfo");
		
		cur_state = WAIT_LEADERBORDS;
		var pl = new Dictionary<string,object>();
		pl["locale"] = GJL.GetLocaleCode();
		pl["platform"] = platform;
		ConstructRequest("/leaderboard/list",pl);
	}
	public static void GetCurLeaderbordInfo(int leader_id)
	{
		Debug.Log("asking for GetCurLeaderbordInfo");
		
		cur_state = WAIT_CUR_LEADERBORD;
		var pl = new Dictionary<string,object>();
		pl["locale"] = GJL.GetLocaleCode();
		pl["leaderboardId"] = leader_id;
		ConstructRequest("/leaderboard/info",pl);
	}
	public static void GetLeaderTop100(int leader_id)
	{
		Debug.Log("asking for GetLeaderTop100");
		
		cur_state = WAIT_LEADER_TOP100;
		var pl = new Dictionary<string,object>();
		pl["leaderboardId"] = leader_id;
		ConstructRequest("/leaderboard/top",pl);
	}
	public static void GetLeaderNear100(int leader_id)
	{
		Debug.Log("asking for GetLeaderNear100");
		
		cur_state = WAIT_LEADER_NEAR100;
		var pl = new Dictionary<string,object>();
		pl["leaderboardId"] = leader_id;
		ConstructRequest("/leaderboard/local",pl);
	}
	public static void LeaderSubmit(List<object> score)
	{
		Debug.Log("asking for GetLeaderNear100");
		
		cur_state = WAIT_LEADER_SUBMIT;
		var pl = new Dictionary<string,object>();
		pl["scores"] = score;
		pl["platform"] = platform;
		ConstructRequest("/leaderboard/submit",pl);
	}
	public static void GetLeaderScore(int leader_id)
	{
		Debug.Log("asking for GetLeaderScore");
		
		cur_state = WAIT_LEADER_GETSCORE;
		var pl = new Dictionary<string,object>();
		pl["leaderboardId"] = leader_id;
		ConstructRequest("/leaderboard/score",pl);
	}
	
	
	
	private static void GetGamePresetInfo()
	{
		Debug.Log("asking for GetGamePresetInfo");
		
		cur_state = WAIT_PRESET_LIST;
		var pl = new Dictionary<string,object>();
		pl["platform"] = platform;
		ConstructRequest("/preset/list",pl);
	}
	
	
	
	
	
	private static void GetPaymentList()
	{
		Debug.Log("asking for GetPaymentList");
		
		cur_state = WAIT_PAYMENT_LIST;

		ConstructRequest("/android-payment/list",null);		
	}
	
	/// <summary>
	/// Polls every three seconds until the state is OK, then asks for /income/list. GetIncomeList
	/// itself sends at once.
	/// </summary>
	public static void RequestIncomeList()
	{
		if (cur_state!=OK)
			GJTimer.AddTimer(3,new CallableAction(() => RequestIncomeList()));
		else
			GetIncomeList();
	}
	
	public static void GetIncomeList()
	{
		Debug.Log("asking for IncomeList");
		
		cur_state = WAIT_INCOME_LIST;

		ConstructRequest("/income/list",null);		
	}
	/// <summary>
	/// need_accept makes a login that ends before this request succeeds send it again.
	/// </summary>
	private static void SetRefAccept()
	{
		cur_state = WAIT_ACCEPT;
		
		need_accept = true;
		
		ConstructRequest("/ref-code/accept",null);
	}
	
	public static void UseRef(string code)
	{
		cur_state = WAIT_REF_USE;
		sending_code = code;
		var pl = new Dictionary<string,object>();
		pl["refcode"] = code;
		
		ConstructRequest("/ref-code/use",pl);
	}
	
	/// <summary>
	/// Sends at once whatever the state. The WAIT_INCOME_ACCEPT handler calls incomes.NextIncome
	/// after both success and error.
	/// </summary>
	public static void IcomeAccept(string id)
	{
		cur_state = WAIT_INCOME_ACCEPT;
		acceptIncome( id);
	}
	
	/// <summary>
	/// Accepts a friend's gift income; the gift itself was given when the player took it.
	/// </summary>
	public static void IcomeGiftAccept(string id)
	{
		if (cur_state != OK)
		{
			GJTimer.AddTimer(1, new CallableAction(() => IcomeGiftAccept(id)));
			return;
		}
		cur_state = WAIT_INCOME_ACCEPT_GIFT;
		acceptIncome(id);
	}

	/// <summary>
	/// Shows the gifts friends have sent, once the income list has brought them.
	/// </summary>
	public static void ShowGift()
	{
		// An empty list of friends with gifts opens nothing.
		if (PlayerIncome.frieends_with_gift.friends.Count == 0)
			return;
		WindowStacker.OpenWindow(new CallableAction(() => FriendSelectDialog.ShowFriendSelectDialog(-1, PlayerIncome.frieends_with_gift)));
	}

	/// <summary>
	/// Buys a server offer as soon as the channel is free.
	/// </summary>
	public static void BuyOffer(int offer_id)
	{
		if (cur_state != OK)
		{
			GJTimer.AddTimer(1, new CallableAction(() => BuyOffer(offer_id)));
			return;
		}
		BuyOfferTrully(offer_id);
	}

	/// <summary>
	/// Reports the player's state (/report/state) once logged in.
	/// </summary>
	public static void TrySendStats()
	{
		// Retries every five seconds, so a call made during startup sends once the chain has
		// reached OK.
		if (cur_state != OK)
		{
			GJTimer.AddTimer(5, new CallableAction(TrySendStats));
			return;
		}
		SendStats();
	}

	/// <summary>
	/// Uses a ref code that came with a deep link, once logged in.
	/// </summary>
	public static void UseDeepLinkRefCode(string code)
	{
		if (cur_state != OK)
		{
			GJTimer.AddTimer(1, new CallableAction(() => UseDeepLinkRefCode(code)));
			return;
		}
		// The key is removed before use, so a later WAIT_REFTYPES_BAL handler does not pick up the
		// same code again.
		PlayerPrefs.DeleteKey("deep_link");
		UseRef(code);
	}

	/// <summary>
	/// Tells the server a friend's help request was accepted (/request/accept); owner_id is the
	/// friend who sent it, whose request check then finds it.
	/// </summary>
	public static void AcceptSocialRequestFB(string request_id, string owner_id)
	{
		if (cur_state != OK)
		{
			GJTimer.AddTimer(1, new CallableAction(() => AcceptSocialRequestFB(request_id, owner_id)));
			return;
		}
		cur_state = WAIT_TO_ACCEPT_REQUEST;
		var pl = new Dictionary<string,object>();
		pl["requestId"] = request_id;
		pl["socialId"] = GJSocial.fb_id;
		pl["ownerId"] = owner_id;
		ConstructRequest("/request/accept",pl);
	}

	/// <summary>
	/// Removes a handled help request from the server (/request/delete).
	/// </summary>
	public static void DeletSocialRequestFB(string request_id, string social_id)
	{
		if (cur_state != OK)
		{
			GJTimer.AddTimer(1, new CallableAction(() => DeletSocialRequestFB(request_id, social_id)));
			return;
		}
		cur_state = WAIT_TO_REQUEST_DELET;
		var pl = new Dictionary<string,object>();
		pl["requestId"] = request_id;
		pl["socialId"] = social_id;
		ConstructRequest("/request/delete",pl);
	}

	/// <summary>
	/// The endpoint takes a list of ids; this always sends a one-element array.
	/// </summary>
	private static void acceptIncome(string id)
	{
		var pl = new Dictionary<string,object>();
		
		string[] ar = {id};
		pl["incomeIds"] = ar;
		
		ConstructRequest("/income/accept",pl);
	}
	
	
	/// <summary>
	/// Error 4 starts a fresh login, which leaves cur_state at WAIT_LOGIN. Any other code shows the
	/// error window only while a ref code is being used, with the text key built from the code (3
	/// gives REF_USE_ERROR_TXT_3), then returns to OK. The storage, link and accept handlers send
	/// their errors here as well.
	/// </summary>
	private static void OnRefUseError(int error)
	{
		if(error == 4)
		{
			//invalid token
			Login();
		}
		else
		{
			if(cur_state == WAIT_REF_USE)
				new SimpleWindow(GJL.L("REF_USE_ERROR_HDR"),GJL.L("REF_USE_ERROR_TXT_"+error),string.Empty,null,false,true,null);
			cur_state = RefFactory.OK;
		}
	}
	
	/// <summary>
	/// Closes the social window and shows the use reward for the code's ref type. An unknown type
	/// is logged and the method returns with sending_code still set.
	/// </summary>
	private static void OnRefUseOK(string code_type)
	{
		if(SocialWindow.me!=null)
			SocialWindow.me.Close();
		
		RefData rftype = MainGame.game_data.GetRefType(code_type);
		
		if(rftype==null)
		{
			Debug.LogError("GetRefType('"+code_type+"') is null");
			return;
		}
		
		ShowRefReward(code_type, rftype.use_rew);
		
		sending_code = string.Empty;
	}
	
	/// <summary>
	/// Runs from the reward window's button. An is_free reward only logs a warning, and reward is
	/// cleared either way.
	/// </summary>
	private static void GiveReward()
	{
		if(reward.is_free)
		{
			Debug.LogWarning("RefFactory reward is empty!");
		}
		else
		{
			reward.ProcessDrop();
		}
		
		reward = null;
	}
	
	/// <summary>
	/// Adds each ref type's owner reward once per recorded use: two uses of one type add its
	/// owner_rew twice and check the invite quest objective twice. It then shows one window for the
	/// sum and asks the server to mark the uses accepted.
	/// </summary>
	private static void OnProfileGet(Dictionary<string,int> used_codes)
	{
		if(used_codes.Keys.Count==0)
		{
			return;
		}
		
		GameRes sumrew = new GameRes();
		foreach(string code in used_codes.Keys)
		{
			GameRes rpply = MainGame.game_data.GetRefType(code).owner_rew;
			int cnt = used_codes[code];
			for(int i=0;i<cnt;i++)
			{
				sumrew.Add(rpply);
				MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_INVREF_USE, -1);
			}
		}
		
		reward = sumrew;
		
		new SimpleWindow(GJL.L("REF_REV_HDR"), GJL.L("REF_REV_TXT"),GJL.L("OK"),null,false, true,new CallableAction(() => GiveReward()));
		
		SetRefAccept();
	}
	
	/// <summary>
	/// Stores the reward before the window is queued, because the window's button calls GiveReward,
	/// which reads the shared field. An empty title or description falls back to the localized GIFT
	/// or DEEP_LINK_REW text.
	/// </summary>
	public static void ShowRefReward(string ref_type, GameRes ref_rew)
	{
		reward = ref_rew;
		RefData rftype = MainGame.game_data.GetRefType(ref_type);
		string hdr = (rftype.txt_title==string.Empty)?GJL.L("GIFT"):rftype.txt_title;
		string txt = (rftype.txt_description==string.Empty)?GJL.L("DEEP_LINK_REW"):rftype.txt_description;
		WindowStacker.OpenWindow(new CallableAction(() =>
		{
			new SimpleWindow(hdr,txt,GJL.L("OK"), null, true,true,new CallableAction(() => GiveReward()));
			SimpleWindow.me.SetGameRes(reward,txt);
		}));
	}
	
	/// <summary>
	/// Runs only from OK or BAD_INTERNET, so a ping never replaces a pending request. A ping from
	/// BAD_INTERNET is how the client finds the connection again.
	/// </summary>
	public static void Ping()
	{
		Debug.Log("Try PING, cur_state = "+cur_state);
		if(cur_state != OK && cur_state != BAD_INTERNET)
			return;
		
		
		if(!deep_link_was_checked)
		{
			deep_link_was_checked = true;
			DeepLinking.Process();
		}
		else
		{
			cur_state = WAIT_PING;
			ConstructRequest("/ping",null);
		}
	}
	
	
	
	/// <summary>
	/// Clears auto_ping_on before AddAutoPing so the next timer can be armed. This gives one ping
	/// every AUTO_PING_PERIOD seconds from the first start onward.
	/// </summary>
	public static void AutoPing()
	{
		Ping();
		auto_ping_on = false;
		AddAutoPing();
	}
	
	
	private static void AddAutoPing()
	{
		if(auto_ping_on)
			return;
		
		auto_ping_on = true;
		GJTimer.AddTimer( AUTO_PING_PERIOD, new CallableAction(()=> AutoPing()));
		
	}
	
	public static void StartAutoPing()
	{
		if(avtoping_was_added)
			return;
		
		avtoping_was_added = true;
		AddAutoPing();
	}
	
	/// <summary>
	/// The save id is a random number below 999999, a dash and the current timestamp. It waits in
	/// CloudStorage.temp_sid and is saved only when the put succeeds.
	/// </summary>
	public static void StoragePut(CloudStorageData data, int do_after)
	{
		Debug.Log("StoragePut: ");
		
		data.savedata_id = CloudStorage.temp_sid = UnityEngine.Random.Range(0, 999999)+"-"+GJCommon.current_timestamp;
		
		after_storage_put = do_after;
		cur_state = WAIT_STORAGE_PUT;
		
		ConstructRequest("/storage/put",data.ToDictionary());
	}
	
	/// <summary>
	/// The xp, cri and sid buckets are always requested; sdata is added only for a full read. The
	/// owner id and the full-read flag are recorded in last_storage_get_id and
	/// is_waiting_full_storage_data.
	/// </summary>
	private static void ConstructStorageGetRequest(string id, bool request_full_data)
	{
		var pl = new Dictionary<string,object>();
		pl["ownerId"] = id;
		List<string> l = new List<string>();
		l.Add("xp");
		l.Add("cri");
		l.Add("sid");
		if(request_full_data) l.Add("sdata");
		pl["bucketIds"] = l;
		ConstructRequest("/storage/get",pl);
		
		last_storage_get_id = id;
		is_waiting_full_storage_data = request_full_data;
	}
	
	/// <summary>
	/// Reads the player's own storage. The reply reaches CloudStorage.OnMyStorageGet through
	/// OnStorageGetWait.
	/// </summary>
	public static void StorageGet(bool request_full_data)
	{
		Debug.Log("StorageGet");
		ConstructStorageGetRequest(MainGame.player.unique_id,request_full_data);
		cur_state = WAIT_STORAGE_GET;
	}
	public static void StorageGet()
	{
		StorageGet(false);
	}

	
	/// <summary>
	/// Reads the storage of the given owner id. Its reply goes to CloudStorage.OnMyStorageGet2.
	/// </summary>
	public static void StorageGet2(string remote_id,bool request_full_data)
	{
		Debug.Log("StorageGet2");
		doing_normal_init = true;
		ConstructStorageGetRequest(remote_id,request_full_data);
		cur_state = WAIT_STORAGE_GET_2;
	}
	
	public static void StorageGet2(string remote_id)
	{
		StorageGet2(remote_id,false);
	}
			

	/// <summary>
	/// Reports coins, crystals, level and the id of every quest in the player's list; purchases is
	/// always sent empty. It is called directly from the ping handler, and through TrySendStats
	/// after login.
	/// </summary>
	private static void SendStats()
	{
		Debug.Log("##"+" SendStats");
		cur_state = WAIT_STATS_RECEIVE;
		
		List<Quest> qs = MainGame.player.quests.quests;
		
		var pl = new Dictionary<string,object>();
		
		List<object> purchases = new List<object>();
		pl["purchases"] = purchases;
		pl["coins"] = MainGame.player.coins;
		pl["crystals"] = MainGame.player.cri;
		pl["level"] = MainGame.player.level;
		
		List<string> quests = new List<string>();
		for(int i=0;i<qs.Count;i++)
			quests.Add(qs[i].id.ToString());
		pl["quests"] = quests;	
		ConstructRequest("/report/state",pl);
	}
	
	
	/// <summary>
	/// After a success with FRIENDS_BUILD_ON, the handler reads the reply into the outgoing request
	/// list and calls this again after 120 seconds.
	/// </summary>
	public static void GetAcceptedFbRequests()
	{
		if (cur_state!=OK)
			GJTimer.AddTimer(3,new CallableAction(() => GetAcceptedFbRequests()));
		else
		{
			cur_state = WAIT_ACCEPTED_REQUESTS;
			Debug.Log ("GetAcceptedFbRequests");
			var outer_req = new Dictionary<string,object>();
			outer_req["ownerId"]    	 = GJSocial.fb_id;
			
			ConstructRequest("/request/check",outer_req);
		}
	}
	
	/// <summary>
	/// Waits one second at a time until the state is OK and the account is linked.
	/// </summary>
	public static void SendSocialPut()
	{
		if (cur_state!=OK || !was_linked )
			GJTimer.AddTimer(1,new CallableAction(() => SendSocialPut()));
		else
		{
			cur_state = WAIT_SOCIAL_PUT;
			Debug.Log ("SendSocialPut");
			var outer_req = new Dictionary<string,object>();
			outer_req["linkType"] = "facebook";
			outer_req["socialData"]    	 = GJSocial.GetSocialDataString();
			
			ConstructRequest("/social/put-context",outer_req);
		}
	}
	
	/// <summary>
	/// Once the state is OK and the account is linked, sends only when there are playing friends.
	/// With none it returns without retrying. A good reply marks GiftSystem ready for gifts.
	/// </summary>
	public static void GetSocialFriends()
	{
		if (cur_state!=OK || !was_linked )
			GJTimer.AddTimer(1,new CallableAction(() => GetSocialFriends()));
		else
		{
			if(GJSocial.fb_playing_friends.friends.Count>0)
			{
				cur_state = WAIT_SOCIAL_FRIEND;
				Debug.Log ("GetSocialFriends");
				var outer_req = new Dictionary<string,object>();
				outer_req["linkType"] = "facebook";
				outer_req["socialIds"] = GJSocial.fb_playing_friends.ToList();
				
				ConstructRequest("/social/friends",outer_req);
			}
		}
	}
	
	private static void printServerError(Dictionary<string,object> response,WWW wwww)
	{
		Debug.LogError("RefServer Bad Response on msg = "+cur_state+" errorCode = "+response.GetInt("code")+" errorMsg = "+response["msg"]+"\n WWW_text = "+www.text);
	}
	
	
	/// <summary>
	/// True while OnStorageGetWait holds a storage reply on its timer, so Update does not start a
	/// second wait for the same reply.
	/// </summary>
	private static bool isStorageGetWaiting;
	/// <summary>
	/// While GpgsHelper is authenticated, gpgs_enabled is 1 and the saved game has not loaded yet,
	/// it checks again every 0.3 seconds with the same reply. Codes 0 and 70 both count as a good
	/// read; any other code goes through OnRefUseError and ends the storage flow.
	/// </summary>
	public static void OnStorageGetWait(Dictionary<string,object> response, WWW www)
	{
		isStorageGetWaiting = true;
		if(GpgsHelper.IsAuthenticated && PlayerPrefs.GetInt("gpgs_enabled")==1 && !MainGame.me.saveManager.IsGpgsSavedGameLoaded)
		{
			GJTimer.AddTimer(0.3f,new CallableAction(()=>{OnStorageGetWait(response, www); }));
		}
		
		else 
		{
			if(response.GetInt("code")==0 || response.GetInt("code")==70)
			{
			
				// Read after any delay. WAIT_STORAGE_GET means the player's own data;
				// WAIT_STORAGE_GET_2 and WAIT_STORAGE_GET_FULL_DATA go to OnMyStorageGet2.
				bool wgs1 = cur_state == WAIT_STORAGE_GET;
				cur_state = OK;
				
				isStorageGetWaiting = false;
			
				
				
				if(wgs1)				
					CloudStorage.OnMyStorageGet(response.GetDict("payload"));
				else
					CloudStorage.OnMyStorageGet2(response.GetDict("payload")); 
			}

			
			else
			{
				OnRefUseError(response.GetInt("code"));
				cur_state = OK;
				isStorageGetWaiting = false;
				
				CloudStorage.End();
			}
		}
	}
	
	
	/// <summary>
	/// Any transport error moves the state to BAD_INTERNET and returns true, so the caller skips
	/// parsing. A failed ping also notifies the bank and social windows.
	/// </summary>
	private static bool CheckForError(WWW www)
	{
		
		if(www.error != null)
		{
			Debug.LogError("RefFactory.Update() "+cur_state+" error: '"+www.error+"'");
			if(cur_state == WAIT_PING)
			{				
				internet_connevtion_ok = false;
				BankWindowNew.InternetChecked();
				SocialWindow.InternetChecked();
			}
			cur_state = BAD_INTERNET;
			
			return true;
		}
		return false;
	}
	
	public static void Update()
	{
		if(www==null)
			return;
		
		Dictionary<string,object> response = null;
		Dictionary<string,int> used_codes = null;
		int state = cur_state;
		
		if(state == WAIT_REGISTRATION)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				// Code 31 is accepted like 0, so the player is marked registered and logs in.
				if(response.GetInt("code")==0 || response.GetInt("code")==31)
				{
					MainGame.player.ref_reg = true;
					Login();
				}
				else
				{
					printServerError(response,www);
				}
			}
		}
		else if(state == WAIT_SEND_GIFT)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				
				if(response.GetInt("code")==0)
				{
					cur_state = OK;
					// The gift is removed only after the server confirms it, then the next one is
					// sent. An error starts a login and keeps the gift at the front of the queue.
					gifts_to_send.RemoveAt(0);
					CheckIfNeedToSendGift();
				}	
				else
				{
					printServerError(response,www);
					cur_state = NEED_LOGIN;
					Login();
				}
			}
		}
		else if(state == WAIT_PING)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					cur_state = OK;
					internet_connevtion_ok = true;
					BankWindowNew.InternetChecked();
					SocialWindow.InternetChecked();
					
					
					// With no CloudStorage work queued or running, the counter decides when to
					// send stats. It starts at 0, so the first good ping sends them, and after the
					// reset to 8 every eighth good ping does. Otherwise the ping moves the storage
					// stack on.
					if(CloudStorage.stack.Count == 0 && !CloudStorage.in_progress)
					{
						if( --ping_counter <= 0 )
						{
							ping_counter = RefFactory.WAIT_PING;
							SendStats();
						}
					}
					else
					{
						CloudStorage.ProcessStack();
					}
					
					CheckIfNeedToSendGift();
				}
				else
				{
					printServerError(response,www);
					Login();
				}
			}
		}
		else if(state == WAIT_STATS_RECEIVE)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					cur_state = OK;
				}
				else
				{
					printServerError(response,www);
					cur_state = NEED_LOGIN;
					Login();
				}
			}
		}
		else if(state == BAD_INTERNET)
		{
			internet_connevtion_ok = false;
		}
		else if(state == WAIT_LOGIN)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					// Stores the token that signs later requests. It then repeats a pending
					// accept, sends a pending ref code again, or continues the chain with the ref
					// type list.
					token = response.GetDict("payload").GetString("token");
					token_got_time = GJCommon.GetNowTimestamp();
					internet_connevtion_ok = true;
					
					if(MainGame.player.ref_code == string.Empty)
					{
						cur_state = OK;
						if(need_accept)
						{
							SetRefAccept();
						}
						else if(sending_code == string.Empty)
						{
							GetReftypesBalance();
						}
						else
						{
							UseRef(sending_code);
						}
					}
					else
					{
						cur_state = OK;
						www = null;
						GetReftypesBalance();
					}
				}
				else
				{
					printServerError(response,www);
					// Code 7 registers again with the same password. Code 5 first clears the
					// password and makes a new unique id, so Register creates a new password for a
					// new user. Any other code leaves the state at NEED_LOGIN without another
					// attempt here.
					if(response.GetInt("code")==7)	//user token reset, need re-registration
					{
						cur_state = NEED_REGISTRATION;
						Debug.LogWarning("User not found. Re-registering...");
						Register();
					}
					else if(response.GetInt("code")==5)
					{
						MainGame.player.ref_password = string.Empty;
						MainGame.player.GenerateUniqueID();
						Debug.LogWarning("User not found code = 5. Re-registering...");
						cur_state = NEED_REGISTRATION;
						Register();
					}
					else
						cur_state = NEED_LOGIN;
				}
			}
		}
		else if(state == WAIT_REFTYPES_BAL)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					MainGame.game_data.ReadRefTypes(response.GetDict("payload"));
					
					// A saved deep-link code pauses the game and is used before the chain goes on.
					// After a successful use, the WAIT_REF_USE handler sees deep_link_pause and
					// resumes with GetInvCode.
					if(PlayerPrefs.HasKey("deep_link") && PlayerPrefs.GetString("deep_link")!=string.Empty)
					{
						string rc = PlayerPrefs.GetString("deep_link");
						MainGame.deep_link_pause = true;
						cur_state = OK;
						UseDeepLinkRefCode(rc);	
					}
					else
					{
						// A deep link meant for after the tutorial stops the chain here at OK and
						// lifts the pause.
						if (DeepLinking.IsDeepLinkAfterTut())
						{
							cur_state = OK;
							MainGame.deep_link_pause = false;
						}
						else if(MainGame.deep_link_pause && MainGame.player.tutorial_active)
						{
							GetInvCode();
						}
						else
							GetInvCode();
					}
				}
				else
				{
					printServerError(response,www);
					GetInvCode();
				}
			}
		}
		else if(state == WAIT_PAYMENT_LIST)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				// Whether or not this succeeds, the chain moves on to the preset list; prices are
				// stored only on success.
				if(response.GetInt("code")==0)
				{
					MainGame.prices.ParseProceList(response.GetDict("payload"));
					cur_state = OK;
					GetGamePresetInfo();
				}
				else
				{
					printServerError(response,www);
					GetGamePresetInfo();
				}
			}
		}
		else if(state == WAIT_SPECIAL_OFFERS)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					MainGame.game_data.ReadSpecialOffers(response.GetDict("payload"));
					exclusives_loaded = true;
					cur_state = OK;
					GetPaymentList();
				}
				else
				{
					printServerError(response,www);
					GetPaymentList();
				}
			}
		}
		else if(state == WAIT_ACCEPTED_REQUESTS)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					if(GJSocial.FRIENDS_BUILD_ON)
					{
						Debug.Log(www.text);
						FBRequest.ParseRequestFromServer(response.GetArray("payload"), FBRequest.outgoing_request.list);
						GJTimer.AddTimer(120,new CallableAction(() => GetAcceptedFbRequests()));
					}
					cur_state = OK;
				}
				else
				{
					printServerError(response,www);
					cur_state = OK;
				}
			}
		}
		else if(state == WAIT_TO_ACCEPT_REQUEST)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					
					cur_state = OK;
				}
				else
				{
					printServerError(response,www);
					cur_state = OK;
				}
			}
		}
		else if(state == WAIT_SOCIAL_PUT)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					cur_state = OK;
				}
				else
				{
					printServerError(response,www);
					cur_state = OK;
				}
			}
		}
		else if(state == WAIT_SOCIAL_FRIEND)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					GJSocial.fb_playing_friends.ParseFriendResponse(response.GetDict("payload"));
					GiftSystem.ready_for_gift = true;
					cur_state = OK;
				}
				else
				{
					printServerError(response,www);
					cur_state = OK;
				}
			}
		}
		else if(state == WAIT_TO_REQUEST_DELET)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					
					cur_state = OK;
				}
				else
				{
					printServerError(response,www);
					cur_state = OK;
				}
			}
		}
		else if(state == WAIT_PRESET_LIST)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					MainGame.game_data.ReadGamePresets(response.GetDict("payload"));
					// The bank is flagged to open when the best bank modifier exceeds 1, the
					// player is above level 1 and no game script is running.
					if(GamePresets.GetBestBankModifier("for_bank")>1 && MainGame.player.level>1 &&  GameScriptEngine.running.Count==0)
						BankWindowNew.need_show_bank = true;
					GetIncomeList();
				}
				else
				{
					printServerError(response,www);
					GetIncomeList();
				}
			}
		}
		else if(state == WAIT_INCOME_LIST)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					MainGame.player.incomes.ReadPlayerIncome(response.GetDict("payload"));
					ShowGift();
					// While GJInstagram waits for a token, the chain stops at OK and skips
					// leaderboards and storage.
					if(GJInstagram.waiting_token)
					{
						cur_state = OK;
					}
					else
					{
						if(Leaderboards.LEADERBOARD_SYSTEM_ENABLED)
						{
							GetLeaderbordInfo();
						}
						else
						{
							StorageGet();
							cur_state = WAIT_STORAGE_GET;
						}
					}
				}
				else
				{
					printServerError(response,www);
					if(Leaderboards.LEADERBOARD_SYSTEM_ENABLED)
					{
						GetLeaderbordInfo();
					}
					else
					{
						StorageGet();
						cur_state = WAIT_STORAGE_GET;
					}
				}
			}
		}
		else if(state == WAIT_LEADERBORDS)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					UnityEngine.Debug.Log(MainGame.player.leaderbords);
					MainGame.player.leaderbords.ReadLeaderbordsInfo(response.GetDict("payload"));
					StorageGet();
					cur_state = WAIT_STORAGE_GET;
				}
				else
				{
					printServerError(response,www);
					StorageGet();
					cur_state = WAIT_STORAGE_GET;
				}
			}
		}
		else if(state == WAIT_CUR_LEADERBORD)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					cur_state = OK;
					MainGame.player.leaderbords.ReadCurLeaderbords(response.GetDict("payload"));
				}
				else if(response.GetInt("code")==11)	//invalid leaderbord id
				{
					// Code 11 is handled apart from other errors: the leaderboards are told that
					// the board was removed.
					cur_state = OK;
					MainGame.player.leaderbords.OnLeaderbordRemoved();
				}
				else
				{
					printServerError(response,www);
					cur_state = OK;
					// On any other error, the leaderboards' own state is reset to ST_OK along with
					// this one.
					MainGame.player.leaderbords.cur_state = Leaderboards.ST_OK;
				}
			}
		}
		else if(state == WAIT_LEADER_TOP100)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					cur_state = OK;
					MainGame.player.leaderbords.ReadTop100(response.GetDict("payload"));
				}
				else
				{
					printServerError(response,www);
					cur_state = OK;
					MainGame.player.leaderbords.cur_state = Leaderboards.ST_OK;
				}
			}
		}
		else if(state == WAIT_LEADER_NEAR100)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					cur_state = OK;
					MainGame.player.leaderbords.ReadNear100(response.GetDict("payload"));
				}
				else
				{
					printServerError(response,www);
					cur_state = OK;
					MainGame.player.leaderbords.cur_state = Leaderboards.ST_OK;
				}
			}
		}
		else if(state == WAIT_LEADER_SUBMIT)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					MainGame.player.leaderbords.OnSubmitSucces();
					cur_state = OK;
				}
				else
				{
					printServerError(response,www);
					cur_state = OK;
					MainGame.player.leaderbords.cur_state = Leaderboards.ST_OK;
				}
			}
		}
		else if(state == WAIT_LEADER_GETSCORE)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					cur_state = OK;
					MainGame.player.leaderbords.OnGetScore(response.GetDict("payload"));
				}
				else
				{
					printServerError(response,www);
					cur_state = OK;
					MainGame.player.leaderbords.cur_state = Leaderboards.ST_OK;
				}
			}
		}
		else if(state == WAIT_INCOME_ACCEPT)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					cur_state = OK;
					MainGame.player.incomes.NextIncome(response.GetDict("payload"));
				}
				else
				{
					printServerError(response,www);
					cur_state = OK;
					MainGame.player.incomes.NextIncome(response.GetDict("payload"));
				}
			}
		}
		else if(state == WAIT_INCOME_ACCEPT_GIFT)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					cur_state = OK;
				}
				else
				{
					printServerError(response,www);
					cur_state = NEED_LOGIN;
				}
			}
		}
		else if(state == WAIT_REF_CREATE)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					Debug.Log("OK");
					www = null;
				}
				// cur_state returns to OK whatever the code; www is cleared only on success.
				cur_state = OK;
			}
		}
		else if(state == WAIT_BUY_OFFER)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					Debug.Log("OK");
					www = null;
				}
				cur_state = OK;
			}
		}
		else if(state == WAIT_INV_CODE)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					var payload = response.GetDict("payload");
					used_codes = ParseUsedCodesFromResponse(payload);
					www = null;
					cur_state = OK;
					// Stores the player's invite code and rewards any new uses. It then goes on to
					// the offers when doing_normal_init holds, or marks the init sequence done.
					MainGame.player.ref_code = payload.GetString("inviteRefcode");
					OnProfileGet(used_codes);
					if(doing_normal_init)
					{
						GetSpecialOffersInfo();
					}
					else
					{
						done_init_sequence = true;
					}
				}
				else
				{
					// An error code leaves the chain at OK without the later steps.
					cur_state = OK;
				}
			}
		}
		else if(state == WAIT_REF_USE)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					www = null;
					// Shows the reward for the code's type. During a deep-link pause the chain
					// resumes at the profile; otherwise it stops at OK.
					OnRefUseOK(response.GetDict("payload").GetString("reftype"));
					deep_link_ref = false;
					if(MainGame.deep_link_pause)
					{
						GetInvCode();
					}
					else
						cur_state = OK;

				}
				else
				{
					OnRefUseError(response.GetInt("code"));
				}
			}
		}
		else if(state == WAIT_ACCEPT)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					www = null;
					need_accept = false;
					cur_state = OK;
				}
				else
				{
					OnRefUseError(response.GetInt("code"));
				}
			}
		}
		else if(state == WAIT_STORAGE_GET || state == WAIT_STORAGE_GET_2 || state == WAIT_STORAGE_GET_FULL_DATA)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				
				if(!isStorageGetWaiting)
					OnStorageGetWait( response, www );
			}
		}
		else if(state == WAIT_STORAGE_PUT)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					www = null;
					cur_state = OK;
					
					// The server's storage id and the save id made in StoragePut are both kept
					// only after a successful put.
					CloudStorage.SaveStorageID(response.GetDict("payload").GetString("storageId"));
					CloudStorage.SaveSaveDataID(CloudStorage.temp_sid);
					
					if(after_storage_put == AFTER_STORAGE_PUT_DO_PART_2)
						CloudStorage.DoPart2();
					
					after_storage_put = AFTER_STORAGE_PUT_DO_NOTHING;
				}
				else
				{
					OnRefUseError(response.GetInt("code"));
				}
			}
		}
		else if(state == WAIT_LINK_CHECK)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					www = null;
					cur_state = OK;
				
					CloudStorage.OnLinkChecked(link_check_type, response.GetDict("payload").GetString("ownerId"));
				}
				else
				{
					OnRefUseError(response.GetInt("code"));
				}
			}
		}
		else if(state == WAIT_LINK_COM_MINE || state == WAIT_LINK_COM_THEIR)
		{
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				if(response.GetInt("code")==0)
				{
					www = null;
					
					// Mine keeps this device's data and ends the flow; theirs saves the fetched
					// storage data and restarts. was_linked is saved to PlayerPrefs so that
					// InitServerURLs restores it on the next start.
					bool mine = (cur_state == WAIT_LINK_COM_MINE);
					was_linked = true;
					PlayerPrefs.SetString("was_linked","true");
					
					cur_state = OK;
					
					if(mine)
						CloudStorage.End();
					else
						CloudStorage.SaveAndRestart(CloudStorage.storage_data);
				}
				else
				{
					OnRefUseError(response.GetInt("code"));
				}
			}
		}
		else if(state == WAIT_FOR_TOTALS)
		{
			Debug.Log ("<color=\"#fb0909\">##WAIT_FOR_TOTALS</color>");
			if(www.isDone && !CheckForError(www))
			{
				response = ParseResponse(www.text);
				Debug.Log ("<color=\"#fb0909\">##WAIT_FOR_TOTALS www.error</color>");
				if(response.GetInt("code")==0)
				{
					Totals tot = ParseTotals(response.GetDict("payload"));
					StatEngine.AddLevelEvent(tot);
				}
				else
					printServerError(response,www);
				// Returns to OK and drops the request whether or not the totals arrived.
				cur_state = OK;
				www = null;
			}
		}
		else if(state == OK)
		{
			// A social window that is waiting for the code is redrawn once and its flag cleared.
			// Each idle call with a request still held also runs incomes.GiveIncome.
			if(SocialWindow.me != null && SocialWindow.me.waiting_code)
			{
				SocialWindow.me.waiting_code = false;
				SocialWindow.me.DrawSocialWindow();
			}
			
				
			MainGame.player.incomes.GiveIncome();
		}
	}
}
