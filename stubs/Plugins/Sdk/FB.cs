// Stand-in for the Facebook SDK's FB entry point (namespace Facebook): init, login, Graph API
// calls, app requests, link sharing and app events. Login signs in a local test user at once: the
// app's test users (TestUsers) are friends of one another, as an app's test users are set up; the
// one signed in is TEST_USER_ID unless the FACEBOOK_TEST_USER setting or a test (SetTestUser) names
// another; the friends who have logged in to the app play, the others are the ones to invite. The
// app requests sent are kept until deleted: each receiver finds its own among its requests. The
// logins and requests are kept in FOLDER/facebook.json when a folder is given (SetDataFolder: the
// start program gives the server's data folder, so devices that share it share them), else in this
// process. The links shared are kept (Shared). Every call is logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.MiniJSON;
using Debug = UnityEngine.Debug;

namespace Facebook
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isGameShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public static class FB
	{
		public const string TEST_USER_ID = "100000000000001";
		public const string TEST_USER_NAME = "Test User";

		/// <summary>The app's test users, by id: all friends of one another.</summary>
		public static readonly Dictionary<string, string> TestUsers = new Dictionary<string, string> {
			{ TEST_USER_ID, TEST_USER_NAME }, { "100000000000002", "Test Friend A" }, { "100000000000003", "Test Friend B" }
		};

		/// <summary>What each share handed over: "url|title|description".</summary>
		public static readonly List<string> Shared = new List<string>();

		static string test_user = Environment.GetEnvironmentVariable("FACEBOOK_TEST_USER") ?? TEST_USER_ID;

		/// <summary>The test user the next login signs in.</summary>
		public static void SetTestUser(string id)
		{
			test_user = id;
		}

		static int last_id;

		/// <summary>The file that keeps the logins, the requests and the last id; null: this process keeps them.</summary>
		static string data_file;

		/// <summary>The folder whose facebook.json keeps the logins and app requests.</summary>
		public static void SetDataFolder(string folder)
		{
			data_file = Path.Combine(folder, "facebook.json");
		}

		/// <summary>The test users that have logged in to the app: the others can be invited.</summary>
		static readonly HashSet<string> LoggedIn = new HashSet<string>();

		/// <summary>The app requests sent and not deleted, one a receiver, as the Graph API lists them.</summary>
		static readonly List<Dictionary<string, object>> Requests = new List<Dictionary<string, object>>();

		/// <summary>The logins, requests and last id as the file keeps them now.</summary>
		static void Load()
		{
			if (data_file == null || !File.Exists(data_file))
				return;
			var d = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(data_file));
			LoggedIn.Clear();
			LoggedIn.UnionWith(((List<object>)d["logged_in"]).Cast<string>());
			Requests.Clear();
			Requests.AddRange(((List<object>)d["requests"]).Cast<Dictionary<string, object>>());
			last_id = Convert.ToInt32(d["last_id"]);
		}

		static void Save()
		{
			if (data_file == null)
				return;
			Directory.CreateDirectory(Path.GetDirectoryName(data_file));
			File.WriteAllText(data_file, Json.Serialize(new Dictionary<string, object> { { "logged_in", LoggedIn.ToList() }, { "requests", Requests }, { "last_id", last_id } }));
		}

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
		{
			Debug.Log("Facebook: Init");
			IsInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp()
		{
			Debug.Log("Facebook: ActivateApp");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LogIn("read", permissions, callback);
		}

		static void LogIn(string kind, IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			var granted = new List<string>();
			if (AccessToken.CurrentAccessToken != null)
				granted.AddRange(AccessToken.CurrentAccessToken.Permissions);
			if (permissions != null)
				granted.AddRange(permissions.Except(granted).ToList());
			AccessToken.CurrentAccessToken = new AccessToken("local-test-token-" + test_user, test_user, granted);
			Load();
			LoggedIn.Add(test_user);
			Save();
			Debug.Log("Facebook: login (" + kind + ": " + string.Join(",", granted) + ") as the local test user " + test_user);
			var token = new Dictionary<string, object>();
			token["user_id"] = test_user;
			token["access_token"] = AccessToken.CurrentAccessToken.TokenString;
			Answer(callback, new FBResult(token, null) { AccessToken = AccessToken.CurrentAccessToken });
		}

		public static void LogOut()
		{
			Debug.Log("Facebook: LogOut");
			AccessToken.CurrentAccessToken = null;
		}

		/// <summary>
		/// "me" gives the test user's id and name; "me/friends" the other test users that have logged in
		/// to the app; "me/invitable_friends" the other test users that have not;
		/// "me/apprequests" the requests sent to the test user; any other "me/..." edge (feed) an
		/// empty "data" list; a DELETE succeeds and deletes the request of that id.
		/// Other paths, and any call while logged out, answer with an error.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
		{
			Debug.Log("Facebook: API " + method + " " + query);
			string path = query.Split('?')[0].Trim('/');
			var res = new Dictionary<string, object>();
			string error = null;
			Load();
			if (!IsLoggedIn)
				error = "not logged in";
			else if (method == HttpMethod.DELETE)
			{
				Requests.RemoveAll(r => (string)r["id"] == path);
				Save();
				res["success"] = true;
			}
			else if (path == "me")
			{
				res["id"] = AccessToken.CurrentAccessToken.UserId;
				res["name"] = TestUsers.TryGetValue(AccessToken.CurrentAccessToken.UserId, out string name) ? name : TEST_USER_NAME;
			}
			else if (path == "me/friends" || path == "me/invitable_friends")
			{
				var friends = new List<object>();
				foreach (var u in TestUsers)
					if (u.Key != AccessToken.CurrentAccessToken.UserId && (path == "me/friends") == LoggedIn.Contains(u.Key))
						friends.Add(new Dictionary<string, object> { { "id", u.Key }, { "name", u.Value } });
				res["data"] = friends;
			}
			else if (path == "me/apprequests")
				res["data"] = Requests.Where(r => (string)((Dictionary<string, object>)r["to"])["id"] == AccessToken.CurrentAccessToken.UserId).ToList<object>();
			else if (path.StartsWith("me/"))
				res["data"] = new List<object>();
			else
				error = "unknown path " + path;
			Answer(callback, new FBResult(error == null ? res : null, error));
		}

		/// <summary>
		/// Sends the request to the friends in to: each finds it among its requests, by the id the
		/// Graph API gives a receiver's request ("request_receiver"), numbered on from the last id kept.
		/// With no one in to the player would pick friends in the dialog, which the stand-in does not
		/// show: the dialog is cancelled.
		/// </summary>
		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			List<string> receivers = to == null ? new List<string>() : to.ToList();
			Debug.Log("Facebook: AppRequest \"" + title + "\" \"" + message + "\" data = " + data + " to " + string.Join(",", receivers));
			var res = new Dictionary<string, object>();
			if (receivers.Count == 0)
			{
				res["cancelled"] = true;
				Answer(callback, new FBResult(res, null) { Cancelled = true });
				return;
			}
			Load();
			res["request"] = "req" + (++last_id);
			res["to"] = string.Join(",", receivers);
			string from = IsLoggedIn ? AccessToken.CurrentAccessToken.UserId : test_user;
			foreach (string r in receivers)
				Requests.Add(new Dictionary<string, object> {
					{ "id", res["request"] + "_" + r }, { "data", data }, { "message", message },
					{ "from", new Dictionary<string, object> { { "id", from }, { "name", TestUsers.TryGetValue(from, out string fn) ? fn : TEST_USER_NAME } } },
					{ "to", new Dictionary<string, object> { { "id", r }, { "name", TestUsers.TryGetValue(r, out string tn) ? tn : r } } }
				});
			Save();
			Answer(callback, new FBResult(res, null) { RequestID = (string)res["request"], To = receivers });
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			Debug.Log("Facebook: ShareLink " + contentURL + " \"" + contentTitle + "\" \"" + contentDescription + "\" " + photoURL);
			Shared.Add(contentURL + "|" + contentTitle + "|" + contentDescription);
			var res = new Dictionary<string, object>();
			res["postId"] = (AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.UserId : test_user) + "_" + (++last_id);
			Answer(callback, new FBResult(res, null) { PostId = (string)res["postId"] });
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			Debug.Log("Facebook: app event " + logEvent + " " + valueToSum + " " + Json.Serialize(parameters));
		}

		static void Answer<T>(FacebookDelegate<T> callback, FBResult result) where T : class, IResult
		{
			if (callback != null)
				callback(result as T);
		}
	}
}
