/*
 * Keeps wandering characters on the current map in step with the houses that ask for them. Recalc
 * skips charmed or unfinished houses and, for each character index, counts and groups the houses
 * that want it. Update then spawns one character beside a random house in that index's group, with
 * a small chance each call. Init must run before Update, because need_chars starts null.
 */
using UnityEngine;
using ex2D;
using System.Collections.Generic;
using System;

[System.Serializable]
public class WalkingChars
{
	static int[] need_chars;
	public static int[] total_chars = new int[16];
	public static Dictionary<int, UnityScript.Lang.Array> char_id_to_house_cop = new Dictionary<int, UnityScript.Lang.Array>();

	public static void Init()
	{
		Recalc();
	}

	public static void Recalc()
	{
		need_chars = new int[16];
		char_id_to_house_cop.Clear();

		PlayerMap plm = MainGame.player.GetCurrentMap();

		for(int i = plm.map_pophouse.Count - 1; i >= 0; --i)
		{
			COPopHouse pop_cop = (COPopHouse)plm.map_pophouse[i];
			if(pop_cop.is_charmed || !pop_cop.is_build_ready)
				continue;

			int need_char_id = pop_cop.data.pophouse_char_id;
			if(need_char_id <= 0)
				continue;

			// The offset maps the stored ID to an index. For example, OBJ_ID+3 counts toward index
			// 3, so indexes must be 0..15.
			need_char_id -= CharWonderer.OBJ_ID;

			if(!char_id_to_house_cop.ContainsKey(need_char_id))
				char_id_to_house_cop.Add(need_char_id, new UnityScript.Lang.Array());

			char_id_to_house_cop[need_char_id].Add(pop_cop);

			++need_chars[need_char_id];
		}
	}

	static bool TrySpawnChar(int x, int y, int i)
	{
		if(!MainGame.player.GetCurrentMap().CheckPointFit(x, y))
			return false;

		// Adding OBJ_ID back to the index undoes the offset applied in Recalc.
		CharWonderer newChar = MainGame.player.PlaceMovingObject(CharWonderer.OBJ_ID + i, new Vector2(x, y)) as CharWonderer;
		newChar.FadeIn();
		return true;
	}

	public static void Update()
	{
		for(int i = need_chars.Length - 1; i >= 0; --i)
		{
			if(total_chars[i] >= need_chars[i])
				continue;

			// The integer Range gives 0..499, so only 0, 1 or 2 pass. That is about a 3-in-500
			// chance per index per call.
			if(UnityEngine.Random.Range(0, 500) > 2)
				continue;

			if(!char_id_to_house_cop.ContainsKey(i) || char_id_to_house_cop[i].length == 0)
			{
				Debug.LogWarning("No house to spawn char #" + i);
			}
			else
			{
				int cop_count = char_id_to_house_cop[i].length;
				// The float Range over [0, count-0.001] floors to 0..count-1. For example, with 3
				// houses it yields 0, 1 or 2.
				CityObject pophouse_cop = (CityObject)char_id_to_house_cop[i][(int)Mathf.Floor(UnityEngine.Random.Range(0, cop_count - 0.001f))];

				// Tries six tiles just outside the house in order: the right side, the left side,
				// the middle of the far and near edges, then two corners. It stops at the first
				// tile that fits.
				if(!TrySpawnChar((int)(pophouse_cop.x + pophouse_cop.size_x), (int)Mathf.Floor((pophouse_cop.y + pophouse_cop.size_y / 2)), i) &&
	                !TrySpawnChar((int)(pophouse_cop.x - 1), (int)Mathf.Floor((pophouse_cop.y + pophouse_cop.size_y / 2)), i) &&
	                !TrySpawnChar((int)Mathf.Floor((pophouse_cop.x + pophouse_cop.size_x / 2)), (int)(pophouse_cop.y + pophouse_cop.size_y), i) &&
				    !TrySpawnChar((int)Mathf.Floor((pophouse_cop.x + pophouse_cop.size_x / 2)), (int)(pophouse_cop.y - 1), i) &&
	                !TrySpawnChar((int)(pophouse_cop.x + pophouse_cop.size_x), (int)(pophouse_cop.y + pophouse_cop.size_y - 1), i) &&
	                !TrySpawnChar((int)(pophouse_cop.x + pophouse_cop.size_x - 1), (int)(pophouse_cop.y + pophouse_cop.size_y), i))
	                continue;
			}
			++total_chars[i];
			GJIsoEngine.Sort();
		}
	}
}
