using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What an action gives: res always, each of items by its own chance, and one entry out of each
/// sub_drops group picked by weight (chance).
/// </summary>
[Serializable]
public class UniversalDrop
{
	public GameRes res;
	public List<UniversalDropItem> items = new List<UniversalDropItem>();
	public List<SubUniversalDrop> sub_drops = new List<SubUniversalDrop>();

	public UniversalDrop()
	{
	}

	/// <summary>
	/// Rolls the chance-based part once: a new bundle of the items that came out (res is not in
	/// it).
	/// </summary>
	public virtual GameRes DropCollItem()
	{
		GameRes r = new GameRes();
		foreach (UniversalDropItem it in CollectionViews.GetArray(items))
		{
			if (UnityEngine.Random.Range(0f, 100f) < it.chance)
				r.AddItem(it.item_id, it.count);
		}
		foreach (SubUniversalDrop sub in CollectionViews.GetArray(sub_drops))
		{
			if (sub == null || sub.item == null || sub.item.Count == 0)
				continue;
			float total = 0;
			foreach (UniversalDropItem it in sub.item)
				total += it.chance;
			float roll = UnityEngine.Random.Range(0f, total);
			foreach (UniversalDropItem it in sub.item)
			{
				if (roll < it.chance)
				{
					r.AddItem(it.item_id, it.count);
					break;
				}
				roll -= it.chance;
			}
		}
		return r;
	}

	/// <summary>
	/// res plus a rolled DropCollItem in one bundle.
	/// </summary>
	public virtual GameRes GetDrop()
	{
		GameRes r = new GameRes();
		r.Add(res);
		r.Add(DropCollItem());
		return r;
	}

	/// <summary>
	/// Drops res and a rolled extra over a building, to be collected by tapping.
	/// </summary>
	public virtual void ProcessDrop(CityObject co)
	{
		Vector2 p = co.GetDropPoint();
		DropObject.AddDrop(GetDrop(), p.x, p.y);
	}

	public virtual void ProcessDrop()
	{
		GetDrop().ProcessDrop();
	}

	/// <summary>
	/// True when the item can come out of this drop.
	/// </summary>
	public virtual bool GivesItem(int item_id)
	{
		if (res != null && res.GetItemsCount(item_id) > 0)
			return true;
		foreach (UniversalDropItem it in items)
			if (it.item_id == item_id) return true;
		foreach (SubUniversalDrop sub in sub_drops)
			if (sub != null && sub.item != null)
				foreach (UniversalDropItem it in sub.item)
					if (it.item_id == item_id) return true;
		return false;
	}
}
