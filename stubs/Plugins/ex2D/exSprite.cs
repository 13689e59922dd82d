// Stand-in for the ex2D sprite plugin's exSprite: a plane showing one element of an exAtlas. It
// keeps the atlas, the element index, the colour and the size taken from the element.
using UnityEngine;

public class exSprite : exSpriteBase
{
	public exAtlas atlas;
	public int index = -1;
	public Color color = new Color(1, 1, 1, 1);
	/// <summary>
	/// When true the sprite covers the element's original (untrimmed) size; when false only its
	/// trimmed part.
	/// </summary>
	public bool useTextureOffset = true;

	/// <summary>Name of the shown atlas element (null when none is set).</summary>
	public string spriteName
	{
		get
		{
			exAtlas.Element e = element;
			return e != null ? e.name : null;
		}
	}

	/// <summary>The shown atlas element, or null.</summary>
	public exAtlas.Element element
	{
		get
		{
			if (atlas == null || atlas.elements == null || index < 0 || index >= atlas.elements.Length) return null;
			return atlas.elements[index];
		}
	}

	public void SetSprite(exAtlas newAtlas, int newIndex)
	{
		SetSprite(newAtlas, newIndex, false);
	}

	/// <summary>
	/// Shows element newIndex of newAtlas (drawn with the atlas's material) and takes its size; with keepSize the current
	/// width/height stay.
	/// </summary>
	public void SetSprite(exAtlas newAtlas, int newIndex, bool keepSize)
	{
		atlas = newAtlas;
		index = newIndex;
		if (newAtlas != null) GetComponent<Renderer>().sharedMaterial = newAtlas.material;
		if (keepSize) return;
		exAtlas.Element e = element;
		if (e == null) return;
		if (useTextureOffset || (e.trimRect.width == 0 && e.trimRect.height == 0))
		{
			width = e.originalWidth;
			height = e.originalHeight;
		}
		else
		{
			width = e.trimRect.width;
			height = e.trimRect.height;
		}
	}
}
