/*
 * Shows the level-up dialog in the "level_up" scene and grants the income for the player's level
 * when it closes. The constructor sets visible and calls DoInit. DoInit looks up and draws the
 * income, fills the texts, logs stats, and then calls CommonInit. CommonInit starts fireworks and
 * a sound, and turns the share button into the only way out, wired to Close. Both init methods are
 * virtual, so a subclass can replace either one. Close adds res to the player and silently posts
 * the level-up.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
using Boo.Lang.Runtime;
[Serializable]
public class LevelUpDialog : BigDialog
{
	private GameRes res;
	[NonSerialized]
	public static bool visible;
	public LevelUpDialog()
	{
		visible = true;
		this.DoInit();
	}
	protected virtual void DoInit()
	{
		this.DrawScene("level_up");
		this.scene.GetElementByName("txt_1").SetText(GJL.L("LVL_UP_HDR"));
		this.scene.GetElementByName("level").SetText(GJL.L("LVL_UP_LEVEL"));
		this.scene.GetElementByName("numb_level").SetText(RuntimeServices.op_Addition(MainGame.player.level, string.Empty));
		this.scene.GetElementByName("txt_2").SetText(GJL.L("LVL_UP_MAIN_TEXT"));
		// The income index is level - 2, clamped at 0. For example, level 5 reads levels[3], and
		// level 1 (index -1) reads levels[0].
		int num = MainGame.player.level - 2;
		if (num < 0)
		{
			num = 0;
		}
		this.res = MainGame.game_data.levels[num].levelup_income;
		// On retina phones, 3, 2 or 1 drawn rewards set the "iback_1" spacing to -114, -57 or 0.
		int num2 = this.res.DrawOnDialog(this.scene, false, true);
		if (GlobalPrefs.retina_phone)
		{
			if (num2 == 3)
			{
				this.scene.GetElementByName("iback_1").spacing_hor = -114;
			}
			else if (num2 == 2)
			{
				this.scene.GetElementByName("iback_1").spacing_hor = -57;
			}
			else if (num2 == 1)
			{
				this.scene.GetElementByName("iback_1").spacing_hor = 0;
			}
		}
		this.CommonInit();
		StatEngine.OnLevelStatus(false);
		GJStats.LogNewLevel(MainGame.player.level);
		int frameNum = (int)Mathf.Floor(UnityEngine.Random.Range(1f, 6.99f));
		this.scene.GetElementByName("picture").SetSprite(RuntimeServices.op_Addition("lvl_", frameNum));
		// Reaching level 3 makes the "main_2" element of the main HUD start blinking.
		if (MainGame.player.level == 3)
		{
			GameGUI.scene_main.GetElementByName("main_2").blinking = true;
		}
	}
	protected virtual void CommonInit()
	{
		GJGameEngine.is_enabled = true;
		LevelUpDialog.LevelUpFireworks();
		Sound.Play(Sound.SND_LEVEL_UP);
		this.InitSharingButtons(false);
		// The share button and its text are both made visible and labelled GET_REW, and the normal
		// close button is hidden. Pressing it therefore calls Close, which grants the reward.
		SOLRADORElement expr_28 = this.scene.GetElementByName("btn_share");
		SOLRADORElement solraDorElement = this.scene.GetElementByName("txt_share");
		bool result = true;
		bool flag = result;
		solraDorElement.visible = result;
		expr_28.visible = flag;
		this.scene.GetElementByName("txt_share").SetText(GJL.L("GET_REW"));
		this.scene.GetElementByName("close").visible = false;
		this.scene.AddListener("btn_share", new CallableAction(Close));
		this.InitSharFbButtons(new CallableAction(OnFbShare));
	}
	public virtual void OnFbShare()
	{
		GJSocial.PostFBStream(GJSocial.FB_POST_LVLUP, MainGame.player.level);
		this.Close();
	}
	public static void OpenWindow()
	{
		new LevelUpDialog();
	}
	protected override void ShowDone()
	{
		base.ShowDone();
		MainGame.player.SerializeAndSave(false);
	}
	/// <summary>
	/// Plays three bursts: one now, one after 1 second and one after 2 seconds.
	/// </summary>
	public static void LevelUpFireworks()
	{
		Particles.LevelUpFireworks();
		GJGameEngine._me.AddTimer(1f, null, Particles.LevelUpFireworks);
		GJGameEngine._me.AddTimer(2f, null, Particles.LevelUpFireworks);
	}
	public override void Close()
	{
		base.Close();
		Particles.KillTempParticles();
		// res was set in DoInit, and every Close adds it, including a close that comes through
		// OnFbShare.
		MainGame.player.AddRes(this.res, false);
		visible = false;
		GJSocial.SilentPostLevelUp(MainGame.player.level);
	}
}
