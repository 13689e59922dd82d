/*
 * Each frame asks every pop-house in its one type group to check its period, unless the object
 * ignores rules or is temporarily disabled.
 */
using System;
using UnityEngine;

[Serializable]
public class R_COMiniEvent : GJGameRule
{
	public R_COMiniEvent(int[] ge_types)
	{
		GJGameObjectTypeGroup got = new GJGameObjectTypeGroup(ge_types);
		groups.Add(got);
	}
	
	public override void Update()
	{
		for( int i = 0;i < this.groups[0].objects.Count;i++ ) 
		{
			GJGameObject objg = this.groups[0].objects[i] ;
			
			if (objg.ignore_rules) continue;
			
			COPopHouse cur_ph = (objg as COPopHouse) ;
			if (cur_ph.temporary_disabled) continue ;
			
			cur_ph.CheckPeriod() ;
		}
	}
}
