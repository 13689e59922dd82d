// Stand-in for the game's ref server, the JSON endpoints that RefFactory posts to. A request is
// {appId, userId, time, appVersion, payload, signature}; the answer is {code, msg, payload}.
// register/login give a token; every other call must be signed md5(userId + time + token), or it
// gets code 4 (RefFactory logs in again). What players put (storage buckets, scores, ref code
// uses, gifts, links, requests, reports) is kept in DIR/state.json, where an operator also puts
// the incomes it gives (Incomes: recipient to [{Id, Type, Msg, Items}]). The lists an operator
// would set up (ref types, exclusives, presets, leaderboards, store prices) come from the lists/
// files.
//
// Codes: 0 OK; 4 bad token; 5 wrong password (login); 7 no such player (login); 11 no such
// leaderboard; 20 no such ref code; 21 own ref code; 22 a ref code was already used;
// 31 already registered (register); 70 no storage yet (storage/get).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
	public class RefServer
	{
		class User
		{
			public string Id, Pass, Platform, Lang, DeviceInfo, Token;
			public JObject Entries;
			public int Sessions;
			public string Refcode, Reftype, UsedRefcode;
			/// <summary>Uses of this player's code not yet rewarded: ref type to the users.</summary>
			public Dictionary<string, List<string>> ReferralIncomes = new Dictionary<string, List<string>>();
			public string StorageId;
			public Dictionary<string, Bucket> Buckets = new Dictionary<string, Bucket>();
			public Dictionary<string, string> SocialData = new Dictionary<string, string>();
			public Dictionary<string, int> OfferBuys = new Dictionary<string, int>();
			public JObject LastReport;
			public List<JToken> Purchases = new List<JToken>();
		}

		class Bucket
		{
			public string Data;
			public int Access;
		}

		class Income
		{
			public string Id, Type, Msg, From;
			public Dictionary<string, string> Attributes = new Dictionary<string, string>();
			/// <summary>An item or resource income's items: item id or resource name to the count.</summary>
			public Dictionary<string, int> Items = new Dictionary<string, int>();
		}

		class Score
		{
			public string Name;
			public int Value;
			public long Changed;
		}

		class State
		{
			public Dictionary<string, User> Users = new Dictionary<string, User>();
			/// <summary>"linkType:socialId" to the player it is linked to.</summary>
			public Dictionary<string, string> Links = new Dictionary<string, string>();
			/// <summary>Recipient (player id or social id) to the incomes waiting for it.</summary>
			public Dictionary<string, List<Income>> Incomes = new Dictionary<string, List<Income>>();
			/// <summary>Leaderboard id to each player's score.</summary>
			public Dictionary<string, Dictionary<string, Score>> Boards = new Dictionary<string, Dictionary<string, Score>>();
			/// <summary>Social request id to the social ids that accepted it.</summary>
			public Dictionary<string, List<string>> Requests = new Dictionary<string, List<string>>();
			/// <summary>Social request id to the social id of the friend who sent it.</summary>
			public Dictionary<string, string> RequestOwners = new Dictionary<string, string>();
			/// <summary>When each listed exclusive, preset or leaderboard with no startMillis was first given out.</summary>
			public Dictionary<string, long> Starts = new Dictionary<string, long>();
			public int NextId = 1;
		}

		static readonly HashSet<string> ApiHosts = new HashSet<string> {
			"sys1.refserver.example", "mobile.refserver.example", "app-dev.refserver.example",
			"mobile.game.example", "app-dev.game.example"
		};

		delegate JToken Endpoint(User u, JObject p, out int code, out string msg);

		readonly Dictionary<string, Endpoint> endpoints;
		readonly string statePath;
		readonly State state;
		readonly Random rnd = new Random();

		public RefServer(string dataDir)
		{
			statePath = Path.Combine(dataDir, "state.json");
			state = File.Exists(statePath) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(statePath)) : new State();
			endpoints = new Dictionary<string, Endpoint> {
				["/register"] = Register, ["/login"] = Login, ["/ping"] = Ping,
				["/profile/get"] = ProfileGet, ["/reftype/list"] = ReftypeList,
				["/ref-code/use"] = RefcodeUse, ["/ref-code/accept"] = RefcodeAccept,
				["/exclusive/list"] = ExclusiveList, ["/offer/buy"] = OfferBuy,
				["/android-payment/list"] = PaymentList, ["/preset/list"] = PresetList,
				["/income/list"] = IncomeList, ["/income/accept"] = IncomeAccept,
				["/leaderboard/list"] = LeaderboardList, ["/leaderboard/info"] = LeaderboardInfo,
				["/leaderboard/top"] = LeaderboardTop, ["/leaderboard/local"] = LeaderboardLocal,
				["/leaderboard/submit"] = LeaderboardSubmit, ["/leaderboard/score"] = LeaderboardScore,
				["/storage/put"] = StoragePut, ["/storage/get"] = StorageGet,
				["/link/check"] = LinkCheck, ["/link/commit"] = LinkCommit,
				["/report/state"] = ReportState,
				["/request/check"] = RequestCheck, ["/request/accept"] = RequestAccept, ["/request/delete"] = RequestDelete,
				["/social/put-context"] = SocialPut, ["/social/friends"] = SocialFriends,
				["/gift/send"] = GiftSend,
			};
		}

		public static bool IsApiHost(string host) { return ApiHosts.Contains(host); }

		public bool Knows(string path) { return endpoints.ContainsKey(path); }

		/// <summary>Answers one request body; note gets a short line for the log.</summary>
		public string Handle(string path, string body, out string note)
		{
			JObject env = JObject.Parse(body);
			string userId = (string)env["userId"] ?? "";
			JObject p = env["payload"] as JObject ?? new JObject();
			int code = 0;
			string msg = "OK";
			JToken payload;
			lock (state)
			{
				state.Users.TryGetValue(userId, out User u);
				if (path == "/register")
					payload = Register(new User { Id = userId }, p, out code, out msg);
				else if (path != "/login" && (u == null || string.IsNullOrEmpty(u.Token) || (string)env["signature"] != Md5(userId + TimeText(env["time"]) + u.Token)))
				{
					code = 4; msg = "invalid token"; payload = null;
				}
				else
					payload = endpoints[path](u ?? new User { Id = userId }, p, out code, out msg);
				File.WriteAllText(statePath + ".tmp", JsonConvert.SerializeObject(state, Formatting.Indented));
				File.Move(statePath + ".tmp", statePath, true);
			}
			note = "code " + code + (code != 0 ? " \"" + msg + "\"" : "") + " user " + userId;
			var answer = new JObject { ["code"] = code, ["msg"] = msg, ["payload"] = payload ?? JValue.CreateNull() };
			return answer.ToString(Formatting.None);
		}

		static string TimeText(JToken t)
		{
			return t == null ? "" : t.Type == JTokenType.String ? (string)t : t.ToString(Formatting.None);
		}

		static string Md5(string s)
		{
			byte[] h = MD5.HashData(Encoding.UTF8.GetBytes(s));
			return Convert.ToHexString(h).ToLowerInvariant();
		}

		string NewId(string prefix) { return prefix + (state.NextId++); }

		static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

		// ---- players ----

		JToken Register(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			if (state.Users.ContainsKey(u.Id))
			{
				code = 31; msg = "already registered";
				return null;
			}
			u.Pass = (string)p["pass"];
			u.Platform = (string)p["platform"];
			u.Lang = (string)p["lang"];
			u.Entries = p["entries"] as JObject;
			u.Reftype = (string)ReadList("reftypes.json").First?["id"];
			do
				u.Refcode = new string(Enumerable.Range(0, 6).Select(i => "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[rnd.Next(32)]).ToArray());
			while (state.Users.Values.Any(o => o.Refcode == u.Refcode));
			state.Users[u.Id] = u;
			return new JObject();
		}

		JToken Login(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			if (!state.Users.ContainsKey(u.Id)) { code = 7; msg = "user not found"; return null; }
			if (u.Pass != (string)p["pass"]) { code = 5; msg = "wrong password"; return null; }
			u.Token = Guid.NewGuid().ToString("N");
			u.Sessions++;
			u.DeviceInfo = (string)p["deviceInfo"];
			u.Lang = (string)p["lang"];
			u.Entries = p["entries"] as JObject;
			return new JObject { ["token"] = u.Token };
		}

		JToken Ping(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			return new JObject();
		}

		JToken ProfileGet(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			return new JObject {
				["inviteRefcode"] = u.Refcode,
				["referralIncomes"] = JObject.FromObject(u.ReferralIncomes),
				["sessionsCount"] = u.Sessions,
				["paymentsMade"] = u.Purchases.Count,
				["paidTotal"] = u.Purchases.Sum(x => x is JObject o ? (int?)o["price"] ?? 0 : 0),
			};
		}

		JToken ReportState(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			u.LastReport = p;
			if (p["purchases"] is JArray a)
				u.Purchases.AddRange(a);
			return new JObject();
		}

		// ---- ref codes ----

		JToken ReftypeList(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			return new JObject { ["reftypes"] = Localize(ReadList("reftypes.json"), (string)p["locale"]) };
		}

		JToken RefcodeUse(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			string refcode = (string)p["refcode"];
			User owner = state.Users.Values.FirstOrDefault(o => o.Refcode == refcode);
			if (owner == null) { code = 20; msg = "ref code not found"; return null; }
			if (owner == u) { code = 21; msg = "own ref code"; return null; }
			if (u.UsedRefcode != null) { code = 22; msg = "a ref code was already used"; return null; }
			u.UsedRefcode = refcode;
			if (!owner.ReferralIncomes.ContainsKey(owner.Reftype))
				owner.ReferralIncomes[owner.Reftype] = new List<string>();
			owner.ReferralIncomes[owner.Reftype].Add(u.Id);
			return new JObject { ["reftype"] = owner.Reftype };
		}

		JToken RefcodeAccept(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			u.ReferralIncomes.Clear();
			return new JObject();
		}

		// ---- offers, prices, presets ----

		JToken ExclusiveList(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			JArray list = Scheduled(ReadList("exclusives.json"), "exclusive");
			foreach (JToken offer in list.SelectMany(e => e["offers"] as JArray ?? new JArray()))
				offer["useCount"] = u.OfferBuys.TryGetValue((string)offer["id"] ?? "", out int n) ? n : 0;
			return new JObject { ["exclusives"] = Localize(list, (string)p["locale"]) };
		}

		JToken OfferBuy(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			string id = (string)p["offerId"] ?? "";
			u.OfferBuys[id] = (u.OfferBuys.TryGetValue(id, out int n) ? n : 0) + 1;
			return new JObject();
		}

		JToken PaymentList(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			var res = new JObject();
			foreach (JToken product in ReadList("payments.json"))
				res[(string)product["productId"]] = product;
			return res;
		}

		JToken PresetList(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			return new JObject { ["presets"] = Scheduled(ReadList("presets.json"), "preset") };
		}

		// ---- incomes and gifts ----

		List<Income> IncomesOf(User u)
		{
			var keys = new List<string> { u.Id };
			keys.AddRange(state.Links.Where(l => l.Value == u.Id).Select(l => l.Key.Substring(l.Key.IndexOf(':') + 1)));
			return keys.Where(k => state.Incomes.ContainsKey(k)).SelectMany(k => state.Incomes[k]).ToList();
		}

		JToken IncomeList(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			var list = new JArray();
			foreach (Income i in IncomesOf(u))
				list.Add(new JObject { ["id"] = i.Id, ["type"] = i.Type, ["msg"] = i.Msg, ["attributes"] = JObject.FromObject(i.Attributes), ["items"] = JObject.FromObject(i.Items) });
			return new JObject { ["incomes"] = list };
		}

		JToken IncomeAccept(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			var faults = new JArray();
			List<Income> mine = IncomesOf(u);
			foreach (string id in (p["incomeIds"] as JArray ?? new JArray()).Select(t => (string)t))
			{
				Income i = mine.FirstOrDefault(x => x.Id == id);
				if (i == null)
					faults.Add(id);
				else
					foreach (List<Income> l in state.Incomes.Values)
						l.Remove(i);
			}
			return new JObject { ["faults"] = faults };
		}

		/// <summary>The gift waits as a "gift" income for the recipient (a player id, or a social id linked to one).</summary>
		JToken GiftSend(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			string to = (string)p["recepient"] ?? "";
			if (!state.Users.ContainsKey(to))
			{
				string linked = state.Links.Where(l => l.Key.EndsWith(":" + to)).Select(l => l.Value).FirstOrDefault();
				if (linked != null)
					to = linked;
			}
			var income = new Income { Id = NewId("i"), Type = (string)p["type"], Msg = "", From = u.Id };
			foreach (var a in p["attributes"] as JObject ?? new JObject())
				income.Attributes[a.Key] = a.Value.Type == JTokenType.String ? (string)a.Value : a.Value.ToString(Formatting.None);
			if (!state.Incomes.ContainsKey(to))
				state.Incomes[to] = new List<Income>();
			state.Incomes[to].Add(income);
			return new JObject();
		}

		// ---- leaderboards ----

		JToken LeaderboardList(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			return new JObject { ["leaderboards"] = Localize(Scheduled(ReadList("leaderboards.json"), "leaderboard"), (string)p["locale"]) };
		}

		JToken LeaderboardInfo(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			JArray list = Scheduled(ReadList("leaderboards.json"), "leaderboard");
			JToken board = list.FirstOrDefault(b => (string)b["id"] == (string)p["leaderboardId"]);
			if (board == null) { code = 11; msg = "invalid leaderboard id"; return null; }
			return new JObject { ["leaderboards"] = Localize(new JArray(board), (string)p["locale"]) };
		}

		bool BoardExists(string id)
		{
			return ReadList("leaderboards.json").Any(b => (string)b["id"] == id);
		}

		/// <summary>Highest score first; an equal score reached earlier ranks higher.</summary>
		List<KeyValuePair<string, Score>> Ranking(string id)
		{
			if (!state.Boards.TryGetValue(id, out var scores))
				return new List<KeyValuePair<string, Score>>();
			return scores.OrderByDescending(s => s.Value.Value).ThenBy(s => s.Value.Changed).ToList();
		}

		static JArray ScoreList(List<KeyValuePair<string, Score>> ranking, int from, int count)
		{
			var res = new JArray();
			for (int i = Math.Max(0, from); i < ranking.Count && i < from + count; i++)
				res.Add(new JObject { ["position"] = i + 1, ["name"] = ranking[i].Value.Name, ["score"] = ranking[i].Value.Value, ["userId"] = ranking[i].Key, ["country"] = "" });
			return res;
		}

		JToken LeaderboardTop(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			string id = (string)p["leaderboardId"];
			if (!BoardExists(id)) { code = 11; msg = "invalid leaderboard id"; return null; }
			return new JObject { ["scores"] = ScoreList(Ranking(id), 0, 100) };
		}

		/// <summary>The 100 places around the player's; the last 100 when the player has no score.</summary>
		JToken LeaderboardLocal(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			string id = (string)p["leaderboardId"];
			if (!BoardExists(id)) { code = 11; msg = "invalid leaderboard id"; return null; }
			var ranking = Ranking(id);
			int pos = ranking.FindIndex(s => s.Key == u.Id);
			int from = pos < 0 ? ranking.Count - 100 : pos - 50;
			return new JObject { ["scores"] = ScoreList(ranking, from, 100) };
		}

		/// <summary>Each {name, key: leaderboard id, value} adds value to the player's score there.</summary>
		JToken LeaderboardSubmit(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			foreach (JToken s in p["scores"] as JArray ?? new JArray())
			{
				string id = (string)s["key"];
				if (!BoardExists(id)) { code = 11; msg = "invalid leaderboard id"; return null; }
				if (!state.Boards.ContainsKey(id))
					state.Boards[id] = new Dictionary<string, Score>();
				if (!state.Boards[id].TryGetValue(u.Id, out Score sc))
					state.Boards[id][u.Id] = sc = new Score();
				sc.Name = (string)s["name"];
				sc.Value += (int?)s["value"] ?? 0;
				sc.Changed = Now();
			}
			return new JObject();
		}

		JToken LeaderboardScore(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			string id = (string)p["leaderboardId"];
			if (!BoardExists(id)) { code = 11; msg = "invalid leaderboard id"; return null; }
			var ranking = Ranking(id);
			int pos = ranking.FindIndex(s => s.Key == u.Id);
			return new JObject { ["position"] = pos + 1, ["score"] = pos < 0 ? 0 : ranking[pos].Value.Value };
		}

		// ---- cloud storage and links ----

		JToken StoragePut(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			if (u.StorageId == null)
				u.StorageId = NewId("s");
			foreach (JToken b in p["buckets"] as JArray ?? new JArray())
				u.Buckets[(string)b["id"]] = new Bucket { Data = (string)b["data"], Access = (int?)b["access"] ?? 0 };
			return new JObject { ["storageId"] = u.StorageId };
		}

		/// <summary>The owner's buckets that were asked for; code 70 when the owner has put none.</summary>
		JToken StorageGet(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			state.Users.TryGetValue((string)p["ownerId"] ?? "", out User owner);
			if (owner == null || owner.StorageId == null) { code = 70; msg = "no storage"; return null; }
			var buckets = new JArray();
			foreach (string id in (p["bucketIds"] as JArray ?? new JArray()).Select(t => (string)t))
				if (owner.Buckets.TryGetValue(id, out Bucket b))
					buckets.Add(new JObject { ["id"] = id, ["data"] = b.Data, ["access"] = b.Access });
			return new JObject { ["storageId"] = owner.StorageId, ["buckets"] = buckets };
		}

		JToken LinkCheck(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			state.Links.TryGetValue((string)p["linkType"] + ":" + (string)p["socialId"], out string owner);
			return new JObject { ["ownerId"] = owner ?? "" };
		}

		/// <summary>
		/// "mine": the social id now points at this player, whose save the device keeps; "theirs": it
		/// stays with the player it points at, whose save the device takes.
		/// </summary>
		JToken LinkCommit(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			string key = (string)p["linkType"] + ":" + (string)p["socialId"];
			if ((string)p["resolveMethod"] != "theirs" || !state.Links.ContainsKey(key))
				state.Links[key] = u.Id;
			return new JObject();
		}

		// ---- social ----

		JToken SocialPut(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			u.SocialData[(string)p["linkType"] ?? ""] = (string)p["socialData"];
			return new JObject();
		}

		/// <summary>Of the social ids given, those linked to a player: socialId to the player's id.</summary>
		JToken SocialFriends(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			string type = (string)p["linkType"] ?? "";
			var res = new JObject();
			foreach (string sid in (p["socialIds"] as JArray ?? new JArray()).Select(t => (string)t))
				if (state.Links.TryGetValue(type + ":" + sid, out string owner))
					res[sid] = owner;
			return res;
		}

		/// <summary>The asker's own requests (ownerId, its social id) that friends accepted.</summary>
		JToken RequestCheck(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			string me = (string)p["ownerId"] ?? "";
			var res = new JArray();
			foreach (var r in state.Requests.Where(r => state.RequestOwners.TryGetValue(r.Key, out string owner) && owner == me))
				res.Add(new JObject { ["id"] = r.Key, ["accepted"] = new JArray(r.Value.Select(s => new JObject { ["socialId"] = s })) });
			return res;
		}

		JToken RequestAccept(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			string id = (string)p["requestId"] ?? "";
			if (!state.Requests.ContainsKey(id))
				state.Requests[id] = new List<string>();
			state.RequestOwners[id] = (string)p["ownerId"] ?? "";
			string sid = (string)p["socialId"] ?? "";
			if (!state.Requests[id].Contains(sid))
				state.Requests[id].Add(sid);
			return new JObject();
		}

		JToken RequestDelete(User u, JObject p, out int code, out string msg)
		{
			code = 0; msg = "OK";
			string id = (string)p["requestId"] ?? "";
			if (state.Requests.TryGetValue(id, out List<string> accepted))
			{
				accepted.Remove((string)p["socialId"] ?? "");
				if (accepted.Count == 0)
				{
					state.Requests.Remove(id);
					state.RequestOwners.Remove(id);
				}
			}
			return new JObject();
		}

		// ---- the lists ----

		static JArray ReadList(string name)
		{
			string path = Program.FindFile("lists", name);
			return path == null ? new JArray() : JArray.Parse(File.ReadAllText(path));
		}

		/// <summary>
		/// Gives each entry sinceStartedMillis from its startMillis, or from when it was first given
		/// out; durationMillis is as listed.
		/// </summary>
		JArray Scheduled(JArray list, string kind)
		{
			foreach (JObject e in list)
			{
				long start;
				if (e["startMillis"] != null)
					start = (long)e["startMillis"];
				else if (!state.Starts.TryGetValue(kind + ":" + e["id"], out start))
					state.Starts[kind + ":" + e["id"]] = start = Now();
				e.Remove("startMillis");
				e["sinceStartedMillis"] = Now() - start;
			}
			return list;
		}

		/// <summary>Each localizedStrings {locale: {...}} becomes the texts of the locale asked for, or of "en".</summary>
		static JArray Localize(JArray list, string locale)
		{
			foreach (JProperty prop in list.Descendants().OfType<JProperty>().Where(x => x.Name == "localizedStrings").ToList())
				if (prop.Value is JObject byLocale && byLocale.Count > 0 && byLocale.Properties().All(x => x.Value is JObject))
					prop.Value = byLocale[locale ?? "en"] ?? byLocale["en"] ?? new JObject();
			return list;
		}
	}
}
