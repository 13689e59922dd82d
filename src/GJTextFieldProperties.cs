/*
 * Stores the style of an exSpriteFont as a ScriptableObject so it can be copied out of one font
 * and applied to another. FromSpriteFont copies the font's values unchanged. SetToSpriteFont
 * writes them back, multiplies line spacing by GlobalPrefs.retina_factor and reloads the bitmap
 * font by name.
 */
using UnityEngine;

[System.Serializable]
public class GJTextFieldProperties : ScriptableObject
{
	
	public Color color_top;
	public Color color_bot;
	
	public string font_name;

	public bool kerning = true;
	public bool multiline = true;

	public bool outline;
	public float outline_width;
	public Color outline_color;

	public bool  shadow;
	public Vector2 shadow_bias;
	public Color shadow_color;
	public float tracking;
	public float line_spacing;
	
	public GJTextFieldProperties()
	{

	}
	//------------------------------------------------------------------------------
	public void FromSpriteFont(exSpriteFont f)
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
		font_name = f.fontInfo.name;
		line_spacing = f.lineSpacing;
	}
	//------------------------------------------------------------------------------
	public void SetToSpriteFont(exSpriteFont f)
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
		
		f.lineSpacing = line_spacing * GlobalPrefs.retina_factor;
		
		bool ret = GlobalPrefs.retina_factor > 1f;
		
		// With retina_factor above 1, the font loads from the retina folder and every " - "
		// becomes "_retina - ": font name "Title - 32" loads SpriteAtlases/retina/Title_retina -
		// 32.
		string s = "SpriteAtlases/" + (ret ? "retina/" : string.Empty) + (ret ? font_name.Replace(" - ", "_retina - ") : font_name);
		f.fontInfo = GJCommons.LoadResource<exBitmapFont>(s);
	}
}
