/*
 * Keeps one shared list of triggers and feeds game events to it. Quest start triggers are stored
 * once per condition (type, id, value and time), and each stored trigger lists the ids of the
 * quests waiting on it. CheckGameTrigger counts an event on every matching trigger and marks the
 * player dirty. The list saves as a type-keyed table or as '!'-joined text, and both loaders
 * append to the list without clearing it.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using System.Collections.Generic;
using NorteNia.Utilities;

[Serializable]
public class GameTriggerSystem
{
	public List<GameTrigger> ingame_trigger = new List<GameTrigger>();
	
	public virtual void  CheckGameTrigger ( int type  ){
	// Passing -1 reaches only triggers whose own id is -1, since a trigger with a set id needs
	// that exact id.
	CheckGameTrigger ( type , -1 ) ; }
	
	public virtual void  CheckGameTrigger ( int type , int id  ){
	// Iterates over CollectionViews.GetArray rather than the list itself, so a trigger's CheckState can
	// change ingame_trigger without breaking the loop.
	foreach(GameTrigger gt in CollectionViews.GetArray ( ingame_trigger ))
	{
		if(gt.IsEqualTo ( type,id ))
		{
			gt.CheckState (  ) ;
			MainGame.player.SetDirty (  ) ;
		}
	}}
	
	public virtual GameTrigger GetTrigger ( GameTrigger gt  ){
	foreach(GameTrigger i in CollectionViews.GetArray ( ingame_trigger ))
	{
		if(i.IsEqualTo ( gt ))
		{
			return i;
		}
	}
	return null;}
	
	public virtual void  ClearAllTriggersLink (   ){
	foreach(GameTrigger gt in CollectionViews.GetArray ( ingame_trigger ))
	{
		gt.linked_quest.Clear (  ) ;
	}}
	
	/// <summary>
	/// Stores a clone rather than g_t, so callers must use the returned trigger; a new clone starts
	/// with no linked quests.
	/// </summary>
	public virtual GameTrigger TryToAddTrigerIfItAlreadyExistThenJustLink ( GameTrigger g_t  ){
	GameTrigger gt = GetTrigger ( g_t ) ;
	if(RuntimeServices.EqualityOperator ( gt, null ))
	{
		gt = g_t.Clone (  ) ;
		ingame_trigger.Add ( gt ) ;
	}
	return gt;}
	
	public virtual void  TryToAddTrigerIfItAlreadyExistThenJustLink ( QuestDescription q_d  ){
	int  i = 0;
	for(i = 0;i < q_d.start_triggers.Count; i++)
	{
		GameTrigger gt = GetTrigger ( q_d.start_triggers [ i ] ) ;
		if(RuntimeServices.EqualityOperator ( gt, null ))
		{
			gt = q_d.start_triggers [ i ].Clone (  ) ;
			// A quest id is listed once per trigger; the clone keeps the description's count and
			// on_time.
			gt.linked_quest.Add ( q_d.id ) ;			
			ingame_trigger.Add ( gt ) ;	
		}
		else if(!gt.linked_quest.Contains ( q_d.id ))
			gt.linked_quest.Add ( q_d.id ) ;
	}
	}
	 
	// encoding / decoding does not support int keys
	public virtual Dictionary < string , object >  ToEncode (   ){
	Dictionary < string , object > result = new Dictionary < System.String , System.Object >();
	int  i = 0;
	for(i = 0;i < ingame_trigger.Count; i++)
	{
		// Type is the key because a trigger's table leaves it out; two type-3 triggers and one
		// type-1 give {"3": [a, b], "1": [c]}.
		string s = ingame_trigger [ i ].type.ToString (  ) ;
		
		List < object > list = null;
		if(!result.ContainsKey ( s ))
			result.Add ( s , new List < object >(  )) ;
		
		list = result [ s ] as List < object >;
		list.Add ( ingame_trigger [ i ].ToEncode (  )) ;
	}
	return result;}
	
	// encoding / decoding does not support int keys
	public virtual void  ToDecode ( Dictionary < string , object > table  ){
	if(!RuntimeServices.EqualityOperator ( table, null ))
	{
		foreach(string key in table.Keys)
		{
			int type = int.Parse ( key ) ;
			foreach(Dictionary < string , object > item in table.GetArray ( key ))
			{
				ingame_trigger.Add ( new GameTrigger ( type , item ) ) ;
			}
		}
	}}
	
	public virtual void  ToGJCode ( System.Text.StringBuilder sb  ){
	int  i = 0;
	for(i = 0;i < ingame_trigger.Count; i++)
	{
		if(i != 0) sb.Append ( "!" ) ;	
		ingame_trigger [ i ].ToGJCode ( sb ) ;	
	}}
	
	public virtual bool FromGJCode ( string input  ){
	string[] arr = input.Split ( "!"[0] ) ;
	
	foreach(string item in arr)
	{
		if(item.Length > 0)
		{
			GameTrigger gt = new GameTrigger (  ) ;
			// Stops at the first bad item; triggers parsed before it stay in the list.
			if(!gt.FromGJCode ( item ))
				return (false);
			
			ingame_trigger.Add ( gt ) ;
		}
	}
	return true;}
}
