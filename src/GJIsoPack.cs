/*
 * Asset grouping isometric object definitions under a pack name and a comma-separated list of
 * sprite atlas names. Init loads each listed atlas through GJGfxCore, first letting a registered
 * listener resolve the name "DYNAMIC". The exAtlas overload instead registers an atlas and its
 * element names in GJIsoEngine's shared lists and dictionary. UnloadSpriteAtlas later removes the
 * atlas from those lists by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GJIsoPack : ScriptableObject
{
	public string pack_name = string.Empty;
	public List<GJIsoObject> objects = new List<GJIsoObject>();
	public string atlas_res_name = string.Empty;
	[System.NonSerialized]
	public static string RESOURCES_PATH = "GJ_Iso_Packs";
	[System.NonSerialized]
	public static string ASSETS_PATH = "Assets/Resources/"+RESOURCES_PATH;

	public virtual void Init ()
	{
		// Empty entries, as in "a,,b", are skipped by InitSpriteAtlas; spaces after commas are
		// kept as part of the name.
		string[] atlases = atlas_res_name.Split(new char[]{','});
		foreach ( string a in atlases ) InitSpriteAtlas(a,this);
	}
	
	[System.NonSerialized]
	private static Boo.Lang.ICallable dynamic_atlas_listener;
	public static void SetDynamicAtlasListener ( Boo.Lang.ICallable listener ) { dynamic_atlas_listener = listener; }
	
	public virtual void UnloadSpriteAtlas(string atlas_name)
	{
		int i = 0;
		// i tracks the matching position in loaded_spr_atlases. The loop breaks straight after
		// removing, because changing a list while enumerating it throws on the next step.
		foreach (string s in GJIsoEngine.loaded_spr_atlases_names)
			{
			if ( s == atlas_name )
				{
				Resources.UnloadAsset(GJIsoEngine.loaded_spr_atlases[i]);
				GJIsoEngine.loaded_spr_atlases_names.Remove(s);
				GJIsoEngine.loaded_spr_atlases.RemoveAt(i);
				break;
				}
			i++;
			}
	}
	
	public static void InitSpriteAtlas( string atlas_name, GJIsoPack pack )
	{
        if (atlas_name == string.Empty) return;
        // The listener receives the name and the pack and returns the real atlas name; with no
        // listener registered, "DYNAMIC" is loaded literally.
        if (atlas_name == "DYNAMIC" && dynamic_atlas_listener != null) atlas_name = (string)(dynamic_atlas_listener.Call(new System.Object[]{atlas_name,pack}));
        // Atlas resources carry a "t" prefix, so "forest" loads "tforest".
        GJGfxCore.LoadTK2DAtlas("t"+atlas_name);
	}

	public static void InitSpriteAtlas( string atlas_name, exAtlas o )
	{
		if (o == null) return;
		if (GJIsoEngine.atlas_dict == null ) Debug.LogError("GJIsoEngine.atlas_dict is null!");
		else
		{
		GJIsoEngine.loaded_spr_atlases.Add(o);
		GJIsoEngine.loaded_spr_atlases_names.Add(atlas_name);
		// A duplicate sprite name keeps its first atlas and is only logged; the atlas itself has
		// already been added to both lists.
		foreach (exAtlas.Element s in o.elements)
			if ( s == null ) Debug.LogError("sprite element is null!");
			else if ( GJIsoEngine.atlas_dict.ContainsKey( s.name ) ) Debug.LogError( s.name + " sprite is duplicate!" );
			else
			{ try {
				GJIsoEngine.atlas_dict.Add( s.name, o ); } catch (System.Exception) {Debug.LogError( "Error adding item \"" + s.name + "\" to atlas dictionary!\n" );}
			}
		}
	}

	public static GJIsoPack Create ( string name )
	{
		// Init runs here with the default empty atlas string, which splits to a single empty
		// entry, so nothing is loaded.
		GJIsoPack pack = ScriptableObject.CreateInstance(typeof(GJIsoPack)) as GJIsoPack;
		pack.Init();
		pack.pack_name = name;
		return pack;
	}

	/// <summary>
	/// For example, pack "city" maps to Assets/Resources/GJ_Iso_Packs/city.asset.
	/// </summary>
	public virtual string filename { get { return ASSETS_PATH+"/"+pack_name+".asset"; } }

	public virtual int GetObjectMaxId ()
	{
		// An empty pack returns -1.
		int max_id = -1;
		foreach ( GJIsoObject o in objects ) if ( o.id > max_id )
		{max_id = o.id;}
		return max_id;
	}
		
}
