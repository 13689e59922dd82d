/*
 * A per-tick rule for charm. Built objects idle longer than their phase's all_charm_start_time
 * become charmed, and population is recalculated. Clicks on charmed objects open an uncharm dialog
 * or a progress hint. A finished uncharm starts one progress bar that calls DoForcedUncharm.
 */
using UnityEngine;
using GJ_DATA;

[System.Serializable]
public class R_COCharm : GJGameRule
{
    /// <summary>
    /// Set true on every CheckCharm call; nothing here resets it.
    /// </summary>
    [System.NonSerialized]
    public static bool charming_checked = false;

    public R_COCharm(int[] ge_types)
	{
		GJGameObjectTypeGroup g = new GJGameObjectTypeGroup(ge_types);
		groups.Add(g);
	}

	public override void Update()
	{
		int now = GJCommon.current_timestamp;
		for (int i = 0; i < groups[0].objects.Count; i++)
		{
			var ge_obj = groups[0].objects[i];
			if (ge_obj.ignore_rules == true) continue;

			var cur_obj = ge_obj as CityObject;			
			if( !cur_obj.is_object_available || cur_obj.temporary_disabled) continue;
			
			CheckCharm(cur_obj, now);
			TryToUncharm( cur_obj, now );
		}
	}

	private void CheckCharm (CityObject cur_obj,  int now)
	{
		charming_checked = true;
		
		if (cur_obj.is_build_ready == true)
		{
			var phase = cur_obj.GetCurBuildPhase();

			if (phase == null)
			{
				Debug.LogError("Null phase, build step = " + cur_obj.build_step + ", id = " + cur_obj.id);
				return;
			}
			
			// pb_uncharm_processing ensures that only one progress bar is created per finished
			// uncharm.
			if (cur_obj.uncharm_processing == true && cur_obj.IsUncharmFinished() == true && cur_obj.pb_uncharm_processing == false)
			{
				cur_obj.pb_uncharm_processing = true;
				ProgressBar.Create( cur_obj, 1.2f , new CallableAction(cur_obj.DoForcedUncharm));
			}
			
			// A value of -1 turns charming off for this phase.
			if( phase.all_charm_start_time == -1 ) return;
			
			// The test is strict. With last_action_time 500 and all_charm_start_time 300, now 801
			// charms the object, but 800 does not.
			if (cur_obj.is_charmed == false && now - cur_obj.last_action_time > phase.all_charm_start_time)
			{
				cur_obj.Charm();
				
				MainGame.player.RecalcPopulation();
				MainGame.player.SetDirty();
			}
		}
	}
	
	private void TryToUncharm (CityObject cur_obj,  int now)
	{
		// Outside the main game state, clicks are dropped.
		if ( MainGame.IfGlobalStateIs(  MainGame.GSTATE_MAIN) == false)
		cur_obj.UnClick();
		else
		if (cur_obj.is_charmed == true && cur_obj.is_clicked == true)
		{
			if (cur_obj.uncharm_processing == true)
			{
				if (cur_obj.IsUncharmFinished() == true){
				}
				else
				{
					new CityObjectHint(cur_obj , false );

				}

			}
			else
			if (cur_obj.IsObjectAvailable() == true)
				new UncharmDialog( cur_obj );


			// The click is cleared after any of the branches, even when nothing was shown.
			cur_obj.UnClick();
		}
		
	}
}
