using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using NorteNia.Utilities;

/// <summary>
/// A house: once built, its rent ripens over the phase's house_rent_time (R_CORent) and is
/// collected by a tap, dropping the phase's universal_drop plus the decoration bonus.
/// </summary>
[Serializable]
public class COHouse : CityObject
{
	/// <summary>
	/// When the rent timer started, or -1 before the house first works.
	/// </summary>
	public int rent_start_time = -1;
	private bool _rent_ready;

	public COHouse() : base()
	{
	}

	public COHouse(int id, Dictionary<string, object> table) : base(id, table)
	{
		rent_start_time = table.GetInt("rst", -1);
		_rent_ready = table.GetInt("rr", 0) == 1;
	}

	protected override int GetDefaultType()
	{
		return T_HOUSE;
	}

	protected override void InitRuleTypes()
	{
		base.InitRuleTypes();
		types.Add(GEOT.T_CO_HOUSE);
	}

	/// <summary>
	/// Setting it shows or hides the rent orb.
	/// </summary>
	public virtual bool rent_ready
	{
		get { return _rent_ready; }
		set
		{
			_rent_ready = value;
			if (reinit_done && !is_charmed)
				SetBubble(value ? "orb_" + GetCurrentOrbID() : string.Empty);
		}
	}

	/// <summary>
	/// True while no orb is shown over the building.
	/// </summary>
	public virtual bool no_orb
	{
		get { return _bubble_spr_name == string.Empty; }
	}

	public virtual void CollectRent()
	{
		CityObjectPhase p = GetCurBuildPhase();
		if (p != null && p.universal_drop != null)
		{
			Vector2 pt = GetDropPoint();
			DropObject.AddDrop(p.universal_drop.GetDrop(), income_bonus, pt.x, pt.y);
		}
		_rent_ready = false;
		SetBubble(string.Empty);
		rent_start_time = GJCommon.current_timestamp;
		last_action_time = rent_start_time;
		Sound.Play(Sound.SND_COLLECT_FROM_HOUSE);
		DoClickBounce();
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_COLLECT_HOUSE_RENT, id);
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_TEND_CO, id);
		GameScriptEngine.TendStart(id);
		MainGame.player.SetDirty();
		SetObjectTypeCollectionDirty();
	}

	public virtual int GetRentLeftTime()
	{
		CityObjectPhase p = GetCurBuildPhase();
		if (p == null || rent_start_time == -1 || _rent_ready)
			return 0;
		return Mathf.Max(0, p.house_rent_time - (GJCommon.current_timestamp - rent_start_time));
	}

	protected override void OnReInit(PlayerMap map)
	{
		base.OnReInit(map);
		if (_rent_ready && !is_charmed)
			SetBubble("orb_" + GetCurrentOrbID());
	}

	protected override void OnUncharmed()
	{
		rent_start_time = GJCommon.current_timestamp;
	}

	public override Dictionary<string, object> ToEncode()
	{
		Dictionary<string, object> d = base.ToEncode();
		if (rent_start_time != -1) d.Add("rst", rent_start_time);
		if (_rent_ready) d.Add("rr", 1);
		return d;
	}

	public override void ToGJCode(StringBuilder sb)
	{
		base.ToGJCode(sb);
		sb.Append(rent_start_time); sb.Append(':');
		sb.Append(_rent_ready ? '1' : '0'); sb.Append(':');
	}

	protected override void FromGJCodeParameter(int param_n, string ss)
	{
		if (param_n == P_END) rent_start_time = int.Parse(ss);
		else if (param_n == P_END + 1) _rent_ready = ss == "1";
		else base.FromGJCodeParameter(param_n, ss);
	}
}
