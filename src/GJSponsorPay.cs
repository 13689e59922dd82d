/*
 * Connects the Fyber SDK's offer wall, video and virtual-currency callbacks to in-game crystal
 * rewards. The constructor stores the player id and calls Init, which subscribes this instance's
 * handlers to the static FyberCallback events, starts the SDK and requests an offer wall. Ads that
 * arrive are cached by format and dropped again when they start or become unavailable. Currency
 * answers, from Fyber or forwarded from other sources, go through DoProcessDeltaCoins, which
 * advances a quest objective and then grants crystals. Static flags shared by all instances make
 * the coin-polling timer chain and the on-load check start at most once per process.
 */
using UnityEngine;
using System;
using FyberPlugin;

[System.Serializable]
public class GJSponsorPay
{
	string appId;
	string securityToken;
	string userId;

	string customCurrencyName="Crystals"; // Predefined by publisher in SponserPay dashboard

	/// <summary>
	/// Set by Init and LaunchOfferWall, and cleared by RequestNewCoins. CheckCoinsOnLoad asks for
	/// coins only while it is true.
	/// </summary>
	public bool need_check_coins=true;

	bool be_enabled = false;

	SimpleWindow simple_window;

	/// <summary>
	/// Static, so the on-load coin check happens once per process even if several instances are
	/// created.
	/// </summary>
	[System.NonSerialized]
	static bool checked_coins_on_load = false;

	bool be_inited = false;

	/// <summary>
	/// Static guard that lets LaunchOfferWall start the self-rearming polling timer only once,
	/// whichever platform launches first.
	/// </summary>
	[System.NonSerialized]
	static bool listener_added = false;

	/// <summary>
	/// Filled by OnAdAvailable. ShowVideo and ShowOfferWall act only when their field is non-null.
	/// </summary>
	global::FyberPlugin.Ad videoAd;

	global::FyberPlugin.Ad interstitialAd;

	global::FyberPlugin.Ad ofwAd;

	GameObject getjar_go;

	/// <summary>
	/// userId is assigned before Init because the SDK start reads it. Each instance built on the
	/// SPONSORPAY platform adds its own handlers to static events, so call UnassignEvents before
	/// discarding it or its handlers keep firing.
	/// </summary>
	public GJSponsorPay(string player_id)
	{
		appId = "YOUR_FYBER_APP_ID";
		securityToken = "YOUR_FYBER_SECURITY_TOKEN";
		userId = string.Empty;

		UnityEngine.Debug.Log("[fyber] GJSponsorPay .ctor");

		userId = player_id;
		Init();
	}

	/// <summary>
	/// CURRENT_OFFERS_PLATFORM is compared with these ids to pick a branch. Init does work only for
	/// PLATFORM_SPONSORPAY, and LaunchOfferWall returns at once for PLATFORM_GETJAR.
	/// </summary>
	[System.NonSerialized]
	public static int PLATFORM_SPONSORPAY = 1;
	[System.NonSerialized]
	public static int PLATFORM_TAPJOY = 2;
	[System.NonSerialized]
	public static int PLATFORM_GETJAR = 3;

	[System.NonSerialized]
	public static int CURRENT_OFFERS_PLATFORM = PLATFORM_SPONSORPAY;

	/// <summary>
	/// Wraps a plain Action as the Boo ICallable that GJTimer.AddTimer accepts. Call ignores its
	/// arguments and returns null.
	/// </summary>
	class TimerCallback : Boo.Lang.ICallable
	{
		System.Action action;

		public TimerCallback(System.Action action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			action();
			return null;
		}
	}

	/// <summary>
	/// The handlers are attached before Start so that callbacks raised during startup are not
	/// missed. The closing offer wall request is what eventually fills ofwAd through OnAdAvailable.
	/// </summary>
	void Init()
	{
		UnityEngine.Debug.Log("[fyber] GJSponsorPay.Init(). Platform = " + CURRENT_OFFERS_PLATFORM);
		if (CURRENT_OFFERS_PLATFORM == PLATFORM_SPONSORPAY)
		{
			UnityEngine.Debug.Log("[fyber] Fyber init. Platform = " + CURRENT_OFFERS_PLATFORM);
			FyberLogger.EnableLogging(true);

			FyberCallback.AdAvailable						+= OnAdAvailable;
			FyberCallback.AdNotAvailable					+= OnAdNotAvailable;
			FyberCallback.RequestFail						+= OnRequestFail;

			FyberCallback.VirtualCurrencySuccess			+= OnCurrencyResponse;
			FyberCallback.VirtualCurrencyError				+= OnCurrencyErrorResponse;

			FyberCallback.NativeError						+= OnNativeExceptionReceivedFromSDK;
			FyberCallback.AdStarted							+= OnAdStarted;
			FyberCallback.AdFinished						+= OnAdFinished;

			Settings settings = Fyber
				.With(appId)
				.WithUserId(userId)
				.WithSecurityToken(securityToken)
				.Start();

			UnityEngine.Debug.Log("[fyber] Offer wall request");
			OfferWallRequester.Create().CloseOnRedirect(true).Request();

			need_check_coins = true;

			UnityEngine.Debug.Log("[fyber] Fyber endinit.");

		}
	}

	/// <summary>
	/// The video and interstitial caches are cleared once they start so they cannot be started
	/// twice. The offer wall ad is kept because ShowOfferWall restarts it.
	/// </summary>
	private void OnAdStarted(FyberPlugin.Ad ad)
	{
		UnityEngine.Debug.Log("[fyber] OnAdStarted");
		switch(ad.AdFormat)
		{
			case AdFormat.OFFER_WALL:
				
				break;
			case AdFormat.REWARDED_VIDEO:
				videoAd = null;
				break;
			case AdFormat.INTERSTITIAL:
				interstitialAd = null;
				break;
		}
	}

	private void OnAdFinished(FyberPlugin.AdResult result)
	{
		UnityEngine.Debug.Log("[fyber] OnAdFinished AdFormat = " + result.AdFormat);
		switch(result.AdFormat)
		{
			case AdFormat.OFFER_WALL:
				UnityEngine.Debug.Log("[fyber] OfferWall closed");
				break;
			case AdFormat.REWARDED_VIDEO:
				UnityEngine.Debug.Log("[fyber] video closed with result: " + result.Status + "and message: " + result.Message);
				break;
		}
	}

	private void OnAdAvailable(FyberPlugin.Ad ad)
	{
		UnityEngine.Debug.Log("[fyber] OnAdAvailable");
		switch(ad.AdFormat)
		{
			case AdFormat.OFFER_WALL:
				ofwAd = ad;
				break;
			case AdFormat.REWARDED_VIDEO:
				videoAd = ad;
				break;
			case AdFormat.INTERSTITIAL:
				interstitialAd = ad;
				break;
		}
	}

	private void OnRequestFail(FyberPlugin.RequestError error)
	{
		UnityEngine.Debug.Log("[fyber] Request error: " + error.Description);
	}

	/// <summary>
	/// Mirrors OnAdStarted: the offer wall cache is left as it was, while video and interstitial
	/// are dropped.
	/// </summary>
	private void OnAdNotAvailable(FyberPlugin.AdFormat adFormat)
	{
		UnityEngine.Debug.Log("[fyber] OnAdNotAvailable");
		switch(adFormat)
		{
			case AdFormat.OFFER_WALL:
				
				break;
			case AdFormat.REWARDED_VIDEO:
				videoAd = null;
				break;
			case AdFormat.INTERSTITIAL:
				interstitialAd = null;
				break;
		}
	}

	private void DrawErrorMessage(string msg)
	{
		new SimpleWindow(GJL.L("ERROR"), msg,
			GJL.L("OK"),
			null);
	}

	/// <summary>
	/// Credits the amount through the same path as a Fyber currency answer. The voucher token is
	/// only logged.
	/// </summary>
	private void OnGetjarReceived(int amount, string voucher_token)
	{
		UnityEngine.Debug.Log("[fyber] OnGetjarReceived(" + amount + ", " + voucher_token + ")");
		OnSPDeltaOfCoinsReceived(amount, string.Empty);
	}

	/// <summary>
	/// The SDK's Ad type must have a private instance field named "Started". Resetting it to false
	/// lets the same cached ad be started again. If the field is absent, GetField returns null and
	/// SetValue throws NullReferenceException. A fresh wall is requested afterwards.
	/// </summary>
	public virtual void ShowOfferWall()
	{
		UnityEngine.Debug.Log("[fyber] ShowOfferWall");
		if (ofwAd != null)
		{
			UnityEngine.Debug.Log("[fyber] PRE ofwAd.Start()");

			ofwAd.GetType().GetField("Started",
				System.Reflection.BindingFlags.NonPublic |
				System.Reflection.BindingFlags.Instance)
				.SetValue(ofwAd, false);

			ofwAd.Start();

			UnityEngine.Debug.Log("[fyber] Offer wall request");
			OfferWallRequester.Create().CloseOnRedirect(true).Request();
		}
	}

	/// <summary>
	/// Has a side effect: when nothing is cached it fires a request, so a later call may return
	/// true.
	/// </summary>
	public virtual bool isOfferwallAvailable()
	{
		if (ofwAd == null)
		{
			UnityEngine.Debug.Log("[fyber] Offer wall request");
			OfferWallRequester.Create().CloseOnRedirect(true).Request();
			return false;
		}
		return true;
	}

	/// <summary>
	/// Closes any open simple_window first. On the first SponsorPay or Tapjoy launch it arms a
	/// timer of 20 whose callback then rearms itself every 40, so polling never stops once begun.
	/// </summary>
	public virtual void LaunchOfferWall()
	{
		UnityEngine.Debug.Log("[fyber] LaunchOfferWall, CURRENT_OFFERS_PLATFORM = " + CURRENT_OFFERS_PLATFORM);

		if (simple_window != null)
		{
			simple_window.OnClosePressed();
			simple_window = null;
		}

		if (CURRENT_OFFERS_PLATFORM == PLATFORM_GETJAR)
			return;

		if (CURRENT_OFFERS_PLATFORM == PLATFORM_SPONSORPAY)
		{
			need_check_coins = true;
			UnityEngine.Debug.Log("[fyber] PRE ShowOfferWall");
			ShowOfferWall();

			if (!listener_added)
			{
				listener_added = true;
				GJTimer.AddTimer(20, new TimerCallback(ReqSPCoins));
			}
		} else if (CURRENT_OFFERS_PLATFORM == PLATFORM_TAPJOY)
		{
			TapjoyMainSceneScript.ShowOfferWall();

			if (!listener_added)
			{
				listener_added = true;
				GJTimer.AddTimer(20, new TimerCallback(ReqTJCoins));
			}
		}
	}

	static void ReqTJCoins()
	{
		TapjoyPlugin.GetTapPoints();
		GJTimer.AddTimer(40, new TimerCallback(ReqTJCoins));
	}

	/// <summary>
	/// Rearms even when MainGame.sponsor_pay is null, so polling resumes once an instance exists.
	/// </summary>
	static void ReqSPCoins()
	{
		if (MainGame.sponsor_pay != null)
			MainGame.sponsor_pay.RequestNewCoins();
		GJTimer.AddTimer(40, new TimerCallback(ReqSPCoins));
	}

	/// <summary>
	/// Pending Tapjoy points are credited and zeroed on every call. Only the platform-specific
	/// request below is limited to the first call.
	/// </summary>
	public static void CheckCoinsOnLoad()
	{
		if (TapjoyMainSceneScript.points_to_add > 0)
		{
			UnityEngine.Debug.Log("TJ ADD " + TapjoyMainSceneScript.points_to_add);

			DoProcessDeltaCoins(TapjoyMainSceneScript.points_to_add);

			TapjoyMainSceneScript.points_to_add = 0;
		}

		if (!checked_coins_on_load)
		{
			checked_coins_on_load = true;

			if (CURRENT_OFFERS_PLATFORM == PLATFORM_SPONSORPAY)
			{
				if (MainGame.sponsor_pay != null && MainGame.sponsor_pay.need_check_coins)
					MainGame.sponsor_pay.RequestNewCoins();
			} else if (CURRENT_OFFERS_PLATFORM == PLATFORM_TAPJOY)
			{
				TapjoyMainSceneScript.RequestCoinsOnLoad();
			}
		}
	}

	/// <summary>
	/// need_check_coins is cleared before the request is sent, so CheckCoinsOnLoad does not request
	/// again while an answer is pending.
	/// </summary>
	public virtual void RequestNewCoins()
	{
		need_check_coins = false;
		UnityEngine.Debug.Log("RequestNewCoins");
		// The answer comes to OnCurrencyResponse (VirtualCurrencySuccess), which credits it.
		VirtualCurrencyRequester.Create().Request();
	}

	private void OnNativeExceptionReceivedFromSDK(string message)
	{
		UnityEngine.Debug.LogError("[fyber] SponsorPay Error with message: " + message);
	}

	/// <summary>
	/// The quest objective is checked before the reward is given.
	/// </summary>
	public static void DoProcessDeltaCoins(int c)
	{
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_GET_SPONSORPAY_CRY, 0, c);

		GiveRew(c);
	}

	/// <summary>
	/// Deltas below 1 are ignored, and the cast truncates, so 2.7 credits 2. be_inited is set
	/// whether or not anything was credited.
	/// </summary>
	private void OnCurrencyResponse(FyberPlugin.VirtualCurrencyResponse response)
	{
		UnityEngine.Debug.Log("[fyber] Get cri  " + response.DeltaOfCoins);

		if (response.DeltaOfCoins >= 1)
		{
			int c = (int)response.DeltaOfCoins;

			DoProcessDeltaCoins(c);
		}

		if (CURRENT_OFFERS_PLATFORM == PLATFORM_SPONSORPAY)
			be_inited = true;
	}

	/// <summary>
	/// Clearing videoAd after Start means a second call does nothing until OnAdAvailable supplies a
	/// new video.
	/// </summary>
	public virtual void ShowVideo()
	{
		UnityEngine.Debug.Log("[fyber] ShowVideo");
		if (videoAd != null)
		{
			UnityEngine.Debug.Log("[fyber] PRE videoAd.Start()");
			videoAd.Start();
			videoAd = null;
		}
	}

	private void OnSPDeltaOfCoinsReceived(double deltaOfCoins, string lastTransactionId)
	{
		UnityEngine.Debug.Log("[fyber] Get cri  " + deltaOfCoins);

		if (deltaOfCoins >= 1)
		{
			int c = (int)deltaOfCoins;

			DoProcessDeltaCoins(c);
		}

		if (CURRENT_OFFERS_PLATFORM == PLATFORM_SPONSORPAY)
			be_inited = true;
	}

	/// <summary>
	/// Builds a GameRes whose only nonzero argument is the crystal count in the last position and
	/// applies it through ProcessDrop(0,0).
	/// </summary>
	public static void GiveRew(int cri)
	{
		GameRes r = new GameRes(0, 0, 0, 0, 0, cri);

		r.ProcessDrop(0,0);
	}

	public virtual void OpenBrandEngage()
	{
		LaunchOfferWall();
	}

	void SetNeedCheckOn()
	{
		need_check_coins = true;
	}

	/// <summary>
	/// be_enabled is true only after a response that reports offers. An error resets it to false.
	/// </summary>
	public virtual void OnSPBrandEngageResponseReceived(bool offersAvailable)
	{
		UnityEngine.Debug.Log("[fyber] OnSPBrandEngageResponseReceived : " + offersAvailable);
		be_enabled = offersAvailable;
	}

	public virtual void OnSPBrandEngageErrorReceived(string message)
	{
		UnityEngine.Debug.Log("[fyber] OnSPBrandEngageErrorReceived Error:" + message);
		be_enabled = false;
	}

	private void OnCurrencyErrorResponse(FyberPlugin.VirtualCurrencyErrorResponse error)
	{
		String errorCodeMessage = String.Format("[fyber] Delta of coins request failed.\n" +
		                                        "Error Type: {0}\n" +
		                                        "Error Code: {1}\n" +
		                                        "Error Message: {2}",
		                                        error.Type, error.Code, error.Message);

		UnityEngine.Debug.LogError(errorCodeMessage);
	}

	/// <summary>
	/// Removes exactly the handlers Init adds. Removing a handler that was never added leaves the
	/// event unchanged, so this is harmless after a non-SponsorPay Init.
	/// </summary>
	public virtual void UnassignEvents()
	{
		FyberCallback.AdAvailable						-= OnAdAvailable;
		FyberCallback.AdNotAvailable					-= OnAdNotAvailable;
		FyberCallback.RequestFail						-= OnRequestFail;
		
		FyberCallback.VirtualCurrencySuccess			-= OnCurrencyResponse;
		FyberCallback.VirtualCurrencyError				-= OnCurrencyErrorResponse;
		
		FyberCallback.NativeError						-= OnNativeExceptionReceivedFromSDK;
		FyberCallback.AdStarted							-= OnAdStarted;
		FyberCallback.AdFinished						-= OnAdFinished;
	}
}
