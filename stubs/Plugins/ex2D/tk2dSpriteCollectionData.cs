// Stand-in for 2D Toolkit's tk2dSpriteCollectionData: a sprite collection asset (named sprite
// definitions and the materials they draw with). Loaded from Resources like any ScriptableObject,
// so its data is in public fields.
using UnityEngine;

public class tk2dSpriteCollectionData : ScriptableObject
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	public Material[] materials = new Material[0];
	public bool needMaterialInstance;

	/// <summary>Id (index) of the sprite named name, or defaultValue when there is none.</summary>
	public int GetSpriteIdByName(string name, int defaultValue)
	{
		if (spriteDefinitions != null)
		{
			for (int i = 0; i < spriteDefinitions.Length; i++)
			{
				if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name) return i;
			}
		}
		return defaultValue;
	}

	/// <summary>True when id names a sprite of the collection.</summary>
	public bool IsValidSpriteId(int id)
	{
		return spriteDefinitions != null && id >= 0 && id < spriteDefinitions.Length && spriteDefinitions[id] != null;
	}

	/// <summary>Lets go of the collection's textures: the materials are dropped.</summary>
	public void UnloadTextures()
	{
		if (materials != null)
		{
			for (int i = 0; i < materials.Length; i++) materials[i] = null;
		}
		if (spriteDefinitions != null)
		{
			foreach (tk2dSpriteDefinition d in spriteDefinitions)
			{
				if (d == null) continue;
				d.material = null;
				d.materialInst = null;
			}
		}
	}
}
