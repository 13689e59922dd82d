/*
 * Builds three kinds of popup on SOLRADOREngine scenes: a yes/no prompt that saves pending player
 * data and quits the application, a junk-removal window that charges a price and counts down until
 * the junk disappears, and a side fairy speech bubble with a variant that previews a collection.
 * Each class draws a named scene, fills texts through GJL.L and wires element listeners. Each then
 * removes the scene only after a zoom-out or "hide" animation calls back. Static fields track the
 * open dialog, so the static Update and CloseAny methods can reach it, and a new fairy bubble can
 * replace an old one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable] public class ReloadPlayerDataDialog
{
	/// <summary>
	/// Shared by Show, OnNo and OnCloseDone; OnNo dereferences it, so it only works while the
	/// dialog is shown.
	/// </summary>
	[NonSerialized] private static SOLRADORScene scene;
	/// <summary>
	/// Blocks a second Show from stacking another dialog; it is cleared only in OnCloseDone, after
	/// the zoom-out finishes.
	/// </summary>
	[NonSerialized] private static bool         shown;
	[NonSerialized] private static bool         hud_was_visible;

	/// <summary>
	/// Must be set before Show; OnYes writes exactly this value to the save file.
	/// </summary>
	[NonSerialized] public static string data_to_reload;

	public static void Show()
	{
		if (shown)
			return;

		shown = true;
		hud_was_visible = GameGUI.hud_visible;
		GameGUI.HideHUD();

		scene = SOLRADOREngine.DrawScene("delete_co_dlg", 0, 0, 1);

		scene.GetElementByName("saving_text").visible = false;

		// Both "button_no" and "close" route to OnNo, though the close element is hidden further
		// down.
		scene.AddListener("button", new CallableAction(delegate { OnYes(); }));
		scene.AddListener("button_no", new CallableAction(delegate { OnNo(); }));
		scene.AddListener("close",
		                  new CallableAction(delegate { OnNo(); }));

		scene.GetElementByName("header")
		     .SetText(GJL.L("HDR_RELOAD_PLAYER_DATA"));
		scene.GetElementByName("text")
		     .SetText(GJL.L("TEXT_RELOAD_PLAYER_DATA"));
		scene.GetElementByName("txt_button").SetText(GJL.L("YES"));
		scene.GetElementByName("txt_button_no")
		     .SetText(GJL.L("NO"));
		scene.GetElementByName("close").visible = false;

		scene.AnimateFX(SOLRADORScene.FX_ZOOM_IN,
		                GameGUI.APPEAR_HINT_ZOOM_ANIMATION_TIME);
	}

	/// <summary>
	/// Runs as the zoom-out callback: it clears shown so Show can run again, removes the scene,
	/// releases the modal state, re-enables the engine and shows the HUD.
	/// </summary>
	private static void OnCloseDone()
	{
		shown = false;
		if (scene != null)
			SOLRADOREngine.RemoveScene(scene);
		scene = null;

		SOLRADOREngine.UnsetModal();

		GJGameEngine.is_enabled = true;
		GameGUI.ShowHUD();
	}

	/// <summary>
	/// Passes true as SaveToFile's second argument, disposes the thread utility and quits, with no
	/// closing animation.
	/// </summary>
	private static void OnYes()
	{
		MainGame.me.saveManager.SaveToFile(data_to_reload,
		                                   true);
		UniSeks.
			Utilities.ThreadUtility.Dispose();
		Application.Quit();
	}

	/// <summary>
	/// Only starts the zoom-out; teardown waits for OnCloseDone so the animation plays on a live
	/// scene.
	/// </summary>
	private static void OnNo()
	{
		scene.AnimateFX(SOLRADORScene.FX_ZOOM_OUT,
		                GameGUI.APPEAR_HINT_ZOOM_OUT_ANIMATION_TIME,
		                new CallableAction(delegate { OnCloseDone(); }));
	}
}

[Serializable] public partial class RemoveJunkWindow
{
	public SOLRADORScene    scene;
	public COJunk        co;
	private GameRes      res;
	List<GameResDescription> reslist;
	List<int>            donate_prices;
	/// <summary>
	/// The most recently built window, read by the static Update; OnClose clears it as the zoom-out
	/// starts, so Update stops touching the scene.
	/// </summary>
	[NonSerialized] public static RemoveJunkWindow me;

	public RemoveJunkWindow(COJunk co, GameRes gameres)
	{
		this.co = co;
		me      = this;

		res = gameres;

		scene = SOLRADOREngine.DrawScene("build_co", 0, 0, 1);

		scene.AddListener("close", new CallableAction(delegate { OnClose(); }), true);
		scene.AddListener("build",
		                  new CallableAction(delegate { OnBuildClick(); }));

		scene.GetElementByName("sub_txt").visible = false;

		scene.GetElementByName("txt_header")
		     .SetText(GJL.L(co.data.all_name));
		scene.GetElementByName("btn_txt")
		     .SetText(GJL.L("REMOVE_JUNK"));

		// The BUY labels are filled in only on non-retina-phone layouts.
		if (!GlobalPrefs.retina_phone)
		{
			scene.GetElementByName("buy_1").SetText(GJL.L("BUY"));
			scene.GetElementByName("buy_2").SetText(GJL.L("BUY"));
			scene.GetElementByName("buy_3").SetText(GJL.L("BUY"));
		}

		// Redraw runs before the donate buttons get their listeners.
		Redraw();

		scene.AddListener("dbtn_1",
		                  new CallableAction(delegate
		                  {
			                  OnDonateButtonClicked_1();
		                  }));
		scene.AddListener("dbtn_2",
		                  new CallableAction(delegate
		                  {
			                  OnDonateButtonClicked_2();
		                  }));
		scene.AddListener("dbtn_3",
		                  new CallableAction(delegate
		                  {
			                  OnDonateButtonClicked_3();
		                  }));

		scene.AnimateFX(SOLRADORScene.FX_ZOOM_IN,
		                GameGUI.APPEAR_HINT_ZOOM_ANIMATION_TIME);
		Sound.Play(Sound.SND_OPEN_DIALOG);
	}

	public virtual void DoClose()
	{
		OnClose();
	}

	/// <summary>
	/// n is 1-based: donate button 1 reads reslist[0]. The window closes when the item's ShowHintCO
	/// returns true.
	/// </summary>
	private void
		ShowInfo
			(int n) // использую если хочется информации по покупаемому ресурсу
		{
			if (MainGame.game_data.GetItem(reslist[n - 1].item_id)
			            .ShowHintCO())
				OnClose();
		}

	/// <summary>
	/// Each donate button gets a fixed index from 1 to 3.
	/// </summary>
	private void OnDonateButtonClicked_1() =>
		OnDonateButtonClicked(1);

	private void OnDonateButtonClicked_2() =>
		OnDonateButtonClicked(2);

	private void OnDonateButtonClicked_3() =>
		OnDonateButtonClicked(3);

	/// <summary>
	/// Adds the GameRes passed as obj to the player, then calls Redraw so the amounts shown are
	/// refreshed.
	/// </summary>
	private void OnDonate(object obj)
	{
		var g = obj as GameRes;
		MainGame.player.AddRes(g, true, true);
		Redraw();
	}

	/// <summary>
	/// Charges the price of the object's current build phase, logged under "removejunk_" plus its
	/// all_id with count 1. SpendRes receives OnRemove as its callback.
	/// </summary>
	private void OnBuildClick()
	{
		MainGame.player.SpendRes(new
			 StatCriSpend
				 ("removejunk_" +
				  co.data
				    .all_id,
				  1),
		                         ((CityObject)co
		                         )
		                        .GetCurBuildPhase().price,
		                         delegate
		                         {
			                         OnRemove();
		                         });
	}

	/// <summary>
	/// Starts the object's removal before the window closes.
	/// </summary>
	private void OnRemove()
	{
		co.OnStartRemove();
		OnClose();
	}

	/// <summary>
	/// Returns at once when the scene is already gone, so a second call does nothing.
	/// </summary>
	public virtual void CloseImmidiate()
	{
		if (scene == null)
			return;

		scene.GetElementByName("iback_1").spacing_hor =
			-113;
		scene.Update();

		// draw scene once single time before removal to correctly position elements

		SOLRADOREngine.RemoveScene(scene);
		scene = null;

		// The modal state is released only after the scene is removed.
		SOLRADOREngine.UnsetModal();
	}

	/// <summary>
	/// Clears me right away and puts off CloseImmidiate until the zoom-out animation calls back.
	/// </summary>
	public virtual void OnClose()
	{
		if (scene == null)
			return;

		me = null;

		scene.AnimateFX(SOLRADORScene.FX_ZOOM_OUT,
		                GameGUI.APPEAR_HINT_ZOOM_OUT_ANIMATION_TIME,
		                new CallableAction(delegate
			                {
				                CloseImmidiate();
			                }));
		Sound     .Play(Sound.SND_CLOSE_DIALOG_DOWN);
	}

	/// <summary>
	/// Polled repeatedly. It closes the window once the object reports it is time to disappear, and
	/// otherwise refreshes the countdown text. It returns early after OnClose because me is null by
	/// then.
	/// </summary>
	public static void Update()
	{
		if (me == null   ||
		    me.scene == null
		    || me.co == null)
			return;

		if (me.co
		      .IsTimeToDissappear())
			me.DoClose();
		else
			me.scene.GetElementByName("timer_time")
			  .SetText(me.co.AutoUpdateDissapperHintListener());
	}
}

[Serializable] public class ShowCollectionBubble : SideFairyBubble
{
	int collectoin_id;

	/// <summary>
	/// With empty strings and a null listener, the base hides the icon and button and routes the
	/// main text to "txt_c". ShowBuyResContents(true) then turns the header and the buy-res
	/// elements back on.
	/// </summary>
	public ShowCollectionBubble
		(GameItem c_item) : base(string.Empty,
		                         string.Empty,
		                         string.Empty,
		                         null, false)
	{
		ShowBuyResContents(true);

		ItemsCollection collection =
			MainGame.game_data
			        .GetCollectionByOneItemId(c_item.
				                                  id);
		// An item with no collection starts the hide animation and leaves collectoin_id at 0.
		if (collection == null)
		{
			HideWindow();
			return;
		}

		collectoin_id = collection.id;

		scene.GetElementByName("b_head_txt")
		     .SetText(GJL.L(collection.name));

		scene.GetElementByName("b_res_btn_txt").visible = false;
		scene.GetElementByName("txt_button"   ).visible = true;
		scene.GetElementByName("txt_button")
		     .SetText(GJL.L("COLLECTION_SBTN"));

		// Requests one of each item in the collection so that every icon is drawn.
		GameRes gr = new GameRes();
		foreach (int id in collection.items) gr.AddItem(new ItemsCount(id, 1));

		var amount = gr.
						DrawNeedLargeIconDialog(scene,
												"b_res_",
												false
									 );
		gr.DrawNeedLargeIconDialogCurAmount(scene, "b_res_");
		// dirty hack so that element drawn centered

		scene.GetElementByName("b_res_i_1").user_dx =
			(4 - (amount - 1)) *
			35; //35 pixels wide element
		scene.GetElementByName("b_res_i_1").
			   user_dy =
			0;
		scene.UpdatePosition();

		// The buy-res button opens the collection; its own label stays hidden and "txt_button"
		// shows COLLECTION_SBTN instead.
		scene.
			AddListener("b_res_btn",
						new CallableAction(delegate { OnShowCollectionWindow(); }),
						true);
               

		bool show_netto = false;
		scene.GetElementByName("b_res_cri")     .visible = show_netto;
		scene.GetElementByName("b_res_cri_txt") .visible = show_netto;		

		// Both the leftover listener and "back" close the bubble.
		scene.AddLeftoverListener(new CallableAction(delegate { OnClosePressed(); }));

		scene.AddListener("back", new CallableAction(delegate { OnClosePressed(); }));
	}

	/// <summary>
	/// Closes the bubble first, which also sends the script Tap, then opens CollectionsDialog for
	/// the stored id.
	/// </summary>
	virtual protected void OnShowCollectionWindow()
	{
		OnClosePressed();
		new CollectionsDialog(collectoin_id);
	}
}

[Serializable] public class SideFairyBubble
{
	protected SOLRADORScene scene;
	Boo.Lang.ICallable   listener;
	/// <summary>
	/// At most one bubble is tracked; a new constructor destroys the previous one at once, with no
	/// hide animation.
	/// </summary>
	[NonSerialized] public static SideFairyBubble me;

	protected bool   added_tap_text;
	protected string txt_field = string.Empty;
	protected string main_txt;

	public SideFairyBubble
		(string txt, string icon, string button_text,
		 Boo.Lang.ICallable button_listener,
		 bool   is_down_fairy)
	{
		if (me != null)
		{
			me.DestroyImmidiate();
		}
		Debug.Log("icon = " + icon);

		// The "_d" scene is chosen only for a down fairy on a retina phone; every other case uses
		// "sp_bubble_1".
		string mode_name = "sp_bubble_1"; //_d - down fairy

		if (is_down_fairy  && GlobalPrefs.retina_phone)
			mode_name += "_d";

		Debug.Log("scene_name = " + mode_name);

		scene = SOLRADOREngine.DrawScene(mode_name, 0, 0, 1);
		// On is_480 screens a running cinematic animation is stopped before the bubble shows.
		if (MainGame.prefs.is_480 && GameGUI.IsCinematicOn())
		{
			GameGUI.StartCinematicAnimation(false);
		}

		// Hides every buy-res element; subclasses turn back on the ones they need.
		SetAllBuyResElement(false);

		scene.GetElementByName("txt_button")
		     .visible = button_text != string.Empty;
		scene.GetElementByName("button")
		     .visible = button_text   != string.Empty;
		scene.GetElementByName("txt_button")
		     .SetText(GJL.L(button_text));

		scene.GetElementByName("icon")       .visible = icon != string.Empty;
		scene.GetElementByName("b_head_txt").visible = icon != string.Empty;
		scene.GetElementByName("txt")        .visible= icon != string.Empty;

		// The text goes to "txt_c" when there is no icon and to "b_head_txt" otherwise;
		// OnWaitingForTap writes to the same field.
		txt_field = icon == string.Empty
					? "txt_c"
					: "b_head_txt";

		if (icon != string.Empty)
		{
			scene.GetElementByName("icon").
				  SetSprite(icon);
			scene.GetElementByName("txt_c") .visible = false;
			scene.GetElementByName("txt")   .visible =
				false; // старый вариант. дабы не создавать нового ресурса, отключаем ему
		}

		main_txt = GJL.L(txt);
		scene.GetElementByName(txt_field).SetText(main_txt);
		added_tap_text = false;

		listener = button_listener;
		// Without a listener, the button simply closes the bubble.
		if (button_listener == null)
			scene.AddListener("button", new CallableAction(delegate { OnClosePressed(); }));
		else
			scene.AddListener("button", button_listener);

		scene.PlayAnimationByName("show", null);

		// Set only after any previous bubble has been destroyed and this scene has been built.
		me = this;
		Sound.Play(Sound.SND_OPEN_PAPER_DIALOG);
	}

	public static void CloseAny()
	{
		if (me != null)
			me.HideWindow();
	}

	/// <summary>
	/// The scene is removed in the "hide" animation callback, so me stays set until that callback
	/// runs.
	/// </summary>
	virtual protected void HideWindow()
	{
		scene.PlayAnimationByName("hide",
								  new CallableAction(delegate { DestroyImmidiate(); })
								 );
		Debug.Log("hide side fairy");
	}

	virtual protected void OnClosePressed()
	{
		HideWindow();
		GameScriptEngine
			.Tap(); //так диалог невидим в кат-сцене, но кат-сцена по-прежнему ждет tap'а
		Sound.Play(Sound.SND_CLOSE_PAPER_DIALOG);
	}

	/// <summary>
	/// Clears me even when there is no scene, which frees the slot for the next bubble.
	/// </summary>
	virtual protected void DestroyImmidiate()
	{
		if (scene != null)
			SOLRADOREngine.RemoveScene(scene);
		me = null;

		Debug.Log("kill side fairy");
	}

	virtual protected void ShowBuyResContents(bool show)
	{
		scene.GetElementByName("b_head_txt")
			 .visible =
			show;
		scene.GetElementByName("b_res_btn")
			 .visible = show;
		scene.GetElementByName("b_res_btn_txt")
			 .visible = show;
		scene.GetElementByName("b_res_cri")
			 .visible = show; // тоже косвенный способ помочь с hit area
		scene.GetElementByName("b_res_cri_txt")
			 .visible = show;
	}

	/// <summary>
	/// Appends the tap prompt to the current text once; added_tap_text blocks repeats and is reset
	/// for each new bubble.
	/// </summary>
	public static void OnWaitingForTap()
	{
		if (me == null)
			return;

		if (!me.added_tap_text)
		{
			me.added_tap_text = true;
			me.scene.GetElementByName(me.txt_field)
			  .SetText(me.main_txt + "\n\n" + GJL.L("FAIRY_TAP_TO_CONTINUE"));
		}
	}

	/// <summary>
	/// Toggles the icon, count text and info elements for slots 1 to 4, then the header and button
	/// group.
	/// </summary>
	virtual public void SetAllBuyResElement(bool show)
	{
		if (scene
		  == null)
			Debug.LogError(
				"SideFairyBubble.SetAllBuyResElement: scene is null!");

		for (int i = 1; i <= 4; i++)
		{
			scene.GetElementByName("b_res_i_" + i).visible = show;
			scene.GetElementByName("b_res_txt_" + i).visible =
				show;
			scene.GetElementByName("info_" + i).visible = show;
		}
		ShowBuyResContents(show);
	}
}
