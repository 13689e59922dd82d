using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The orders whose goods the player has been given but which the store has not consumed yet,
/// kept in PlayerPrefs "saved_purchases" (order ids joined by '|'). When the store lists an owned
/// purchase again (after a restart, say), an order found here is only consumed, not given twice.
/// </summary>
[Serializable]
public class SavedPurchase
{
	[NonSerialized]
	public static string PREFS_KEY = "saved_purchases";

	public List<string> order_ids = new List<string>();

	public virtual void Load()
	{
		order_ids.Clear();
		foreach (string s in PlayerPrefs.GetString(PREFS_KEY, string.Empty).Split('|'))
			if (s.Length > 0)
				order_ids.Add(s);
		if (order_ids.Count > 0)
			Debug.Log("SavedPurchase: " + order_ids.Count + " orders given and not consumed");
	}

	public virtual void Save()
	{
		PlayerPrefs.SetString(PREFS_KEY, string.Join("|", order_ids.ToArray()));
		PlayerPrefs.Save();
	}

	public virtual bool Contains(string order_id)
	{
		return order_ids.Contains(order_id);
	}

	public virtual void Add(string order_id)
	{
		if (order_ids.Contains(order_id))
			return;
		order_ids.Add(order_id);
		Save();
	}

	public virtual void Remove(string order_id)
	{
		if (order_ids.Remove(order_id))
			Save();
	}
}
