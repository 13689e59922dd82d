using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A townsperson walking about the map (WalkingChars spawns them next to finished dwellings):
/// from cell to cell over free ground, turning at random where the way is blocked, at the speed
/// of its WalkingCharData.
/// </summary>
[Serializable]
public class CharWonderer : CityObject
{
	/// <summary>
	/// Id of the first walker kind; kind i has id OBJ_ID + i (pophouse_char_id in the balance
	/// data).
	/// </summary>
	[NonSerialized] public static int OBJ_ID = 700;

	[NonSerialized] protected int direction = -1;
	[NonSerialized] protected Vector2 target;
	[NonSerialized] protected float speed = 1f;

	public CharWonderer() : base()
	{
	}

	protected override int GetDefaultType()
	{
		return T_CHAR_WONDERER;
	}

	protected override void InitRuleTypes()
	{
		types = new List<int>();
		types.Add(GEOT.T_CHAR_WONDERER);
	}

	protected override void OnReInit(PlayerMap map)
	{
		WalkingCharData wd = MainGame.game_data.GetWalkingChar(id);
		if (wd != null && wd.speed > 0)
			speed = wd.speed;
		target = new Vector2(x, y);
	}

	public virtual void FadeIn()
	{
		alpha = 0f;
		StartAlphaAnimation(0f, 1f, 0.5f);
	}

	protected virtual bool CanWalkTo(int cx, int cy)
	{
		PlayerMap map = MainGame.player.GetCurrentMap();
		int gx = cx + PlayerMap.MAP_OFFSET_X;
		int gy = cy + PlayerMap.MAP_OFFSET_Y;
		if (gx < 0 || gy < 0 || gx >= PlayerMap.MAP_SIZE || gy >= PlayerMap.MAP_SIZE)
			return false;
		return map.IsFreeToWalk(cx, cy) && map.CheckPointBought(cx, cy);
	}

	/// <summary>
	/// Picks the next cell: straight on when free, otherwise a random free side.
	/// </summary>
	protected virtual void ChooseNextCell()
	{
		List<int> dirs = new List<int>();
		for (int d = 0; d < 4; d++)
		{
			Vector2 v = GJIsoMovingChar.GetIsometricDirVector(d);
			if (CanWalkTo((int)(target.x + v.x), (int)(target.y + v.y)))
				dirs.Add(d);
		}
		if (dirs.Count == 0)
			return;
		if (!(direction != -1 && dirs.Contains(direction) && UnityEngine.Random.Range(0, 4) != 0))
			direction = dirs[UnityEngine.Random.Range(0, dirs.Count)];
		Vector2 step = GJIsoMovingChar.GetIsometricDirVector(direction);
		target = target + step;
		PlayAnimation("walk_" + GJIsoMovingChar.GetDirectionPrefix(direction));
	}

	/// <summary>
	/// Walks dt seconds' worth towards the target cell (R_CharWonderer).
	/// </summary>
	public virtual void OnUpdate(float dt)
	{
		Vector2 pos = new Vector2(x, y);
		Vector2 to = target - pos;
		float step = speed * dt;
		if (to.magnitude <= step)
		{
			MoveTo(target.x, target.y);
			ChooseNextCell();
		}
		else
		{
			Vector2 d = to.normalized * step;
			MoveTo(x + d.x, y + d.y);
		}
	}
}
