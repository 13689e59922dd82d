using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The hint over a building (scene "co_hint"). The main hint (main_hint true) tells what the
/// building is doing and how long it has left (building, upgrading, producing, ripening rent)
/// with a crystal button "btn_fasten" ("txt_crist") that finishes it at once; a building that can
/// be upgraded offers "btn_up" to switch to the upgrade hint. The other hint (main_hint false)
/// shows a running uncharm and its crystal price, or else the upgrade: its price ("up_i_N" /
/// "up_txt_N"), its time ("up_txt_time") and "btn_fasten" ("up_txt_btn") to pay and start it.
/// </summary>
public partial class CityObjectHint
{
	public CityObjectHint(CityObject co, bool main_hint)
	{
		if (scene != null)
			HideImmidiate();
		me = this;
		cur_co = co;
		using_minievent = false;
		hiding_hint = false;

		// Over the building from its bubble point on the screen (the GUI camera stays put, so without
		// ProgressBar's camera offset); Move keeps it there as the map moves.
		Vector2 at = ProgressBar.ScreenToGUI(Camera.main.WorldToScreenPoint(co.bubble_pos));
		scene = SOLRADOREngine.DrawScene("co_hint", at.x, at.y, 1);
		scene.AddListener("btn_fasten", new CallableAction(OnBtnFastenPressed));
		scene.GetElementByName("txt_header").SetText(GJL.L(co.data.all_name));
		SetHouseIcon(co.data);
		LockHint(false, null);
		scene.GetElementByName("btn_help").visible = false;

		bool uncharm = co.is_charmed && co.uncharm_processing;
		if (!main_hint && !uncharm && co.CanUpgrade())
			DrawUpgradeHint(co);
		else
			DrawTimeHint(co);

		// Its shown parts all on the screen, as near the bubble point as the screen allows.
		List<SOLRADORElement> shown = scene.elements.FindAll(e => e.visible);
		scene.FastMoveTo(Mathf.Clamp(at.x, -shown.Min(e => e.x), GlobalPrefs.screen_width - shown.Max(e => e.x + e.width)),
			Mathf.Clamp(at.y, -shown.Min(e => e.y), GlobalPrefs.screen_height - shown.Max(e => e.y + e.height)));
		scene.AnimateFX(SOLRADORScene.FX_ZOOM_IN, GameGUI.APPEAR_HINT_ZOOM_ANIMATION_TIME, null, false);
		Sound.Play(Sound.SND_OPEN_PAPER_DIALOG);
	}

	private void DrawTimeHint(CityObject co)
	{
		SwitchHintType(false);
		int left = 0;
		int cri = CANT_FASTEN;
		Action fasten = null;
		string desc = GJL.L(co.data.all_name);

		if (co.is_charmed && co.uncharm_processing)
		{
			left = co.GetUncharmLeftTime();
			CityObjectPhase ph = co.GetCurBuildPhase();
			cri = ph != null ? ph.all_uncharm_fast_price : CANT_FASTEN;
			fasten = co.DoForcedUncharm;
			desc = GJL.L("HINT_UNCHARM");
		}
		else if (co.build_is_in_progress)
		{
			left = co.GetBuildLeftTime();
			cri = CriOf(co.GetCurBuildPhase() != null ? co.GetCurBuildPhase().fasten_price : null);
			fasten = co.FastBuild;
			desc = GJL.L("HINT_BUILDING");
		}
		else if (co.upgrading)
		{
			left = co.GetUpgradeLeftTime();
			CityObjectPhase up = co.GetNextBuildPhase();
			cri = CriOf(up != null ? up.fasten_price : null);
			fasten = delegate
			{
				co.upgrade_start_time = GJCommon.current_timestamp - (up != null ? up.phase_time : 0) - 1;
				MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FAST_ACTION, co.id);
			};
			desc = GJL.L("HINT_UPGRADING");
		}
		else if (co is COProduct && (co as COProduct).product_in_progress)
		{
			COProduct pr = co as COProduct;
			left = pr.GetProductionLeftTime();
			cri = CriOf(pr.order_in_production != null ? pr.order_in_production.fasten_price : null);
			fasten = pr.FastOrder;
			desc = GJL.L(pr.order_in_production != null ? pr.order_in_production.name : co.data.all_name);
		}
		else if (co is COHouse && (co as COHouse).GetRentLeftTime() > 0)
		{
			COHouse h = co as COHouse;
			left = h.GetRentLeftTime();
			CityObjectPhase ph = co.GetCurBuildPhase();
			cri = CriOf(ph != null ? ph.house_rent_fasten : null);
			fasten = delegate
			{
				CityObjectPhase cp = h.GetCurBuildPhase();
				h.rent_start_time = GJCommon.current_timestamp - (cp != null ? cp.house_rent_time : 0) - 1;
				MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FAST_ACTION, h.id);
			};
			desc = GJL.L("HINT_RENT");
		}
		else
			cri = CANT_FASTEN;

		scene.GetElementByName("txt_hint_desc").SetText(desc);
		scene.GetElementByName("txt_hint_left").SetText(GJL.L("TIME_LEFT"));
		scene.GetElementByName("txt_time_left").SetText(GameGUI.FormatTime(left));

		bool can_fasten = cri != CANT_FASTEN && fasten != null && left > 0;
		scene.GetElementByName("btn_fasten").visible = can_fasten;
		scene.GetElementByName("crist_fasten").visible = can_fasten;
		scene.GetElementByName("txt_crist").visible = can_fasten;
		if (cri == 0)
			cri = FASTEN_IS_FREE;
		scene.GetElementByName("txt_crist").SetText(cri == FASTEN_IS_FREE ? GJL.L("FREE") : GJL.CHAR_CRI + " " + cri);
		if (can_fasten)
		{
			int price = cri == FASTEN_IS_FREE ? 0 : cri;
			btn_action = new CallableAction(delegate
			{
				MainGame.player.SpendRes(new StatCriSpend("fasten_" + co.data.all_id, 1), new GameRes(0, 0, 0, 0, 0, price), new CallableAction(delegate
				{
					fasten();
					co.SetObjectTypeCollectionDirty();
					Hide();
				}));
			});
		}

		bool can_up = !co.upgrading && !co.build_is_in_progress && !co.is_charmed && co.CanUpgrade();
		scene.GetElementByName("btn_up").visible = can_up;
		if (can_up)
			scene.AddListener("btn_up", new CallableAction(SwitchHintToUpgrade));
	}

	private void DrawUpgradeHint(CityObject co)
	{
		SwitchHintType(true);
		CityObjectPhase up = co.GetUpgradePhase();
		scene.GetElementByName("btn_up").visible = false;
		scene.GetElementByName("up_header").SetText(GJL.L("HINT_UPGRADE"));
		scene.GetElementByName("up_txt_btn").SetText(GJL.L("UPGRADE"));
		scene.GetElementByName("up_txt_time").SetText(GameGUI.FormatTime(up.phase_time));
		if (up.price != null)
			up.price.DrawNeedOnSmallIconDialog(scene, "up_", true);
		if (up.all_unlock_data != null && up.all_unlock_data.IsLocked(MainGame.player))
		{
			LockHint(true, up.all_unlock_data.last_lock_case);
			scene.GetElementByName("btn_fasten").visible = false;
			return;
		}
		scene.GetElementByName("btn_fasten").visible = true;
		btn_action = new CallableAction(delegate
		{
			co.Upgrade();
			Hide();
		});
	}

	private static int CriOf(GameRes price)
	{
		if (price == null)
			return CANT_FASTEN;
		return price.cri;
	}
}
