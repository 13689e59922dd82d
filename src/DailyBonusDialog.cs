using System;
using UnityEngine;

/// <summary>
/// The daily bonus (GUI scene "daily_bonus"): the prize of the current day of the streak
/// (GameData.daily_bonuses.GetCurDayBonuses), paid when the window closes. Player.CheckNewDay
/// marks a new day (MainGame.show_daily_bonus), AssetsVer.CheckForUpdate lets it show from level 2
/// (MainGame.can_show_daily_bonus) and Update opens it through the window stacker once nothing
/// else is shown.
/// </summary>
[Serializable]
public class DailyBonusDialog : BigDialog
{
	[NonSerialized]
	public static DailyBonusDialog me;
	private GameRes res;

	public DailyBonusDialog()
	{
		me = this;
		DrawScene("daily_bonus");
		DailyBonusData db = MainGame.game_data.daily_bonuses;
		res = db.GetCurDayBonuses();
		scene.GetElementByName("header").SetText(GJL.L("DAILY_BONUS_HDR"));
		scene.GetElementByName("txt").SetText(GJL.L("DAILY_BONUS_DAY", db.day_in_week));
		res.DrawOnDialog(scene, true, true);
		scene.GetElementByName("txt_take").SetText(GJL.L("GET_REW"));
		scene.GetElementByName("close").visible = false;
		scene.AddListener("btn_take", new CallableAction(Close));
		AddOnClosedListener(new CallableAction(OnTaken));
	}

	private void OnTaken()
	{
		res.ProcessDrop();
		MainGame.player.SerializeAndSave(false);
		me = null;
	}

	public static void ShowDialog()
	{
		new DailyBonusDialog();
	}

	public static void Update()
	{
		if (!MainGame.can_show_daily_bonus)
			return;
		if (WindowStacker.opened || GameScriptEngine.running.Count > 0 || BackgroundPictureCS.visible || SimpleWindow.me != null)
			return;
		MainGame.can_show_daily_bonus = false;
		MainGame.show_daily_bonus = false;
		WindowStacker.OpenWindow(new CallableAction(ShowDialog));
	}
}
