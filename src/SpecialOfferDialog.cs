using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A special offer (scene "special_offer"): its header and time left, and one "special_offer_item"
/// card per product not sold out, ITEMS_INTERVAL apart. A product priced in crystals or coins is
/// paid from the player's resources and given at once; a store product goes through the billing,
/// which gives it when the payment comes back (AtomDonatePrice.GiveItToPlayerOnDialogClose); either
/// is reported to the server (RefFactory.BuyOffer), whose offer list counts it; the video offer
/// plays a rewarded video and gives its drop when it was watched to the end. Opened from the
/// bank, the bank opens again when this closes.
/// </summary>
[Serializable]
public class SpecialOfferDialog : BigDialog
{
	[NonSerialized] public static SpecialOfferDialog me;
	[NonSerialized] public static bool visible;
	[NonSerialized] public static bool called_from_bank;
	/// <summary>
	/// Product id the next OpenCurrentOffer opens (a quest's "find" hint).
	/// </summary>
	[NonSerialized] public static string default_soffer_id = string.Empty;

	[NonSerialized] public static int ITEMS_X = 20;
	[NonSerialized] public static int ITEMS_Y = 90;
	[NonSerialized] public static int ITEMS_INTERVAL = 300;

	[NonSerialized] private static SOLRADORScene item_prefab;

	private SpecialOffer offer;
	private List<SOLRADORScene> items = new List<SOLRADORScene>();
	private SOLRADORElement back;
	private int update_counter;

	public static void OpenCurrentOffer()
	{
		SpecialOffer so = null;
		if (default_soffer_id != null && default_soffer_id != string.Empty)
		{
			so = MainGame.game_data.GetSpecialOfferByOfferItemID(default_soffer_id);
			default_soffer_id = string.Empty;
		}
		if (so == null)
			so = MainGame.game_data.GetCurrentSpecialOffer();
		if (so != null)
			new SpecialOfferDialog(so, -1);
	}

	public static void OpenSpecificOffer(int exclusive_id, int offer_id)
	{
		SpecialOffer so = MainGame.game_data.GetSpecialOfferByID(exclusive_id);
		if (so == null || so.products == null || so.products.Count == 0)
			return;
		int n = -1;
		for (int i = 0; i < so.products.Count; i++)
		{
			if (so.products[i] != null && so.products[i].id == offer_id + string.Empty)
				n = i;
		}
		new SpecialOfferDialog(so, n);
	}

	/// <summary>
	/// prod_n is the product the window opens at (-1: the first).
	/// </summary>
	public SpecialOfferDialog(SpecialOffer offer, int prod_n)
	{
		me = this;
		this.offer = offer;
		DrawScene("special_offer", false);
		if (scene == null)
		{
			me = null;
			return;
		}
		back = scene.GetElementByName("back");
		if (item_prefab == null)
			item_prefab = SOLRADOREngine.GetSceneByName("special_offer_item");

		scene.GetElementByName("txt_header").SetText(GJL.L(offer.header));
		UpdateTimer();

		int first = prod_n < 0 ? 0 : prod_n;
		int shown = 0;
		for (int i = 0; i < offer.products.Count; i++)
		{
			SpecialOfferItem item = offer.products[i];
			if (item == null || item.use_count >= item.total_count)
				continue;
			DrawItem(item, shown - first);
			shown++;
		}
		StartAppearAnimation();
		visible = true;
	}

	private void DrawItem(SpecialOfferItem item, int n)
	{
		SOLRADORScene s = item_prefab.Clone();
		items.Add(s);
		scene.LinkScene(s);
		SOLRADOREngine.DrawScene(s, back.x + ITEMS_X + n * ITEMS_INTERVAL, back.y + ITEMS_Y, 0.5f);
		s.CopyIndexCacheToPrefabScene(item_prefab);

		s.GetElementByName("txt_name").SetText(GJL.L(item.name));
		s.GetElementByName("txt_desc").SetText(GJL.L(item.description));
		if (item.icon_in_atlas)
			s.GetElementByName("icon").SetSprite(item.icon);
		else if (item.icon_img != null)
			s.GetElementByName("icon").SetSpriteFromAtlas(item.icon_img);

		string price;
		if (item.custom_type == SpecialOfferItem.CUST_TYPE_CRI_PRICE)
			price = GJL.CHAR_CRI + " " + item.price;
		else if (item.custom_type == SpecialOfferItem.CUST_TYPE_COIN_PRICE)
			price = GJL.CHAR_COINS + " " + item.price;
		else if (item.custom_type == SpecialOfferItem.CUST_TYPE_BRANDENGAGE)
			price = GJL.L("FREE");
		else
		{
			AtomDonatePrice p = MainGame.prices.GetProd(item.offer_id);
			price = p != null ? BankWindowNew.FixPriceString(p.price_str) : string.Empty;
		}
		s.GetElementByName("txt_price").SetText(price);
		s.GetElementByName("txt_button").SetText(GJL.L("BUY"));
		s.AddListener("button", new CallableAction(delegate { OnBuyPressed(item); }));
	}

	private void OnBuyPressed(SpecialOfferItem item)
	{
		if (!dialog_shown)
			return;
		if (item.custom_type == SpecialOfferItem.CUST_TYPE_CRI_PRICE || item.custom_type == SpecialOfferItem.CUST_TYPE_COIN_PRICE)
		{
			GameRes price = item.custom_type == SpecialOfferItem.CUST_TYPE_CRI_PRICE
				? new GameRes(0, 0, 0, 0, 0, item.price)
				: new GameRes(item.price, 0, 0, 0, 0, 0);
			MainGame.player.SpendRes(new StatCriSpend("soffer_" + item.id, 1), price, new CallableAction(delegate { GiveBought(item); }));
		}
		else if (item.custom_type == SpecialOfferItem.CUST_TYPE_BRANDENGAGE)
		{
			VideoOfferSystem vo = VideoOffers.GetAvailable();
			if (vo != null && item.use_count < item.total_count)
				vo.Show(new CallableAction(delegate { GiveVideoReward(item); }));
		}
		else
		{
			AtomDonatePrice.purchased_special_offer = item;
			PlayerPrefs.SetString("last_offer", item.offer_id);
			MainGame.billing.PurchaseProduct(item.offer_id);
		}
	}

	private void GiveBought(SpecialOfferItem item)
	{
		item.GiveReward(MainGame.player);
		item.use_count++;
		if (!offer.balance_offer)
			RefFactory.BuyOffer(item.id);
		MainGame.player.offers_bougt_list.Add(offer.id + string.Empty);
		MainGame.player.triggers.CheckGameTrigger(GameTrigger.TR_OFFER_BOUGHT, offer.id);
		MainGame.player.SetDirty();
		Close();
	}

	/// <summary>
	/// A video watched to the end: its drop, and one more of the day's videos seen ("shown_vo").
	/// </summary>
	private void GiveVideoReward(SpecialOfferItem item)
	{
		item.GiveReward(MainGame.player);
		item.use_count++;
		MainGame.player.unistorage.SetValue("shown_vo", (MainGame.player.unistorage.GetIntValueOrDefault("shown_vo", 0) + 1).ToString());
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_SEE_VIDEOOFFER, -1);
		MainGame.player.SetDirty();
	}

	private void UpdateTimer()
	{
		int left = offer.GetSecondsLeft();
		scene.GetElementByName("txt_timer").visible = left > 0;
		if (left > 0)
			scene.GetElementByName("txt_timer").SetText(GameGUI.FormatTime(left));
	}

	public static void Update()
	{
		if (!visible || me == null || me.scene == null)
			return;
		me.update_counter++;
		if (me.update_counter % 30 == 0)
			me.UpdateTimer();
	}

	public virtual void OnMouseDown()
	{
	}

	public override void Close()
	{
		base.Close();
		visible = false;
	}

	protected override void CloseDone()
	{
		base.CloseDone();
		items.Clear();
		visible = false;
		if (me == this)
			me = null;
		if (called_from_bank)
		{
			called_from_bank = false;
			WindowStacker.OpenWindow(new CallableAction(BankWindowNew.ShowBank));
		}
	}
}
