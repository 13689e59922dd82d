using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// While something is being built, the free cells of the map (0 in the map grid) that are on the
/// screen are marked with grid cells (MainGame.grid_cell_prefab).
/// </summary>
public static class BuildGrid
{
	public static bool visible;
	private static byte[,] map_grid;
	private static GameObject root;
	private static List<GameObject> cells = new List<GameObject>();

	public static void Init()
	{
		if (root == null)
			root = new GameObject("Build Grid");
		Hide();
	}

	public static void Show()
	{
		visible = true;
		Redraw();
	}

	public static void Hide()
	{
		visible = false;
		Clear();
		BonusGrid.Hide();
	}

	/// <summary>
	/// The map's grid was filled again (PlayerMap.FillGridMap).
	/// </summary>
	public static void OnMapGridChanged(byte[,] grid)
	{
		map_grid = grid;
		if (visible)
			Redraw();
	}

	private static void Clear()
	{
		foreach (GameObject c in cells)
		{
			if (c != null)
				Object.Destroy(c);
		}
		cells.Clear();
	}

	private static void Redraw()
	{
		Clear();
		if (map_grid == null || MainGame.me == null || MainGame.me.grid_cell_prefab == null)
			return;
		if (root == null)
			root = new GameObject("Build Grid");
		GJIsoEngine engine = GJIsoEngine.GetMe();
		Rect r = GetVisibleCells(engine);
		for (int x = (int)r.xMin; x <= (int)r.xMax; x++)
		{
			for (int y = (int)r.yMin; y <= (int)r.yMax; y++)
			{
				int i = x + PlayerMap.MAP_OFFSET_X;
				int j = y + PlayerMap.MAP_OFFSET_Y;
				if (i < 0 || j < 0 || i >= map_grid.GetLength(0) || j >= map_grid.GetLength(1) || map_grid[i, j] != 0)
					continue;
				cells.Add(MakeCell(engine, x, y, root.transform));
			}
		}
	}

	/// <summary>
	/// A grid cell on cell (x, y) of the map.
	/// </summary>
	public static GameObject MakeCell(GJIsoEngine engine, int x, int y, Transform parent)
	{
		Vector2 g = engine.GetIsoCoords(x, y);
		GameObject go = (GameObject)Object.Instantiate(MainGame.me.grid_cell_prefab, new Vector3(g.x, -g.y, 1), Quaternion.Euler(Vector3.zero));
		go.transform.parent = parent;
		return go;
	}

	/// <summary>
	/// The range of map cells under the screen (with a margin of two cells).
	/// </summary>
	public static Rect GetVisibleCells(GJIsoEngine engine)
	{
		Vector3 c = Camera.main.transform.position;
		float w2 = GlobalPrefs.screen_width / 2f * GJIsoEngine.GetZoomFactor();
		float h2 = GlobalPrefs.screen_height / 2f * GJIsoEngine.GetZoomFactor();
		float min_x = float.MaxValue, min_y = float.MaxValue, max_x = float.MinValue, max_y = float.MinValue;
		for (int k = 0; k < 4; k++)
		{
			float wx = c.x + ((k & 1) == 0 ? -w2 : w2);
			float wy = c.y + ((k & 2) == 0 ? -h2 : h2);
			Vector2 cell = engine.ConvertToIsoCoords(wx, -wy);
			min_x = Mathf.Min(min_x, cell.x);
			min_y = Mathf.Min(min_y, cell.y);
			max_x = Mathf.Max(max_x, cell.x);
			max_y = Mathf.Max(max_y, cell.y);
		}
		return Rect.MinMaxRect(min_x - 2, min_y - 2, max_x + 2, max_y + 2);
	}
}
