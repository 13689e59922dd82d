/*
 * Lays out the market's order cards and handles exchanging items for the order's price. Each card
 * is a clone of the static item_prefab, placed on a grid relative to the "back" element and linked
 * into the dialog scene. The items list matches co.orders_list by index. FillOrder shows one
 * order: item, owned versus needed count, price, and either the exchange button or a refresh lock.
 * UpdateLock walks the cards to update countdowns and redraws when a locked order becomes ready.
 * OnItemClicked performs a sale. The static me refers to the open dialog and is cleared in
 * CloseDone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityScript.Lang;
using UnityEngine;
using Boo.Lang.Runtime;
[Serializable]
public partial class MarketDialog : BigDialog
{
	public COMarket co;
	protected List<SOLRADORScene> items;
	[NonSerialized]
	private static SOLRADORScene item_prefab;
	[NonSerialized]
	public static MarketDialog me;
	[NonSerialized]
	private static int ITEM_ROWS = 2;
	[NonSerialized]
	private static int ITEM_COLS = 2;
	[NonSerialized]
	public static int ITEM_WIDTH = 295;
	[NonSerialized]
	public static int ITEM_HEIGHT = 242;
	[NonSerialized]
	public static int ITEMS_X = 15;
	[NonSerialized]
	public static int ITEMS_Y = 87;
	/// <summary>
	/// The grid origin is the "back" element offset by ITEMS_X and ITEMS_Y. Column x and row y step
	/// by ITEM_WIDTH and ITEM_HEIGHT times retina_factor. For example, with x=1, y=0 and
	/// retina_factor 1, the card is drawn at (back.x+15+295, back.y+87).
	/// </summary>
	private SOLRADORScene SetItem(bool improve, int x, int y)
	{
		SOLRADORScene solraDorScene = null;
		int num = (int)(this.scene.GetElementByName("back").x + MarketDialog.ITEMS_X);
		int num2 = (int)(this.scene.GetElementByName("back").y + MarketDialog.ITEMS_Y);
		solraDorScene = item_prefab.Clone();
		// The card is added to items before drawing, so its position in the list is its order
		// index.
		this.items.Add(solraDorScene);
		this.scene.LinkScene(solraDorScene);
		SOLRADOREngine.DrawScene(solraDorScene, MarketDialog.ITEM_WIDTH * x * GlobalPrefs.retina_factor + num, MarketDialog.ITEM_HEIGHT * y * GlobalPrefs.retina_factor + num2, 0.5f);
		solraDorScene.CopyIndexCacheToPrefabScene(item_prefab);
		return solraDorScene;
	}
	private void OnRandomItemClick(string random_items)
	{
		new SideFairyBubble(GJL.L("RANDON_DROP_DESC"), random_items, GJL.L("OK"), null, false);
	}
	public virtual void FillOrder(SOLRADORScene item, MarketOrder order)
	{
		order.need_redraw = false;
		bool flag = false;
		// A timer of -1 means the order is open. Any other value shows the lock overlay and
		// countdown and hides the exchange button.
		if (order.timer != -1)
		{
			flag = true;
		}
		item.GetElementByName("lock").visible = flag;
		item.GetElementByName("lock_timer").visible = flag;
		item.GetElementByName("lock_txt").visible = flag;
		item.GetElementByName("lock_clock").visible = flag;
		item.GetElementByName("button").visible = !flag;
		item.GetElementByName("txt_button").visible = !flag;
		if (flag)
		{
			item.GetElementByName("lock_txt").SetText(GJL.L("REFRESH_IN"));
		}
		item.GetElementByName("txt_expenses").SetText(GJL.L("MARKET_REW"));
		item.GetElementByName("txt_button").SetText(GJL.L("EXCHANGE"));
		GameItem item2 = MainGame.game_data.GetItem(order.order.item_id);
		item.GetElementByName("item_name").SetText(GJL.L(item2._name));
		// Shows owned/needed, for example "3/5" when the player has 3 of the 5 required.
		item.GetElementByName("item_count").SetText(RuntimeServices.op_Addition(RuntimeServices.op_Addition(MainGame.player.resources.GetItemsCount(order.order.item_id), "/"), order.count));
		item.GetElementByName("ord_icon").SetSprite(item2.icon);
		GameRes gameRes = new GameRes(order.order.item_id, order.count);
		GameRes realPrice = order.GetRealPrice();
		// Clicking the item info closes the market.
		gameRes.DrawOnItemInfo(item, delegate
		{
			this.Close();
		});
		List<GameResDescription> resourcesDescription = realPrice.GetResourcesDescription();
		// The loop runs once, so only the first price entry is drawn into icon_1/txt_ic_1. A price
		// with no entries hides both.
		for (int i = 0; i < 1; i++)
		{
			if (resourcesDescription.Count <= i)
			{
				item.GetElementByName("icon_" + (i + 1)).visible = false;
				item.GetElementByName("txt_ic_" + (i + 1)).visible = false;
			}
			else
			{
				resourcesDescription[i].DrawOnInterface(item, "icon_" + (i + 1), "txt_ic_" + (i + 1));
			}
		}
		this.SetRandomItemIcons(item, order.rew.icon_chance);
	}
	public override void Close()
	{
		base.Close();
	}
	public virtual void UpdateLock()
	{
		// Nothing to update without an open dialog, a market object, or any cards.
		if (RuntimeServices.EqualityOperator(me, null) || RuntimeServices.EqualityOperator(this.co, null) || this.items.Count == 0)
		{
			return;
		}
		// num follows the card enumeration, so orders_list must be in the same order as items and
		// at least as long.
		int num = 0;
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(CollectionViews.GetArray(this.items));
		while (enumerator.MoveNext())
		{
			SOLRADORScene item = (SOLRADORScene)RuntimeServices.Coerce(enumerator.Current, typeof(SOLRADORScene));
			MarketOrder marketOrder = this.co.orders_list[num];
			// A refresh time of -1 means the order is ready. It is redrawn only when need_redraw
			// is set, and FillOrder clears that flag.
			if (marketOrder.GetRefreshTime() == -1)
			{
				if (marketOrder.need_redraw)
				{
					this.co.orders_list[num] = marketOrder;
					this.RedrawOrders();
				}
			}
			else
			{
				item.GetElementByName("lock_timer").SetText(marketOrder.AutoUpdateTimeHintListener());
				UnityRuntimeServices.Update(enumerator, item);
			}
			num++;
		}
	}
	private void OnItemClicked(int n, object obj)
	{
		// Clicks that arrive before the show animation finishes are ignored.
		if (!this.dialog_shown)
		{
			return;
		}
		SOLRADORElement element = obj as SOLRADORElement;
		MarketOrder order = this.co.orders_list[n];
		// The sale runs in the TryStorage callback. It rechecks that the player holds order.count
		// of the item. On success it swaps the items for the reward, charges the price, gives
		// feedback and stats, calls co.OnOrderSold, and redraws. Otherwise it plays a failure
		// sound and shows a red popup.
		MainGame.player.TryStorage(order.GetRealPrice(), delegate
		{
			if (order.count <= MainGame.player.resources.GetItemsCount(order.order.item_id))
			{
				MainGame.player.resources.RemoveItem(order.order.item_id, order.count, false);
				MainGame.player.resources.AddItems(order.rew.items, RemoteController.IDS_ITEMS);
				MainGame.player.BuyProduct(order.GetRealPrice(), new StatMarketSell(order.order.item_id + order.rew.items));
				Sound.Play(Sound.SND_PLAYER_SOLD);
				// The popup position is the clicked element's x/y plus its parent scene's x/y.
				new GJFastPopup("ok", GJL.L("MRKT_BTN_SOLD"), element.x + element.GetParentScene().x, element.y + element.GetParentScene().y, 1f, 0.5f, 70, 15, 25f, 25f, GJCommons.RGB(28, 99, 19), Color.white, 3);
				Particles.AddAnimatedObject(order.GetRealPrice(), "particle_sprite", element.GetCenterPoint(), 0.6f, new Vector2(50f, 50f));
				MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_MARKET_SALE, order.order);
				StatEngine.OnGameAttribute("market", order.order.item_id, 1);
				this.co.OnOrderSold(order);
				this.RedrawOrders();
			}
			else
			{
				Sound.Play(Sound.SND_PLAYER_FAILED);
				new GJFastPopup("close", GJL.L("MRKT_BTN_NEEDMORE"), element.x + element.GetParentScene().x, element.y + element.GetParentScene().y, 1f, 0.5f, 70, 15, 25f, 25f, GJCommons.RGB(137, 23, 23), Color.white, 3);
			}
		}
		, null);
	}
	private void TryRefreshAllOrders()
	{
		// The refresh costs market_refresh_price, and the orders refresh only inside the SpendRes
		// callback.
		MainGame.player.SpendRes(new StatCriSpend("refreshmarket", 1), this.co.data.market_refresh_price, delegate
		{
			this.RefreshAllOrders();
		});
	}
	private void RefreshAllOrders()
	{
		this.co.RefreshOrders();
		this.RedrawOrders();
	}
	protected override void CloseDone()
	{
		// Ends single-interaction mode on the main scene and clears me only after the close
		// animation.
		GameGUI.scene_main.SetSingleInteractionMode(string.Empty);
		base.CloseDone();
		MarketDialog.me = null;
	}
}
