/*
 * Facebook-connect prompt dialog, with its display rate limited by a timestamp and a counter kept
 * in PlayerPrefs under fb_login_dlg and fb_login_dlg_count. IsShowTimeOk or IsOnlyTimeOk decide
 * whether to prompt. OpenWindow stores the state and builds the dialog. The static me holds the
 * single open instance until CloseDone clears it.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class FBLoginDialog : BigDialog
{
	[NonSerialized]
	public static FBLoginDialog me;

	[NonSerialized]
	public static bool visible;

	private bool closing;

	[NonSerialized]
	public static int last_open_time;

	[NonSerialized]
	public static int cur_count;

	[NonSerialized]
	public static int SHOW_TIME = 86400; // 1 day
	
	[NonSerialized]
	public static int SHOW_COUNT = 100;

	public FBLoginDialog() 
	{
		Debug.Log("FBLoginDialog");

		// A second construction while one dialog is open returns early and draws no scene.
		if (!RuntimeServices.EqualityOperator(me, null)) 
			return;

		me = this;
		DrawScene("fb_connect");
		visible = true;

		// Labels txt_0 to txt_5 get texts FB_LOGIN_DLG_TXT_0 to FB_LOGIN_DLG_TXT_5.
		for (int TxtN = 0; TxtN < 6; TxtN++)
		{
			scene.GetElementByName(RuntimeServices.op_Addition("txt_", TxtN))
				.SetText(GJL.L(RuntimeServices.op_Addition(("FB_LOGIN_DLG_TXT_"), TxtN)));
		}

		scene.GetElementByName("close").visible = true;
		scene.GetElementByName("header").SetText(GJL.L("FB_LOGIN_DLG_HEADER"));
		scene.GetElementByName("txt_sub_header").SetText(GJL.L("FB_LOGIN_DLG_SUBHEADER"));
		scene.GetElementByName("btn_connect_txt").SetText(GJL.L("FB_LOGIN_DLG_CONNECT"));
		scene.GetElementByName("btn_later_txt").SetText(GJL.L("FB_LOGIN_DLG_LATER"));
		
		scene.AddListener("btn_later", new CallableAction(Close));
		scene.AddListener("btn_connect", new CallableAction(OnConnectBtn));
	}

	public static void OpenWindow() 
	{
		cur_count++;

		// This persists the timestamp that IsShowTimeOk updated only in memory, so call OpenWindow
		// after IsShowTimeOk succeeds.
		PlayerPrefs.SetString("fb_login_dlg", RuntimeServices.op_Addition(last_open_time, string.Empty));
		PlayerPrefs.SetString("fb_login_dlg_count", RuntimeServices.op_Addition(cur_count, string.Empty));

		new FBLoginDialog();
	}


    private void OnConnectBtn() 
	{
        GJSocial.fb_login_was_ever_tried = false;
        GJSocial.InitializeFBSDK();
        Close();
    }
	
	public static bool IsShowTimeOk() 
	{
		// Zero means the values are not loaded yet, so they are read from PlayerPrefs once.
		if (RuntimeServices.EqualityOperator(last_open_time, 0)) 
		{
			if (PlayerPrefs.HasKey("fb_login_dlg"))
			{
				last_open_time = int.Parse(PlayerPrefs.GetString("fb_login_dlg"));
			}
			
			if (PlayerPrefs.HasKey("fb_login_dlg_count"))
			{
				cur_count = int.Parse(PlayerPrefs.GetString("fb_login_dlg_count"));
			}
		}
		
		int num = GJCommon.current_timestamp;
		bool result;
		
		// For example, with last_open_time 1000 and now 87400, 86400 seconds have passed, so the
		// dialog shows if cur_count is at most 100.
		if ((num - last_open_time >= SHOW_TIME) && (cur_count <= SHOW_COUNT)) 
		{
			last_open_time = GJCommon.current_timestamp;
			result = true;
		}
		else 
		{
			result = false;
		}
		
		return result;
	}

	public static bool IsOnlyTimeOk() 
	{
		// Only the time is checked here, and unlike IsShowTimeOk the new timestamp is saved right
		// away.
		if (RuntimeServices.EqualityOperator(last_open_time, 0) && PlayerPrefs.HasKey("fb_login_dlg"))
		{
			last_open_time = int.Parse(PlayerPrefs.GetString("fb_login_dlg"));
		}

		int num = GJCommon.current_timestamp;
        bool result;

        if (num - last_open_time >= SHOW_TIME)
        {
            last_open_time = GJCommon.current_timestamp;
            PlayerPrefs.SetString("fb_login_dlg", RuntimeServices.op_Addition(last_open_time, string.Empty));
            result = true;
        }
		else 
		{
			result = false;
		}
		
		return result;
	}

	public override void Close() 
	{
		closing = true;
		base.Close();
		visible = false;
	}

	protected override void CloseDone() 
	{
		base.CloseDone();
		// Clearing me lets a later OpenWindow build a new dialog.
		me = null;
		visible = false;
    }
}
