/*
 * Limits how often a friend-help dialog replaces the plain buy bubble. It tracks the start of the
 * current day window, the last request time and the request count within that window. These values
 * are saved either as a keyed dictionary, with zero fields left out, or as a string joined with
 * '&'.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniSeks.Utilities;

[Serializable]
public class FriendBuyRequest
{
	public static int MAX_REQUEST_CRI = 5;
	public static int MAX_DAY_REQUEST = 3;
	public static int MIN_REQUEST_DELAY;

	// save variables
	public int firs_day_request_time;
	public int last_request_time;
	public int day_request_count;

	public virtual bool NeedSave()
	{
		// True when any field is non-zero, which matches ToEncode writing only the non-zero
		// fields.
		var res = (firs_day_request_time != 0);
		if (!res)
			res = (last_request_time != 0);
		if (!res)
			res = (day_request_count != 0);
		return res;
	}

	public virtual void ToDecode(Dictionary<string, object> table)
	{
		if (table != null)
		{
			if (table.ContainsKey("fdrt")) firs_day_request_time = table.GetInt("fdrt");
			if (table.ContainsKey("lrt")) last_request_time = table.GetInt("lrt");
			if (table.ContainsKey("drc")) day_request_count = table.GetInt("drc");
		}
	}

	public virtual Dictionary<string, object> ToEncode()
	{
		var table = new Dictionary<string, object>();

		if (firs_day_request_time != 0) table.Add("fdrt", firs_day_request_time);
		if (last_request_time != 0) table.Add("lrt", last_request_time);
		if (day_request_count != 0) table.Add("drc", day_request_count);

		return table;
	}

	public virtual string ToGJCode()
	{
		string res = string.Empty;
		res = firs_day_request_time + "&" + last_request_time + "&" + day_request_count;
		return res;
	}

	public virtual void FromGJCode(string s)
	{
		if (s.Length == 0) return;
		// Expects exactly three '&'-separated integers, for example "100&250&2".
		var a = s.Split("&"[0]);
		this.firs_day_request_time = int.Parse(a[0]);
		this.last_request_time = int.Parse(a[1]);
		this.day_request_count = int.Parse(a[2]);
	}

	public virtual bool CanShowFriendRequest(int cri)
	{
		var ct = GJCommon.current_timestamp;
		// Rejects the request when cri is above 5 or when no more than MIN_REQUEST_DELAY seconds
		// have passed since the last request. The count is reset once 86400 seconds have passed
		// since the window started, and three requests are allowed per window.
		if (cri > MAX_REQUEST_CRI) return false;
		if (ct - last_request_time <= MIN_REQUEST_DELAY) return false;
		if (ct - firs_day_request_time >= 86400) day_request_count = 0;
		if (day_request_count >= MAX_DAY_REQUEST) return false;
		if (UnityEngine.Random.Range(0, 100) < 0) return false;
		return true;
	}

	public virtual void ShowFriendRequest(StatCriSpend buy_d, GameRes res, Boo.Lang.ICallable listener, bool n_spend_res, Vector2 pos)
	{
		var ct = GJCommon.current_timestamp;
		// Falls back to the buy bubble when the resources contain a zero-cost item or when no
		// friends can be invited.
		if (res.ResHasZeroCostItem() != null || GJSocial.fb_invitible_friends.friends.Count == 0)
			new BuyResBubble(buy_d, res, listener, n_spend_res, pos);
		else
		{
			last_request_time = ct;
			// A count of 0, whether fresh or reset by CanShowFriendRequest, starts a new day
			// window at this request.
			if (day_request_count == 0)
				firs_day_request_time = ct;
			day_request_count++;

			new FriendsBuyRequestDialog(buy_d, res, listener, pos);
		}
	}
}
