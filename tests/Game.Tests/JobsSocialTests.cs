using System;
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

		// The orders tab, once the board's requests are answered (a reply in flight would set the
		// board back to idle over the score request): the coins order (50 tokens) is handed in;
		// 10 tokens is a reward threshold.
		Tap(lb.GetElementByName("btn_3"));
		FramesUntil(() => boards.cur_state == Leaderboards.ST_OK, 300, "board idle");
		Assert.Equal("Orders", Text(lb, "txt_header"));
		Assert.EndsWith("Your score: 0", Text(lb, "descr"));
		SOLRADORScene coins_order = OnScreen("leaderboard_order_").Single(s => s.visible && Text(s, "txt_name") == GJL.L("RES_COINS"));
		int coins = p.coins;
		Tap(coins_order.GetElementByName("button"));
		Assert.Equal(coins - 100, p.coins);
		Assert.Equal(50, boards.cur_leaderbord.score);

		// The threshold's reward window pays 500 coins on its close.
		SOLRADORScene rew = Shown("level_up");
		Assert.Equal(GJL.L("LEADER_REW_SCORE"), Text(rew, "level"));
		Tap(rew.GetElementByName("close"));
		FramesUntil(() => !OnScreen("level_up").Any(), 120, "reward window closed");
		Assert.Equal(coins - 100 + 500, p.coins);

		// The score went to the server: the player is first on its board, in the top and nearby lists.
		FramesUntil(() => boards.cur_leaderbord.position == 1 && boards.cur_leaderbord.leaderbord_info.top100.Count > 0, 600, "score on the server");
		LeaderBoardScore top = boards.cur_leaderbord.leaderbord_info.top100[0];
		Assert.Equal(("Tester", 50, p.unique_id), (top.name, top.score, top.id));
		Assert.Contains(boards.cur_leaderbord.leaderbord_info.local_score, s => s.IsMe() && s.score == 50);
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
	}
}

/// <summary>
/// Facebook (start/Program.cs, against the server stand-in): a player logs in through the social
/// window and asks for help from a construction's build window; a friend's player, new on another
/// device, logs in too and finds that player among the friends who play, accepts its help request,
/// shares a level up and sends it a gift, which the player takes on its next start; a lack of
/// coins is then covered by inviting a friend.
/// </summary>
public class JobsSocialFacebookTests
{
	[Fact]
	public void FriendWhoPlaysIsFoundAfterTheFacebookLoginAndALevelUpShareReachesFacebook()
	{
		using (var device = new GameOnDevice<JobsSocialFacebookTests>())
			device.Run(nameof(FriendFoundAndShare), device.device_dir);
	}

	// The steps below run on the device's game, in its load context (GameOnDevice.Run).

	/// <summary>The social window's Facebook button, then the login window's connect button.</summary>
	static void FacebookLogin(string fb_user)
	{
		Facebook.FB.SetTestUser(fb_user);
		Tap(GameGUI.scene_main.GetElementByName("main_2"));
		SOLRADORScene social = Shown("social_dialog");
		Tap(social.GetElementByName("fr_btn_fb"));
		SOLRADORScene login = Shown("fb_connect");
		for (int i = 0; i < 6; i++)
			Assert.Equal(GJL.L("FB_LOGIN_DLG_TXT_" + i), Text(login, "txt_" + i));
		Tap(login.GetElementByName("btn_connect"));
		Assert.Equal(fb_user, GJSocial.fb_id);
		FramesUntil(() => CloudStorage.stack.Count == 0 && !CloudStorage.in_progress && RefFactory.cur_state == RefFactory.OK, 600, "Facebook login linked");
	}

	public static void FriendFoundAndShare(string device_dir)
	{
		Player p = MainGame.player;
		string first_player = p.unique_id, first_pass = p.ref_password, first_code = p.ref_code;
		FacebookLogin(Facebook.FB.TEST_USER_ID);

		// A cottage bought in the shop waits for its construction, which needs a friend's help:
		// its owner asks a friend who plays for it from the build window's friend slot.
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

		// Another device: a new player, registered on the server as a first start does.
		Facebook.FB.LogOut();
		GJSocial.fb_id = string.Empty;
		Application.SetPersistentDataPath(System.IO.Path.Combine(device_dir, "friend"));
		p.unique_id = Guid.NewGuid().ToString("N");
		p.ref_password = p.ref_code = string.Empty;
		p.ref_reg = false;
		RefFactory.cur_state = -99;
		RefFactory.token = string.Empty;
		CloudStorage.finished = false;
		RefFactory.OnInit();
		FramesUntil(() => RefFactory.cur_state == RefFactory.OK && p.ref_code != string.Empty && CloudStorage.finished, 600, "friend's player synced");

		// Its Facebook user is the first one's friend: the server names the first player.
		const string friend_b = "100000000000002";
		FacebookLogin(friend_b);
		FramesUntil(() => GJSocial.fb_playing_friends.friends.Any(f => f.ingame_id != string.Empty), 600, "friends who play");
		FacebookFriend friend = GJSocial.fb_playing_friends.friends.Single(f => f.ingame_id != string.Empty);
		Assert.Equal((Facebook.FB.TEST_USER_ID, first_player), (friend.id, friend.ingame_id));

		// The help request waits for the friend: accepting it tells the server.
		SOLRADORScene help = Shown("friend_request_confirm");
		Assert.Equal(Facebook.FB.TEST_USER_NAME, Text(help, "txt_name"));
		Tap(help.GetElementByName("btn_accept"));
		FramesUntil(() => !OnScreen("friend_request_confirm").Any(), 120, "help accepted");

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
		Shown("giftitems");
		Tap(OnScreen("gift_item_").Single(s => s.visible && Text(s, "txt_header") == GJL.L("GIFT_BREAD")).GetElementByName("button"));
		SOLRADORScene to = Shown("friendselection");
		Assert.Equal(GJL.L("SELECT_FRIEND_HDR"), Text(to, "txt_header"));
		Tap(OnScreen("gift_friend_").Single(r => r.visible && Text(r, "txt_name") == friend.name).GetElementByName("btn_donate"));
		Tap(to.GetElementByName("close"));
		FramesUntil(() => !OnScreen("friendselection").Any(), 120, "friends window closed");
		FramesUntil(() => RefFactory.gifts_to_send.Count == 0 && RefFactory.cur_state == RefFactory.OK, 300, "gift sent");

		// The first player's next start: the gift window offers it; taking it gives the bread.
		Application.SetPersistentDataPath(device_dir);
		p.unique_id = first_player;
		p.ref_password = first_pass;
		p.ref_code = first_code;
		p.ref_reg = true;
		RefFactory.cur_state = -99;
		RefFactory.token = string.Empty;
		CloudStorage.finished = false;
		RefFactory.OnInit();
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

		// The first player's next Facebook login: the server lists the friend's help, which the
		// cottage is credited with; paying its construction frees the friend for other help.
		Tap(gifts.GetElementByName("close"));
		FramesUntil(() => !OnScreen("friendselection").Any(), 120, "gift window closed");
		// The bank banner of the server's presets, again on this start, once its delay is over.
		FramesUntil(() => OnScreen("banner").Any(b => !b.is_animating_window), 600, "bank banner");
		Tap(OnScreen("banner").Single().GetElementByName("close"));
		FramesUntil(() => GameGUI.hud_really_visible && !OnScreen("banner").Any(), 120, "banner closed");
		Facebook.FB.LogOut();
		GJSocial.fb_id = string.Empty;
		FacebookLogin(Facebook.FB.TEST_USER_ID);
		FramesUntil(() => house.approved_friends.friends_id.Contains(friend_b), 600, "friend's help credited");
		Assert.Contains(friend_b, p.using_friends);
		// Short of 10 coins for it, the player is offered to invite a friend who does not play
		// instead of paying crystals: the invite gives the coins, and the construction is paid.
		p.resources.coins = 40;
		TapBuilding(house);
		Tap(Shown("build_co").GetElementByName("build"));
		Tap(Shown("friend_buy_req").GetElementByName("btn_invite"));
		FramesUntil(() => house.build_is_in_progress, 60, "construction started");
		Assert.Equal((0, 1), (p.resources.coins, p.friend_buy_request.day_request_count));
		Assert.DoesNotContain(friend_b, p.using_friends);
	}
}
