using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asks a Facebook friend for what the player lacks (scene "friend_buy_req"): the friend
/// ("txt_name", "picture"), what is missing ("res_i_N"/"res_txt_N"), "btn_invite" which invites
/// the friend and then gives what is missing and retries the spend, and "btn_cancel". It opens
/// over the window whose spend it covers, which stays open for the retried spend, as the buy
/// bubble leaves it.
/// </summary>
public partial class FriendsBuyRequestDialog
{
	public FriendsBuyRequestDialog(StatCriSpend buy_d, GameRes res, Boo.Lang.ICallable listener, Vector2 pos) : base(false)
	{
		me = this;
		visible = true;
		buy_desc = buy_d;
		res_needed = res;
		on_buy_func = listener;
		pos_popup = pos;
		res_to_buy = BuyResBubble.GetMissingRes(res);

		List<FacebookFriend> fr = GJSocial.fb_invitible_friends.friends;
		FacebookFriend friend = fr.Count > 0 ? fr[UnityEngine.Random.Range(0, fr.Count)] : null;
		requested_friend = friend != null ? friend.id : string.Empty;

		prev_global_dim_square = SOLRADORScene.global_dim_square;
		SOLRADOREngine.SetAllOnscreenScenesInteraction(false);
		default_z = -5f;
		DrawScene("friend_buy_req", false);
		if (scene == null)
			return;
		scene.GetElementByName("txt_header").SetText(GJL.L("FR_BUY_REQ_HDR"));
		scene.GetElementByName("txt_desc").SetText(GJL.L("FR_BUY_REQ_TXT"));
		scene.GetElementByName("txt_invite").SetText(GJL.L("FR_BUY_REQ_BTN"));
		res_to_buy.DrawNeedLargeIconDialog(scene, "res_", false);
		DrawFBFriend(friend);
		scene.AddListener("btn_invite", new CallableAction(OnInvitePressed));
		scene.AddListener("btn_cancel", new CallableAction(CancelRew));
		StartAppearAnimation();
	}

	private void OnInvitePressed()
	{
		if (!dialog_shown)
			return;
		DoInvite();
		// The retried spend may close the window under it (a hand-in's reward closes the
		// leaderboard), so that window is handed back before, not left without taps.
		SOLRADOREngine.SetAllOnscreenScenesInteraction(true);
		ProcessRew();
	}
}
