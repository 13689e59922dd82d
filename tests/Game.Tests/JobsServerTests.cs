using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using static Play;
using Xunit;

/// <summary>
/// The shop's and the server's jobs as a player runs them on the main screen of a started game
/// (start/Program.cs, against the server stand-in): the bank, the server's exclusive offer, the
/// referral codes, the game going on when the server is out of reach, the cloud save carried to
/// another device through the Facebook login.
/// </summary>
public class JobsServerTests : IClassFixture<GameOnDevice<JobsServerTests>>, IDisposable
{
	readonly GameOnDevice<JobsServerTests> town;

	public JobsServerTests(GameOnDevice<JobsServerTests> town)
	{
		this.town = town;
	}

	public void Dispose()
	{
		town.Run(nameof(BackToMainScreen), town.device_dir);
	}

	[Fact]
	public void BankShowsTheServersPricesOnItsTabsAndAnUnpaidPurchaseGivesNothing() { town.Run(nameof(Bank)); }

	[Fact]
	public void ServersExclusiveOfferShowsInTheBankAndOpensItsDialogWithItsTimeLeft() { town.Run(nameof(ExclusiveOffer)); }

	[Fact]
	public void ServerOutOfReachTheGameGoesOnAndTheBankSaysItCannotConnect() { town.Run(nameof(ServerOutOfReach)); }

	[Fact]
	public void ReferralCodeOfAnotherPlayerPaysBothAndADeepLinkUsesItsCode() { town.Run(nameof(Referral), town.device_dir); }

	[Fact]
	public void CloudSaveOfOneDeviceIsOfferedOnAnotherThroughFacebookAndTheChoiceIsKept() { town.Run(nameof(CloudSave), town.device_dir); }

	// The steps below run on the town's game, in its load context (GameOnDevice.Run).

	/// <summary>Back to the main screen with the server in reach: windows a test left open are closed.</summary>
	public static void BackToMainScreen(string device_dir)
	{
		InAppBilling.SetPaidForTests(false);
		Player.player_save_disabled = false;
		NoRestart();
		if (Application.persistentDataPath != device_dir)
			Application.SetPersistentDataPath(device_dir);
		// A closed offer dialog opens the bank again: windows are closed until none is left; a
		// message shown over a dialog after it.
		for (int i = 0; i < 3; i++)
		{
			CloseDialogs(SpecialOfferDialog.me, BankWindowNew.me, SocialWindow.me, QuestCompleteDialog.me);
			if (SimpleWindow.me != null)
				SimpleWindow.me.OnClosePressed();
			StartProgram.Frames(10);
		}
		FramesUntil(() => RefFactory.cur_state == RefFactory.OK || RefFactory.cur_state == RefFactory.BAD_INTERNET, 300, "server idle");
		StartProgram.Frames(5);
	}

	/// <summary>The tests' game goes on: the restart a window's close would make (quit) is not made.</summary>
	static void NoRestart()
	{
		if (SimpleWindow.me != null)
			typeof(SimpleWindow).GetField("on_close_function", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(SimpleWindow.me, null);
	}

	/// <summary>The simple window the code opened, shown and still; null when none.</summary>
	static SOLRADORScene ShownSimpleWindow()
	{
		FramesUntil(() => OnScreen("simple_window").Any(), 300, "simple window");
		SOLRADORScene w = OnScreen("simple_window").Single();
		WaitForAnimation(w);
		return w;
	}

	static void CloseSimpleWindow(SOLRADORScene w)
	{
		Tap(w.GetElementByName("close"));
		FramesUntil(() => !OnScreen("simple_window").Any(), 120, "simple window closed");
	}

	public static void Bank()
	{
		// The bank's first opening runs its tutorial script.
		MainGame.player.bank_tutorial = 0;
		TextWriter console = Debug.Output;
		Debug.Output = new StringWriter();
		Tap(GameGUI.scene_main.GetElementByName("btn_cri"));
		FramesUntil(() => BankWindowNew.me != null, 60, "bank");
		SOLRADORScene bank = BankWindowNew.me.scene;
		WaitForAnimation(bank);
		string log = Debug.Output.ToString();
		Debug.Output = console;
		Assert.Single(Regex.Matches(log, "start script 500481"));
		Assert.Contains("script 500481 done", log);
		Assert.NotNull(BankWindowNew.me);

		// The crystal tab: the packs of the products file, priced from the server's payment list.
		List<AtomDonatePrice> cri = MainGame.prices.cri_price;
		Assert.Equal(5, cri.Count);
		Assert.Equal(GJCommon.FormatInt(cri[0].count) + " " + GJL.CHAR_CRI, Text(bank, "prod_name_0"));
		Assert.Equal("0.99", Text(bank, "prod_price_0"));
		Assert.Equal("15.99", Text(bank, "prod_price_4"));
		Assert.False(bank.GetElementByName("x_0").visible);   // no bonus
		Assert.True(bank.GetElementByName("x_1").visible);

		// The coin tab.
		Tap(bank.GetElementByName("tab_coins"));
		Assert.Equal(GJCommon.FormatInt(MainGame.prices.coin_price[0].count) + " " + GJL.CHAR_COINS, Text(bank, "prod_name_0"));

		// A pack's button: the billing answers unpaid, nothing is given and the packs show again.
		int coins = MainGame.player.resources.coins;
		int crystals = MainGame.player.resources.cri;
		Tap(bank.GetElementByName("btn_0"));
		StartProgram.Frames(10);
		Assert.Equal(coins, MainGame.player.resources.coins);
		Assert.Equal(crystals, MainGame.player.resources.cri);
		Assert.Empty(MainGame.cache_purchases.order_ids);
		Assert.False(bank.GetElementByName("center_text").visible);
		Assert.True(bank.GetElementByName("btn_0").visible);
		Assert.False(BankWindowNew.me.wait_purchase);
	}

	public static void ExclusiveOffer()
	{
		// stubs/Server's exclusive list: offer 2 ("both": bank and HUD), one product sold for offer_pack_1.
		SpecialOffer offer = MainGame.game_data.GetSpecialOfferByID(2);
		Assert.False(offer.balance_offer);
		Assert.True(offer.CheckLoaded());           // its icons came from the server's images
		Tap(GameGUI.scene_main.GetElementByName("btn_cri"));
		FramesUntil(() => BankWindowNew.me != null, 60, "bank");
		SOLRADORScene bank = BankWindowNew.me.scene;
		WaitForAnimation(bank);
		Assert.Equal("Starter pack", Text(bank, "prod_name_of"));
		Assert.Equal("1.99", Text(bank, "prod_price_of"));
		Assert.True(LiesOn(bank, "prod_price_0", "btn_0") && LiesOn(bank, "txt_tab_cri", "tab_cri") && LiesOn(bank, "btn_txt_of", "btn_of") && Beside(bank, "prod_name_of", "prod_ic_of") && WithinPanel(bank));

		// Two bank offers ranked above it, with a lifetime instead of dates, read as GameData reads
		// them while an earlier window is saved, their icons not loaded: the bank drawn again waits
		// for the first, each fixes its window, and both windows are kept.
		PlayerPrefs.SetString("saved_offers_data", new SpecialOfferSavedData { so_id = 7, start_date = GJCommon.current_timestamp, end_date = GJCommon.current_timestamp + 60 }.ToGjString());
		var lifetime = new[] { 8, 9 }.Select(id => new SpecialOffer { id = id, type = SpecialOffer.BANK_OFFR, priotity = 5, lifetime_sec = 3600 }).ToList();
		foreach (SpecialOffer o in lifetime)
		{
			o.GetOfferSavedData(o.id);
			o.pay_groups.AddRange(PaymentFlag.ALL_FLAGS);
			o.products.Add(new SpecialOfferItem());
		}
		MainGame.game_data.offers.AddRange(lifetime);
		BankWindowNew.me.DrawOffer();
		Assert.Equal(GJL.L("OFFER_WAITING"), Text(bank, "prod_price_of"));
		Assert.All(lifetime, o => Assert.NotNull(new SpecialOffer().GetOfferSavedData(o.id)));
		MainGame.game_data.offers.RemoveAll(lifetime.Contains);
		BankWindowNew.me.DrawOffer();
		Assert.Equal("1.99", Text(bank, "prod_price_of"));

		Tap(bank.GetElementByName("btn_of"));
		FramesUntil(() => SpecialOfferDialog.me != null && SpecialOfferDialog.me.scene != null, 60, "offer dialog");
		WaitForAnimation(SpecialOfferDialog.me.scene);
		SOLRADORScene item = OnScreen("special_offer_item_").Single();
		Assert.Equal("Bread and wheat.", Text(item, "txt_desc"));
		Assert.Equal("1.99", Text(item, "txt_price"));
		Assert.True(LiesOn(item, "txt_button", "button") && Beside(item, "txt_price", "icon") && WithinPanel(item, SpecialOfferDialog.me.scene) && WithinPanel(SpecialOfferDialog.me.scene));
		Assert.Equal(GameGUI.FormatTime(offer.GetSecondsLeft()), Text(SpecialOfferDialog.me.scene, "txt_timer"));
		Assert.InRange(offer.GetSecondsLeft(), 1, 3 * 24 * 3600);

		// Its buy button goes to the billing, which answers unpaid: nothing is given.
		int bread = MainGame.player.resources.GetItemsCount(1);
		Tap(item.GetElementByName("button"));
		StartProgram.Frames(10);
		Assert.Equal(bread, MainGame.player.resources.GetItemsCount(1));
		Assert.Equal(0, offer.products[0].use_count);
	}

	public static void ServerOutOfReach()
	{
		string server_url = RefFactory.SERVER_URL, payment_url = BillingManager.PAYMENT_SERVER_URL;
		// No network: neither the game server nor the payment server answers, no prices are known.
		RefFactory.SERVER_URL = "http://offline.example";
		BillingManager.PAYMENT_SERVER_URL = "http://offline.example/";
		GJPing.internet_available = false;
		RefFactory.deep_link_was_checked = true;     // the first ping after the start has looked for a link
		DonatePrices prices = MainGame.prices;
		MainGame.prices = new DonatePrices();
		try
		{
			Tap(GameGUI.scene_main.GetElementByName("btn_cri"));
			FramesUntil(() => BankWindowNew.me == null, 600, "bank closed");
			SOLRADORScene w = ShownSimpleWindow();
			Assert.Equal(GJL.L("INTERNET_PROBLEM_HDR"), Text(w, "header"));
			Assert.Equal(GJL.L("INTERNET_PROBLEM_BANK_TXT"), Text(w, "text"));
			Assert.Equal(RefFactory.BAD_INTERNET, RefFactory.cur_state);
			Assert.False(RefFactory.internet_connevtion_ok);
			CloseSimpleWindow(w);
			FramesUntil(() => GameGUI.hud_really_visible, 120, "HUD back");
		}
		finally
		{
			// The server back.
			MainGame.prices = prices;
			RefFactory.SERVER_URL = server_url;
			BillingManager.PAYMENT_SERVER_URL = payment_url;
		}

		// The next ping finds it.
		RefFactory.Ping();
		FramesUntil(() => RefFactory.internet_connevtion_ok, 300, "server found again");
	}

	/// <summary>Makes the device's player another one, new to the server, and syncs it as a start does.</summary>
	static void SyncAs(string unique_id, string password, string code)
	{
		Player p = MainGame.player;
		p.unique_id = unique_id;
		p.ref_password = password;
		p.ref_reg = password != string.Empty;
		p.ref_code = code;
		RefFactory.cur_state = -99;
		RefFactory.token = string.Empty;
		CloudStorage.finished = false;
		RefFactory.OnInit();
	}

	public static void Referral(string device_dir)
	{
		Player p = MainGame.player;
		string a_id = p.unique_id, a_pass = p.ref_password, a_code = p.ref_code;
		RefData invite = MainGame.game_data.GetRefType("invite");

		// The social window (HUD button main_2) shows the player's own code, and each button's label on it.
		Tap(GameGUI.scene_main.GetElementByName("main_2"));
		FramesUntil(() => SocialWindow.me != null, 60, "social window");
		WaitForAnimation(SocialWindow.me.scene);
		Assert.Equal(a_code, Text(SocialWindow.me.scene, "txt_code"));
		Assert.True(LiesOn(SocialWindow.me.scene, "txt_share", "btn_share") && LiesOn(SocialWindow.me.scene, "txt_fb", "fr_btn_fb"));
		Rect code = TextDrawn(SocialWindow.me.scene, "txt_code"), code_hdr = TextDrawn(SocialWindow.me.scene, "txt_code_hdr");
		Assert.True(code.xMin >= code_hdr.xMax && code.yMax == code_hdr.yMax);   // the code after "Your code:"
		SocialWindow.me.Close();
		WaitForAnimation(SocialWindow.me.scene);

		// Another player: it enters the first one's code in its social window.
		int a_xp = p.xp;
		AnotherDevice(device_dir);
		Assert.NotEqual(a_code, p.ref_code);
		int coins = p.resources.coins, cri = p.resources.cri;
		Tap(GameGUI.scene_main.GetElementByName("main_2"));
		FramesUntil(() => SocialWindow.me != null, 60, "social window");
		WaitForAnimation(SocialWindow.me.scene);
		Tap(SocialWindow.me.scene.GetElementByName("btn_share"));
		StartProgram.Run("type " + a_code);
		SOLRADORScene w = ShownSimpleWindow();
		Assert.Null(SocialWindow.me);
		Assert.Equal(invite.txt_title, Text(w, "header"));
		CloseSimpleWindow(w);
		MainGame.CollectAllDrop();
		Assert.Equal(coins + invite.use_rew.coins, p.resources.coins);
		Assert.Equal(cri + invite.use_rew.cri, p.resources.cri);

		// A third player, whose game is launched with a deep link that carries the code: the
		// start's first ping uses the code, which pays the same.
		AndroidJavaObject.LaunchUri = "game://ref/" + a_code;
		RefFactory.deep_link_was_checked = false;
		AnotherDevice(device_dir);
		coins = p.resources.coins;
		RefFactory.Ping();
		w = ShownSimpleWindow();
		Assert.Equal(invite.txt_title, Text(w, "header"));
		CloseSimpleWindow(w);
		MainGame.CollectAllDrop();
		Assert.Equal(coins + invite.use_rew.coins, p.resources.coins);
		Assert.False(PlayerPrefs.HasKey("deep_link"));
		AndroidJavaObject.LaunchUri = string.Empty;

		// The first player's next start: the server tells of the code's two uses, the owner's
		// reward is paid for each.
		Application.SetPersistentDataPath(device_dir);
		p.xp = a_xp;
		SyncAs(a_id, a_pass, a_code);
		cri = p.resources.cri;
		w = ShownSimpleWindow();
		Assert.Equal(GJL.L("REF_REV_HDR"), Text(w, "header"));
		CloseSimpleWindow(w);
		MainGame.CollectAllDrop();
		Assert.Equal(cri + 2 * invite.owner_rew.cri, p.resources.cri);
		FramesUntil(() => RefFactory.cur_state == RefFactory.OK && CloudStorage.finished, 600, "first player synced");
	}

	/// <summary>The Facebook login as the social window's button starts it, until its link check is done.</summary>
	static void FacebookLogin()
	{
		Tap(GameGUI.scene_main.GetElementByName("main_2"));
		FramesUntil(() => SocialWindow.me != null, 60, "social window");
		WaitForAnimation(SocialWindow.me.scene);
		Tap(SocialWindow.me.scene.GetElementByName("fr_btn_fb"));
		FramesUntil(() => OnScreen("fb_connect").Any(), 60, "Facebook login window");
		SOLRADORScene login = OnScreen("fb_connect").Single();
		WaitForAnimation(login);
		Tap(login.GetElementByName("btn_connect"));
		Assert.NotEqual(string.Empty, GJSocial.fb_id);
		// The link check runs now, or at the next ping when the server is busy.
		FramesUntil(() => (CloudStorage.stack.Count == 0 && !CloudStorage.in_progress) || CloudStorageDialog.visible, 900, "Facebook link checked");
	}

	/// <summary>Another device (its own storage and device id) with a new player on it, synced as its first start.</summary>
	static void AnotherDevice(string device_dir)
	{
		Application.SetPersistentDataPath(Path.Combine(device_dir, "device-" + Guid.NewGuid().ToString("N").Substring(0, 8)));
		Facebook.FB.LogOut();
		GJSocial.fb_id = string.Empty;
		MainGame.player.xp = 0;
		SyncAs(Guid.NewGuid().ToString("N"), string.Empty, string.Empty);
		FramesUntil(() => RefFactory.cur_state == RefFactory.OK && MainGame.player.ref_code != string.Empty && CloudStorage.finished, 600, "new player synced");
	}

	public static void CloudSave(string device_dir)
	{
		Player p = MainGame.player;
		string a_id = p.unique_id, a_pass = p.ref_password, a_code = p.ref_code;
		int a_xp = p.xp;
		try
		{
			// Device 1: progress, saved to the cloud as the exit dialog saves it, then the Facebook login.
			new GameRes(0, 0, 0, 0, 0, 0, 10).ProcessDropInvisible();
			p.SerializeAndSave(true);
			FramesUntil(() => RefFactory.cur_state == RefFactory.OK, 300, "save put");
			ServerForgetsFacebookLinks();
			FacebookLogin();
			Assert.False(CloudStorageDialog.visible);

			// Device 2: its new player logs in with the same Facebook account: device 1's save is offered.
			AnotherDevice(device_dir);
			FacebookLogin();
			FramesUntil(() => OnScreen("storage_dialog").Any(), 600, "cloud save offered");
			SOLRADORScene dlg = OnScreen("storage_dialog").Single();
			WaitForAnimation(dlg);
			Assert.Equal((a_xp + 10).ToString(), Text(dlg, "remote_xp"));
			Assert.Equal("0", Text(dlg, "local_xp"));
			Assert.Equal("Level 1", Text(dlg, "local_cri"));
			Assert.True(LiesOn(dlg, "local_cri", "button_local") && LiesOn(dlg, "remote_cri", "button_remote"));
			Assert.True(LiesOn(dlg, "local_txt", "button_local") && LiesOn(dlg, "local_xp", "button_local") && LiesOn(dlg, "remote_txt", "button_remote") && LiesOn(dlg, "remote_xp", "button_remote"));
			Assert.True(TextDrawn(dlg, "txt").yMin >= dlg.GetElementByName("button_local").spr.GetVisibleWorldRect().yMax && WithinPanel(dlg));   // the message above the buttons
			// Local: the player keeps its own game and takes the link over.
			string b_id = p.unique_id, b_pass = p.ref_password, b_code = p.ref_code;
			Tap(dlg.GetElementByName("button_local"));
			FramesUntil(() => !CloudStorage.in_progress && RefFactory.cur_state == RefFactory.OK, 300, "link taken");
			Assert.Equal(b_id, p.unique_id);
			Assert.Equal(0, p.xp);
			new GameRes(0, 0, 0, 0, 0, 0, 5).ProcessDropInvisible();
			p.SerializeAndSave(true);
			FramesUntil(() => RefFactory.cur_state == RefFactory.OK, 300, "save put");

			// Device 3: device 2's save is offered; the cloud save is taken: it is what the next start loads.
			AnotherDevice(device_dir);
			FacebookLogin();
			FramesUntil(() => OnScreen("storage_dialog").Any(), 600, "cloud save offered");
			dlg = OnScreen("storage_dialog").Single();
			WaitForAnimation(dlg);
			Assert.Equal("5", Text(dlg, "remote_xp"));
			Tap(dlg.GetElementByName("button_remote"));
			SOLRADORScene w = ShownSimpleWindow();
			Assert.Equal(GJL.L("HDR_NEED_RESTART"), Text(w, "header"));
			Player loaded = Player.DeserializeAndLoad(false);
			Assert.Equal(b_id, loaded.unique_id);
			Assert.Equal(5, loaded.xp);

			// The Facebook link stayed with device 2's player, whose save was taken: device 3's next
			// start, now that player's (its device link is to the new player it threw away, with an
			// older save), keeps its game, and its Facebook login's link check ends.
			NoRestart();
			CloseSimpleWindow(w);
			Player.player_save_disabled = false;
			CloudStorage.in_progress = false;
			Facebook.FB.LogOut();
			GJSocial.fb_id = string.Empty;
			p.xp = 5;
			SyncAs(b_id, b_pass, b_code);
			FramesUntil(() => RefFactory.cur_state == RefFactory.OK && CloudStorage.finished, 600, "device 2's player synced");
			FacebookLogin();
			Assert.False(CloudStorageDialog.visible);
		}
		finally
		{
			NoRestart();
			Player.player_save_disabled = false;
			Application.SetPersistentDataPath(device_dir);
			p.xp = a_xp + 10;                       // the first player's saved progress
			SyncAs(a_id, a_pass, a_code);
		}
		FramesUntil(() => RefFactory.cur_state == RefFactory.OK && CloudStorage.finished, 600, "first player synced");
	}
}

/// <summary>
/// The offers as a player meets them, each on a new player's town of its own (start/Program.cs,
/// against the server stand-in): the offer wall's free crystals, a preset banner and the bank's
/// timed sale, a one-time offer given by a quest, a video offer.
/// </summary>
public class JobsOffersTests
{
	[Fact]
	public void FreeCrystalsOpenTheOfferWallAndTheRewardItReportsIsCreditedOnce()
	{
		using (var town = new GameOnDevice<JobsOffersTests>())
		{
			town.Run(nameof(OfferWall));
			using (var next = GameOnDevice<JobsOffersTests>.NotStarted())
				next.Run(nameof(FreeCrystalsReminderAtStart), town.device_dir);
		}
	}

	[Fact]
	public void PresetBannerLeadsToTheBankWhoseTimedSaleDoublesItsPacks() { OnNewTown(nameof(BannerAndSale), nameof(SaleAfterARestart)); }

	[Fact]
	public void OneTimeOfferOpensWhenItsQuestStartsAndIsBoughtWithCrystals() { OnNewTown(nameof(OneTimeOffer)); }

	[Fact]
	public void VideoOfferPlaysThroughTheAdNetworkAndPaysItsRewardOnce() { OnNewTown(nameof(VideoOffer), nameof(OffersTheNextDay)); }

	/// <summary>A step on a new player's town, then, when given, a step on the next start of the same device.</summary>
	static void OnNewTown(string step, string next_start = null)
	{
		using (var town = new GameOnDevice<JobsOffersTests>())
		{
			town.Run(step);
			if (next_start == null)
				return;
			using (var next = GameOnDevice<JobsOffersTests>.NotStarted())
				next.Run(next_start, town.device_dir);
		}
	}

	// The steps below run on the town's game, in its load context (GameOnDevice.Run).

	static void CollectedUntil(Func<bool> done, int max, string what)
	{
		FramesUntil(() => { MainGame.CollectAllDrop(); return done(); }, max, what);
	}

	/// <summary>A scene shown and still, once the quest-complete and level-up windows before it are closed.</summary>
	static SOLRADORScene ShownPast(string name)
	{
		FramesUntil(() =>
		{
			foreach (SOLRADORScene w in new[] { "quest_complete", "level_up" }.SelectMany(n => OnScreen(n)).Where(w => !w.is_animating_window).ToList())
				Tap(w.GetElementByName(w.scene_name == "level_up" ? "btn_share" : "close"));
			return OnScreen(name).Any(w => !w.is_animating_window);
		}, 300, name);
		return OnScreen(name).First(w => !w.is_animating_window);
	}

	/// <summary>The tutorial played to its end: a cottage bought in the shop and placed.</summary>
	static void EndTutorial()
	{
		if (!GameScriptEngine.running.Any(t => t.id == 1000))
			return;
		Tap(GameGUI.scene_main.GetElementByName("shop"));
		FramesUntil(() => GameShop.me != null && !GameShop.me.scene.is_animating_window, 120, "shop");
		Tap(OnScreen("shop_item_").Single(i => i.temp_id == 101).GetElementByName("button"));
		FramesUntil(() => GameGUI.shop == null && MainGame.building_object != null, 120, "placing");
		SOLRADORElement ok = Shown("move_co").GetElementByName("ok");
		FramesUntil(() => ScreenPoint(ok.spr).y > 0, 300, "placing buttons on screen");
		Tap(ok);
		FramesUntil(() => GameScriptEngine.running.Count == 0, 120, "the tutorial's end");
		Tap(Shown("quest_complete").GetElementByName("close"));   // the cottage's quest
		FramesUntil(() => !OnScreen("quest_complete").Any() && !WindowStacker.opened, 120, "quest complete closed");
	}

	public static void OfferWall()
	{
		Player p = MainGame.player;
		p.cur_level = 62;                            // the bank offers free crystals from level 62
		Tap(GameGUI.scene_main.GetElementByName("btn_cri"));
		SOLRADORScene bank = Shown("bank_new");
		Assert.True(LiesOn(bank, "txt_sp_offer", "sp_offer") && WithinPanel(bank));   // "Free crystals" on its button in one line
		Tap(bank.GetElementByName("sp_offer"));     // the wall is shown and closed at once

		// Offers completed on the wall: the wall's poll, 20 s after it opened, credits them once.
		int cri = p.resources.cri;
		FyberPlugin.Fyber.EarnForTests(7);
		CollectedUntil(() => p.resources.cri != cri, 900, "the wall's reward credited");
		StartProgram.Frames(30);
		MainGame.CollectAllDrop();
		Assert.Equal(cri + 7, p.resources.cri);
		p.xp = 99999;                                // past the last level, where the next start finds it
		p.tutorial_active = false;
		StartProgram.Run("quit");
	}

	/// <summary>
	/// The next start at the top level syncs and reminds of the free crystals; the reminder takes the
	/// tap on its close button before the HUD, and its button opens the bank with the server's prices.
	/// </summary>
	public static void FreeCrystalsReminderAtStart(string device_dir)
	{
		OnDevice(device_dir);
		StartProgram.BuildScene();
		FramesUntil(() => MainGame.game_fully_started && RefFactory.cur_state == RefFactory.OK, 1200, "main screen");
		Assert.True(MainGame.player.level >= 62);
		SOLRADORScene reminder = Shown("cry_reminder");
		Assert.Equal(GJL.L("FREE_CRY_REMINDER_TXT"), Text(reminder, "text"));
		Assert.True(LiesOn(reminder, "txt_button", "button") && WithinPanel(reminder));
		// Its close button lies over the HUD's offer arrows, once they show: the window takes the tap.
		FramesUntil(() => GameGUI.scene_main.GetElementByName("so_up").visible, 600, "the offer arrows");
		Assert.True(LiesOn(GameGUI.scene_main, "so_c_1", "so_b_1"));   // the HUD offer's time left on its back
		Tap(reminder.GetElementByName("close"));
		FramesUntil(() => !OnScreen("cry_reminder").Any(), 120, "the reminder closed");
		// Then the banner; once it is closed and two days have passed, the next reminder's button opens
		// the bank with the server's prices.
		Tap(Shown("banner").GetElementByName("close"));
		FramesUntil(() => !WindowStacker.opened, 120, "the banner closed");
		MainGame.me.game_options.last_free_cry_reminder_time = 0;
		GameGUI.CheckShowFreeCrystallsReminderWindow();
		Tap(Shown("cry_reminder").GetElementByName("button"));
		Assert.Equal("0.99", Text(Shown("bank_new"), "prod_price_0"));
		Assert.Null(EngineLoop.LastException);
	}

	public static void BannerAndSale()
	{
		Player p = MainGame.player;
		List<AtomDonatePrice> cri = MainGame.prices.cri_price;
		// stubs/Server's presets: a bank banner from level 2, and a 2x sale on crystal packs 2 and 3
		// for an hour of the player's time.
		Assert.Empty(OnScreen("banner"));
		EndTutorial();                               // no banner over the tutorial
		RefFactory.ShowRefReward("invite", new GameRes(10, 0, 0, 0, 0, 0));
		p.cur_level = 2;
		SOLRADORScene reward = Shown("simple_window");
		StartProgram.Frames(30);
		Assert.Empty(OnScreen("banner"));            // nor over a reward window, until it is closed
		Tap(reward.GetElementByName("button"));
		SOLRADORScene banner = Shown("banner");
		Assert.True(WithinPanel(banner));   // its close on its picture, no blank buttons past it
		Tap(banner.GetElementByName("back"));
		SOLRADORScene bank = Shown("bank_new");
		Assert.Equal(GJCommon.FormatInt(cri[1].count * 2) + " " + GJL.CHAR_CRI, Text(bank, "prod_name_1"));
		Assert.Equal(GJCommon.FormatInt(cri[2].count * 2) + " " + GJL.CHAR_CRI, Text(bank, "prod_name_2"));
		Assert.Equal(GJCommon.FormatInt(cri[3].count) + " " + GJL.CHAR_CRI, Text(bank, "prod_name_3"));
		Assert.Equal("x2", Text(bank, "act_txt"));
		GamePresets sale = BankWindowNew.me.timer_preset;
		int left = sale.time_left_for_bank;
		Assert.InRange(left, 1, 3600);
		Assert.Contains(Text(bank, "act_timer"), new[] { GameGUI.FormatTime(left + 1), GameGUI.FormatTime(left + 2) });

		// A pack on sale, paid: it gives twice its crystals and bonus.
		int had = p.resources.cri;
		InAppBilling.SetPaidForTests(true);
		Tap(bank.GetElementByName("btn_1"));
		CollectedUntil(() => p.resources.cri != had, 120, "the pack given");
		Assert.Equal(had + (cri[1].count + cri[1].bonus) * 2, p.resources.cri);

		// Ten minutes of the sale go by, then the player leaves.
		SavedPreset.preset_start_time[SavedPreset.presets_id.IndexOf(sale.id)] -= 600;
		StartProgram.Run("quit");
	}

	public static void SaleAfterARestart(string device_dir)
	{
		OnDevice(device_dir);
		StartToMainScreen();
		Tap(GameGUI.scene_main.GetElementByName("btn_cri"));
		Shown("bank_new");
		Assert.InRange(BankWindowNew.me.timer_preset.time_left_for_bank, 1, 3000);   // the sale goes on where it was
	}

	public static void OneTimeOffer()
	{
		Player p = MainGame.player;
		// Quest 9, a one-time offer, follows quest 8 (build a market): placing one completes it.
		p.quests.AddQuestByID(8);
		p.quests.CheckQuestObjective(QuestObjective.ACT_PLACE_BUILDING, 301);
		SOLRADORScene offer = ShownPast("one_time_offer");
		Assert.True(p.quests.IsQuestActive(9));
		Assert.Equal(GJL.L("Q_OO_COINS"), Text(offer, "txt_header"));
		Assert.Equal(GJL.CHAR_CRI + " 5", Text(offer, "txt_price"));
		Assert.Equal(GameGUI.FormatTime(p.quests.GetQuest(9).time_left), Text(offer, "txt_timer"));
		Assert.True(LiesOn(offer, "txt_price", "btn_buy") && WithinPanel(offer));

		// With too few crystals its button opens the bank, whose close brings the offer back.
		int had = p.resources.cri;
		p.resources.cri = 2;
		Tap(offer.GetElementByName("btn_buy"));
		FramesUntil(() => BankWindowNew.me != null, 120, "bank");
		WaitForAnimation(BankWindowNew.me.scene);
		Tap(BankWindowNew.me.scene.GetElementByName("close"));
		offer = ShownPast("one_time_offer");
		p.resources.cri = had;

		// Its button pays its price in crystals and gives what it holds.
		MainGame.CollectAllDrop();
		int coins = p.resources.coins, cri = p.resources.cri;
		Tap(offer.GetElementByName("btn_buy"));
		CollectedUntil(() => p.quests.quest_done.Contains(9) && p.resources.coins == coins + 500, 300, "offer bought");
		Assert.Equal(cri - 5, p.resources.cri);
		FramesUntil(() => !OnScreen("one_time_offer").Any(), 120, "offer closed");
	}

	public static void VideoOffer()
	{
		Player p = MainGame.player;
		// stubs/Server's side offer 3 carries the video offer: a video watched gives a loaf of bread.
		SpecialOffer side = MainGame.game_data.GetSpecialOfferByID(3);
		SpecialOfferItem video = side.products.Single(i => i.custom_type == SpecialOfferItem.CUST_TYPE_BRANDENGAGE);
		Assert.Equal(VideoOffers.MAX_DAILY_VIDEO_OFFERS, video.total_count);
		SpecialOfferDialog.OpenSpecificOffer(3, -1);
		Shown("special_offer");
		SOLRADORScene card = OnScreen("special_offer_item_").Single(s => Text(s, "txt_name") == GJL.L("VIDEO_OFFER"));
		Assert.Equal(GJL.L("FREE"), Text(card, "txt_price"));

		int bread = p.resources.GetItemsCount(1);
		Tap(card.GetElementByName("button"));
		CollectedUntil(() => p.resources.GetItemsCount(1) != bread, 120, "video reward");
		StartProgram.Frames(30);
		MainGame.CollectAllDrop();
		Assert.Equal(bread + 1, p.resources.GetItemsCount(1));
		Assert.Equal(1, video.use_count);
		Assert.Equal(1, p.unistorage.GetIntValueOrDefault("shown_vo", 0));

		// Baker's basket, one to a player, bought for crystals; then the day's last videos are seen and a day goes by.
		Tap(OnScreen("special_offer_item_").Single(s => Text(s, "txt_name") == "Baker's basket").GetElementByName("button"));
		CollectedUntil(() => p.resources.GetItemsCount(1) == bread + 4, 120, "the basket given");
		StartProgram.Frames(60);
		FramesUntil(() => RefFactory.cur_state == RefFactory.OK, 300, "the purchase reported");
		p.unistorage.SetValue("shown_vo", VideoOffers.MAX_DAILY_VIDEO_OFFERS.ToString());
		p.last_day_bonus_time -= 86400;
		StartProgram.Run("quit");
	}

	public static void OffersTheNextDay(string device_dir)
	{
		OnDevice(device_dir);
		StartToMainScreen();
		FramesUntil(() => RefFactory.exclusives_loaded, 300, "the server's offers");
		SpecialOfferDialog.OpenSpecificOffer(3, -1);
		Shown("special_offer");
		// The server counts the basket bought, and the day's videos start again.
		Assert.Equal(new[] { GJL.L("VIDEO_OFFER") }, OnScreen("special_offer_item_").Select(s => Text(s, "txt_name")));
	}
}
