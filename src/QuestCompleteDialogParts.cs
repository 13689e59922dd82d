using System;

/// <summary>
/// The quest-complete window (scene "quest_complete"): the quest's name, icon and the reward it
/// paid ("iback_N"/"icon_N"/"txt_ic_N"), an OK button ("btn_ok") and the Facebook share button
/// ("btn_share_fb").
/// </summary>
public partial class QuestCompleteDialog
{
	public QuestCompleteDialog(QuestDescription q)
	{
		me = this;
		quest = q;
		DrawScene("quest_complete", false);
		if (scene == null)
		{
			me = null;
			return;
		}
		scene.GetElementByName("txt_header").SetText(GJL.L("QUEST_COMPLETE_HDR"));
		scene.GetElementByName("txt_name").SetText(GJL.L(q.name));
		if (q.icon_tid != null && q.icon_tid != string.Empty)
			scene.GetElementByName("icon").SetSprite(q.icon_tid);
		scene.GetElementByName("txt_ok").SetText(GJL.L("OK"));
		if (q.reward != null)
			q.reward.DrawOnDialog(scene, false, true);
		scene.AddListener("btn_ok", new CallableAction(Close));
		InitSharFbButtons(new CallableAction(OnFbShare));
		StartAppearAnimation();
	}
}
