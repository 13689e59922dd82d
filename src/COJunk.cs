using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using NorteNia.Utilities;

/// <summary>
/// Junk on bought land (stones, stumps, grass). A tap starts clearing it: its phase price is paid,
/// then after the phase_time it goes and gives the phase's universal_drop. Junk with a
/// dissappear_time vanishes by itself at that time and can be cleared early only by paying
/// (RemoveJunkWindow).
/// </summary>
[Serializable]
public class COJunk : CityObject
{
	public int dissappear_time;
	public bool removing_is_in_progress;
	/// <summary>
	/// When the clearing started, or -1.
	/// </summary>
	public int remove_start_time = -1;

	public COJunk() : base()
	{
	}

	public COJunk(int id, Dictionary<string, object> table) : base(id, table)
	{
		dissappear_time = table.GetInt("dt", 0);
		remove_start_time = table.GetInt("rms", -1);
		removing_is_in_progress = remove_start_time != -1;
	}

	protected override int GetDefaultType()
	{
		return T_JUNK;
	}

	protected override void InitRuleTypes()
	{
		types = new List<int>();
		types.Add(GEOT.T_CO_JUNK);
		types.Add(GEOT.T_CO_REMOVE);
	}

	protected override void OnReInit(PlayerMap map)
	{
		if (removing_is_in_progress && remove_start_time != -1)
			SetBubble("orb_" + GetCurrentOrbID());
	}

	public virtual bool IsTimeToDissappear()
	{
		return dissappear_time > 0 && GJCommon.current_timestamp > dissappear_time;
	}

	/// <summary>
	/// The time left before the junk vanishes by itself, as the hint shows it.
	/// </summary>
	public virtual string AutoUpdateDissapperHintListener()
	{
		int left = dissappear_time - GJCommon.current_timestamp;
		return left > 0 ? GJL.L(GameGUI.FormatTime(left)) : "00:00";
	}

	/// <summary>
	/// Starts the clearing timer (the price is already paid).
	/// </summary>
	public virtual void OnStartRemove()
	{
		removing_is_in_progress = true;
		remove_start_time = GJCommon.current_timestamp;
		PlayAnimation("remove");
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_TAP_JUNK, id);
		MainGame.player.SetDirty();
		SetObjectTypeCollectionDirty();
	}

	public virtual int GetRemoveLeftTime()
	{
		CityObjectPhase p = GetCurBuildPhase();
		int t = p != null ? p.phase_time : 0;
		return Mathf.Max(0, t - (GJCommon.current_timestamp - remove_start_time));
	}

	public override void Update()
	{
		base.Update();
		if (!removing_is_in_progress || !reinit_done)
			return;
		if (remove_start_time == -1)
		{
			// A tap on free-standing junk: its price is paid first; the clearing starts once paid.
			CityObjectPhase p = GetCurBuildPhase();
			GameRes price = p != null ? p.price : null;
			if (price == null || price.IsResEmpty())
			{
				OnStartRemove();
				return;
			}
			removing_is_in_progress = false;
			MainGame.player.SpendRes(new StatCriSpend("removejunk_" + id, 1), price, new CallableAction(OnStartRemove));
			return;
		}
		if (GetRemoveLeftTime() <= 0)
			FinishRemove();
	}

	/// <summary>
	/// The junk goes and gives its drop.
	/// </summary>
	public virtual void FinishRemove()
	{
		removing_is_in_progress = false;
		CityObjectPhase p = GetCurBuildPhase();
		if (p != null && p.universal_drop != null)
			p.universal_drop.ProcessDrop(this);
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_REMOVE_JUNK, id);
		MainGame.player.GetCurrentMap().RemoveObject(this);
		MainGame.player.SetDirty();
	}

	public override Dictionary<string, object> ToEncode()
	{
		Dictionary<string, object> d = base.ToEncode();
		if (dissappear_time != 0) d.Add("dt", dissappear_time);
		if (remove_start_time != -1) d.Add("rms", remove_start_time);
		return d;
	}

	public override void ToGJCode(StringBuilder sb)
	{
		base.ToGJCode(sb);
		sb.Append(dissappear_time); sb.Append(':');
		sb.Append(remove_start_time); sb.Append(':');
	}

	protected override void FromGJCodeParameter(int param_n, string ss)
	{
		if (param_n == P_END) dissappear_time = int.Parse(ss);
		else if (param_n == P_END + 1)
		{
			remove_start_time = int.Parse(ss);
			removing_is_in_progress = remove_start_time != -1;
		}
		else base.FromGJCodeParameter(param_n, ss);
	}
}
