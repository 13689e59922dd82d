using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of Facebook friends: the player's friends who play, the ones who can be invited, or the
/// friends whose gifts came with the server's incomes. ready_for_gifts is set once the list is
/// complete enough for the gift dialog.
/// </summary>
[Serializable]
public class FacebookFriends
{
	public List<FacebookFriend> friends = new List<FacebookFriend>();

	public bool ready_for_gifts;

	/// <summary>
	/// Reads a Graph API friend list ("data": [{id, name, picture: {data: {url}}}]) in place of
	/// the current one. Ids of players already known on the game's server are kept.
	/// </summary>
	public virtual void ParseGraphFriends(IList data)
	{
		Dictionary<string, string> known = new Dictionary<string, string>();
		foreach (FacebookFriend f in friends)
			if (f.ingame_id != string.Empty)
				known[f.id] = f.ingame_id;
		friends.Clear();
		if (data == null)
			return;
		foreach (object o in data)
		{
			Dictionary<string, object> d = o as Dictionary<string, object>;
			if (d == null || !d.ContainsKey("id"))
				continue;
			FacebookFriend f = new FacebookFriend();
			f.id = d["id"] + string.Empty;
			if (d.ContainsKey("name"))
				f.name = d["name"] + string.Empty;
			f.pic_url = GJSocial.GetPictureURL(d, f.id);
			string ingame;
			if (known.TryGetValue(f.id, out ingame))
				f.ingame_id = ingame;
			friends.Add(f);
		}
	}

	/// <summary>
	/// The server's answer to /social/friends: each Facebook id of a friend who plays, mapped to the
	/// id of that friend's player on the server. Friends the server does not know keep an empty
	/// ingame_id.
	/// </summary>
	public virtual void ParseFriendResponse(Dictionary<string, object> payload)
	{
		if (payload == null)
			return;
		foreach (FacebookFriend f in friends)
		{
			object v;
			if (payload.TryGetValue(f.id, out v) && v != null)
				f.ingame_id = v + string.Empty;
		}
		ready_for_gifts = true;
		Debug.Log("FacebookFriends.ParseFriendResponse, " + payload.Count + " of " + friends.Count + " friends play");
	}

	/// <summary>
	/// The Facebook ids, as the server's /social/friends request takes them.
	/// </summary>
	public virtual List<string> ToList()
	{
		List<string> res = new List<string>();
		foreach (FacebookFriend f in friends)
			res.Add(f.id);
		return res;
	}

	public virtual void AddFriendFromIncome(FacebookFriend f)
	{
		friends.Add(f);
	}

	public virtual FacebookFriend FindFriendFromListByIngameID(string id)
	{
		foreach (FacebookFriend f in friends)
			if (f.ingame_id == id)
				return f;
		return null;
	}

	/// <summary>
	/// The friend whose gift came with the server income of this id.
	/// </summary>
	public virtual FacebookFriend FindFriendFromListByIncomeID(string id)
	{
		foreach (FacebookFriend f in friends)
			if (f.linked_income != null && f.linked_income.id == id)
				return f;
		return null;
	}
}
