/*
 * Opens a SimpleWindow announcing a new version, whose button calls AssetsVer.DownloadNewVersion,
 * and hides the HUD. When DISABLE_CLOSE is set, it also marks CloudStorage unfinished and blocks
 * new windows. The player is saved if one exists.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
using Boo.Lang.Runtime;
[Serializable]
public class NewVersionWindow
{
	[NonSerialized]
	private static bool DISABLE_CLOSE;
	public NewVersionWindow()
	{
		SimpleWindow.disable_close = NewVersionWindow.DISABLE_CLOSE;
		SimpleWindow simpleWindow = new SimpleWindow(GJL.L("NEW_VERSION"), GJL.L("NEW_VERSION_AVAILABLE"), GJL.L("NEW_VERSION_DOWNLOAD"), new CallableAction(AssetsVer.DownloadNewVersion), false, true);
		GameGUI.HideHUD();
		if (NewVersionWindow.DISABLE_CLOSE)
		{
			CloudStorage.finished = false;
			SimpleWindow.disable_opening_new_windows = true;
		}
		if (!RuntimeServices.EqualityOperator(MainGame.player, null))
		{
			MainGame.player.SerializeAndSave(false);
		}
	}
}
