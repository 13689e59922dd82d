using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The iso engine's registries: the loaded object packs and the objects they describe by id, the
/// sprite atlases loaded for them, and the main asset bundle.
/// </summary>
public class GJIsoEngineBase : ScriptableObject
{
	public delegate GJIsoPack SpritePackIniter(string pack_name);

	/// <summary>
	/// Loads a pack by name and adds it to sprite_packs (set by the game).
	/// </summary>
	public static SpritePackIniter sprite_pack_initer;

	public static List<GJIsoPack> sprite_packs = new List<GJIsoPack>();
	public static Dictionary<int, GJIsoObject> gj_iso_objs = new Dictionary<int, GJIsoObject>();

	public static Dictionary<string, exAtlas> atlas_dict = new Dictionary<string, exAtlas>();
	public static List<exAtlas> loaded_spr_atlases = new List<exAtlas>();
	public static List<string> loaded_spr_atlases_names = new List<string>();

	public static AssetBundle main_bundle;

	/// <summary>
	/// Loads each named pack that is not loaded yet and registers its objects by id.
	/// </summary>
	public static void InitSpritePacks(List<string> pack_names)
	{
		foreach (string name in pack_names)
		{
			GJIsoPack p;
			if (!packs_by_name.TryGetValue(name, out p) && sprite_pack_initer != null)
			{
				p = sprite_pack_initer(name);
				if (p != null)
					packs_by_name[name] = p;
			}
			if (p == null)
				continue;
			foreach (GJIsoObject o in p.objects)
			{
				if (o != null)
					gj_iso_objs[o.id] = o;
			}
		}
	}

	private static Dictionary<string, GJIsoPack> packs_by_name = new Dictionary<string, GJIsoPack>();

	/// <summary>
	/// The object with this id in the loaded packs, or null.
	/// </summary>
	public static GJIsoObject GetGJIsoObject(int id)
	{
		GJIsoObject o;
		return gj_iso_objs.TryGetValue(id, out o) ? o : null;
	}
}
