using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The player's quests (Player.quests) and, through PlayerAch, achievements: the active ones with
/// their progress, and the ids of the done and expired ones.
///
/// Events are counted by CheckQuestObjective(type, id, amount): every active quest objective of
/// that type whose targets include id (or that has none) gains amount; objectives about the
/// player's state (ACT_HAVE_*, ...) are read from the player instead. A quest whose objectives are
/// all met is completed: what its objectives ask is spent, its reward paid, the next quests start
/// (parent_quest_id, start triggers). Quests that unlock land, upgrade the castle or carry an offer
/// wait to be completed from their dialog. An achievement pays each objective's obj_reward the
/// first time it is met (NewAchievement) and stays in the list.
/// </summary>
[Serializable]
public class PlayerQuests
{
	public List<Quest> quests = new List<Quest>();
	public List<int> quest_done = new List<int>();
	public List<int> quest_expired = new List<int>();
	public bool is_achievments;

	/// <summary>
	/// Objectives to count once the player is back in the game (type, id pairs).
	/// </summary>
	[NonSerialized]
	public List<Vector2> delayed_objectives = new List<Vector2>();
	[NonSerialized]
	private bool completing;

	private static readonly int[] STATE_TYPES = new int[]
	{
		QuestObjective.ACT_HAVE_POPULATION, QuestObjective.ACT_HAVE_COINS, QuestObjective.ACT_HAVE_CRI,
		QuestObjective.ACT_HAVE_AMBER, QuestObjective.ACT_HAVE_FOOD, QuestObjective.ACT_HAVE_ORE,
		QuestObjective.ACT_HAVE_WOOD, QuestObjective.ACT_HAVE_CASTLE_LVL, QuestObjective.ACT_HAVE_CHEST_LVL,
		QuestObjective.ACT_HAVE_STORAGE, QuestObjective.ACT_FACEBOOK_LOGIN, QuestObjective.ACT_HAVE_INTERNET,
		QuestObjective.ACT_OBJECT_IN_PHASE, QuestObjective.ACT_OBJECT_TYPE_IN_PHASE, QuestObjective.ACT_HAVE_ITEM,
		QuestObjective.ACT_BUILD_N_BUILDING, QuestObjective.ACT_HAVE_BUILDINGTYPE, QuestObjective.ACT_HAVE_BUILDING,
		QuestObjective.ACT_HAVE_UPGRADE, QuestObjective.ACT_GET_ACHIVE, QuestObjective.ACT_LOGIN_INSTAGRAM
	};

	public PlayerQuests()
	{
	}

	public static bool IsStateType(int type)
	{
		return Array.IndexOf(STATE_TYPES, type) != -1;
	}

	//----------------------------------------------------------------------------------------------
	// Lookups
	//----------------------------------------------------------------------------------------------

	public virtual Quest GetQuest(int id)
	{
		foreach (Quest q in quests)
			if (q.id == id)
				return q;
		return null;
	}

	public virtual bool IsQuestActive(int id)
	{
		return GetQuest(id) != null;
	}

	public virtual bool IsQuestComplete(int id)
	{
		return quest_done.Contains(id);
	}

	public virtual bool IsQuestExp(int id)
	{
		return quest_expired.Contains(id);
	}

	public virtual bool QuestIsAlreadyTake(int id)
	{
		return IsQuestActive(id) || quest_done.Contains(id);
	}

	/// <summary>
	/// Objective n of quest quest_id is met (a done quest has all its objectives met).
	/// </summary>
	public virtual bool IsQuestObjectiveComplete(int quest_id, int n)
	{
		if (quest_done.Contains(quest_id))
			return true;
		Quest q = GetQuest(quest_id);
		if (q == null || q.description == null || n >= q.description.objectives.Count)
			return false;
		return q.IsObjectiveReady(n);
	}

	//----------------------------------------------------------------------------------------------
	// Starting quests
	//----------------------------------------------------------------------------------------------

	/// <summary>
	/// Links every quest's start triggers to the player's triggers and starts the quests that may
	/// start now.
	/// </summary>
	public virtual void InitQuestSystem()
	{
		Player p = MainGame.player;
		foreach (QuestDescription qd in CollectionViews.GetArray(MainGame.game_data.quest_description))
			p.triggers.TryToAddTrigerIfItAlreadyExistThenJustLink(qd);
		foreach (Quest q in new List<Quest>(quests))
		{
			if (q.description == null)
				quests.Remove(q);
		}
		CheckNewQuests();
	}

	/// <summary>
	/// Runs once the game has started: objectives about the player's state are read, met quests
	/// completed, new ones started.
	/// </summary>
	public virtual void DoFinalQuestsInit()
	{
		foreach (Quest q in new List<Quest>(quests))
		{
			if (q.description != null)
				q.CheckStartObjectives();
		}
		CheckAllQuestsDone();
		CheckNewQuests();
		QuestBar.Redraw();
	}

	/// <summary>
	/// A quest may start when it is not taken, done or expired, the player's level is enough, its
	/// language fits, its time window is open, and either its start triggers are on or (with no
	/// triggers) its parent quest is done.
	/// </summary>
	public virtual bool CanStart(QuestDescription qd)
	{
		if (qd.ignore || qd.is_achievment)
			return false;
		if (QuestIsAlreadyTake(qd.id) || quest_expired.Contains(qd.id))
			return false;
		if (qd.unlock_lvl > MainGame.player.level)
			return false;
		if (qd.language_specific != null && qd.language_specific.Length > 0
			&& Array.IndexOf(qd.language_specific, GJL.GetLocaleCode()) == -1)
			return false;
		if (!qd.quest_time_ok)
			return false;
		if (qd.start_triggers.Count > 0)
			return qd.is_ready_to_start;
		return qd.parent_quest_id <= 0 || quest_done.Contains(qd.parent_quest_id);
	}

	public virtual void CheckNewQuests()
	{
		if (is_achievments)
			return;
		bool added = false;
		foreach (QuestDescription qd in CollectionViews.GetArray(MainGame.game_data.quest_description))
		{
			if (CanStart(qd))
			{
				AddQuestByID(qd.id);
				added = true;
			}
		}
		if (added)
			QuestBar.Redraw();
	}

	public virtual Quest AddQuestByID(int id)
	{
		if (IsQuestActive(id))
			return GetQuest(id);
		QuestDescription qd = MainGame.game_data.GetQuest(id);
		if (qd == null)
		{
			Debug.LogError("AddQuestByID: no quest " + id);
			return null;
		}
		Quest q = new Quest(qd);
		q.start_time = GJCommon.current_timestamp;
		q.is_new = true;
		quests.Add(q);
		MainGame.player.triggers.TryToAddTrigerIfItAlreadyExistThenJustLink(qd);
		q.OnQuestAdded(MainGame.player);
		if (!MainGame.game_starting)
		{
			Sound.Play(Sound.SND_NEW_QUEST);
			if (qd.script_start != -1)
				GameScriptEngine.ExecuteScriptByID(qd.script_start);
		}
		q.CheckStartObjectives();
		MainGame.player.SetDirty();
		return q;
	}

	//----------------------------------------------------------------------------------------------
	// Counting
	//----------------------------------------------------------------------------------------------

	public virtual void CheckQuestObjective(int type, int id)
	{
		CheckQuestObjective(type, id, 1);
	}

	/// <summary>
	/// A market sale counts for the order sold.
	/// </summary>
	public virtual void CheckQuestObjective(int type, MarketOrderPrice order)
	{
		CheckQuestObjective(type, order != null ? order.id : -1, 1);
	}

	public virtual void CheckQuestObjective(int type, int id, int amount)
	{
		if (!is_achievments && MainGame.player != null && MainGame.player.achievments != this)
			MainGame.player.achievments.CheckQuestObjective(type, id, amount);
		bool state = IsStateType(type);
		bool changed = false;
		foreach (Quest q in CollectionViews.GetArray(quests))
		{
			QuestDescription qd = q.description;
			if (qd == null || q.is_finished)
				continue;
			for (int i = 0; i < qd.objectives.Count; i++)
			{
				QuestObjective o = qd.objectives[i];
				if (o.type != type)
					continue;
				if (!state)
				{
					if (o.target_id.Count > 0 && !o.IsObjectTarget(id, -1))
						continue;
					if (q.progress[i] == QuestObjective.IS_DONATED)
						continue;
					q.progress[i] += amount;
					changed = true;
				}
				else
					changed = true;
			}
		}
		if (changed)
		{
			MainGame.player.SetDirty();
			CheckAllQuestsDone();
		}
	}

	/// <summary>
	/// Completes the quests (or achievement stars) whose objectives are now met.
	/// </summary>
	public virtual void CheckAllQuestsDone()
	{
		if (completing)
			return;
		completing = true;
		try
		{
			foreach (Quest q in new List<Quest>(quests))
			{
				if (q.description == null || q.is_finished)
					continue;
				if (is_achievments)
					CheckAchievement(q);
				else if (!q.is_manually_complete_quest && q.CheckQuest(MainGame.player))
					ProcessRemoveQuestAndComplete(q);
			}
		}
		finally
		{
			completing = false;
		}
	}

	/// <summary>
	/// Each objective newly met pays its reward through the new-achievement dialog.
	/// </summary>
	protected virtual void CheckAchievement(Quest q)
	{
		for (int i = 0; i < q.description.objectives.Count; i++)
		{
			if (q.ach_ready[i] != 0 || !q.IsObjectiveReady(i))
				continue;
			q.ach_ready[i] = 1;
			MainGame.player.SetDirty();
			if (MainGame.game_starting)
				MainGame.player.AddRes(q.description.objectives[i].obj_reward, false);
			else
			{
				int grade = i;
				WindowStacker.OpenWindow(new CallableAction(delegate { NewAchievement.OpenWindow(grade, q); }));
			}
		}
	}

	/// <summary>
	/// Hands the quest in: what its objectives ask is spent, then it is done and its reward paid.
	/// </summary>
	public virtual void ProcessRemoveQuestAndComplete(Quest q)
	{
		if (q.is_finished)
			return;
		q.is_finished = true;
		SpendObjectives(q, 0);
	}

	private void SpendObjectives(Quest q, int from)
	{
		List<QuestObjective> objs = q.description.objectives;
		if (from >= objs.Count)
		{
			FinishQuest(q);
			return;
		}
		int next = from + 1;
		QuestObjective o = objs[from];
		if (q.progress[from] == QuestObjective.IS_DONATED)
		{
			SpendObjectives(q, next);
			return;
		}
		bool called = false;
		o.ActRule_1(new CallableAction(delegate
		{
			called = true;
			SpendObjectives(q, next);
		}));
		if (!called && !SpendsSomething(o))
			SpendObjectives(q, next);
	}

	private static bool SpendsSomething(QuestObjective o)
	{
		return o.type == QuestObjective.ACT_COLLECT_ITEM || o.type == QuestObjective.ACT_HAVE_ITEM
			|| o.type == QuestObjective.ACT_HAVE_WOOD || o.type == QuestObjective.ACT_HAVE_ORE
			|| o.type == QuestObjective.ACT_HAVE_FOOD || o.type == QuestObjective.ACT_HAVE_AMBER
			|| o.type == QuestObjective.ACT_HAVE_COINS || o.type == QuestObjective.ACT_HAVE_CRI;
	}

	private void FinishQuest(Quest q)
	{
		quests.Remove(q);
		if (!quest_done.Contains(q.id))
			quest_done.Add(q.id);
		q.OnQuestComplete();
		q.GiveReward();
		Player p = MainGame.player;
		p.triggers.CheckGameTrigger(GameTrigger.TR_QUEST_DONE, q.id);
		StatEngine.OnGameAttribute("quest_done", q.id, 1);
		if (!MainGame.game_starting)
		{
			QuestDescription qd = q.description;
			WindowStacker.OpenWindow(new CallableAction(delegate { QuestCompleteDialog.OpenWindow(qd); }));
		}
		p.SetDirty();
		CheckNewQuests();
		QuestBar.Redraw();
	}

	public virtual void ProcessRemoveQuestExpired(Quest q)
	{
		quests.Remove(q);
		if (!quest_expired.Contains(q.id))
			quest_expired.Add(q.id);
		MainGame.player.SetDirty();
		QuestBar.Redraw();
	}

	/// <summary>
	/// Counts an objective later, when the player comes back to the game (a link opened outside).
	/// </summary>
	public virtual void DelayQuestObjective(int type)
	{
		DelayQuestObjective(type, -1);
	}

	public virtual void DelayQuestObjective(int type, int id)
	{
		delayed_objectives.Add(new Vector2(type, id));
	}

	public virtual void CompleteDelayedQuestObjectives()
	{
		List<Vector2> l = new List<Vector2>(delayed_objectives);
		delayed_objectives.Clear();
		foreach (Vector2 v in l)
			CheckQuestObjective((int)v.x, (int)v.y);
	}

	//----------------------------------------------------------------------------------------------
	// Save: quests joined by '|' (each Quest.ToGJCode), '#', done ids by ',', '#', expired ids.
	//----------------------------------------------------------------------------------------------

	public virtual void ToGJCode(StringBuilder sb)
	{
		for (int i = 0; i < quests.Count; i++)
		{
			if (i > 0) sb.Append('|');
			quests[i].ToGJCode(sb);
		}
		sb.Append('#');
		AppendInts(sb, quest_done);
		sb.Append('#');
		AppendInts(sb, quest_expired);
	}

	private static void AppendInts(StringBuilder sb, List<int> l)
	{
		for (int i = 0; i < l.Count; i++)
		{
			if (i > 0) sb.Append(',');
			sb.Append(l[i]);
		}
	}

	public virtual bool FromGJCode(string s)
	{
		string[] parts = s.Split('#');
		if (parts.Length != 3)
			return false;
		quests.Clear();
		foreach (string qs in parts[0].Split('|'))
		{
			if (qs.Length == 0)
				continue;
			Quest q = new Quest();
			q.FromGJCode(qs);
			quests.Add(q);
		}
		quest_done = ReadInts(parts[1]);
		quest_expired = ReadInts(parts[2]);
		return true;
	}

	private static List<int> ReadInts(string s)
	{
		List<int> l = new List<int>();
		foreach (string x in s.Split(','))
			if (x.Length > 0)
				l.Add(int.Parse(x));
		return l;
	}
}
