/*
 * Runs one popup hint for a city object, kept as a SOLRADOR scene in static fields, so at most one
 * hint is open at a time. Closing normally goes through Hide, which plays a sound and a zoom-out
 * animation and then calls HideImmidiate to remove the scene and clear me, scene and cur_co. While
 * a tutorial limits input to the hint button (win_only "co_hint_btn"), hiding and switching to the
 * upgrade view are refused and a tutorial arrow can point at that button. Pressing a button ends
 * that tutorial step and runs the stored callable. The element toggling helpers read scene
 * directly, so it must be set before they run.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public partial class CityObjectHint
{
	/// <summary>
	/// Current hint instance; cleared together with scene and cur_co in HideImmidiate.
	/// </summary>
	public static CityObjectHint me;
	
	public static CityObject cur_co;
	public static SOLRADORScene scene;
	
	/// <summary>
	/// Stops a second close animation from starting while one is running; reset only in
	/// HideImmidiate.
	/// </summary>
	static bool hiding_hint;
	/// <summary>
	/// Picks the tutorial arrow's target: "btn_help" when true, "btn_fasten" otherwise.
	/// </summary>
	static bool using_minievent;
	
	/// <summary>
	/// Callables run by the two buttons; when null, pressing only clears the tutorial state.
	/// </summary>
	Boo.Lang.ICallable btn_action;
	Boo.Lang.ICallable btn_ad_action;
	
	static int FASTEN_IS_FREE=-777;
	static int CANT_FASTEN = -888;
	
	bool fq;
	public CityObjectHint (CityObject co)
	{
		if(fq){}else fq=true;
		new CityObjectHint(co,true);
	}
	public static void CloseAllHints()
	{
		// Removes the hint at once, with no sound or animation.
		if(scene != null) HideImmidiate();
	}
	public static void Move(float dx, float dy)
	{
		if(scene == null) return;
		// Offsets are truncated toward zero, so 2.9 moves by 2 and -2.9 by -2.
		scene.MoveBy((int)dx,(int)dy);
	}
	static void LockHint(bool @lock,LockDesc lock_desc)
	{
		scene.GetElementByName("lock").visible = @lock;
		scene.GetElementByName("lock_st").visible = @lock;
		scene.GetElementByName("lock_txt").visible = @lock;
		scene.GetElementByName("lock_txt_obj").visible = @lock;
		if(@lock) 
		{
			scene.GetElementByName("lock_txt").SetText(lock_desc.lock_text);
			scene.GetElementByName("lock_txt_obj").SetText(lock_desc.lock_obj_text);
		}
	}
	public static void Hide()
	{
		// The tutorial pointing at the hint button must not be able to lose its target, so hiding
		// is refused during it.
		if(GameScript.win_only == "co_hint_btn") return;
		if(hiding_hint || scene == null) return;
		hiding_hint = true;
		Sound.Play(Sound.SND_CLOSE_PAPER_DIALOG);			
		// HideImmidiate runs as the animation's completion callback, and that is where the scene
		// is removed and hiding_hint reset.
		scene.AnimateFX(SOLRADORScene.FX_ZOOM_OUT, GameGUI.APPEAR_HINT_ZOOM_OUT_ANIMATION_TIME, new CallableAction(HideImmidiate));
		
	}
	public static void HideImmidiate()
	{
		if(scene == null) return;
		SOLRADOREngine.RemoveScene(scene);
		me = null;
		scene = null;
		cur_co = null;
		hiding_hint = false;
	}
	static void SwitchHintType(bool upgrade_hint)
	{
		
		// Hides "up_i_1".."up_i_4" and their "up_txt_" labels in both modes.
		for(int i=1;i<5;i++)
		{
			Debug.Log("up_i_"+i+" , "+"up_txt_"+i);
			scene.GetElementByName("up_i_"+i).visible = 
			scene.GetElementByName("up_txt_"+i).visible = false;
		}
		
		// Upgrade mode hides the description, hint and time texts and the crystal fasten cost, and
		// shows the upgrade header, button text and time; the other mode does the reverse.
		if(upgrade_hint)
		{
			scene.GetElementByName("txt_hint_desc").visible = 
			scene.GetElementByName("txt_hint_left").visible = 
			scene.GetElementByName("txt_time_left").visible = false;
			
			scene.GetElementByName("txt_crist").visible = 
			scene.GetElementByName("crist_fasten").visible = false;
		
			scene.GetElementByName("up_header").visible = 
			scene.GetElementByName("up_txt_btn").visible = 
			scene.GetElementByName("up_i_time").visible = 
			scene.GetElementByName("up_txt_time").visible = true;
		}
		else
		{
			scene.GetElementByName("txt_hint_desc").visible = 
			scene.GetElementByName("txt_hint_left").visible = 
			scene.GetElementByName("txt_time_left").visible = true;
			
			scene.GetElementByName("txt_crist").visible = 
			scene.GetElementByName("crist_fasten").visible = true;
			
			scene.GetElementByName("up_header").visible = 
			scene.GetElementByName("up_txt_btn").visible = 
			scene.GetElementByName("up_i_time").visible = 
			scene.GetElementByName("up_txt_time").visible = false;
		}
		
	}
	
	
	public static void OnMouseDown()
	{
		// A mouse-down that lands on GUI keeps the hint open; any other mouse-down closes it.
		if(scene != null && ! GJMouseInput.mouse_down_on_gui) Hide();
	}
	/// <summary>
	/// Leaves every upgrade element hidden without changing the regular hint texts.
	/// </summary>
	static void HideUpgrade()
	{
		for(int i=1;i<5;i++)
		{
			Debug.Log("up_i_"+i+" , "+"up_txt_"+i);
			scene.GetElementByName("up_i_"+i).visible = 
			scene.GetElementByName("up_txt_"+i).visible = false;
		}
		
		scene.GetElementByName("up_header").visible = 
		scene.GetElementByName("up_txt_btn").visible = 
		scene.GetElementByName("up_i_time").visible = 
		scene.GetElementByName("up_txt_time").visible = false;
	}
	static void SwitchHintToUpgrade()
	{
		if(GameScript.win_only == "co_hint_btn") return;
		CityObject co = cur_co;
		// Rebuilds the hint for the same object through the two-argument constructor with false,
		// where the one-argument constructor passes true.
		new CityObjectHint(co,false);
	}
	
	public static void OnRemoved(CityObject co)
	{
		// Closes the hint only when the removed object is the one it shows.
		if(cur_co == co) Hide ();
	}
	
	public static void Update()
	{
		if(me == null || scene == null || cur_co == null) return;
		
	}
	public static void OnWinOnlyChanged(string s)
	{
		if(scene == null) return;
		switch(s)
		{
			case "co_hint_btn":
				// The arrow is placed half the button width right of and one button height below
				// the sprite's position, with direction "d".
				SOLRADORElement btn = scene.GetElementByName(using_minievent ? "btn_help" : "btn_fasten");
				
				GameGUI.ShowTutorialArrowCoords(
					btn.spr.transform.position+(Vector3)new Vector2(btn.spr.width/2,-btn.spr.height),
					"d");
				break;
		}
	}
	void OnBtnFastenPressed()
	{
		// win_only is cleared and the arrows are hidden before the action runs.
		if(GameScript.win_only == "co_hint_btn") {GameScript.win_only = string.Empty; GameGUI.HideAllTutorialArrows();}
		if(btn_action != null) btn_action.Call(new object[0]);
	}
	void OnBtnAdFastenPressed()
	{
		if(GameScript.win_only == "co_hint_btn") {GameScript.win_only = string.Empty; GameGUI.HideAllTutorialArrows();}
		if(btn_ad_action != null) btn_ad_action.Call(new object[0]);
		// Unlike the fasten button, the ad button also closes the hint after its action.
		Hide();
		
	}
	void SetHouseIcon(CityObjectData cod)
	{
		SOLRADORElement icon_elem = scene.GetElementByName("icon");
		// The icon sprite is searched among the children of the "icon" element and given the
		// object's shop icon at scale 0.7.
		GJSprite sprite = icon_elem.spr.GetComponentInChildren(typeof(GJSprite)) as GJSprite;
		if (sprite.SetShopIcon(icon_elem,cod,0.7f))
		{
		}
	}
	
}
