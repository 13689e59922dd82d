/*
 * Builds and shows the chest upgrade dialog entirely in its constructor, so ShowDialog only has to
 * create an instance. It draws the "chest_up" scene and hides the close element, leaving the share
 * button, relabelled as done, to close it. It also shows the previous and current chest coin
 * income side by side. The Facebook button posts the current chest level and then closes.
 */
using UnityEngine;


[System.Serializable]
public class ChestUpDialog : BigDialog
{
	public ChestUpDialog()
	{
		base.DrawScene("chest_up");
		base.InitSharingButtons(false);
		SOLRADORElement shareButton = scene.GetElementByName("btn_share");
		SOLRADORElement shareText = scene.GetElementByName("txt_share");
		shareText.visible = true;
		shareButton.visible = true;
		scene.GetElementByName("close").visible = false;
		scene.AddListener("btn_share", new CallableAction(Close));
		base.InitSharFbButtons(new CallableAction(OnFbShare));
		scene.GetElementByName("txt_share").SetText(GJL.L("DONE"));
		scene.GetElementByName("header").SetText(GJL.L("CHESTUP_HDR"));
		scene.GetElementByName("txt").SetText(GJL.L("CHESTUP_TXT", MainGame.player.cur_chest_lvl));
		scene.GetElementByName("txt2").SetText(GJL.L("CHESTUP_TXT2"));
		scene.GetElementByName("n_1").SetText(GJCommon.FormatInt(MainGame.player.castle_prev_chest.income.coins));
		scene.GetElementByName("n_2").SetText(GJCommon.FormatInt(MainGame.player.castle_chest.income.coins));
		// Moves each coin icon left by half its number's width plus 12; a width of 40 gives -32.
		scene.GetElementByName("coin_1").user_dx = -((GJTextField)scene.GetElementByName("n_1").txt).text_width / 2 - 12;
		scene.GetElementByName("coin_2").user_dx = -((GJTextField)scene.GetElementByName("n_2").txt).text_width / 2 - 12;
		GJGameEngine.is_enabled = true;
	}

	public virtual void OnFbShare()
	{
		GJSocial.PostFBStream(GJSocial.FB_POST_CHESTUP, MainGame.player.cur_chest_lvl);
		Close();
	}

	public static void ShowDialog()
	{
		new ChestUpDialog();
	}
}
