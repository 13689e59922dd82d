/*
 * Quest dialog for expansion-unlock quests. Its bottom button is shown only while the player meets
 * the quest's conditions, and pressing it completes the quest and reports a stat. The quest wheel
 * is turned off.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class ExpansionQuestDialog : QuestDialog
{
	public ExpansionQuestDialog(Quest q) : base(q)
	{
	}

	protected override void Refresh() 
	{
		ShowBottomButton(quest.CheckQuest(MainGame.player));
	}

	protected override void OnBottomButtonPressed()
	{
		TryToCompleteQuest();

		// The expansion_unlocked stat gets unlock_exp_id turned into a string by adding an empty
		// string.
		StatEngine.OnGameAttribute(
			"expansion_unlocked", 
			RuntimeServices.op_Addition(quest.description.unlock_exp_id, string.Empty),
			1,
			true);
	}

	protected override void FillQuestWithCur() 
	{
		FillDialogWithQuest();
    }

    protected override float GetItemsXOffset() 
	{
        return 50;
    }

    protected override void OnConstructed() 
	{
        use_quest_wheel = false;
    }
}
