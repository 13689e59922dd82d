using System;

/// <summary>
/// A friend's request (scene "friend_request_confirm"): who sent it ("txt_name", "picture") and
/// the button "btn_accept" that accepts it (FBRequest.Accept); closing it otherwise declines it.
/// </summary>
public partial class FriendsRequestConfirmDialog
{
	public FriendsRequestConfirmDialog(FBRequest request) : base(true)
	{
		me = this;
		req = request;
		visible = true;
		accept_pressed = false;
		foreach (FacebookFriend f in GJSocial.fb_playing_friends.friends)
		{
			if (f.id == request.sender_id || f.ingame_id == request.sender_id)
				friend_from = f;
		}

		DrawScene("friend_request_confirm", false);
		if (scene == null)
			return;
		scene.GetElementByName("txt_header").SetText(GJL.L("FR_REQUEST_HDR"));
		scene.GetElementByName("txt_desc").SetText(GJL.L("FR_REQUEST_TXT"));
		scene.GetElementByName("txt_accept").SetText(GJL.L("ACCEPT"));
		scene.AddListener("btn_accept", new CallableAction(DoAccept));
		if (friend_from != null)
			DrawFBFriend(friend_from);
		else
		{
			scene.GetElementByName("txt_name").SetText(string.Empty);
			scene.GetElementByName("picture").visible = false;
		}
		StartAppearAnimation();
	}
}
