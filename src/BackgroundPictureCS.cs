/*
 * Shows, swaps and hides mascot pictures that slide in from the left or right edge over a
 * background picture, with all shared state kept in static fields. ShowMaskot and DoShowMaskot are
 * the entry points: a mascot already on screen slides out through DissappearMaskot, and the
 * completion callback then shows the next one. The doing_animation flag marks a slide in progress.
 * In two-mascot mode, maskot_1 and maskot_2 each hold one picture per side, chosen by comparing
 * their flipped flags with maskot_flipped, and SetMaskotAlpha dims the mascot that is not
 * speaking. DoHide and DoDestroy tear everything down, and DoDestroy also clears me and visible.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundPictureCS
{
    /// <summary>
    /// DissappearMaskot does nothing while this is null, and DoDestroy sets it back to null.
    /// </summary>
    public static BackgroundPictureCS me = null;
    public static bool map_enabled_before = false;
     
    /// <summary>
    /// The mascot currently shown or sliding; in two-mascot mode it refers to the same picture as
    /// whichever of maskot_1 or maskot_2 sits on its side.
    /// </summary>
    public static DynamicPicture maskot = null;
    public static DynamicPicture maskot_1 = null;
    public static DynamicPicture maskot_2 = null;
    private static bool _visible = false;
    public static bool visible
    {
        set
        {
            _visible = value;
            Debug.Log("Set background picture vis = " + value);
        }
        get { return _visible; }
    }

    public static int TEXTURE_W = 1024;
    public static int TEXTURE_H = 1024;
    public static int MASKOT_X_POS = 0;
    public static Vector2 txtr_size;

    /// <summary>
    /// DoShowMaskot appends every picture it makes here and nothing removes them, so
    /// DestroyAllMaskots also reaches pictures that no slot references any more.
    /// </summary>
    public static List<DynamicPicture> all_maskots = new List<DynamicPicture>();

    public static bool two_maskot_mode = false;

    public static bool doing_animation = false;

    /// <summary>
    /// maskot_flipped is the side of the current mascot: true slides in and out on the right and
    /// mirrors the picture. A slot takes a mascot only when its own flag equals maskot_flipped, so
    /// by default maskot_1 holds the left picture and maskot_2 the right one.
    /// </summary>
    public static bool maskot_flipped = false;
    public static bool maskot_1_flipped = false;
    public static bool maskot_2_flipped = true;
    
    public DynamicPicture pic = null;
    protected internal float last_time = 0;

    public void SetAllMaskotsScale(float s)
    {
        foreach (DynamicPicture dp in all_maskots)
        {
            dp.SetScale(s);
        }
    }

    /// <summary>
    /// Tween step for a 0.4 s timer: passes the timer percent, with start X -screen_width/1.7 and
    /// end X -MASKOT_X_POS, to GJTween and moves the current mascot to the result. The right-hand
    /// and disappear variants use the same two positions with the sign or the order swapped.
    /// </summary>
    public static void OnMaskotAppearFromLeft(float percent)
    {
        if (maskot == null) return;

        float val = GJTween.GetEasedParameter(2, 2, -GlobalPrefs.screen_width / 1.7f, -MASKOT_X_POS, percent);
        maskot.SetX(val);
    }
    public static void OnMaskotAppearFromRight(float percent)
    {
        if (maskot == null) return;

        float val = GJTween.GetEasedParameter(2, 2, GlobalPrefs.screen_width / 1.7f, MASKOT_X_POS, percent);
        maskot.SetX(val);
    }
    public static void OnMaskotDisappearToLeft(float percent)
    {
        if (maskot == null) return;

        Debug.Log("to left: " + percent + ", time: " + GJCommon.ticks_in_seconds);
        float val = GJTween.GetEasedParameter(2, 2, -MASKOT_X_POS, -GlobalPrefs.screen_width / 1.7f, percent);
        maskot.SetX(val);
    }
    public static void OnMaskotDisappearToRight(float percent)
    {
        if (maskot == null) return;

        float val = GJTween.GetEasedParameter(2, 2, MASKOT_X_POS, GlobalPrefs.screen_width / 1.7f, percent);
        maskot.SetX(val);
    }
    /// <summary>
    /// The exit side is read from maskot_flipped at call time, so callers that change the side must
    /// do so after this call. With me null nothing runs, and on_done is never called.
    /// </summary>
    public static void DissappearMaskot(GJCommon.Function on_done)
    {
        if (me == null)
        {
            return;
        }

        Debug.Log("DissappearMaskot, true");
        doing_animation = true;

        if (maskot_flipped)
        {
            GJGameEngine.GetMe().AddTimer(0.3f, OnMaskotDisappearToRight, on_done);
        }
        else
        {
            GJGameEngine.GetMe().AddTimer(0.3f, OnMaskotDisappearToLeft, on_done);
        }
    }
    /// <summary>
    /// The parameter hides the static maskot field. A dimmed picture gets alpha 0.55 through its
    /// blend controller; a picture whose texture failed to load has no controller and is left as it
    /// is.
    /// </summary>
    public static void SetMaskotAlpha(DynamicPicture maskot, bool is_dimmed)
    {
        if (maskot == null) return;

        Debug.Log("SetMaskotAlpha " + maskot.pic_name + ", dimmed = " + is_dimmed);

        if (maskot == null || maskot.controller == null) return;
        maskot.controller.SetAlpha(is_dimmed ? 0.55f : 1.0f);
    }
    /// <summary>
    /// Clears the mascot state at once, then fades the background picture for 0.3 s before calling
    /// the overridable Destroy; with no picture, Destroy runs straight away.
    /// </summary>
    public void OnMaskotDisappearedFinal()
    {
        Debug.Log("OnMaskotDisappearedFinal");
        OnMaskotDisappeared();

        if (pic == null)
        {
            Destroy();
        }
        else
        {
            // hack: 0.3 seconds to make sure pic disappears
            GJGameEngine.GetMe().AddTimer(0.3f, pic.OnFadeOut, Destroy);            
        }
    }

    public virtual void Destroy()
    {
    }

    /// <summary>
    /// Only drops references and ends the animation flag; the picture itself stays alive in
    /// all_maskots.
    /// </summary>
    private void OnMaskotDisappeared()
    {
        if (two_maskot_mode)
        {
            if (maskot == maskot_1) maskot_1 = null;
            if (maskot == maskot_2) maskot_2 = null;
        }

        maskot = null;
        Debug.Log("OnMaskotDisappeared, false");
        doing_animation = false;
    }

    protected void DestroyAllMaskots()
    {
        foreach (DynamicPicture dp in all_maskots)
        {
            if (dp == null)
            {
                continue;
            }

            dp.Destroy();
        }
    }
    /// <summary>
    /// Destroys the picture and clears every static field that points to it, so later alpha or
    /// slide calls skip it.
    /// </summary>
    protected static void TryRemoveMaskot(DynamicPicture _maskot)
    {
        if (_maskot != null)
        {
            _maskot.Destroy();

            if (two_maskot_mode)
            {
                if (_maskot == maskot_1) maskot_1 = null;
                if (_maskot == maskot_2) maskot_2 = null;
            }
            if (maskot == _maskot) maskot = null;
            
            Debug.Log("HideMaskot, false");
            doing_animation = false;
        }
    }
    public static void HideMaskot()
    {
        if (two_maskot_mode)
        {
            TryRemoveMaskot(maskot_1);
            TryRemoveMaskot(maskot_2);
            maskot_2 = null;
            maskot_1 = null;
        }

        TryRemoveMaskot(maskot);
        maskot = null;
    }
    private static void OnMaskotAppeared()
    {
        Debug.Log("OnMaskotAppeared, false");
        doing_animation = false;
    }
    /// <summary>
    /// Removes the slot mascots and the current one, then destroys every listed picture and the
    /// background picture, and finally clears me so that DissappearMaskot stops acting.
    /// </summary>
    public virtual void DoDestroy()
    {
        if (two_maskot_mode)
        {
            // Destroy maskots
            TryRemoveMaskot(maskot_1);
            TryRemoveMaskot(maskot_2);
        }

        TryRemoveMaskot(maskot);

        DestroyAllMaskots();

        if (pic != null)
        {
            Debug.Log("back pic destroy");
            pic.Destroy();
            pic = null;
        }

        me = null;
        visible = false;
    }
    public virtual void ResetTime()
    {
    }

    /// <summary>
    /// The slide-out and the 0.3 s fade run at the same time, and doing_animation is reset at once
    /// instead of when the slide ends.
    /// </summary>
    public void DoHide()
    {
        DissappearMaskot(OnMaskotDisappeared);

        doing_animation = false; // just in case

        if (pic == null)
        {
            Destroy();
        }
        else
        {
            // hack: 0.3 seconds to make sure pic disappears
            GJGameEngine.GetMe().AddTimer(0.3f, pic.OnFadeOut, Destroy);
        }
    }

    /// <summary>
    /// An empty name only resets the instance timer. In two-mascot mode, a slot on the current side
    /// that already shows this picture is undimmed and the call ends there; a slot on that side
    /// showing another picture is destroyed, and any remaining mascot is dimmed. In single mode all
    /// mascots are destroyed first.
    /// </summary>
    public static void DoShowMaskot(string pic_name)
    {
        if (me != null) me.ResetTime();

        if (pic_name == string.Empty) return;
        Debug.Log("DoShowMaskot, true");

        if(two_maskot_mode)
        {
            if (maskot_1_flipped == maskot_flipped && maskot_1 != null)
            {
                if (maskot_1.pic_name == ("Backgrounds/maskot/mascot_" + pic_name))
                {
                    // currenly showing
                    SetMaskotAlpha(maskot_1, false);
                    SetMaskotAlpha(maskot_2, true); // dim
                    return;
                }
                else
                {
                    TryRemoveMaskot(maskot_1);
                    maskot_1 = null;
                }
            }
            if (maskot_2_flipped == maskot_flipped && maskot_2 != null)
            {
                if (maskot_2.pic_name == ("Backgrounds/maskot/mascot_" + pic_name))
                {
                    SetMaskotAlpha(maskot_2, false);
                    SetMaskotAlpha(maskot_1, true); // dim
                    return;
                }
                else
                {
                    TryRemoveMaskot(maskot_2);
                    maskot_2 = null;
                }
            }

            maskot = null; // waiting for animation end
            SetMaskotAlpha(maskot_1, true); // dim
            SetMaskotAlpha(maskot_2, true); // dim
        }
        else
        {
            HideMaskot();
        }

        doing_animation = true;

        maskot = new DynamicPicture("Backgrounds/maskot/mascot_" + pic_name, string.Empty, true, txtr_size);
        all_maskots.Add(maskot);
        // Scale is set before Mirror because SetScaleXY replaces the whole scale and would drop
        // the negative X that mirroring gives.
        maskot.SetScaleXY(GlobalPrefs.maskot_dialog_scale_x, GlobalPrefs.maskot_dialog_scale_y);

        if (maskot_flipped)
        {
            maskot.Mirror();
        }

        maskot.SetX(99999);
        maskot.SetZ(-11);
        SetMaskotAlpha(maskot, false);

        GJCommon.UpdateTicks();

        // If both slots have the same flipped flag, the new picture fills both of them.
        if (two_maskot_mode)
        {
            if (maskot_1_flipped == maskot_flipped)
            {
                maskot_1 = maskot;
            }
            if (maskot_2_flipped == maskot_flipped)
            {
                maskot_2 = maskot;
            }
        }

        if (maskot_flipped)
        {
            // The slide-in timer ends in OnMaskotAppeared, which clears doing_animation.
            GJGameEngine.GetMe().AddTimer(0.4f, OnMaskotAppearFromRight, OnMaskotAppeared);
        }
        else
        {
            GJGameEngine.GetMe().AddTimer(0.4f, OnMaskotAppearFromLeft, OnMaskotAppeared);
        }

        maskot.SetY(GlobalPrefs.maskot_dialog_dy);
    }
        
    /// <summary>
    /// Callback after a slide-out: forgets the old mascot without destroying it, then shows the
    /// requested one.
    /// </summary>
    protected static void OnMaskotDisappearedAndShowNew(string pic_name)
    {
        maskot = null;
        doing_animation = false;
        Debug.Log("OnMaskotDisappearedAndShowNew, false");
        DoShowMaskot(pic_name);
    }
    /// <summary>
    /// In two-mascot mode, maskot becomes the slot on the requested side, so an empty side leaves
    /// it null and the new mascot appears without any slide-out. A picture already shown in either
    /// slot, on any side, is only undimmed. Example: maskot_1 shows mascot_a on the left and
    /// ShowMaskot("a", true) is called; maskot stays null because maskot_2 is empty, yet the name
    /// match returns early with maskot_1 at full alpha.
    /// </summary>
    public static void ShowMaskot(string pic_name, bool is_flipped)
    {
        if (me != null) me.ResetTime();

        if (two_maskot_mode)
        {
            Debug.Log("ShowMaskot, maskot_1 = " + maskot_1 + ", maskot_1_flipped = " + maskot_1_flipped + ", maskot_2 = " + maskot_2 + ", maskot_2_flipped = " + maskot_2_flipped);

            maskot = null;
            if (maskot_1_flipped == is_flipped && maskot_1 != null)
            {
                maskot = maskot_1;
                maskot_flipped = maskot_1_flipped;
            }
            if (maskot_2_flipped == is_flipped && maskot_2 != null)
            {
                maskot = maskot_2;
                maskot_flipped = maskot_2_flipped;
            }

            if (maskot_1 != null) Debug.Log("maskot_1: " + maskot_1.pic_name);
            if (maskot_2 != null) Debug.Log("maskot_2: " + maskot_2.pic_name);

            if (maskot_1 != null && maskot_1.pic_name == ("Backgrounds/maskot/mascot_" + pic_name))
            {
                SetMaskotAlpha(maskot_1, false);
                SetMaskotAlpha(maskot_2, true);
                return;
            }
            if (maskot_2 != null && maskot_2.pic_name == ("Backgrounds/maskot/mascot_" + pic_name))
            {
                SetMaskotAlpha(maskot_2, false);
                SetMaskotAlpha(maskot_1, true);
                return;
            }
        }
        
        if (maskot != null)
        {
            // maskot_flipped is set after DissappearMaskot, so the old picture leaves on its own
            // side while the new one, shown in the callback, enters on the requested side.
            DissappearMaskot(delegate() { OnMaskotDisappearedAndShowNew(pic_name); });

            maskot_flipped = is_flipped;
        }
        else
        {
            maskot_flipped = is_flipped;
            DoShowMaskot(pic_name);
        }
    }
}
