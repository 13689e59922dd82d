using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bank's window (scene "bank_new"): two tabs, crystals ("tab_cri") and coins ("tab_coins"),
/// each listing the packs of the payment server's price list (DonatePrices) in the rows
/// "prod_name_N", "prod_price_N", "btn_N" and the bonus mark "x_N" (N = 0..4, group
/// "prod_desc"); a row's button buys its pack through the billing. Until the prices are known the
/// window shows its loading text and waits for the connectivity check (InternetChecked).
/// </summary>
public partial class BankWindowNew
{
	[System.NonSerialized] public static int PROD_ROWS = 5;

	public BankWindowNew()
	{
		me = this;
		visible = true;

		if (!PlayerPrefs.HasKey("bank_open"))
		{
			PlayerPrefs.SetString("bank_open", GJCommon.current_timestamp + string.Empty);
			MainGame.player.triggers.CheckGameTrigger(GameTrigger.TR_BANK_FIRST_OPENING);
		}

		DrawScene("bank_new", false);
		if (scene == null)
		{
			me = null;
			visible = false;
			return;
		}

		scene.GetElementByName("header").SetText(GJL.L("HDR_BANK"));
		scene.GetElementByName("txt_tab_cri").SetText(GJL.L("BANK_TAB_CRI"));
		scene.GetElementByName("txt_tab_coins").SetText(GJL.L("BANK_TAB_COINS"));
		scene.GetElementByName("txt_sp_offer").SetText(GJL.L("FREE_CRYSTALS"));
		scene.AddListener("tab_cri", new CallableAction(OnCriTab));
		scene.AddListener("tab_coins", new CallableAction(OnCoinsTab));
		scene.AddListener("sp_offer", new CallableAction(OnFreeCrystalsClicked));
		scene.GetElementByName("sp_offer").blinking = blink_free_crystals;

		UpdateSpecialOfferVisibility();
		DrawOffer();

		if (MainGame.prices.has_data)
			DrawBank(open_on_tab);
		else
		{
			// The ping's answer (InternetChecked) draws the bank, or shows the internet problem.
			wait_internet_check = true;
			SetBankWaiting();
			RefFactory.Ping();
		}

		StartAppearAnimation();
	}

	private void OnCriTab()
	{
		if (!wait_internet_check)
			DrawBank(TAB_CRI);
	}

	private void OnCoinsTab()
	{
		if (!wait_internet_check)
			DrawBank(TAB_COINS);
	}

	/// <summary>
	/// Shows the packs of the tab: crystal packs (TAB_CRI) or coin packs (TAB_COINS).
	/// </summary>
	public virtual void DrawBank(int tab)
	{
		if (scene == null)
		{
			visible = false;
			return;
		}
		open_on_tab = tab;
		wait_purchase = false;
		SetLoadingState(false);
		scene.GetElementByName("center_text").visible = false;

		string on_sprite = GlobalPrefs.retina_phone ? "i_button_pink_s_02" : "hint_button_down";
		string off_sprite = GlobalPrefs.retina_phone ? "i_button_yellow_s_02" : "hint_button";
		scene.GetElementByName("tab_cri").SetSprite(tab == TAB_CRI ? on_sprite : off_sprite);
		scene.GetElementByName("tab_coins").SetSprite(tab == TAB_COINS ? on_sprite : off_sprite);

		List<AtomDonatePrice> list = tab == TAB_CRI ? MainGame.prices.cri_price : MainGame.prices.coin_price;
		prod_list = list != null ? list : new List<AtomDonatePrice>();

		for (int i = 0; i < PROD_ROWS; i++)
		{
			bool used = i < prod_list.Count;
			scene.SetItemsVisible(new string[] {"prod_name_" + i, "prod_price_" + i, "btn_" + i}, used);
			scene.GetElementByName("x_" + i).visible = used && prod_list[i].bonus > 0;
			if (!used)
				continue;
			AtomDonatePrice p = prod_list[i];
			string what = tab == TAB_CRI ? GJL.CHAR_CRI : GJL.CHAR_COINS;
			// A timed bank sale multiplies a modifiable pack, as BillingManager gives it.
			int mod = p.modifing ? GamePresets.GetBestBankModifier(p.prod_id) : 1;
			scene.GetElementByName("prod_name_" + i).SetText(GJCommon.FormatInt(p.count * mod) + " " + what);
			scene.GetElementByName("prod_price_" + i).SetText(FixPriceString(p.price_str));
			string prod_id = p.prod_id;
			scene.AddListener("btn_" + i, new CallableAction(delegate { OnProductPressed(prod_id); }));
		}

		// The sale on the tab's packs that ends first: its multiplier and time left (UpdateBank).
		timer_preset = GamePresets.GetBestLowestTimeLeftPreset(prod_list.ConvertAll(p => p.prod_id));
		scene.SetItemsVisible(new string[] {"act", "act_x", "act_txt", "act_timer"}, timer_preset != null);
		if (timer_preset != null)
			scene.GetElementByName("act_txt").SetText("x" + timer_preset.bank_multiplyer);
	}

	private void OnProductPressed(string prod_id)
	{
		if (!dialog_shown || wait_purchase)
			return;
		wait_purchase = true;
		PurchaseProduct(prod_id);
	}
}
