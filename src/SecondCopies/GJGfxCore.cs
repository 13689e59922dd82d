/*
 * Loads tk2d sprite collections from Resources and points every sprite at one shared material.
 * Each loaded collection is recorded in two parallel lists, so it can later be unloaded by name or
 * searched for a sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GJGfxCore {

/// <summary>
/// Kept index-aligned with atlas_names: loading adds to both lists, and unloading removes the same
/// index from both.
/// </summary>
[NonSerialized]
static List<tk2dSpriteCollectionData> atlases=new List<tk2dSpriteCollectionData>(); 

[NonSerialized]
static List<string> atlas_names=new List<string>();



public static tk2dSpriteCollectionData LoadTK2DAtlas(string name){
    tk2dSpriteCollectionData collection = Resources.Load<tk2dSpriteCollectionData>("TK2D_Atlases/"+name+" Data/"+name);
   
    if(collection==null){       
        Debug.LogError("Error loading tk2d sprite collection: "+name);
        return null;
    }

    Material _material= Resources.Load<Material>("TK2D_Atlases/"+name+" Data/atlas0 material");   
    
     // When ETC textures are enabled, the ETC material replaces the default only if it loads.
     if(GJCommon.USE_ETC_TEXTURES){
	         Material _ETC_mat = Resources.Load<Material>("TK2D_Atlases/"+name+" Data/ETC atlas0 material");
        if(_ETC_mat!=null) _material = _ETC_mat;        
    }
    
    collection.needMaterialInstance=false;

    for(int i=0;i<collection.materials.Length;i++)    
    collection.materials[i]=_material;

    for(int i=0;i<collection.spriteDefinitions.Length;i++)    
    collection.spriteDefinitions[i].material=collection.spriteDefinitions[i].materialInst=_material;
    
  
  // Loading one name twice adds two entries, and unloading removes only the first match.
  atlases.Add(collection);
  atlas_names.Add(name);

    return collection;
    }

    public static void UnloadTK2DAtlas(string name){
      int index = atlas_names.IndexOf(name);
      if(index==-1){
      Debug.LogError("Can't unload atlas '"+name+"' - no loaded atlas found");
      return;
      }

     tk2dSpriteCollectionData collection = atlases[index];
     collection.UnloadTextures();
     atlases.RemoveAt(index);
     atlas_names.RemoveAt(index);
    }

    public static tk2dSpriteCollectionData FindAtlasForSprite(string name){
     foreach(tk2dSpriteCollectionData atl in atlases){
     // Atlases are searched in load order, so the earliest atlas holding the sprite wins.
     int id = atl.GetSpriteIdByName(name, -1);
     if(id!=-1) return atl;
     }
     return null;
    }


}
