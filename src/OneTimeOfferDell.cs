/*
 * Shows a modal Yes/No confirmation over the one-time offer dialog, using only static state. Show
 * draws the scene and hides the HUD. No, the close button and tapping outside set show_offer true,
 * Yes sets it false, and both paths zoom out before OnCloseDone. OnCloseDone removes the scene,
 * lifts the modal and shows the HUD, then either reopens the offer or ends it through the offer
 * dialog's static me.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
using Boo.Lang.Runtime;
[Serializable]
public class OneTimeOfferDell
{
	[NonSerialized]
	private static SOLRADORScene scene;
	[NonSerialized]
	private static bool shown;
	[NonSerialized]
	private static bool hud_was_visible;
	/// <summary>
	/// Each button handler sets show_offer before the zoom-out starts, so OnCloseDone acts on the
	/// last choice made.
	/// </summary>
	[NonSerialized]
	private static bool show_offer = true;
	/// <summary>
	/// shown blocks a second confirmation from stacking; OnCloseDone clears it.
	/// </summary>
	public static void Show()
	{
		if (shown)
		{
			return;
		}
		shown = true;
		hud_was_visible = GameGUI.hud_visible;
		GameGUI.HideHUD();
		// The scene is kept in a static field because the static button handlers need it for the
		// zoom-out.
		OneTimeOfferDell.scene = SOLRADOREngine.DrawScene("delete_co_dlg", 0f, 0f, 1f);
		OneTimeOfferDell.scene.GetElementByName("saving_text").visible = false;
		OneTimeOfferDell.scene.AddListener("button", new CallableAction(ExitOffer));
		OneTimeOfferDell.scene.AddListener("button_no", new CallableAction(ReturnToOffer));
		OneTimeOfferDell.scene.AddListener("close", new CallableAction(ReturnToOffer));
		OneTimeOfferDell.scene.GetElementByName("header").SetText(GJL.L("HDR_ONE_TIME_OFFER_CANCLE"));
		OneTimeOfferDell.scene.GetElementByName("text").SetText(GJL.L("TEXT_ONE_TIME_OFFER_CANCLE"));
		OneTimeOfferDell.scene.GetElementByName("txt_button").SetText(GJL.L("YES"));
		OneTimeOfferDell.scene.GetElementByName("txt_button_no").SetText(GJL.L("NO"));
		// Tapping outside counts as No and returns to the offer.
		SOLRADOREngine.SetModal(new CallableAction(ReturnToOffer));
		OneTimeOfferDell.scene.AnimateFX(SOLRADORScene.FX_ZOOM_IN, GameGUI.APPEAR_HINT_ZOOM_ANIMATION_TIME);
	}
	private static void ReturnToOffer()
	{
		OneTimeOfferDell.show_offer = true;
		OneTimeOfferDell.scene.AnimateFX(SOLRADORScene.FX_ZOOM_OUT, GameGUI.APPEAR_HINT_ZOOM_OUT_ANIMATION_TIME, new CallableAction(OnCloseDone));
	}
	private static void OnCloseDone()
	{
		// shown is cleared before the offer is reopened, so a later close of the reopened offer
		// can show this confirmation again.
		shown = false;
		if (OneTimeOfferDell.scene != null)
		{
			SOLRADOREngine.RemoveScene(OneTimeOfferDell.scene);
		}
		OneTimeOfferDell.scene = null;
		SOLRADOREngine.UnsetModal();
		GJGameEngine.is_enabled = true;
		GameGUI.ShowHUD();
		// No reopens the offer dialog; Yes removes the offer quest through UberClose.
		if (OneTimeOfferDell.show_offer)
		{
			OneTimeOfferDialog.ReOpenWindow();
		}
		else if (!RuntimeServices.EqualityOperator(OneTimeOfferDialog.me, null))
		{
			// UberClose removes the offer quest, clears me and resets close_anyway.
			OneTimeOfferDialog.me.UberClose();
		}
	}
	private static void ExitOffer()
	{
		OneTimeOfferDell.show_offer = false;
		// Yes only records the choice here; the quest is removed after the zoom-out ends.
		OneTimeOfferDell.scene.AnimateFX(SOLRADORScene.FX_ZOOM_OUT, GameGUI.APPEAR_HINT_ZOOM_OUT_ANIMATION_TIME, new CallableAction(OnCloseDone));
	}
}
