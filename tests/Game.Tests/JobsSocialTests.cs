using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static Play;
using Xunit;

/// <summary>
/// The social and server jobs as a player runs them on a started game (start/Program.cs, against
/// the server stand-in): the leaderboard, push tags and the Play Games sign-in with its
/// achievements, Facebook gifts.
/// </summary>
public class JobsSocialTests : IClassFixture<GameOnDevice<JobsSocialTests>>
{
	readonly GameOnDevice<JobsSocialTests> town;

	public JobsSocialTests(GameOnDevice<JobsSocialTests> town)
	{
		this.town = town;
	}

	[Fact]
	public void LeaderboardAtLevel5RefusesAShortNickJoinsAndAnOrderHandedInScoresOnTheServerAndPaysItsThreshold() { town.Run(nameof(Leaderboard)); }

	// The steps below run on a device's game, in its load context (GameOnDevice.Run).

	static void CloseSimpleWindow()
	{
		SOLRADORScene w = Shown("simple_window");
		Tap(w.GetElementByName("close"));
		FramesUntil(() => !OnScreen("simple_window").Any(), 120, "simple window closed");
	}

	public static void Leaderboard()
	{
		Player p = MainGame.player;
		// A player of level 5: the leaderboard's icon comes with the live board the server listed.
		p.xp = 500;
		p.cur_level = 5;
		FramesUntil(() => GameGUI.leaderboard_icon_visible, 300, "leaderboard icon");
		GameObject icon = (GameObject)typeof(GameGUI).GetField("cur_lb_icon_go", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		SOLRADORElement crown = new[] { "so_icon_1", "so_icon_2" }.Select(n => GameGUI.scene_main.GetElementByName(n)).Single(e => e.visible && e.spr.gameObject == icon);
		Tap(crown);
		SOLRADORScene lb = Shown("leaderboard");
		Assert.DoesNotContain(OnScreen("leaderboard_order_"), o => o.visible);   // before the join the prizes tab shows no order tile

		// Joining: a nickname shorter than 4 letters is refused with the code's message.
		Tap(lb.GetElementByName("btn_take_part"));
		StartProgram.Run("type abc");
		Assert.Equal(GJL.L("LB_NICKERR_TXT_LEN", 4), Text(Shown("simple_window"), "text"));
		CloseSimpleWindow();
		lb = Shown("leaderboard");
		Tap(lb.GetElementByName("btn_take_part"));
		StartProgram.Run("type Tester");
		Leaderboards boards = MainGame.player.leaderbords;
		Assert.Equal("Tester", boards.cur_leaderbord.nick_name);
		Assert.True(OnScreen("leaderboard_prize_row_").First(r => r.visible) is var prize && TextDrawn(prize, "txt_header").yMin >= TextDrawn(prize, "txt_desc").yMax && WithinPanel(prize, lb) && WithinPanel(lb));   // a prize's name above its places, not over them
		Assert.True(OnScreen("leaderboard_row_").All(r => r.GetElementByName("back").spr.GetWorldRect() is var strip && r.GetElementByName("flag").spr.GetWorldRect() is var flag && strip.xMax <= lb.GetElementByName("back").spr.GetWorldRect().xMax && strip.height <= LeaderboardDialog.ITEMS_INTERVAL && flag.yMin >= strip.yMin && flag.yMax <= strip.yMax && Drawn(r, "back") is var drawn && new[] { "pos", "flag", "nickname", "score" }.Select(n => Drawn(r, n)).All(d => d.xMin >= drawn.xMin && d.xMax <= drawn.xMax && d.yMin >= drawn.yMin && d.yMax <= drawn.yMax)));   // the top rows' strips within the board, one row high, each row's position, flag, name and score within its strip

		// The score prizes' list, shown first, holds the prize for 10 tokens; the rank list the places' prizes.
		Assert.Equal(new[] { GJL.L("LB_SCORE", 10) }, OnScreen("leaderboard_prize_row_").Where(r => r.visible).Select(r => Text(r, "txt_desc")));
		Tap(lb.GetElementByName("btn_rew_0"));
		Assert.Equal(new[] { GJL.L("LB_PRIZE_PLACE", 1), GJL.L("LB_PRIZE_PLACES", "2 - 10") }, OnScreen("leaderboard_prize_row_").Where(r => r.visible).Select(r => Text(r, "txt_desc")).OrderBy(t => t, StringComparer.Ordinal));

		// Logged in to Facebook.
		ServerForgetsFacebookLinks();
		GJSocial.InitializeFBSDK();
		FramesUntil(() => GJSocial.IsLoggedIn() && CloudStorage.stack.Count == 0 && !CloudStorage.in_progress && RefFactory.cur_state == RefFactory.OK, 600, "Facebook login");

		// The orders tab, once the board's requests are answered (a reply in flight would set the
		// board back to idle over the score request): the coins order (50 tokens) is handed in;
		// 10 tokens is a reward threshold. 5 coins short, a friend invited instead covers them:
		// the order is handed in once, on the board left open.
		Tap(lb.GetElementByName("btn_3"));
		FramesUntil(() => boards.cur_state == Leaderboards.ST_OK, 300, "board idle");
		Assert.Equal("Orders", Text(lb, "txt_header"));
		Assert.EndsWith("Your score: 0", Text(lb, "descr"));
		SOLRADORScene coins_order = OnScreen("leaderboard_order_").Single(s => s.visible && Text(s, "txt_name") == GJL.L("RES_COINS"));
		Assert.True(LiesOn(lb, "btn_take_part_txt", "btn_take_part") && LiesOn(coins_order, "txt_button", "button") && Beside(coins_order, "txt_count", "icon") && WithinPanel(coins_order, lb) && WithinPanel(lb));
		Assert.Equal(3, OnScreen("leaderboard_order_").Count(s => s.visible && s != coins_order && Beside(s, "txt_count", "icon") && Apart(Drawn(s, "icon"), Drawn(s, "txt_count"), Drawn(s, "txt_name"), Drawn(s, "txt_tokens"), Drawn(s, "button"))));   // bread, wheat and pie by their icons, icon, count, name, tokens and button clear of one another
		p.resources.coins = 95;
		Tap(coins_order.GetElementByName("button"));
		SOLRADORScene invite = Shown("friend_buy_req");
		Assert.True(LiesOn(invite, "txt_invite", "btn_invite") && WithinPanel(invite));
		Assert.True(Beside(invite, "res_txt_1", "res_i_1"));   // what is missing: its count beside its icon
		Assert.True(invite.elements.Where(e => e.go != null).Max(e => e.go.transform.position.z) < new[] { "leaderboard", "leaderboard_order_", "leaderboard_row_", "leaderboard_prize_row_" }.SelectMany(OnScreen).SelectMany(s => s.elements).Where(e => e.go != null).Min(e => e.go.transform.position.z));   // in front of every part of the board
		Tap(invite.GetElementByName("btn_invite"));
		FramesUntil(() => !OnScreen("friend_buy_req").Any(), 120, "invite closed");
		Assert.Equal((0, 50, 1), (p.coins, boards.cur_leaderbord.score, p.friend_buy_request.day_request_count));

		// The threshold's reward window pays 500 coins on its close.
		SOLRADORScene rew = Shown("level_up");
		Assert.Equal(GJL.L("LEADER_REW_SCORE"), Text(rew, "level"));
		Assert.True(TextDrawn(rew, "level").yMin >= TextDrawn(rew, "txt_2").yMax);   // the score's label above the main text, not into it
		Tap(rew.GetElementByName("close"));
		FramesUntil(() => !OnScreen("level_up").Any(), 120, "reward window closed");
		Assert.Equal(500, p.coins);

		// The score went to the server: the player is first on its board, in the top and nearby lists.
		FramesUntil(() => boards.cur_leaderbord.position == 1 && boards.cur_leaderbord.leaderbord_info.top100.Count > 0, 600, "score on the server");
		LeaderBoardScore top = boards.cur_leaderbord.leaderbord_info.top100[0];
		Assert.Equal(("Tester", 50, p.unique_id), (top.name, top.score, top.id));
		Assert.Contains(boards.cur_leaderbord.leaderbord_info.local_score, s => s.IsMe() && s.score == 50);
		// The crown (slot 2 beside an offer) reopens the board closed under the invite, and it takes taps.
		Tap(new[] { "so_icon_1", "so_icon_2" }.Select(n => GameGUI.scene_main.GetElementByName(n)).Last(e => e.visible));
		Tap(Shown("leaderboard").GetElementByName("close"));
		FramesUntil(() => !OnScreen("leaderboard").Any(), 120, "reopened board closed by its close");
	}
}

/// <summary>
/// A first start on a new device (start/Program.cs): the Play Games sign-in and its achievements,
/// the push registration and its tags. Its own class: a town of the class above, left idle while
/// another device runs, would lose its pace to the wall clock.
/// </summary>
public class JobsSocialFirstStartTests
{
	[Fact]
	public void PlayGamesSignsInAtFirstStartWhenEnabledAchievementsAndPushTagsReachTheirServices()
	{
		using (var device = GameOnDevice<JobsSocialFirstStartTests>.NotStarted())
			device.Run(nameof(PlayGamesAndPush));
	}

	// The step below runs on the device's game, in its load context (GameOnDevice.Run).

	public static void PlayGamesAndPush()
	{
		// A device where the player had turned Play Games on: its first start explains the
		// permission, then signs in.
		PlayerPrefs.SetInt("gpgs_enabled", 1);
		StartProgram.BuildScene();
		FramesUntil(() => OnScreen("simple_window").Any(), 1200, "permission explained");
		SOLRADORScene perm = Shown("simple_window");
		Assert.Equal(GJL.L("PERMISSION_GOOGLE_HDR"), Text(perm, "header"));
		Tap(perm.GetElementByName("close"));
		FramesUntil(() => GpgsHelper.IsAuthenticated && RefFactory.cur_state == RefFactory.OK, 1200, "signed in");
		Assert.True(Social.localUser.authenticated);
		Assert.Equal(1, PlayerPrefs.GetInt("gpgs_enabled"));
		SOLRADORScene welcome = Shown("maskot_window");
		Tap(welcome.GetElementByName("close"));
		FramesUntil(() => GameGUI.hud_really_visible && !OnScreen("maskot_window").Any(), 120, "HUD");

		// A building finished: the builder achievement's first grade is reported to Play Games.
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FINISH_BUILD, -1, 1);
		SOLRADORScene ach = Shown("achievement_new");
		Assert.Equal(1, GooglePlayGames.PlayGamesPlatform.Instance.Steps["ach_builder"]);
		Tap(ach.GetElementByName("btn_share"));

		// The push registration gave the player id; a level up tags the player with the level.
		Assert.Equal(OneSignal.LOCAL_PLAYER_ID, GJPushNotifications.GetPushID());
		new GameRes(0, 0, 0, 0, 0, 0, 30).ProcessDropInvisible();
		FramesUntil(() => OnScreen("level_up").Any(), 600, "level up");
		Assert.Equal("2", OneSignal.Tags["level"]);

		// The back key's exit dialog saves to Play Games and to the game's server alike.
		Tap(Shown("level_up").GetElementByName("btn_share"));
		FramesUntil(() => !WindowStacker.opened && !SOLRADOREngine.IsModal(), 120, "no window open");
		Assert.True(StartProgram.Run("key Escape"));
		FramesUntil(() => RefFactory.cur_state == RefFactory.OK, 300, "save put");
		Tap(Shown("delete_co_dlg").GetElementByName("button"));
		object state = ServerState();
		lock (state)
			Assert.Equal(MainGame.player.xp.ToString(), (string)Newtonsoft.Json.Linq.JObject.FromObject(state)["Users"][MainGame.player.unique_id]["Buckets"]["xp"]["Data"]);
	}
}

/// <summary>
/// Facebook (start/Program.cs, against the server stand-in), on two devices that share Facebook's
/// data: a player logs in through the social window; a friend's player, new on the other device,
/// logs in too, finds that player (only) among the friends who play, asks it for help from a
/// construction's build window, shares a level up and sends it a gift; the player's next start
/// takes the gift and an operator's item income, and accepts the help request; the friend's next
/// login is credited with the help, and a lack of coins is then covered by inviting a friend.
/// </summary>
public class JobsSocialFacebookTests
{
	[Fact]
	public void FriendWhoPlaysIsFoundAfterTheFacebookLoginAndALevelUpShareReachesFacebook()
	{
		// Two devices on the process's one server: the friend's, started in its step, and the player's.
		using (var friend = GameOnDevice<JobsSocialFacebookTests>.NotStarted())
		using (var player = new GameOnDevice<JobsSocialFacebookTests>())
		{
			string facebook = Path.Combine(player.device_dir, "facebook");
			var first_player = new string[1];
			player.Run(nameof(PlayerLogsIn), facebook, first_player);
			friend.Run(nameof(FriendAsksForHelpAndSendsAGift), facebook, first_player[0]);
			// An operator's income for the player (its Facebook id's), put on the server as its
			// state keeps it: three loaves of bread.
			object state = ServerState();
			lock (state)
				Newtonsoft.Json.JsonConvert.PopulateObject("{\"Incomes\": {\"" + player_fb + "\": [{\"Id\": \"operator-1\", \"Type\": \"item\", \"Items\": {\"1\": 3}}]}}", state);
			player.Run(nameof(PlayerTakesTheGiftAndAcceptsTheHelpRequest));
			friend.Run(nameof(FriendIsCreditedWithTheHelp));
		}
	}

	// The steps below run on a device's game, in its load context (GameOnDevice.Run).

	const string player_fb = Facebook.FB.TEST_USER_ID, friend_fb = "100000000000002";

	/// <summary>The social window's Facebook button, then the login window's connect button.</summary>
	static void FacebookLogin(string fb_user)
	{
		Facebook.FB.SetTestUser(fb_user);
		Tap(GameGUI.scene_main.GetElementByName("main_2"));
		SOLRADORScene social = Shown("social_dialog");
		Tap(social.GetElementByName("fr_btn_fb"));
		SOLRADORScene login = Shown("fb_connect");
		Assert.True(LiesOn(login, "btn_connect_txt", "btn_connect") && LiesOn(login, "btn_later_txt", "btn_later") && WithinPanel(login) && new[] { "header", "txt_sub_header", "txt_0", "txt_1", "txt_2", "txt_3", "txt_4", "txt_5" }.Select(n => TextDrawn(login, n)).ToList() is var t && t.All(a => t.Count(b => a.xMin < b.xMax && b.xMin < a.xMax && a.yMin < b.yMax && b.yMin < a.yMax) == 1) && t.Skip(1).All(b => t[0].yMin > b.yMax));   // labels on their buttons, the header over the texts, no two texts over each other
		for (int i = 0; i < 6; i++)
			Assert.Equal(GJL.L("FB_LOGIN_DLG_TXT_" + i), Text(login, "txt_" + i));
		Tap(login.GetElementByName("btn_connect"));
		Assert.Equal(fb_user, GJSocial.fb_id);
		FramesUntil(() => CloudStorage.stack.Count == 0 && !CloudStorage.in_progress && RefFactory.cur_state == RefFactory.OK, 600, "Facebook login linked");
	}

	/// <summary>
	/// The next start's sync with the server, as RefFactory.OnInit runs it, once the device, left
	/// idle while the other one ran, has caught up with the wall clock.
	/// </summary>
	static void NextStart()
	{
		var batch = new System.Diagnostics.Stopwatch();
		do
		{
			batch.Restart();
			StartProgram.Frames(30);
		}
		while (batch.ElapsedMilliseconds < 900);
		RefFactory.cur_state = -99;
		RefFactory.token = string.Empty;
		CloudStorage.finished = false;
		RefFactory.OnInit();
	}

	public static void PlayerLogsIn(string facebook, string[] first_player)
	{
		Facebook.FB.SetDataFolder(facebook);
		ServerForgetsFacebookLinks();
		FacebookLogin(player_fb);
		first_player[0] = MainGame.player.unique_id;
	}

	public static void FriendAsksForHelpAndSendsAGift(string facebook, string first_player)
	{
		// A new player on its device; its Facebook user is the first one's friend: the server
		// names the first player; the friend who never logged in does not play.
		StartToMainScreen();
		Player p = MainGame.player;
		Facebook.FB.SetDataFolder(facebook);
		FacebookLogin(friend_fb);
		FramesUntil(() => GJSocial.fb_playing_friends.friends.Any(f => f.ingame_id != string.Empty), 600, "friends who play");
		FacebookFriend friend = GJSocial.fb_playing_friends.friends.Single();
		Assert.Equal((player_fb, first_player), (friend.id, friend.ingame_id));

		// A cottage bought in the shop waits for its construction, which needs a friend's help:
		// its owner asks the friend who plays for it from the build window's friend slot.
		Tap(GameGUI.scene_main.GetElementByName("shop"));
		FramesUntil(() => GameShop.me != null && !GameShop.me.scene.is_animating_window, 120, "shop");
		Tap(OnScreen("shop_item_").Single(s => s.temp_id == 101).GetElementByName("button"));
		SOLRADORElement ok = Shown("move_co").GetElementByName("ok");
		FramesUntil(() => OnScreen(ok), 300, "placing buttons on screen");
		Tap(ok);
		CityObject house = p.GetCurrentMap().map_house.Last();
		Tap(Shown("quest_complete").GetElementByName("btn_ok"));
		FramesUntil(() => GameGUI.hud_really_visible && !OnScreen("quest_complete").Any(), 120, "quest dialog closed");
		TapBuilding(house);
		SOLRADORScene build = Shown("build_co");
		Assert.Equal("0/1", Text(build, "txt_1"));
		Tap(build.GetElementByName("icon_1"));
		Tap(build.GetElementByName("close"));
		FramesUntil(() => !OnScreen("build_co").Any(), 120, "build window closed");
		Assert.True(house.has_linked_request);
		Assert.Single(house.approved_friends.requests_id);

		// Level 3, past the tutorial: the level up window's Facebook button shares the level.
		p.tutorial_active = false;
		new GameRes(0, 0, 0, 0, 0, 0, 100).ProcessDropInvisible();
		SOLRADORScene up = Shown("level_up");
		while (p.level < 3 || !up.GetElementByName("btn_share_fb").visible)
		{
			Tap(up.GetElementByName("btn_share"));
			FramesUntil(() => !OnScreen("level_up").Contains(up), 300, "level up closed");
			up = Shown("level_up");
		}
		Tap(up.GetElementByName("btn_share_fb"));
		Assert.Equal(GamePreferences.GAME_STORE_URL + "|" + GJL.L("FB_POST_HDR_1", 3) + "|" + GJL.L("FB_POST_TXT_1", 3), Facebook.FB.Shared.Single());

		// A gift of bread to the friend, from the social window's gifts (after the bank banner of
		// the server's presets, the tutorial being over): it waits on the server.
		Tap(Shown("banner").GetElementByName("close"));
		FramesUntil(() => GameGUI.hud_really_visible && !OnScreen("banner").Any(), 120, "banner closed");
		Tap(GameGUI.scene_main.GetElementByName("main_2"));
		Tap(Shown("social_dialog").GetElementByName("fr_btn_fb"));
		SOLRADORScene gifts = Shown("giftitems");
		SOLRADORScene bread = OnScreen("gift_item_").Single(s => s.visible && Text(s, "txt_header") == GJL.L("GIFT_BREAD"));
		Assert.True(LiesOn(bread, "txt_timer", "button") && WithinPanel(bread, gifts) && WithinPanel(gifts));
		Assert.True(OnScreen("gift_item_").Where(s => s.visible).All(s => s.GetElementByName("icon").spr.isShown));   // each gift's item icon shown
		Tap(bread.GetElementByName("button"));
		SOLRADORScene to = Shown("friendselection");
		SOLRADORScene to_friend = OnScreen("gift_friend_").Single(r => r.visible && Text(r, "txt_name") == friend.name);
		Assert.True(LiesOn(to_friend, "txt_donate", "btn_donate") && WithinPanel(to_friend, to) && WithinPanel(to));
		Assert.Equal(GJL.L("SELECT_FRIEND_HDR"), Text(to, "txt_header"));
		Tap(to_friend.GetElementByName("btn_donate"));
		Tap(to.GetElementByName("close"));
		FramesUntil(() => !OnScreen("friendselection").Any(), 120, "friends window closed");
		FramesUntil(() => RefFactory.gifts_to_send.Count == 0 && RefFactory.cur_state == RefFactory.OK, 300, "gift sent");
	}

	public static void PlayerTakesTheGiftAndAcceptsTheHelpRequest()
	{
		Player p = MainGame.player;
		// The player's next start: the gift window offers the gift; taking it gives the bread.
		NextStart();
		SOLRADORScene gifts = Shown("friendselection");
		Assert.Equal(GJL.L("GET_GIFT_HDR"), Text(gifts, "txt_header"));
		SOLRADORScene row = OnScreen("gift_friend_").Single(r => r.visible);
		Assert.Equal("Test Friend A", Text(row, "txt_name"));
		int bread = p.resources.GetItemsCount(1);
		Tap(row.GetElementByName("btn_donate"));
		Assert.Equal(bread + 2, p.resources.GetItemsCount(1));
		Assert.Empty(PlayerIncome.frieends_with_gift.friends);
		// The income is accepted: the server lists no gift for the player any more.
		// (The accept waits, a second at a time, for the start's sync to end.)
		FramesUntil(() => RefFactory.cur_state == RefFactory.OK, 600, "start synced");
		StartProgram.Frames(60);
		FramesUntil(() => RefFactory.cur_state == RefFactory.OK, 300, "gift accepted");
		RefFactory.GetIncomeList();
		FramesUntil(() => RefFactory.cur_state == RefFactory.OK, 600, "income list read");
		Assert.Empty(PlayerIncome.frieends_with_gift.friends);
		Tap(gifts.GetElementByName("close"));
		FramesUntil(() => !OnScreen("friendselection").Any(), 120, "gift window closed");
		// The operator's income follows: its window shows the three loaves, which its button gives.
		SOLRADORScene income = Shown("simple_window");
		Assert.Equal("3", Text(income, "item_name"));
		Tap(income.GetElementByName("button"));
		FramesUntil(() => { MainGame.CollectAllDrop(); return p.resources.GetItemsCount(1) == bread + 5; }, 300, "income given");

		// Its Facebook login on this start: the friend's help request, sent from the other device,
		// waits for it; accepting it tells the server.
		Facebook.FB.LogOut();
		GJSocial.fb_id = string.Empty;
		FacebookLogin(player_fb);
		SOLRADORScene help = Shown("friend_request_confirm");
		Assert.True(LiesOn(help, "txt_accept", "btn_accept") && WithinPanel(help));
		Assert.Equal("Test Friend A", Text(help, "txt_name"));
		Tap(help.GetElementByName("btn_accept"));
		FramesUntil(() => !OnScreen("friend_request_confirm").Any() && RefFactory.cur_state == RefFactory.OK, 300, "help accepted");
	}

	public static void FriendIsCreditedWithTheHelp()
	{
		Player p = MainGame.player;
		CityObject house = p.GetCurrentMap().map_house.Last();
		// The friend's next Facebook login: the server lists the help it asked for, which the
		// cottage is credited with; paying its construction frees the helper for other help.
		// The bank banner of the server's presets, again on this start, once its delay is over.
		NextStart();
		FramesUntil(() => RefFactory.cur_state == RefFactory.OK && CloudStorage.finished, 600, "start synced");
		FramesUntil(() => OnScreen("banner").Any(b => !b.is_animating_window), 600, "bank banner");
		Tap(OnScreen("banner").Single().GetElementByName("close"));
		FramesUntil(() => GameGUI.hud_really_visible && !OnScreen("banner").Any(), 120, "banner closed");
		Facebook.FB.LogOut();
		GJSocial.fb_id = string.Empty;
		FacebookLogin(friend_fb);
		FramesUntil(() => house.approved_friends.friends_id.Contains(player_fb), 600, "friend's help credited");
		Assert.Contains(player_fb, p.using_friends);
		// Short of 10 coins for it, the player is offered to invite a friend who does not play
		// instead of paying crystals: the invite gives the coins, and the construction is paid.
		p.resources.coins = 40;
		TapBuilding(house);
		Tap(Shown("build_co").GetElementByName("build"));
		Tap(Shown("friend_buy_req").GetElementByName("btn_invite"));
		FramesUntil(() => house.build_is_in_progress, 60, "construction started");
		Assert.Equal((0, 1), (p.resources.coins, p.friend_buy_request.day_request_count));
		Assert.DoesNotContain(player_fb, p.using_friends);
	}
}
