using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using NorteNia.Utilities;

/// <summary>
/// A start condition of quests, offers, presets and mini events. Kinds about the player's state
/// (level, castle level, population, a building, a quest done) are on while the state holds;
/// event kinds (a quest taken, the bank closed, an offer bought, ...) count their events
/// (GameTriggerSystem.CheckGameTrigger) and are on from the value-th one. id narrows the event or
/// state (a quest id, an offer id; -1: any). A trigger with a time stays on only that many seconds
/// after it came on (LeftToMax).
///
/// Text form, as the server's presets and offers write it: "type[:id[:value[:time]]]".
/// </summary>
[Serializable]
public class GameTrigger
{
	[NonSerialized] public static int TR_ALWAYS = 0;
	[NonSerialized] public static int TR_LEVEL = 1;
	[NonSerialized] public static int TR_QUEST_DONE = 2;
	[NonSerialized] public static int TR_QUEST_TAKEN = 3;
	[NonSerialized] public static int TR_CASTLE_LVL = 4;
	[NonSerialized] public static int TR_POPULATION = 5;
	[NonSerialized] public static int TR_HAVE_BUILDING = 6;
	[NonSerialized] public static int TR_BANK_FIRST_OPENING = 7;
	[NonSerialized] public static int TR_BANK_CLOSE = 8;
	[NonSerialized] public static int TR_BANK_FIRST_CLOSE = 9;
	[NonSerialized] public static int TR_OFFER_BOUGHT = 10;
	[NonSerialized] public static int TR_VIDEO_OFFER = 11;
	[NonSerialized] public static int TR_LEADERBOARD_ACTIVE = 12;
	[NonSerialized] public static int TR_LANGUAGE_SPECICIFIC_QUEST_TAKEN = 13;
	[NonSerialized] public static int TR_QUEST_ACTIVE = 14;

	public int type;
	public int id = -1;
	/// <summary>
	/// The level, castle level or population needed, or the number of events (at least 1).
	/// </summary>
	public int value;
	/// <summary>
	/// Seconds the trigger stays on once on (0: for ever).
	/// </summary>
	public int time;

	public int count;
	public int on_time = -1;

	[NonSerialized]
	public List<int> linked_quest = new List<int>();

	public GameTrigger()
	{
	}

	public GameTrigger(string s)
	{
		string[] a = s.Trim().Split(':');
		if (a[0].Length == 0)
			return;
		type = int.Parse(a[0]);
		if (a.Length > 1) id = int.Parse(a[1]);
		if (a.Length > 2) value = int.Parse(a[2]);
		if (a.Length > 3) time = int.Parse(a[3]);
	}

	public GameTrigger(int type, Dictionary<string, object> table)
	{
		this.type = type;
		id = table.GetInt("id", -1);
		value = table.GetInt("v", 0);
		time = table.GetInt("tm", 0);
		count = table.GetInt("c", 0);
		on_time = table.GetInt("ot", -1);
	}

	public virtual GameTrigger Clone()
	{
		GameTrigger t = new GameTrigger();
		t.type = type;
		t.id = id;
		t.value = value;
		t.time = time;
		t.count = count;
		t.on_time = on_time;
		return t;
	}

	/// <summary>
	/// This trigger listens to an event of type with id (a trigger for any id hears all).
	/// </summary>
	public virtual bool IsEqualTo(int type, int id)
	{
		return this.type == type && (this.id == -1 || this.id == id);
	}

	/// <summary>
	/// The same condition (the state counted is not compared).
	/// </summary>
	public virtual bool IsEqualTo(GameTrigger g)
	{
		return g != null && type == g.type && id == g.id && value == g.value && time == g.time;
	}

	private bool IsStateKind()
	{
		return type == TR_ALWAYS || type == TR_LEVEL || type == TR_QUEST_DONE || type == TR_CASTLE_LVL
			|| type == TR_POPULATION || type == TR_HAVE_BUILDING || type == TR_BANK_FIRST_OPENING || type == TR_QUEST_ACTIVE;
	}

	/// <summary>
	/// The event happened once more; quests waiting on the trigger may start.
	/// </summary>
	public virtual void CheckState()
	{
		bool was = is_on;
		count++;
		if (on_time == -1 && count >= Mathf.Max(1, value))
			on_time = GJCommon.current_timestamp;
		if (!was && is_on && linked_quest.Count > 0 && MainGame.player != null)
			MainGame.player.quests.CheckNewQuests();
	}

	private bool StateHolds()
	{
		Player p = MainGame.player;
		if (type == TR_ALWAYS) return true;
		if (p == null) return false;
		if (type == TR_LEVEL) return p.level >= Mathf.Max(value, id);
		if (type == TR_QUEST_DONE) return p.quests.quest_done.Contains(id);
		if (type == TR_QUEST_ACTIVE) return p.quests.IsQuestActive(id);
		if (type == TR_CASTLE_LVL) return p.cur_castle_lvl + 1 >= Mathf.Max(value, id);
		if (type == TR_POPULATION) return p.population >= value;
		if (type == TR_HAVE_BUILDING) return p.HasBuilding(id);
		if (type == TR_BANK_FIRST_OPENING) return BankWindowNew.first_bank_open != 0;
		return false;
	}

	private int OnSince()
	{
		if (type == TR_BANK_FIRST_OPENING)
			return BankWindowNew.first_bank_open;
		return on_time;
	}

	public virtual bool is_on
	{
		get
		{
			bool on = IsStateKind() ? StateHolds() : count >= Mathf.Max(1, value);
			if (on && time > 0 && OnSince() != -1)
				on = LeftToMax() > 0;
			return on;
		}
	}

	/// <summary>
	/// Seconds left while the trigger stays on (time since it came on, against time).
	/// </summary>
	public virtual int LeftToMax()
	{
		int since = OnSince();
		if (time <= 0)
			return int.MaxValue;
		if (since == -1)
			return time;
		return time - (GJCommon.current_timestamp - since);
	}

	public virtual Dictionary<string, object> ToEncode()
	{
		Dictionary<string, object> d = new Dictionary<string, object>();
		if (id != -1) d.Add("id", id);
		if (value != 0) d.Add("v", value);
		if (time != 0) d.Add("tm", time);
		if (count != 0) d.Add("c", count);
		if (on_time != -1) d.Add("ot", on_time);
		return d;
	}

	/// <summary>
	/// "type,id,value,time,count,on_time".
	/// </summary>
	public virtual void ToGJCode(StringBuilder sb)
	{
		sb.Append(type); sb.Append(',');
		sb.Append(id); sb.Append(',');
		sb.Append(value); sb.Append(',');
		sb.Append(time); sb.Append(',');
		sb.Append(count); sb.Append(',');
		sb.Append(on_time);
	}

	public virtual bool FromGJCode(string s)
	{
		string[] a = s.Split(',');
		if (a.Length < 6)
			return false;
		type = int.Parse(a[0]);
		id = int.Parse(a[1]);
		value = int.Parse(a[2]);
		time = int.Parse(a[3]);
		count = int.Parse(a[4]);
		on_time = int.Parse(a[5]);
		return true;
	}

	public override string ToString()
	{
		return "[GameTrigger " + type + ":" + id + ":" + value + ":" + time + (is_on ? " on" : " off") + "]";
	}
}
