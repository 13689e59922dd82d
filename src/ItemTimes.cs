/*
 * Tracks items that expire. Each entry pairs an item id with the timestamp it was added, in
 * parallel lists kept at the same index, so one id can have several entries. The static Update
 * takes the expired entries from ResToRemove, which drops them from the lists. It then runs each
 * item's timer script and subtracts the items from the player's resources.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;
using Boo.Lang.Runtime;
using NorteNia.Utilities;

[Serializable]
public class ItemTimes
{
	List<int> items_id;
	List<int> items_time;
	
	#region Constructors
	public ItemTimes ()
	{
		items_id = new List<int> ();
		items_time = new List<int> ();
	}
	#endregion
	 
	#region Access
	public virtual bool NeedSave ()
	{
		return (items_id.Count > 0);
	}
	
	public virtual Dictionary<string, object> ToEncode ()
	{
		Dictionary<string, object> result = new Dictionary<string, object> ();
		result.Add ("id", items_id);
		result.Add ("t", items_time);
		return result;
	}
	
	public virtual void ToDecode (Dictionary<string, object> table)
	{
		if (table != null) {
			ArrayList ids = table.GetArray ("id");
			ArrayList times = table.GetArray ("t");
            
            // The length comes from the ids, so the times list must be at least as long; entries
            // are appended to those already held.
            int length = ids.Count;
            for(int i = 0;i < length; i++)
            {
			    items_id.Add(Convert.ToInt32(ids[i]));
			    items_time.Add(Convert.ToInt32(times[i]));
            }
		}
	}
	
	public virtual string ToGJCode ()
	{
		string result = string.Empty;
		for (int i = 0; i < items_id.Count; i++) {
			if (result.Length != 0)
				result += "&";
			
			int item_id = items_id [i];
			int item_time = items_time [i];
			
			// The text form is id%time joined by &, e.g. "5%1000&7%1200".
			result += item_id + "%" + item_time;
		}
		
		return result;
	}
	
	public virtual void FromGJCode (string input)
	{
		// Unlike ToDecode, this clears the lists first; empty items between separators are
		// skipped.
		items_time.Clear ();
		items_id.Clear ();
		
		string[] arr = input.Split ('&');
		foreach (string item in arr) {
			if (item.Length == 0)
				continue;
			
			string[] item_arr = item.Split ('%');
			
			Debug.LogWarning (item);
			items_id.Add (int.Parse (item_arr [0]));
			items_time.Add (int.Parse (item_arr [1]));
		}
	}
	#endregion
	
	public virtual int GetItemTimeLeft (int id, int n)
	{
		int min_time_left = 0;
		for (int i = 0; i < items_id.Count; i++) {
			GameItem item = MainGame.game_data.GetItem (items_id [i]);
			// With life_time 600, added at 1000 and now 1450, this gives 150 seconds left. The
			// result is the smallest over the entries, or 0 when there are none.
			int time_left = item.life_time - (GJCommon.current_timestamp - items_time [i]);
			
			if (i == 0 || min_time_left > time_left)
				min_time_left = time_left;
		}
		
		return min_time_left;
	}
	
	public virtual void AddNewItemTime (int id)
	{
		items_id.Add (id);
		items_time.Add (GJCommon.current_timestamp);
	}
	
	public virtual void RemoveItemTime (int id)
	{
		int min_time = int.MaxValue;
		int index = -1;
		
		int cur_index = 0;
		for (int i = 0; i < items_id.Count; i++) {
			// The strict < picks the oldest entry for id, and the first one when timestamps tie.
			if (items_id [i] == id && items_time [i] < min_time) {
				index = cur_index;
				min_time = items_time [i];
			}
			cur_index++;
		}
		
		if (index == -1) {
			Debug.LogError ("Couldn't find item time for item id = " + id);
			return;
		}
		
		items_time.RemoveAt (index);
		items_id.RemoveAt (index);
	}
	
	public static void Update ()
	{
		if (MainGame.player == null || MainGame.player.items_time == null)
			return;

		GameRes resToRemove = MainGame.player.items_time.ResToRemove ();
		List<int> usedGround = new List<int>{};
		
		if (resToRemove != null && resToRemove.items.Count > 0) {
			int _it = -1;
			foreach (ItemsCount i_c in CollectionViews.GetArray (resToRemove.items)) {
				_it++;
				if (i_c.count <= 0)
					continue;
				if (usedGround.Contains (i_c.item.id)) {
					resToRemove.items [_it].count = 0;
					continue;
				}
				
				if (i_c.item.script_timer_id != -1) {
					int sc = 1;
					// With pack_use 3: holding fewer than 3 runs no script, removing 2 is raised
					// to 3 for one run, and removing 7 runs it 7 / 3 = 2 times. The id then goes
					// into usedGround, so later entries for it remove nothing.
					if (i_c.item.pack_use > 1) {
						if (MainGame.player.resources.GetItemsCount (i_c.item.id) < i_c.item.pack_use)
							sc = 0;
						else if (resToRemove.items [_it].count < i_c.item.pack_use)
							resToRemove.items [_it].count = i_c.item.pack_use;
						else
							sc = Mathf.FloorToInt (resToRemove.items [_it].count / i_c.item.pack_use);
						usedGround.Add (i_c.item.id);
					}
					
					for (int it_c = 0; it_c < sc; it_c++) {
						GameScriptEngine.ExecuteScriptByID (i_c.item.script_timer_id).check_item_use_after_end = i_c.item.id;
					}
				}
			}
			
			MainGame.player.resources.Substract (resToRemove);
			
			// need to update inventory?
			if (InventoryDialog.visible)
				InventoryDialog.Redraw ();
		}
	}
	
	public virtual GameRes ResToRemove ()
	{
		GameRes result = null;
		
		int i = 0;
		while (i < items_id.Count) {
			// An entry is expired when life_time minus the seconds since it was added is 0 or
			// less. It is dropped whether or not the unit stays in result, which stays null when
			// nothing expired.
			if (MainGame.game_data.GetItem (items_id [i]).life_time - (GJCommon.current_timestamp - items_time [i]) <= 0) {
				if (result == null)
					result = new GameRes ();
				
				
				result.AddItem (items_id [i], 1);
				// The unit is taken back out when the player doesn't hold enough, so items the
				// player lacks aren't asked for.
				if (!MainGame.player.IsEnoughRes (result))
					result.Substract (new GameRes (items_id [i], 1));
				
				items_time.RemoveAt (i);
				items_id.RemoveAt (i);
			} else
				i++;
		}
		
		return result;
	}
}
