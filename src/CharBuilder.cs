using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The builder who walks to a building under construction (phases with custom_param
/// PARAM_NEED_BUILDER_DWARF) and works there until it is done.
/// </summary>
[Serializable]
public class CharBuilder : CharWonderer
{
	[NonSerialized] public static int BUILDER_ID = 720;

	[NonSerialized] public CityObject target_co;

	public CharBuilder() : base()
	{
	}

	protected override int GetDefaultType()
	{
		return T_CHAR_BUILDER;
	}

	protected override void InitRuleTypes()
	{
		types = new List<int>();
		types.Add(GEOT.T_CHAR_BUILDER);
	}

	/// <summary>
	/// Sends a builder from the castle (or the map's middle) to the building.
	/// </summary>
	public static CharBuilder SendTo(CityObject co)
	{
		PlayerMap map = MainGame.player.GetCurrentMap();
		Vector2 from = map.castle != null ? new Vector2(map.castle.x + map.castle.size_x, map.castle.y) : new Vector2(co.x - 3, co.y);
		CharBuilder b = map.PlaceMovingObject(BUILDER_ID, from, T_CHAR_BUILDER) as CharBuilder;
		if (b != null)
			b.target_co = co;
		return b;
	}

	public override void OnUpdate(float dt)
	{
		if (target_co == null || !target_co.build_is_in_progress)
		{
			MainGame.player.GetCurrentMap().map_moving_objs.Remove(this);
			KillMe();
			return;
		}
		Vector2 goal = new Vector2(target_co.x + target_co.size_x, target_co.y);
		Vector2 pos = new Vector2(x, y);
		Vector2 to = goal - pos;
		float step = speed * dt;
		if (to.magnitude <= step)
		{
			if (pos != goal)
			{
				MoveTo(goal.x, goal.y);
				PlayAnimation("work");
			}
		}
		else
		{
			Vector2 d = to.normalized * step;
			MoveTo(x + d.x, y + d.y);
		}
	}
}
