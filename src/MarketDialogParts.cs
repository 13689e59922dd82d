using System;
using System.Collections.Generic;

/// <summary>
/// The market window (scene "marketplace"): one "marketplace_item" tile per order of the market,
/// ITEM_COLS tiles a row; a tile's "button" sells the order, "btn_refresh" renews all orders for
/// the market's refresh price. A tile's "rnd_icon" shows the random extra the sale may give.
/// </summary>
public partial class MarketDialog
{
	public MarketDialog(COMarket co)
	{
		me = this;
		this.co = co;
		items = new List<SOLRADORScene>();
		DrawScene("marketplace", false);
		if (scene == null)
		{
			me = null;
			return;
		}
		if (item_prefab == null)
			item_prefab = SOLRADOREngine.GetSceneByName("marketplace_item");

		scene.GetElementByName("txt_header").SetText(GJL.L(co.data.all_name));
		scene.GetElementByName("txt_refresh").SetText(GJL.L("MARKET_REFRESH"));
		List<GameResDescription> rp = co.data.market_refresh_price != null ? co.data.market_refresh_price.GetResourcesDescription() : new List<GameResDescription>();
		if (rp.Count > 0)
			rp[0].DrawOnInterface(scene, "refresh_icon", "txt_refresh_price");
		else
			scene.SetItemsVisible(new string[] {"refresh_icon", "txt_refresh_price"}, false);
		scene.AddListener("btn_refresh", new CallableAction(TryRefreshAllOrders));

		if (co.orders_list.Count == 0)
			co.RefreshOrders();
		RedrawOrders();
		StartAppearAnimation();
	}

	/// <summary>
	/// Draws every order of the market in its tile; tiles are made the first time.
	/// </summary>
	public virtual void RedrawOrders()
	{
		if (scene == null)
			return;
		while (items.Count < co.orders_list.Count)
		{
			int n = items.Count;
			SOLRADORScene s = SetItem(false, n % ITEM_COLS, n / ITEM_COLS);
			SOLRADORElement btn = s.GetElementByName("button");
			s.AddListener("button", new CallableAction(delegate { OnItemClicked(n, btn); }));
		}
		for (int i = 0; i < items.Count; i++)
		{
			items[i].visible = i < co.orders_list.Count;
			if (i < co.orders_list.Count)
				FillOrder(items[i], co.orders_list[i]);
		}
	}

	/// <summary>
	/// icon_chance lists the icons of the random extras ("icon" or "icon:chance", comma
	/// separated); the first is shown, and tapping it tells about the random drop.
	/// </summary>
	private void SetRandomItemIcons(SOLRADORScene item, string icon_chance)
	{
		string icon = FirstIcon(icon_chance);
		item.GetElementByName("rnd_icon").visible = icon != string.Empty;
		if (icon == string.Empty)
			return;
		item.GetElementByName("rnd_icon").SetSprite(icon);
		item.AddListener("rnd_icon", new CallableAction(delegate { OnRandomItemClick(icon); }));
	}

	public static string FirstIcon(string icon_chance)
	{
		if (icon_chance == null)
			return string.Empty;
		foreach (string part in icon_chance.Split(','))
		{
			string name = part.Split(':')[0].Trim();
			if (name != string.Empty)
				return name;
		}
		return string.Empty;
	}
}
