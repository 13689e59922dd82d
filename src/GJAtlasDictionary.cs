using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds GUI sprites by name across every ex2D atlas loaded into it. When two atlases hold a
/// sprite of the same name, the atlas loaded first keeps it.
/// </summary>
public class GJAtlasDictionary
{
	private Dictionary<string, GJAtlasDictItem> items = new Dictionary<string, GJAtlasDictItem>();
	private List<exAtlas> atlases = new List<exAtlas>();

	/// <summary>
	/// Loads the atlas resource (through GJCommons.LoadAtlasResource) and adds its sprites.
	/// </summary>
	public exAtlas LoadAtlas(string res_name, bool pvr_supported, bool use_etc_textures)
	{
		exAtlas a = GJCommons.LoadAtlasResource(res_name, pvr_supported, use_etc_textures);
		if (a != null)
			LoadAtlas(a);
		return a;
	}

	public void LoadAtlas(exAtlas atlas)
	{
		if (atlas == null || atlases.Contains(atlas))
			return;
		atlases.Add(atlas);
		if (atlas.elements == null)
			return;
		for (int i = 0; i < atlas.elements.Length; i++)
		{
			exAtlas.Element e = atlas.elements[i];
			if (e == null || e.name == null || items.ContainsKey(e.name))
				continue;
			items.Add(e.name, new GJAtlasDictItem(atlas, i));
		}
	}

	/// <summary>
	/// The atlas and index of the sprite, or null when no loaded atlas has it.
	/// </summary>
	public GJAtlasDictItem GetSprite(string sprite_name)
	{
		GJAtlasDictItem item;
		if (sprite_name != null && items.TryGetValue(sprite_name, out item))
			return item;
		return null;
	}

	public exAtlas GetAtlasForSprite(string sprite_name)
	{
		GJAtlasDictItem item = GetSprite(sprite_name);
		return item == null ? null : item.atlas;
	}

	/// <summary>
	/// Shows the named sprite on spr; a name no atlas has is logged and leaves spr as it was.
	/// </summary>
	public void SetSprite(exSprite spr, string sprite_name)
	{
		GJAtlasDictItem item = GetSprite(sprite_name);
		if (item == null)
		{
			Debug.LogError("GJAtlasDictionary.SetSprite: sprite '" + sprite_name + "' is not in any loaded atlas");
			return;
		}
		spr.SetSprite(item.atlas, item.index);
	}
}
