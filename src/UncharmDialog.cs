using System;
using UnityEngine;

/// <summary>
/// The window of a charmed (idle, asleep) building (scene "uncharm_dlg"): the price to wake it
/// (the phase's all_uncharm_price) and how long waking takes (all_uncharm_time). Its button pays
/// and starts the uncharm (CityObject.StartUncharm); the building wakes when the time is over
/// (R_COCharm).
/// </summary>
[Serializable]
public class UncharmDialog
{
	[NonSerialized] public static SOLRADORScene scene_uncharm;
	/// <summary>
	/// The uncharm button, which also closes the window; the tutorial arrow "uncharm" points at it.
	/// </summary>
	[NonSerialized] public static SOLRADORElement uncharm_close_el;
	[NonSerialized] public static UncharmDialog me;

	private CityObject co;

	public UncharmDialog(CityObject co)
	{
		if (scene_uncharm != null)
			CloseImmidiate();
		SOLRADOREngine.CheckModal();
		this.co = co;
		me = this;

		CityObjectPhase phase = co.GetCurBuildPhase();
		scene_uncharm = SOLRADOREngine.DrawScene("uncharm_dlg", 0, 0, 1);
		BigDialog.cur_scene = scene_uncharm;
		uncharm_close_el = scene_uncharm.GetElementByName("button");

		scene_uncharm.AddListener("close", new CallableAction(OnClose), true);
		scene_uncharm.AddListener("button", new CallableAction(OnUncharmPressed));

		scene_uncharm.GetElementByName("txt_header").SetText(GJL.L(co.data.all_name));
		scene_uncharm.GetElementByName("txt_desc").SetText(GJL.L("UNCHARM_TXT"));
		scene_uncharm.GetElementByName("txt_button").SetText(GJL.L("UNCHARM_BTN"));
		scene_uncharm.GetElementByName("txt_time").SetText(GameGUI.FormatTime(phase != null ? phase.all_uncharm_time : 0));

		int n = 1;
		if (phase != null && phase.all_uncharm_price != null)
			n = phase.all_uncharm_price.DrawNeedOnSmallIconDialog(scene_uncharm, "price_", true);
		for (; scene_uncharm.IsElementPresent("price_i_" + n); n++)
		{
			scene_uncharm.GetElementByName("price_i_" + n).visible = false;
			scene_uncharm.GetElementByName("price_txt_" + n).visible = false;
		}

		SOLRADOREngine.SetModal(new CallableAction(CloseImmidiate));
		scene_uncharm.AnimateFX(SOLRADORScene.FX_ZOOM_IN, GameGUI.APPEAR_HINT_ZOOM_ANIMATION_TIME);
		Sound.Play(Sound.SND_OPEN_DIALOG);
	}

	private void OnUncharmPressed()
	{
		CityObjectPhase phase = co.GetCurBuildPhase();
		GameRes price = phase != null ? phase.all_uncharm_price : null;
		GameGUI.HideTutorialArrowGUI("uncharm");
		MainGame.player.SpendRes(new StatCriSpend("uncharm_" + co.data.all_id, 1), price, new CallableAction(OnUncharmPaid));
	}

	private void OnUncharmPaid()
	{
		co.StartUncharm();
		co.SetObjectTypeCollectionDirty();
		OnClose();
	}

	private void OnClose()
	{
		if (scene_uncharm == null)
			return;
		me = null;
		scene_uncharm.AnimateFX(SOLRADORScene.FX_ZOOM_OUT, GameGUI.APPEAR_HINT_ZOOM_OUT_ANIMATION_TIME, new CallableAction(CloseImmidiate));
		Sound.Play(Sound.SND_CLOSE_DIALOG_DOWN);
	}

	private static void CloseImmidiate()
	{
		if (scene_uncharm == null)
			return;
		SOLRADOREngine.RemoveScene(scene_uncharm);
		scene_uncharm = null;
		uncharm_close_el = null;
		me = null;
		SOLRADOREngine.UnsetModal();
	}
}
