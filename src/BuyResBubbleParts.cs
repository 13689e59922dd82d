using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The "not enough" bubble (scene "sp_bubble_1"): what the player lacks for a spend
/// ("b_res_i_N"/"b_res_txt_N"), its crystal price ("b_res_cri_txt") and the buy button
/// "b_res_btn", which pays the crystals, adds what was missing and retries the spend.
/// A tap elsewhere closes it.
/// </summary>
public partial class BuyResBubble
{
	public BuyResBubble(StatCriSpend stat, GameRes res, Boo.Lang.ICallable on_done, bool need_spend_res, Vector2 pos)
		: base(string.Empty, string.Empty, string.Empty, null, false)
	{
		buy_desc = stat;
		res_needed = res;
		on_buy_func = on_done;
		this.need_spend_res = need_spend_res;
		pos_popup = pos;
		res_to_buy = GetMissingRes(res);
		price = new GameRes(0, 0, 0, 0, 0, GetCriPrice(res_to_buy));

		ShowBuyResContents(true);
		scene.GetElementByName("b_head_txt").SetText(GJL.L("NOT_ENOUGH_RES"));
		int amount = res_to_buy.DrawNeedLargeIconDialog(scene, "b_res_", false);
		for (int i = amount + 1; i <= 4; i++)
			scene.GetElementByName("info_" + i).visible = false;
		scene.GetElementByName("b_res_btn_txt").SetText(GJL.L("BUY"));
		scene.GetElementByName("b_res_cri_txt").SetText(GJL.CHAR_CRI + " " + price.cri);
		scene.AddListener("b_res_btn", new CallableAction(OnBuyRes), true);
		scene.AddLeftoverListener(new CallableAction(OnClosePressed));
		scene.AddListener("back", new CallableAction(OnClosePressed));
	}

	/// <summary>
	/// The part of need the player does not have.
	/// </summary>
	public static GameRes GetMissingRes(GameRes need)
	{
		GameRes missing = new GameRes();
		foreach (GameResDescription d in need.GetResourcesDescription())
		{
			if (d.is_enough)
				continue;
			GameResDescription m = new GameResDescription(d.type);
			m.item_id = d.item_id;
			m.need_amount = d.need_amount - d.cur_amount;
			missing.Add(m.ToGameRes());
		}
		return missing;
	}

	/// <summary>
	/// Crystals for all of res, bought from nothing.
	/// </summary>
	public static int GetCriPrice(GameRes res)
	{
		int cri = 0;
		foreach (GameResDescription d in res.GetResourcesDescription())
		{
			d.cur_amount = 0;
			cri += (int)Mathf.Ceil(d.buy_need_price);
		}
		return cri;
	}
}
