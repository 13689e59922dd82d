/*
 * Ordered list of frames played in sequence, with an offset. random_start lets playback begin on a
 * random frame, and ResetTextures clears each frame's cached texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GJIsoObjectLayer : object
{
	public List<GJIsoObjectFrame> frames;
	public int x;
	public int y;
	public bool random_start;

	public GJIsoObjectLayer()
	{
		frames = new List<GJIsoObjectFrame>();
	}

	public virtual void ResetTextures()
	{
		foreach (GJIsoObjectFrame f in frames) f.ResetTexture();
	}
}
