using System;

/// <summary>
/// One reason why something is locked, as UnlockData.IsLocked records it, with the texts the lock
/// hints show.
/// </summary>
[Serializable]
public class LockDesc
{
	[NonSerialized] public static int T_LVL = 1;
	[NonSerialized] public static int T_POP = 2;
	[NonSerialized] public static int T_QUEST = 3;
	[NonSerialized] public static int T_CASTLE_LVL = 4;
	[NonSerialized] public static int T_ACH = 5;
	[NonSerialized] public static int T_NEED_HOUSE = 6;
	[NonSerialized] public static int T_ITEM = 7;
	[NonSerialized] public static int T_MAX_CO = 8;
	[NonSerialized] public static int T_MAX_CO_LVL = 9;

	public int type;
	public int cur_amount;
	public int need_amount;
	public int lock_obj_id;
	public int achive_id;
	public int unlock_lvl = -1;

	public LockDesc(int type)
	{
		this.type = type;
	}

	/// <summary>
	/// What is missing, e.g. "Level 5 needed (you have 3)": the text "LOCK_*" with need and have.
	/// </summary>
	public virtual string lock_text
	{
		get
		{
			if (type == T_LVL) return GJL.L("LOCK_LVL", need_amount, cur_amount);
			if (type == T_POP) return GJL.L("LOCK_POP", need_amount, cur_amount);
			if (type == T_QUEST) return GJL.L("LOCK_QUEST");
			if (type == T_CASTLE_LVL) return GJL.L("LOCK_CASTLE_LVL", need_amount, cur_amount);
			if (type == T_ACH) return GJL.L("LOCK_ACH");
			if (type == T_NEED_HOUSE) return GJL.L("LOCK_NEED_HOUSE");
			if (type == T_ITEM) return GJL.L("LOCK_ITEM");
			if (type == T_MAX_CO) return unlock_lvl == -1 ? GJL.L("LOCK_MAX_CO", need_amount) : GJL.L("LOCK_MAX_CO_CASTLE", need_amount, unlock_lvl);
			if (type == T_MAX_CO_LVL) return unlock_lvl == -1 ? GJL.L("LOCK_MAX_CO", need_amount) : GJL.L("LOCK_MAX_CO_LVL", need_amount, unlock_lvl);
			return string.Empty;
		}
	}

	/// <summary>
	/// The name of the thing the lock is about: the quest, achievement, building or item.
	/// </summary>
	public virtual string lock_obj_text
	{
		get
		{
			if (type == T_QUEST)
			{
				QuestDescription q = MainGame.game_data.GetQuest(lock_obj_id);
				return q != null ? GJL.L(q.name) : string.Empty;
			}
			if (type == T_ACH)
			{
				QuestDescription a = MainGame.game_data.GetAch(achive_id);
				return a != null ? GJL.L(a.name) : string.Empty;
			}
			if (type == T_NEED_HOUSE || type == T_MAX_CO || type == T_MAX_CO_LVL)
			{
				CityObjectData cod = MainGame.game_data.GetCOD(lock_obj_id);
				return cod != null ? GJL.L(cod.all_name) : string.Empty;
			}
			if (type == T_ITEM)
			{
				GameItem it = MainGame.game_data.GetItem(lock_obj_id);
				return it != null ? GJL.L(it.name) : string.Empty;
			}
			return string.Empty;
		}
	}
}
