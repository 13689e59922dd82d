/*
 * Serializable description of a placeable isometric object: its id, footprint, map flags and a
 * list of visuals, one per rotation. The atlas references are runtime-only and are not serialized.
 * ResetTextures cascades through rotations, animations, layers and frames, dropping every cached
 * texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GJIsoObject : object
{
	public int id;
	public string name = string.Empty;
	public int size_x = 1;
	public int size_y = 2;
	public List<GJIsoObjectRotation> rotations = new List<GJIsoObjectRotation>();
	public int layer;
	public byte map_type = 1;
	public bool map_walk_busy = true;
	public bool mirrored_rotations = false;
	public bool totally_not_interracted = false;
	public int buttons_y = 0;
	public bool shop_icon = true;
	public float shop_icon_scale = 1;

	[System.NonSerialized]
	public exAtlas atlas;
	[System.NonSerialized]
	public tk2dSpriteCollectionData tk_atlas;

	public virtual void ResetTextures()
	{
		foreach (GJIsoObjectRotation r in rotations) r.ResetTextures();
	}

	public override string ToString ()
	{
		// Produces, for example, [GJIsoObject #7 "tree"].
		return "[GJIsoObject #" + id + " \"" + name + "\"]";
	}
}
