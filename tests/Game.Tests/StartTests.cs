using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Play;

/// <summary>
/// The start as the start program plays it (start/Program.cs): its scene, its frames at the
/// device's pace, its taps and its screen listing, against the server stand-in.
/// </summary>
public class StartTests
{
	/// <summary>The centre of the first listed item that starts with what, as tap arguments.</summary>
	static string Centre(string screen, string what)
	{
		string line = screen.Split('\n').First(l => l.StartsWith(what));
		int[] r = line.Substring(line.IndexOf('[') + 1, line.IndexOf(']') - line.IndexOf('[') - 1)
			.Split(' ').Select(int.Parse).ToArray();
		return (r[0] + r[2] / 2) + " " + (r[1] + r[3] / 2);
	}

	[Fact]
	public void FirstStartShowsLogosLoadingAndTheTownThenQuitSavesThePlayer()
	{
		using (var device = GameOnDevice<StartTests>.NotStarted())
			device.Run(nameof(FirstStart));
	}

	// The steps below run on the device's game, in its load context (GameOnDevice.Run).

	public static void FirstStart()
	{
		StartProgram.BuildScene();

		StartProgram.Frames(30);
		Assert.Contains("picture 1024x1024 [0 -128 1024 1024] (DynamicPicture Sprite)", StartProgram.Screenshot());

		// The loading screen: its picture and the percent done.
		FramesUntil(() => Preloader.visible && Regex.IsMatch(StartProgram.Screenshot(), @"\ntext ""\d+%"" "), 300, "loading");

		// The main screen: the sync with the server reached OK, the town with its castle, and the
		// tutorial's welcome window over the HUD.
		FramesUntil(() => MainGame.game_fully_started && RefFactory.cur_state == RefFactory.OK, 600, "main screen");
		string main = StartProgram.Screenshot();
		Assert.StartsWith("scenes: maskot_window, game_scene\n", main);
		Assert.Contains("map castle_1 ", main);
		Assert.Contains("text \"Welcome!\"", main);
		Shown("maskot_window");                         // its mascot's picture wholly on screen
		Assert.Contains("picture 512x512 [26 253 512 512] (DynamicPicture Sprite)", StartProgram.Screenshot());

		StartProgram.Run("tap " + Centre(main, "sprite gui_close "));
		FramesUntil(() => GameGUI.hud_really_visible && StartProgram.Screenshot().StartsWith("scenes: game_scene\n"), 90, "HUD");
		string hud = StartProgram.Screenshot();
		foreach (string item in new[] { "sprite hud_level [8 704 56 56]", "sprite hud_btn_shop [936 8 80 80]",
			"sprite hud_quest_bar ", "text \"300\" ", "map castle_1 " })
			Assert.Contains(item, hud);

		// Quit saves the player as it is then (a timed bank sale that the server lists starts its
		// timer whenever the game first asks for it); the next start loads the save as DoMainLoad does.
		Player player = MainGame.player;
		Assert.False(StartProgram.Run("quit"));
		UnityEngine.EngineLoop.Reset();
		Assert.Equal(player.Encode(), UnityEngine.PlayerPrefs.GetString(Player.SAVE_KEY));
		Assert.Equal(player.unique_id, Player.DeserializeAndLoad(false).unique_id);
	}
}
