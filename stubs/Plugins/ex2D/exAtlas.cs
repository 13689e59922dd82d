// Stand-in for the ex2D sprite plugin's exAtlas: a sprite atlas asset, a list of named elements
// over one texture. Loaded from Resources like any ScriptableObject, so its data is in public
// fields.
using System;
using UnityEngine;

public class exAtlas : ScriptableObject
{
	/// <summary>One sprite of the atlas.</summary>
	[Serializable]
	public class Element
	{
		public string name;
		/// <summary>Place in the texture, in UV (0..1).</summary>
		public Rect coords;
		/// <summary>Trimmed part of the original picture, in pixels.</summary>
		public Rect trimRect;
		public int originalWidth;
		public int originalHeight;
		/// <summary>True when the element is stored turned by 90 degrees in the texture.</summary>
		public bool rotated;
	}

	public Element[] elements = new Element[0];
	public Texture2D texture;
	public Material material;

	/// <summary>Index of the element named name, -1 when the atlas has none.</summary>
	public int GetIndexByName(string name)
	{
		if (elements == null) return -1;
		for (int i = 0; i < elements.Length; i++)
		{
			if (elements[i] != null && elements[i].name == name) return i;
		}
		return -1;
	}
}
