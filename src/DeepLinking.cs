/*
 * Assigns three handlers to ValneLinURIHelper's callbacks and forwards processing to it; Init must
 * run before Process so the handlers are in place.
 */
using System;
using UnityEngine;

[Serializable]
public class DeepLinking
{
	[NonSerialized]
	public static string deep_link_code = string.Empty;

	public static void Init()
	{
		ValneLinURIHelper.BankOpen = OpenBank;
		ValneLinURIHelper.RefCodeUse = ProcessRefCode;
		ValneLinURIHelper.Failed = OnError;
	}

	public static void OpenBank()
	{
		Debug.Log("ValneLinURIHelper: OpenBank");
		BankWindowNew.ShowCriBank();
	}

	public static void ProcessRefCode(string code)
	{
		Debug.Log("ValneLinURIHelper: ProcessRefCode: " + code);
		// The code is kept statically, flagged on MainGame and saved under the deep_link
		// preference before RefFactory uses it.
		deep_link_code = code;
		MainGame.deep_link_pause = true;
		PlayerPrefs.SetString ("deep_link", code + string.Empty);
		RefFactory.UseDeepLinkRefCode(code);
	}

	public static void OnError(string error)
	{
		Debug.LogError("ValneLinURIHelper: Error: " + error);
	}

	public static void Process()
	{
		Debug.Log ("ValneLinURIHelper: Process");
		ValneLinURIHelper.Process();
	}

	public static bool IsDeepLinkAfterTut()
	{
		// True only when the level is 3 or more and the pause flag is set; at level 2 the result
		// is false whatever the flag.
		bool chek_lvl =  MainGame.player.level >= 3;
		if (chek_lvl)
		{
			chek_lvl = MainGame.deep_link_pause;
		}

		return chek_lvl;
	}


}
