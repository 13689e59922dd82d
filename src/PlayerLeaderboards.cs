/*
 * Keeps the player's part in timed leaderboard events: the list of events known from the server or
 * the save, the player's own entries, and an integer state machine that decides which server
 * request comes next. Server replies enter through ReadLeaderbordsInfo, ReadCurLeaderbords,
 * OnGetScore, ReadNear100 and ReadTop100, and each one moves cur_state on. The static Update polls
 * that state, turns a ST_NEED_* value into its ST_WAIT_* partner and sends the matching RefFactory
 * request, so only one request is in flight at a time. Loading from a save (ToDecode or
 * FromGJCode) ends in OnLeaderBordsLoadFromSave, which picks the current entry and parks the
 * machine until the server list arrives. Score rewards are granted as score is added, and place
 * rewards when the server reports a finished event.
 */
using UnityEngine;
using System.Collections;
using System;

using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using NorteNia.Utilities;
using NorteNia.GameJolt;

[Serializable]
public class Leaderboards
{
	/// <summary>
	/// State codes, assigned 1 to 13 in the static constructor. ST_OK is not assigned there and
	/// keeps the default 0, so it sorts below ST_WAIT_FOR_LEADER_LIST, and Update treats both as
	/// idle.
	/// </summary>
	[System.NonSerialized]
	public static int ST_WAIT_FOR_LEADER_LIST;
	[System.NonSerialized]
	public static int ST_NEED_FOR_CUR_LEADER;
	[System.NonSerialized]
	public static int ST_WAIT_FOR_CUR_LEADER;
	[System.NonSerialized]
	public static int ST_OK;
	[System.NonSerialized]
	public static int ST_NEED_SCORE_CUR_LEADER;
	[System.NonSerialized]
	public static int ST_WAIT_SCORE_CUR_LEADER;
	[System.NonSerialized]
	public static int ST_NO_AVAL_LEADERBORD;
	[System.NonSerialized]
	public static int ST_WAIT_TO_START_LEADERBORD;
	[System.NonSerialized]
	public static int ST_WAIT_SUBMIT_LEADERBORD;
	[System.NonSerialized]
	public static int ST_NEED_TOP_100;
	[System.NonSerialized]
	public static int ST_WAIT_TOP_100;
	[System.NonSerialized]
	public static int ST_NEED_NEAR_100;
	[System.NonSerialized]
	public static int ST_WAIT_NEAR_100;
	[System.NonSerialized]
	public static int ST_WAIT_REWARD;
	[System.NonSerialized]
	public static bool LEADERBOARD_SYSTEM_ENABLED;
	[System.NonSerialized]
	public static int REFRESH_ORDERS_CRI_PRICE;
	/// <summary>
	/// Read back from PlayerPrefs in OnLeaderBordsLoadFromServer, where the stored string "1" means
	/// true.
	/// </summary>
	[System.NonSerialized]
	public static bool leaderbord_was_not_open;
	/// <summary>
	/// Events known to the client. Entries parsed from the server get server_up_to_date set.
	/// Entries restored from a save keep the flag they were saved with.
	/// </summary>
	public List<LeaderBoardInfo> leaderbords_info;
	public int cur_state;
	/// <summary>
	/// Every event the player has joined. On load, the last entry flagged is_curent becomes
	/// cur_leaderbord.
	/// </summary>
	private List<PlayerLeaderbordsInfo> player_leaderbords;
	public PlayerLeaderbordsInfo cur_leaderbord;
	public List<LeaderBoardScore> top_100;
	public List<LeaderBoardScore> near_100;
	/// <summary>
	/// Set when a near-scores request arrives while the machine is busy. OnOK reads and clears it
	/// to replay the request.
	/// </summary>
	[System.NonSerialized]
	private static bool requesting_near_top;
	[System.NonSerialized]
	private static bool requesting_top;
	[System.NonSerialized]
	private static bool waiting_for_request_top;
	[System.NonSerialized]
	public static LeadreBordRew your_rew;

	/// <summary>
	/// Starts in ST_WAIT_FOR_LEADER_LIST, so Update sends nothing until a server list has been
	/// read.
	/// </summary>
	public Leaderboards()
	{
		this.leaderbords_info = new System.Collections.Generic.List<LeaderBoardInfo>();
		this.cur_state = ST_WAIT_FOR_LEADER_LIST;
		this.player_leaderbords = new System.Collections.Generic.List<PlayerLeaderbordsInfo>();
		this.top_100 = new System.Collections.Generic.List<LeaderBoardScore>();
		this.near_100 = new System.Collections.Generic.List<LeaderBoardScore>();
	}
	static Leaderboards()
	{
		ST_WAIT_FOR_LEADER_LIST = 1;
		ST_NEED_FOR_CUR_LEADER = 2;
		ST_WAIT_FOR_CUR_LEADER = 3;
		ST_NEED_SCORE_CUR_LEADER = 4;
		ST_WAIT_SCORE_CUR_LEADER = 5;
		ST_NO_AVAL_LEADERBORD = 6;
		ST_WAIT_TO_START_LEADERBORD = 7;
		ST_WAIT_SUBMIT_LEADERBORD = 8;
		ST_NEED_TOP_100 = 9;
		ST_WAIT_TOP_100 = 10;
		ST_NEED_NEAR_100 = 11;
		ST_WAIT_NEAR_100 = 12;
		ST_WAIT_REWARD = 13;
		LEADERBOARD_SYSTEM_ENABLED = true;
		REFRESH_ORDERS_CRI_PRICE = 5;
		leaderbord_was_not_open = true;
		Leaderboards.requesting_near_top = false;
		Leaderboards.requesting_top = false;
		Leaderboards.waiting_for_request_top = false;
		Leaderboards.your_rew = null;
	}

	/// <summary>
	/// An object with both lists empty has nothing worth writing to the save.
	/// </summary>
	public virtual bool NeedSave()
	{
		bool need_s = this.player_leaderbords.Count > 0;
		if (!need_s)
		{
			need_s = this.leaderbords_info.Count > 0;
		}
		return need_s;
	}

	/// <summary>
	/// The "pl" and "li" keys are written only for non-empty lists, which is why ToDecode checks
	/// ContainsKey before reading each one.
	/// </summary>
	public virtual Dictionary<string, object> ToEncode()
	{
		Dictionary<string, object> r = new Dictionary<string, object>();
		List<object> l;
		if (this.player_leaderbords.Count > 0)
		{
			l = new System.Collections.Generic.List<object>();
			r.Add("pl", l);
			int j = 0;
			while (j < this.player_leaderbords.Count)
			{
				l.Add(this.player_leaderbords[j].ToEncode());
				j++;
			}
		}
		if (this.leaderbords_info.Count > 0)
		{
			l = new System.Collections.Generic.List<object>();
			r.Add("li", l);
			int i = 0;
			while (i < this.leaderbords_info.Count)
			{
				l.Add(this.leaderbords_info[i].ToEncode());
				i++;
			}
		}
		return r;
	}

	/// <summary>
	/// Entries are appended to whatever the lists already hold; nothing is cleared first. Items
	/// that are not already dictionaries are coerced before being turned into info objects.
	/// </summary>
	public virtual void ToDecode(Dictionary<string, object> table, Player from)
	{
		if (table.ContainsKey("pl"))
		{
			Dictionary<string, object> item;
			IEnumerator temp_enum1 = global::UnityScript.Lang.UnityRuntimeServices.GetEnumerator(table.GetArray("pl"));
			while (temp_enum1.MoveNext())
			{
				object temp_item1 = temp_enum1.Current;
				if (!(temp_item1 is Dictionary<string, object>))
				{
					temp_item1 = RuntimeServices.Coerce(temp_item1, typeof(Dictionary<string, object>));
				}
				item = (Dictionary<string, object>)temp_item1;
				this.player_leaderbords.Add(new PlayerLeaderbordsInfo(item));
				global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum1, item);
			}
		}
		if (table.ContainsKey("li"))
		{
			Dictionary<string, object> item;
			IEnumerator temp_enum2 = global::UnityScript.Lang.UnityRuntimeServices.GetEnumerator(table.GetArray("li"));
			while (temp_enum2.MoveNext())
			{
				object temp_item2 = temp_enum2.Current;
				if (!(temp_item2 is Dictionary<string, object>))
				{
					temp_item2 = RuntimeServices.Coerce(temp_item2, typeof(Dictionary<string, object>));
				}
				item = (Dictionary<string, object>)temp_item2;
				this.leaderbords_info.Add(new LeaderBoardInfo(item));
				global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum2, item);
			}
		}
		// Runs only after both lists are filled, because it looks up the current entry's event
		// info by id.
		this.OnLeaderBordsLoadFromSave(from);
	}

	/// <summary>
	/// Player entries are joined by '?', then one '#', then event infos joined by '?'. Two player
	/// entries A and B and one info C give "A?B#C"; two empty lists give just "#".
	/// </summary>
	public virtual string ToGJCode()
	{
		string s = string.Empty;
		int j = 0;
		while (j < this.player_leaderbords.Count)
		{
			if (j != 0)
			{
				s = s + "?";
			}
			s = s + this.player_leaderbords[j].ToGJCode();
			j++;
		}
		s = s + "#";
		int i = 0;
		while (i < this.leaderbords_info.Count)
		{
			if (i != 0)
			{
				s = s + "?";
			}
			s = s + this.leaderbords_info[i].ToGJCode();
			i++;
		}
		return s;
	}

	/// <summary>
	/// An empty string skips parsing but still runs the load hook. Any other string must contain a
	/// '#', or big[1] is out of range; ToGJCode always writes one. Empty segments are skipped, so
	/// "#" restores nothing.
	/// </summary>
	public virtual void FromGJCode(string s, Player from)
	{
		if (s.Length > 0)
		{
			string[] big = s.Split(new char[] { '#' });
			string[] pls = big[0].Split(new char[] { '?' });
			int j = 0;
			while (j < pls.Length)
			{
				if (pls[j].Length != 0)
				{
					PlayerLeaderbordsInfo pl = new PlayerLeaderbordsInfo();
					pl.FromGJCode(pls[j]);
					this.player_leaderbords.Add(pl);
				}
				j++;
			}
			string[] lids = big[1].Split(new char[] { '?' });
			int k = 0;
			while (k < lids.Length)
			{
				if (lids[k].Length != 0)
				{
					LeaderBoardInfo li = new LeaderBoardInfo();
					li.FromGJCode(lids[k]);
					this.leaderbords_info.Add(li);
				}
				k++;
			}
		}
		this.OnLeaderBordsLoadFromSave(from);
	}

	private void OnLeaderBordsLoadFromSave()
	{
		this.OnLeaderBordsLoadFromSave(MainGame.player);
	}

	/// <summary>
	/// For each entry flagged current, it makes that entry cur_leaderbord, fires the
	/// active-leaderboard trigger and attaches its event info by id. If no info has that id, the
	/// entry is cleared.
	/// </summary>
	private void OnLeaderBordsLoadFromSave(Player from)
	{
		IEnumerator temp_enum3 = global::UnityScript.Lang.UnityRuntimeServices.GetEnumerator(CollectionViews.GetArray<PlayerLeaderbordsInfo>(this.player_leaderbords));
		while (temp_enum3.MoveNext())
		{
			object temp_item3 = temp_enum3.Current;
			if (!(temp_item3 is PlayerLeaderbordsInfo))
			{
				temp_item3 = RuntimeServices.Coerce(temp_item3, typeof(PlayerLeaderbordsInfo));
			}
			PlayerLeaderbordsInfo e = (PlayerLeaderbordsInfo)temp_item3;
			if (!RuntimeServices.EqualityOperator(e, null) && e.is_curent)
			{
				this.cur_leaderbord = e;
				global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum3, e);
				from.triggers.CheckGameTrigger(GameTrigger.TR_LEADERBOARD_ACTIVE, this.cur_leaderbord.leader_id);
				{
					LeaderBoardInfo lbf = this.GetLeaderBordInfoById(this.cur_leaderbord.leader_id);
					if (!RuntimeServices.EqualityOperator(lbf, null))
					{
						this.cur_leaderbord.leaderbord_info = this.GetLeaderBordInfoById(this.cur_leaderbord.leader_id);
					}
					else
					{
						// ClearLoacalLeaderbords re-runs OnLeaderBordsLoadFromServer and sets its
						// own state, but the assignment after the loop overwrites that state.
						this.ClearLoacalLeaderbords();
					}
				}
			}
		}
		// Whatever happened above, the machine waits for the server list again, so Update sends no
		// request built on save data alone.
		this.cur_state = Leaderboards.ST_WAIT_FOR_LEADER_LIST;
	}

	/// <summary>
	/// Needs a current entry with attached info, because GetCurScoreReward reads its rewards
	/// without checking for null. Setting ST_NEED_SCORE_CUR_LEADER makes Update fetch the server
	/// score, and OnGetScore then submits any difference.
	/// </summary>
	public virtual void AddScore(int add_score)
	{
		this.cur_leaderbord.score = this.cur_leaderbord.score + add_score;
		this.cur_state = Leaderboards.ST_NEED_SCORE_CUR_LEADER;
		// Grants at most one reward per call: the first unclaimed threshold in list order. With
		// thresholds 100 and 200 and a score jumping from 0 to 250, this call grants the 100
		// reward; the 200 one waits for a later AddScore.
		LeadreBordRew reward = this.GetCurScoreReward();
		if (!RuntimeServices.EqualityOperator(reward, null))
		{
			// Recording the reward id is what stops GetCurScoreReward from returning the same
			// reward again.
			this.cur_leaderbord.revard_you_get.Add(reward.rew.id);
			LeaderboardRewardDialog.res = reward;
			if (!RuntimeServices.EqualityOperator(LeaderboardDialog.me, null))
			{
				LeaderboardDialog.me.Close();
			}
			WindowStacker.OpenWindow(new CallableAction(LeaderboardRewardDialog.OpenWindow));
		}
	}

	/// <summary>
	/// The new entry starts at score 0 and position -1 (no place yet) and is flagged current. OnOK
	/// sets ST_OK and replays any near-scores request that was queued.
	/// </summary>
	public virtual void StartLeaderbord(LeaderBoardInfo leaderbord, string name)
	{
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_TAKEPART_LEADER, leaderbord.id);
		this.cur_leaderbord = new PlayerLeaderbordsInfo();
		this.cur_leaderbord.nick_name = name;
		this.cur_leaderbord.leader_id = leaderbord.id;
		this.cur_leaderbord.leaderbord_info = leaderbord;
		this.cur_leaderbord.score = 0;
		this.cur_leaderbord.is_curent = true;
		this.cur_leaderbord.position = -1;
		this.player_leaderbords.Add(this.cur_leaderbord);
		MainGame.player.triggers.CheckGameTrigger(GameTrigger.TR_LEADERBOARD_ACTIVE, this.cur_leaderbord.leader_id);
		this.OnOK();
	}

	/// <summary>
	/// With no current entry, the state depends only on whether a live event exists. With a current
	/// entry, an unknown id clears it. An up-to-date info leads to a score fetch, and any other
	/// info leads to a fetch of its details (ST_NEED_FOR_CUR_LEADER).
	/// </summary>
	public virtual void OnLeaderBordsLoadFromServer()
	{
		if (PlayerPrefs.HasKey("leaderbord_was_not_open"))
		{
			Leaderboards.leaderbord_was_not_open = PlayerPrefs.GetString("leaderbord_was_not_open") == "1";
		}
		LeaderBoardInfo li = null;
		if (RuntimeServices.EqualityOperator(this.cur_leaderbord, null))
		{
			li = this.GetLiveLeaderbord();
			if (RuntimeServices.EqualityOperator(li, null))
			{
				this.cur_state = Leaderboards.ST_NO_AVAL_LEADERBORD;
			}
			else
			{
				this.cur_state = Leaderboards.ST_WAIT_TO_START_LEADERBORD;
			}
		}
		else
		{
			li = this.GetLeaderBordInfoById(this.cur_leaderbord.leader_id);
			if (RuntimeServices.EqualityOperator(li, null))
			{
				this.ClearLoacalLeaderbords();
			}
			else
			{
				this.cur_leaderbord.leaderbord_info = li;
				if (li.server_up_to_date)
				{
					if (this.cur_leaderbord.leaderbord_info != null)
					{
						// ST_WAIT_REWARD is kept so that a pending place reward is not replaced by
						// another score request.
						if (this.cur_state != Leaderboards.ST_WAIT_REWARD)
						{
							this.cur_state = Leaderboards.ST_NEED_SCORE_CUR_LEADER;
						}
					}
					else
					{
						this.OnOK();
					}
				}
				else
				{
					this.cur_state = Leaderboards.ST_NEED_FOR_CUR_LEADER;
				}
			}
		}
	}

	/// <summary>
	/// Linear search that returns the first info with the id, or null when none matches.
	/// </summary>
	public virtual LeaderBoardInfo GetLeaderBordInfoById(int leader_id)
	{
		IEnumerator temp_enum4 = global::UnityScript.Lang.UnityRuntimeServices.GetEnumerator(CollectionViews.GetArray<LeaderBoardInfo>(this.leaderbords_info));
		while (temp_enum4.MoveNext())
		{
			object temp_item4 = temp_enum4.Current;
			if (!(temp_item4 is LeaderBoardInfo))
			{
				temp_item4 = RuntimeServices.Coerce(temp_item4, typeof(LeaderBoardInfo));
			}
			LeaderBoardInfo li = (LeaderBoardInfo)temp_item4;
			if (li.id == leader_id)
			{
				return li;
			}
		}
		return null;
	}

	public virtual void OnLeaderbordRemoved()
	{
		this.ClearLoacalLeaderbords();
	}

	/// <summary>
	/// Drops the current event's info only if the server never confirmed it, then removes the
	/// current entry and every info that is no longer live. Afterwards it saves and refreshes the
	/// icon. It then re-evaluates, which with no current entry ends in ST_WAIT_TO_START_LEADERBORD
	/// or ST_NO_AVAL_LEADERBORD.
	/// </summary>
	public virtual void ClearLoacalLeaderbords()
	{
		UnityEngine.Debug.Log("<color=red>ClearLoacalLeaderbords</color>");
		if (!RuntimeServices.EqualityOperator(this.cur_leaderbord, null) && !RuntimeServices.EqualityOperator(this.cur_leaderbord.leaderbord_info, null) && !this.cur_leaderbord.leaderbord_info.server_up_to_date)
		{
			this.leaderbords_info.Remove(this.cur_leaderbord.leaderbord_info);
		}
		this.player_leaderbords.Remove(this.cur_leaderbord);
		if (!RuntimeServices.EqualityOperator(this.cur_leaderbord, null))
		{
			this.cur_leaderbord.is_curent = false;
		}
		this.cur_leaderbord = null;
		// The index moves on only when nothing was removed, because RemoveAt shifts the next item
		// into slot i.
		int i = 0;
		while (i < this.leaderbords_info.Count)
		{
			if (!this.leaderbords_info[i].IsLive())
			{
				this.leaderbords_info.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}
		if (!RuntimeServices.EqualityOperator(MainGame.player, null))
		{
			MainGame.player.SerializeAndSave(false);
		}
		this.cur_state = Leaderboards.ST_OK;
		Leaderboards.Every10FramesUpdate();
		this.OnLeaderBordsLoadFromServer();
	}

	/// <summary>
	/// When nothing matches, it returns a fresh info that is not added to the list. Callers treat
	/// its id of -1 as "not stored yet", add it, and set the id.
	/// </summary>
	private LeaderBoardInfo GetStoredLeaderbordInfoOrCreateNew(int id)
	{
		IEnumerator temp_enum5 = global::UnityScript.Lang.UnityRuntimeServices.GetEnumerator(CollectionViews.GetArray<LeaderBoardInfo>(this.leaderbords_info));
		while (temp_enum5.MoveNext())
		{
			object temp_item5 = temp_enum5.Current;
			if (!(temp_item5 is LeaderBoardInfo))
			{
				temp_item5 = RuntimeServices.Coerce(temp_item5, typeof(LeaderBoardInfo));
			}
			LeaderBoardInfo li = (LeaderBoardInfo)temp_item5;
			if (li.id == id)
			{
				return li;
			}
		}
		return new LeaderBoardInfo();
	}

	/// <summary>
	/// Sets ST_WAIT_REWARD before opening the dialog so that OnLeaderBordsLoadFromServer does not
	/// switch back to score requests. Any open leaderboard dialog is closed first.
	/// </summary>
	private void GiveLeaderbordReward()
	{
		UnityEngine.Debug.LogError("Give Reward for place = " + this.cur_leaderbord.position);
		this.cur_state = Leaderboards.ST_WAIT_REWARD;
		if (!RuntimeServices.EqualityOperator(LeaderboardDialog.me, null))
		{
			LeaderboardDialog.me.Close();
		}
		WindowStacker.OpenWindow(new CallableAction(LeaderboardRewardDialog.OpenWindow));
	}

	/// <summary>
	/// Place rewards are those with score_count -1, and the range check is inclusive at both ends.
	/// There is no early return, so the last match in list order wins. With ranges 1–100 then 1–10
	/// and position 5, the 1–10 reward is returned.
	/// </summary>
	public virtual LeadreBordRew GetCurPosReward()
	{
		if (RuntimeServices.EqualityOperator(this.cur_leaderbord, null) || RuntimeServices.EqualityOperator(this.cur_leaderbord.leaderbord_info, null))
		{
			return null;
		}
		LeadreBordRew res = null;
		IEnumerator temp_enum6 = UnityRuntimeServices.GetEnumerator(CollectionViews.GetArray<LeadreBordRew>(this.cur_leaderbord.leaderbord_info.rewards));
		while (temp_enum6.MoveNext())
		{
			object temp_item6 = temp_enum6.Current;
			if (!(temp_item6 is LeadreBordRew))
			{
				temp_item6 = RuntimeServices.Coerce(temp_item6, typeof(LeadreBordRew));
			}
			LeadreBordRew li = (LeadreBordRew)temp_item6;
			if (li.score_count == -1 && li.start_place <= this.cur_leaderbord.position && li.end_place >= this.cur_leaderbord.position)
			{
				res = li;
				UnityRuntimeServices.Update(temp_enum6, li);
			}
		}
		return res;
	}

	/// <summary>
	/// Score rewards are those with score_count other than -1. It returns the first one in list
	/// order whose threshold is at or below the current score and whose reward id has not been
	/// claimed.
	/// </summary>
	public virtual LeadreBordRew GetCurScoreReward()
	{
		LeadreBordRew res = null;
		IEnumerator temp_enum7 = global::UnityScript.Lang.UnityRuntimeServices.GetEnumerator(CollectionViews.GetArray<LeadreBordRew>(this.cur_leaderbord.leaderbord_info.rewards));
		while (temp_enum7.MoveNext())
		{
			object temp_item7 = temp_enum7.Current;
			if (!(temp_item7 is LeadreBordRew))
			{
				temp_item7 = RuntimeServices.Coerce(temp_item7, typeof(LeadreBordRew));
			}
			LeadreBordRew li = (LeadreBordRew)temp_item7;
			if (li.score_count != -1 && li.score_count <= this.cur_leaderbord.score && !this.cur_leaderbord.revard_you_get.Contains(li.rew.id))
			{
				return li;
			}
		}
		return res;
	}

	public virtual LeaderBoardInfo GetLiveLeaderbord()
	{
		// The current event is kept while it is live and either a connection is reported or the
		// event allows offline display; its pay group is not checked. Otherwise the first live
		// info whose pay group fits is returned.
		if (!RuntimeServices.EqualityOperator(this.cur_leaderbord, null) && this.cur_leaderbord.leaderbord_info.IsLive() && (RefFactory.internet_connevtion_ok || GJPing.internet_available || this.cur_leaderbord.leaderbord_info.show_ofline))
		{
			return this.cur_leaderbord.leaderbord_info;
		}
		IEnumerator temp_enum8 = global::UnityScript.Lang.UnityRuntimeServices.GetEnumerator(CollectionViews.GetArray<LeaderBoardInfo>(this.leaderbords_info));
		while (temp_enum8.MoveNext())
		{
			object temp_item8 = temp_enum8.Current;
			if (!(temp_item8 is LeaderBoardInfo))
			{
				temp_item8 = RuntimeServices.Coerce(temp_item8, typeof(LeaderBoardInfo));
			}
			LeaderBoardInfo li = (LeaderBoardInfo)temp_item8;
			if (li.IsLive() && li.PayGroupIsOk())
			{
				return li;
			}
		}
		return null;
	}

	/// <summary>
	/// Parses the server list the same way ReadLeaderbordsInfo does. The difference is that, when
	/// no entry passes the version filter, li stays null and the local data is cleared; no banner
	/// is tried.
	/// </summary>
	public virtual void ReadCurLeaderbords(Dictionary<string, object> payload)
	{
		if (RuntimeServices.EqualityOperator(payload, null))
		{
			return;
		}
		ArrayList arr = payload.GetArray("leaderboards");
		if (RuntimeServices.EqualityOperator(arr, null))
		{
			return;
		}
		Dictionary<string, object> item;
		LeaderBoardInfo li = null;
		IEnumerator temp_enum9 = global::UnityScript.Lang.UnityRuntimeServices.GetEnumerator(arr);
		while (temp_enum9.MoveNext())
		{
			object temp_item9 = temp_enum9.Current;
			if (!(temp_item9 is Dictionary<string, object>))
			{
				temp_item9 = RuntimeServices.Coerce(temp_item9, typeof(Dictionary<string, object>));
			}
			item = (Dictionary<string, object>)temp_item9;
			Dictionary<string, object> attr = item.GetDict("attributes");
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum9, item);
			string c = null;
			if (attr.ContainsKey("minVersion"))
			{
				c = attr.GetString("minVersion");
				// An entry is skipped when the build is older than minVersion or newer than
				// maxVersion. Missing or empty bounds are ignored.
				if (!string.IsNullOrEmpty(c) && !(AssetsVer.BUILD_VERSION >= MainGame.VersionToFloat(c)))
				{
					continue;
				}
			}
			if (attr.ContainsKey("maxVersion"))
			{
				c = attr.GetString("maxVersion");
				if (!string.IsNullOrEmpty(c) && !(AssetsVer.BUILD_VERSION <= MainGame.VersionToFloat(c)))
				{
					continue;
				}
			}
			// Existing infos are updated in place, so a cur_leaderbord that points at one stays
			// linked to it.
			li = this.GetStoredLeaderbordInfoOrCreateNew(item.GetInt("id"));
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum9, item);
			if (li.id == -1)
			{
				this.leaderbords_info.Add(li);
				li.id = item.GetInt("id");
				global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum9, item);
			}
			// Orders and rewards are rebuilt from scratch on each read, and pay_groups is cleared
			// further down, so stale server values do not pile up.
			li.orders.Clear();
			li.rewards.Clear();
			li.server_up_to_date = true;
			// The server sends elapsed time and duration in milliseconds, and the integer division
			// turns them into seconds. With current_timestamp 1000000 and sinceStartedMillis
			// 3600000, start_date is 996400. A durationMillis of 86400000 then gives an end_date
			// of 1082800.
			li.start_date = (int)(GJCommon.current_timestamp - item.GetLong("sinceStartedMillis") / 1000);
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum9, item);
			li.end_date = (int)(li.start_date + item.GetLong("durationMillis") / 1000);
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum9, item);
			li.type = item.GetString("action");
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum9, item);
			li.targe_id = item.GetInt("target");
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum9, item);
			// Reward specs are separated by ';'. A segment that ParceRewFromStr returns null for
			// is dropped.
			string[] io_arr = attr.GetString("rewards_id").Split(new char[] { ';' });
			int j = 0;
			while (j < io_arr.Length)
			{
				LeadreBordRew rew = LeadreBordRew.ParceRewFromStr(io_arr[j]);
				if (!RuntimeServices.EqualityOperator(rew, null))
				{
					li.rewards.Add(rew);
				}
				j++;
			}
			// Order ids are separated by ','. An empty or non-numeric segment makes Int32.Parse
			// throw a FormatException.
			string[] arr_io = attr.GetString("orders_id").Split(new char[] { ',' });
			int i = 0;
			while (i < arr_io.Length)
			{
				int order_id = System.Int32.Parse(arr_io[i]);
				li.orders.Add(order_id);
				i++;
			}
			// An empty payGroup means every payment flag qualifies. Otherwise empty segments are
			// skipped, so "1,,3" yields groups 1 and 3.
			string lieb = attr.GetString("payGroup");
			li.pay_groups.Clear();
			if (!string.IsNullOrEmpty(lieb))
			{
				string[] iio_arr = lieb.Split(new char[] { ',' });
				int k = 0;
				while (k < iio_arr.Length)
				{
					if (iio_arr[k] != string.Empty)
					{
						li.pay_groups.Add(System.Int32.Parse(iio_arr[k]));
					}
					k++;
				}
			}
			else
			{
				li.pay_groups.InsertRange(0, PaymentFlag.ALL_FLAGS);
			}
			li.free_refresh_period = attr.GetInt("refreshTime");
			// Offline display is allowed unless onlineMode is exactly "true".
			li.show_ofline = (attr.GetString("onlineMode") != "true");
			li.refresh_price = attr.GetInt("refreshPrice");
			li.locale_strings = item.GetDictionaryString("localizedStrings");
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum9, item);
		}
		// li holds the last entry that passed the filters, and it is null only when none did.
		if (!RuntimeServices.EqualityOperator(li, null))
		{
			this.OnLeaderBordsLoadFromServer();
		}
		else
		{
			this.ClearLoacalLeaderbords();
		}
	}

	/// <summary>
	/// Clears top100 before checking for a "scores" array. If the array is missing, the list stays
	/// empty and OnOK is not called, so cur_state stays as it was.
	/// </summary>
	public virtual void ReadTop100(Dictionary<string, object> payload)
	{
		if (RuntimeServices.EqualityOperator(payload, null))
		{
			return;
		}
		this.cur_leaderbord.leaderbord_info.top100.Clear();
		ArrayList arr = payload.GetArray("scores");
		if (RuntimeServices.EqualityOperator(arr, null))
		{
			return;
		}
		Dictionary<string, object> item;
		LeaderBoardScore lbs;
		IEnumerator temp_enum10 = global::UnityScript.Lang.UnityRuntimeServices.GetEnumerator(arr);
		while (temp_enum10.MoveNext())
		{
			object temp_item10 = temp_enum10.Current;
			if (!(temp_item10 is Dictionary<string, object>))
			{
				temp_item10 = RuntimeServices.Coerce(temp_item10, typeof(Dictionary<string, object>));
			}
			item = (Dictionary<string, object>)temp_item10;
			lbs = new LeaderBoardScore();
			lbs.position = item.GetInt("position");
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum10, item);
			lbs.name = item.GetString("name");
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum10, item);
			lbs.score = item.GetInt("score");
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum10, item);
			lbs.id = item.GetString("userId");
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum10, item);
			lbs.country = item.GetString("country");
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum10, item);
			this.cur_leaderbord.leaderbord_info.top100.Add(lbs);
		}
		// OnOK comes before the dialog callback, so the dialog sees ST_OK.
		this.OnOK();
		LeaderboardDialog.OnLeaderboardTopReceived();
	}

	/// <summary>
	/// After a submit, the score is read again so that OnGetScore can confirm the server total
	/// matches.
	/// </summary>
	public virtual void OnSubmitSucces()
	{
		this.cur_state = Leaderboards.ST_NEED_SCORE_CUR_LEADER;
	}

	/// <summary>
	/// After filling local_score, the top scores are requested. Because OnOK has just set ST_OK,
	/// RequestTop moves straight to ST_NEED_TOP_100, so near and top scores are fetched in
	/// sequence.
	/// </summary>
	public virtual void ReadNear100(Dictionary<string, object> payload)
	{
		if (RuntimeServices.EqualityOperator(payload, null))
		{
			return;
		}
		this.cur_leaderbord.leaderbord_info.local_score.Clear();
		ArrayList arr = payload.GetArray("scores");
		if (RuntimeServices.EqualityOperator(arr, null))
		{
			return;
		}
		Dictionary<string, object> item;
		LeaderBoardScore lbs;
		IEnumerator temp_enum11 = global::UnityScript.Lang.UnityRuntimeServices.GetEnumerator(arr);
		while (temp_enum11.MoveNext())
		{
			object temp_item11 = temp_enum11.Current;
			if (!(temp_item11 is Dictionary<string, object>))
			{
				temp_item11 = RuntimeServices.Coerce(temp_item11, typeof(Dictionary<string, object>));
			}
			item = (Dictionary<string, object>)temp_item11;
			lbs = new LeaderBoardScore();
			lbs.position = item.GetInt("position");
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum11, item);
			lbs.name = item.GetString("name");
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum11, item);
			lbs.score = item.GetInt("score");
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum11, item);
			lbs.id = item.GetString("userId");
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum11, item);
			lbs.country = item.GetString("country");
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum11, item);
			this.cur_leaderbord.leaderbord_info.local_score.Add(lbs);
		}
		this.OnOK();
		MainGame.player.leaderbords.RequestTop();
	}

	/// <summary>
	/// For a finished event, the server's score and place are taken and the place reward is
	/// started. Otherwise a higher local score is topped up on the server by the difference: local
	/// 150 against server 100 submits 50, then OnSubmitSucces triggers a re-read that finds them
	/// equal and ends in ST_OK. A server score at or above the local one only updates the position.
	/// </summary>
	public virtual void OnGetScore(Dictionary<string, object> payload)
	{
		int position = payload.GetInt("position");
		int score = payload.GetInt("score");
		if (this.cur_leaderbord.leaderbord_info.IsFinished())
		{
			this.cur_leaderbord.score = score;
			this.cur_leaderbord.position = position;
			this.GiveLeaderbordReward();
		}
		else
		{
			if (this.cur_leaderbord.score > score)
			{
				this.cur_state = Leaderboards.ST_WAIT_SUBMIT_LEADERBORD;
				RefFactory.LeaderSubmit(this.CreateSubmit(this.cur_leaderbord.score - score));
			}
			else
			{
				this.cur_leaderbord.position = position;
				this.OnOK();
				LeaderboardDialog.OnScoreSubmitted();
			}
		}
	}

	/// <summary>
	/// Builds a one-item list of name, event id as "key" and the delta as "value".
	/// </summary>
	private List<object> CreateSubmit(int score)
	{
		List<object> res = new System.Collections.Generic.List<object>();
		Dictionary<string, object> s = new System.Collections.Generic.Dictionary<string, object>();
		s["name"] = this.cur_leaderbord.nick_name;
		s["key"] = this.cur_leaderbord.leaderbord_info.id;
		s["value"] = score;
		res.Add(s);
		return res;
	}

	/// <summary>
	/// Unlike ReadCurLeaderbords, this always re-evaluates the state after parsing, even if no
	/// entry passed the version filter, and then tries the banner.
	/// </summary>
	public virtual void ReadLeaderbordsInfo(Dictionary<string, object> payload)
	{
		if (RuntimeServices.EqualityOperator(payload, null))
		{
			return;
		}
		ArrayList arr = payload.GetArray("leaderboards");
		if (RuntimeServices.EqualityOperator(arr, null))
		{
			return;
		}
		Dictionary<string, object> item;
		LeaderBoardInfo li = null;
		IEnumerator temp_enum12 = global::UnityScript.Lang.UnityRuntimeServices.GetEnumerator(arr);
		while (temp_enum12.MoveNext())
		{
			object temp_item12 = temp_enum12.Current;
			if (!(temp_item12 is Dictionary<string, object>))
			{
				temp_item12 = RuntimeServices.Coerce(temp_item12, typeof(Dictionary<string, object>));
			}
			item = (Dictionary<string, object>)temp_item12;
			Dictionary<string, object> attr = item.GetDict("attributes");
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum12, item);
			string c = null;
			if (attr.ContainsKey("minVersion"))
			{
				c = attr.GetString("minVersion");
				if (!string.IsNullOrEmpty(c) && !(AssetsVer.BUILD_VERSION >= MainGame.VersionToFloat(c)))
				{
					continue;
				}
			}
			if (attr.ContainsKey("maxVersion"))
			{
				c = attr.GetString("maxVersion");
				if (!string.IsNullOrEmpty(c) && !(AssetsVer.BUILD_VERSION <= MainGame.VersionToFloat(c)))
				{
					continue;
				}
			}
			li = this.GetStoredLeaderbordInfoOrCreateNew(item.GetInt("id"));
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum12, item);
			if (li.id == -1)
			{
				this.leaderbords_info.Add(li);
				li.id = item.GetInt("id");
				global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum12, item);
			}
			li.orders.Clear();
			li.rewards.Clear();
			li.server_up_to_date = true;
			li.start_date = (int)(GJCommon.current_timestamp - item.GetLong("sinceStartedMillis") / 1000);
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum12, item);
			li.end_date = (int)(li.start_date + item.GetLong("durationMillis") / 1000);
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum12, item);
			li.type = item.GetString("action");
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum12, item);
			li.targe_id = item.GetInt("target");
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum12, item);
			string[] io_arr = attr.GetString("rewards_id").Split(new char[] { ';' });
			int j = 0;
			while (j < io_arr.Length)
			{
				LeadreBordRew rew = LeadreBordRew.ParceRewFromStr(io_arr[j]);
				if (!RuntimeServices.EqualityOperator(rew, null))
				{
					li.rewards.Add(rew);
				}
				j++;
			}
			string[] arr_io = attr.GetString("orders_id").Split(new char[] { ',' });
			int i = 0;
			while (i < arr_io.Length)
			{
				int order_id = System.Int32.Parse(arr_io[i]);
				li.orders.Add(order_id);
				i++;
			}
			string lieb = attr.GetString("payGroup");
			li.pay_groups.Clear();
			if (!string.IsNullOrEmpty(lieb))
			{
				string[] iio_arr = lieb.Split(new char[] { ',' });
				int k = 0;
				while (k < iio_arr.Length)
				{
					if (iio_arr[k] != string.Empty)
					{
						li.pay_groups.Add(System.Int32.Parse(iio_arr[k]));
					}
					k++;
				}
			}
			else
			{
				li.pay_groups.InsertRange(0, PaymentFlag.ALL_FLAGS);
			}
			li.free_refresh_period = attr.GetInt("refreshTime");
			li.show_ofline = (attr.GetString("onlineMode") != "true");
			li.refresh_price = attr.GetInt("refreshPrice");
			li.locale_strings = item.GetDictionaryString("localizedStrings");
			global::UnityScript.Lang.UnityRuntimeServices.Update(temp_enum12, item);
		}
		this.OnLeaderBordsLoadFromServer();
		Leaderboards.TryShowLeaderboardBanner();
	}

	public static void TryShowLeaderboardBanner()
	{
		// Below level 5 it re-schedules itself through GJTimer and retries until the player
		// reaches that level.
		if (MainGame.player.level < 5)
		{
			GJTimer.AddTimer(3, new CallableAction(Leaderboards.TryShowLeaderboardBanner));
			return;
		}
		GamePresets leader_bord_p = MainGame.game_data.GetLivePresetOfType(GamePresets.PRESET_TYPE_LEADER_BANNER);
		// The banner preset is added only if it exists, is live, matches the locale and asks to be
		// shown.
		if (!RuntimeServices.EqualityOperator(leader_bord_p, null) && leader_bord_p.is_live && leader_bord_p.IsTargetLocaleOk() && leader_bord_p.IsLeaderBoardAndNeedToShow())
		{
			GamePresets.banners.Add(leader_bord_p);
			leader_bord_p.LoadBannerIcons();
		}
	}

	/// <summary>
	/// Static poll. It does nothing while the state is idle (ST_OK is 0, ST_WAIT_FOR_LEADER_LIST is
	/// 1) or while RefFactory is not OK. Each NEED state is switched to its WAIT state before the
	/// request is sent, so the next poll does not send it again. The WAIT states are left only by
	/// the reply handlers.
	/// </summary>
	public static void Update()
	{
		if (RuntimeServices.EqualityOperator(MainGame.player.leaderbords, null))
		{
			return;
		}
		Leaderboards leaderbords = MainGame.player.leaderbords;
		if (leaderbords.cur_state <= Leaderboards.ST_WAIT_FOR_LEADER_LIST)
		{
			return;
		}
		if (RefFactory.cur_state != RefFactory.OK)
		{
			return;
		}
		int i0 = leaderbords.cur_state;
		if (i0 == Leaderboards.ST_NEED_FOR_CUR_LEADER)
		{
			leaderbords.cur_state = Leaderboards.ST_WAIT_FOR_CUR_LEADER;
			RefFactory.GetCurLeaderbordInfo(leaderbords.cur_leaderbord.leader_id);
		}
		else
		{
			if (i0 == Leaderboards.ST_NEED_SCORE_CUR_LEADER)
			{
				leaderbords.cur_state = Leaderboards.ST_WAIT_SCORE_CUR_LEADER;
				RefFactory.GetLeaderScore(leaderbords.cur_leaderbord.leader_id);
			}
			else
			{
				if (i0 == Leaderboards.ST_NEED_TOP_100)
				{
					leaderbords.cur_state = Leaderboards.ST_WAIT_TOP_100;
					RefFactory.GetLeaderTop100(leaderbords.cur_leaderbord.leader_id);
				}
				else
				{
					if (i0 == Leaderboards.ST_NEED_NEAR_100)
					{
						leaderbords.cur_state = Leaderboards.ST_WAIT_NEAR_100;
						RefFactory.GetLeaderNear100(leaderbords.cur_leaderbord.leader_id);
					}
				}
			}
		}
	}

	/// <summary>
	/// A near-scores request queued while busy is replayed here. Since the state is now ST_OK,
	/// RequestNearTop sets ST_NEED_NEAR_100 for Update.
	/// </summary>
	private void OnOK()
	{
		UnityEngine.Debug.Log("Leaderbord OnOK");
		this.cur_state = Leaderboards.ST_OK;
		if (Leaderboards.requesting_near_top)
		{
			Leaderboards.requesting_near_top = false;
			this.RequestNearTop();
			Leaderboards.waiting_for_request_top = true;
		}
	}

	/// <summary>
	/// The icon shows only when there is a player with leaderboard data, a live event exists, the
	/// level is at least 5 and the current event, if any, is not finished. The GUI is refreshed
	/// only when visibility changes.
	/// </summary>
	public static void Every10FramesUpdate()
	{
		bool need = !RuntimeServices.EqualityOperator(MainGame.player, null);
		if (need)
		{
			need = !RuntimeServices.EqualityOperator(MainGame.player.leaderbords, null);
		}
		if (need)
		{
			need = !RuntimeServices.EqualityOperator(MainGame.player.leaderbords.GetLiveLeaderbord(), null);
		}
		if (need)
		{
			need = MainGame.player.level >= 5;
		}
		if (need && !RuntimeServices.EqualityOperator(MainGame.player.leaderbords.cur_leaderbord, null) && MainGame.player.leaderbords.cur_leaderbord.leaderbord_info.IsFinished())
		{
			need = false;
		}
		if (GameGUI.leaderboard_icon_visible != need)
		{
			GameGUI.leaderboard_icon_visible = need;
			GameGUI.UpdateRightIconsVisibility();
		}
	}

	/// <summary>
	/// If the machine is busy, the request is remembered in requesting_near_top and replayed by the
	/// next OnOK.
	/// </summary>
	public virtual void RequestNearTop()
	{
		if (this.cur_state == Leaderboards.ST_OK)
		{
			this.cur_state = Leaderboards.ST_NEED_NEAR_100;
		}
		else
		{
			Leaderboards.requesting_near_top = true;
		}
	}

	/// <summary>
	/// Only from ST_OK does this queue a top-scores fetch for Update to send.
	/// </summary>
	public virtual void RequestTop()
	{
		if (this.cur_state == Leaderboards.ST_OK)
		{
			this.cur_state = Leaderboards.ST_NEED_TOP_100;
		}
		else
		{
			Leaderboards.requesting_top = true;
		}
	}
}
