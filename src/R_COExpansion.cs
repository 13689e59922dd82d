using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class R_COExpansion : GJGameRule
{
    public R_COExpansion(int[] ge_types) {
		GJGameObjectTypeGroup got = new GJGameObjectTypeGroup(ge_types);
		groups.Add(got);
        split_parts = 6;
    }

    public override void Update() {
        List<GJGameObject> list = groups[0].objects;
        // Each frame handles about a sixth of the list, resuming at cur_counter. With 12 objects,
        // frames cover 0-1, 2-3 and so on. With fewer than 6 objects the step is 1, so each
        // frame handles one object.
        for (int end = this.cur_counter + Mathf.Max(1, list.Count/this.split_parts);this.cur_counter < end;){
            // Once the end of the list is passed, the counter wraps to 0 and this frame stops
            // early.
            if (this.cur_counter >= list.Count) {
                this.cur_counter = 0;
                break;
            }
            COExpansion ce = list[this.cur_counter++] as COExpansion;

            if (ce.ignore_rules) continue;
            if (!ce.is_clicked) continue;

            // Outside the main state a click is dropped, so the check below sees it cleared and no
            // dialog opens.
            if (!MainGame.IfGlobalStateIs( MainGame.GSTATE_MAIN )) {
                ce.UnClick();
            }

            if (ce.is_clicked) {
                Debug.Log("ShowExpansionDialog");
                ce.UnClick();
                GameGUI.ShowExpansionDialog(ce);
            }
        }
    }
}
