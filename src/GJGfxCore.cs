/*
 * Loads tk2d sprite collections from Resources and keeps a registry of them by name. The registry
 * is two lists that share an index, so a collection and its name are always added and removed
 * together. Sprite lookups search this registry first and then the dynamic atlas library.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GJGfxCore
{
	
	public GJGfxCore()
	{
	}
	
	
	static List<tk2dSpriteCollectionData> atlases = new List<tk2dSpriteCollectionData>();
	static List<string> atlas_names = new List<string>();
	
	public static tk2dSpriteCollectionData LoadTK2DAtlas(string name, bool ignore_error = false)
	{
		// For the name "ui" this loads "TK2D_Atlases/ui Data/ui".
		var collection = (tk2dSpriteCollectionData) Resources.Load("TK2D_Atlases/"+name+" Data/"+name, typeof(tk2dSpriteCollectionData));
		
		if(collection == null)
		{
			if(ignore_error)
				return null;
			Debug.LogError("Error loading tk2d sprite collection: "+name);
			return null;
		}
		
		ProcessLoadedBundle(collection, name);
		
		return collection;
	}
	
	public static void ProcessLoadedBundle(tk2dSpriteCollectionData d, string name)
	{
		Debug.Log("ProcessLoadedBundle " + name);
		DynAtlasLibrary.SubstituteMaterial(d, name);
		
		// Nothing stops a name from being registered twice.
		atlases.Add(d);
		atlas_names.Add(name);
		
	}
	
	public static void ProcessLoadedBundle(tk2dSpriteCollectionData d, string name, Material etc_m, Material etc_m2)
	{
		Debug.Log("ProcessLoadedBundle " + name + ", m1 = " + etc_m + ", m2 = " + etc_m2);
		DynAtlasLibrary.SubstituteMaterial(d, etc_m, etc_m2);
		
		atlases.Add(d);
		atlas_names.Add(name);
		
	}
	
	
	
	public static void UnloadTK2DAtlas(string name)
	{
		// Only the first entry with this name is unloaded.
		int n = atlas_names.IndexOf(name);
		if(n == -1)
		{
			Debug.LogError("Can't unload atlas '" + name + "' - no loaded atlas found");
			return;
		}
		var d = atlases[n];
		d.UnloadTextures();
		atlases.RemoveAt(n);
		atlas_names.RemoveAt(n);
	}
	
	
	public static tk2dSpriteCollectionData FindAtlasForSprite(string name)
	{
		// Searches in load order and returns the first collection that has a sprite with this
		// name.
		foreach(tk2dSpriteCollectionData d in atlases)
		{
			if(d.GetSpriteIdByName(name, -1) != -1)
				return d;
		}
		
		tk2dSpriteCollectionData collection = DynAtlasLibrary.GetAtlasForSprite(name);
		
		if(collection != null)
			return collection;
		
		return null;
	}
	
}
