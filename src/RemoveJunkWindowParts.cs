using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The resource slots of the junk window, as in the build window: slot N (1..3) shows one thing
/// the clearing needs ("iback_N", "icon_N", "txt_N", "ok_N"); while it is missing, "dbtn_N" shows
/// the crystal price ("dtxt_N") and buys the missing part.
/// </summary>
public partial class RemoveJunkWindow
{
	private void Redraw()
	{
		if (scene == null)
			return;
		reslist = res != null ? res.GetResourcesDescription() : new List<GameResDescription>();
		donate_prices = BuildCOWindow.DrawResSlots(scene, reslist);
	}

	/// <summary>
	/// Buys what slot n (1-based) lacks with crystals.
	/// </summary>
	private void OnDonateButtonClicked(int n)
	{
		if (reslist == null || n < 1 || n > reslist.Count)
			return;
		GameResDescription d = reslist[n - 1];
		if (d.is_enough)
			return;
		GameRes price = new GameRes(0, 0, 0, 0, 0, donate_prices[n - 1]);
		StatCriSpend stat = new StatCriSpend("removejunk_buyres_" + d.GetStatClassificator(), d.need_amount - d.cur_amount);
		GameResDescription missing = new GameResDescription(d.type);
		missing.item_id = d.item_id;
		missing.need_amount = d.need_amount - d.cur_amount;
		GameRes bought = missing.ToGameRes();
		MainGame.player.SpendRes(stat, price, new CallableAction(delegate { OnDonate(bought); }));
	}
}
