/*
 * Update polls the static download. When it finishes, Update loads the GameBalanceData asset from
 * its bundle into MainGame.game_data and clears need_update.
 */
using UnityEngine;
using System;

[Serializable]
public class FKAssetBundles
{
	[NonSerialized]
	private static WWW www;
	[NonSerialized]
	public static bool need_update;

	[NonSerialized]
	private static int loading;
	[NonSerialized]
	private static int L_BALANCE = 1;

	private static string GetBundlePath()
	{
		Debug.LogError("Unknown platform!");
		return String.Empty;
	}

	public static void Update()
	{
		// www must be set before Update is called.
		if (!www.isDone) return;
		if (loading == L_BALANCE)
			OnGameBalanceLoaded();
		else
			Debug.LogError("Unknown case");
		need_update = false;
	}

	private static void OnGameBalanceLoaded()
	{
		Debug.Log("Result: " + www.error);
		MainGame.game_data = (GameData)(object)GJCommons.LoadAsset(www.assetBundle, "GameBalanceData");
	}
}
