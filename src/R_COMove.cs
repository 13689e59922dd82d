/*
 * Acts only in the map-editing state. A click on an available, movable city object starts a move,
 * and MainGame stores the object's old position and rotation first.
 */
using System;
using UnityEngine;

[Serializable]
public class R_COMove : GJGameRule
{
	public R_COMove(int[] ge_types) {
		GJGameObjectTypeGroup got = new GJGameObjectTypeGroup(ge_types);
		
		groups.Add(got);
	}
	
	public override void Update() {
        if (!MainGame.IfGlobalStateIs(MainGame.GSTATE_MAP_EDITING)) return;
			
		for( int i = 0;i < groups[0].objects.Count;i++ ) {
			GJGameObject objg = groups[0].objects[i] ;
			CityObject cur_co = (objg as CityObject) ;
			
			// While another object is being placed, every click in the group is cleared, so
			// TryToMove sees no click.
			if (MainGame.building_object != null) cur_co.UnClick();
			
			if (!cur_co.IsObjectAvailable()) continue;
			
			TryToMove(cur_co);
		}
	}
	
	/// <summary>
	/// A charmed object shows a can't-move window instead. Any clicked object has its click
	/// cleared, whether or not a move started.
	/// </summary>
	public override void TryToMove(CityObject cur_co) {
		if (cur_co.is_clicked) {
            if (cur_co.IsObjectAvailable() && cur_co.data.all_movable)
                    if (cur_co.is_charmed) new SimpleWindow(GJL.L("HDR_CANT_MOVE_CHARMED"), GJL.L("TXT_CANT_MOVE_CHARMED"), String.Empty, null);
                    else {
                            MainGame.SetBuildingObject( cur_co );
                            MainGame.old_building_position = new Vector3( cur_co.x, cur_co.y, cur_co.GetZ() );
                            MainGame.old_building_position_rot = cur_co.rotation;
                            MainGame.me.StartMoving();
                    }

            cur_co.UnClick();
		}
	}
}
