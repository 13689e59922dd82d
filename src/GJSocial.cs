using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook;

/// <summary>
/// The game's side of Facebook: sign-in, the player's id, name and token, the friends who play
/// and the ones who can be invited, app events, shares and feed posts, invites, help requests for
/// buildings and incoming requests. After sign-in the account is linked on the game's server
/// (CloudStorage), the social context and the friends who play are sent there (RefFactory).
/// </summary>
public static class GJSocial
{
	public static int FB_POST_LVLUP = 1;
	public static int FB_POST_NEWACH = 2;
	public static int FB_POST_QCOMP = 3;
	public static int FB_POST_CASTLEUP = 4;
	public static int FB_POST_CHESTUP = 5;

	/// <summary>
	/// Friends may be asked to help with a building, and their accepted requests are polled.
	/// </summary>
	public static bool FRIENDS_BUILD_ON = true;

	/// <summary>
	/// At most one silent feed post per this many seconds.
	/// </summary>
	public static int SILENT_POST_PERIOD = 3600;

	/// <summary>
	/// PlayerPrefs key: 1 once the player has signed in, so later starts sign in again at once.
	/// </summary>
	static string CONNECTED_KEY = "fb_connected";

	static List<string> READ_PERMISSIONS = new List<string>() { "public_profile", "user_friends" };

	public static string fb_id = string.Empty;
	public static string fb_acces_token = string.Empty;
	public static string fb_name = string.Empty;
	public static string fb_pic_url = string.Empty;

	public static FacebookFriends fb_playing_friends = new FacebookFriends();
	public static FacebookFriends fb_invitible_friends = new FacebookFriends();

	/// <summary>
	/// Playing friends who were not asked for help lately.
	/// </summary>
	public static AllUsingFriends asked_friends = new AllUsingFriends();

	/// <summary>
	/// Set when a sign-in is started; InitializeFBSDK starts one only while it is false.
	/// </summary>
	public static bool fb_login_was_ever_tried;

	static bool login_wanted;
	static bool init_started;
	static List<Action> after_init = new List<Action>();

	//----------------------------------------------------------------------------------------------
	// Start and sign-in
	//----------------------------------------------------------------------------------------------

	/// <summary>
	/// Runs a while after the game has started. A player who signed in before is signed in again;
	/// any other is offered the sign-in dialog, at most once a day.
	/// </summary>
	public static void GameStartInit()
	{
		Debug.Log("GJSocial.GameStartInit, connected before = " + PlayerPrefs.GetInt(CONNECTED_KEY, 0));
		if (PlayerPrefs.GetInt(CONNECTED_KEY, 0) == 1)
		{
			fb_login_was_ever_tried = false;
			InitializeFBSDK();
			return;
		}
		WhenInitialized(null);
		if (FBLoginDialog.IsShowTimeOk())
			WindowStacker.OpenWindow(new CallableAction(FBLoginDialog.OpenWindow));
	}

	/// <summary>
	/// Initializes the SDK if needed and signs the player in.
	/// </summary>
	public static void InitializeFBSDK()
	{
		login_wanted = true;
		WhenInitialized(TryLogin);
	}

	public static bool IsLoggedIn()
	{
		return FB.IsInitialized && FB.IsLoggedIn && fb_id != string.Empty;
	}

	/// <summary>
	/// Runs f once the SDK is initialized, starting the initialization on the first call.
	/// </summary>
	static void WhenInitialized(Action f)
	{
		if (FB.IsInitialized)
		{
			if (f != null)
				f();
			return;
		}
		if (f != null)
			after_init.Add(f);
		if (init_started)
			return;
		init_started = true;
		FB.Init(OnInitComplete, OnHideUnity);
	}

	static void OnInitComplete()
	{
		Debug.Log("GJSocial: Facebook initialized, logged in = " + FB.IsLoggedIn);
		FB.ActivateApp();
		List<Action> l = new List<Action>(after_init);
		after_init.Clear();
		foreach (Action f in l)
			f();
		if (FB.IsLoggedIn && fb_id == string.Empty)
			OnLoggedIn();
	}

	/// <summary>
	/// The game stops while a Facebook screen covers it.
	/// </summary>
	static void OnHideUnity(bool isGameShown)
	{
		GJGameEngine.is_enabled = isGameShown;
	}

	static void TryLogin()
	{
		if (FB.IsLoggedIn)
		{
			if (fb_id == string.Empty)
				OnLoggedIn();
			return;
		}
		if (!login_wanted || fb_login_was_ever_tried)
			return;
		fb_login_was_ever_tried = true;
		FB.LogInWithReadPermissions(READ_PERMISSIONS, OnLoginResult);
	}

	static void OnLoginResult(ILoginResult result)
	{
		if (result == null || !string.IsNullOrEmpty(result.Error) || result.Cancelled || !FB.IsLoggedIn)
		{
			Debug.Log("GJSocial: login failed: " + (result == null ? "no result" : result.Cancelled ? "cancelled" : result.Error));
			return;
		}
		OnLoggedIn();
	}

	/// <summary>
	/// Keeps the player's id and token, counts the login for quests, links the account on the
	/// game's server and loads the player's name, friends and requests.
	/// </summary>
	static void OnLoggedIn()
	{
		AccessToken t = AccessToken.CurrentAccessToken;
		fb_id = t.UserId;
		fb_acces_token = t.TokenString;
		Debug.Log("GJSocial: logged in as " + fb_id);
		PlayerPrefs.SetInt(CONNECTED_KEY, 1);
		if (MainGame.player != null)
		{
			MainGame.player.unistorage.SetValue("fb_have_conected", "1");
			MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FACEBOOK_LOGIN, -1);
			MainGame.player.SetDirty();
		}
		GJStats.LogFacebookEvent("Login");

		CloudStorage.stack.Add(CloudStorage.TYPE_FB);
		CloudStorage.ProcessStack();

		FB.API("me?fields=id,name,picture", HttpMethod.GET, OnMe);
		FB.API("me/friends?fields=id,name,picture", HttpMethod.GET, OnFriends);
		FB.API("me/invitable_friends?fields=id,name,picture", HttpMethod.GET, OnInvitableFriends);
		FB.API("me/apprequests", HttpMethod.GET, OnAppRequests);
		if (FRIENDS_BUILD_ON)
			RefFactory.GetAcceptedFbRequests();
	}

	static void OnMe(IGraphResult result)
	{
		if (!IsGood(result, "me"))
			return;
		IDictionary<string, object> d = result.ResultDictionary;
		if (d.ContainsKey("name"))
			fb_name = d["name"] + string.Empty;
		fb_pic_url = GetPictureURL(d, fb_id);
		RefFactory.SendSocialPut();
	}

	static void OnFriends(IGraphResult result)
	{
		if (!IsGood(result, "friends"))
			return;
		fb_playing_friends.ParseGraphFriends(result.ResultDictionary["data"] as IList);
		Debug.Log("GJSocial: " + fb_playing_friends.friends.Count + " friends play");
		RefFactory.GetSocialFriends();
	}

	static void OnInvitableFriends(IGraphResult result)
	{
		if (!IsGood(result, "invitable friends"))
			return;
		fb_invitible_friends.ParseGraphFriends(result.ResultDictionary["data"] as IList);
	}

	static void OnAppRequests(IGraphResult result)
	{
		if (!IsGood(result, "requests"))
			return;
		List<object> items = new List<object>();
		foreach (object o in (IList)result.ResultDictionary["data"])
			items.Add(o);
		FBRequest.ParseRequest(items, FBRequest.incoming_request.list);
		FBRequest.ProcessIncomingRequests();
	}

	static bool IsGood(IResult result, string what)
	{
		if (result == null || !string.IsNullOrEmpty(result.Error) || result.ResultDictionary == null)
		{
			Debug.LogWarning("GJSocial: " + what + " failed: " + (result == null ? "no result" : result.Error));
			return false;
		}
		if (what != "me" && !(result.ResultDictionary.ContainsKey("data") && result.ResultDictionary["data"] is IList))
		{
			Debug.LogWarning("GJSocial: " + what + " has no data");
			return false;
		}
		return true;
	}

	/// <summary>
	/// The picture in a Graph API answer ({picture: {data: {url}}}), else the user's picture
	/// address.
	/// </summary>
	public static string GetPictureURL(IDictionary<string, object> d, string id)
	{
		object p;
		if (d.TryGetValue("picture", out p))
		{
			Dictionary<string, object> pd = p as Dictionary<string, object>;
			if (pd != null && pd.ContainsKey("data"))
			{
				Dictionary<string, object> data = pd["data"] as Dictionary<string, object>;
				if (data != null && data.ContainsKey("url"))
					return data["url"] + string.Empty;
			}
		}
		return "https://graph.facebook.com/" + id + "/picture?type=square";
	}

	/// <summary>
	/// What a friend's game shows of this player (a gift's sender): "player id,name,picture".
	/// Commas in the name would break the three parts, so they become spaces.
	/// </summary>
	public static string GetSocialDataString()
	{
		string id = MainGame.player != null ? MainGame.player.unique_id : string.Empty;
		return id + "," + fb_name.Replace(',', ' ') + "," + fb_pic_url.Replace(',', ' ');
	}

	//----------------------------------------------------------------------------------------------
	// App events
	//----------------------------------------------------------------------------------------------

	public static void LogEvent(string name, float value, Dictionary<string, object> parameters)
	{
		WhenInitialized(delegate
		{
			FB.LogAppEvent(name, value, parameters);
		});
	}

	//----------------------------------------------------------------------------------------------
	// Shares and posts
	//----------------------------------------------------------------------------------------------

	/// <summary>
	/// Shares the game's store page with a text about the event (type FB_POST_*; param is the
	/// level, achievement or quest id). A done share counts for quests.
	/// </summary>
	public static void PostFBStream(int type, int param)
	{
		string title = GJL.L("FB_POST_HDR_" + type, param);
		string text = GJL.L("FB_POST_TXT_" + type, param);
		WhenInitialized(delegate
		{
			FB.ShareLink(new Uri(GamePreferences.GAME_STORE_URL), title, text, null, delegate(IShareResult result)
			{
				if (result == null || !string.IsNullOrEmpty(result.Error) || result.Cancelled)
				{
					Debug.Log("GJSocial: share not done");
					return;
				}
				Debug.Log("GJSocial: shared, post " + result.PostId);
				GJStats.LogFacebookEvent("Post" + type);
				MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_POST_FB, -1);
			});
		});
	}

	public static void SilentPostLevelUp(int level)
	{
		SilentPost(FB_POST_LVLUP, level);
	}

	public static void SilentPostAchievementComplete(Quest ach)
	{
		if (ach != null)
			SilentPost(FB_POST_NEWACH, ach.id);
	}

	public static void SilentPostQuestComplete(QuestDescription quest)
	{
		if (quest != null)
			SilentPost(FB_POST_QCOMP, quest.id);
	}

	/// <summary>
	/// Posts the event to the signed-in player's feed without a dialog, when the player allows
	/// posts (the options' share_fb) and the last one is SILENT_POST_PERIOD old.
	/// </summary>
	static void SilentPost(int type, int param)
	{
		if (!IsLoggedIn() || MainGame.me == null || !MainGame.me.game_options.share_fb)
			return;
		int now = GJCommon.current_timestamp;
		if (now - MainGame.me.game_options.last_post_time < SILENT_POST_PERIOD)
			return;
		MainGame.me.game_options.last_post_time = now;
		MainGame.me.game_options.Save();
		Dictionary<string, string> form = new Dictionary<string, string>();
		form["link"] = GamePreferences.GAME_STORE_URL;
		form["message"] = GJL.L("FB_POST_TXT_" + type, param);
		FB.API("me/feed", HttpMethod.POST, delegate(IGraphResult result)
		{
			if (result == null || !string.IsNullOrEmpty(result.Error))
				Debug.LogWarning("GJSocial: feed post failed: " + (result == null ? "no result" : result.Error));
		}, form);
	}

	//----------------------------------------------------------------------------------------------
	// Invites and requests
	//----------------------------------------------------------------------------------------------

	/// <summary>
	/// Lets the player pick friends who do not play yet and invites them.
	/// </summary>
	public static void InviteFriends()
	{
		Invite(null);
	}

	public static void InviteOneFriend(string friend_id)
	{
		Invite(string.IsNullOrEmpty(friend_id) ? null : new List<string>() { friend_id });
	}

	static void Invite(List<string> to)
	{
		if (!IsLoggedIn())
		{
			InitializeFBSDK();
			return;
		}
		List<object> filters = to == null ? new List<object>() { "app_non_users" } : null;
		FB.AppRequest(GJL.L("FB_INVITE_TXT"), to, filters, null, null, "invite", GJL.L("FB_INVITE_HDR"), delegate(IAppRequestResult result)
		{
			if (result == null || !string.IsNullOrEmpty(result.Error) || result.Cancelled || result.To == null)
			{
				Debug.Log("GJSocial: invite not sent");
				return;
			}
			int n = 0;
			foreach (string s in result.To)
				n++;
			Debug.Log("GJSocial: invited " + n + " friends");
			GJStats.LogFacebookEvent("Invite");
			if (n > 0)
				MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FB_FRIENS_INV, -1, n);
		});
	}

	/// <summary>
	/// Asks friends to help build co. With only_playing, friends who play and have not helped are
	/// asked directly (at most count of them); otherwise, or when there are none, the player picks
	/// up to count friends. The request id is kept on the building, which the accepted requests
	/// (FBRequest.ProcessOutgoingRequests) are matched against.
	/// </summary>
	public static void RequestFriends(bool only_playing, int count, CityObject co)
	{
		if (!IsLoggedIn())
		{
			InitializeFBSDK();
			return;
		}
		List<string> to = null;
		if (only_playing)
		{
			to = new List<string>();
			foreach (string id in asked_friends.GetPalyingFriends())
			{
				if (to.Count >= count)
					break;
				if (!MainGame.player.using_friends.Contains(id) && !co.approved_friends.friends_id.Contains(id))
					to.Add(id);
			}
			if (to.Count == 0)
				to = null;
		}
		List<string> exclude = new List<string>(co.approved_friends.friends_id);
		FB.AppRequest(GJL.L("FB_HELP_REQ_TXT"), to, null, exclude, count, "help", GJL.L("FB_HELP_REQ_HDR"), delegate(IAppRequestResult result)
		{
			if (result == null || !string.IsNullOrEmpty(result.Error) || result.Cancelled || string.IsNullOrEmpty(result.RequestID))
			{
				Debug.Log("GJSocial: help request not sent");
				return;
			}
			Debug.Log("GJSocial: help request " + result.RequestID + " sent");
			co.approved_friends.requests_id.Add(result.RequestID);
			co.has_linked_request = true;
			MainGame.player.GetCurrentMap().AddRequestLinkedCo(co);
			co.SetObjectTypeCollectionDirty();
			GJStats.LogFacebookEvent("HelpRequest");
		});
	}

	/// <summary>
	/// Removes a handled request from Facebook.
	/// </summary>
	public static void DeleteFriendsRequest(string request_id)
	{
		if (string.IsNullOrEmpty(request_id) || !IsLoggedIn())
			return;
		FB.API(request_id, HttpMethod.DELETE, delegate(IGraphResult result)
		{
			if (result == null || !string.IsNullOrEmpty(result.Error))
				Debug.LogWarning("GJSocial: request " + request_id + " not deleted: " + (result == null ? "no result" : result.Error));
		});
	}
}
