/*
 * Static modal dialog that asks the player to confirm quitting and, when online, saves the game
 * first. Show draws the scene, hides the HUD and starts the save. The Yes button stays disabled
 * until the save is reported done. Yes goes to ExitGame. No, close and the modal callback go to
 * OnExitGameDialogClose, whose zoom-out animation ends in OnCloseDone. All state is in static
 * fields, so only one dialog exists at a time.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UniSeks.Utilities;

[Serializable]
public class ExitApplicationDialog
{
    [NonSerialized]
    private static SOLRADORScene scene;

    [NonSerialized]
    private static bool shown;

    [NonSerialized]
    private static bool hud_was_visible;

    static ExitApplicationDialog()
    {
    }

    public static void Show()
    {
        // The shown flag blocks repeat calls until OnCloseDone clears it.
        if (shown)
            return;

        shown = true;
        hud_was_visible = GameGUI.hud_visible;
        GameGUI.HideHUD();
        scene = SOLRADOREngine.DrawScene("delete_co_dlg", 0f, 0f, 1f);
        scene.GetElementByName("saving_text").visible = true;

        // Offline, nothing is saved and Yes is enabled at once.
        if (RefFactory.internet_connevtion_ok || GJPing.internet_available)
        {
            scene.GetElementByName("button_disabled").visible = true;
            scene.GetElementByName("button").visible = false;
            scene.GetElementByName("saving_text").SetText(GJL.L("EXIT_GAME_SAVING_TEXT"));
            SOLRADORElement element = scene.GetElementByName("bg");

            // With GPGS enabled the save is asynchronous, and SaveCallback later enables Yes.
            // Otherwise the save call returns before the button is re-enabled right away.
            if (PlayerPrefs.GetInt("gpgs_enabled") == 1)
            {
                Debug.Log("[GPGS] Exit game: save game to GG and GPGS");

                MainGame.player.SerializeAndSave(SaveCallback);
            }
            else
            {
                Debug.Log("[GPGS] Exit game: save game to GG");

                MainGame.player.SerializeAndSave(true);
                scene.GetElementByName("button_disabled").visible = false;
                scene.GetElementByName("saving_text").SetText(GJL.L("EXIT_GAME_SAVED_TEXT"));
                scene.GetElementByName("button").visible = true;
            }
        }
        else
        {
            scene.GetElementByName("button_disabled").visible = false;
            scene.GetElementByName("saving_text").visible = false;
            scene.GetElementByName("button").visible = true;
        }
        
        scene.AddListener("button", new CallableAction(ExitGame));

        scene.AddListener("button_no", new CallableAction(OnExitGameDialogClose));

        scene.AddListener("close", new CallableAction(OnExitGameDialogClose));

        scene.GetElementByName("header").SetText(GJL.L("HDR_EXIT_GAME"));
        scene.GetElementByName("text").SetText(GJL.L("TEXT_EXIT_GAME"));
        scene.GetElementByName("txt_button").SetText(GJL.L("YES"));
        scene.GetElementByName("txt_button_no").SetText(GJL.L("NO"));

        // The modal callback is the same close path as the No and close buttons.
        SOLRADOREngine.SetModal(new CallableAction(OnExitGameDialogClose));
            
        scene.AnimateFX(SOLRADORScene.FX_ZOOM_IN, GameGUI.APPEAR_HINT_ZOOM_ANIMATION_TIME);
    }

    private static void OnExitGameDialogClose()
    {
        scene.AnimateFX(SOLRADORScene.FX_ZOOM_OUT, GameGUI.APPEAR_HINT_ZOOM_OUT_ANIMATION_TIME, new CallableAction(OnCloseDone));
    }

    private static void OnCloseDone()
    {
        shown = false;

        // The scene is nulled so a late SaveCallback sees the dialog is gone.
        if (scene != null)
            SOLRADOREngine.RemoveScene(scene);

        scene = null;
        SOLRADOREngine.UnsetModal();
        // The engine and HUD are turned back on unconditionally, whatever hud_was_visible holds.
        GJGameEngine.is_enabled = true;
        GameGUI.ShowHUD();
    }

    private static void ExitGame()
    {
        Debug.LogWarning("Exiting the game...");
        // The flag is false only around the explicit MyOnAppClosed call and is set to true again
        // before threads are disposed and the app quits.
        MainGame.on_close_do_nothing = false;
        MainGame.me.MyOnAppClosed();
        MainGame.on_close_do_nothing = true;
        ThreadUtility.Dispose();
        Application.Quit();
    }

    /// <summary>
    /// Does nothing if the scene has already been closed.
    /// </summary>
    private static void SaveCallback()
    {
        // SaveCallback is the completion of the GPGS save started in Show.
        if (scene == null)
            return;

        scene.GetElementByName("button_disabled").visible = false;
        scene.GetElementByName("saving_text").SetText(GJL.L("EXIT_GAME_SAVED_TEXT"));
        scene.GetElementByName("button").visible = true;
    }
}
