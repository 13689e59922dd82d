/*
 * Tracks a production building's orders along two separate paths, chosen by is_craft. A plain
 * building keeps a single order in fields: ChooseOrderToProduct pays and StartOrder fills them,
 * GetProductionLeftTime counts down from product_start_time, DrawOrderCompleteBubble marks the
 * order ready, and CollectProduct drops the goods and resets every field. A craft building keeps a
 * list of ProductionOrder entries instead, each started and collected on its own. Only order ids
 * are saved; OnReInit binds them to order data again. Both the table encoding and the
 * colon-separated code write the same fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using NorteNia.Utilities;

/// <summary>
/// A production building. Plain production runs one order at a time: order_in_production starts
/// (its order_cost paid), runs order_time seconds (half when auto-fasted), shows its orb, and a
/// tap drops its universal_drop with the decoration bonus. A craft building (data.all_category ==
/// CATEGORY_CRAFT) runs ProductionOrder entries side by side, each collected when ready.
/// </summary>
[Serializable]
public class COProduct : CityObject
{
	/// <summary>
	/// Compared with data.all_category in is_craft.
	/// </summary>
	[NonSerialized] public static int CATEGORY_CRAFT = 3;

	public bool product_in_progress;
	public int product_start_time = -1;
	/// <summary>
	/// Set by DrawOrderCompleteBubble and cleared in CollectProduct; while it is true a plain
	/// building takes no new order.
	/// </summary>
	public bool product_is_ready;
	/// <summary>
	/// When non-zero, GetProductionLeftTime halves order_time; StartOrder and CollectProduct reset
	/// it to 0.
	/// </summary>
	public int is_avtofasted;
	/// <summary>
	/// -1 while no plain order is set; otherwise OnReInit uses it to find order_in_production
	/// again.
	/// </summary>
	public int order_id = -1;
	/// <summary>
	/// Each entry saves its orderId; its order reference is filled in by OnReInit.
	/// </summary>
	public List<ProductionOrder> craft_orders = new List<ProductionOrder>();

	[NonSerialized]
	public CityObjectOrder order_in_production;

	public COProduct() : base()
	{
	}

	public COProduct(int id, Dictionary<string, object> table) : base(id, table)
	{
		product_in_progress = table.GetInt("pip", 0) == 1;
		product_start_time = table.GetInt("pst", -1);
		product_is_ready = table.GetInt("pir", 0) == 1;
		is_avtofasted = table.GetInt("af", 0);
		order_id = table.GetInt("oid", -1);
		if (table.ContainsKey("co"))
		{
			foreach (object o in table.GetArray("co"))
				craft_orders.Add(new ProductionOrder(o as Dictionary<string, object>));
		}
	}

	protected override int GetDefaultType()
	{
		return T_PRODUCT;
	}

	protected override void InitRuleTypes()
	{
		base.InitRuleTypes();
		types.Add(GEOT.T_CO_PRODUCT);
	}

	public virtual bool is_craft
	{
		get { return data != null && data.all_category == CATEGORY_CRAFT; }
	}

	public virtual bool no_orb
	{
		// An empty bubble sprite name means no orb is shown; CheckReadyOrder uses this to leave an
		// orb that is already up in place.
		get { return _bubble_spr_name == string.Empty; }
	}

	public virtual bool progressing
	{
		get { return product_in_progress || SomeOrderInProgress(); }
	}

	public virtual bool particle_fx_enabled
	{
		get { return _particle_fx_enabled; }
		set
		{
			_particle_fx_enabled = value;
			// Before reinit, or without a runtime object, only the flag is stored; the effects
			// follow it later.
			if (reinit_done && current_rt != null)
				InstantiateParticleEffects();
		}
	}

	protected override void OnReInit(PlayerMap map)
	{
		base.OnReInit(map);
		order_in_production = order_id != -1 && data != null ? data.GetProductOrderDataByID(order_id) : null;
		// A saved order id that has no matching order data stops the running plain order.
		if (order_in_production == null)
			product_in_progress = false;
		foreach (ProductionOrder po in craft_orders)
			po.order = data != null ? data.GetProductOrderDataByID(po.orderId) : null;
		// Craft entries whose order data is gone are dropped, so after reinit every remaining
		// entry has its order set.
		craft_orders.RemoveAll(po => po.order == null);
		// A finished order gets its orb back after loading, unless the building is charmed.
		if (product_is_ready && !is_charmed)
			DrawOrderCompleteBubble();
	}

	//----------------------------------------------------------------------------------------------

	/// <summary>
	/// Pays the order's cost and starts it.
	/// </summary>
	public virtual void ChooseOrderToProduct(CityObjectOrder order)
	{
		if (order == null || !is_build_ready)
			return;
		// A plain building takes one order at a time, including a finished one that is still
		// waiting to be collected; a craft building has no such limit.
		if (!is_craft && (product_in_progress || product_is_ready))
			return;
		// StartOrder runs only from the spend's callback. The stat key joins the building id and
		// the order id, for example "order_12_3".
		MainGame.player.SpendRes(new StatCriSpend("order_" + id + "_" + order.id, 1), order.order_cost, new CallableAction(delegate { StartOrder(order); }));
	}

	protected virtual void StartOrder(CityObjectOrder order)
	{
		int now = GJCommon.current_timestamp;
		if (is_craft)
		{
			ProductionOrder po = new ProductionOrder(order);
			// orderId is what gets saved, so the entry can be bound to its order again after
			// loading.
			po.orderId = order.id;
			po.StartOrder();
			craft_orders.Add(po);
			MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_CRAFT_START, order.id);
		}
		else
		{
			order_in_production = order;
			order_id = order.id;
			product_in_progress = true;
			product_is_ready = false;
			product_start_time = now;
			is_avtofasted = 0;
			OnOrderStarted(order);
		}
		last_action_time = now;
		// Clears any orb. On a craft building this also hides the orb of an earlier ready entry
		// until CheckReadyOrder shows it again.
		SetBubble(string.Empty);
		DoClickBounce();
		GameScriptEngine.TendStart(id);
		MainGame.player.SetDirty();
		SetObjectTypeCollectionDirty();
	}

	protected virtual void OnOrderStarted(CityObjectOrder order)
	{
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_SUPPLY_BUSINESS, id);
	}

	public virtual bool SomeOrderInProgress()
	{
		foreach (ProductionOrder po in craft_orders)
			if (po.order_is_in_progress)
				return true;
		return false;
	}

	/// <summary>
	/// Built, working and not producing anything.
	/// </summary>
	public virtual bool BuildAndNoOrder()
	{
		if (!is_build_ready || is_charmed)
			return false;
		if (is_craft)
			return !SomeOrderInProgress();
		return !product_in_progress && !product_is_ready;
	}

	/// <summary>
	/// Shows the orb once a craft order is ready.
	/// </summary>
	public virtual void CheckReadyOrder()
	{
		foreach (ProductionOrder po in craft_orders)
		{
			// Only the first ready entry is considered, and an orb that is already up is kept.
			if (po.order_is_in_progress && po.is_ready)
			{
				if (no_orb)
					SetBubble("orb_" + OrbOf(po.order));
				return;
			}
		}
	}

	public virtual ProductionOrder GetMinCraftLeftTimeProd()
	{
		ProductionOrder best = null;
		foreach (ProductionOrder po in craft_orders)
		{
			if (!po.order_is_in_progress || po.order == null)
				continue;
			// The strict < keeps the earlier entry on a tie. The result is null when no entry with
			// order data is running.
			if (best == null || po.GetProdLeftTime() < best.GetProdLeftTime())
				best = po;
		}
		return best;
	}

	public virtual int GetProductionLeftTime()
	{
		if (!product_in_progress || order_in_production == null)
			return 0;
		// With order_time 3600 and auto-fast, t is 1800; if the order started 1000 seconds ago,
		// 800 remain. Integer division rounds odd times down, and Max keeps the result from going
		// below 0.
		int t = is_avtofasted != 0 ? order_in_production.order_time / 2 : order_in_production.order_time;
		return Mathf.Max(0, t - (GJCommon.current_timestamp - product_start_time));
	}

	private string OrbOf(CityObjectOrder o)
	{
		return o != null && !string.IsNullOrEmpty(o.orb_tid) ? o.orb_tid : GetCurrentOrbID();
	}

	/// <summary>
	/// The order has finished: it waits to be collected, with its orb shown.
	/// </summary>
	public virtual void DrawOrderCompleteBubble()
	{
		product_is_ready = true;
		SetBubble("orb_" + OrbOf(order_in_production));
		MainGame.player.SetDirty();
		SetObjectTypeCollectionDirty();
	}

	public virtual void DrawBuildPhaseAnimation()
	{
		if (is_build && !upgrading)
			UpdatePhaseAnimation();
	}

	/// <summary>
	/// A tap on a finished order: its drop (with the decoration bonus) falls around the building.
	/// </summary>
	public virtual void CollectProduct()
	{
		Vector2 pt = GetDropPoint();
		// income_bonus goes with the drop. Without order data or a drop nothing falls, but the
		// reset below still runs.
		if (order_in_production != null && order_in_production.universal_drop != null)
			DropObject.AddDrop(order_in_production.universal_drop.GetDrop(), income_bonus, pt.x, pt.y);
		// Saved before the reset so that OnProductCollected still receives the collected order's
		// id.
		int oid = order_id;
		product_is_ready = false;
		product_in_progress = false;
		product_start_time = -1;
		is_avtofasted = 0;
		order_in_production = null;
		order_id = -1;
		last_action_time = GJCommon.current_timestamp;
		SetBubble(string.Empty);
		Sound.Play(Sound.SND_COLLECT_ORDER);
		DoClickBounce();
		OnProductCollected(oid);
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_TEND_CO, id);
		GameScriptEngine.TendStart(id);
		MainGame.player.SetDirty();
		SetObjectTypeCollectionDirty();
	}

	protected virtual void OnProductCollected(int oid)
	{
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_COLLECT_BUSINESS, id);
	}

	/// <summary>
	/// Collects every ready craft order; false when none is ready.
	/// </summary>
	public virtual bool CollectReadyCraftOrders()
	{
		bool any = false;
		// The loop walks the array from CollectionViews.GetArray while removing entries from
		// craft_orders itself.
		foreach (ProductionOrder po in CollectionViews.GetArray(craft_orders))
		{
			if (!po.order_is_in_progress || !po.is_ready)
				continue;
			// Read before TakeIncome and the removal so the quest check gets the id.
			int oid = po.order.id;
			po.TakeIncome(MainGame.player);
			craft_orders.Remove(po);
			MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_CRAFT_DONE, oid);
			any = true;
		}
		if (any)
		{
			last_action_time = GJCommon.current_timestamp;
			SetBubble(string.Empty);
			Sound.Play(Sound.SND_COLLECT_ORDER);
			MainGame.player.SetDirty();
			SetObjectTypeCollectionDirty();
		}
		return any;
	}

	/// <summary>
	/// Finishes the running order at once (its fasten_price is paid by the caller).
	/// </summary>
	public virtual void FastOrder()
	{
		if (!product_in_progress || order_in_production == null)
			return;
		// Moving the start back by order_time + 1 seconds makes GetProductionLeftTime return 0,
		// with or without auto-fast. This method does not set product_is_ready.
		product_start_time = GJCommon.current_timestamp - order_in_production.order_time - 1;
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FAST_ACTION, id);
	}

	public override Dictionary<string, object> ToEncode()
	{
		Dictionary<string, object> d = base.ToEncode();
		// Default values are left out; the loading constructor supplies the same defaults for
		// missing keys.
		if (product_in_progress) d.Add("pip", 1);
		if (product_start_time != -1) d.Add("pst", product_start_time);
		if (product_is_ready) d.Add("pir", 1);
		if (is_avtofasted != 0) d.Add("af", is_avtofasted);
		if (order_id != -1) d.Add("oid", order_id);
		// Only entries for which IsNeedToEncode is true are saved, and the "co" key is written
		// only when at least one is.
		List<object> cos = new List<object>();
		foreach (ProductionOrder po in craft_orders)
			if (po.IsNeedToEncode())
				cos.Add(po.ToEncode());
		if (cos.Count > 0) d.Add("co", cos);
		return d;
	}

	public override void ToGJCode(StringBuilder sb)
	{
		base.ToGJCode(sb);
		// The six fields are read back as P_END to P_END+5 in this order, with booleans written as
		// '1' or '0'.
		sb.Append(product_in_progress ? '1' : '0'); sb.Append(':');
		sb.Append(product_start_time); sb.Append(':');
		sb.Append(product_is_ready ? '1' : '0'); sb.Append(':');
		sb.Append(is_avtofasted); sb.Append(':');
		sb.Append(order_id); sb.Append(':');
		// Entries are joined by '~'. The closing ':' is written even for an empty list, so the
		// number of parameters stays fixed.
		bool first = true;
		foreach (ProductionOrder po in craft_orders)
		{
			if (!po.IsNeedToEncode())
				continue;
			if (!first) sb.Append('~');
			po.ToObjGJCode(sb);
			first = false;
		}
		sb.Append(':');
	}

	protected override void FromGJCodeParameter(int param_n, string ss)
	{
		if (param_n == P_END) product_in_progress = ss == "1";
		else if (param_n == P_END + 1) product_start_time = int.Parse(ss);
		else if (param_n == P_END + 2) product_is_ready = ss == "1";
		else if (param_n == P_END + 3) is_avtofasted = int.Parse(ss);
		else if (param_n == P_END + 4) order_id = int.Parse(ss);
		else if (param_n == P_END + 5)
		{
			craft_orders.Clear();
			foreach (string s in ss.Split('~'))
			{
				// An empty list arrives as one empty piece, which is skipped here.
				if (s.Length == 0)
					continue;
				// The entry starts without order data; its id is the text before the first '^',
				// and OnReInit binds the order itself later.
				ProductionOrder po = new ProductionOrder((CityObjectOrder)null);
				po.orderId = int.Parse(s.Split('^')[0]);
				po.FromObjGJCode(s);
				craft_orders.Add(po);
			}
		}
		else base.FromGJCodeParameter(param_n, ss);
	}
}
