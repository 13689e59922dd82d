using UnityEngine;

/// <summary>
/// A created ex2D sprite: its GameObject and its exSprite component.
/// </summary>
public struct GJSpriteStruct
{
	public GameObject go;
	public exSprite spr;
}
