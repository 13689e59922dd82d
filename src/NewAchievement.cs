/*
 * Announces a newly reached achievement grade, grants its reward as soon as it opens, and reports
 * progress. Only one dialog exists at a time through the static me. A second construction while me
 * is set only checks the quest objective and returns, drawing nothing. Otherwise the constructor
 * closes an open craft window and shows the scene and reward. It repurposes the share button as
 * the exit, records progress, and reports the achievement to Google Play Games and stats.
 * CloseDone posts completion using me.ac and then clears me.
 */
using System;
using UnityEngine;
using System.Linq;
using UnityScript.Lang;
using Boo.Lang;
using Boo.Lang.Runtime;
[Serializable]
public class NewAchievement : BigDialog
{
	[NonSerialized]
	public static NewAchievement me;
	[NonSerialized]
	public static bool visible;
	private bool closing;
	public int ach_id;
	public Quest ac;
	public NewAchievement(Quest ach, int state)
	{
		Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("NewAchievement: ", ach), ", state: "), state));
		// The quest objective is checked before the me test, so it counts even when this dialog
		// does not show.
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_GET_ACHIVE, ach.description.id);
		if (!RuntimeServices.EqualityOperator(NewAchievement.me, null))
		{
			return;
		}
		this.ach_id = ach.id;
		ac = ach;
		if (CraftWindow.visible && !RuntimeServices.EqualityOperator(CraftWindow.me, null))
		{
			CraftWindow.me.DoCloseImmidiate();
		}
		// state selects which objective's reward is shown and granted, so it must be a valid index
		// into objectives.
		QuestObjective questObjective = ach.description.objectives[state];
		NewAchievement.me = this;
		this.DrawScene("achievement_new");
		NewAchievement.visible = true;
		this.scene.GetElementByName("header").SetText(GJL.L("NEW_ACHIEVEMENTS_HDR"));
		this.scene.GetElementByName("txt").SetText(GJL.L("NEW_ACHIEVEMENTS_GAINED"));
		this.scene.GetElementByName("txt_reward").SetText(GJL.L("NEW_ACHIEVEMENTS_REWARD"));
		this.scene.GetElementByName("txt2").SetText(GJL.L(ach.description.name));
		this.scene.GetElementByName("ac_icon").SetSprite(ach.description.icon_tid);
		// For 3, 2 or 1 rewards, "iback_1" spacing is -126, -68 or 0 on retina phones and -93, -43
		// or 0 elsewhere.
		int num = questObjective.obj_reward.DrawOnDialog(this.scene, false, true);
		if (GlobalPrefs.retina_phone)
		{
			if (num == 3)
			{
				this.scene.GetElementByName("iback_1").spacing_hor = -126;
			}
			else if (num == 2)
			{
				this.scene.GetElementByName("iback_1").spacing_hor = -68;
			}
			else if (num == 1)
			{
				this.scene.GetElementByName("iback_1").spacing_hor = 0;
			}
		}
		else if (num == 3)
		{
			this.scene.GetElementByName("iback_1").spacing_hor = -93;
		}
		else if (num == 2)
		{
			this.scene.GetElementByName("iback_1").spacing_hor = -43;
		}
		else if (num == 1)
		{
			this.scene.GetElementByName("iback_1").spacing_hor = 0;
		}
		this.scene.UpdatePosition();
		this.InitSharingButtons(false);
		// The share button and text become the GET_REW button that calls Close, and the normal
		// close button is hidden.
		SOLRADORElement expr_25B = this.scene.GetElementByName("btn_share");
		SOLRADORElement solraDorElement = this.scene.GetElementByName("txt_share");
		bool result = true;
		bool flag = result;
		solraDorElement.visible = result;
		expr_25B.visible = flag;
		this.scene.GetElementByName("txt_share").SetText(GJL.L("GET_REW"));
		this.scene.GetElementByName("close").visible = false;
		this.scene.AddListener("btn_share", new CallableAction(Close));
		this.InitSharFbButtons(new CallableAction(OnFbShare));
		// The reward is granted here at open, so closing the dialog grants nothing more.
		MainGame.player.AddRes(questObjective.obj_reward, false);
		MainGame.player.achievment_progress.SetAchievementProgress(ach.id, state, 1f);
		Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("[gpgs] Report achievements: ", ach.description.name), "; id: "), ach.description.gpgs_id));
		// The count of objectives is passed as the progress value for the Google Play Games
		// achievement.
		GpgsAchievements.SetAchievementProgress(ach.description.gpgs_id, ach.description.objectives.Count, false);
		StatEngine.OnGameAttribute("achievement", RuntimeServices.op_Addition(ach.id, string.Empty), 1, true);
	}
	[NonSerialized]
	private static bool share_fb = true;
	[NonSerialized]
	private static bool share_twitter = true;
	public virtual void OnFbShare()
	{
		GJSocial.PostFBStream(GJSocial.FB_POST_NEWACH, this.ach_id);
		this.Close();
	}
	public static void OpenWindow(int grade, Quest ach)
	{
		new NewAchievement(ach, grade);
	}
	public override void Close()
	{
		this.closing = true;
		base.Close();
		visible = false;
	}
	protected override void CloseDone()
	{
		base.CloseDone();
		// This reads NewAchievement.me.ac, so me must still be set until this line runs.
		GJSocial.SilentPostAchievementComplete(NewAchievement.me.ac);
		NewAchievement.me = null;
		visible = false;
	}
}
