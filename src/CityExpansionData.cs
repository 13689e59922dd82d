/*
 * Holds one city expansion: a rectangle on the iso map plus rules for spawning junk objects inside
 * it over time. FindCopyMapExpansion picks a map asset from expansion_id and copies that map's
 * rectangle into x, y, width and height through CopyMapExpansion. GenerateJunkList turns elapsed
 * time into spawn rounds, and each spawn attempt calls GenerateJunk, which chooses a weighted
 * entry of junk_to_spawn and a random position. A pick that would exceed the cell budget is
 * swapped for a random 1x1 junk from junk_size_one, which InitSizeOneList fills beforehand; while
 * that list is empty, generation stops at that point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class CityExpansionData
{
    public int expansion_id;
    
    public GameRes price;
    
    /// <summary>
    /// x and y are the expansion's lower corner in map cells; min_coord returns this corner and
    /// max_coord returns it offset by width and height.
    /// </summary>
    public int x;
    
    public int y;
    
    public int width;
    
    public int height;
    
    /// <summary>
    /// spawn_period is one spawn round in the units of GJCommon.GetNowTimestamp, and spawn_count is
    /// the number of spawn attempts per round.
    /// </summary>
    public int spawn_period;
    
    public int spawn_count;
    
    public bool calc_while_junk_remove;
    
    /// <summary>
    /// Each entry packs an object id in x and a spawn weight in y; GenerateJunk compares running
    /// sums of these weights against a roll of 0 to 99.
    /// </summary>
    public List<Vector2> junk_to_spawn;
    
    public List<int> junk_size_one;
    
    public CityExpansionData()
    {
        width = 20;
        height = 20;
        calc_while_junk_remove = true;
        junk_to_spawn = new List<Vector2>();
        junk_size_one = new List<int>();
    }
    
    /// <summary>
    /// Each entry of MAP_LIST covers MAP_SIZE expansion ids: ids 0 to 99 map to the first map, 100
    /// to 199 to the second, and so on.
    /// </summary>
    [NonSerialized]
    public static int MAP_SIZE = 100;
    
    [NonSerialized]
    public static string[] MAP_LIST = new string[] {
            "map1"};
    
    public virtual Vector2 min_coord
    {
        get
        {
            return new Vector2(x, y);
        }
    }
    
    public virtual Vector2 max_coord
    {
        get
        {
            return new Vector2(x + width, y + height);
        }
    }
    
    /// <summary>
    /// Returns false only when the map loads but has no expansion with this id; an id beyond
    /// MAP_LIST or a failed load logs a warning, still returns true and leaves the fields
    /// unchanged.
    /// </summary>
    public virtual bool FindCopyMapExpansion()
    {
        // Integer division picks the map: expansion_id 250 gives index 2, which needs at least
        // three entries in MAP_LIST.
        var map_name_n = (int)Mathf.Floor(expansion_id / MAP_SIZE);
        if (MAP_LIST.Length < map_name_n + 1)
        {
            UnityEngine.Debug.LogWarning(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Map Id = ", (object)expansion_id), "too big Max_id = "), (object)(MAP_SIZE * MAP_LIST.Length)));
            return true;
        }
        var map_src = (GJCommons.LoadResource(RuntimeServices.op_Addition("GJ_Iso_Maps/", MAP_LIST[map_name_n])) as GJIsoMap);
        if (map_src == null)
        {
            UnityEngine.Debug.LogWarning(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Map Name = ", MAP_LIST[map_name_n]), "Name ERROR!!!"));
            return true;
        }
        var exp = map_src.GetExpansionById(expansion_id);
        if (RuntimeServices.EqualityOperator(exp, null))
        {
            UnityEngine.Debug.LogWarning(RuntimeServices.op_Addition("No expansion in map with  Id = ", (object)expansion_id));
            return false;
        }
        
        CopyMapExpansion(exp);
        return true;
    }
    
    /// <summary>
    /// Clears the list before refilling it, so ids from an earlier call are not kept.
    /// </summary>
    public virtual void InitSizeOneList()
    {
        junk_size_one.Clear();
        foreach (Vector2 curJunk in CollectionViews.GetArray(junk_to_spawn))
        {
            var tmp_junk = GJIsoEngineBase.GetGJIsoObject((int)curJunk.x);
            if (RuntimeServices.EqualityOperator(tmp_junk.size_x, 1) && RuntimeServices.EqualityOperator(tmp_junk.size_y, 1))
            {
                junk_size_one.Add((int)curJunk.x);
            }
        }
    }
    
    public virtual COJunk GetJunkSizeOne()
    {
        if (junk_size_one.Count == 0)
        {
            return null;
        }
        // Rolls an integer below Count*100 and divides it by 100, giving each index an equal
        // share: with three ids, a roll of 250 maps to index 2.
        var id_id = (int)Mathf.RoundToInt(UnityEngine.Random.Range(0, junk_size_one.Count * 100) / 100);
        
        // Built at position 0,0, and MakeLinks runs before it is returned; GenerateJunkList reads
        // only its id and supplies its own position.
        COJunk result = (COJunk)(CityObject.CreateCObyType(new GJIsoObjectPlaced(junk_size_one[id_id], CityObject.T_JUNK, 0, 0)));
        result.MakeLinks();
        return result;
    }
    
    public virtual void CopyMapExpansion(GJIsoMapExpansion exp)
    {
        x = exp.x;
        y = exp.y;
        width = exp.width;
        height = exp.height;
    }
    
    /// <summary>
    /// Chooses junk by cumulative weight: with weights 30 and 70, a roll of 45 passes the first sum
    /// of 30 and stops at 100, choosing the second entry. If the weights add up to less than the
    /// roll, nothing matches and the method returns null.
    /// </summary>
    public virtual GJIsoObjectPlaced GenerateJunk()
    {
        var rnd = UnityEngine.Random.Range(0, 100);
        float chanseSumm = 0;
        foreach (Vector2 curJunk in CollectionViews.GetArray(junk_to_spawn))
        {
            chanseSumm += curJunk.y;
            if (rnd <= chanseSumm)
            {
                // An id with no prototype ends the pick with null; later entries are not tried.
                var tmp_junk = GJIsoEngineBase.GetGJIsoObject((int)curJunk.x);
                if (RuntimeServices.EqualityOperator(tmp_junk, null))
                {
                    UnityEngine.Debug.LogWarning(RuntimeServices.op_Addition("no GJIsoObject with id = ", (object)curJunk.x));
                    return null;
                }
                
                // Offsets stay below the rectangle size minus the footprint, so a 3-wide object in
                // a 20-wide expansion starts no more than 17 cells past x.
                var x_v = (int)(x + Mathf.Floor(UnityEngine.Random.Range(0, width - tmp_junk.size_x)));
                var y_v = (int)(y + Mathf.Floor(UnityEngine.Random.Range(0, height - tmp_junk.size_y)));
                return new GJIsoObjectPlaced((int)curJunk.x, CityObject.T_JUNK, x_v, y_v);
            }
        }
        return null;
    }
    
    /// <summary>
    /// j_time is the timestamp the rounds are counted from, and size is the number of cells the
    /// result may occupy; placed_size counts size_x times size_y for each object.
    /// </summary>
    public virtual List<GJIsoObjectPlaced> GenerateJunkList(int j_time, int size)
    {
        var gen_list = new List<GJIsoObjectPlaced>();
        var placed_size = 0;
        var cur_time = GJCommon.GetNowTimestamp();
        // Counts whole rounds: 3700 elapsed with a period of 1200 gives 3, capped by
        // junk_generation_max_phases.
        var number_of_iterations = (int)(Mathf.Floor((cur_time - j_time) / spawn_period));
        if (number_of_iterations > MainGame.game_data.junk_generation_max_phases)
        {
            number_of_iterations = MainGame.game_data.junk_generation_max_phases;
        }
        while (number_of_iterations > 0)
        {
            var cur_spawn = spawn_count;
            while (cur_spawn > 0)
            {
                var new_junk = GenerateJunk();
                if (RuntimeServices.EqualityOperator(new_junk, null))
                {
                    // A failed pick still uses up an attempt, so the inner loop always ends.
                    cur_spawn--;
                    continue;
                }
                var proto = GJIsoEngineBase.GetGJIsoObject(new_junk.obj_id);
                var proto_size = proto.size_x * proto.size_y;
                // With size 6 and 2 cells already placed, a 2x2 prototype of 4 cells still fits.
                if (size >= (placed_size + proto_size))
                {
                    gen_list.Add(new_junk);
                    cur_spawn--;
                    placed_size += proto_size;
                    continue;
                }
                // With size 5 and 4 cells placed, the same 2x2 pick is replaced by a 1x1 junk at
                // its position. With no 1x1 candidate or no free cell left, the list is returned
                // at once and any remaining rounds are skipped.
                if (size >= (placed_size + 1))
                {
                    var o_junk = GetJunkSizeOne();
                    if (!RuntimeServices.EqualityOperator(o_junk, null))
                    {
                        var new_junk_pos = new Vector2(new_junk.x, new_junk.y);
                        new_junk = new GJIsoObjectPlaced(o_junk.id, CityObject.T_JUNK, (int)(new_junk_pos.x), (int)(new_junk_pos.y));
                        gen_list.Add(new_junk);
                        cur_spawn--;
                        placed_size += 1;
                    }
                    else
                    {
                        return gen_list;
                    }
                }
                else
                {
                    return gen_list;
                }
            }
            number_of_iterations--;
        }
        return gen_list;
    }
}
