// Stand-in for the ex2D sprite plugin's exSpriteFont: a plane showing a line (or lines) of text
// in a bitmap font. It keeps the text, the font, colours, outline, shadow and spacing settings,
// and works out the size of its text from the font's advances.
using System.Collections.Generic;
using UnityEngine;

public class exSpriteFont : exSpriteBase
{
	public enum TextAlign
	{
		Left = 0,
		Center = 1,
		Right = 2,
	}

	/// <summary>Colours given to one character (by its index in text) by SetCustomCharColor.</summary>
	[System.Serializable]
	public struct CustomCharColor
	{
		public int index;
		public Color topColor;
		public Color botColor;
		public Color outlineColor;
		public Color shadowColor;
	}

	/// <summary>Advance used for each character when no font is set.</summary>
	public const float DEFAULT_ADVANCE = 10f;
	/// <summary>Line height used when no font is set.</summary>
	public const float DEFAULT_LINE_HEIGHT = 20f;

	public exBitmapFont fontInfo;
	public TextAlign textAlign = TextAlign.Left;

	public Color topColor = new Color(1, 1, 1, 1);
	public Color botColor = new Color(1, 1, 1, 1);

	public bool useOutline;
	public float outlineWidth = 1;
	public Color outlineColor = new Color(0, 0, 0, 1);

	public bool useShadow;
	public Vector2 shadowBias = new Vector2(1, -1);
	public Color shadowColor = new Color(0, 0, 0, 1);

	public bool useKerning;
	public float tracking;
	public bool useMultiline = true;
	public float lineSpacing;

	[SerializeField] protected string text_ = string.Empty;

	/// <summary>Custom colours of single characters; cleared when the text changes.</summary>
	public List<CustomCharColor> customCharColors = new List<CustomCharColor>();

	public string text
	{
		get { return text_; }
		set
		{
			string v = value ?? string.Empty;
			if (v != text_) customCharColors.Clear();
			text_ = v;
		}
	}

	/// <summary>Gives the character at index its own colours.</summary>
	public void SetCustomCharColor(int index, Color top, Color bot, Color outline, Color shadow)
	{
		CustomCharColor c;
		c.index = index;
		c.topColor = top;
		c.botColor = bot;
		c.outlineColor = outline;
		c.shadowColor = shadow;
		customCharColors.RemoveAll(x => x.index == index);
		customCharColors.Add(c);
	}

	/// <summary>The text split into the lines it is shown on.</summary>
	public string[] lines
	{
		get
		{
			string t = text_ ?? string.Empty;
			if (!useMultiline) return new string[] { t.Replace("\n", " ") };
			return t.Split('\n');
		}
	}

	float LineHeight
	{
		get { return fontInfo != null ? fontInfo.lineHeight : DEFAULT_LINE_HEIGHT; }
	}

	float LineWidth(string line)
	{
		float w = 0;
		foreach (char c in line)
		{
			if (c == '\r') continue;
			w += fontInfo != null ? fontInfo.GetAdvance(c) : DEFAULT_ADVANCE;
		}
		if (line.Length > 1) w += tracking * (line.Length - 1);
		return w;
	}

	/// <summary>Width of the widest line of the text (unscaled).</summary>
	public override float width
	{
		get
		{
			float w = 0;
			foreach (string l in lines) w = Mathf.Max(w, LineWidth(l));
			return w;
		}
		set { }
	}

	/// <summary>Height of all lines of the text with the spacing between them (unscaled).</summary>
	public override float height
	{
		get
		{
			int n = lines.Length;
			return n * LineHeight + (n - 1) * lineSpacing;
		}
		set { }
	}
}
