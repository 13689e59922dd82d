/*
 * Shows a modal dialog scene with a header, main text, an optional button and an optional reward
 * slot. The static field me holds the newest window, and the main constructor closes the previous
 * one first. That constructor draws the scene and links the button and close elements to instance
 * methods through ActionCallable wrappers. It also registers CloseImmidiate as the modal close
 * action, then plays the zoom-in animation and a sound. Set* methods fill the reward slot
 * afterwards, and both close paths do nothing while disable_close is set.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using Boo.Lang;

[Serializable]
public class SimpleWindow
{
	/// <summary>
	/// Wraps a parameterless Action as an ICallable so instance methods can serve as scene
	/// listeners; Call ignores its arguments and returns null.
	/// </summary>
	private class ActionCallable : ICallable
	{
		private readonly Action action;

		public ActionCallable(Action action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			action();
			return null;
		}
	}

	/// <summary>
	/// Runs when a button listener was supplied: it shows the HUD if requested, then calls b_f with
	/// an empty argument array; it does not close the window itself.
	/// </summary>
	protected virtual void OnButtonPressed()
	{
		if (show_hud_on_close)
		{
			GameGUI.ShowHUD();
		}
		if (!RuntimeServices.EqualityOperator(this.b_f, null))
		{
			this.b_f.Call(new object[0]);
		}
	}

	/// <summary>
	/// on_close_function is set after the chained constructor has finished, even if that
	/// constructor returned early.
	/// </summary>
	public SimpleWindow(string header, string main_text, string button_text, ICallable button_listener, bool show_item, bool show_hud, ICallable on_close_f) : this("simple_window", header, main_text, button_text, button_listener, show_item, show_hud)
	{
		this.on_close_function = on_close_f;
	}

	public SimpleWindow(string header, string main_text, string button_text, ICallable button_listener, bool show_item, bool show_hud) : this("simple_window", header, main_text, button_text, button_listener, show_item, show_hud)
	{
	}

	public SimpleWindow(string scene_name, string header, string main_text, string button_text, ICallable button_listener, bool show_item, bool show_hud)
	{
		Debug.Log("SimpleWindow(" + header + ", " + main_text + "), scene name = " + scene_name);
		// When opening is disabled, the constructor returns before drawing, so scene stays null
		// and me still points to the earlier window.
		if (disable_opening_new_windows)
		{
			return;
		}
		// The old window is closed through CloseImmidiateNoHUD, which skips the HUD and
		// WindowStacker but still runs that window's on_close_function.
		if (!RuntimeServices.EqualityOperator(SimpleWindow.me, null))
		{
			SimpleWindow.me.CloseImmidiateNoHUD();
		}
		SimpleWindow.me = this;
		scene = SOLRADOREngine.DrawScene(scene_name, 0f, 0f, 1f);
		b_f = button_listener;
		SOLRADORElement elementByName = scene.GetElementByName("txt_button");
		SOLRADORElement elementByName2 = scene.GetElementByName("button");
		// An empty button_text hides both the button and its label; null does not equal the empty
		// string, so it leaves them visible.
		bool flag = button_text != string.Empty;
		elementByName2.visible = flag;
		elementByName.visible = flag;
		scene.GetElementByName("txt_button").SetText(button_text);
		scene.GetElementByName("text").SetText(main_text);
		scene.GetElementByName("header").SetText(header);
		SOLRADORScene gjguiscene = scene;
		string obj = "button";
		ICallable listener;
		// Without a listener the button closes the window like the close element; with one it
		// calls OnButtonPressed instead.
		if (RuntimeServices.EqualityOperator(button_listener, null))
		{
			listener = new ActionCallable(this.OnClosePressed);
		}
		else
		{
			listener = new ActionCallable(this.OnButtonPressed);
		}
		gjguiscene.AddListener(obj, listener);
		scene.AddListener("close", new ActionCallable(this.OnClosePressed));
		this.HideItem(show_item);
		scene.AnimateFX(SOLRADORScene.FX_ZOOM_IN, GameGUI.APPEAR_HINT_ZOOM_ANIMATION_TIME);
		SOLRADOREngine.CheckModal();
		// The modal close action is CloseImmidiate, so closing this way skips the zoom-out
		// animation and sound.
		SOLRADOREngine.SetModal(new ActionCallable(this.CloseImmidiate));
		Sound.Play(Sound.SND_OPEN_DIALOG);
		this.show_hud_on_close = show_hud;
		if (SimpleWindow.disable_close)
		{
			scene.GetElementByName("close").visible = false;
		}
		// This runs after HideItem, so the icon in this scene is visible even when show_item is
		// false.
		if (scene_name == "cry_reminder")
		{
			scene.GetElementByName("item_icon").visible = true;
		}
	}

	public SimpleWindow(string header, string main_text, string button_text, ICallable button_listener) : this(header, main_text, button_text, button_listener, false)
	{
	}

	public SimpleWindow(string header, string main_text, string button_text, ICallable button_listener, bool show_item) : this(header, main_text, button_text, button_listener, show_item, false)
	{
	}

	/// <summary>
	/// Despite its name, this switches the reward slot: true shows the item header, background,
	/// name and icon and hides the main text, while false does the reverse.
	/// </summary>
	protected virtual void HideItem(bool show_item)
	{
		SOLRADORElement elementByName = scene.GetElementByName("item_header");
		SOLRADORElement elementByName2 = scene.GetElementByName("item_back");
		bool flag = show_item;
		elementByName2.visible = flag;
		elementByName.visible = flag;
		SOLRADORElement elementByName3 = scene.GetElementByName("item_name");
		SOLRADORElement elementByName4 = scene.GetElementByName("item_icon");
		bool flag2 = show_item;
		elementByName4.visible = flag2;
		elementByName3.visible = flag2;
		SOLRADORElement elementByName5 = scene.GetElementByName("text");
		bool visible = !show_item;
		elementByName5.visible = visible;
	}

	public virtual void SetCri(int n, string item_header)
	{
		// Adding an empty string turns the count into text, so 25 becomes "25".
		scene.GetElementByName("item_name").SetText(RuntimeServices.op_Addition(n, string.Empty));
		// An empty header keeps whatever header text the scene already has.
		if (item_header != string.Empty)
		{
			scene.GetElementByName("item_header").SetText(item_header);
		}
		scene.GetElementByName("item_icon").SetSprite("res_cri");
	}

	public virtual void SetGameRes(GameRes res, string txt)
	{
		string header_txt = txt;
		// Only one reward is shown, in the order crystals, first item, coins, food. A nonzero crystal
		// count wins even when negative. Coins and food need a positive count. If nothing matches,
		// the item fields stay unchanged.
		if (res.cri != 0)
		{
			this.SetCri(res.cri, header_txt);
		}
		else if (res.items.Count > 0)
		{
			// Only the first item is shown, whatever the list holds after it.
			this.SetItem(header_txt, res.items[0].GetItem());
		}
		else if (res.coins > 0)
		{
			this.SetCoin(res.coins, header_txt);
		}
		else if (res.food > 0)
		{
			this.SetFood(res.food, header_txt);
		}
	}

	public virtual void SetCoin(int n, string item_header)
	{
		scene.GetElementByName("item_name").SetText(RuntimeServices.op_Addition(n, string.Empty));
		scene.GetElementByName("item_header").SetText(item_header);
		scene.GetElementByName("item_icon").SetSprite("res_coin2");
	}

	public virtual void SetOre(int n, string item_header)
	{
		scene.GetElementByName("item_name").SetText(RuntimeServices.op_Addition(n, string.Empty));
		scene.GetElementByName("item_header").SetText(item_header);
		scene.GetElementByName("item_icon").SetSprite("res_ore");
	}

	public virtual void SetWood(int n, string item_header)
	{
		scene.GetElementByName("item_name").SetText(RuntimeServices.op_Addition(n, string.Empty));
		scene.GetElementByName("item_header").SetText(item_header);
		scene.GetElementByName("item_icon").SetSprite("res_wood");
	}

	public virtual void SetFood(int n, string item_header)
	{
		scene.GetElementByName("item_name").SetText(RuntimeServices.op_Addition(n, string.Empty));
		scene.GetElementByName("item_header").SetText(item_header);
		scene.GetElementByName("item_icon").SetSprite("res_food");
	}

	public virtual void SetAmber(int n, string item_header)
	{
		scene.GetElementByName("item_name").SetText(RuntimeServices.op_Addition(n, string.Empty));
		scene.GetElementByName("item_header").SetText(item_header);
		scene.GetElementByName("item_icon").SetSprite("res_amber");
	}

	public virtual void HideButton()
	{
		SOLRADORElement elementByName = scene.GetElementByName("txt_button");
		SOLRADORElement elementByName2 = scene.GetElementByName("button");
		bool flag = false;
		elementByName2.visible = flag;
		elementByName.visible = flag;
	}

	public virtual void SetButtonTxt(string txt)
	{
		scene.GetElementByName("txt_button").SetText(txt);
	}

	/// <summary>
	/// A null item leaves the slot unchanged; an empty count shows the localized item name,
	/// otherwise the count string replaces it.
	/// </summary>
	public virtual void SetItem(string header_txt, GameItem item, string count)
	{
		if (RuntimeServices.EqualityOperator(item, null))
		{
			return;
		}
		scene.GetElementByName("item_header").SetText(header_txt);
		if (count == string.Empty)
		{
			scene.GetElementByName("item_name").SetText(GJL.L(item.name));
		}
		else
		{
			scene.GetElementByName("item_name").SetText(count);
		}
		scene.GetElementByName("item_icon").SetSprite(item.icon, SOLRADOREngine.atlas_dict);
	}

	public virtual void SetItem(string header_txt, GameItem item)
	{
		this.SetItem(header_txt, item, string.Empty);
	}

	/// <summary>
	/// Steps run in order: remove scene, unset modal, fire the close event, clear me, show HUD,
	/// notify WindowStacker, and run the callback last. Because me is cleared before the callback,
	/// a window opened by the callback stays in me.
	/// </summary>
	public virtual void CloseImmidiate()
	{
		if (SimpleWindow.disable_close)
		{
			return;
		}
		Debug.Log(RuntimeServices.op_Addition("show hud: ", this.show_hud_on_close));
		// Unlike CloseImmidiateNoHUD, scene is not set to null here.
		SOLRADOREngine.RemoveScene(this.scene);
		SOLRADOREngine.UnsetModal();
		GameScriptEngine.TextIDEvent("simple_window_close");
		SimpleWindow.me = null;
		if (this.show_hud_on_close)
		{
			GameGUI.ShowHUD();
		}
		WindowStacker.OnClosed();
		Debug.LogWarning(RuntimeServices.op_Addition("on_close_function = ", this.on_close_function));
		if (!RuntimeServices.EqualityOperator(this.on_close_function, null))
		{
			this.on_close_function.Call(new object[0]);
		}
	}

	/// <summary>
	/// Closes without HUD or WindowStacker; it nulls scene so a later OnClosePressed on this window
	/// returns early, and clears me only after the callback has run.
	/// </summary>
	public virtual void CloseImmidiateNoHUD()
	{
		if (SimpleWindow.disable_close)
		{
			return;
		}
		SOLRADOREngine.RemoveScene(this.scene);
		this.scene = null;
		SOLRADOREngine.UnsetModal();
		GameScriptEngine.TextIDEvent("simple_window_close");
		Debug.LogWarning(RuntimeServices.op_Addition("on_close_function = ", this.on_close_function));
		if (!RuntimeServices.EqualityOperator(this.on_close_function, null))
		{
			this.on_close_function.Call(new object[0]);
		}
		SimpleWindow.me = null;
	}

	/// <summary>
	/// Animated close: plays the close sound and zooms out, with CloseImmidiate passed as the
	/// callback for the end of the animation.
	/// </summary>
	public virtual void OnClosePressed()
	{
		if (SimpleWindow.disable_close)
		{
			return;
		}
		// A window already closed by CloseImmidiateNoHUD has a null scene, so its close element
		// does nothing.
		if (this.scene == null)
		{
			return;
		}
		Sound.Play(Sound.SND_CLOSE_DIALOG);
		this.scene.AnimateFX(SOLRADORScene.FX_ZOOM_OUT, GameGUI.APPEAR_HINT_ZOOM_OUT_ANIMATION_TIME, new ActionCallable(this.CloseImmidiate));
	}

	/// <summary>
	/// The most recently constructed window; both close paths set it to null.
	/// </summary>
	[NonSerialized]
	public static SimpleWindow me;

	public bool show_hud_on_close;

	/// <summary>
	/// Makes new constructors return before drawing anything.
	/// </summary>
	[NonSerialized]
	public static bool disable_opening_new_windows;

	/// <summary>
	/// Blocks both close paths and OnClosePressed, and hides the close element on new windows.
	/// </summary>
	[NonSerialized]
	public static bool disable_close;

	/// <summary>
	/// Button listener from the constructor; when null, the button closes the window instead.
	/// </summary>
	private ICallable b_f;

	/// <summary>
	/// Called with no arguments at the end of either close path; only the seven-argument
	/// constructor with on_close_f sets it.
	/// </summary>
	private ICallable on_close_function;

	protected SOLRADORScene scene;
}
