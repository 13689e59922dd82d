/*
 * Serializable quest definition holding unlock, reward, script, timer and objective data, plus
 * queries against the current player's state. is_ready_to_start combines the player's trigger
 * states for start_triggers and then requires quest_time_ok, which in turn uses QuestLifeTimeLeft.
 * Both timer checks prefer dates from the player's preset for this quest id over timer_v1 and
 * timer_v2.
 */
using UnityEngine;
using System;
using UnityScript.Lang;
using System.Collections.Generic;

[System.Serializable]
public class QuestDescription
{
	
	public int id;

	public string oo_stat_name;

	public string name;

	public int parent_quest_id;

	public int unlock_lvl;

	public string main_text;

	public int is_main;

	public GameRes reward;

	public string icon_tid;

	public int unlock_exp_id;

	public int upgrade_castle_lvl;

	public int one_time_offers;

	public int script_start;

	public int script_end;

	public int maskot;

	public bool is_achievment;

	public bool ignore;

	public bool is_auto;

	public int timer_type;

	public int timer_v1;

	public int timer_v2;

	[NonSerialized]
	public static int SUBTYPE_REMINDER = 1;

	[NonSerialized]
	public static int TIMER_NONE;

	[NonSerialized]
	public static int TIMER_GLOBAL = 1;

	[NonSerialized]
	public static int TIMER_LOCAL = 2;

	public bool use_or_trigers;

	public int subtype;

	public string stat_id;

	public string gpgs_id;

	public List<QuestObjective> objectives;

	public List<GameTrigger> start_triggers;

	public string[] language_specific;

	/// <summary>
	/// A value of -1 marks unset ids; OnQuestCompleteDialogClosed skips script_end when it is -1.
	/// </summary>
	public QuestDescription()
	{
		this.name = string.Empty;
		this.main_text = string.Empty;
		this.unlock_exp_id = -1;
		this.upgrade_castle_lvl = -1;
		this.one_time_offers = -1;
		this.script_start = -1;
		this.script_end = -1;
		this.stat_id = string.Empty;
		this.gpgs_id = string.Empty;
		this.objectives = new List<QuestObjective>();
		this.start_triggers = new List<GameTrigger>();
	}

	
	public virtual bool is_ready_to_start
	{
		get
		{
			bool flag = true;
			
			bool result;
			// With no start triggers the quest is never ready, in either mode.
			if (this.start_triggers.Count == 0)
			{
				result = false;
			}
			else
			{
				// OR mode starts from false so one active trigger suffices; AND mode starts from
				// true so every trigger must be on.
				if (this.use_or_trigers)
				{
					flag = false;
				}
				foreach (GameTrigger gameTrigger in this.start_triggers)
				{
					if (this.use_or_trigers)
					{
						flag = (flag || MainGame.player.triggers.GetTrigger(gameTrigger).is_on);
					}
					else
					{
						flag = (flag && MainGame.player.triggers.GetTrigger(gameTrigger).is_on);
					}
				}
				if (flag)
				{
					flag = this.quest_time_ok;
				}
				result = flag;
				
			}
			
			return result;
		}
	}

	public virtual List<int> GetObjectsForType(int t)
	{
		// num counts every objective, matching or not, so it is the list index passed to
		// IsQuestObjectiveComplete.
		int num = 0;
		List<int> list = new List<int>();
		foreach (QuestObjective questObjective in this.objectives)
		{
			if (questObjective.type == t)
			{
				if (!MainGame.player.quests.IsQuestObjectiveComplete(this.id, (num)))
				{
					// Inserting at 0 puts later objectives' targets first: targets [1] then [2]
					// yield [2, 1].
					list.InsertRange(0, questObjective.target_id);
				}
			}
			num++;
		}
		return list;
	}

	
	public virtual bool quest_time_ok
	{
		get
		{
			PresetsQuest nBQuest = MainGame.player.nb_quests.GetNBQuest(this.id);
			// For a global timer with start 100 and end 200, a current time of 150 gives true; at
			// 250 the time left is 0, so false.
			int b = (!(nBQuest == null)) ? nBQuest.start_date : this.timer_v1;
			// TIMER_NONE defaults to 0, so timer_type 0 skips all time checks.
			bool flag = this.timer_type == TIMER_NONE;
			if (!flag)
			{
				flag = b <= GJCommon.current_timestamp;
				if (flag)
				{
					flag = (QuestLifeTimeLeft() > 0);
				}
			}
			return flag;
		}
	}

	public virtual int QuestLifeTimeLeft()
	{
		int num;
		num = 0;
		int num2 = this.timer_type;
		if (num2 == TIMER_GLOBAL)
		{
			PresetsQuest nBQuest = MainGame.player.nb_quests.GetNBQuest(this.id);
			int num3 = (!(nBQuest == null)) ? nBQuest.end_date : this.timer_v2;
			num = num3 - GJCommon.current_timestamp;
		}
		else if (num2 == TIMER_LOCAL)
		{
			// For a local timer, timer_v1 is returned as the remaining time itself, not as a date.
			num = this.timer_v1;
		}
		// Negative results clamp to 0, as does any unknown timer type.
		return (num <= 0) ? 0 : num;
	}

	public virtual string GetQuestIconName()
	{
		return this.icon_tid;
	}

	public virtual void OnQuestCompleteDialogClosed()
	{
		if (this.script_end != -1)
		{
			GameScriptEngine.ExecuteScriptByID(this.script_end);
		}
		Debug.Log("--------------------------------------------------------------------------ACT_FINISH_QUEST id = " + this.id);
		// Both the single and the repeatable finish-quest actions are reported with this quest id.
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FINISH_QUEST, this.id);
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FINISH_QUEST_REP, this.id);
	}
}
