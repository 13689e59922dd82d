/*
 * UnlockData lists the conditions for unlocking a building (co_id plus upgrade). The conditions
 * are player level, population, a finished quest, castle level, a three-star achievement, required
 * houses, owned items, and level-based caps on how many may stand on the map. IsLocked checks
 * every condition instead of stopping at the first failure. It adds a LockDesc for each failed
 * check to last_lock_cases and returns true if any check failed. MaxBuildCount and
 * NextCountLockLvl read the cap tables to find the current cap and the level where the next cap
 * starts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UnlockData
{
	public int co_id = 0; //building or special building id
	public int upgrade = 0; //building upgrade

	//conditions
	public int population = 0;
	public int lvl = 0;
	public int quest = 0;
	public int castle_lvl = 0;
	public int achive_id = 0;
	public List<int> items = new List<int>(); //num of items
	/// <summary>
	/// Each entry: x is an object id, y the minimum count of it on the current map.
	/// </summary>
	public List<Vector2> need_house = new List<Vector2>(); //house cnt
	public List<LockDesc> last_lock_cases = new List<LockDesc>();

	/// <summary>
	/// Cap tables: x is the allowed count and y the level from which it applies; list order decides
	/// which entry wins.
	/// </summary>
	public List<Vector2> max_count = new List<Vector2>();
	public List<Vector2> max_lvl_count = new List<Vector2>();

	public virtual LockDesc last_lock_case
	{
		get
		{
			// Null when the last IsLocked call found nothing, so IsLocked must run before this is
			// read.
			return last_lock_cases.Count != 0 ? last_lock_cases[0] : null;
		}
	}

	public virtual bool IsLocked(Player player)
	{
		// Cleared first so the list reflects only this call's checks.
		last_lock_cases.Clear();

		bool locked = false;

		LockDesc ld = null;

		//проверка уровня пользователя
		if(lvl > player.level)
		{
			ld = new LockDesc(LockDesc.T_LVL);
			ld.cur_amount = player.level;
			ld.need_amount = lvl;
			last_lock_cases.Add(ld);
			locked = true;
		}
		//проверка популяции
		if(population > player.population)
		{
			ld = new LockDesc(LockDesc.T_POP);
			ld.cur_amount = player.population;
			ld.need_amount = population;
			last_lock_cases.Add(ld);
			locked = true;
		}
		//проверка квеста
		if(quest != 0) if(!MainGame.player.quests.quest_done.Contains(quest))
		{
			ld = new LockDesc(LockDesc.T_QUEST);
			ld.lock_obj_id = quest;
			last_lock_cases.Add(ld);
			locked = true;
		}
		//проверка уровня замка
		if(castle_lvl > player.cur_castle_lvl + 1)
		{
			ld = new LockDesc(LockDesc.T_CASTLE_LVL);
			ld.cur_amount = player.cur_castle_lvl + 1;
			ld.need_amount = castle_lvl;
			last_lock_cases.Add(ld);
			locked = true;
		}
		//проверка ачивки
		if(achive_id != 0)
		{
			Quest achive = player.achievments.GetQuest(achive_id);
			// A missing achievement adds no lock; an existing one needs 3 stars.
			if(achive != null)
			{
				if(achive.GetAchStars() < 3)
				{
					ld = new LockDesc(LockDesc.T_ACH);
					ld.achive_id = achive_id;
					last_lock_cases.Add(ld);
					locked = true;
				}
			}
		}
		//проверка наличия домов определённого уровня
		foreach(Vector2 v in CollectionViews.GetArray(need_house))
		{
			if(player.GetCurrentMap().GetObjectCountOnMap((int)v.x) < v.y)
			{
				ld = new LockDesc(LockDesc.T_NEED_HOUSE);
				ld.lock_obj_id = (int)v.x;
				last_lock_cases.Add(ld);
				locked = true;
			}
		}

		//проверка количества предметов
		if(items.Count > 0)
		{
			foreach(int i in CollectionViews.GetArray(items))
			{
				// Owning at least one of each listed item is enough.
				if(MainGame.player.resources.GetItemsCount(i) == 0)
				{
					ld = new LockDesc(LockDesc.T_ITEM);
					ld.lock_obj_id = i;
					last_lock_cases.Add(ld);
					locked = true;
				}
			}
		}

		int temp_count;
		//проверка количества разрешённых построек от уровня игрока
		if(max_count.Count > 0)
		{
			// max_count is checked against castle level + 1, while max_lvl_count below uses the
			// player level.
			temp_count = MaxBuildCount(max_count, MainGame.player.cur_castle_lvl + 1);
			if(temp_count != -1)
			{
				int q = MainGame.player.GetCurrentMap().GetObjectCountOnMap(co_id, upgrade);

				// Locks once the count already reaches the cap, because building one more would
				// exceed it.
				if(q >= temp_count)
				{
					ld = new LockDesc(LockDesc.T_MAX_CO);
					ld.cur_amount = q;
					ld.need_amount = temp_count;
					ld.lock_obj_id = co_id;
					ld.unlock_lvl = NextCountLockLvl(max_count, MainGame.player.cur_castle_lvl + 1);
					last_lock_cases.Add(ld);
					locked = true;
				}
			}
		}

		//проверка количества разрешённых построек от уровня замка
		if(max_lvl_count.Count > 0)
		{
			temp_count = MaxBuildCount(max_lvl_count, MainGame.player.level);
			if(temp_count != -1)
			{
				int q = MainGame.player.GetCurrentMap().GetObjectCountOnMap(co_id, upgrade);

				if(q >= temp_count)
				{
					ld = new LockDesc(LockDesc.T_MAX_CO_LVL);
					ld.cur_amount = q;
					ld.need_amount = temp_count;
					ld.lock_obj_id = co_id;
					ld.unlock_lvl = NextCountLockLvl(max_lvl_count, MainGame.player.level);
					last_lock_cases.Add(ld);
					locked = true;
				}
			}
		}
		return locked;
	}

	public virtual int MaxBuildCount (List<Vector2> lock_list, int check_lvl)
	{
		// Returns -1 when there is no table, and callers then skip the cap check.
		if(lock_list.Count == 0) return -1;
		
		// Starts from the first entry's count even if its level is above check_lvl. With
		// [(1,1),(2,5),(4,10)], check_lvl 6 gives 2 and check_lvl 0 gives 1.
		var ret_count = (int)lock_list[0].x;
		
		foreach(Vector2 i in CollectionViews.GetArray(lock_list))
		{
			if(i.y <= check_lvl)
			{
				ret_count = (int)i.x;
			}
		}
		
		return ret_count;
	}
	
	public virtual int NextCountLockLvl (List<Vector2> lock_list, int check_lvl)
	{
		var ret_lvl = -1;
		var max_need_count = MaxBuildCount(lock_list, check_lvl);
		if(max_need_count == -1) return -1;

		// Finds the first entry whose count equals the current cap and returns the level of the
		// entry after it. With the table above and check_lvl 6, the cap 2 is at index 1, so this
		// returns 10; a cap in the last entry gives -1.
		for(int i = 0; i < lock_list.Count; i++)
		if(lock_list[i].x == max_need_count)
		{
			if(i + 1 < lock_list.Count)
			{
				return (int)lock_list[i + 1].y;
			}
			else
			{
				return -1;
			}
		}

		return ret_lvl;
	}
}
