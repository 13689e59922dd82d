// Stand-in for the ex2D sprite plugin's exSpriteBase: the drawable plane shared by sprites and
// sprite fonts (scale and horizontal flip). Like the plugin's component it comes with a renderer,
// whose enabled state is what shows or hides it.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class exSpriteBase : exPlane
{
	public Vector2 scale = new Vector2(1, 1);

	/// <summary>True while the sprite is mirrored left to right.</summary>
	public bool isHFlipped
	{
		get { return scale.x < 0; }
	}

	/// <summary>Mirrors the sprite left to right (a second call restores it).</summary>
	public void HFlip()
	{
		scale = new Vector2(-scale.x, scale.y);
	}

	protected override Vector2 planeScale
	{
		get { return scale; }
	}
}
