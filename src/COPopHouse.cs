/*
 * Runs a dwelling's timed mini events. A finished build schedules the first one. CheckPeriod,
 * called every frame, then picks a ready event from the current build phase once next_event_time
 * has passed, shows its bubble, and drops it after its life_time. A tap shows the event, and
 * paying its need completes it. Only the event id and the two timestamps are saved, so OnReInit
 * looks cur_minievent up again from the phase after loading. Completing or expiring always goes
 * through EndMiniEvent, which clears all three event fields together.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using NorteNia.Utilities;

/// <summary>
/// A dwelling: once built it adds its phase's house_population to the town and sends out walkers.
/// Every pophouse_period seconds (give or take pophouse_variation) one of the phase's mini events
/// whose triggers are on shows over it; a tap offers it: pay its need, get its drop.
/// </summary>
[Serializable]
public class COPopHouse : CityObject
{
	/// <summary>
	/// When the next mini event may come, or -1 before the house first works.
	/// </summary>
	public int next_event_time = -1;
	/// <summary>
	/// -1 when no event is up; otherwise the id of an entry in the current phase's pophouse_events,
	/// kept so the event survives saving.
	/// </summary>
	public int cur_minievent_id = -1;
	/// <summary>
	/// Timestamp at which the current event appeared; its life_time is counted from here. It is -1
	/// while no event is up.
	/// </summary>
	public int minievent_start_time = -1;

	/// <summary>
	/// Filled again from cur_minievent_id in OnReInit; until then it is null even when an id was
	/// loaded.
	/// </summary>
	[NonSerialized]
	public CityObjectMiniEvent cur_minievent;

	public COPopHouse() : base()
	{
	}

	public COPopHouse(int id, Dictionary<string, object> table) : base(id, table)
	{
		next_event_time = table.GetInt("net", -1);
		cur_minievent_id = table.GetInt("me", -1);
		minievent_start_time = table.GetInt("mst", -1);
	}

	protected override int GetDefaultType()
	{
		return T_POPHOUSE;
	}

	protected override void InitRuleTypes()
	{
		base.InitRuleTypes();
		types.Add(GEOT.T_CO_POP_HOUSE);
	}

	public virtual bool mini_event_ready
	{
		get { return cur_minievent != null; }
	}

	protected override void OnReInit(PlayerMap map)
	{
		base.OnReInit(map);
		// If the phase no longer lists the saved id, FindEvent returns null and the house behaves
		// as if no event were up. cur_minievent_id keeps its value until a new event starts or
		// EndMiniEvent runs.
		cur_minievent = FindEvent(cur_minievent_id);
		if (cur_minievent != null && !is_charmed)
			SetBubble(cur_minievent.orb_tid);
	}

	protected override void OnBuildFinished()
	{
		ScheduleNextEvent();
		WalkingChars.Recalc();
	}

	private CityObjectMiniEvent FindEvent(int ev_id)
	{
		CityObjectPhase p = GetCurBuildPhase();
		if (p == null || ev_id == -1)
			return null;
		foreach (CityObjectMiniEvent e in p.pophouse_events)
			if (e.id == ev_id)
				return e;
		return null;
	}

	private void ScheduleNextEvent()
	{
		CityObjectPhase p = GetCurBuildPhase();
		if (p == null || p.pophouse_period <= 0)
		{
			next_event_time = -1;
			return;
		}
		// The int Random.Range excludes its upper bound, so the +1 makes the spread symmetric.
		// With period 600 and variation 60, the event falls between now+540 and now+660, both
		// included.
		next_event_time = GJCommon.current_timestamp + p.pophouse_period + UnityEngine.Random.Range(-p.pophouse_variation, p.pophouse_variation + 1);
	}

	/// <summary>
	/// Each frame (R_COMiniEvent): starts a mini event when its time has come, drops one whose
	/// life_time is over, and answers taps.
	/// </summary>
	public virtual void CheckPeriod()
	{
		int now = GJCommon.current_timestamp;
		CityObjectPhase p = GetCurBuildPhase();
		if (is_build_ready && !is_charmed && is_object_available && p != null)
		{
			// Starts the countdown for a house that has no schedule yet, for example after loading
			// or after being uncharmed, but only while no event is up.
			if (next_event_time == -1 && p.pophouse_period > 0 && cur_minievent == null)
				ScheduleNextEvent();
			// Starting and expiring never happen in the same frame. The else branch drops an event
			// with a positive life_time once more than life_time seconds have passed since
			// minievent_start_time; a life_time of 0 or less keeps the event until it is tapped.
			if (cur_minievent == null && next_event_time != -1 && now >= next_event_time)
			{
				List<CityObjectMiniEvent> ready = new List<CityObjectMiniEvent>();
				foreach (CityObjectMiniEvent e in p.pophouse_events)
					if (e.is_ready_to_start)
						ready.Add(e);
				if (ready.Count > 0)
				{
					// Each event whose trigger is on has the same chance, because the int Range
					// excludes ready.Count.
					cur_minievent = ready[UnityEngine.Random.Range(0, ready.Count)];
					cur_minievent_id = cur_minievent.id;
					minievent_start_time = now;
					SetBubble(cur_minievent.orb_tid);
					MainGame.player.SetDirty();
				}
				// Rescheduled even when no event was ready, so a house whose triggers are all off
				// waits a full period before trying again instead of checking every frame.
				ScheduleNextEvent();
			}
			else if (cur_minievent != null && cur_minievent.life_time > 0 && now - minievent_start_time > cur_minievent.life_time)
				EndMiniEvent();
		}
		// Taps are handled even when the timed part above was skipped. Outside the main state, or
		// before the house is built, the method returns without calling UnClick.
		if (!is_clicked)
			return;
		if (!MainGame.IfGlobalStateIs(MainGame.GSTATE_MAIN) || !is_build)
			return;
		UnClick();
		if (is_charmed || !IsObjectAvailable())
			return;
		if (cur_minievent != null)
			ShowMiniEvent();
		else
			new CityObjectHint(this);
	}

	protected virtual void ShowMiniEvent()
	{
		CityObjectMiniEvent ev = cur_minievent;
		if (!string.IsNullOrEmpty(ev.orb_read_tid))
			SetBubble(ev.orb_read_tid);
		// The delegate captures ev rather than cur_minievent. With a need, CompleteMiniEvent runs
		// only from the spend's callback; without one, it runs at once.
		new SimpleWindow(GJL.L(data.all_name), GJL.L(ev.txt), GJL.L("OK"), new CallableAction(delegate
		{
			if (ev.need == null || ev.need.IsResEmpty())
				CompleteMiniEvent(ev);
			else
				MainGame.player.SpendRes(new StatCriSpend("minievent_" + ev.id, 1), ev.need, new CallableAction(delegate { CompleteMiniEvent(ev); }));
			if (SimpleWindow.me != null)
				SimpleWindow.me.OnClosePressed();
		}), ev.need != null && !ev.need.IsResEmpty(), true);
		if (ev.need != null && !ev.need.IsResEmpty())
			SimpleWindow.me.SetGameRes(ev.need, GJL.L(ev.txt));
	}

	protected virtual void CompleteMiniEvent(CityObjectMiniEvent ev)
	{
		// A callback that arrives after the event expired or was replaced does nothing, so no drop
		// is paid for an event that is gone.
		if (cur_minievent != ev)
			return;
		if (ev.drop_uni != null)
			ev.drop_uni.ProcessDrop(this);
		last_action_time = GJCommon.current_timestamp;
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_COMPLETE_MINI_EVENT, ev.id);
		EndMiniEvent();
	}

	protected virtual void EndMiniEvent()
	{
		cur_minievent = null;
		cur_minievent_id = -1;
		minievent_start_time = -1;
		SetBubble(string.Empty);
		MainGame.player.SetDirty();
		SetObjectTypeCollectionDirty();
	}

	protected override void OnUncharmed()
	{
		WalkingChars.Recalc();
	}

	public override Dictionary<string, object> ToEncode()
	{
		Dictionary<string, object> d = base.ToEncode();
		// Fields at -1 are left out of the table; the loading constructor reads a missing key back
		// as -1, so saving and loading give the same values.
		if (next_event_time != -1) d.Add("net", next_event_time);
		if (cur_minievent_id != -1) d.Add("me", cur_minievent_id);
		if (minievent_start_time != -1) d.Add("mst", minievent_start_time);
		return d;
	}

	public override void ToGJCode(StringBuilder sb)
	{
		base.ToGJCode(sb);
		// Written in the order FromGJCodeParameter reads them back after the base fields: P_END,
		// P_END+1 and P_END+2.
		sb.Append(next_event_time); sb.Append(':');
		sb.Append(cur_minievent_id); sb.Append(':');
		sb.Append(minievent_start_time); sb.Append(':');
	}

	protected override void FromGJCodeParameter(int param_n, string ss)
	{
		if (param_n == P_END) next_event_time = int.Parse(ss);
		else if (param_n == P_END + 1) cur_minievent_id = int.Parse(ss);
		else if (param_n == P_END + 2) minievent_start_time = int.Parse(ss);
		else base.FromGJCodeParameter(param_n, ss);
	}
}
