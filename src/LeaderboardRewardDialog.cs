/*
 * Shows the reward the player earned on the current leaderboard and grants it when the dialog
 * closes. The constructor takes the pending reward from the static res or, if that is empty, asks
 * the leaderboards for one. With no reward it closes at once. Otherwise it fills the "level_up"
 * scene with either the placement or the score, draws the reward items, and starts fireworks and a
 * sound. Close gives res to the player, clears it, clears the local leaderboards once the current
 * one is finished, and resets the static visible flag.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
using Boo.Lang.Runtime;
[Serializable]
public class LeaderboardRewardDialog : BigDialog
{
	[NonSerialized]
	public static LeadreBordRew res;
	[NonSerialized]
	public static bool visible;
	public LeaderboardRewardDialog()
	{
		Debug.Log(MainGame.player.leaderbords.cur_leaderbord);
		// res is static, so a reward already held there is kept instead of being fetched again.
		if (RuntimeServices.EqualityOperator(res, null))
		{
			res = MainGame.player.leaderbords.GetCurPosReward();
		}
		// With no reward, Close runs straight away; it adds nothing because res is null, but still
		// runs the finished-leaderboard check.
		if (RuntimeServices.EqualityOperator(res, null))
		{
			Debug.Log("Close");
			this.Close();
		}
		else
		{
			visible = true;
			this.DrawScene("level_up");
			this.scene.GetElementByName("txt_1").SetText(GJL.L("LEADER_REW_HDR"));
			// A score_count of -1 marks a placement reward. That case checks the take-place quest
			// objective and shows the position; any other value shows the score.
			if (res.score_count == -1)
			{
				MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_TAKEPLACE_LEADER, MainGame.player.leaderbords.cur_leaderbord.position);
				this.scene.GetElementByName("level").SetText(GJL.L("LEADER_REW_POSITION"));
				this.scene.GetElementByName("numb_level").SetText(RuntimeServices.op_Addition(MainGame.player.leaderbords.cur_leaderbord.position, string.Empty));
			}
			else
			{
				this.scene.GetElementByName("level").SetText(GJL.L("LEADER_REW_SCORE"));
				this.scene.GetElementByName("numb_level").SetText(RuntimeServices.op_Addition(MainGame.player.leaderbords.cur_leaderbord.score, string.Empty));
			}
			this.scene.GetElementByName("txt_2").SetText(GJL.L("LEADER_REW_MAIN_TEXT"));
			this.scene.GetElementByName("txt_share").SetText(GJL.L("SHARE"));
			// The Facebook share elements may be missing from the scene, so each is hidden only
			// when it is found.
			if (!RuntimeServices.EqualityOperator(this.scene.GetElementByName("btn_share_fb"), null))
			{
				this.scene.GetElementByName("btn_share_fb").visible = false;
			}
			if (!RuntimeServices.EqualityOperator(this.scene.GetElementByName("txt_share_fb"), null))
			{
				this.scene.GetElementByName("txt_share_fb").visible = false;
			}
			// DrawOnDialog returns a count. On retina phones, counts of 3, 2 and 1 set the
			// "iback_1" spacing to -114, -57 and 0; any other count leaves it unchanged.
			int num = res.rew.rew.DrawOnDialog(this.scene, false, true);
			if (GlobalPrefs.retina_phone)
			{
				if (num == 3)
				{
					this.scene.GetElementByName("iback_1").spacing_hor = -114;
				}
				else if (num == 2)
				{
					this.scene.GetElementByName("iback_1").spacing_hor = -57;
				}
				else if (num == 1)
				{
					this.scene.GetElementByName("iback_1").spacing_hor = 0;
				}
			}
			GJGameEngine.is_enabled = true;
			LevelUpDialog.LevelUpFireworks();
			Sound.Play(Sound.SND_LEVEL_UP);
			this.InitSharingButtons(false);
			// Flooring Random.Range(1f, 6.99f) gives 1 to 6, so the picture is one of lvl_1 to
			// lvl_6.
			int frameNum = (int)Mathf.Floor(UnityEngine.Random.Range(1f, 6.99f));
			this.scene.GetElementByName("picture").SetSprite(RuntimeServices.op_Addition("lvl_", frameNum));
		}
	}
	public static void OpenWindow()
	{
		new LeaderboardRewardDialog();
	}
	protected override void ShowDone()
	{
		base.ShowDone();
		MainGame.player.SerializeAndSave(false);
	}
	public override void Close()
	{
		base.Close();
		Particles.KillTempParticles();
		// Clearing res after granting makes the next dialog fetch a fresh reward instead of
		// granting this one again.
		if (!RuntimeServices.EqualityOperator(res, null))
		{
			MainGame.player.AddRes(res.rew.rew, false);
		}
		res = null;
		if (MainGame.player.leaderbords.cur_leaderbord.leaderbord_info.IsFinished())
		{
			MainGame.player.leaderbords.ClearLoacalLeaderbords();
		}
		visible = false;
	}
}
