/*
 * Shows a dialog with a header and body text, optionally with a mascot picture beside it. A
 * maskot_id of -1 means no picture. Any other id loads a DynamicPicture whose path ends with the
 * id, sized 512x512 times retina_int_factor. The picture is positioned relative to the "back"
 * element, repositioned on every animation frame, and destroyed in CloseDone. OnConstructed runs
 * before the scene is drawn.
 */
using System;
using UnityScript.Lang;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;
[Serializable]
public class MaskotWindow : BigDialog
{
	private DynamicPicture pic;
	private SOLRADORElement back;
	protected string default_scene_name;
	protected bool using_maskot;
	public MaskotWindow(int maskot_id, string header, string text)
	{
		this.default_scene_name = "maskot_window";
		this.using_maskot = true;
		this.using_maskot = !(maskot_id == -1);
		// The hook runs before DrawScene, so a subclass can change default_scene_name or
		// using_maskot here.
		this.OnConstructed();
		this.DrawScene(this.default_scene_name);
		this.back = this.scene.GetElementByName("back");
		this.scene.GetElementByName("txt_header").SetText(GJL.L(header));
		this.scene.GetElementByName("txt_main").SetText(GJL.L(text));
		if (this.using_maskot)
		{
			this.pic = new DynamicPicture(RuntimeServices.op_Addition("MaskotWindow/maskot_window_hero", maskot_id), string.Empty, true, new Vector2(512f, 512f) * GlobalPrefs.retina_int_factor);
			this.pic.scale = GlobalPrefs.retina_factor;
			this.UpdateMaskotPosition();
		}
	}
	protected virtual void OnConstructed()
	{
	}
	public static void OpenWindow(int maskot_id, string header, string text)
	{
		new MaskotWindow(maskot_id, header, text);
	}
	protected virtual void UpdateMaskotPosition()
	{
		if (RuntimeServices.EqualityOperator(this.back, null) || RuntimeServices.EqualityOperator(this.pic, null) || !this.using_maskot)
		{
			return;
		}
		Vector3 position = this.back.spr.transform.position;
		// The picture's x is back's x minus 30*retina_factor. Its y is back's y minus half back's
		// height plus 50*retina_factor; for example, with height 400 and factor 2, that is y - 200
		// + 100.
		this.pic.SetXY(position.x - 30f * GlobalPrefs.retina_factor, position.y - this.back.height / 2 + 50f * GlobalPrefs.retina_factor);
	}
	protected override void OnEveryFrameDuringAnimation()
	{
		base.OnEveryFrameDuringAnimation();
		if (this.using_maskot)
		{
			this.UpdateMaskotPosition();
		}
	}
	protected override void CloseDone()
	{
		base.CloseDone();
		if (this.using_maskot)
		{
			this.pic.Destroy();
		}
	}
}
