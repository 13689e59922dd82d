/*
 * Queues window-opening callbacks so that a new window opens only when none is counted as open.
 * OpenWindow calls the function at once if nothing is open, no cinematic view or cloud storage
 * dialog is active and the background picture is hidden; otherwise it pushes it on a static stack.
 * OnClosed pops the latest entry and runs it after a short GJTimer delay, so queued windows open
 * last-in first-out, and it clears opened once the stack is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang;
using System;


[Serializable]
public class WindowStacker
{
    [NonSerialized]
    public static bool opened;
    [NonSerialized]
    public static ICallable modal_on_close;
    [NonSerialized]
    public static bool paused;
    [NonSerialized]
    static Stack<ICallable> stack = new Stack<ICallable>();

    public static void OpenWindow(ICallable open_function)
    {
        Debug.Log("<color=\"#88ff88\">WindowStacker.OpenWindow</color>, stack.Count = " + stack.Count + ", opened = " + opened + ", f = " + open_function);

        if (MainGame.player.GetCurrentMap() != null && MainGame.player.GetCurrentMap().road_builder != null)
            GameGUI.OnCancelRoad();

        Debug.Log("GameGUI.cinematic_view_value = " + GameGUI.cinematic_view_value + ", BackgroundPictureCS.visible = " + BackgroundPictureCS.visible + ", CloudStorageDialog.visible = " + CloudStorageDialog.visible);
        // A nonzero cinematic view counts as an open window, so this and later functions are
        // queued.
        if (!opened && GameGUI.cinematic_view_value != 0)
        {
            opened = true;
            GameGUI.need_call_windowstacker_close_on_cinematic_fade_off = true;
        }
        if (CloudStorageDialog.visible)
            opened = true;

        if (!opened && !BackgroundPictureCS.visible)
        {
            Debug.Log("modal_on_close = " + modal_on_close);
            // A pending modal_on_close runs once, before the new window opens, and is then
            // cleared.
            if (modal_on_close != null)
            {
                modal_on_close.Call(new object[0]);
                modal_on_close = null;
            }

            opened = true;
            Debug.Log("Open Window");
            open_function.Call(new object[0]);
        }
        else stack.Push(open_function);
    }

    public static void OnClosedBackground()
    {
        // A background close advances the queue only when no window is counted as open.
        if (!opened) OnClosed();
    }

    public static void OnClosed()
    {
        if (paused) return;
        Debug.Log("<color=\"#88ff88\">WindowStacker.OnClosed</color>, stack.Count = " + stack.Count);
        if (stack.Count == 0) opened = false;
        else
        {
            // The queued window counts as open, also when the background's close pops it, so opened
            // is true and the next OnClosed pops the following entry.
            opened = true;
            ICallable f = stack.Pop();
            Debug.Log("Processing windows stacker function: " + f);
            GJTimer.AddTimer(0.01f, f);
        }
    }
}
