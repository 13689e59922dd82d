using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop's and the server's jobs as a player runs them on the main screen of a started game
/// (start/Program.cs, against the server stand-in): the bank, the server's exclusive offer, the
/// referral codes, the game going on when the server is out of reach, the cloud save carried to
/// another device through the Facebook login.
/// </summary>
public class JobsServerTests : IClassFixture<JobsServerTests.Town>, IDisposable
{
	/// <summary>One started game for the tests here: a new player's town, the welcome window closed.</summary>
	public class Town : IDisposable
	{
		public readonly string device_dir = Path.Combine(Path.GetTempPath(), "jobs-server-device-" + Guid.NewGuid().ToString("N").Substring(0, 8));

		public Town()
		{
			// One server a process: HTTP_PROXY is read once, so the one ServerSyncTests starts is used.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ServerSyncTests).TypeHandle);
			EngineLoop.Reset();
			Application.SetPersistentDataPath(device_dir);
			StartProgram.BuildScene();
			FramesUntil(() => MainGame.game_fully_started && RefFactory.cur_state == RefFactory.OK && CloudStorage.finished, 1200, "main screen");
			SOLRADORScene welcome = OnScreen("maskot_window").FirstOrDefault();
			if (welcome != null)
				Tap(welcome.GetElementByName("close"));
			FramesUntil(() => GameGUI.hud_really_visible && !OnScreen("maskot_window").Any(), 120, "HUD");
		}

		public void Dispose()
		{
			// The windows' statics outlive the engine: nothing is left open for the next tests.
			BankWindowNew.me = null;
			BankWindowNew.visible = false;
			SocialWindow.me = null;
			SpecialOfferDialog.me = null;
			SpecialOfferDialog.visible = false;
			CloudStorageDialog.visible = false;
			WindowStacker.opened = false;
			WindowStacker.modal_on_close = null;
			Facebook.FB.LogOut();
			GJSocial.fb_id = string.Empty;
			SOLRADOREngine.UnsetModal();
			QuestBar.icons.Clear();
			MainGame.player = null;
			MainGame.me = null;
			MainGame.game_init_done = false;
			MainGame.game_fully_started = false;
			EngineLoop.Reset();
			Application.SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "unity-standin", "persistent"));
			try { Directory.Delete(device_dir, true); } catch (IOException) { }
		}
	}

	readonly string server_url = RefFactory.SERVER_URL;
	readonly string payment_url = BillingManager.PAYMENT_SERVER_URL;

	readonly Town town;

	public JobsServerTests(Town town)
	{
		this.town = town;
	}

	/// <summary>Back to the main screen with the server in reach: windows a test left open are closed.</summary>
	public void Dispose()
	{
		RefFactory.SERVER_URL = server_url;
		BillingManager.PAYMENT_SERVER_URL = payment_url;
		InAppBilling.SetPaidForTests(false);
		Player.player_save_disabled = false;
		NoRestart();
		if (Application.persistentDataPath != town.device_dir)
			Application.SetPersistentDataPath(town.device_dir);
		// A closed offer dialog opens the bank again: windows are closed until none is left.
		for (int i = 0; i < 3; i++)
		{
			foreach (SOLRADORScene w in OnScreen("simple_window"))
				CloseSimpleWindow(w);
			foreach (BigDialog d in new BigDialog[] { SpecialOfferDialog.me, BankWindowNew.me, SocialWindow.me })
			{
				if (d == null || d.scene == null)
					continue;
				WaitForAnimation(d.scene);
				d.Close();
				WaitForAnimation(d.scene);
			}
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

	static void FramesUntil(Func<bool> done, int max, string what)
	{
		for (int i = 0; i < max && !done(); i += 5)
			StartProgram.Frames(5);
		Assert.True(done(), what + ": not reached in " + max + " frames");
	}

	/// <summary>The GUI scenes on screen by name, as the screen listing finds them.</summary>
	static IEnumerable<SOLRADORScene> OnScreen(string name)
	{
		var on_screen = (List<SOLRADORScene>)typeof(SOLRADOREngine)
			.GetField("scenes_on_screen", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		return on_screen.Where(s => s.scene_name == name).ToList();
	}

	/// <summary>A player's tap at the screen centre of a GUI element (origin bottom left).</summary>
	static void Tap(SOLRADORElement e)
	{
		Assert.True(e.visible, e.name + " is hidden");
		Camera cam = Camera.allCameras.Where(c => (c.cullingMask & (1 << e.go.layer)) != 0).OrderByDescending(c => c.depth).First();
		Vector2 p = cam.WorldToScreenPoint(e.spr.GetVisibleWorldRect().center);
		StartProgram.Run(string.Format("tap {0:0} {1:0}", p.x, p.y));
	}

	static void WaitForAnimation(SOLRADORScene scene)
	{
		FramesUntil(() => !scene.is_animating_window, 120, scene.scene_name + " animation");
	}

	static string Text(SOLRADORScene scene, string element)
	{
		return scene.GetElementByName(element).txt.text;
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

	[Fact]
	public void BankShowsTheServersPricesOnItsTabsAndAnUnpaidPurchaseGivesNothing()
	{
		Tap(GameGUI.scene_main.GetElementByName("btn_cri"));
		FramesUntil(() => BankWindowNew.me != null, 60, "bank");
		SOLRADORScene bank = BankWindowNew.me.scene;
		WaitForAnimation(bank);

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

	[Fact]
	public void ServersExclusiveOfferShowsInTheBankAndOpensItsDialogWithItsTimeLeft()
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

		Tap(bank.GetElementByName("btn_of"));
		FramesUntil(() => SpecialOfferDialog.me != null && SpecialOfferDialog.me.scene != null, 60, "offer dialog");
		WaitForAnimation(SpecialOfferDialog.me.scene);
		SOLRADORScene item = OnScreen("special_offer_item_").Single();
		Assert.Equal("Bread and wheat.", Text(item, "txt_desc"));
		Assert.Equal("1.99", Text(item, "txt_price"));
		Assert.Equal(GameGUI.FormatTime(offer.GetSecondsLeft()), Text(SpecialOfferDialog.me.scene, "txt_timer"));
		Assert.InRange(offer.GetSecondsLeft(), 1, 3 * 24 * 3600);

		// Its buy button goes to the billing, which answers unpaid: nothing is given.
		int bread = MainGame.player.resources.GetItemsCount(1);
		Tap(item.GetElementByName("button"));
		StartProgram.Frames(10);
		Assert.Equal(bread, MainGame.player.resources.GetItemsCount(1));
		Assert.Equal(0, offer.products[0].use_count);
	}

	[Fact]
	public void ServerOutOfReachTheGameGoesOnAndTheBankSaysItCannotConnect()
	{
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
			MainGame.prices = prices;
		}

		// The server back: the next ping finds it.
		RefFactory.SERVER_URL = server_url;
		BillingManager.PAYMENT_SERVER_URL = payment_url;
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

	[Fact]
	public void ReferralCodeOfAnotherPlayerPaysBothAndADeepLinkUsesItsCode()
	{
		Player p = MainGame.player;
		string a_id = p.unique_id, a_pass = p.ref_password, a_code = p.ref_code;
		RefData invite = MainGame.game_data.GetRefType("invite");

		// The social window (HUD button main_2) shows the player's own code.
		Tap(GameGUI.scene_main.GetElementByName("main_2"));
		FramesUntil(() => SocialWindow.me != null, 60, "social window");
		WaitForAnimation(SocialWindow.me.scene);
		Assert.Equal(a_code, Text(SocialWindow.me.scene, "txt_code"));
		SocialWindow.me.Close();
		WaitForAnimation(SocialWindow.me.scene);

		// Another player: it enters the first one's code in its social window.
		int a_xp = p.xp;
		AnotherDevice();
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

		// A deep link with a code uses it the same way: this player has used one already.
		DeepLinking.ProcessRefCode(a_code);
		w = ShownSimpleWindow();
		Assert.Equal(GJL.L("REF_USE_ERROR_TXT_22"), Text(w, "text"));
		Assert.False(PlayerPrefs.HasKey("deep_link"));
		CloseSimpleWindow(w);

		// The first player's next start: the server tells of the code's use, the owner's reward is paid.
		Application.SetPersistentDataPath(town.device_dir);
		p.xp = a_xp;
		SyncAs(a_id, a_pass, a_code);
		cri = p.resources.cri;
		w = ShownSimpleWindow();
		Assert.Equal(GJL.L("REF_REV_HDR"), Text(w, "header"));
		CloseSimpleWindow(w);
		MainGame.CollectAllDrop();
		Assert.Equal(cri + invite.owner_rew.cri, p.resources.cri);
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
	void AnotherDevice()
	{
		Application.SetPersistentDataPath(Path.Combine(town.device_dir, "device-" + Guid.NewGuid().ToString("N").Substring(0, 8)));
		Facebook.FB.LogOut();
		GJSocial.fb_id = string.Empty;
		MainGame.player.xp = 0;
		SyncAs(Guid.NewGuid().ToString("N"), string.Empty, string.Empty);
		FramesUntil(() => RefFactory.cur_state == RefFactory.OK && MainGame.player.ref_code != string.Empty && CloudStorage.finished, 600, "new player synced");
	}

	[Fact]
	public void CloudSaveOfOneDeviceIsOfferedOnAnotherThroughFacebookAndTheChoiceIsKept()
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
			FacebookLogin();
			Assert.False(CloudStorageDialog.visible);

			// Device 2: its new player logs in with the same Facebook account: device 1's save is offered.
			AnotherDevice();
			FacebookLogin();
			FramesUntil(() => OnScreen("storage_dialog").Any(), 600, "cloud save offered");
			SOLRADORScene dlg = OnScreen("storage_dialog").Single();
			WaitForAnimation(dlg);
			Assert.Equal((a_xp + 10).ToString(), Text(dlg, "remote_xp"));
			Assert.Equal("0", Text(dlg, "local_xp"));
			// Local: the player keeps its own game and takes the link over.
			string b_id = p.unique_id;
			Tap(dlg.GetElementByName("button_local"));
			FramesUntil(() => !CloudStorage.in_progress && RefFactory.cur_state == RefFactory.OK, 300, "link taken");
			Assert.Equal(b_id, p.unique_id);
			Assert.Equal(0, p.xp);
			new GameRes(0, 0, 0, 0, 0, 0, 5).ProcessDropInvisible();
			p.SerializeAndSave(true);
			FramesUntil(() => RefFactory.cur_state == RefFactory.OK, 300, "save put");

			// Device 3: device 2's save is offered; the cloud save is taken: it is what the next start loads.
			AnotherDevice();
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
		}
		finally
		{
			NoRestart();
			Player.player_save_disabled = false;
			Application.SetPersistentDataPath(town.device_dir);
			p.xp = a_xp + 10;                       // the first player's saved progress
			SyncAs(a_id, a_pass, a_code);
		}
		FramesUntil(() => RefFactory.cur_state == RefFactory.OK && CloudStorage.finished, 600, "first player synced");
	}
}
