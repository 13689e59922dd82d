/*
 * Returns the ids of Facebook friends who are playing and have no request recorded against them,
 * or whose recorded request may be sent again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AllUsingFriends
{
	private List<RequestedFriend> req_friends;

	public AllUsingFriends()
	{
		req_friends = new List<RequestedFriend>();
	}

	public virtual List<string> GetPalyingFriends()
	{
		List<String> res = new List<String>();

		foreach (FacebookFriend ds in CollectionViews.GetArray(GJSocial.fb_playing_friends.friends))
		{
			if (!IsUsedFriendWith(ds.id))
				res.Add(ds.id);
		}

		return res;
	}

	public virtual bool IsUsedFriendWith(string str)
	{
		foreach (RequestedFriend ds in CollectionViews.GetArray(req_friends))
		{
			if (ds.IsFriend(str))
			{

				// An expired request is removed from req_friends, so the friend counts as free
				// again; otherwise the friend is excluded.
				if (ds.CanRequierAgain())
				{
					req_friends.Remove(ds);
					return false;
				}
				return true;
			}
		}
		return false;
	}
}
