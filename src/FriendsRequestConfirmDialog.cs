/*
 * Shows an incoming FBRequest for confirmation. DoAccept accepts it, while any other close path
 * declines it in CloseDone, which then calls FBRequest.ProcessIncomingRequests for further
 * requests. Update polls CheckLoaded through the static me while visible.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public partial class FriendsRequestConfirmDialog : FacebookFriendDialog
{
	[NonSerialized]
	public static FriendsRequestConfirmDialog me;

	[NonSerialized]
	private static bool visible;

	private FBRequest req;

	private FacebookFriend friend_from;

	private bool accept_pressed;

	public static void OpenFriendsRequestConfirmDialog(object request)
	{
		object obj = request as object;
		if (!(request is FBRequest))
		{
			obj = RuntimeServices.Coerce(obj, typeof(FBRequest));
		}
		FBRequest request2 = (FBRequest)obj;
		new FriendsRequestConfirmDialog(request2);
	}

	private void DoAccept()
	{
		Debug.Log("DoAccept");
		// Set before Close so that CloseDone does not decline the request that was just accepted.
		accept_pressed = true;
		req.Accept();
		Close();
	}

	protected override void CloseDone()
	{
		base.CloseDone();
		me = null;
		if (ldr != null)
		{
			ldr.KillMe();
		}
		ldr = null;
		visible = false;
		MainGame.me.waiting_circle_2.SetActive(false);
		if (!accept_pressed)
		{
			req.Decline();
		}
		// Runs on accept and decline alike, after the loader and waiting indicator are cleared.
		FBRequest.ProcessIncomingRequests();
	}

	public static void Update()
	{
		if (visible && !RuntimeServices.EqualityOperator(me, null))
		{
			me.CheckLoaded();
		}
	}
}
