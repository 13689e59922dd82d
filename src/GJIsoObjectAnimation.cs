/*
 * Named animation made of parallel layers, with an offset and the name of an optional follow-up
 * animation; ResetTextures forwards to every layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GJIsoObjectAnimation : object
{
	public string name = string.Empty;
	public List<GJIsoObjectLayer> layers = new List<GJIsoObjectLayer>();
	public int id = 1;
	public int x;
	public int y;
	public string play_after_end = string.Empty;
	public bool do_play_after_end = true;

	public virtual void ResetTextures()
	{
		foreach (GJIsoObjectLayer l in layers) l.ResetTextures();
	}
}
