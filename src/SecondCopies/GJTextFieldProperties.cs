/*
 * Holds a serializable copy of an exSpriteFont's colours, outline, shadow, kerning, tracking,
 * multiline and line-spacing settings plus its font name. FromSpriteFont reads these settings and
 * SetToSpriteFont writes them back. Writing them back scales line spacing by the retina factor and
 * reloads the font asset by name.
 */
using System;
using UnityEngine;

[Serializable]
public class GJTextFieldProperties : ScriptableObject
{
    //only properties which countable in exSpriteFont will be stored

    public Color color_top;
    public Color color_bot;
    public string font_name;


    public bool outline;
    public float outline_width;
    public Color outline_color;

    public bool shadow;
    public Vector2 shadow_bias;
    public Color shadow_color;

    public bool kerning = true;
    public float tracking;

    public float line_spacing;
    public bool multiline = true;



    public virtual void FromSpriteFont(exSpriteFont f)
    {
        shadow = f.useShadow;
        shadow_bias = f.shadowBias;
        shadow_color = f.shadowColor;

        outline = f.useOutline;
        outline_width = f.outlineWidth;
        outline_color = f.outlineColor;

        kerning = f.useKerning;
        tracking = f.tracking;
        multiline = f.useMultiline;

        color_top = f.topColor;
        color_bot = f.botColor;

        // Only the font asset's name is kept; SetToSpriteFont turns it back into a resource path.
        font_name = f.fontInfo.name;
        line_spacing = f.lineSpacing;

    }

    public virtual void SetToSpriteFont(exSpriteFont f)
    {
        f.useShadow = shadow;
        f.shadowBias = shadow_bias;
        f.shadowColor = shadow_color;

        f.useOutline = outline;
        f.outlineWidth = outline_width;
        f.outlineColor = outline_color;

        f.useKerning = kerning;
        f.tracking = tracking;
        f.useMultiline = multiline;

        f.topColor = color_top;
        f.botColor = color_bot;

        // A line spacing of 4 with a retina factor of 2 becomes 8.
        f.lineSpacing = line_spacing * MainGame.prefs.retina_factor;
        bool retina = MainGame.prefs.retina_factor > 1;
        //Load font
        string rid = "SpriteAtlases/" + (retina ? "retina/" : "")+(retina ? font_name.Replace(" - ", "_retina - ") : font_name);
        f.fontInfo = (exBitmapFont)GJCommons.LoadResource(rid);

    }

}
