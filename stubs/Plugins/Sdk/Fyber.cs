// Stand-in for the Fyber SDK (namespace FyberPlugin): start, the offer wall request and ads, the
// virtual currency request, and the static FyberCallback events. A request makes an offer wall
// available at once; starting an ad shows it and it is closed at once, so it earns nothing by
// itself. The currency a user earned on the wall and not yet delivered is kept per user, as the
// offer wall's server keeps it; only a test's own call (EarnForTests) earns some. A currency
// request answers with what was earned since the last one. Every call is logged.
using System;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

namespace FyberPlugin
{
	public enum AdFormat { OFFER_WALL, REWARDED_VIDEO, INTERSTITIAL }

	public enum AdStatus { OK, Error }

	public static class FyberLogger
	{
		public static void EnableLogging(bool enable)
		{
		}
	}

	public static class FyberCallback
	{
		public static event Action<Ad> AdAvailable;
#pragma warning disable CS0067 // the stand-in never fails: never raised
		public static event Action<AdFormat> AdNotAvailable;
		public static event Action<RequestError> RequestFail;
		public static event Action<VirtualCurrencyErrorResponse> VirtualCurrencyError;
		public static event Action<string> NativeError;
#pragma warning restore CS0067
		public static event Action<Ad> AdStarted;
		public static event Action<AdResult> AdFinished;
		public static event Action<VirtualCurrencyResponse> VirtualCurrencySuccess;

		internal static void OnAdAvailable(Ad ad)
		{
			if (AdAvailable != null)
				AdAvailable(ad);
		}

		internal static void OnAdStarted(Ad ad)
		{
			if (AdStarted != null)
				AdStarted(ad);
		}

		internal static void OnAdFinished(AdResult result)
		{
			if (AdFinished != null)
				AdFinished(result);
		}

		internal static void OnVirtualCurrencySuccess(VirtualCurrencyResponse response)
		{
			if (VirtualCurrencySuccess != null)
				VirtualCurrencySuccess(response);
		}
	}

	public class Settings
	{
		public string AppId { get; internal set; }
		public string UserId { get; internal set; }
	}

	public class Fyber
	{
		readonly Settings settings = new Settings();

		/// <summary>The user that Start signed in: the one whose currency is requested.</summary>
		internal static string current_user = string.Empty;

		/// <summary>Currency earned on the offer wall and not delivered yet, by user.</summary>
		internal static readonly Dictionary<string, double> earned = new Dictionary<string, double>();

		/// <summary>For tests only: the started user completes offers on the wall worth this much currency.</summary>
		public static void EarnForTests(double coins)
		{
			double had;
			earned.TryGetValue(current_user, out had);
			earned[current_user] = had + coins;
			Debug.Log("Fyber: user " + current_user + " earned " + coins);
		}

		public static Fyber With(string appId)
		{
			var f = new Fyber();
			f.settings.AppId = appId;
			return f;
		}

		public Fyber WithUserId(string userId)
		{
			settings.UserId = userId;
			return this;
		}

		public Fyber WithSecurityToken(string securityToken)
		{
			return this;
		}

		public Settings Start()
		{
			Debug.Log("Fyber: started, app " + settings.AppId + ", user " + settings.UserId);
			current_user = settings.UserId;
			return settings;
		}
	}

	public class OfferWallRequester
	{
		public static OfferWallRequester Create()
		{
			return new OfferWallRequester();
		}

		public OfferWallRequester CloseOnRedirect(bool close)
		{
			return this;
		}

		public void Request()
		{
			Debug.Log("Fyber: offer wall requested, available");
			FyberCallback.OnAdAvailable(new Ad(AdFormat.OFFER_WALL));
		}
	}

	public class VirtualCurrencyRequester
	{
		public static VirtualCurrencyRequester Create()
		{
			return new VirtualCurrencyRequester();
		}

		/// <summary>Answers with the currency the user earned since the last request.</summary>
		public void Request()
		{
			double delta;
			Fyber.earned.TryGetValue(Fyber.current_user, out delta);
			Fyber.earned[Fyber.current_user] = 0;
			Debug.Log("Fyber: currency requested for user " + Fyber.current_user + ", delta " + delta);
			FyberCallback.OnVirtualCurrencySuccess(new VirtualCurrencyResponse { DeltaOfCoins = delta });
		}
	}

	public class Ad
	{
		bool Started;

		public AdFormat AdFormat { get; private set; }

		internal Ad(AdFormat format)
		{
			AdFormat = format;
		}

		/// <summary>An ad is shown once: a second Start does nothing.</summary>
		public void Start()
		{
			if (Started)
			{
				Debug.Log("Fyber: " + AdFormat + " already started");
				return;
			}
			Started = true;
			Debug.Log("Fyber: " + AdFormat + " shown and closed at once");
			FyberCallback.OnAdStarted(this);
			FyberCallback.OnAdFinished(new AdResult { AdFormat = AdFormat, Status = AdStatus.OK, Message = "closed" });
		}
	}

	public class AdResult
	{
		public AdFormat AdFormat { get; internal set; }
		public AdStatus Status { get; internal set; }
		public string Message { get; internal set; }
	}

	public class RequestError
	{
		public string Description { get; internal set; }
	}

	public class VirtualCurrencyResponse
	{
		public double DeltaOfCoins { get; internal set; }
	}

	public class VirtualCurrencyErrorResponse
	{
		public string Type { get; internal set; }
		public string Code { get; internal set; }
		public string Message { get; internal set; }
	}
}
