/*
 * Counts items in two parallel lists, items and counts, kept at the same index. FindItem finds an
 * item's index by linear search, and AddItem adds to that count or appends a new pair.
 */
using UnityEngine;
using System.Collections.Generic;
using NorteNia.Utilities;

[System.Serializable]
public class Inventory
{
	[SerializeField]
	private List<int> items;
	[SerializeField]
	private List<int> counts;
	
	#region Constructors
	public Inventory ()
	{
		items = new List<int> ();
		counts = new List<int> ();
	}
	#endregion
	
	#region Access to counts
	public virtual int GetItemCount (int item_id)
	{
		int index = FindItem (item_id);
		// An item never added reads 0.
		return index != -1 ? counts[index] : 0;
	}
	
	protected virtual int FindItem (int item_id)
	{
		int cur_index = 0;
		foreach (int item in CollectionViews.GetArray (items)) {
			if (item == item_id)
				return cur_index;
			cur_index++;
		}
		
		return -1;
	}
	#endregion
	
	#region Operations with items
	public virtual void AddItem (int item_id, int count)
	{
		int index = FindItem (item_id);
		// Each item id has only one entry, so its whole count sits at one index.
		if (index == -1) {
			items.Add (item_id);
			counts.Add (count);
		} else
			counts [index] = counts [index] + count;
	}
	
	public virtual void AddItem (int item_id)
	{
		AddItem (item_id, 1);
	}
	#endregion
}
