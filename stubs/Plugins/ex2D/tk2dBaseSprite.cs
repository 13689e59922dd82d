// Stand-in for 2D Toolkit's tk2dBaseSprite: a component showing one sprite of a
// tk2dSpriteCollectionData. It keeps the collection, the sprite id, colour and scale;
// like the toolkit's sprite it comes with a renderer, whose enabled state shows or hides it.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData Collection;
	public int spriteId;
	public Color color = new Color(1, 1, 1, 1);
	public Vector3 scale = new Vector3(1, 1, 1);

	/// <summary>The shown sprite's definition, or null.</summary>
	public tk2dSpriteDefinition CurrentSprite
	{
		get { return Collection != null && Collection.IsValidSpriteId(spriteId) ? Collection.spriteDefinitions[spriteId] : null; }
	}

	/// <summary>Name of the shown sprite, or null.</summary>
	public string spriteName
	{
		get
		{
			tk2dSpriteDefinition d = CurrentSprite;
			return d != null ? d.name : null;
		}
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		Collection = newCollection;
		spriteId = newSpriteId;
	}

	/// <summary>
	/// The sprite's rectangle in world units (y up), centred on the transform's position, sized
	/// by the sprite definition and scale.
	/// </summary>
	public Rect GetWorldRect()
	{
		tk2dSpriteDefinition d = CurrentSprite;
		float w = d != null ? Mathf.Abs(d.width * scale.x) : 0;
		float h = d != null ? Mathf.Abs(d.height * scale.y) : 0;
		Vector3 p = transform.position;
		return new Rect(p.x - w / 2, p.y - h / 2, w, h);
	}
}
