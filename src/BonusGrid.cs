using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// While a decoration is being placed, the cells within its bonus range (range cells around its
/// footprint) are marked, so the player sees which buildings it will boost.
/// </summary>
public static class BonusGrid
{
	public static bool visible;
	public static int range;
	public static Color CELL_COLOR = new Color(1, 0.85f, 0.2f, 0.6f);
	private static GameObject root;
	private static List<GameObject> cells = new List<GameObject>();

	public static void Init()
	{
		if (root == null)
			root = new GameObject("Bonus Grid");
		Hide();
	}

	public static void Show()
	{
		visible = true;
		UpdatePosition();
	}

	public static void Hide()
	{
		visible = false;
		Clear();
	}

	public static void SetBonusRange(int r)
	{
		range = r;
		UpdatePosition();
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

	/// <summary>
	/// Marks the range around the object being placed, where it is now.
	/// </summary>
	public static void UpdatePosition()
	{
		Clear();
		CityObject co = MainGame.building_object;
		if (!visible || co == null || MainGame.me == null || MainGame.me.grid_cell_prefab == null)
			return;
		if (root == null)
			root = new GameObject("Bonus Grid");
		GJIsoEngine engine = GJIsoEngine.GetMe();
		int x0 = (int)co.x - range;
		int y0 = (int)co.y - range;
		int x1 = (int)(co.x + co.size_x - 1) + range;
		int y1 = (int)(co.y + co.size_y - 1) + range;
		for (int x = x0; x <= x1; x++)
		{
			for (int y = y0; y <= y1; y++)
			{
				GameObject go = BuildGrid.MakeCell(engine, x, y, root.transform);
				foreach (exSprite s in go.GetComponentsInChildren<exSprite>())
					s.color = CELL_COLOR;
				cells.Add(go);
			}
		}
	}
}
