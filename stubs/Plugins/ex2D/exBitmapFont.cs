// Stand-in for the ex2D sprite plugin's exBitmapFont: a bitmap font asset. Loaded from Resources
// like any ScriptableObject; it keeps the line height and the advance of the characters it has,
// which exSpriteFont uses to size its text.
using System;
using System.Collections.Generic;
using UnityEngine;

public class exBitmapFont : ScriptableObject
{
	/// <summary>One character of the font.</summary>
	[Serializable]
	public class CharInfo
	{
		/// <summary>The character's code.</summary>
		public int id;
		/// <summary>How far the pen moves after the character, in pixels.</summary>
		public int xadvance;
	}

	public int lineHeight = 20;
	public List<CharInfo> charInfos = new List<CharInfo>();

	/// <summary>
	/// Advance of character c: its own when the font lists it, else half the line height.
	/// </summary>
	public float GetAdvance(char c)
	{
		if (charInfos != null)
		{
			foreach (CharInfo ci in charInfos)
			{
				if (ci != null && ci.id == c) return ci.xadvance;
			}
		}
		return lineHeight / 2f;
	}
}
