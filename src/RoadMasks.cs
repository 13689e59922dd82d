/*
 * Maps a five-bit mask of road neighbours (left, right, up, down and centre) to a road object id
 * and rotation. FillRoadMask registers every rotation of an iso object from the centre cross of
 * its 3x3 grid, and corners are ignored. GetRoad builds the same mask from the tiles around a road
 * and applies the matching id and rotation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RoadMask {
    public int obj_id;
		public int rot_id;
		
		public RoadMask(int id, int rot_id) {
			this.obj_id = id;
			this.rot_id = rot_id;
		}
		
		public virtual void ChangeRoad(CORoad co)
		{
			co.ChangeId(this.obj_id);
			co.SetRotation(this.rot_id);
		}
}

[Serializable]
public class RoadMaskList {
    private Dictionary<int, RoadMask> mask_list;

    public RoadMaskList() {
			mask_list = new Dictionary<int, RoadMask>();
    }
	
		[NonSerialized]
			static public int M_LEFT = 0x1;
			
		[NonSerialized]
			static public int M_RIGHT = 0x2;
			
		[NonSerialized]
			static public int M_UP = 0x4;
			
		[NonSerialized]
			static public int M_DOWN = 0x8;
			
		[NonSerialized]
			static public int M_CENTER = 0x10;
	
		public virtual void AddMask(int id, int rot_id, bool[,] mask)
		{
			RoadMask rm = new RoadMask(id, rot_id);
			
			int s_mask = 0;
			// The first index is horizontal: a centre with left and right set gives 0x1+0x2+0x10 =
			// 19.
			if (mask[0,1]) s_mask += M_LEFT;
			if (mask[1,0]) s_mask += M_UP;
			if (mask[1,1]) s_mask += M_CENTER;
			if (mask[1,2]) s_mask += M_DOWN;
			if (mask[2,1]) s_mask += M_RIGHT;
			
			try {
				// An empty mask is not stored. A duplicate key throws, so the first object
				// registered for a mask keeps it.
				if (s_mask != 0) mask_list.Add(s_mask, rm);
			} catch (Exception) {
				Debug.Log("Two objects with the same road mask=" + s_mask + ", IDs: " + id + " and " + mask_list[s_mask].obj_id);
			}
		}
	
    public virtual void FillRoadMask(GJIsoObject o)
		{
			int cur_rot = 0;
			// The rotation id is the position of the rotation within o.rotations.
			foreach (GJIsoObjectRotation rot in CollectionViews.GetArray(o.rotations))
			{
				AddMask(o.id, cur_rot, rot.data_grid);
				
				cur_rot++;
			}
		}
		
		public virtual void GetRoad(CORoad co, GJIsoRoadMap map)
		{
			int posx = (int)co.x ;
			int posy = (int)co.y ;
			
			int mask_to_find = 0;
			// A y of minus one counts as up, matching mask[1,0] in AddMask.
			if (map.IsRoad( posx,  posy-1)) mask_to_find += M_UP;
			if (map.IsRoad( posx,  posy)) mask_to_find += M_CENTER;
			if (map.IsRoad( posx,  posy+1)) mask_to_find += M_DOWN;
			if (map.IsRoad( posx-1,  posy)) mask_to_find += M_LEFT;
			if (map.IsRoad( posx+1,  posy)) mask_to_find += M_RIGHT;
			
			try {
                // If the mask is unknown the lookup throws, and the road is left unchanged apart
                // from the log lines.
                RoadMask rm_to_change = mask_list[mask_to_find];
                rm_to_change.ChangeRoad(co);
			} catch (Exception e) {
				Debug.LogWarning(e);
				Debug.Log("GetRoad couldn't find mask " + mask_to_find + " in mask list!");
			}
		}
}
