using System;
using UnityEngine;

/// <summary>
/// The social window (scene "social_dialog"): the player's own referral code, to give to friends,
/// and a button to enter a friend's code, which is sent to the server (RefFactory.UseRef); the
/// server's answer closes the window and pays the reward (RefFactory). "fr_btn_fb" opens the
/// Facebook login, or, once logged in, the gifts to send to friends (GiftItemsDialog). While the
/// own code is not known yet (no server answer), the window waits for it (waiting_code) and
/// RefFactory redraws it when it comes.
/// </summary>
[Serializable]
public class SocialWindow : BigDialog
{
	[NonSerialized] public static SocialWindow me;

	public bool waiting_code;

	private TouchScreenKeyboard keyboard;
	private string input_code = string.Empty;

	public static void ShowSocialWindow()
	{
		new SocialWindow();
	}

	public SocialWindow()
	{
		me = this;
		DrawScene("social_dialog", false);
		MainGame.social_try_to_open = false;
		if (scene == null)
		{
			me = null;
			return;
		}
		scene.AddListener("btn_share", new CallableAction(OnUseCodePressed));
		scene.AddListener("fr_btn_fb", new CallableAction(OnFacebookPressed));
		DrawSocialWindow();
		StartAppearAnimation();
	}

	/// <summary>
	/// Fills the window with the own code, or the waiting text while the server has not given it.
	/// </summary>
	public virtual void DrawSocialWindow()
	{
		if (scene == null)
			return;
		scene.GetElementByName("txt_header").SetText(GJL.L("SW_HDR"));
		scene.GetElementByName("txt_code_hdr").SetText(GJL.L("SW_YOUR_CODE"));
		scene.GetElementByName("txt_share").SetText(GJL.L("SW_USE_CODE"));
		scene.GetElementByName("txt_fb").SetText(GJL.L(GJSocial.IsLoggedIn() ? "SEND_GIFT" : "SW_FB_LOGIN"));

		string code = MainGame.player.ref_code;
		waiting_code = code == null || code == string.Empty;
		scene.GetElementByName("txt_code").SetText(waiting_code ? GJL.L("SW_WAITING_CODE") : code);
	}

	/// <summary>
	/// The server's connectivity answer: the window redraws, or tells that the server is out of
	/// reach.
	/// </summary>
	public static void InternetChecked()
	{
		if (me == null || me.scene == null)
			return;
		if (RefFactory.internet_connevtion_ok || GJPing.internet_available)
			me.DrawSocialWindow();
		else
			me.scene.GetElementByName("txt_code").SetText(GJL.L("SW_NOINTERNET_HDR"));
	}

	private void OnUseCodePressed()
	{
		if (!dialog_shown || keyboard != null)
			return;
		GameGUI.HideTutorialArrowGUI("ref_use");
		keyboard = TouchScreenKeyboard.Open(input_code, TouchScreenKeyboardType.Default, false, false, false, false);
	}

	private void OnFacebookPressed()
	{
		if (!dialog_shown)
			return;
		GameGUI.HideTutorialArrowGUI("facebook_login");
		if (GJSocial.IsLoggedIn())
		{
			Close();
			WindowStacker.OpenWindow(new CallableAction(GiftItemsDialog.ShowGiftItemsDialog));
		}
		else
			FBLoginDialog.OpenWindow();
	}

	/// <summary>
	/// Reads the on-screen keyboard; the typed code is sent when the keyboard is done.
	/// </summary>
	public static void Update()
	{
		if (me == null || me.keyboard == null)
			return;
		me.input_code = me.keyboard.text;
		if (me.keyboard.done)
		{
			me.keyboard = null;
			string code = me.input_code.Trim();
			if (code != string.Empty)
				RefFactory.UseRef(code);
		}
		else if (!me.keyboard.active)
			me.keyboard = null;
	}

	protected override void CloseDone()
	{
		base.CloseDone();
		if (me == this)
			me = null;
		MainGame.social_try_to_open = false;
	}
}
