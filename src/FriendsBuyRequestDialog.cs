/*
 * Runs a friend dialog that, when confirmed with a friend name set, grants a resource and charges
 * its cost before closing. The static me and visible fields let the static Update poll CheckLoaded
 * on the open dialog. CloseDone restores the global dim setting, re-enables interaction on all
 * onscreen scenes, disposes the loader and clears the static state so a later dialog starts fresh.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public partial class FriendsBuyRequestDialog : FacebookFriendDialog
{
	[NonSerialized]
	public static FriendsBuyRequestDialog me;

	[NonSerialized]
	public static string requested_friend = string.Empty;

	public GameRes res_to_buy;

	public GameRes res_needed;

	public global::Boo.Lang.ICallable on_buy_func;

	public StatCriSpend buy_desc;

	private bool prev_global_dim_square;

	[NonSerialized]
	private static bool visible;

	public Vector2 pos_popup;

	private void DoInvite()
	{
		Debug.Log("DoInvite");
		GJSocial.InviteOneFriend(requested_friend);
	}

	protected override void CloseDone()
	{
		base.CloseDone();
		// Puts back the dim-square value held in prev_global_dim_square.
		SOLRADORScene.global_dim_square = prev_global_dim_square;
		me = null;
		requested_friend = string.Empty;
		SOLRADOREngine.SetAllOnscreenScenesInteraction(true);
		if (ldr != null)
		{
			ldr.KillMe();
		}
		ldr = null;
		visible = false;
		MainGame.me.waiting_circle_2.SetActive(false);
	}

	public virtual void ProcessRew()
	{
		// Only a named friend triggers the purchase; with an empty name the dialog just closes.
		if (requested_friend != string.Empty)
		{
			this.BuyRes();
		}
		Close();
	}

	public virtual void CancelRew()
	{
		Close();
	}

	public static void Update()
	{
		if (visible && !RuntimeServices.EqualityOperator(me, null))
		{
			me.CheckLoaded();
		}
	}

	private void BuyRes()
	{
		// The resource is added over the cap first, then res_needed is spent with buy_desc and
		// on_buy_func.
		MainGame.player.AddResOverCap(res_to_buy);
		MainGame.player.SpendRes(buy_desc, res_needed, on_buy_func, true);
	}
}
