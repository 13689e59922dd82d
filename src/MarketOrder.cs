using System;
using System.Text;
using UnityEngine;

/// <summary>
/// One slot of a market: count of an item wanted (order) for a price and extra items (rew). After
/// a sale the slot waits local_time seconds (timer holds when it started) and then gets a new
/// order.
/// </summary>
[Serializable]
public class MarketOrder
{
	public MarketOrderPrice order;
	public MarketOrderRew rew;
	public int count;
	/// <summary>
	/// When the slot's wait started, or -1 when it offers an order.
	/// </summary>
	public int timer = -1;
	public int wait_time;
	[NonSerialized]
	public bool need_redraw;

	public MarketOrder()
	{
	}

	public MarketOrder(MarketOrderPrice order, int wait_time)
	{
		this.wait_time = wait_time;
		SetOrder(order);
	}

	public virtual void SetOrder(MarketOrderPrice o)
	{
		order = o;
		count = UnityEngine.Random.Range(o.min_count, o.max_count + 1);
		rew = o.rew_id != -1 ? MainGame.game_data.GetMarketReward(o.rew_id) : null;
		if (rew == null)
			rew = new MarketOrderRew();
		timer = -1;
		need_redraw = true;
	}

	/// <summary>
	/// What the player gets for the sale: the unit price times the count.
	/// </summary>
	public virtual GameRes GetRealPrice()
	{
		GameRes r = new GameRes();
		for (int i = 0; i < count; i++)
			r.Add(order.price);
		return r;
	}

	/// <summary>
	/// Seconds until the slot offers an order again, or -1 when it does. When the wait is over a
	/// new order comes (need_redraw set).
	/// </summary>
	public virtual int GetRefreshTime()
	{
		if (timer == -1)
			return -1;
		int left = wait_time - (GJCommon.current_timestamp - timer);
		if (left > 0)
			return left;
		System.Collections.Generic.List<MarketOrderPrice> aval = MainGame.game_data.GetAvalMarketOrder();
		if (aval.Count > 0)
			SetOrder(aval[UnityEngine.Random.Range(0, aval.Count)]);
		else
		{
			timer = -1;
			need_redraw = true;
		}
		MainGame.player.SetDirty();
		return -1;
	}

	/// <summary>
	/// The slot has been sold: it waits for a new order.
	/// </summary>
	public virtual void Sold()
	{
		timer = GJCommon.current_timestamp;
		MainGame.player.SetDirty();
	}

	public virtual string AutoUpdateTimeHintListener()
	{
		int left = GetRefreshTime();
		return left > 0 ? GJL.L(GameGUI.FormatTime(left + 1)) : "00:00";
	}

	/// <summary>
	/// "order id^count^reward id^timer^wait".
	/// </summary>
	public virtual void ToGJCode(StringBuilder sb)
	{
		sb.Append(order != null ? order.id : -1); sb.Append('^');
		sb.Append(count); sb.Append('^');
		sb.Append(rew != null ? rew.id : -1); sb.Append('^');
		sb.Append(timer); sb.Append('^');
		sb.Append(wait_time);
	}

	public virtual bool FromGJCode(string s)
	{
		string[] a = s.Split('^');
		if (a.Length < 5)
			return false;
		order = MainGame.game_data.GetMarketOrder(int.Parse(a[0]));
		count = int.Parse(a[1]);
		int rid = int.Parse(a[2]);
		rew = rid != -1 ? MainGame.game_data.GetMarketReward(rid) : null;
		if (rew == null)
			rew = new MarketOrderRew();
		timer = int.Parse(a[3]);
		wait_time = int.Parse(a[4]);
		return order != null;
	}
}
