/// <summary>
/// Reuses the level-up dialog's "level_up" scene to announce a castle upgrade: it hides the three
/// icon slots, fills the texts with castle strings and shows the next castle level. Sharing posts
/// that same level to the feed, then closes the dialog.
/// </summary>
[System.Serializable]
public class CastleUpDialog : LevelUpDialog
{
	public CastleUpDialog()
	{
	}

	public override void OnFbShare()
	{
		GJSocial.PostFBStream(GJSocial.FB_POST_CASTLEUP, MainGame.player.cur_castle_lvl + 1);
		base.Close();
	}

	protected override void DoInit()
	{
		base.DrawScene("level_up");
		base.CommonInit();
		scene.GetElementByName("txt_share").SetText(GJL.L("DONE"));
		scene.GetElementByName("picture").SetSprite("lvl_2");
		for (int i = 1; i <= 3; i++)
		{
			scene.GetElementByName("icon_" + i).visible = false;
			scene.GetElementByName("iback_" + i).visible = false;
			scene.GetElementByName("n_" + i).visible = false;
		}
		scene.GetElementByName("level").SetText(GJL.L("LVL_UP_LEVEL"));
		scene.GetElementByName("txt_1").SetText(GJL.L("CASTLE_UP_HDR"));
		scene.GetElementByName("txt_2").SetText(GJL.L("CASTLE_UP_TXT"));
		// The int sum is computed first and then turned into text, so a current castle level of 3
		// shows "4".
		scene.GetElementByName("numb_level").SetText(MainGame.player.cur_castle_lvl + 1 + string.Empty);
	}
}
