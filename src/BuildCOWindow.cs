/*
 * Shows a modal dialog for one city object whose construction is waiting to be finished, filling
 * its texts from the object's data and wiring the close, build and three donate buttons. The build
 * button asks the player to spend the phase price and passes OnBuild as the callback, so the
 * object only changes state once that spend completes. Closing runs in two steps: OnClose clears
 * the static me and plays the zoom-out, whose callback CloseImmidiate removes the scene and drops
 * the modal state.
 */
using UnityEngine;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[System.Serializable]
public partial class BuildCOWindow
{
	private SOLRADORScene scene;
	private CityObject co;
	private GameRes res;
	private List<GameResDescription> reslist;
	private List<int> donate_prices;
	/// <summary>
	/// Current open window, set in the constructor and cleared as soon as OnClose begins.
	/// </summary>
	[System.NonSerialized]
	public static BuildCOWindow me;

	public BuildCOWindow(CityObject co, GameRes gameres)
	{
		this.co = co;
		BuildCOWindow.me = this;
		res = gameres;
		scene = SOLRADOREngine.DrawScene("build_co", 0f, 0f, 1f);
		BigDialog.cur_scene = scene;
		scene.AddListener("close", new CallableAction(OnClosePressed), true);
		scene.AddListener("build", new CallableAction(OnBuildClick));
		scene.GetElementByName("txt_header").SetText(GJL.L(co.data.all_name));
		scene.GetElementByName("btn_txt").SetText(GJL.L(co.data.all_finish_build_locale));
		// An empty build title falls back to the generic "BUILD_CO_REQUIRED" text.
		if (co.data.all_build_title == string.Empty)
		{
			scene.GetElementByName("sub_txt").SetText(GJL.L("BUILD_CO_REQUIRED"));
		}
		else
		{
			scene.GetElementByName("sub_txt").SetText(GJL.L(co.data.all_build_title));
		}
		if (!GlobalPrefs.retina_phone)
		{
			scene.GetElementByName("buy_1").SetText(GJL.L("BUY"));
			scene.GetElementByName("buy_2").SetText(GJL.L("BUY"));
			scene.GetElementByName("buy_3").SetText(GJL.L("BUY"));
		}
		Redraw();
		scene.AddListener("dbtn_1", new CallableAction(OnDonateButtonClicked_1));
		scene.AddListener("dbtn_2", new CallableAction(OnDonateButtonClicked_2));
		scene.AddListener("dbtn_3", new CallableAction(OnDonateButtonClicked_3));
		GameScriptEngine.OpenedBuildCOWindow(co.id);
		scene.AnimateFX(SOLRADORScene.FX_ZOOM_IN, GameGUI.APPEAR_HINT_ZOOM_ANIMATION_TIME);
		Sound.Play(Sound.SND_OPEN_DIALOG);
	}

	public virtual void DoClose()
	{
		OnClose();
	}

	/// <summary>
	/// n is 1-based, so button 1 reads reslist[0]; the window closes only when the hint call
	/// reports true.
	/// </summary>
	private void ShowInfo(int n)
	{
		if (MainGame.game_data.GetItem(reslist[n - 1].item_id).ShowHintCO())
		{
			OnClose();
		}
	}

	private void OnDonateButtonClicked_1()
	{
		OnDonateButtonClicked(1);
	}

	private void OnDonateButtonClicked_2()
	{
		OnDonateButtonClicked(2);
	}

	private void OnDonateButtonClicked_3()
	{
		OnDonateButtonClicked(3);
	}

	private void RequestFrind(int n, int type)
	{
		if (type == 2)
		{
			GJSocial.RequestFriends(true, 1, co);
		}
		else
		{
			GJSocial.RequestFriends(false, 1, co);
		}
	}

	private void OnDonate(object obj)
	{
		GameRes item = obj as GameRes;
		MainGame.player.AddRes(item, true, true);
		Redraw();
	}

	private void OnFriendDonate()
	{
		co.approved_friends.AddFriend("maskot");
		co.SetObjectTypeCollectionDirty();
		Redraw();
	}

	private void OnBuildClick()
	{
		// With swap sprites pending, the next phase's price is charged instead of the current one.
		// The progress bar and bubble clearing below run at once, without waiting for the spend
		// callback.
		if (co.waiting_for_swap_sprites)
		{
			MainGame.player.SpendRes(new StatCriSpend(RuntimeServices.op_Addition("finishbuild_", co.data.all_id), 1), co.GetNextBuildPhase().price, OnBuild);
		}
		else
		{
			MainGame.player.SpendRes(new StatCriSpend(RuntimeServices.op_Addition("finishbuild_", co.data.all_id), 1), co.GetCurBuildPhase().price, OnBuild);
		}
		GameGUI.HideAllTutorialArrows();
		ProgressBar.Create(co, 1.2f, null).SetBuildingIcon();
		co.SetBubble(string.Empty);
	}

	/// <summary>
	/// Clears the map's request link, the used friends and both approval lists before starting the
	/// phase, then closes.
	/// </summary>
	private void OnBuild()
	{
		MainGame.player.GetCurrentMap().RemRequestLinkedCo(co);
		co.RemUsingFr();
		co.approved_friends.friends_id.Clear();
		co.approved_friends.requests_id.Clear();
		co.StartBuildPhase();
		OnClose();
	}

	public virtual void CloseImmidiate()
	{
		// The null check makes calls after the first one that removed the scene do nothing.
		if (!(scene == null))
		{
			scene.GetElementByName("iback_1").spacing_hor = -113;
			scene.Update();
			SOLRADOREngine.RemoveScene(scene);
			scene = null;
			SOLRADOREngine.UnsetModal();
		}
	}

	private void OnClosePressed()
	{
		// While close_enabled is false the close button is ignored; DoClose and OnBuild call
		// OnClose directly and skip this check.
		if (GameGUI.close_enabled)
		{
			OnClose();
		}
	}

	public virtual void OnClose()
	{
		if (!(scene == null))
		{
			BuildCOWindow.me = null;
			scene.AnimateFX(SOLRADORScene.FX_ZOOM_OUT, GameGUI.APPEAR_HINT_ZOOM_OUT_ANIMATION_TIME, new CallableAction(CloseImmidiate));
			Sound.Play(Sound.SND_CLOSE_DIALOG_DOWN);
		}
	}
}
