using System;
using UnityEngine;

/// <summary>
/// The iso map's screen engine: it keeps the sprites of map objects and drops where their game
/// coordinates say; once a frame it runs the map's pending depth re-sort.
/// </summary>
[Serializable]
public class GJIsoScreenEngine : GJScreenEngine
{
	public override void Update()
	{
		GJIsoEngine.Update();
	}

	/// <summary>
	/// A drop's coordinates are world coordinates. A map object's are map cells: its sprites go to
	/// the cell's iso point (world y points up, so the iso y is negated) plus the object's sprite
	/// offsets, and an object that changed cell is sorted again, unless it is left out of sorting
	/// (the object being placed).
	/// </summary>
	public override void OnGameObjectMoved(GJGameObject obj, float old_x, float old_y)
	{
		GJIsoDropObject d = obj as GJIsoDropObject;
		if (d != null)
		{
			if (d.spr != null)
				d.MoveSprite(d.x, d.y);
			return;
		}
		GJIsoCityObject c = obj as GJIsoCityObject;
		if (c == null || c.spr.Count == 0)
			return;
		Vector2 g = c.GetGraphicCoords();
		c.MoveSprite(new Vector2(g.x + c.x_offset, -g.y + c.y_offset));
		if ((old_x != c.x || old_y != c.y) && !c.ignore_iso_sort && c.co != null)
			GJIsoEngine.ResortSingleObject(c);
	}
}
