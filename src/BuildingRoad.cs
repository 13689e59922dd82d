/*
 * Holds one road the player is drawing: a start cell, a list of temporary CORoad pieces laid along
 * a pathfinder route, and the existing map roads next to those pieces. StartRoad must run first,
 * since it sets start and road_id. Each MakeRoadTo then throws away the previous preview, searches
 * a path from start to the target, marks the new cells in the road map, gathers neighbouring
 * existing roads, and asks the owning builder to re-sort every road. BuildWay commits the pieces
 * the map still needs and destroys the rest.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using GJ_DATA;

[System.Serializable]
public class BuildingRoad
{
	public int				road_id;
	public RoadBuilder		builder;
	
	public List<CORoad>		road_way;
	public Vector2			start;
	
	public GJIsoRoadMap 	map;
	
	// For future sorting
	public List<CORoad>	old_roads;
	
	public BuildingRoad( GJIsoRoadMap m)
	{
		road_way = new List<CORoad>();
		old_roads = new List<CORoad>();
		map = m;
	}
	

	[System.NonSerialized]
	static int A_STAR_MAX_ITERATIONS = 200;

	/// <summary>
	/// The single piece made here stays in road_way only until the first MakeRoadTo, whose ClearWay
	/// kills it along with the rest.
	/// </summary>
	public virtual void StartRoad( int  x ,   int y ,   int r_id )
	{
		start = new Vector2(x, y);
		road_id = r_id;
		
		GJIsoObjectPlaced o = new GJIsoObjectPlaced( road_id, CityObject.T_ROAD, x , y);

		CityObject cur_o = AddBuildingRoad( o);

		road_way.Add( (CORoad)cur_o );
}

	private CityObject AddBuildingRoad (GJIsoObjectPlaced o )
	{
		CORoad cur_road = CityObject.CreateCObyType( o) as CORoad;
		// Initialised against the player's current map, not the map field.
		cur_road.ReInitSavedObject( MainGame.player.GetCurrentMap() );
		
		return cur_road;
	}

	private void AddRoadToRoadMap()
	{
		foreach (var t_road in road_way.AsEnumerable())
		{
			map.SetRoadAtCoord((int)t_road.x, (int)t_road.y, 2);
		}

	}
	
	/// <summary>
	/// Gathers the existing roads around every piece. checked_keys stops duplicates: if two
	/// adjacent pieces both report a neighbour at (5,6), it is added once. Null entries are
	/// skipped. The local map shadows the field.
	/// </summary>
	private void FillOldRoadList()
	{
		old_roads.Clear();

		PlayerMap map = MainGame.player.GetCurrentMap();
		
		List<Vector2> checked_keys = new List<Vector2>();
		foreach (var t_road in road_way.AsEnumerable())
		{
			Dictionary<Vector2, CORoad> dict = map.GetRoadNearXY( (int)t_road.x , (int)t_road.y);
			foreach( var key in dict.Keys)
			{
				if( checked_keys.Contains( key) == true ) continue;
				checked_keys.Add(key);
				
				if( dict[key] != null)
				old_roads.Add( dict[key]);
			}
		}
	}

	/// <summary>
	/// The order matters: the old preview must be cleared before the new path is laid, and
	/// old_roads must be filled before SortAllRoad so neighbours are reshaped too.
	/// </summary>
	public virtual void MakeRoadTo( int x , int y )
	{
		ClearWay();

		PlaceRoadOnPath( (int)start.x,(int)start.y, x, y);

		AddRoadToRoadMap();
		FillOldRoadList();

		builder.SortAllRoad( MainGame.road_mask , true );
	}
	
	/// <summary>
	/// Each cell is restored in the road map before its piece is killed. The sort then passes
	/// false, so only neighbours are reshaped without the removed pieces, and after that they are
	/// forgotten.
	/// </summary>
	public virtual void ClearWay()
	{
		foreach (var t_road in road_way.AsEnumerable())
		{
			map.FixRoadAtCoord((int)t_road.x, (int)t_road.y);
			t_road.KillMe();
		}

		road_way.Clear();

		
		SortRoad( MainGame.road_mask , false );
		old_roads.Clear();
	}

	/// <summary>
	/// Neighbours are always re-shaped through the mask; new pieces only when sort_new_roads is
	/// true.
	/// </summary>
	public virtual void SortRoad( RoadMaskList mask , bool   sort_new_roads)
	{
		foreach (var co in old_roads.AsEnumerable())
		{
			mask.GetRoad(co, map);
		}
		
		if( sort_new_roads == false) return;
		foreach (var road in road_way.AsEnumerable())
		{
			mask.GetRoad(road, map);
		}
	}
	
	public virtual void BuildWay()
	{
		foreach (var road in road_way.AsEnumerable())
		{
			// Only pieces the map still needs are placed for real with rules enabled; the others
			// are destroyed. Both lists are emptied either way.
			if (map.IsItNeedToPlaceNewRoadAtCoord((int)road.x, (int)road.y) == true)
			{
				road.ignore_rules = false;
				MainGame.player.GetCurrentMap().PlaceRoad(road);
			}
			else
				road.KillMe();
		}
		
		road_way.Clear();
		old_roads.Clear();
	}

	private void PlaceRoadOnPath( int x1, int y1 , int x2 , int y2)
	{
		GJPathFinder path_finder = new GJPathFinder( MainGame.player.GetCurrentMap().map_fill_grid , map ,
			PlayerMap.MAP_SIZE  , PlayerMap.MAP_SIZE , PlayerMap.MAP_OFFSET_X , PlayerMap.MAP_OFFSET_Y , 0 , true );
		
		path_finder.StartNewSearch(x1 ,y1 , x2 , y2 , A_STAR_MAX_ITERATIONS);
		
		Stack<GJPathFinderNode> s = path_finder.DoSearch();

		// Pieces are added in the order the stack pops. With no path, road_way stays empty and
		// only a warning is logged.
		if( s != null)
		while ( s.Count > 0 )
		{
			GJPathFinderNode ps  = s.Pop();
			
			GJIsoObjectPlaced o = new GJIsoObjectPlaced(road_id,CityObject.T_ROAD, ps.x, ps.y);

			CityObject cur_o = AddBuildingRoad(o);

			road_way.Add( (CORoad)cur_o );
			
		}
		else
			Debug.LogWarning("No Path Found From x = " + x1 + " y = " + y1);
		
	}
	
}
