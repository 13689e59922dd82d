using System;
using UnityEngine;

/// <summary>
/// Road cells of the map in a byte grid. map_road is indexed like the map's other grids: the
/// cell (x, y) lives at [x + PlayerMap.MAP_OFFSET_X, y + PlayerMap.MAP_OFFSET_Y]. A cell holds
/// ROAD_NONE, ROAD_OLD (a built road), ROAD_NEW (a road being dragged, not built yet) or
/// ROAD_NEW_ON_OLD (a road being dragged over a built one).
/// </summary>
[Serializable]
public class GJIsoRoadMap
{
	public const byte ROAD_NONE = 0;
	public const byte ROAD_OLD = 1;
	public const byte ROAD_NEW = 2;
	public const byte ROAD_NEW_ON_OLD = 3;

	public byte[,] map_road;
	public int size;

	public GJIsoRoadMap(int size)
	{
		this.size = size;
		map_road = new byte[size, size];
	}

	private bool Inside(int x, int y)
	{
		int i = x + PlayerMap.MAP_OFFSET_X;
		int j = y + PlayerMap.MAP_OFFSET_Y;
		return i >= 0 && j >= 0 && i < size && j < size;
	}

	private byte Get(int x, int y)
	{
		return Inside(x, y) ? map_road[x + PlayerMap.MAP_OFFSET_X, y + PlayerMap.MAP_OFFSET_Y] : ROAD_NONE;
	}

	private void Set(int x, int y, byte v)
	{
		if (Inside(x, y))
			map_road[x + PlayerMap.MAP_OFFSET_X, y + PlayerMap.MAP_OFFSET_Y] = v;
	}

	public void ClearMap()
	{
		Array.Clear(map_road, 0, map_road.Length);
	}

	/// <summary>
	/// Marks a road: 1 a built road, 2 a road being dragged (kept apart from a built road under it,
	/// so FixRoadAtCoord can give that one back).
	/// </summary>
	public void SetRoadAtCoord(int x, int y, int type)
	{
		byte cur = Get(x, y);
		if (type == ROAD_NEW && (cur == ROAD_OLD || cur == ROAD_NEW_ON_OLD))
			Set(x, y, ROAD_NEW_ON_OLD);
		else
			Set(x, y, (byte)type);
	}

	public void RemRoadAtCoord(int x, int y)
	{
		Set(x, y, ROAD_NONE);
	}

	/// <summary>
	/// Takes a dragged road off the cell, leaving a built road there as it was.
	/// </summary>
	public void FixRoadAtCoord(int x, int y)
	{
		byte cur = Get(x, y);
		if (cur == ROAD_NEW)
			Set(x, y, ROAD_NONE);
		else if (cur == ROAD_NEW_ON_OLD)
			Set(x, y, ROAD_OLD);
	}

	/// <summary>
	/// Any road, built or dragged.
	/// </summary>
	public bool IsRoad(int x, int y)
	{
		return Get(x, y) != ROAD_NONE;
	}

	/// <summary>
	/// A built road (with or without a dragged one over it).
	/// </summary>
	public bool IsOldRoad(int x, int y)
	{
		byte cur = Get(x, y);
		return cur == ROAD_OLD || cur == ROAD_NEW_ON_OLD;
	}

	/// <summary>
	/// True where a dragged road lies on a cell with no built road: building it adds a road there.
	/// </summary>
	public bool IsItNeedToPlaceNewRoadAtCoord(int x, int y)
	{
		return Get(x, y) == ROAD_NEW;
	}

	/// <summary>
	/// The built road cell nearest to (x, y) within radius cells (by steps along the grid), or
	/// (x, y) itself when there is none.
	/// </summary>
	public Vector2 GetNearestRoadFrom(int x, int y, int radius)
	{
		for (int r = 1; r <= radius; r++)
		{
			for (int dx = -r; dx <= r; dx++)
			{
				int dy = r - Math.Abs(dx);
				if (IsOldRoad(x + dx, y + dy))
					return new Vector2(x + dx, y + dy);
				if (dy != 0 && IsOldRoad(x + dx, y - dy))
					return new Vector2(x + dx, y - dy);
			}
		}
		return new Vector2(x, y);
	}
}
