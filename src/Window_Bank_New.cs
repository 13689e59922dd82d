/*
 * Three dialog classes share one modal-window base. BigDialog draws a named scene, plays the
 * appear and disappear animations, and marks itself as current. Its CloseDone removes the scene,
 * runs the closed-listeners and notifies WindowStacker when the window is stacked. BankWindowNew
 * is the bank window built on it. Static entry points pick a tab and start product-data loading or
 * a server connection before the window is built. InternetChecked then either draws the bank or
 * closes it with an error window. UpdateBank is a static routine that refreshes the special-offer
 * panel and its countdowns through the static me instance. Banner shows a preset's image and sends
 * a click to a quest, offer, leaderboard, bank, URL or offer wall, depending on the preset type.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public partial class BankWindowNew : BigDialog
{
	
	/// <summary>
	/// When true, UpdateBank counts the starter offer down from first_bank_open instead of reading
	/// the offer's start trigger.
	/// </summary>
	[System.NonSerialized]	public static bool old_bank_offer = false;
	/// <summary>
	/// Read by the static routines UpdateBank, InternetChecked and TryGetNewOffer, which treat null
	/// as no window to update; Close sets it to null.
	/// </summary>
	[System.NonSerialized]	public static BankWindowNew me;
	/// <summary>
	/// InternetChecked clears this before calling OnInternetChecked, so each check result is
	/// handled once.
	/// </summary>
	public bool wait_internet_check = false;
	public bool wait_purchase = false;
	[System.NonSerialized]	public static bool visible = false;
	
	public List<AtomDonatePrice> prod_list = new List<AtomDonatePrice>();
	
	/// <summary>
	/// When set and no bank window exists, the next InternetChecked opens the bank through
	/// WindowStacker and clears the flag.
	/// </summary>
	[System.NonSerialized]	public static bool need_show_bank = false;
	/// <summary>
	/// Static, so once a click clears it the free-crystals button stays unblinking for the rest of
	/// the session.
	/// </summary>
	[System.NonSerialized]	private static bool blink_free_crystals = true;
	[System.NonSerialized]	public static bool special_offer_is_on = true;
	
	/// <summary>
	/// Hides the product group, shows the loading text and places the waiting circle under the back
	/// button.
	/// </summary>
	public virtual void SetBankWaiting()
	{
		Debug.Log("SetBankWaiting");
		SetLoadingState(true);
		ShowWaitingCircle(true);
	}
	
	/// <summary>
	/// Passed to DrawBank; being static, a plain ShowBank reuses whichever tab was set last.
	/// </summary>
	[System.NonSerialized]	public static int open_on_tab = 1;
	[System.NonSerialized]	public static int TAB_CRI = 1;
	[System.NonSerialized]	public static int TAB_COINS = 2;
	
	public AtomDonatePrice offer;
	/// <summary>
	/// Loaded by UpdateBank from the string preference "bank_open"; it is 0 when the key is absent.
	/// </summary>
	[System.NonSerialized]	public static int first_bank_open;
	/// <summary>
	/// Compared against a difference of GJCommon.current_timestamp values in UpdateBank.
	/// </summary>
	[System.NonSerialized]	public static int STARTER_LIFE_TIME = 172800;//2 дня

	/// <summary>
	/// The highest-priority bank offer, replaced on each TryGetNewOffer; null means there is no
	/// offer to show.
	/// </summary>
	[System.NonSerialized]	public static SpecialOffer special_offer = null;

	/// <summary>
	/// While set, UpdateBank shows its countdown and redraws the bank when it runs out;
	/// SetProdVisible(false) clears it.
	/// </summary>
	public GamePresets timer_preset = null;
	/// <summary>
	/// Offer lookups made while no window or offer exists are throttled to one per 2 timestamp
	/// units.
	/// </summary>
	[System.NonSerialized]	public static int last_offer_update = 0;
	public int script_started;

	public static void ShowCriBank()
	{
		open_on_tab = TAB_CRI;
		ShowBank();
	}
	
	public static void ShowCoinBank()
	{
		open_on_tab = TAB_COINS;
		ShowBank();
	}
	
	/// <summary>
	/// Id of the offer held before the latest lookup, used to tell whether the lookup found a
	/// different offer.
	/// </summary>
	[System.NonSerialized]	public static int old_special_offer_id;
	/// <summary>
	/// If product ids are known but prices are not, this starts a product-data request unless one
	/// is already running; with no product ids it connects to the server instead. The window is
	/// built either way, and the data arrives later.
	/// </summary>
	public static void ShowBank()
	{
		if (MainGame.prices.has_prod_id)
		{
			Debug.Log("ShowBank has_prod_id = "+MainGame.prices.has_prod_id);
			if (!MainGame.prices.has_data)
				if (!MainGame.billing.pdata_in_progress)
					MainGame.billing.GetProductData(MainGame.prices);
		}
		else
			MainGame.ConectToServer();
		
		new BankWindowNew();
	}
	
	/// <summary>
	/// TryGetNewOffer can re-enter DrawOffer when the offer id changed; the inner call sees the
	/// same id again when the lookup returns the same offer, so the recursion stops one level down.
	/// </summary>
	public virtual void DrawOffer()
	{
		string prod_str = null;
		
		TryGetNewOffer(); //новая проверка получения оффера

		SpecialOfferItem item = null;
		// Reset so the waiting branch below is taken unless a fully loaded offer with a matching
		// product is found.
		offer = null;
		
		if (special_offer != null && special_offer.all_loaded)
		{
			// Only the first product of the offer is shown in the bank.
			item = special_offer.products[0];
			
			if (item == null)
				Debug.LogError("item is null! NEED TO CHECK!");
			else
				offer = MainGame.prices.GetProd(item.offer_id);
		}
		
		if (offer != null)
		{
			// A normal type shows the cleaned store price; the crystal and coin types show their
			// symbol followed by item.price; any other type leaves the price text null.
			int type = item.custom_type;
			if (type == SpecialOfferItem.CUST_TYPE_NORMAL)
				prod_str = FixPriceString(offer.price_str);
			else if (type == SpecialOfferItem.CUST_TYPE_CRI_PRICE)
				prod_str = GJL.CHAR_CRI + " " + item.price;
			else if (type == SpecialOfferItem.CUST_TYPE_COIN_PRICE)
				prod_str = GJL.CHAR_COINS + " " + item.price;
			
			Debug.LogWarning(item);
			
			scene.GetElementByName("prod_name_of").SetText(GJL.L(item.name));
			scene.GetElementByName("prod_price_of").SetText(prod_str);
				
			scene.GetElementByName("btn_txt_of").SetText(GJL.L("BOFF_MORE"));
			scene.GetElementByName("prod_bonus_of").SetText("");
			
			SOLRADORElement m_element_ic = scene.GetElementByName("prod_ic_of");
			
			// Balance offers carry a ready sprite in icon, while the others are taken from an
			// atlas through icon_img.
			if (!special_offer.balance_offer)
				m_element_ic.SetSpriteFromAtlas(special_offer.icon_img);
			else	
				m_element_ic.SetSprite(special_offer.icon);
	
			// Both the button and its background open the offer dialog.
			scene.AddListener("btn_of", new CallableAction(BuyOffer));
			scene.AddListener("btn_ofb", new CallableAction(BuyOffer));
		}
		else
		{
			// With no offer, the offer elements are hidden and the price label shows a waiting
			// message instead.
			scene.SetItemsVisible(new string[] {"prod_name_of", "btn_txt_of", "prod_bonus_of", "btn_ofb", "clock", "prod_ic_of"}, false);
				
			scene.GetElementByName("prod_price_of").SetText(GJL.L("OFFER_WAITING"));
		}
	}
	
	/// <summary>
	/// Rewrites ruble price strings into a short form. Example: "99,00 RUB" becomes "99 руб" on the
	/// third rule, then "99 p." on the last. Non-breaking spaces are turned into plain spaces
	/// first, so the later patterns see ordinary spaces.
	/// </summary>
	public static string FixPriceString(string prs)
	{
		prs = prs.Replace("\u00A0", " ");
	
		prs = prs.Replace(",00RUB", " руб");
		prs = prs.Replace(",00\u00A0₽", " руб");
		prs = prs.Replace(",00 RUB", " руб");
		prs = prs.Replace(",00\u00A0RUB", " руб");
		prs = prs.Replace(" ₽", "p.");
		prs = prs.Replace("₽", "p.");
		prs = prs.Replace("руб", "p.");
		
		return prs;
	}
	
	/// <summary>
	/// Stops the button blinking, opens the offer wall and logs an analytics event; if the scene is
	/// already gone it only clears visible.
	/// </summary>
	private void OnFreeCrystalsClicked()
	{
		if (scene == null)
		{
			visible = false;
			return;
		}
		
		Debug.Log("OnFreeCrystalsClicked");
		blink_free_crystals = false;
		scene.GetElementByName("sp_offer").blinking = blink_free_crystals;
		MainGame.sponsor_pay.LaunchOfferWall();
		GJStats.LogCustomEvent("Monetization:Free_Crystals_Event_Open");
	}
	
	/// <summary>
	/// Sets no_trigger_on_close so that leaving the bank for the offer dialog does not fire the
	/// bank-close quests and triggers; CloseDone resets the flag.
	/// </summary>
	private void BuyOffer()
	{
		no_trigger_on_close = true;
		SpecialOffer spoffer = new SpecialOffer();
		spoffer = special_offer;
		new SpecialOfferDialog(spoffer, -1);
		// Set after the dialog is constructed, so the dialog's constructor does not see it.
		SpecialOfferDialog.called_from_bank = true;
	}
	
	/// <summary>
	/// Picks the best-priority offer among those available for the bank; TryGetNewOffer stores the
	/// result in special_offer.
	/// </summary>
	public static SpecialOffer FindeOfferForBank()
	{
		SpecialOffer offer = null;
	
		// ищем все доступные для банка офферы
		List<SpecialOffer> all_offers = GameData.GetAvailableSpecialOffers(SpecialOffer.BANK_OFFR);
		// вычисляем наиболее приоритетный из них
		offer = SpecialOffer.GetSpecialOfferWithBestPriority(all_offers);
	
		return offer;
	}
	
	/// <summary>
	/// Called by TryGetNewOffer when the offer changes while no bank window is open; its body is
	/// empty.
	/// </summary>
	public static void BlinkBankOffer()
	{
	}
	
	/// <summary>
	/// Static refresh routine. It first reloads the offer at a throttled rate when no window or
	/// offer exists, then updates the promo timer and the offer countdown, but only on an open
	/// window that has an offer and is not showing center_text.
	/// </summary>
	public static void UpdateBank()
	{
		//список обновлялся?
		if ((me == null)||(special_offer == null))
		{
			if (GJCommon.current_timestamp - last_offer_update < 2)
				return;
		
			if (PlayerPrefs.HasKey("bank_open"))
				first_bank_open = int.Parse(PlayerPrefs.GetString("bank_open"));
			else
				first_bank_open = 0;
			
			last_offer_update = GJCommon.current_timestamp;
			TryGetNewOffer();
		}
		
		if (me == null)
			return;
		
		if (me.offer == null)
			return;
		
		if (me.scene == null)
			return;
		
		//если на экране сейчас сообщение об ошибке, не трогаем
		if (me.scene.GetElementByName("center_text").visible)
			return;
			
		int left;
		
		// The timer preset counts down in the action area; once it reaches zero the action items
		// are hidden and the bank is redrawn on the current tab.
		if (me.timer_preset != null)
		{
			if (me.timer_preset.time_left_for_bank > 0)
			{
				// The +1 rounds the display up, so a value of 0 is never shown while the timer is
				// still running.
				me.scene.GetElementByName("act_timer").SetText(GJL.L(GameGUI.FormatTime(me.timer_preset.time_left_for_bank+1)));
			}
			else
			{
				me.scene.SetItemsVisible(new string[] {"act", "act_x", "act_txt", "act_timer"}, false);
				
				me.DrawBank(open_on_tab);
			}
		}
		else if (me.scene.GetElementByName("act").visible)
			me.scene.SetItemsVisible(new string[] {"act", "act_x", "act_txt", "act_timer"}, false);
		
		// Starter path: novice packs 2 and 3 have no countdown. Others count STARTER_LIFE_TIME
		// from the first bank opening. Example: opened at 1000 and now 101000 gives left = 172800
		// - 100000 = 72800, displayed as 72801. At zero or below it shows zero and redraws the
		// offer panel, which looks up the next offer.
		if (old_bank_offer)
		{
			if (me.offer.prod_id == "novice_pack_2")
			{
				me.scene.GetElementByName("prod_bonus_of").visible = false;
				me.scene.GetElementByName("clock").visible = false;
			}
			else if (me.offer.prod_id == "novice_pack_3")
			{
				me.scene.GetElementByName("prod_bonus_of").visible = false;
				me.scene.GetElementByName("clock").visible = false;
			}
			else
			{
				left = STARTER_LIFE_TIME - (GJCommon.current_timestamp - first_bank_open);
				
				if (left <= 0)
				{
					me.scene.GetElementByName("prod_bonus_of").SetText(GJL.L(GameGUI.FormatTimeNoDays(0)));
					me.DrawOffer();
				}
				else
				{
					me.scene.GetElementByName("prod_bonus_of").SetText(GJL.L(GameGUI.FormatTimeNoDays(left+1)));
				}
			}
		}
		else 
		if ((special_offer != null)&&(special_offer.start_triggers.Count > 0))
		{
			GameTrigger trigg = special_offer.start_triggers[0];
			
			if (trigg.type == GameTrigger.TR_BANK_FIRST_OPENING)
			{
				left = trigg.LeftToMax();
				
				if (left <= 0)
				{
					me.scene.GetElementByName("prod_bonus_of").SetText(GJL.L(GameGUI.FormatTimeNoDays(0)));
					me.DrawOffer();
				}
				else
				{
					me.scene.GetElementByName("prod_bonus_of").SetText(GJL.L(GameGUI.FormatTimeNoDays(left+1)));
				}
			}
			else
			{
				me.scene.GetElementByName("prod_bonus_of").visible = false;
				me.scene.GetElementByName("clock").visible = false;
			}
		}
		else
		{
			me.scene.GetElementByName("prod_bonus_of").visible = false;
			me.scene.GetElementByName("clock").visible = false;
		}
	}
	
	/// <summary>
	/// Static callback for the finished connectivity check. It opens a requested bank when none is
	/// open, or forwards the result once to a window that is waiting for it.
	/// </summary>
	public static void InternetChecked()
	{
		if (me == null)
		{
			if (need_show_bank)
			{
				need_show_bank = false;
				// ShowBankImid builds the bank and then calls InternetChecked again, so if the new
				// window has registered as me and is waiting, the result is applied at once.
				WindowStacker.OpenWindow(new CallableAction(ShowBankImid));
			}
			return;
		}
		
		if (me.wait_internet_check)
		{
			me.wait_internet_check = false;
			me.OnInternetChecked();
		}
	}
	
	/// <summary>
	/// The bank is drawn only when either connectivity source reports online and prices are loaded.
	/// Otherwise the window closes and an error window is shown, whose close handler also cleans up
	/// the bank state.
	/// </summary>
	public virtual void OnInternetChecked()
	{
		ShowWaitingCircle(false);
		
		if (RefFactory.internet_connevtion_ok || GJPing.internet_available)
			if (MainGame.prices.has_data)
			{
				Debug.Log("BankWindow has_data = true");
				DrawBank(open_on_tab);
				// Also asks the offer-wall providers to check for coins earned outside the game.
				MainGame.sponsor_pay.need_check_coins = true;
				TapjoyMainSceneScript.CheckCoins();
				return;
			}
		
		Debug.LogWarning("internet_connevtion_ok = "+RefFactory.internet_connevtion_ok+", internet_available = "+GJPing.internet_available+", prices = "+MainGame.prices.has_data);
		Close();
		new SimpleWindow(GJL.L("INTERNET_PROBLEM_HDR"), GJL.L("INTERNET_PROBLEM_BANK_TXT"), "", null, false, true, new CallableAction(OnInternetProblemWindowsClosed));
	}
	
	/// <summary>
	/// old_special_offer_id is only updated while an offer exists. So if the lookup returns null
	/// and later the same offer comes back, the ids match and no redraw happens.
	/// </summary>
	private static void TryGetNewOffer()
	{
		if (special_offer != null)
			old_special_offer_id = special_offer.id;
		
		special_offer = FindeOfferForBank();
		
		if ((special_offer != null) && (special_offer.id != old_special_offer_id))
		{
			if (me == null)
				BlinkBankOffer();
			else
				me.DrawOffer();
		}
	}
	
	/// <summary>
	/// Closes any bank still registered as me, hides the waiting circle and restores the HUD.
	/// </summary>
	private static void OnInternetProblemWindowsClosed()
	{
		if (me != null)
			me.Close();
		MainGame.me.waiting_circle_2.SetActive(false);
		GameGUI.ShowHUD();
	}
	
	private static void ShowBankImid()
	{
		ShowBank();
		InternetChecked();
	}
	
	/// <summary>
	/// Makes center_text visible, which makes UpdateBank skip all its updates while the purchase
	/// runs; the billing call returns its result elsewhere.
	/// </summary>
	public virtual void PurchaseProduct(string product_id)
	{
		SetBankWaiting();
		Debug.Log("PurchaseProduct "+product_id);
		
		scene.GetElementByName("center_text").visible = true;
		scene.GetElementByName("center_text").SetText(GJL.L("PROCES_PURCHASE"));
		
		MainGame.billing.PurchaseProduct(product_id);
	}
	
	/// <summary>
	/// visible is cleared at once, but Close only runs after the "hide" animation finishes.
	/// </summary>
	private void ClosePressed()
	{
		if (scene == null)
		{
			visible = false;
			return;
		}
		
		Debug.Log("ClosePressed Bank");
		visible = false;
		
		scene.PlayAnimationByName("hide", new CallableAction(this.Close));
		GameGUI.HideTutorialArrowGUI("bank_special_offer");
	}
	
	/// <summary>
	/// Loading hides the product group and sets the loading text; making center_text visible is
	/// left to the callers.
	/// </summary>
	private void SetLoadingState(bool loading)
	{
		if (scene == null)
		{
			visible = false;
			return;
		}
		
		Debug.Log("SetLoadingState = "+loading);
		SetProdVisible(!loading);
		
		if (loading)
		{
			scene.GetElementByName("center_text").SetText(GJL.L("BANK_LOADING"));
		}
	}
	
	/// <summary>
	/// Hiding also drops timer_preset so UpdateBank stops the promo countdown, and hides the action
	/// area and the x_0 to x_4 items.
	/// </summary>
	private void SetProdVisible(bool vis)
	{
		if (scene == null)
		{
			visible = false;
			return;
		}
		
		scene.SetGroupVisible("prod_desc", vis);

		if (!vis)
		{
			timer_preset = null;
			
			scene.SetItemsVisible(new string[] {"act", "act_x", "act_txt", "act_timer", "x_0", "x_1", "x_2", "x_3", "x_4"}, false);
		}
	}
	
	
	
	/// <summary>
	/// Fires the "newbank" script event before the base marks the dialog shown. If a loading or
	/// purchase message is up, the circle is placed again now that the scene is in position;
	/// otherwise the bank tutorial script runs once, guarded by the player's bank_tutorial flag.
	/// </summary>
	protected override void ShowDone()
	{
		GameScriptEngine.TextIDEvent("newbank");
	
		base.ShowDone();
		
		if (scene.GetElementByName("center_text").visible)
			ShowWaitingCircle(true);
		else if (MainGame.player.bank_tutorial == 0)
		{
			MainGame.player.bank_tutorial = 1;
			GameScriptEngine.ExecuteScriptByID(500481);
		}
	}
	
	public virtual void DoClose()
	{
		this.Close();
	}
	
	[System.NonSerialized]	public static bool no_trigger_on_close = false;
	
	/// <summary>
	/// me is cleared before the base guard runs, so the static routines stop touching this window
	/// even when the base returns early because the dialog is still animating or already closing.
	/// </summary>
	public override void Close()
	{
		ShowWaitingCircle(false);
		me = null;
		base.Close();
		
		// Reopens the one-time offer dialog that the bank covered.
		if (OneTimeOfferDialog.do_not_remove)
			OneTimeOfferDialog.ReOpenWindow();
		
		GameGUI.HideTutorialArrowGUI("bank_special_offer");
	}
	
	/// <summary>
	/// While true, CloseDone fires no close triggers and leaves no_trigger_on_close unchanged.
	/// </summary>
	[System.NonSerialized]	public static bool payment_done = false;
	/// <summary>
	/// True only while CloseDone checks the close quests and triggers, so the handlers they run can
	/// tell the bank has just closed.
	/// </summary>
	[System.NonSerialized]	public static bool bank_was_just_closed = false;
	/// <summary>
	/// The first-close objective and trigger fire once per player through bank_first_exit; the
	/// regular close objective and trigger fire on every close. Both are skipped when the bank was
	/// left through BuyOffer.
	/// </summary>
	protected override void CloseDone()
	{
		base.CloseDone();
		
		
			bank_was_just_closed = true;
			
			if (!payment_done)
			{			
				if (MainGame.player.bank_first_exit == 0)
					if (!no_trigger_on_close)
					{
						MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FIRST_BANK_CLOSE, -1);
						MainGame.player.triggers.CheckGameTrigger(GameTrigger.TR_BANK_FIRST_CLOSE);
						MainGame.player.bank_first_exit = 1;
					}
			
				if (!no_trigger_on_close)
				{
					MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_BANK_CLOSE, -1);
					MainGame.player.triggers.CheckGameTrigger(GameTrigger.TR_BANK_CLOSE);
				}
				no_trigger_on_close = false;
			}
		
		bank_was_just_closed = false;
					
		GameGUI.HideTutorialArrowGUI("bank_special_offer");
	}
	
	/// <summary>
	/// Places the circle below the back button's centre; for a 200 by 80 button the offset is (100,
	/// -90, -0.5).
	/// </summary>
	public virtual void ShowWaitingCircle(bool b)
	{
		MainGame.me.waiting_circle_2.SetActive(b);
		
		if (scene != null)
		{
			SOLRADORElement btn = scene.GetElementByName("back");
			MainGame.me.waiting_circle_2.transform.position = btn.go.transform.position + new Vector3(btn.width/2, -btn.height/2 - 50, -0.5f);
		}
	}
	
	/// <summary>
	/// The free-crystals button shows only when the build version is not above ADS_VERSION, the
	/// player is level 62 or higher, the payment flag is P_NONE and prices are loaded; the result
	/// is also stored in special_offer_is_on.
	/// </summary>
	private void UpdateSpecialOfferVisibility ()
	{
		bool available = !(AssetsVer.BUILD_VERSION > AssetsVer.ADS_VERSION) && (MainGame.player.level >= 62) && (PaymentFlag.GetCurentFlag () == PaymentFlag.P_NONE);
		if (available)
			available = MainGame.prices.has_data;

		SOLRADORElement textObj = scene.GetElementByName ("txt_sp_offer");
		SOLRADORElement btnObj  = scene.GetElementByName ("sp_offer");

		textObj.visible = available;
		btnObj.visible  = available;
		special_offer_is_on = available;
	}
}

[System.Serializable]
public class Banner : BigDialog
{
	public GamePresets preset;
	[System.NonSerialized]
	public static bool ever_shown = false;
	/// <summary>
	/// The whole banner image is the "back" element and acts as one click target; it is drawn at
	/// double scale when retina_factor is 2 or more.
	/// </summary>
	public Banner(GamePresets obj)
	{
		preset = obj;
		
		Debug.Log("Banner");
		DrawScene("banner");
		
		scene.AddListener("back", new CallableAction(this.OnBannerClicked));
		
		scene.GetElementByName("back").SetSpriteFromAtlas(preset.banner_icon_img);
		if (GlobalPrefs.retina_factor >= 2)
			((exSpriteBase)scene.GetElementByName("back").spr).scale = new Vector2(2, 2);
	}
	
	public static void ShowBanner(object obj)
	{
		Debug.Log("ShowBanner");
		GamePresets.baner_show_count++;//счетчик показов баннеров
		new Banner(obj as GamePresets);
	}
	
	/// <summary>
	/// The banner closes first and then acts on its preset type; the bank is queued through
	/// WindowStacker rather than built directly.
	/// </summary>
	public virtual void OnBannerClicked()
	{
		if (preset != null)
		{
			Close();
			
			int type = preset.type;
			if (type == GamePresets.PRESET_TYPE_QUEST_BANNER)
			{
				QuestIcon qi = QuestBar.GetIconByQId(preset.banner_quest_id);
				
				if (qi != null)
					new QuestDialog(qi);
			}
			else if (type == GamePresets.PRESET_TYPE_BANNER || type == GamePresets.PRESET_TYPE_IDLEOFFER)
				SpecialOfferDialog.OpenSpecificOffer(preset.banner_exclusive_id, preset.banner_offer_id);
			else if (type == GamePresets.PRESET_TYPE_LEADER_BANNER)
				GameGUI.ShowLeaderboard();
			else if (type == GamePresets.PRESET_TYPE_BANNER_BANK)
				WindowStacker.OpenWindow(new CallableAction(BankWindowNew.ShowBank));
			else if (type == GamePresets.PRESET_TYPE_URLBANNER || type == GamePresets.PRESET_TYPE_EXITBANNER || type == GamePresets.PRESET_TYPE_IDLEBANNER)
				Application.OpenURL(preset.banner_url);
			else if (type == GamePresets.PRESET_TYPE_SPBANNER)
			{
				if (MainGame.sponsor_pay != null)
					MainGame.sponsor_pay.LaunchOfferWall();
			}
		}
	}
	
	/// <summary>
	/// Exit banners lead to the exit dialog and keep their image. Other banners unload the image,
	/// and idle types also reset their loading flags so the image is fetched again next time.
	/// </summary>
	protected override void CloseDone()
	{
		base.CloseDone();
		if(preset.type == GamePresets.PRESET_TYPE_EXITBANNER)
		{
			ExitApplicationDialog.Show();
		}
		else
		{
			preset.banner_icon_img.Unload();
			
			// баннеры простоя показываются больше одного раза
			if ((preset.type == GamePresets.PRESET_TYPE_IDLEBANNER)||(preset.type == GamePresets.PRESET_TYPE_IDLEOFFER))
			{
				preset.baner_was_shown = false;
				
				preset.banner_load_started = false;
				preset.banner_all_loaded = false;
			}
		}
	}
	
}






[System.Serializable]
public class BigDialog
{
	public SOLRADORScene scene;
	protected bool hide_hud;
	protected List<Boo.Lang.ICallable> on_closed;
	protected SOLRADORElement share_fb_btn;
	protected SOLRADORElement share_tw_btn;
	protected SOLRADORElement share_fb_ok;
	protected SOLRADORElement share_tw_ok;
	
	protected bool dialog_shown = false;
	protected bool using_windows_stacker = false;
	protected float default_z;
	[System.NonSerialized]
	public static bool waiting_for_close = false;
	
	protected bool closing_window = false;
	
	[System.NonSerialized]
	public static SOLRADORScene cur_scene = null;
	
	[System.NonSerialized]
	public static BigDialog current;
	
	/// <summary>
	/// Field initializers run before the constructor body, so this is false on entry and the
	/// defaults are set for each new instance.
	/// </summary>
	private bool is_constructored = false;
	public BigDialog()
	{
		if (!is_constructored)
		{
			hide_hud = true;
			on_closed = new List<Boo.Lang.ICallable>();
			default_z = 0.9f;
			is_constructored = true;
		}
		CreateBigDialog(true);
	}
	
	public BigDialog(bool _use_windows_stacker)
	{
		if (!is_constructored)
		{
			hide_hud = true;
			on_closed = new List<Boo.Lang.ICallable>();
			default_z = 0.9f;
			is_constructored = true;
		}
		CreateBigDialog(_use_windows_stacker);
	}
	
	/// <summary>
	/// Closes hints, cancels any manipulation in progress and becomes the current dialog; stacked
	/// windows also check modality and mark WindowStacker as opened.
	/// </summary>
	protected virtual void CreateBigDialog(bool _use_windows_stacker)
	{
		using_windows_stacker = _use_windows_stacker;
		
		Debug.Log("<color=\"#88ff88\">new BigDialog</color>, use_win_stacker = " + _use_windows_stacker + ", current = " + current);
		CityObjectHint.CloseAllHints();
		GameGUI.CancelAllManipulation();
		waiting_for_close = false;
		
		current = this;
		
		if (using_windows_stacker)
		{
			SOLRADOREngine.CheckModal();
			WindowStacker.opened = true;	
		}		
	}
	
	/// <summary>
	/// When opening is disabled it returns before creating a scene, leaving scene null, which Close
	/// and CloseDone treat as nothing to close.
	/// </summary>
	protected virtual void DrawScene(string scene_name, bool auto_start_appear_animation)
	{
		Debug.Log("DrawScene: "+scene_name);
		
		if (SimpleWindow.disable_opening_new_windows)
		{
			Debug.Log("Opening windows disabled!");
			return;
		}
		
		GameGUI.close_enabled = true;
		
		scene = SOLRADOREngine.DrawScene(scene_name, 0, 0, default_z);
		cur_scene = scene;
		scene.AddListener("close", new CallableAction(this.Close));
		dialog_shown = false;
		
		GameGUI.current_window_close = scene.GetElementByName("close");
		
		// Stacked windows pass CloseDone as the modal callback.
		if (using_windows_stacker)
			SOLRADOREngine.SetModal(new CallableAction(this.CloseDone));
		
		if (auto_start_appear_animation)
			StartAppearAnimation();
	}
	
	protected virtual void DrawScene(string scene_name)
	{
		DrawScene(scene_name, true);
	}
	
	/// <summary>
	/// ShowDone runs when the slide-in finishes; the HUD is hidden only when both hide_hud and the
	/// window stacker are in use.
	/// </summary>
	protected virtual void StartAppearAnimation()
	{
		if (scene == null)
			return;
		
		scene.AnimateFX(SOLRADORScene.FX_APPEAR_FROM_TOP, GameGUI.APPEAR_SLIDE_ANIMATION_TIME, new CallableAction(this.ShowDone), true, new CallableAction(this.OnEveryFrameDuringAnimation));
		if (hide_hud)
		if (using_windows_stacker)
			GameGUI.HideHUD();
	}
	protected virtual void OnEveryFrameDuringAnimation() {}
	
	/// <summary>
	/// Setting dialog_shown is what allows Close to proceed.
	/// </summary>
	protected virtual void ShowDone()
	{
		dialog_shown = true;
		OnEveryFrameDuringAnimation();
	}
	
	/// <summary>
	/// Ignored when there is no scene, a close is already running, the appear animation has not
	/// finished, or closing is disabled. Otherwise it starts the slide-out, and CloseDone runs at
	/// its end; closing_window makes repeated presses do nothing.
	/// </summary>
	public virtual void Close()
	{
		Debug.Log("Big dialog close: "+scene+", closing = "+closing_window+", d_shown = "+dialog_shown+", close_enabled = "+GameGUI.close_enabled);
		if ((scene == null)||(closing_window)||(!dialog_shown))
			return;
		
		if (!GameGUI.close_enabled)
			return;
		
		scene.AnimateFX(SOLRADORScene.FX_DISSAPPEAR_TO_BOT, GameGUI.APPEAR_SLIDE_ANIMATION_TIME, new CallableAction(this.CloseDone), true, new CallableAction(this.OnEveryFrameDuringAnimation));
		if (hide_hud)
		if (using_windows_stacker)
			GameGUI.ShowHUD();
			
		Sound.Play(Sound.SND_CLOSE_DIALOG_DOWN);
		GameGUI.close_enabled = true;
		
		closing_window = true;
		dialog_shown = false;
		
		Sound.StopWheelSound();
	}
	
	protected virtual void ShowSharingButtons(bool show)
	{
		scene.GetElementByName("txt_share").visible = show;
		scene.GetElementByName("btn_share").visible = show;
		
		share_fb_btn.visible = show;
		share_tw_btn.visible = show;
		share_fb_ok.visible	 = show;
		share_tw_ok.visible  = show;
	}
	
	protected virtual void InitSharingButtons(bool enabled)
	{
		share_fb_btn = scene.GetElementByName("btn_fb");
		share_tw_btn = scene.GetElementByName("btn_tw");
		share_fb_ok =  scene.GetElementByName("ok_fb");
		share_tw_ok =  scene.GetElementByName("ok_tw");
		
		scene.GetElementByName("txt_share").SetText(GJL.L("SHARE"));
		
		ShowSharingButtons(enabled);
		
		if (enabled)
		{	
			scene.AddListener("btn_fb", new CallableAction(this.OnFacebookChecked));
			scene.AddListener("btn_tw", new CallableAction(this.OnTwitterChecked));
			// расстановка галок на чекбоксах в соответствии с выбором игрока
			RedrawCheckSigns();
		}
		scene.AddListener("btn_share", new CallableAction(this.OnShare));	
	}
	
	/// <summary>
	/// The Facebook button shows only when online, outside the tutorial and at level 3 or higher.
	/// The share button moves left by 111 with the minimal HUD or by 67 otherwise, and stays in
	/// place when the Facebook button is hidden.
	/// </summary>
	protected virtual void InitSharFbButtons(Boo.Lang.ICallable share_func)
	{
		Debug.Log(RefFactory.internet_connevtion_ok + "   " + GJPing.internet_available + "   " + MainGame.player.tutorial_active  + "   " + (MainGame.player.level >= 3));
		bool show_btn = (RefFactory.internet_connevtion_ok || GJPing.internet_available) && (!MainGame.player.tutorial_active) && (MainGame.player.level >= 3);
		
		scene.GetElementByName("btn_share_fb").visible = show_btn;
		scene.GetElementByName("txt_share_fb").visible = show_btn;
		
		if (show_btn)
		{
			scene.GetElementByName("txt_share_fb").SetText(GJL.L("POST_FB"));
			
			
			if (MainGame.prefs.minimalistic_hud)
				scene.GetElementByName("btn_share").user_dx = -111;
			else
				scene.GetElementByName("btn_share").user_dx = -67;
			
			scene.AddListener("btn_share_fb", share_func);
		}
		else
			scene.GetElementByName("btn_share").user_dx = 0;
	}
	
	/// <summary>
	/// Toggles the option, updates the tick and saves the options immediately.
	/// </summary>
	private void OnFacebookChecked()
	{
		MainGame.me.game_options.share_fb = !MainGame.me.game_options.share_fb;
		RedrawCheckSigns();
		MainGame.me.game_options.Save();
	}

	private void OnTwitterChecked()
	{
		MainGame.me.game_options.share_twitter = !MainGame.me.game_options.share_twitter;
		RedrawCheckSigns();
		MainGame.me.game_options.Save();
	}
	
	protected virtual void OnShare()
	{
		Debug.LogWarning("OnShare not overriden!");
	}
	
	private void RedrawCheckSigns()
	{
		share_fb_ok.visible = MainGame.me.game_options.share_fb;
		share_tw_ok.visible = MainGame.me.game_options.share_twitter;
	}
	 
	/** Слушатель будет вызван после закрытия окна.*/
	public virtual void AddOnClosedListener(Boo.Lang.ICallable listener)
	{
		on_closed.Add(listener);
	}
	
	/// <summary>
	/// Setting scene to null makes any second call return at the guard. Listeners run after the
	/// scene is removed, and WindowStacker is told last so the next window opens only after this
	/// one is cleaned up.
	/// </summary>
	protected virtual void CloseDone()
	{
		if (scene == null)
			return;
			
		scene.RemoveLinkedScenesFromScreen();
		SOLRADOREngine.RemoveScene(scene);
		if (using_windows_stacker)
			SOLRADOREngine.UnsetModal();
		scene = null;
		
		foreach (Boo.Lang.ICallable lis in CollectionViews.GetArray<Boo.Lang.ICallable>(on_closed))
			lis.Call(new object[0]);
		
		GameGUI.current_window_close = null;
		waiting_for_close = false;
		
		GJParticleSystem.FadeInAllParticleSystems();
		
		if (using_windows_stacker)
			WindowStacker.OnClosed();
	}
}
