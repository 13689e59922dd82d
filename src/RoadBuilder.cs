/*
 * Groups the BuildingRoads that share one road_id and parent_map. StartNewRoad creates a road and
 * makes it current. MakeRoadTo and MakeRoadToNearest route only that current road. BuildAllRoads
 * commits every road, empties the list, marks the map's roads dirty and re-sorts the iso engine.
 * parent_map must be set before StartNewRoad, because it is handed to each new road.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

[System.Serializable]
public class RoadBuilder
{
	public int		road_id;

	public GJIsoRoadMap		parent_map;

	public BuildingRoad			cur_road;
	public List<BuildingRoad>	building_roads;
	
	public RoadBuilder(int r_id ) 
	{
		building_roads = new List<BuildingRoad>();
		road_id = r_id;
	
	}
	
	public virtual void StartNewRoad ( int x , int y)
	{
		Debug.Log("StartNewRoad");
		cur_road = new BuildingRoad( parent_map );
		cur_road.builder = this;
		building_roads.Add( cur_road );
		
		cur_road.StartRoad( x , y , road_id );
	}
	public virtual void ClearAllRoads ()
	{
		// Every road's preview pieces are killed and its cells restored before the list is
		// emptied.
		foreach (var road in building_roads.AsEnumerable())
		{
			road.ClearWay();
		}
		
		building_roads.Clear();
	}
	
	public virtual void SortAllRoad ( RoadMaskList mask ,  bool  sort_new_roads)
	{
		foreach (var road in building_roads.AsEnumerable())
		{
			road.SortRoad( mask ,  sort_new_roads);
		}
		
	}
	
	public virtual void BuildAllRoads ()
	{
		foreach (var road in building_roads.AsEnumerable())
		{
			road.BuildWay();
		}
		
		building_roads.Clear();
		
		MainGame.player.GetCurrentMap().MakeRoadsDirty();
		GJIsoEngine.Sort();
	}

	/// <summary>
	/// This requires an earlier StartNewRoad, since cur_road is used directly.
	/// </summary>
	public virtual void MakeRoadTo(int x , int y) {
		cur_road.MakeRoadTo(x, y);
	}
	
	public virtual void MakeRoadToNearest( )
	{
		// The search starts from the current road's start cell and passes 15 as its limit.
		Vector2 pos = parent_map.GetNearestRoadFrom(	(int)cur_road.start.x , (int)cur_road.start.y , 15 );

		cur_road.MakeRoadTo( (int)pos.x, (int)pos.y);
	}

}
