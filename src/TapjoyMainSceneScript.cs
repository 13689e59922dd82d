using System;
using UnityEngine;

/// <summary>
/// The game's side of the Tapjoy offer wall: shows the wall and turns a rise of the Tapjoy points
/// balance into crystals to give (points_to_add, given by GJSponsorPay). The balance already given
/// is kept in PlayerPrefs "tj_points_given", so the same points are never given twice.
/// </summary>
public static class TapjoyMainSceneScript
{
	public static int points_to_add;

	static string GIVEN_KEY = "tj_points_given";

	static bool listening;

	static void Listen()
	{
		if (listening)
			return;
		listening = true;
		TapjoyPlugin.TapPointsReceived += OnTapPointsReceived;
	}

	public static void ShowOfferWall()
	{
		Listen();
		TapjoyPlugin.ShowOffers();
	}

	/// <summary>
	/// Asks Tapjoy for the balance; a rise is given at once once the game runs.
	/// </summary>
	public static void CheckCoins()
	{
		Listen();
		TapjoyPlugin.GetTapPoints();
	}

	public static void RequestCoinsOnLoad()
	{
		CheckCoins();
	}

	public static void OnTutorialEnded()
	{
		Debug.Log("Tapjoy: tutorial ended");
	}

	static void OnTapPointsReceived(int balance)
	{
		int given = PlayerPrefs.GetInt(GIVEN_KEY, 0);
		if (balance <= given)
			return;
		points_to_add += balance - given;
		PlayerPrefs.SetInt(GIVEN_KEY, balance);
		PlayerPrefs.Save();
		Debug.Log("Tapjoy: balance " + balance + ", " + points_to_add + " points to give");
		if (MainGame.game_init_done)
			GJSponsorPay.CheckCoinsOnLoad();
	}
}
