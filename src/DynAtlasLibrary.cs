/*
 * Maps sprite names to tk2d atlases through two parallel lists in a ScriptableObject that is
 * loaded lazily from Resources. GetAtlasForSprite takes the atlas name at the sprite name's index,
 * loads that atlas's data, points it at its material and caches it by atlas name. Entries pair by
 * index, so they are removed from both lists together.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynAtlasLibrary : ScriptableObject {
	public List<string> names = new List<string>();
	public List<SpriteDescr> descrs = new List<SpriteDescr>();
	
	[System.Serializable]
	public class SpriteDescr {
		public string atlas_name;
	}
	
	static DynAtlasLibrary _me = null;
	
	public static DynAtlasLibrary me {
		// A failed load leaves _me null, so the next access tries to load again and logs again.
		get {
			if (_me == null) {
				_me = Resources.Load<DynAtlasLibrary>("dyn_atlas_lib");
				if (_me == null) Debug.LogError("Error loading dyn atlas library!");
			} 
			return _me;
		}
	}
	
	public static void DeleteAllSpritesFromAtlas(string atlas) {
		List<int> to_del = new List<int>();
		// Walking from the end collects the indices from high to low, so each removal leaves the
		// lower indices in place; matches at 1 and 4 are removed as 4, then 1.
		for (int i=me.descrs.Count-1; i>=0; i--) {
			SpriteDescr d = me.descrs[i];
			if(d.atlas_name == atlas) to_del.Add(i);
		}
		foreach(int i in to_del) {
			me.names.RemoveAt(i);
			me.descrs.RemoveAt(i);
		}
	}
	
	static Dictionary<string, tk2dSpriteCollectionData> _loaded_atlases = new Dictionary<string, tk2dSpriteCollectionData>();

	public static bool USE_ETC = false;
	
	public static void SubstituteMaterial(tk2dSpriteCollectionData d, string name) {
		Material m = Resources.Load<Material>("TK2D_Atlases/"+name+" Data/"
			+ "atlas0 material");
		
		Material etc_m = null;
		if(USE_ETC)	etc_m = Resources.Load<Material>("TK2D_Atlases/"+name+" Data/"
			+ "ETC atlas0 material");
		
		SubstituteMaterial(d, m, etc_m);
	}
	
	public static void SubstituteMaterial(tk2dSpriteCollectionData d, Material etc_m, Material etc_m2) {
		// The second material is used only when USE_ETC is set and it is not null; every material
		// slot and sprite definition then shares that single material.
		if(USE_ETC && etc_m2 != null) etc_m = etc_m2;
		d.needMaterialInstance = false;
		for (int i=0; i<d.materials.Length; i++) {
			d.materials[i] = etc_m;
		}
		for (int i=0; i<d.spriteDefinitions.Length; i++) {
			d.spriteDefinitions[i].material = 
				d.spriteDefinitions[i].materialInst = etc_m;
		}
	}
	
	public static tk2dSpriteCollectionData GetAtlasForSprite(string sprite_name) {
		int index = me.names.IndexOf(sprite_name);
		if(index == -1) return null;
		SpriteDescr d = me.descrs[index];
		string atlas_name = d.atlas_name;
		if(_loaded_atlases.ContainsKey(atlas_name)) return _loaded_atlases[atlas_name];
		string res_name = "_DYNAMIC_/" + atlas_name;
		tk2dSpriteCollectionData data = Resources.Load<tk2dSpriteCollectionData>("TK2D_Atlases/"+ res_name
			+" Data/"+atlas_name);
		if(data == null) {
			Debug.LogError("Error loading dynamic sprite atlas: "+atlas_name);
			return null;
		}
		SubstituteMaterial(data, res_name);
		_loaded_atlases.Add(atlas_name, data);
		return data;
	}
	
}
