/*
 * Game rules run once per frame: each is built from an array of object type ids wrapped in one
 * GJGameObjectTypeGroup, and its Update walks groups[0].objects to act on that group. Most rules
 * react to clicked objects, shown through is_clicked, and call UnClick so the same click is not
 * handled again on the next frame. Several rules check MainGame's global state first, so removal,
 * inventory moves, hints and collection only happen in the matching state. The character rules
 * instead pass elapsed seconds to each object's OnUpdate. SavedPreset keeps started preset ids and
 * their start times in two static parallel lists and converts them to a dictionary or a "|" and
 * "~" delimited string.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityScript;


[System.Serializable]
public class R_CORemove : GJGameRule 
{

	/// <summary>
	/// Shared by every R_CORemove instance; it is cleared at the start of each deleting-state
	/// Update and filled only with roads, which are removed from the map after the scan loop ends.
	/// </summary>
	[System.NonSerialized]
	static private List<CityObject> to_remove = new List<CityObject>();


	public R_CORemove (int[] ge_types) {
		GJGameObjectTypeGroup group = new GJGameObjectTypeGroup(ge_types);		
		groups.Add(group);
	}

	public override void Update()
	{
		if(!MainGame.IfGlobalStateIs(MainGame.GSTATE_OBJ_DELETING))
			return;

		if(to_remove.Count != 0) to_remove.Clear();

		foreach(GJGameObject obj in CollectionViews.GetArray(groups[0].objects))
		{
			CityObject cur_obj = (obj as CityObject);
			// While MainGame.building_object is set, every object is unclicked before the check,
			// so no click reaches TryToRemove until that object is cleared.
			if(MainGame.building_object != null) cur_obj.UnClick();
			if(cur_obj.IsObjectAvailable() && cur_obj.is_clicked)
				TryToRemove(cur_obj);
		}

		if(to_remove.Count != 0)
		{
			foreach(CityObject cur_obj in CollectionViews.GetArray(to_remove))
				MainGame.player.GetCurrentMap().RemoveObject(cur_obj);
		}		
		
	}

	/// <summary>
	/// Non-road objects are never removed here: a charmed object, one not sold in the shop, or an
	/// undeletable dummy (&amp;&amp; binds tighter than ||) gets a refusal window, a pophouse gets
	/// its own refusal, and anything else becomes the building object and opens the delete dialog.
	/// Roads are only queued.
	/// </summary>
	override public void TryToRemove(CityObject cur_co)
	{
		Debug.Log("TryToRemove " + cur_co.data.all_id);

		//если это не дорога то вывести окно
		if(cur_co.data.all_type != CityObject.T_ROAD)
		{
			if(cur_co.is_charmed)
				new SimpleWindow(GJL.L("HDR_CANT_REMOVE_CHARMED"), GJL.L("TXT_CANT_REMOVE_CHARMED"), "", null);
			else if (!cur_co.data.all_in_shop || cur_co.co_type == CityObject.T_DUMMY && !cur_co.data.dummy_can_delete)
				new SimpleWindow(GJL.L("HDR_CANT_REMOVE_THIS"), GJL.L("TXT_CANT_REMOVE_THIS"), "", null);
			else
			{
				if(cur_co.co_type == CityObject.T_POPHOUSE)
					new SimpleWindow(GJL.L("HDR_CANT_REMOVE_THIS"), GJL.L("TXT_CANT_REMOVE_POPHOUSE"), "", null);
				else
				{
					MainGame.SetBuildingObject(cur_co);
					GameGUI.ShowDeleteCODialog(cur_co);
				}
			}
			// Without this, the object would stay clicked and the window or dialog would reopen on
			// the next frame.
			cur_co.UnClick();
		}
		else
			to_remove.Add(cur_co);
	}



}
//=============================================================================================
//	This game rule concerns about removing decorations
//=============================================================================================
[System.Serializable]
public class R_CORemoveJunk : GJGameRule 
{
	public R_CORemoveJunk(int[] ge_types) 
	{
		GJGameObjectTypeGroup group = new GJGameObjectTypeGroup(ge_types);		
		groups.Add(group);
		// Used by Update to check only a share of the junk each frame.
		split_parts = 3;
	}

	public override void Update()
	{
		List<GJGameObject> objects = groups[0].objects;	
		// Only about a third of the junk (split_parts = 3) is checked per frame, and cur_counter
		// carries over between frames. With 10 objects, integer division gives 3 per frame, and
		// the counter wraps to 0 once it passes the end. With fewer than 3 objects, 1 is checked
		// per frame.
		int count_to_check = cur_counter + Math.Max(1, objects.Count / split_parts); 
		while(cur_counter < count_to_check)
		{
			// Reaching the end resets the counter and ends this frame's batch early, so the next
			// frame starts from index 0.
			if(cur_counter >= objects.Count)
			{
				cur_counter = 0;
				break;
			}
			int now = GJCommon.current_timestamp;			
			// The counter moves past the object before any check, so every continue below goes on
			// to the next object.
			COJunk cur_obj = objects[cur_counter++] as COJunk;
			// Timed junk is removed once its time passes, whether or not it was clicked; a
			// dissappear_time of 0 or less means it never expires.
			if(cur_obj.dissappear_time > 0 && now > cur_obj.dissappear_time )
			{			
				cur_obj.UnClick();				
				MainGame.player.GetCurrentMap().RemoveObject(cur_obj);
				continue;
			}			
			if(cur_obj.ignore_rules || !cur_obj.is_clicked)
				continue;
			if(!cur_obj.IsObjectAvailable())
			{
				cur_obj.UnClick();
				continue;
			}
			
			StartRemoving(cur_obj);
		}
		
	}

	void StartRemoving(COJunk cur_co)
	{
		Debug.Log("Start rem : " + cur_co.id + ", step = " + cur_co.build_step + " is_clicked = " + cur_co.is_clicked);
		//сворачиваем окно снимания рубашки
		if( !MainGame.IfGlobalStateIs(MainGame.GSTATE_MAIN) && cur_co.is_clicked)
			cur_co.UnClick();
		
		Debug.Log("removing_is_in_progress : " +cur_co.removing_is_in_progress );
		if(cur_co.is_clicked)
		{

			// The click is consumed first, so repeated frames cannot start the same removal twice.
			cur_co.UnClick();

			//если снятие уже идет то выйти
			if(cur_co.removing_is_in_progress) return;

			//запускаем сценарий событий для данного объекта
			GameScriptEngine.TendStart(cur_co.id);

			//если снятие платное то вывести окно снятия
			if(cur_co.dissappear_time > 0)
				new RemoveJunkWindow(cur_co, cur_co.GetCurBuildPhase().price);
			else
				cur_co.removing_is_in_progress = true;
					
		}
	}


}
//=============================================================================================
//	This game rule concerns about renting and collecting rent by charactes
//=============================================================================================
[System.Serializable]
public class R_CORent : GJGameRule 
{

	public R_CORent(int[] ge_types) 
	{
		GJGameObjectTypeGroup group = new GJGameObjectTypeGroup(ge_types);		
		groups.Add(group);
	}

	public override void Update()
	{

		// Read once so every house in this frame is compared against the same time.
		int now = GJCommon.current_timestamp;
		for(int i=0; i<groups[0].objects.Count; i++)
		{
			GJGameObject cur_obj = groups[0].objects[i];
			if(cur_obj.ignore_rules)
				continue;


			COHouse cur_house = cur_obj as COHouse;
			if(cur_house.is_charmed || cur_house.temporary_disabled)
				continue;

			// Checking first lets a house whose rent became ready on this frame be collected by a
			// click on the same frame.
			CheckRent(cur_house, now);
			TryCollectRent(cur_house, now);
		}

	}
	
	void CheckRent(COHouse cur_house, int now)
	{
		if(!cur_house.is_build_ready)
			return;
		
		// -1 marks a house whose rent timer has not started; it starts on the first frame the
		// house is built.
		if(cur_house.rent_start_time == -1)
			cur_house.rent_start_time = GJCommon.GetNowTimestamp();
				
		// The comparison is strict: with rent_start_time 1000 and house_rent_time 600, rent
		// becomes ready when now is 1601, not 1600.
		if(!cur_house.rent_ready && now - cur_house.rent_start_time >  cur_house.GetCurBuildPhase().house_rent_time) 
		{
			cur_house.rent_ready = true;
			MainGame.player.SetDirty();
			CityObjectHint.OnRemoved(cur_house);
			
		}
		//апгрейд превратил однорабочего в многорабочего
		else if(cur_house.rent_ready && cur_house.no_orb)
			cur_house.rent_ready = true;
	}
	
	void TryCollectRent(COHouse cur_house, int now)
	{
		//если появилось окно задач то скрыть окно дома
		if(!MainGame.IfGlobalStateIs(MainGame.GSTATE_MAIN) && MainGame.building_object != null)
			cur_house.UnClick();		
		
		
		//если рента готова то собираем
		if(cur_house.is_build_ready && cur_house.is_clicked && cur_house.is_object_available)
		{
			// A click on a house with ready rent collects it; otherwise a hint is shown.
			if(cur_house.rent_ready)
				cur_house.CollectRent();
			else
				new CityObjectHint(cur_house);
		}
			
		// Clicks on built houses are always consumed here; a click on a house that is not built is
		// left set.
		if(cur_house.is_build_ready)
			cur_house.UnClick();
	}

}
//=============================================================================================
//	This game rule concerns about showing hints for the decorations 
//=============================================================================================
[System.Serializable]
public class R_COShowHint : GJGameRule 
{

	public R_COShowHint(int[] ge_types) 
	{
		GJGameObjectTypeGroup group = new GJGameObjectTypeGroup(ge_types);		
		groups.Add(group);
	}

	public override void Update()
	{
			
		for(int i=0; i<groups[0].objects.Count; i++)
		{
			GJGameObject cur_obj = groups[0].objects[i];
			if(cur_obj.ignore_rules)
				continue;
			
			CityObject cur_co = cur_obj as CityObject;
			if(!cur_co.is_object_available)
				continue;
			
			if(!cur_obj.is_clicked)
				continue;

			// Outside the main state the click is dropped and no hint is shown.
			if(!MainGame.IfGlobalStateIs(MainGame.GSTATE_MAIN))
				cur_obj.UnClick();
			else
			{
				cur_obj.UnClick();
				// Objects with an empty custom hint give no window, but their click is still
				// consumed.
				if(cur_co.data.all_custom_hint == string.Empty)
					continue;
				new SimpleWindow(GJL.L(cur_co.data.all_name), GJL.L(cur_co.data.all_custom_hint), "", null);
			}
		}
	}
	
	

}
//=============================================================================================
//	This game rule concerns about removing moving product to inventory 
//=============================================================================================
[System.Serializable]
public class R_COToInventory : GJGameRule 
{
	/// <summary>
	/// One slot only: if several objects are accepted in the same frame, the last one wins and only
	/// it is moved.
	/// </summary>
	[System.NonSerialized]
	static CityObject to_remove = null;
	
	public R_COToInventory(int[] ge_types) 
	{
		GJGameObjectTypeGroup group = new GJGameObjectTypeGroup(ge_types);		
		groups.Add(group);
	}

	public override void Update()
	{
		if(!MainGame.IfGlobalStateIs(MainGame.GSTATE_OBJ_TO_INVENTORY))
			return;

		to_remove = null;

		for(int i=0; i<groups[0].objects.Count; i++)
		{
			GJGameObject cur_obj = groups[0].objects[i];
			CityObject cur_co = cur_obj as CityObject;
			// While a building object is set, clicks are discarded so nothing is moved.
			if(MainGame.building_object != null) cur_co.UnClick();
			if(cur_co.is_object_available && cur_co.is_clicked)
				TryToRemove(cur_co);
		}

		if(to_remove != null)
		{
			DoRemove(to_remove);
		}
		
	}

	void DoRemove(CityObject cur_co)
	{
		// The item id combines step and object id as ID_CITY_OBJECT * (build_step + 1) + id; with
		// build_step 2 and id 5 it is 3 * ID_CITY_OBJECT + 5.
		MainGame.player.AddRes(new GameRes(GameItem.ID_CITY_OBJECT * cur_co.build_step + GameItem.ID_CITY_OBJECT + cur_co.id, 1));
		int t = cur_co.co_type;
		if(	   t == CityObject.T_DECOR		)
		{			
			
			// A decoration's links are taken out of all four object maps with -1 before the object
			// leaves the map.
			MainGame.player.GetCurrentMap().AddOrRemoveObjLinkedToDecor(cur_co as CODecoration, MainGame.player.GetCurrentMap().map_house,-1);			
			MainGame.player.GetCurrentMap().AddOrRemoveObjLinkedToDecor(cur_co as CODecoration, MainGame.player.GetCurrentMap().map_farm,-1);			
			MainGame.player.GetCurrentMap().AddOrRemoveObjLinkedToDecor(cur_co as CODecoration, MainGame.player.GetCurrentMap().map_product,-1);			
			MainGame.player.GetCurrentMap().AddOrRemoveObjLinkedToDecor(cur_co as CODecoration, MainGame.player.GetCurrentMap().map_pophouse,-1);	
			
		}
		
		MainGame.player.GetCurrentMap().RemoveObject(cur_co);
	}

	/// <summary>
	/// Products are checked in order: progressing, then building, then upgrading, and the first
	/// match gives the refusal window. Other storable types are accepted directly.
	/// </summary>
	override public void TryToRemove(CityObject cur_co)
	{
		
		if(cur_co.data.all_can_put_in_inv)
		{
			if(cur_co.data.all_type == CityObject.T_PRODUCT)
			{
				COProduct _co = cur_co as COProduct;
				if(_co.progressing)
					new SimpleWindow(GJL.L("HDR_CANT_MOVE_TO_INV"), GJL.L("TXT_CANT_MOVE_TO_INV_PROGRESSING"), "", null);
				else if(_co.build_is_in_progress)
					new SimpleWindow(GJL.L("HDR_CANT_MOVE_TO_INV"), GJL.L("TXT_CANT_MOVE_TO_INV_BUILDING"), "", null);
				else if(_co.upgrading)
					new SimpleWindow(GJL.L("HDR_CANT_MOVE_TO_INV"), GJL.L("TXT_CANT_MOVE_TO_INV_UPGRADING"), "", null);
				else
					to_remove = cur_co;
			}
			else
				to_remove = cur_co;
		}
		else			
			new SimpleWindow(GJL.L("HDR_CANT_MOVE_TO_INV"), GJL.L("TXT_CANT_MOVE_TO_INV"), "", null);

		// Consumed whether the move was accepted or refused.
		cur_co.UnClick();
	}


}
//=============================================================================================
//	This game rule concerns about characters with building activities 
//=============================================================================================
[System.Serializable]
public class R_CharBuilder : GJGameRule 
{

	/// <summary>
	/// Time in seconds at the previous Update; 0 means no update has run yet.
	/// </summary>
	float last_time;
	
	public R_CharBuilder(int[] ge_types) 
	{
		GJGameObjectTypeGroup group = new GJGameObjectTypeGroup(ge_types);		
		groups.Add(group);
		last_time = 0;
	}

	override
	public void Update()
	{
		
		float cur_time = GJCommon.ticks_in_seconds;
		// On the first frame the elapsed time is 0. With last_time 10.0 and cur_time 10.25, each
		// character gets 0.25.
		if(last_time == 0)		last_time = cur_time;
		float diff_time = cur_time - last_time;

		for(int i=0; i<groups[0].objects.Count; i++)
		{
			GJGameObject cur_obj = groups[0].objects[i];
			if(cur_obj.ignore_rules)
				continue;
			
			CharBuilder cur_char = cur_obj as CharBuilder;

			cur_char.OnUpdate(diff_time);
		}
		
		last_time = cur_time;
	}

}
//=============================================================================================
//	This game rule concerns about wandering characters 
//=============================================================================================
[System.Serializable]
public class R_CharWonderer : GJGameRule 
{
	float last_time;
	
	public R_CharWonderer(int[] ge_types) 
	{
		GJGameObjectTypeGroup group = new GJGameObjectTypeGroup(ge_types);		
		groups.Add(group);
		last_time = 0;
	}

	override
	public void Update()
	{
		
		float cur_time = GJCommon.ticks_in_seconds;
		if(last_time == 0)		last_time = cur_time;
		float diff_time = cur_time - last_time;

		// The loop goes backwards and rechecks the bound each step, so if the list shrinks during
		// the loop the index stays in range.
		for(int i=groups[0].objects.Count-1; i>=0; i--)
		{

			if(i >= groups[0].objects.Count)
				break;

			GJGameObject cur_obj = groups[0].objects[i];
			if(cur_obj.ignore_rules)
				continue;
			
			CharWonderer cur_char = cur_obj as CharWonderer;

			cur_char.OnUpdate(diff_time);
		}
		
		last_time = cur_time;
	}

}

//=============================================================================================
//	This game rule concerns about collecting drop objects by clicking on them
//=============================================================================================
[System.Serializable]
public class R_DOCollect : GJGameRule 
{

	public R_DOCollect(int[] ge_types) 
	{
		GJGameObjectTypeGroup group = new GJGameObjectTypeGroup(ge_types);		
		groups.Add(group);
	}

	public override void Update()
	{
			
		for(int i=0; i<groups[0].objects.Count; i++)
		{
			// A direct cast, so an object of another type throws instead of giving null.
			DropObject cur_co = (DropObject)groups[0].objects[i];
			
			// Outside the main state clicks are dropped first, so Collect only runs in the main
			// state.
			if(!MainGame.IfGlobalStateIs(MainGame.GSTATE_MAIN))
				cur_co.UnClick();
			
			if(cur_co.is_clicked)
			{
				cur_co.Collect();
				cur_co.UnClick();
			}
				


		}
	}
	
	

}

[System.Serializable]
public class SavedPreset
{

	/// <summary>
	/// The two lists are parallel: the start time at index i belongs to the preset id at index i.
	/// </summary>
	[System.NonSerialized]
	static public List<int> presets_id = new List<int>();
	[System.NonSerialized]
	static public List<int> preset_start_time = new List<int>();
	
	
	/// <summary>
	/// Dictionary.Add throws if the same preset id appears twice in presets_id.
	/// </summary>
	static public Dictionary<int, int> ToEncode()
	{
		Dictionary<int, int> table = new Dictionary<int, int>();			
		for(int i=0; i<presets_id.Count; i++)
		{
			table.Add(presets_id[i], preset_start_time[i]);
		}
	
		return table;
	}
	
	/// <summary>
	/// Keys are id strings read with int.Parse; a null table leaves both lists empty.
	/// </summary>
	static public void ToDecode(Dictionary<string, int> table)
	{
		preset_start_time.Clear();
		presets_id.Clear();
		if(table != null)
		{
			foreach (string k in table.Keys)
			{		
				presets_id.Add(int.Parse(k));
				preset_start_time.Add(table[k]);
			}
		}
	}	
	
	/// <summary>
	/// Ids [3, 7] with times [100, 200] give "3|7~100|200"; empty lists give "~".
	/// </summary>
	static public string ListToGJCode()
	{
		string result = string.Empty;
		
		foreach(int id in CollectionViews.GetArray<int>(presets_id))
		{
			if(result.Length > 0) result += "|";
			result += id;
		}
		
	
		string result2 = string.Empty;
		foreach(int time in CollectionViews.GetArray<int>(preset_start_time))
		{
			if(result2.Length > 0) result2 += "|";
			result2 += time;
		}
		
		result += "~"+result2;
		return result;
	}
	
	static public void FromGJCodeToList(string s)
	{
		Debug.LogWarning("===============  " + s);
		// An empty string returns early and leaves the current lists unchanged.
		if(s == string.Empty) return;
		// The input needs the "~" separator as written by ListToGJCode, since the part after it is
		// read as result1[1].
		string[] result1 = s.Split("~"[0]);
		
		string[] splited = result1[0].Split("|"[0]);
		string[] splited2 = result1[1].Split("|"[0]);
		
		
		preset_start_time.Clear();
		presets_id.Clear();		
		
		for (int i = 0; i < splited.Length; ++i)
		{
			// The "~" case splits into empty strings; they are skipped, which leaves both lists
			// empty.
			if(splited[i] == string.Empty)
				continue;
			presets_id.Add(int.Parse(splited[i]));	
			preset_start_time.Add(int.Parse(splited2[i]));
		}
	}

	static public bool IsPresetStarted(int id) {   return presets_id.Contains(id); }
	
	static public int GetTimeForPreset(int id)
	{	
		int indx = presets_id.IndexOf(id);
		// A preset that was never started reports 0.
		return indx != -1 ? preset_start_time[indx] : 0;
	}
	
	/// <summary>
	/// No duplicate check: starting the same id twice adds a second entry, and lookups use the
	/// first one.
	/// </summary>
	static public void StartPreset(int id)
	{
		presets_id.Add(id);
		preset_start_time.Add(GJCommon.current_timestamp);
	}

}
