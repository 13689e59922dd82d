/*
 * A game rule that, on each Update, walks the objects of its first type group and drives
 * construction. It finishes timed build phases and ready upgrades, starts phases at once when they
 * are free, and routes clicks to build menus. Objects that ignore rules, are temporarily disabled
 * or are unavailable are skipped. The constructor adds the single group at index 0 that Update
 * reads.
 */
using System;

using UnityEngine;

using GJ_DATA;

[System.Serializable]
public partial class R_COBuild : GJGameRule
{
    public R_COBuild(int[] ge_types)
	{
		GJGameObjectTypeGroup g = new GJGameObjectTypeGroup(ge_types);
		groups.Add(g);
	}
	
	public override void Update()
	{
		for (int i = 0; i < groups[0].objects.Count; i++)
		{
			var ge_obj = groups[0].objects[i];
			if (ge_obj.ignore_rules == true) continue;

			var cur_co = ge_obj as CityObject;
			if( cur_co.temporary_disabled || cur_co.is_object_available == false) continue;

			CheckBuild(cur_co, GJCommon.current_timestamp);
			ShowBuildMenu( cur_co );
		}
	}

	private void ShowBuildMenu (CityObject cur_co)
	{
		// Outside the main game state, clicks are dropped and nothing else runs.
		if( MainGame.IfGlobalStateIs( MainGame.GSTATE_MAIN) == false)
			cur_co.UnClick();
		else
		if( cur_co.is_build == false)
		{
			if( cur_co.build_is_in_progress == false)
			{
				var price = cur_co.GetBuildPhase1Price();
				// While the object is changing phase, the friends requirement comes from the next
				// phase; otherwise it comes from the current one.
				var fr_requared = cur_co.IsObjectInChangingPhase() == true
					? cur_co.GetNextBuildPhase().friends_requared
					: cur_co.GetCurBuildPhase().friends_requared;
				
				// A phase with no price and no friends needed starts without any menu, and its
				// bubble is cleared.
				if( price.IsResEmpty() == true && fr_requared == false)
				{
					cur_co.StartBuildPhase();
					cur_co.SetBubble( string.Empty);
				}
			}
			
			// The click is consumed the first time it is seen, whether a hint, a menu or nothing
			// is shown.
			if( cur_co.is_clicked == true)
			{
				cur_co.UnClick();
				
				if( cur_co.IsObjectAvailable() == false) return;
				if( cur_co.build_is_in_progress == true)
					cur_co.ShowBuildInProgressHint();
				else
					cur_co.ShowBuildUpMenu();
			}
		}
	}

	/// <summary>
	/// A construction phase whose time has run out ends (its phase_time from the balance data);
	/// an upgrade likewise.
	/// </summary>
	public virtual void CheckBuild(CityObject cur_co, int now)
	{
		// Example: build_start_time 1000, phase_time 60, now 1060 gives 60 >= 60, so the phase
		// advances. Upgrades are finished only on ticks with no build completion, and never for
		// COProduct.
		if (cur_co.build_is_in_progress && now - cur_co.build_start_time >= cur_co.GetCurBuildPhase().phase_time)
			OnCheckBuildSuccessed(cur_co);
		else if (cur_co.upgrading && cur_co.is_upgrade_ready && !(cur_co is COProduct))
			cur_co.FinishUpgrade();
	}

	private void OnCheckBuildSuccessed(object obj)
	{
		var cur_co = obj as CityObject;

		// The finish effect flag is cleared after playing, so it runs once. Saving stores the new
		// timestamp.
		cur_co.StartBuildPhase();
		if( cur_co.need_to_play_finish_build_effect == true)
		{
			cur_co.PlayFinishBuildingEffect();
			cur_co.need_to_play_finish_build_effect = false;
		}

		//	Serialize and save to keep current TS
		MainGame.player.SerializeAndSave(false , false);
	}
	
}
