/*
 * Holds a city map asset: a name, the objects placed on it, pack names, expansions and a number.
 * It looks up the placed object covering a cell and finds an expansion by id. Instances come from
 * Create, and filename builds the asset path from the map name.
 */
using System;
using System.Collections.Generic;
using UnityScript.Lang;
using Boo.Lang.Runtime;
using UnityEngine;

// карта города, да это она 
[Serializable]
public class GJIsoMap : ScriptableObject
{
    public string map_name = string.Empty;
    public List<GJIsoObjectPlaced > objects = new List<GJIsoObjectPlaced  >();

    public List<string > pack_names = new List<string  >();

    public List<GJIsoMapExpansion > expansions = new List<GJIsoMapExpansion  >();

    public int ver = 0;

    [NonSerialized]
    public static string ASSETS_PATH = "Assets/Resources/GJ_Iso_Maps";
    
    public virtual void Init()
    {
    }
    
    /// <summary>
    /// Init runs before the name is set.
    /// </summary>
    public static GJIsoMap Create(string name)
    {
        GJIsoMap m = ScriptableObject.CreateInstance(typeof(GJIsoMap)) as GJIsoMap;
        m.Init();
         m.map_name= name;
        return m;
    }
    
    /// <summary>
    /// For example, map "town" gives "Assets/Resources/GJ_Iso_Maps/town.asset".
    /// </summary>
    public virtual string filename
    {
        get {
            return  RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(ASSETS_PATH, "/"), map_name), ".asset");
        }
    }
	
	/// <summary>
	/// Searches from the last placed object back, so later placements win on overlap. Objects with
	/// an unknown type are skipped. A footprint is half-open: an object at (3,4) of size 2x2 covers
	/// x 3..4 and y 4..5.
	/// </summary>
	public virtual GJIsoObjectPlaced GetObjectUnderXY(int x, int y)
	{
		int count = objects.Count;
				
		for(int i =count-1; i>=0; i--)
		{
            GJIsoObjectPlaced o = objects[i];
            GJIsoObject io = GJIsoEngineBase.GetGJIsoObject(o.obj_id);
			if (RuntimeServices.EqualityOperator(io, null)) {
				continue;
			}
			if ((o.x <= x) && (o.y<=y) && ((o.x+io.size_x) > x) && ((o.y+io.size_y) >y) ) 
			{
				return o;
			}
		}	
		return null;
	}

    /// <summary>
    /// Returns the first expansion with a matching id, or null.
    /// </summary>
    public virtual GJIsoMapExpansion GetExpansionById(int  id)
    {
        foreach (GJIsoMapExpansion iome in expansions)
        {
            if (id == iome.id) return iome;
        }

        return null;
    }
}
