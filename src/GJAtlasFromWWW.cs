using UnityEngine;

/// <summary>
/// A one-sprite ex2D atlas made from a downloaded picture (GJCommonJS.LoadSpriteFromWWWToAtlas),
/// with the scale to draw it at.
/// </summary>
public class GJAtlasFromWWW
{
	public exAtlas atlas;
	public Vector2 scale = Vector2.one;

	/// <summary>
	/// Lets go of the picture: the atlas, its texture and material are destroyed.
	/// </summary>
	public void Unload()
	{
		if (atlas == null)
			return;
		if (atlas.texture != null)
			Object.Destroy(atlas.texture);
		if (atlas.material != null)
			Object.Destroy(atlas.material);
		Object.Destroy(atlas);
		atlas = null;
	}
}
