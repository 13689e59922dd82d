using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using NorteNia.Utilities;

/// <summary>
/// The market: SLOTS orders to sell items for resources (MarketDialog). A sold slot waits
/// data.market_local_time seconds for a new order; all orders are renewed every
/// data.market_global_time seconds, or at once for market_refresh_price.
/// </summary>
[Serializable]
public class COMarket : CityObject
{
	[NonSerialized] public static int SLOTS = 4;

	public List<MarketOrder> orders_list = new List<MarketOrder>();
	/// <summary>
	/// When all orders were last renewed.
	/// </summary>
	public int refresh_time = -1;
	[NonSerialized]
	private string orders_code;

	public COMarket() : base()
	{
	}

	public COMarket(int id, Dictionary<string, object> table) : base(id, table)
	{
		refresh_time = table.GetInt("rt", -1);
		orders_code = table.GetString("ol");
	}

	protected override int GetDefaultType()
	{
		return T_MARKET;
	}

	protected override void InitRuleTypes()
	{
		base.InitRuleTypes();
		types.Add(GEOT.T_CO_MARKET);
	}

	protected override void OnReInit(PlayerMap map)
	{
		base.OnReInit(map);
		if (!string.IsNullOrEmpty(orders_code))
		{
			orders_list.Clear();
			foreach (string s in orders_code.Split('~'))
			{
				if (s.Length == 0)
					continue;
				MarketOrder mo = new MarketOrder();
				if (mo.FromGJCode(s))
					orders_list.Add(mo);
			}
			orders_code = null;
		}
		if (orders_list.Count == 0 && is_build)
			RefreshOrders();
	}

	/// <summary>
	/// New orders in every slot, from the orders the player may get now.
	/// </summary>
	public virtual void RefreshOrders()
	{
		orders_list.Clear();
		List<MarketOrderPrice> aval = MainGame.game_data.GetAvalMarketOrder();
		int wait = data != null ? data.market_local_time : 0;
		for (int i = 0; i < SLOTS && aval.Count > 0; i++)
			orders_list.Add(new MarketOrder(aval[UnityEngine.Random.Range(0, aval.Count)], wait));
		refresh_time = GJCommon.current_timestamp;
		MainGame.player.SetDirty();
		SetObjectTypeCollectionDirty();
	}

	/// <summary>
	/// How many orders the player could sell now (drawn on the market's orb).
	/// </summary>
	public virtual int GetOrderCount()
	{
		if (!is_build_ready)
			return 0;
		if (data != null && data.market_global_time > 0 && refresh_time != -1 && GJCommon.current_timestamp - refresh_time > data.market_global_time)
			RefreshOrders();
		int n = 0;
		foreach (MarketOrder mo in orders_list)
		{
			if (mo.GetRefreshTime() == -1 && mo.order != null && MainGame.player.resources.GetItemsCount(mo.order.item_id) >= mo.count)
				n++;
		}
		return n;
	}

	/// <summary>
	/// Marks a slot as sold.
	/// </summary>
	public virtual void OnOrderSold(MarketOrder mo)
	{
		mo.Sold();
		last_action_time = GJCommon.current_timestamp;
		SetObjectTypeCollectionDirty();
	}

	public virtual void DrawBuildPhaseAnimation()
	{
		if (is_build && !upgrading)
			UpdatePhaseAnimation();
	}

	private string OrdersToGJCode()
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < orders_list.Count; i++)
		{
			if (i > 0) sb.Append('~');
			orders_list[i].ToGJCode(sb);
		}
		return sb.ToString();
	}

	public override Dictionary<string, object> ToEncode()
	{
		Dictionary<string, object> d = base.ToEncode();
		if (refresh_time != -1) d.Add("rt", refresh_time);
		if (orders_list.Count > 0) d.Add("ol", OrdersToGJCode());
		return d;
	}

	public override void ToGJCode(StringBuilder sb)
	{
		base.ToGJCode(sb);
		sb.Append(refresh_time); sb.Append(':');
		sb.Append(orders_code ?? OrdersToGJCode()); sb.Append(':');
	}

	protected override void FromGJCodeParameter(int param_n, string ss)
	{
		if (param_n == P_END) refresh_time = int.Parse(ss);
		else if (param_n == P_END + 1) orders_code = ss;
		else base.FromGJCodeParameter(param_n, ss);
	}
}
