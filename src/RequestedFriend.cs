/*
 * Records one friend invitation, matching an id against either its social id or its invite link,
 * and allows requesting again once live_time seconds have passed.
 */
using System;

using UnityEngine;

[Serializable]
public class RequestedFriend
{	
	[NonSerialized]
	public static int live_time = 60;


	public RequestedFriend()
			{}

	public String social_id;
	public String inviting_linck;
	public int request_time;//seconds
	public bool is_used;

	public bool IsFriend(String some_id)
	{
		return (some_id == social_id)	|| (some_id == inviting_linck);
	}

	public bool CanRequierAgain()
	{
		return GJCommon.current_timestamp - request_time > live_time;
	}
}
