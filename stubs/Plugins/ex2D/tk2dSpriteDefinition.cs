// Stand-in for 2D Toolkit's tk2dSpriteDefinition: one sprite of a tk2d sprite collection (its
// name, size and materials).
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
	public string name;
	/// <summary>Size of the sprite, in pixels.</summary>
	public float width;
	public float height;
	public Material material;
	public Material materialInst;
}
