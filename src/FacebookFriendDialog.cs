/*
 * Base dialog that shows a friend's name and picture: DrawFBFriend starts an icon download into
 * the "picture" element and hides that element, and the loader is given UpdateLoadingCirclePos as
 * its callback, which places the shared waiting circle over the picture.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class FacebookFriendDialog : BigDialog
{
	protected WWWIconLoader ldr;

	public FacebookFriendDialog(bool _use_windows_stacker) : base(_use_windows_stacker)
	{
	}

	protected virtual void LoadFriendIcon(string url) 
	{
		ldr = WWWIconLoader.Create(url, 
		                           scene.GetElementByName("picture"), 
		                           new CallableAction(UpdateLoadingCirclePos),
		                           0);
	}

	protected virtual void DrawFBFriend(FacebookFriend fr) 
	{
        // A null friend leaves the scene untouched.
        if (RuntimeServices.EqualityOperator(fr, null)) 
			return;

        LoadFriendIcon(fr.pic_url);
        scene.GetElementByName("txt_name").SetText(fr.name);
        scene.GetElementByName("picture").scale = 1;
        scene.GetElementByName("picture").visible = false;
	}

	private void UpdateLoadingCirclePos() 
	{	
		// The circle stays active only while a loader exists and has not finished.
		MainGame.me.waiting_circle_2.SetActive(
			ldr != null && !ldr.loaded);

		MainGame.me.waiting_circle_2.transform.position = scene.GetElementByName("picture").go.transform.position;
			
		// Shifts the circle half a picture right and down, scaled by retina_factor; e.g. PIC_SIZE
		// 100 and factor 2 give an offset of (100, -100).
		MainGame.me.waiting_circle_2.transform.position += 
			(Vector3)(new Vector2(WWWIconLoader.PIC_SIZE / 2, -WWWIconLoader.PIC_SIZE / 2) 
				* GlobalPrefs.retina_factor);
	}

	protected virtual void CheckLoaded() 
	{
	}
}
