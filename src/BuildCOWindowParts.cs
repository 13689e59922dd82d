using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The resource slots of the build window: slot N (1..3) shows one thing the phase needs
/// ("iback_N", "icon_N", "txt_N" as have/need, "ok_N" when there is enough); while it is
/// missing, its button "dbtn_N" shows the crystal price ("dtxt_N") and buys the missing part.
/// A friend's help that the phase needs is bought the same way, or asked of friends.
/// </summary>
public partial class BuildCOWindow
{
	[System.NonSerialized] public static int SLOTS = 3;

	private void Redraw()
	{
		if (scene == null)
			return;
		reslist = res != null ? res.GetResourcesDescription() : new List<GameResDescription>();
		CityObjectPhase phase = co.waiting_for_swap_sprites ? co.GetNextBuildPhase() : co.GetCurBuildPhase();
		if (phase != null)
			phase.AddFriendToResDescription(reslist);
		// The friends that have helped fill the friend slots in turn.
		int helped = co.approved_friends.count;
		foreach (GameResDescription d in reslist)
		{
			if (d.type == GameResDescription.T_FRIENDS && helped > 0)
			{
				d.cur_amount = 1;
				helped--;
			}
		}

		donate_prices = DrawResSlots(scene, reslist);
		// A friend slot's icon asks friends for help, of the phase's friend type (the friend
		// slots come first, the phase's last friend first); an item slot's icon shows where the
		// item is made.
		for (int i = 1; i <= SLOTS && i <= reslist.Count; i++)
		{
			int n = i;
			if (reslist[i - 1].type == GameResDescription.T_FRIENDS)
			{
				int type = phase.all_friend_build_list[phase.friends_need_count - i].friend_type;
				scene.AddListener("icon_" + i, new CallableAction(delegate { RequestFrind(n, type); }));
			}
			else if (reslist[i - 1].type == GameResDescription.T_ITEM)
				scene.AddListener("icon_" + i, new CallableAction(delegate { ShowInfo(n); }));
		}
	}

	/// <summary>
	/// Draws the resource slots of a build-like window (this one and the junk window) and gives
	/// each slot's crystal price, 0 for an unused slot.
	/// </summary>
	public static List<int> DrawResSlots(SOLRADORScene scene, List<GameResDescription> reslist)
	{
		List<int> donate_prices = new List<int>();
		for (int i = 1; i <= SLOTS; i++)
		{
			bool used = i <= reslist.Count;
			scene.SetItemsVisible(new string[] {"iback_" + i, "icon_" + i, "txt_" + i}, used);
			if (!used)
			{
				scene.SetItemsVisible(new string[] {"ok_" + i, "dbtn_" + i, "dtxt_" + i, "buy_" + i}, false);
				donate_prices.Add(0);
				continue;
			}
			GameResDescription d = reslist[i - 1];
			int price = (int)Mathf.Ceil(d.buy_need_price);
			donate_prices.Add(price);
			bool enough = d.is_enough;
			scene.GetElementByName("icon_" + i).SetIcon(d);
			scene.GetElementByName("txt_" + i).SetText(Mathf.Min(d.cur_amount, d.need_amount) + "/" + d.need_amount);
			scene.GetElementByName("txt_" + i).SetTextEnoughColor(d.ToGameRes());
			scene.GetElementByName("ok_" + i).visible = enough;
			scene.SetItemsVisible(new string[] {"dbtn_" + i, "dtxt_" + i, "buy_" + i}, !enough);
			if (!enough)
				scene.GetElementByName("dtxt_" + i).SetText(GJL.CHAR_CRI + " " + price);
		}
		return donate_prices;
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
		StatCriSpend stat = new StatCriSpend("buildco_buyres_" + d.GetStatClassificator(), d.need_amount - d.cur_amount);
		if (d.type == GameResDescription.T_FRIENDS)
		{
			MainGame.player.SpendRes(stat, price, new CallableAction(OnFriendDonate));
			return;
		}
		GameResDescription missing = new GameResDescription(d.type);
		missing.item_id = d.item_id;
		missing.need_amount = d.need_amount - d.cur_amount;
		GameRes bought = missing.ToGameRes();
		MainGame.player.SpendRes(stat, price, new CallableAction(delegate { OnDonate(bought); }));
	}
}
