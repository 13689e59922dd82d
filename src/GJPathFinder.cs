/*
 * Runs an A* search over a byte grid addressed through offsets, so search coordinates may be
 * negative, and hands the result back one step at a time. StartNewSearch must come first, because
 * it creates the open, closed and path collections. DoSearch or repeated ContinueSearch calls then
 * expand nodes through CalcAStarMove, and FinishSearch builds the path stack from the goal back to
 * the start. GetPrecalcedMove pops that stack as relative moves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GJPathFinder
{
	private byte[,] p_map;
	private GJIsoRoadMap road_map;
	/// <summary>
	/// A cell is walkable when its p_map value equals this, or, with a road map, when its map_road
	/// entry is non-zero.
	/// </summary>
	private int map_free_value;
	private bool only_four_way;
	
	private int cur_x;
	private int cur_y;
	
	private bool search_complete;
	private bool path_found;
	
	private int max_iterations;
	
	List<GJPathFinderNode> opened_list;
	List<GJPathFinderNode> closed_list;
	Stack<GJPathFinderNode> path;
		
	GJPathFinderNode dest;
	GJPathFinderNode start;

	GJPathFinderNode end_node;

	private int map_height;
	private int map_width;
	private int x_offset;
	private int y_offset;

	private bool using_road_map;
		
	public GJPathFinder(byte[,] p_map, GJIsoRoadMap road_map, int map_w, int map_h, int x_offset, int y_offset, int map_free_value, bool only_four_way)
	{
		this.p_map = p_map;
		this.map_free_value = map_free_value;
		this.only_four_way = only_four_way;
		
		search_complete = false;
		path_found = false;

		map_height = map_h;
		map_width = map_w;
		this.x_offset = x_offset;
		this.y_offset = y_offset;

        using_road_map = road_map != null;
        this.road_map = road_map;

	}
	
	/// <summary>
	/// Returns null once more than max_iterations expansions run without the search ending.
	/// Otherwise it returns the path, which is empty when the open list ran out before the goal or
	/// when start equals destination. The open and closed lists persist between calls, so this also
	/// finishes a search begun with ContinueSearch.
	/// </summary>
	public Stack<GJPathFinderNode> DoSearch()
	{
		int iter = 0;
			
		while(opened_list.Count > 0)
		{
			if(! CalcAStarMove())
         		break;

			if(++iter > max_iterations)
			    return null;
		}

        FinishSearch();

        return IsSearchComplete() ? path : null;
	}

	/// <summary>
	/// Returns false when the iteration budget ran out with work remaining, and true when the
	/// search ended; it never builds the path.
	/// </summary>
	public bool ContinueSearch()
	{
		int iter = 0;

		bool stop = true;

		while(opened_list.Count > 0)
		{
			if(! CalcAStarMove())
				break;
			
			if(++iter >= max_iterations)
			{
				stop = false;
				break;
			}
		}
		
		return stop;
	}
	
	void FinishSearch()
	{
		search_complete = true;
		path.Clear();
		if(path_found)
		{
			GJPathFinderNode node = end_node;
			
			path.Push(node);
			
			// Pushing from the goal backwards leaves the start cell on top of the stack, and cur_x
			// and cur_y are set to that cell.
			while(node.x != start.x || node.y != start.y)
			{
				node = node._came_from;
				path.Push(node);
			}
			cur_x = path.Peek().x;
			cur_y = path.Peek().y;
		}
	}
	
	public void StartNewSearch(int x1, int y1, int x2, int y2, int max_iterations)
	{
		search_complete = false;
		
		dest = new GJPathFinderNode (x2, y2);
		start = new GJPathFinderNode (x1, y1);
		
		this.max_iterations = max_iterations;
		
		path_found = false;
        path = new Stack<GJPathFinderNode>();
        opened_list = new List<GJPathFinderNode>();
        closed_list = new List<GJPathFinderNode>();
		
		end_node = new GJPathFinderNode();
		
		GJPathFinderNode start_node = new GJPathFinderNode();
		cur_x = x1;
		start_node.x = x1;
		cur_y = y1;
		start_node.y = y1;
		
		if(start.x == dest.x && start.y == dest.y)
		{
			return;
		}
		
		start_node._g = 0;
		start_node._h = GetDistance(start.x, start.y, dest.x, dest.y);
		opened_list.Add(start_node);
	}
	
	int GetDistance(int x1, int y1, int x2, int y2)
	{
		// Manhattan distance
		return (Mathf.Abs(x1 - x2) + Mathf.Abs(y1 - y2));
	}
	
	public int GetPathLen()
	{
		return path.Count;
	}
	
	/// <summary>
	/// The first pop is the start cell itself, so the first move is (0, 0). Example: the path
	/// (2,3), (3,3), (4,4) yields (0,0), then (1,0), then (1,1). An empty stack yields a zero move.
	/// </summary>
	public GJPathFinderNode GetPrecalcedMove()
	{

        if (path.Count == 0)
        {
            return new GJPathFinderNode();
        }

		GJPathFinderNode a = path.Peek();

		path.Pop();
		
		GJPathFinderNode node = new GJPathFinderNode();
		
		node.x = a.x - cur_x;
		node.y = a.y - cur_y;
		
		cur_x = a.x;
		cur_y = a.y;
			
		return node;
	}
	
	
	
	bool CalcAStarMove()
	{
		
		if(opened_list.Count == 0)
			return false; // unsucessful - all locations were checked
		
		// Get all f = g + h scores
		// and select min f node 
		
		int min_el = 0;
		long min_f = 999999999;
		
		for(int it = 0, cnt = opened_list.Count; it < cnt; ++it)
		{
			GJPathFinderNode nd = opened_list[it];
			long our_f = nd._g + nd._h;
			
			if(min_f > our_f)
			{
				min_el = it;
				min_f = our_f;
			}
		}
		
		GJPathFinderNode move_node = opened_list[min_el];
		
		// Remove from opened list and insert to closed	
		
		
		opened_list.RemoveAt(min_el);
		closed_list.Add(move_node);		
		
		if(move_node.x == dest.x && move_node.y == dest.y)
		{
			end_node._came_from = move_node._came_from;
			
			end_node.x = move_node.x;
			end_node.y = move_node.y;
			
			path_found = true;
			
			return false;
		}
		
		// Get all 8-neighbours and Set (recalc) g for those in opened list
		for (int y = -1; y <= 1; y++)
        {
            for (int x = -1; x <= 1; x++)
            {
                if (x == 0 && y == 0)
                {
                    continue;
                }
                
                 unchecked
                {
                    // Neighbour coordinates are search coordinates: valid values run from -offset
                    // up to size - offset - 1, and p_map is indexed with the offsets added back.
                    int neibour_y = move_node.y + y;
                    int neibour_x = move_node.x + x;

					 // Four-way mode drops diagonals, the neighbours where both coordinates
					 // change.
					 if (only_four_way && neibour_y != move_node.y && neibour_x != move_node.x) continue;

                    // is xy on boundary
					if(neibour_y < - y_offset || neibour_x < - x_offset || neibour_y >= map_height - y_offset || neibour_x >= map_width - x_offset)
						continue;
					
					// is this cell walkable?
                    if (using_road_map)
                    {
                        if ((p_map[neibour_x + x_offset, neibour_y + y_offset] != map_free_value)
                          && (road_map.map_road[neibour_x + x_offset, neibour_y + y_offset] == 0))
                            continue;
                    }
                    else
                    {
                        if (p_map[neibour_x + x_offset, neibour_y + y_offset] != map_free_value)
                            continue;
                    }


					// A cell already in the open or closed list is skipped outright, so a node's g
					// is never lowered after the node is first added.
					bool is_in_list = false;
					
					int list_len = opened_list.Count;
					for(int i=0;i<list_len;++i)
					{
						if(opened_list[i].x == neibour_x && opened_list[i].y == neibour_y)
						{
							is_in_list = true;
							break;
						}
					}
					
					if(is_in_list)
                        continue;
					
					list_len = closed_list.Count;
					for(int i=0;i<list_len;++i)
					{
						if(closed_list[i].x == neibour_x && closed_list[i].y == neibour_y)
						{
							is_in_list = true;
							break;
						}
					}
					
					if(is_in_list)
						continue;
					
						
					GJPathFinderNode nd = new GJPathFinderNode(neibour_x, neibour_y);
					// The step cost is the Manhattan distance to the expanded node: 1 for a
					// straight step and 2 for a diagonal, so a diagonal costs the same as two
					// straight steps.
					nd._g = move_node._g + GetDistance(nd.x, nd.y, move_node.x, move_node.y);
					nd._h = GetDistance(nd.x, nd.y, dest.x, dest.y);

					nd._came_from = move_node;
					
					opened_list.Add(nd);
                    
                }
            }
        }
		
		// all was OK
		return true;
	}
	
	
	public bool IsSearchComplete()
	{
		return search_complete;
	}
}
