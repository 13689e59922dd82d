/*
 * Tracks one production run of a city-object order. StartOrder stamps the start time, is_ready
 * compares elapsed seconds with the order's duration, and TakeIncome pays out the order income and
 * the drop before resetting the run. State round-trips through a dictionary and through a
 * caret-separated string, and an order_start_time of -1 means not started.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using NorteNia.Utilities;

[System.Serializable]
public class ProductionOrder  {
	public int orderId;
	public CityObjectOrder order;
	
	public bool order_is_in_progress = false;
	public int order_start_time = -1;
	
	public GameRes random_drop = null;
	
	public ProductionOrder(  CityObjectOrder link_order){

		order = link_order;
	}
	
	/// <summary>
	/// Absent keys keep their defaults, so order_start_time stays -1; the order link itself is not
	/// set by this constructor.
	/// </summary>
	public ProductionOrder(Dictionary<string, System.Object> table){
		orderId = table.GetInt("oid");
		order_is_in_progress = (table.GetInt("ip") == 1);
		order_start_time = table.GetInt("ost", order_start_time);

		if (table.ContainsKey("rd")) random_drop = new GameRes(table.GetDict("rd"));
	}
	
	public virtual  bool is_ready {
		get {
			var res = false;
			if (order_start_time == -1 || order == null) return false;
			
			var orderTime = order.order_time;

			// For example, with order_time 300 and a start at 1000, the order counts as ready from
			// timestamp 1300 on.
			res = (orderTime <= GJCommon.GetNowTimestamp() - order_start_time);
			// The drop is rolled only on the first ready check and then kept, so repeated reads
			// return the same drop.
			if (res && random_drop == null) {
				random_drop = order.universal_drop.DropCollItem();
			}
			return res;
		}
	}
	
	public virtual  void  TakeIncome (Player player) {
		order.order_income.ProcessDrop();
		random_drop.ProcessDrop();
		random_drop = null;
		order_start_time = -1;
		order_is_in_progress = false;
	}
	
	public virtual void  ToObjGJCode (StringBuilder sb) {
		sb.Append(order.id);
		sb.Append("^");
		sb.Append(order_is_in_progress ? "1" : "0");
		sb.Append("^");
		sb.Append(order_start_time);
		sb.Append("^");
		if (random_drop == null) {
			sb.Append("-1");
		} else {
			random_drop.ToGJCode(sb, 0);
		}
	}

	public virtual Dictionary<string, object> ToEncode (){
		var res = new Dictionary<string,System.Object>() {{"oid", order.id}};
		if (order_is_in_progress) res.Add("ip", 1);
		if (order_start_time != -1) res.Add("ost", order_start_time);
		if (random_drop != null) res.Add("rd", random_drop.ToEncode());

		return res;
	}

	public virtual bool IsNeedToEncode (){
		return (order != null);
	}
	
	public virtual void FromObjGJCode (string s){
		// Fields come in the order ToObjGJCode writes them: order id, progress flag, start time,
		// then the encoded drop or -1. arr[0] is not read here.
		string[] arr = s.Split("^"[0]);
		
		order_is_in_progress = (arr[1] == "1");
		order_start_time = int.Parse(arr[2]);
		if (arr[3] == "-1") {
			random_drop = null;
		} else {
			random_drop = new GameRes();
			random_drop.FromGJCode(arr[3]);		
		}
	}
	
	public virtual string GetProdTime (){
		var orderTime = 0;
		orderTime = order.order_time;
		
		return GJL.L(GameGUI.FormatTime(orderTime));
	}
	
	public virtual string AutoUpdateTimeHintListener (){
		var res = 0;
		res = GetProdLeftTime();
		// Shows one second more than remains, so 59 seconds left displays as 60; zero or less
		// shows 00:00.
		return res > 0 ? GJL.L(GameGUI.FormatTime(res + 1)) : "00:00";
	}

	public virtual void StartOrder(){
		order_start_time = GJCommon.current_timestamp;
		order_is_in_progress = true;
	}
	
	public virtual void FastOrder(){
		// Backdates the start three seconds past the full duration so that is_ready turns true at
		// once.
		order_start_time = GJCommon.current_timestamp - order.order_time - 3;
	}

	public virtual bool IsEnoughRes(Player player) {
		return (player.IsEnoughRes(order.order_cost));
	}

	public virtual bool IsEnoughResToFast(Player player){
		return player.IsEnoughRes(order.fasten_price);
	}
	
	public virtual bool IsLocked(Player player){
		return order == null ? true : order.unlock_craft.IsLocked(player);
	}
	
	public virtual int GetProdLeftTime () {
		return order.order_time - (GJCommon.current_timestamp - order_start_time);
	}

	public virtual  bool CanFastFree(){
		// Fastening is free when an order of 600 seconds or more has at most 60 seconds left, or
		// whenever the fasten price in cri is 0.
		var res = order.order_time >= 600;
		if (res) res = GetProdLeftTime() <= 60;
		if (!res) res = order.fasten_price.cri == 0;
		
		return res;
	}
	
	public virtual  bool ShowFastBtn (){
		return order.fasten_price.cri != -1;
	}

	public virtual bool IsLocked(){
		return false;
	}
}
