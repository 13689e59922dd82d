/*
 * A quest dialog for upgrading the castle, whose bottom button tries to complete the quest.
 */
using System;

[Serializable]
public class UpgradeCastleDialog : ExpansionQuestDialog
{
    public UpgradeCastleDialog(Quest quest) : base(quest)
    {
        ShowBottomButton(true, GJL.L("UPGR_CASTLE_BOT_BTN"));
        quest.description.maskot = -1;
        // Skips the header when the scene has no txt_header.
        if (scene.IsElementPresent("txt_header"))
            scene.GetElementByName("txt_header").SetText(GJL.L("UPGR_CASTLE_HDR"));
        Refresh();
    }

    protected override void OnBottomButtonPressed() => TryToCompleteQuest();
}
