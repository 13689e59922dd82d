/*
 * Keeps one player's city as lists of placed objects, one list per object type. It rebuilds
 * occupancy grids from those lists and answers placement, walking and road queries against them.
 * Lists are filled by the dictionary constructor, FromGJCode or CreateFromIsoMap, and InitMap then
 * builds the grids, borders and expansion state in a fixed order. PlaceObject and RemoveObject
 * keep the lists, dirty flags and building-variant set in step, and the class saves to both a
 * dictionary form and a '#'-separated string form. map_grid and map_walk stay null until
 * ClearGrids runs, so FillGridMap must run before any fit or walk check.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ICallable = Boo.Lang.ICallable;
using NorteNia.Utilities;

/// <summary>
/// Only the lists and plain fields are serialized; the byte grids and isomap are NonSerialized and
/// are rebuilt by FillGridMap and resource loading after a load.
/// </summary>
[Serializable]
public class PlayerMap {
	/// <summary>
	/// Bounds start inverted (max at -10000, min at 10000), so the first value ParseMaxBorder or
	/// SearchForBoundaries compares replaces them.
	/// </summary>
	public int max_x = -10000;
	public int min_x = 10000;
	public int max_y = -10000;
	public int min_y = 10000;
	/// <summary>
	/// Each list holds the objects of one type; typeToList ties most of them to the numeric keys
	/// used by ToEncode and the dictionary constructor, and cos_moving is in neither save form.
	/// </summary>
	public ListOfCityObjects cos_house = new ListOfCityObjects();
	public ListOfCityObjects cos_pophouse = new ListOfCityObjects();
    public ListOfCityObjects cos_product = new ListOfCityObjects();
    public ListOfCityObjects cos_farm = new ListOfCityObjects();
	public ListOfCityObjects cos_decor = new ListOfCityObjects();
	public ListOfCityObjects cos_junk = new ListOfCityObjects();
	public ListOfCityObjects cos_untyped = new ListOfCityObjects();
	public ListOfCityObjects cos_block = new ListOfCityObjects();
	public ListOfCityObjects cos_moving = new ListOfCityObjects();
	public ListOfCityObjects cos_road = new ListOfCityObjects();
	public ListOfCityObjects cos_dummy = new ListOfCityObjects();
	public ListOfCityObjects cos_market = new ListOfCityObjects();
	/// <summary>
	/// Keys 0..10 are filled by InitTypesList in every constructor; the dictionary constructor
	/// reads them as contiguous indices 0..Count-1.
	/// </summary>
	private Dictionary<int, ListOfCityObjects> typeToList = new Dictionary<int, ListOfCityObjects>();
    /// <summary>
    /// Set by GenerateJunk when an eligible area already holds more junk than
    /// MAX_JUNK_PERCENT_TO_REMOVE allows.
    /// </summary>
    public bool ask_for_junk_remove = false;
    /// <summary>
    /// Fraction of an area's cells that junk may cover after generation; a 10x10 area caps at
    /// (int)(100 * 0.3) = 30 cells.
    /// </summary>
    private static float MAX_JUNK_PERCENT = 0.3f;
    /// <summary>
    /// Threshold for asking the player to clear junk; in a 10x10 area the flag is set once more
    /// than 29 cells already hold junk.
    /// </summary>
    private static float MAX_JUNK_PERCENT_TO_REMOVE = 0.29f;
	/// <summary>
	/// Grid side length; the offsets shift map coordinates so that x and y from -70 up to 441 fall
	/// inside the 512-cell arrays.
	/// </summary>
	public static int MAP_SIZE = 512;
	public static int MAP_OFFSET_X = 70;
	public static int MAP_OFFSET_Y = 70;

	/// <summary>
	/// When true, PlaceObject drops ids 1000 and 1001, OptimizeMap strips them from the untyped
	/// list, and CreateGrassPlane instantiates a single plane.
	/// </summary>
	[NonSerialized()]
	public static bool DO_GRASS_OPTIMIZATION = true;
	/// <summary>
	/// One byte per cell holding the map_type of the object that last covered it; 0 means free, and
	/// nonzero types are written over earlier ones in FillGridMap order.
	/// </summary>
	[NonSerialized()]
	private byte[,] map_grid;
	/// <summary>
	/// Set to 1 on cells covered by objects whose map_walk_busy is true; IsFreeToWalk reads it.
	/// </summary>
	[NonSerialized()]
	public byte[,] map_walk;
    /// <summary>
    /// Resource path with the "Assets/Resources/" prefix and ".asset" suffix removed, so
    /// GJCommons.LoadResource can take it directly.
    /// </summary>
    protected string isomap_name;

	/// <summary>
	/// Road cells are tracked here apart from map_grid; FillRoadMap refills it, and StartBuildRoad
	/// hands the same instance to the RoadBuilder.
	/// </summary>
	private GJIsoRoadMap road_byte_map = new GJIsoRoadMap(MAP_SIZE);
    public RoadBuilder road_builder = null;
    [NonSerialized]
    public GJIsoMap isomap;
	/// <summary>
	/// A point inside any of these areas fails CheckPointBought and every fit check;
	/// RemoveExpansion drops an entry and its block objects.
	/// </summary>
	public List<GJIsoMapExpansion> expansions = new List<GJIsoMapExpansion>();
    public CityObject castle;
    /// <summary>
    /// Kept free of duplicates by TryAddBuildingVariant; an id leaves only when
    /// TryRemBuildingVariant finds no object with it left on the map.
    /// </summary>
    public List<int> various_building = new List<int>();
	[NonSerialized()]
	public static GameObject grass_plane;

    /// <summary>
    /// Copied from the iso map in CreateFromIsoMap; ToEncode writes it only when nonzero, while
    /// ToGJCode always writes it as the last segment.
    /// </summary>
    public int ver = 0;
    /// <summary>
    /// Objects with a linked request; FillFriendHouseList fills it and Add/RemRequestLinkedCo keep
    /// single entries.
    /// </summary>
    public List<CityObject> co_waiting_friends = new List<CityObject>();
    
	public PlayerMap() {
		InitTypesList();
	}
    /// <summary>
    /// Rebuilds a map from its dictionary form as written by ToEncode. For each type key the value
    /// maps an id string to an array of object dictionaries, so key "1" holding {"42": [a, b]}
    /// appends two id-42 objects to cos_house through CityObjectFactory. The "ex" and "varb"
    /// entries are optional.
    /// </summary>
    public PlayerMap(Dictionary<string, object> input) {
		InitTypesList();

		isomap_name = input.GetString("name");
		// Stripping the prefix and suffix turns an asset path into the resource name that
		// LoadResource and ToEncode both use.
		isomap_name = isomap_name.Replace("Assets/Resources/", string.Empty);
		isomap_name = isomap_name.Replace(".asset", string.Empty);
		isomap = (GJIsoMap)GJCommons.LoadResource(isomap_name);
        ver = input.GetInt("ver", ver);
        
		// Relies on typeToList keys being exactly 0..Count-1, as InitTypesList sets them; a
		// missing key in the input is skipped.
		for(int i = 0; i < typeToList.Count; i++) {
			var x_list = input.GetDict( i.ToString() );
			if(x_list != null) {
				foreach(string id_str in x_list.Keys) {
					// Inner keys are object ids as decimal strings; int.Parse throws on anything
					// else.
					int id = int.Parse(id_str);
					foreach(Dictionary<string, object> obj_dict in x_list.GetArray(id_str)) {
						typeToList[i].objs.Add( CityObjectFactory.create(i, id, obj_dict) );
					}
				}
			}
		}

        if (input.ContainsKey("ex"))
        {
            foreach (Dictionary<string, object> exp_dict in input.GetArray("ex"))
            {
                expansions.Add(new GJIsoMapExpansion(exp_dict));
            }
        }

		if(input.ContainsKey("varb")) {
            // TryAddBuildingVariant ignores ids already present, so repeated entries in the input
            // collapse into one.
            foreach (int id in input.GetArray("varb"))
            {
                TryAddBuildingVariant(id);
            }
		}
	}

	/// <summary>
	/// These numbers are the keys written by ToEncode and read back by the dictionary constructor,
	/// so changing a pairing changes how saved data is read.
	/// </summary>
	private void InitTypesList() {
		typeToList.Add(0, cos_untyped);
		typeToList.Add(1, cos_house);
		typeToList.Add(2, cos_product);
		typeToList.Add(3, cos_junk);
		typeToList.Add(4, cos_block);
		typeToList.Add(5, cos_farm);
		typeToList.Add(6, cos_decor);
		typeToList.Add(7, cos_road);
		typeToList.Add(8, cos_pophouse);
		typeToList.Add(9, cos_dummy);
		typeToList.Add(10, cos_market);
	}
	
	/// <summary>
	/// Writes the form the dictionary constructor reads back: "name", one entry per non-empty type
	/// list keyed by its number, then "ex", "varb" and "ver" only when they hold something. Empty
	/// lists and a zero ver are left out entirely, and the constructor treats missing keys as
	/// empty.
	/// </summary>
	public virtual Dictionary<string, object> ToEncode() {
		Dictionary<string, object> encode = new Dictionary<string, object>();
		encode.Add("name", isomap_name);
		
		foreach(int i in typeToList.Keys) {
			if(typeToList[i].objs.Count > 0) {
				encode.Add(i.ToString(), typeToList[i].ToEncode());
			}
		}
		
		if(expansions.Count > 0) {
			List<object> exps = new List<object>();
			foreach(GJIsoMapExpansion e in expansions.GetArray()) {
				exps.Add( e.ToEncode() );
			}
			
			encode.Add("ex", exps);
		}

		if(various_building.Count > 0) {
			List<int> varb = new List<int>();
			foreach(int id in various_building.GetArray()) {
				varb.Add(id);
			}
			encode.Add("varb", varb);
		}

		if(ver != 0)
			encode.Add("ver", ver);
		return encode;
	}
	
	public static void ToDecode(Dictionary<string, object> input) {
		PlayerMap result = new PlayerMap();
	}
	
	/// <summary>
	/// Appends the string form that FromGJCode parses. The order of segments must stay in step with
	/// the step indices FromGJCode switches on: house, product, farm, junk, untyped, block, name,
	/// expansions, decor, road, pophouse, dummy, building variants, market, then version.
	/// </summary>
	public virtual void ToGJCode(System.Text.StringBuilder sb) {
		bool first = false;
			
		cos_house.ToGJCode(sb);
		cos_product.ToGJCode(sb);
        cos_farm.ToGJCode(sb);
		cos_junk.ToGJCode(sb);
		cos_untyped.ToGJCode(sb);
		cos_block.ToGJCode(sb);
		sb.Append(isomap_name);
		sb.Append("#");
        
		first = true;
		// Expansions are joined with "|", which FromGJCode splits on for step 7.
		foreach(GJIsoMapExpansion e in expansions.GetArray()) {
			if(!first) sb.Append("|");
			e.ToGJCode(sb);
			first = false;
		}
		sb.Append("#");

        cos_decor.ToGJCode(sb);
        cos_road.ToGJCode(sb);
        cos_pophouse.ToGJCode(sb);
        cos_dummy.ToGJCode(sb);
		VariousToGJCode(sb);
        sb.Append("#");

		cos_market.ToGJCode(sb);
		sb.Append(ver + string.Empty);
	}
	
	/// <summary>
	/// These properties return the live lists; adding through them, as FromGJCode does, skips the
	/// SetDirty calls that PlaceObject makes.
	/// </summary>
	public virtual List<CityObject> map_house {
		get { return cos_house.objs; }
	}
	public virtual List<CityObject> map_pophouse {
		get { return cos_pophouse.objs; }
	}
	public virtual List<CityObject> map_product {
		get { return cos_product.objs; }
	}
    public virtual List<CityObject> map_farm
    {
        get { return cos_farm.objs; }
    }
	public virtual List<CityObject> map_decor {
		get { return cos_decor.objs; }
	}
	public virtual List<CityObject> map_junk {
		get { return cos_junk.objs; }
	}
	public virtual List<CityObject> map_untyped {
		get { return cos_untyped.objs; }
	}
	public virtual List<CityObject> map_block {
		get { return cos_block.objs; }
	}
	public virtual List<CityObject> map_moving_objs {
		get { return cos_moving.objs; }
	}
	public virtual List<CityObject> map_road {
		get { return cos_road.objs; }
	}
	public virtual List<CityObject> map_dummy {
		get { return cos_dummy.objs; }
	}
	
	public virtual List<CityObject> map_market {
		get { return cos_market.objs; }
	}

	
	/// <summary>
	/// Parses the string form written by ToGJCode into a new map and appends it to destination only
	/// on full success. The input must split on '#' into exactly 15 steps. Steps 6 (name) and 14
	/// (version) are single values; every other step splits on '|' into entries, and an empty entry
	/// is skipped. Any object whose own FromGJCode fails returns false at once, and destination is
	/// left unchanged.
	/// </summary>
	public static bool FromGJCode(string input, List<PlayerMap> destination) {
		PlayerMap m = new PlayerMap();
        m.expansions = new List<GJIsoMapExpansion>();
	    int STEP_COUNT = 15;
		// Example: a string with 14 '#' separators gives the required 15 steps; any other count
		// returns false before anything is parsed.
		string[] steps = input.Split( "#"[0] );
		if( steps.Length != STEP_COUNT ) {
			return false;
		}
		
		string str;
		string[] objs; //objects to parse
		int count;
		
		for(int i = 0; i < STEP_COUNT; i++) {
			str = steps[i];
            Debug.Log("Parsing map step: " + i);
            // The name and version steps are handled before the switch, so the switch never sees
            // indices 6 or 14.
            if (i == 6)
            { //isomap name
                m.isomap_name = str;
                m.isomap_name = m.isomap_name.Replace("Assets/Resources/", string.Empty);
                m.isomap_name = m.isomap_name.Replace(".asset", string.Empty);
                m.isomap = (GJIsoMap)GJCommons.LoadResource(m.isomap_name);
            } else if (i == 14) {
                // int.Parse throws on a non-numeric version instead of returning false.
                m.ver = int.Parse(str);
            }
            else
            {
                objs = str.Split("|" [0]);
                count = objs.Length;

                for (int j = 0; j < count; j++)
                {
                    str = objs[j];
                    if (str.Length == 0)
                    {
                        continue;
                    }
                    switch (i)
                    {
                        case 0: //house
                            COHouse co_house = new COHouse();
                            if (!co_house.FromGJCode(str))
                            {
                                return false;
                            }
                            m.map_house.Add(co_house);
                            break;
                        case 1: //product
                            COProduct co_product = new COProduct();
                            if (!co_product.FromGJCode(str))
                            {
                                return false;
                            }
                            m.map_product.Add(co_product);
                            break;
                        case 2: //farm
                            COFarm co_farm = new COFarm();
                            if (!co_farm.FromGJCode(str))
                            {
                                return false;
                            }
                            m.map_farm.Add(co_farm);
                            break;
                        case 3: //junk
                            COJunk co_junk = new COJunk();
                            if (!co_junk.FromGJCode(str))
                            {
                                return false;
                            }
                            m.map_junk.Add(co_junk);
                            break;
                        case 4: //untyped
                            CityObject co_untyped = new CityObject();
                            if (!co_untyped.FromGJCode(str))
                            {
                                return false;
                            }

                            m.map_untyped.Add(co_untyped);
                            break;
                        case 5: //block
                            COExpansion co_exp = new COExpansion();
                            if (!co_exp.FromGJCode(str))
                            {
                                return false;
                            }
                            m.map_block.Add(co_exp);
                            break;
                        case 7: //expansions
                            // Expansion entries are taken without a success check, unlike the
                            // object steps.
                            m.expansions.Add(GJIsoMapExpansion.FromGJCode(str));
                            break;
                        case 8: //decor
                            CODecoration co_decor = new CODecoration();
                            if (!co_decor.FromGJCode(str))
                            {
                                return false;
                            }
                            m.map_decor.Add(co_decor);
                            break;
                        case 9: //road
                            CORoad co_road = new CORoad();
                            if (!co_road.FromGJCode(str))
                            {
                                return false;
                            }
                            m.map_road.Add(co_road);
                            break;
                        case 10: //pophouse
                            COPopHouse co_pophouse = new COPopHouse();
                            if (!co_pophouse.FromGJCode(str))
                            {
                                return false;
                            }

                            m.map_pophouse.Add(co_pophouse);
                            break;
                        case 11: //dummy
                            CODummy co_dummy = new CODummy();
                            if (!co_dummy.FromGJCode(str))
                            {
                                return false;
                            }

                            m.map_dummy.Add(co_dummy);
                            break;
                        case 12: //various
                            // Variant ids go through TryAddBuildingVariant, so duplicates in the
                            // string are dropped.
                            m.TryAddBuildingVariant(int.Parse(str));
                            break;

						case 13: //market
							COMarket co_market = new COMarket();
							if (!co_market.FromGJCode(str))
							{
								return false;
							}

							m.map_market.Add(co_market);
							break;
                    }
                }
            }
        }
        destination.Add(m);
		return true;
	}

	/// <summary>
	/// Adds the current phase's house_population of each pophouse that is built and not charmed.
	/// Example: ready pophouses with 5 and 8, plus a charmed one with 3, give 13.
	/// </summary>
	public virtual int GetPopulation() {
		int population = 0;
		//for house count enough population
		foreach(COPopHouse obj_h in map_pophouse) {
			if(obj_h.is_build_ready && !obj_h.is_charmed) {
				population += obj_h.GetCurBuildPhase().house_population;
			}
		}
		return population;
	}

	/// <summary>
	/// A cell allows a road when map_grid shows it empty or the road map already has a road there;
	/// map_grid must already be allocated.
	/// </summary>
	public virtual bool CanMakeRoadTo(int x, int y) {
        bool result = map_grid[x + MAP_OFFSET_X, y + MAP_OFFSET_Y] == 0;
        if (!result)
        {
            result = road_byte_map.IsRoad(x, y);
        }
		return result;
	}
	
	/// <summary>
	/// Returns a new list: with build_or_upgrade true it keeps objects still under construction,
	/// with false it keeps objects that are upgrading.
	/// </summary>
	public virtual List<CityObject> GetBuildingCOOfType(List<CityObject> input, bool build_or_upgrade) {
		List<CityObject> result = new List<CityObject>();

		foreach(CityObject obj in input.GetArray()) {
			if(build_or_upgrade) {
				if(obj.build_is_in_progress) {
					result.Add(obj);
				}
			} else {
				if(obj.upgrading) {
					result.Add(obj);
				}
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Each InsertRange goes in at index 0, so the result holds pophouses first, then products,
	/// then houses.
	/// </summary>
	public virtual List<CityObject> GetAllBuildingCO(bool build_or_upgrade) {
		List<CityObject> result = new List<CityObject>();
		result.InsertRange(0, GetBuildingCOOfType(map_house, build_or_upgrade));
		result.InsertRange(0, GetBuildingCOOfType(map_product, build_or_upgrade));
		result.InsertRange(0, GetBuildingCOOfType(map_pophouse, build_or_upgrade));
		
		return result;
	}

    /// <summary>
    /// The builder works on this map's road_byte_map; PlaceBuilding later calls BuildAllRoads on it
    /// and clears road_builder.
    /// </summary>
    public virtual void StartBuildRoad(int r_id) {
        road_builder = new RoadBuilder(r_id);
        road_builder.parent_map = road_byte_map;
    }

	/// <summary>
	/// Untyped objects with id 99999 act as border markers; each one widens a single bound chosen
	/// by its rotation.
	/// </summary>
	public virtual void GetMaxBorder() {
		foreach(CityObject obj in map_untyped.GetArray()) {
			if(obj.id == 99999) {
				ParseMaxBorder(( int ) obj.x, ( int ) obj.y, obj.rotation);
            }
        }
    }

	/// <summary>
	/// Builds the map from a designed iso map: copies name and version, keeps expansions with id 3
	/// or above, and places every object, feeding border markers to ParseMaxBorder. The min/max
	/// here are locals that hide the fields and only feed the log line, so the field bounds change
	/// only through ParseMaxBorder.
	/// </summary>
	public virtual void CreateFromIsoMap(GJIsoMap s_map)
	{
		isomap_name = s_map.filename;
		isomap = s_map;
        ver = isomap.ver;
        int min_x = 9999;
        int min_y = 9999;
        int max_x = -9999;
        int max_y = -9999;
        
        //Init expansions
	    foreach (GJIsoMapExpansion ex in s_map.expansions.GetArray())
	    {
            // Expansions with ids below 3 are not added to the locked list, so their area counts
            // as bought from the start.
            if (ex.id < 3)
            {
                continue;
            }
            expansions.Add( ex ); 
	    }

		foreach(GJIsoObjectPlaced o in s_map.objects.GetArray()) {
			if(o.obj_id == 99999) {
				ParseMaxBorder(( int ) o.x, ( int ) o.y, o.rotation);
            }
            
            // PlaceObject returns null for grass ids when the optimization is on; the result is
            // not used here.
            CityObject co = PlaceObject(o);
            
            if (o.x > max_x)
            {
                max_x = o.x;
            }
            if (o.y > max_y)
            {
                max_y = o.y;
            }
            if (o.x < min_x)
            {
                min_x = o.x;
            }
            if (o.y < min_y)
            {
                min_y = o.y;
            }
		}

        // do_reinit_saved true skips the re-adding branch in ReinitExpansionsFromId, because the
        // loop above already added these expansions, and still places fog and fence objects for
        // each.
        ReinitExpansionsFromId(s_map, 3, true);

        Debug.Log("Objects on map min-max: x(" + min_x + ".." + max_x + "), y(" + min_y + ".." + max_y + ")");
	}

    /// <summary>
    /// Widens the field bounds with raw map coordinates, unlike ParseMaxBorder, which compares
    /// isometric screen coordinates.
    /// </summary>
    public virtual void SearchForBoundaries(GJIsoMap s_map)
    {
        foreach (GJIsoObjectPlaced o in s_map.objects.GetArray())
        {
            if (o.x > max_x)
            {
                max_x = o.x;
            }
            if (o.y > max_y)
            {
                max_y = o.y;
            }
            if (o.x < min_x)
            {
                min_x = o.x;
            }
            if (o.y < min_y)
            {
                min_y = o.y;
            }
        }
    }

    /// <summary>
    /// Prepends objects with linked requests from the house, product and pophouse lists to
    /// co_waiting_friends without clearing what is already there.
    /// </summary>
    public virtual void FillFriendHouseList()
    {
        var parent = this;
        co_waiting_friends.InsertRange(0, parent.GetFriendHouseFromList(map_house));
        co_waiting_friends.InsertRange(0, parent.GetFriendHouseFromList(map_product));
        co_waiting_friends.InsertRange(0, parent.GetFriendHouseFromList(map_pophouse));
        Debug.Log("FillFriendHouseList count = " + co_waiting_friends.Count);
    }

    /// <summary>
    /// Returns the first waiting object linked to r_id, or null when none matches.
    /// </summary>
    public virtual CityObject GetRequestCo(string r_id)
    {
        foreach (CityObject co in co_waiting_friends.GetArray())
        {
            if (co.IsLinkedRequest(r_id))
            {
                return co;
            }
        }
        return null;
    }

    public virtual void AddRequestLinkedCo(CityObject r_co)
    {
        if (!co_waiting_friends.Contains(r_co))
            co_waiting_friends.Add(r_co);
    }

    public virtual void RemRequestLinkedCo(CityObject r_co)
    {
        if (co_waiting_friends.Contains(r_co))
            co_waiting_friends.Remove(r_co);
    }

    /// <summary>
    /// Returns a new list of the objects in serch_list whose has_linked_request is set.
    /// </summary>
    private List<CityObject> GetFriendHouseFromList(List<CityObject> serch_list)
    {
        List<CityObject> res_list = new List<CityObject>();
        foreach (CityObject c_obj in serch_list.GetArray())
        {
            if (c_obj.has_linked_request)
            {
                res_list.Add(c_obj);
            }
        }
        return res_list;
    }

    /// <summary>
    /// Places fog-of-war and fence objects for every map expansion with id &gt;= from_id. When
    /// do_reinit_saved is false those expansions are also appended to the locked list first. Each
    /// expansion is covered with 4x4 squares that spawn the fog object, and fences are placed every
    /// 2 cells along all four edges. Block prices are then recalculated and the engine re-sorted.
    /// </summary>
    public virtual void ReinitExpansionsFromId(GJIsoMap s_map, int from_id, bool do_reinit_saved) {
        var parent = this;
        if (!do_reinit_saved) //если инитим не сохраненные экспансии , только карты
	    {
            foreach (GJIsoMapExpansion ex in s_map.expansions.GetArray())
            {
                if (ex.id < from_id)
                {
                    continue;
                }
                expansions.Add(ex);
            }   
	    }
		//Place exps
		List<int> ex_condition = new List<int>();
		// 4 is the only square size offered to FillRectWithSquares, and id_for_spawn holds its fog
		// object id at the same index.
		ex_condition.Add(4);
		
		List<int> id_for_spawn = new List<int>();
	    // Fog object id comes from prefs, so the spawned block objects follow that setting.
	    id_for_spawn.Add(MainGame.prefs.fog_of_war_co_id);
        
        foreach (GJIsoMapExpansion ex in s_map.expansions.GetArray())
        {
            if (ex.id < from_id)
            {
                continue;
            }

            // The index lookup below expects every returned square to be 4 wide; IndexOf gives -1
            // for any other width, and indexing with -1 throws.
            List<Rect> rect_map = GJCommon.FillRectWithSquares(ex_condition, new Vector2(ex.width, ex.height));
                
            foreach (Rect r in rect_map.GetArray())
            {
                GJIsoObjectPlaced o =
                    new GJIsoObjectPlaced(id_for_spawn[ex_condition.IndexOf((int) r.width)],
                        CityObject.T_TERR_EXPANSION, (int) (r.x + ex.x), (int) (r.y + ex.y));
                o.exp_id = ex.id;
                PlaceObject(o, -1, do_reinit_saved);
            }
            //build fences
            for (int i = 0; i < ex.width; i += 2) {
                GJIsoObjectPlaced o =
                    new GJIsoObjectPlaced(COExpansion.FENCE_ID,
                        CityObject.T_UNTYPED, (int)(ex.x + i), (int)ex.y);
                o.exp_id = ex.id;
                o.rotation = 0;
                PlaceObject(o, -1, do_reinit_saved);

                o =
                    new GJIsoObjectPlaced(COExpansion.FENCE_ID,
                        CityObject.T_UNTYPED, (int)(ex.x + i), (int)(ex.y + ex.height - 2));
                o.exp_id = ex.id;
                o.rotation = 2;
                PlaceObject(o, -1, do_reinit_saved);
            }
            
            // The side fences go at column ex.x with rotation 3 and at ex.x + width - 2 with
            // rotation 1, again every 2 cells.
            for (int j = 0; j < ex.height; j += 2)
            {
                GJIsoObjectPlaced o =
                    new GJIsoObjectPlaced(COExpansion.FENCE_ID,
                        CityObject.T_UNTYPED, (int)ex.x, (int)(ex.y + j));
                o.exp_id = ex.id;
                o.rotation = 3;
                PlaceObject(o, -1, do_reinit_saved);

                o =
                    new GJIsoObjectPlaced(COExpansion.FENCE_ID,
                        CityObject.T_UNTYPED, (int)(ex.x + ex.width - 2), (int)(ex.y + j));
                o.exp_id = ex.id;
                o.rotation = 1;
                PlaceObject(o, -1, do_reinit_saved);
            }
        }

        // Block objects were just placed, so their prices are recalculated before the draw order
        // is rebuilt.
        parent.ReInitExpansions();
		GJIsoEngine.Sort();

        Debug.Log("Objects on map min-max: x(" + min_x + ".." + max_x + "), y(" + min_y + ".." + max_y + ")");

    }
	
	/// <summary>
	/// Picks the block object of an expansion that lies closest to the centre of the expansion
	/// area. The area is found under the first block object. Centres use integer halves: an area at
	/// (0,0) sized 8x8 has centre (4,4). Returns null with an error log when no block objects exist
	/// or no area lies under the first one.
	/// </summary>
	public virtual COExpansion GetCenterExpansionCO(int exp_id) {
		List<COExpansion> ex_objs = GetListOfCOExpansionsByID(exp_id);
        if (ex_objs.Count == 0)
        {
            Debug.LogError("GetCenterExpansionCO ex is empty!");
            return null;
        }
        GJIsoMapExpansion ex = GJIsoMapExpansion.FindExpansionUnderXY(expansions, (int)ex_objs[0].x, (int)ex_objs[0].y);
        if (ex == null)
        {
            Debug.LogError("Expansion " + exp_id + " not found, expansions array len = " + expansions.Count);
            return null;
        }

        COExpansion st_exp = ex_objs[0];
        float lgth = 99999999; //length to center of exp.

		int center_x = ex.x + ex.width / 2;
		int center_y = ex.y + ex.height / 2;

		foreach (COExpansion c_ex in ex_objs.GetArray()) {
            int t_x = ( int ) (c_ex.x + c_ex.size_x / 2);
            int t_y = ( int ) (c_ex.y + c_ex.size_y / 2);

			float new_lgth = new Vector2(t_x - center_x, t_y - center_y).magnitude;
            // Only a strictly shorter distance replaces the pick, so on a tie the block listed
            // earlier is kept.
            if (!(new_lgth >= lgth))
            {
                lgth = new_lgth;
                st_exp = c_ex;
            }
        }

        return st_exp;
	}

	/// <summary>
	/// Every object in map_block is cast to COExpansion, so the list must hold only that type;
	/// PlaceObject and FromGJCode add only COExpansion there.
	/// </summary>
	private List<COExpansion> GetListOfCOExpansionsByID(int exp_id) {
		List<COExpansion> result = new List<COExpansion>();
		
		foreach(CityObject co in map_block.GetArray()) {
			COExpansion o = ( COExpansion ) co;
            if (o.expansion_id == exp_id)
            {
                result.Add(o);
            }
        }
		
		return result;
	}

	/// <summary>
	/// Unlocks an expansion. It removes the area under its first block object from the locked list,
	/// removes every block object with that id (clearing its fog and bubble), and then removes
	/// fence objects lying inside the area's rectangle. Availability caches are refreshed
	/// afterwards. The bought counter goes up even when no block objects were found.
	/// </summary>
	public virtual void RemoveExpansion(int exp_id)
	{
		var parent = this;
		List<COExpansion> ex_objs = GetListOfCOExpansionsByID(exp_id);
        GJIsoMapExpansion ex = null;
        if (ex_objs.Count > 0)
		{
            // With no block objects ex stays null, so the fence pass below removes nothing.
            ex = GJIsoMapExpansion.FindExpansionUnderXY(expansions, (int)ex_objs[0].x, (int)ex_objs[0].y);
			expansions.Remove(ex);
		}

        foreach (COExpansion exp in ex_objs.GetArray()) {
            parent.RemoveObject(exp);
            exp.KillFogOfWar();
            exp.SetBubble(string.Empty);
        }
        //fences
	    List<CityObject> fences_to_remove = new List<CityObject>();
		foreach (CityObject obj in map_untyped.GetArray())
		{
            // A fence counts when it lies in [x, x + width) by [y, y + height), which covers the
            // fences ReinitExpansionsFromId put at x + width - 2 and y + height - 2.
            if (ex != null && obj.id == COExpansion.FENCE_ID &&
                !(obj.x < ex.x || obj.y < ex.y || obj.x >= ex.x + ex.width || obj.y >= ex.y + ex.height))
			{
			    fences_to_remove.Add(obj);
			}
		}

        // Fences are gathered first and removed afterwards, so map_untyped is not changed during
        // the pass that reads it.
        foreach (CityObject obj in fences_to_remove.GetArray())
        {
            parent.RemoveObject(obj);
        }

        parent.RefreshAvailabilityCache();
        MainGame.player.total_exp_bought += 1;
    }

    /// <summary>
    /// Converts a marker's map position to isometric coordinates and widens one bound: rotation 0
    /// raises max_y, 1 lowers min_x, 2 lowers min_y and 3 raises max_x. Any other rotation changes
    /// nothing. InitMap passes the result to GJIsoMouseInput.InitMaxCoord.
    /// </summary>
    public virtual void ParseMaxBorder(int obj_x, int obj_y, int rot)
    {
        var parent = this;
        Vector2 obj_clrs = GJIsoEngine.GetMe().GetIsoCoords(obj_x, obj_y);
        switch (rot)
        {
            case 0:
                if (max_y < obj_clrs.y)
                {
                    max_y = ( int ) obj_clrs.y;
                }
                break;
            case 1:
                if (min_x > obj_clrs.x)
                {
                    min_x = ( int ) obj_clrs.x;
                }
                break;
            case 2:
                if (min_y > obj_clrs.y)
                {
                    min_y = ( int ) obj_clrs.y;
                }
                break;
            case 3:
                if (max_x < obj_clrs.x)
                {
                    max_x = ( int ) obj_clrs.x;
                }
                break;
        }
    }

	/// <summary>
	/// Allocates a grid on first use and otherwise zeroes it. A freshly allocated array is already
	/// zero, so its flag is cleared to skip the loop. Example: the first call with (true, true)
	/// allocates both grids and returns without looping.
	/// </summary>
	public virtual void ClearGrids(bool clear_grid, bool clear_walk) {
		if(clear_grid && map_grid == null) {
			map_grid = new byte[MAP_SIZE, MAP_SIZE];
            clear_grid = false;
        }
		if(clear_walk && map_walk == null) {
			map_walk = new byte[MAP_SIZE, MAP_SIZE];
            clear_walk = false;
        }

        if (!clear_grid && !clear_walk)
        {
            return;
        }

		for(int i = 0; i < MAP_SIZE; i++) {
			for(int j = 0; j < MAP_SIZE; j++) {
                if (clear_grid)
                {
                    map_grid[i, j] = 0;
                }
                if (clear_walk)
                {
                    map_walk[i, j] = 0;
                }
			}
		}
    }

    /// <summary>
    /// Repaints map_grid and map_walk from every placed list except roads, blocks and moving
    /// objects, then tells BuildGrid about the new grid. On overlapping cells the list painted
    /// later wins.
    /// </summary>
    public virtual void FillGridMap() {
		var parent = this;
        ClearGrids(true, true);
        parent.FillGridMapFromList(map_house);
        parent.FillGridMapFromList(map_product);
        parent.FillGridMapFromList(map_farm);
        parent.FillGridMapFromList(map_decor);
        parent.FillGridMapFromList(map_junk);
        parent.FillGridMapFromList(map_untyped);
        parent.FillGridMapFromList(map_pophouse);
        parent.FillGridMapFromList(map_dummy);
		parent.FillGridMapFromList(map_market);

        BuildGrid.OnMapGridChanged(map_grid);
	}

    /// <summary>
    /// Roads live only in road_byte_map, which is cleared and refilled from the road list.
    /// </summary>
    public virtual void FillRoadMap() {
		var parent = this;
        road_byte_map.ClearMap();
        parent.FillRoadMapFromList(map_road);
	}

	/// <summary>
	/// Order matters: the marker bounds must exist before they go to mouse input, the grids and
	/// roads before anything queries them, and expansion prices before the availability caches and
	/// decoration bonuses are rebuilt.
	/// </summary>
	public virtual void InitMap() {
		var parent = this;
		GetMaxBorder();
        GJIsoMouseInput.InitMaxCoord(min_x, max_x, min_y, max_y);
        FillGridMap();
        FillRoadMap();
        parent.ReInitExpansions();
        MainGame.game_data.InitExpansions();
        RefreshAvailabilityCache();
        InitDecorationBonusForAllObj();
        
        GJIsoEngine.Sort();

	}

	private void ReInitExpansions() {
		foreach(CityObject c in map_block.GetArray()) {
			COExpansion obj = ( COExpansion ) c;
			obj.ReinitExpPrice();
		}
	}

	/// <summary>
	/// Paints each object's footprint into map_grid and map_walk, skipping the object currently
	/// being placed so its preview does not block itself. An object with any cell outside the
	/// arrays is moved to (-10, 2) and the whole list is painted again, repeating until a pass
	/// finds no such cell. Example: x = 450 maps to index 520, which is past 512, so the object
	/// moves.
	/// </summary>
	private void FillGridMapFromList(List<CityObject> objs) {

        int count = objs.Count;
        bool err;
		do {
            err = false;
            for (int i = 0; i < count; i++) {
					CityObject obj = objs[i];
					// The preview object in MainGame.building_object is left out so that fit
					// checks for it do not collide with its own footprint.
					if(obj == MainGame.building_object)
                    {
						continue;
					}
					int _x = ( int ) (obj.x + MAP_OFFSET_X);

					for(int k = 0; k < obj.size_x; k++) {
						int _y = ( int ) (obj.y + MAP_OFFSET_Y);
						for(int l = 0; l < obj.size_y; l++) {
                            if (obj.co == null)
                            {
                                continue;
                            }
							byte b = obj.co.map_type;
							
							// Cells already painted for this object before the stray cell stay
							// set, which is why err forces another full pass after the move.
							if(_x < 0 || _y < 0 || _x >= MAP_SIZE || _y >= MAP_SIZE) {
								obj.x = -10;
								obj.y = 2;
                                err = true;
							} else {

								// A map_type of 0 leaves the cell untouched, so such objects do
								// not block building.
								if(b != 0) {
									map_grid[_x, _y] = b;
								}
								if(obj.co.map_walk_busy) {
									map_walk[_x, _y] = 1;
								}
							}
							_y++;
						}
						_x++;
					}
            }
        } while (err);
    }

    /// <summary>
    /// Marks each road object's cell in the road map with value 1.
    /// </summary>
    private void FillRoadMapFromList(List<CityObject> objs) {
        foreach (CityObject obj in objs.GetArray())
        {
            road_byte_map.SetRoadAtCoord((int) obj.x, (int) obj.y, 1);
        }
    }

	/// <summary>
	/// Paints one object into map_grid without bounds checks; GenerateJunk uses it so the next junk
	/// search sees the junk just placed.
	/// </summary>
	private void FillGridMapFromObj(CityObject co) {
		for(int i = 0; i < co.size_x; i++) {
			for(int j = 0; j < co.size_y; j++) {

				byte b = co.co.map_type;
				
				if(b != 0) {
					map_grid[( int ) (co.x + i + MAP_OFFSET_X), ( int ) (co.y + j + MAP_OFFSET_Y)] = b;
				}
			}
		}
	}
	
	/// <summary>
	/// True when the point lies outside every locked expansion area.
	/// </summary>
	public virtual bool CheckPointBought(int x, int y) {
        return !GJIsoMapExpansion.IsPointOnExpansion(expansions, x, y);
	}
	
	/// <summary>
	/// Checks the object's footprint shifted by (dx, dy). Each cell must be off every locked
	/// expansion and must hold exactly the object's all_need_map_type in map_grid. Cells inside
	/// ignoring_obj are skipped. Example: a 2x2 object at (5,5) with dx=1, dy=0 checks map cells x
	/// 6..7, y 5..6, at array indices 76..77 and 75..76.
	/// </summary>
	public virtual bool CheckObjectFit(CityObject obj, Rect ignoring_obj, int dx, int dy) {
		if(obj == null) {
			return false;
		}
        // A zero-width rectangle turns the ignore area off; callers pass the object's old
        // footprint so that a moved building does not collide with itself.
        bool check_ignor = ignoring_obj.width != 0;
        int _x = ( int ) (obj.x + dx);
        int _y = ( int ) (obj.y + dy);

		for(int j = 0; j < obj.size_y; j++) {
			for(int i = 0; i < obj.size_x; i++) {
                if (GJIsoMapExpansion.IsPointOnExpansion(expansions, i + _x, j + _y))
                {
    				return false;
    			}
                // The expansion test runs before the ignore test, so a locked area fails even
                // inside the ignored rectangle.
                if (check_ignor && i + _x >= ignoring_obj.x && j + _y >= ignoring_obj.y && i + _x < ignoring_obj.x + ignoring_obj.width
                    && j + _y < ignoring_obj.y + ignoring_obj.height)
                {
                    continue;
                }
                if (map_grid[i + _x + MAP_OFFSET_X, j + _y + MAP_OFFSET_Y] != obj.data.all_need_map_type)
                {
    				return false;
    			}
			}
		}
		return true;
	}

    /// <summary>
    /// Same test as CheckObjectFit, except that a cell holding a road also fails.
    /// </summary>
    public virtual bool CheckObjectFitWithRoad(CityObject obj, Rect ignoring_obj, int dx, int dy) {
        if (obj == null) {
            return false;
        }
        bool check_ignor = ignoring_obj.width != 0;
        int _x = (int)(obj.x + dx);
        int _y = (int)(obj.y + dy);

        for (int j = 0; j < obj.size_y; j++) {
            for (int i = 0; i < obj.size_x; i++) {
                if (GJIsoMapExpansion.IsPointOnExpansion(expansions, i + _x, j + _y))
                {
                    return false;
                }                
                if (check_ignor && i + _x >= ignoring_obj.x && j + _y >= ignoring_obj.y && i + _x < ignoring_obj.x + ignoring_obj.width
                    && j + _y < ignoring_obj.y + ignoring_obj.height) {
                    continue;
                }
                if (map_grid[i + _x + MAP_OFFSET_X, j + _y + MAP_OFFSET_Y] != obj.data.all_need_map_type
                    || road_byte_map.IsRoad(i + _x, j + _y)) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Overloads fill in a zero offset and an empty ignore rectangle.
    /// </summary>
    public virtual bool CheckObjectFit(CityObject obj, Rect ignoring_obj) {
		return CheckObjectFit(obj, ignoring_obj, 0, 0);
	}
	
	public virtual bool CheckObjectFit(CityObject obj) {
		return CheckObjectFit(obj, new Rect(0, 0, 0, 0), 0 ,0);
	}
	
	public virtual bool CheckObjectFitWithRoad(CityObject obj) {
		return CheckObjectFitWithRoad(obj, new Rect(0, 0, 0, 0), 0, 0);
	}
	
	/// <summary>
	/// A single cell fits only when it is off the locked expansions and its byte is exactly 0,
	/// whatever need type an object would have.
	/// </summary>
	public virtual bool CheckPointFit(int x, int y) {
        if (GJIsoMapExpansion.IsPointOnExpansion(expansions, x, y)) {
			return false;
		}
		if (map_grid[x + MAP_OFFSET_X, y + MAP_OFFSET_Y] != 0) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns decorations with the same bonus_type as obj whose radius reaches it.
	/// </summary>
	public virtual List<CODecoration> GetDecorLinkedToObj(CityObject obj) {
		List<CODecoration> result = new List<CODecoration>();
		
		foreach(CityObject dec_obj in map_decor.GetArray()) {
			CODecoration dec = ( CODecoration ) dec_obj;
			if(obj.bonus_type == dec.bonus_type && obj.IsObjectInArea(dec, dec.radius))
			{
				result.Add(dec);
			}
		}
		return result;
	}

    //ignore_charm - add bonus to charmed building
	public virtual void AddOrRemoveObjLinkedToDecor(CODecoration obj, List<CityObject> list_obj, int val) {
		// Keeps charmed decorations from changing bonuses.
		AddOrRemoveObjLinkedToDecor(obj, list_obj, val, false);
    }
    /// <summary>
    /// The sign of val selects the action for objects of the decoration's bonus_type. Positive:
    /// each object inside the radius gains the bonus and is linked. Negative: every matching object
    /// loses the bonus, whatever the radius, and nothing is unlinked. Zero: objects inside the
    /// radius are linked only. A charmed decoration adds or takes no bonus unless ignore_charm is
    /// set. Example: bonus 10 with val 1 raises a house in range from 0 to 10.
    /// </summary>
    public virtual void AddOrRemoveObjLinkedToDecor(CODecoration obj, List<CityObject> list_obj, int val, bool ignore_charm) {
		foreach(CityObject c_obj in list_obj.GetArray()) {
			if(obj.bonus_type == c_obj.bonus_type) {
				if(val < 0 || c_obj.IsObjectInArea(obj, obj.radius)) {
                    Debug.Log("Bonus change to obj = " + c_obj.GetCurBuildPhase().all_name + " value = " + val * obj.bonus);
					if(val > 0) {
						if(!obj.is_charmed || ignore_charm) { //charmed nature object do not add bonus
							c_obj.income_bonus += obj.bonus;
						}
						obj.linked_object.Add(c_obj);
					} else if(val < 0) {
						if(!obj.is_charmed || ignore_charm) {
							c_obj.income_bonus -= obj.bonus;
						}
					} else if(val == 0) {
						obj.linked_object.Add(c_obj);
					}
				}
			}
		}
	    Debug.Log("Bonus object = " + obj.linked_object.Count);
	}
	
	/// <summary>
	/// Labels farm, house, product and pophouse objects that have a nonzero bonus with text such as
	/// "+10%".
	/// </summary>
	public virtual void ShowAllBonus() {
		ShowListBonus(map_farm);
		ShowListBonus(map_house);
		ShowListBonus(map_product);
		ShowListBonus(map_pophouse);
	}
	
	/// <summary>
	/// Clears the label on every object in the same four lists, whether it had a bonus or not.
	/// </summary>
	public virtual void HideAllBonus() {
		HideListBonus(map_farm);
		HideListBonus(map_house);
		HideListBonus(map_product);
		HideListBonus(map_pophouse);
	}
	
	public virtual void HideListBonus(List<CityObject> list_obj) {
		foreach(CityObject c_obj in list_obj.GetArray()) {
			c_obj.SetText(string.Empty);
		}
	}
	
	public virtual void ShowListBonus(List<CityObject> list_obj) {
		foreach(CityObject c_obj in list_obj.GetArray()) {
			if(c_obj.income_bonus != 0) {
				c_obj.SetText("+" + c_obj.income_bonus + "%");
			}
		}
	}
	
	/// <summary>
	/// Recomputes each building's bonus from the decorations that currently reach it.
	/// </summary>
	public virtual void InitDecorationBonusForAllObj() {
		InitDecorationBonusForObjInList(map_house);
		InitDecorationBonusForObjInList(map_product);
        InitDecorationBonusForObjInList(map_farm);
        InitDecorationBonusForObjInList(map_pophouse);
	}
	
	public virtual void InitDecorationBonusForObjInList(List<CityObject> obj_list) {
		foreach(CityObject c_obj in obj_list.GetArray()) {
			c_obj.UpdateBonus(GetDecorLinkedToObj(c_obj));
		}
	}

	/// <summary>
	/// Returns a new container with the house, product, farm, decor, junk, pophouse, dummy and
	/// market objects, plus untyped ones when asked. Roads, blocks and moving objects are never
	/// included.
	/// </summary>
	public virtual ListOfCityObjects GetListOfAllObjects(bool add_untyped) {
		ListOfCityObjects result = new ListOfCityObjects();
		
		result.objs.InsertRange(result.objs.Count, map_house);
		result.objs.InsertRange(result.objs.Count, map_product);
        result.objs.InsertRange(result.objs.Count, map_farm);
		result.objs.InsertRange(result.objs.Count, map_decor);
		result.objs.InsertRange(result.objs.Count, map_junk);
		result.objs.InsertRange(result.objs.Count, map_pophouse);
		result.objs.InsertRange(result.objs.Count, map_dummy);
		result.objs.InsertRange(result.objs.Count, map_market);
		if(add_untyped) result.objs.InsertRange(result.objs.Count, map_untyped);
		
		return result;
	}

	//special_condition is a Callable that accepts CityObject as a parameter and returns boolean
	public virtual CityObject FindObjectOfType(int type, List<int> list_of_ids, ICallable special_condition) {
		// Returns the object nearest the camera, by the position of its first sprite, among those
		// of the given type. Ids are filtered when list_of_ids is non-empty, and a predicate can
		// filter further. For T_ANY_TYPE a list naming the castle id returns the castle field at
		// once. The type must be one of the listed constants, or searching_list stays null.
		// Returns null when nothing qualifies.
		CityObject result = null;
		ListOfCityObjects searching_list = null;
		bool special_cond_found = special_condition != null;

		if (type == CityObject.T_HOUSE) {
			searching_list = cos_house;
		} else if (type == CityObject.T_PRODUCT) {
			searching_list = cos_product;
		} else if (type == CityObject.T_FARM) {
			searching_list = cos_farm;
		} else if (type == CityObject.T_DECOR) {
			searching_list = cos_decor;
		} else if (type == CityObject.T_JUNK) {
			searching_list = cos_junk;
		} else if (type == CityObject.T_TERR_EXPANSION) {
			searching_list = cos_block;
		} else if (type == CityObject.T_ROAD) {
			searching_list = cos_road;
		} else if (type == CityObject.T_POPHOUSE) {
			searching_list = cos_pophouse;
		} else if (type == CityObject.T_UNTYPED) {
			searching_list = cos_untyped;
		} else if (type == CityObject.T_DUMMY) {
			searching_list = cos_dummy;
		} else if (type == CityObject.T_MARKET) {
			searching_list = cos_market;
		} else if (type == CityObject.T_ANY_TYPE) {
			searching_list = GetListOfAllObjects(false);
			if(list_of_ids != null && list_of_ids.Contains(CityObject.CASTLE_CO_ID)) {
				return castle;
			}
		}

		float lgth = 9999999;
		int min_i = -1;
		int count = searching_list.objs.Count;
		Vector2 camera_xy = GJScreenCore.GetMainCameraXY();

		bool check_id = list_of_ids != null && list_of_ids.Count != 0;
		for(int i = 0; i < count; i++) {
			CityObject obj = searching_list.objs[i];
			if(check_id && !list_of_ids.Contains(obj.id)) {
				continue;
			}
			// The predicate is a Boo callable that gets the object and must return a boolean.
			if(special_cond_found && !( ( bool ) special_condition.Call(new object[] { obj } ) )) {
				continue;
			}
			// Objects without sprites have no position to compare and are never chosen; on equal
			// distance the earlier one is kept.
			if(obj.spr.Count > 0) {
				float new_lgth = new Vector2(obj.spr[0].transform.position.x - camera_xy.x, obj.spr[0].transform.position.y - camera_xy.y).magnitude;
                if (!(new_lgth >= lgth))
                {
                    lgth = new_lgth;
                    min_i = i;
                    result = obj;
                }
			}
		}

        Debug.Log("FindObjectOfType(" + type + "): " + result);
		return result;
	}
	
	/// <summary>
	/// Overloads pass no predicate, or wrap a single id into the id list.
	/// </summary>
	public virtual CityObject FindObjectOfType(int type, List<int> list_of_ids) {
		return FindObjectOfType(type, list_of_ids, null);
	}
	
	public virtual CityObject FindObjectOfType(int type) {
		return FindObjectOfType(type, null);
	}

	public virtual CityObject FindObjectOfType(int type, int id, ICallable special_condition) {
		List<int> search_id = new List<int>();
		search_id.Add(id);
		return FindObjectOfType(type, search_id, special_condition);
	}

	public virtual CityObject FindObjectOfType(int type, int id) {
		return FindObjectOfType(type, id, null);
	}

	public virtual CityObject PlaceObject(GJIsoObjectPlaced o) {
		return PlaceObject(o, -1);
	}

	public virtual CityObject PlaceObject(GJIsoObjectPlaced o, int build_phase) {
		return PlaceObject(o, build_phase, true);
	}
	
	public virtual CityObject PlaceObject(GJIsoObjectPlaced o, int build_phase, bool do_reinit_saved) {
        return PlaceObject(o, build_phase, do_reinit_saved, true);
    }

	/// <summary>
	/// Creates the object for a placed record and files it in its type's list. Ids without game
	/// data become untyped objects. Others branch on the data's all_type, with build_step taken
	/// from build_phase, or from o.def_phase when it is -1. A data type with no branch creates
	/// nothing and returns null. Grass ids return null while the optimization is on. The quest
	/// trigger fires only for objects with data when both do_reinit_saved and count_trigger are
	/// set.
	/// </summary>
	public virtual CityObject PlaceObject(GJIsoObjectPlaced o, int build_phase, bool do_reinit_saved, bool count_trigger) {
		CityObjectData cod = MainGame.game_data.GetCOD(o.obj_id);

        // The grass test comes after the data lookup but before anything is created or marked
        // dirty.
        if (DO_GRASS_OPTIMIZATION && (o.obj_id == 1000 || o.obj_id == 1001)) {
            return null;
        }

        CityObject co = null;
		if(cod == null) {
			CityObject test_obj = CityObject.CreateCObyType(o);
			map_untyped.Add(test_obj);
            if (do_reinit_saved)
            {
                test_obj.ReInitSavedObject(this);
            }
            co = test_obj;
		} else {
			if (cod.all_type == CityObject.T_HOUSE) {
                    COHouse o_h = CityObject.CreateCObyType(o) as COHouse;
					// Example: build_phase -1 with def_phase 2 gives build_step 2, while
					// build_phase 0 forces 0.
					o_h.build_step = build_phase == -1 ? o.def_phase : build_phase;
					map_house.Add(o_h);
					if(do_reinit_saved) o_h.ReInitSavedObject(this);
					cos_house.SetDirty();
					co = o_h;
					// Buildings not yet ready lose their particle effects right away.
					if(!co.is_build_ready) co.KillParticleEffects();
			} else if (cod.all_type == CityObject.T_POPHOUSE) {
					COPopHouse o_ph = CityObject.CreateCObyType(o) as COPopHouse;
					o_ph.build_step = build_phase == -1 ? o.def_phase : build_phase;
					map_pophouse.Add(o_ph);
					if(do_reinit_saved) o_ph.ReInitSavedObject(this);
					cos_pophouse.SetDirty();
					co = o_ph;
					if(!co.is_build_ready) co.KillParticleEffects();
			} else if (cod.all_type == CityObject.T_PRODUCT) {
					COProduct o_p = CityObject.CreateCObyType(o) as COProduct;
					o_p.build_step = build_phase == -1 ? o.def_phase : build_phase;
					map_product.Add(o_p);
					if(do_reinit_saved) o_p.ReInitSavedObject(this);
					cos_product.SetDirty();
					co = o_p;
					if(!co.is_build_ready) co.KillParticleEffects();
			} else if (cod.all_type == CityObject.T_MARKET) {
					COMarket o_m = CityObject.CreateCObyType(o) as COMarket;
					o_m.build_step = build_phase == -1 ? o.def_phase : build_phase;
					map_market.Add(o_m);
					if(do_reinit_saved) o_m.ReInitSavedObject(this);
					cos_market.SetDirty();
					co = o_m;
					if(!co.is_build_ready) co.KillParticleEffects();
			} else if (cod.all_type == CityObject.T_FARM) {
                    COFarm o_f = CityObject.CreateCObyType(o) as COFarm;
					o_f.build_step = build_phase == -1 ? o.def_phase : build_phase;
                    map_farm.Add(o_f);
					if(do_reinit_saved) o_f.ReInitSavedObject(this);
					cos_farm.SetDirty();
					co = o_f;
			} else if (cod.all_type == CityObject.T_DECOR) {
					CODecoration o_dec = CityObject.CreateCObyType(o) as CODecoration;
					o_dec.build_step = build_phase == -1 ? o.def_phase : build_phase;
					map_decor.Add(o_dec);
					if(do_reinit_saved) o_dec.ReInitSavedObject(this);
					cos_decor.SetDirty();
					co = o_dec;
			} else if (cod.all_type == CityObject.T_DUMMY) {
					CODummy dum_obj = CityObject.CreateCObyType(o) as CODummy;
					dum_obj.build_step = build_phase == -1 ? o.def_phase : build_phase;
					map_dummy.Add(dum_obj);
					if(do_reinit_saved) dum_obj.ReInitSavedObject(this);
					cos_dummy.SetDirty();
					co = dum_obj;
			} else if (cod.all_type == CityObject.T_JUNK) {
					COJunk o_junk = CityObject.CreateCObyType(o) as COJunk;
					o_junk.build_step = build_phase == -1 ? o.def_phase : build_phase;
                    // Junk with a nonzero lifetime in its data gets an expiry of now plus that
                    // lifetime; zero leaves dissappear_time unchanged.
                    if (cod.junk_dissappear_time != 0) o_junk.dissappear_time = GJCommon.current_timestamp + cod.junk_dissappear_time;
					map_junk.Add(o_junk);
					if(do_reinit_saved) o_junk.ReInitSavedObject(this);
					cos_junk.SetDirty();
					co = o_junk;
			} else if (cod.all_type == CityObject.T_ROAD) {
					CORoad o_road = CityObject.CreateCObyType(o) as CORoad;
					o_road.build_step = build_phase == -1 ? o.def_phase : build_phase;
					map_road.Add(o_road);
					if(do_reinit_saved) o_road.ReInitSavedObject(this);
					cos_road.SetDirty();
					co = o_road;
			} else if (cod.all_type == CityObject.T_TERR_EXPANSION) {
                    // With particle fog off, this one data id is rewritten to the fog object id
                    // from prefs before the block is created.
                    if (!MainGame.prefs.particle_fog_of_war && cod.all_id == 9104)
                    {
                        cod.all_id = MainGame.prefs.fog_of_war_co_id;
                    }

					COExpansion o_block = CityObject.CreateCObyType(o) as COExpansion;
					map_block.Add(o_block);
					if(do_reinit_saved) o_block.ReInitSavedObject(this);
					co = o_block;
			}
            if (do_reinit_saved)
            {
                if (count_trigger) MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_PLACE_BUILDING, o.obj_id);
            }
        }

        // The player is marked dirty for every call that passes the grass check, including untyped
        // objects.
        MainGame.player.SetDirty();
		if(o.def_charmed) co.Charm();
		
		return co;
	}
	
	/// <summary>
	/// Adds to the road list only; it neither marks the list dirty nor writes the road map.
	/// </summary>
	public virtual void PlaceRoad(CORoad obj_road) {
		map_road.Add(obj_road);
	}

    /// <summary>
    /// Looks up the cell and its four neighbours in the road map and pairs each road cell with its
    /// CORoad. A value can be null when the road map and the road list disagree.
    /// </summary>
    public virtual Dictionary<Vector2, CORoad> GetRoadNearXY(int x, int y)
    {
        Dictionary<Vector2, CORoad> reuslt = new Dictionary<Vector2, CORoad>();
		if (road_byte_map.IsOldRoad(x, y)) reuslt.Add(new Vector2(x, y), GetRoadUnderXY(x, y));
        if (road_byte_map.IsOldRoad(x - 1, y)) reuslt.Add(new Vector2(x - 1, y), GetRoadUnderXY(x - 1, y));
        if (road_byte_map.IsOldRoad(x, y - 1)) reuslt.Add(new Vector2(x, y - 1), GetRoadUnderXY(x, y - 1));
        if (road_byte_map.IsOldRoad(x + 1, y)) reuslt.Add(new Vector2(x + 1, y), GetRoadUnderXY(x + 1, y));
        if (road_byte_map.IsOldRoad(x, y + 1)) reuslt.Add(new Vector2(x, y + 1), GetRoadUnderXY(x, y + 1));
		return reuslt;
    }

    /// <summary>
    /// Linear scan of the road list on the _x/_y fields; null when no road is there.
    /// </summary>
    public virtual CORoad GetRoadUnderXY(int x, int y)
    {
		foreach (CityObject c_obj in map_road.GetArray()) {
			CORoad road = ( CORoad ) c_obj;
			if(road._x == x && road._y == y) {
				return road;
            }
        }
        return null;
    }

    public virtual void MakeRoadsDirty() {
        cos_road.SetDirty();
    }

	/// <summary>
	/// Removes an object from the list for its co_type and marks that list dirty. Building types
	/// also drop their variant id once no object with that id remains; the removal comes first, so
	/// the count no longer includes this object. A road also clears its road-map cell and reshapes
	/// neighbouring roads. KillMe runs in every case, including unknown types.
	/// </summary>
	public virtual void RemoveObject(CityObject co_obj) {
        co_obj.RemUsingFr();
        if (co_obj.co_type == CityObject.T_HOUSE) {
				map_house.Remove(co_obj as COHouse);
                TryRemBuildingVariant(co_obj.data.all_id);
                cos_house.SetDirty();
        } else if (co_obj.co_type == CityObject.T_POPHOUSE) {
				map_pophouse.Remove(co_obj as COPopHouse);
				// Pophouses supply population, so removing one triggers the population update.
				MainGame.player.OnPopulationChange();
                TryRemBuildingVariant(co_obj.data.all_id);
                cos_pophouse.SetDirty();
        } else if (co_obj.co_type == CityObject.T_PRODUCT) {
				map_product.Remove(co_obj as COProduct);
                TryRemBuildingVariant(co_obj.data.all_id);
                cos_product.SetDirty();
        } else if (co_obj.co_type == CityObject.T_MARKET) {
				map_market.Remove(co_obj as COMarket);
                TryRemBuildingVariant(co_obj.data.all_id);
                cos_market.SetDirty();
        } else if (co_obj.co_type == CityObject.T_FARM) {
                map_farm.Remove(co_obj as COFarm);
                TryRemBuildingVariant(co_obj.data.all_id);
                cos_farm.SetDirty();
        } else if (co_obj.co_type == CityObject.T_JUNK) {
				map_junk.Remove(co_obj as COJunk);
				cos_junk.SetDirty();
        } else if (co_obj.co_type == CityObject.T_UNTYPED) {
				map_untyped.Remove(co_obj);
				cos_untyped.SetDirty();
        } else if (co_obj.co_type == CityObject.T_TERR_EXPANSION) {
				map_block.Remove(co_obj);
				cos_block.SetDirty();
        } else if (co_obj.co_type == CityObject.T_DECOR) {
				map_decor.Remove(co_obj);
                TryRemBuildingVariant(co_obj.data.all_id);
                cos_decor.SetDirty();
        } else if (co_obj.co_type == CityObject.T_DUMMY) {
				map_dummy.Remove(co_obj);
                TryRemBuildingVariant(co_obj.data.all_id);
                cos_dummy.SetDirty();
        } else if (co_obj.co_type == CityObject.T_ROAD) {
				road_byte_map.RemRoadAtCoord(( int ) co_obj.x, ( int ) co_obj.y);
                    
                // Neighbours are reshaped after the cell is cleared, so their new shapes no longer
                // join the removed piece.
                Dictionary<Vector2, CORoad> reroad = GetRoadNearXY(( int ) co_obj.x, ( int ) co_obj.y);
                foreach (CORoad road in reroad.Values.GetArray()) {
                    MainGame.road_mask.GetRoad(road, road_byte_map);
                }

				map_road.Remove(co_obj);
				cos_road.SetDirty();
        } else {
				UnityEngine.Debug.LogWarning("RemoveObject of unknown type = " + co_obj.co_type);
        }
	    co_obj.KillMe();
	} 

    /// <summary>
    /// The single-id overload passes upgrade 0, which counts every object with that id.
    /// </summary>
    public virtual int GetObjectCountOnMap(int id)
    {
        return GetObjectsOnMap(id, 0).Count;
    }
    public virtual int GetObjectCountOnMap(int id, int upgrade)
    {
        return GetObjectsOnMap(id, upgrade).Count;
    }
    public virtual List<CityObject> GetObjectsOnMap(int id) {
        return GetObjectsOnMap(id, 0, -1, true);
    }
    public virtual List<CityObject> GetObjectsOnMap(int id, int upgrade) {
        return GetObjectsOnMap(id, upgrade, -1, true);
    }
    /// <summary>
    /// Collects objects with the given id from the list matching its data type; an id without data
    /// searches the untyped list. For houses, pophouses, products, farms and junk, only_phase -1
    /// disables the phase filter; otherwise phase_more_or_equal keeps build_step &gt;= only_phase
    /// and false keeps only equal steps. Houses, pophouses, products and farms also need
    /// cur_upgrade &gt;= upgrade unless upgrade is 0. Example: only_phase 2 with
    /// phase_more_or_equal true keeps steps 2 and 3.
    /// </summary>
    public virtual List<CityObject> GetObjectsOnMap(int id, int upgrade, int only_phase, bool phase_more_or_equal) {
        List<CityObject> result = new List<CityObject>();

        CityObjectData c_cod = MainGame.game_data.GetCOD(id);
        if (c_cod == null) {
            foreach (CityObject obj in map_untyped.GetArray()) {
                if (obj.id == id) {
                    result.Add(obj);
                }
            }
            return result;
        }
		
        int upting;
		if (c_cod.all_type == CityObject.T_HOUSE) {
			foreach (COHouse obj_h in map_house.GetArray()) {
                if (obj_h.id != id)
                {
                    continue;
                }
                if (only_phase != -1 && ((phase_more_or_equal && obj_h.build_step < only_phase) || (!phase_more_or_equal && obj_h.build_step != only_phase)))
                {
                    continue;
                }

                if (upgrade == 0) {
                    result.Add(obj_h);
                    continue;
                }
                if (obj_h.cur_upgrade >= upgrade)
                {
                    result.Add(obj_h);
                }
			}
		} else if (c_cod.all_type == CityObject.T_POPHOUSE) {
			foreach (COPopHouse obj_h in map_pophouse.GetArray()) {
				upting = obj_h.upgrading ? 1 : 0;
                if (obj_h.id != id)
                {
                    continue;
                }
                if (only_phase != -1 && ((phase_more_or_equal && obj_h.build_step < only_phase) || (!phase_more_or_equal && obj_h.build_step != only_phase)))
                {
                    continue;
                }

                if (upgrade == 0) {
                    result.Add(obj_h);
                    continue;
                }
                if (obj_h.cur_upgrade >= upgrade) {
                    result.Add(obj_h);
                }
			}
		} else if (c_cod.all_type == CityObject.T_PRODUCT) {
			foreach (COProduct obj_h in map_product.GetArray()) {
				upting = obj_h.upgrading ? 1 : 0;
                if (obj_h.id != id)
                {
                    continue;
                }
                if (only_phase != -1 && ((phase_more_or_equal && obj_h.build_step < only_phase) || (!phase_more_or_equal && obj_h.build_step != only_phase)))
                {
                    continue;
                }

                if (upgrade == 0) {
                    result.Add(obj_h);
                    continue;
                }
                if (obj_h.cur_upgrade >= upgrade) {
                    result.Add(obj_h);
                }
			}
		} else if (c_cod.all_type == CityObject.T_FARM) {
                foreach (COFarm obj_h in map_farm.GetArray()) {
	                upting = obj_h.upgrading ? 1 : 0;
	                if (obj_h.id != id)
	                {
	                    continue;
	                }
	                if (only_phase != -1 && ((phase_more_or_equal && obj_h.build_step < only_phase) || (!phase_more_or_equal && obj_h.build_step != only_phase)))
	                {
	                    continue;
	                }

	                if (upgrade == 0) {
	                    result.Add(obj_h);
	                    continue;
	                }
	                if (obj_h.cur_upgrade >= upgrade) {
	                    result.Add(obj_h);
	                }
    			}
		} else if (c_cod.all_type == CityObject.T_DECOR) {
			foreach (CODecoration obj_h in map_decor.GetArray()) {
                if (obj_h.id == id)
                {
                    result.Add(obj_h);
                }
            }
		} else if (c_cod.all_type == CityObject.T_MARKET) {
			foreach (COMarket obj_h in map_market.GetArray()) {
				if (obj_h.id == id)
				{
					result.Add(obj_h);
				}
			}
		} else if (c_cod.all_type == CityObject.T_DUMMY) {
			foreach (CODummy obj_h in map_dummy.GetArray()) {
                if (obj_h.id == id)
                {
                    result.Add(obj_h);
                }
            }
			// Dummy ids are also looked for among untyped objects.
			foreach (CityObject obj in map_untyped.GetArray()) {
                if (obj.id == id)
                {
                    result.Add(obj);
                }
            }
		} else if (c_cod.all_type == CityObject.T_JUNK) {
			foreach (COJunk obj_h in map_junk.GetArray()) {
                if (only_phase != -1 && ((phase_more_or_equal && obj_h.build_step < only_phase) || (!phase_more_or_equal && obj_h.build_step != only_phase)))
                {
                    continue;
                }
                if (obj_h.id == id)
                {
                    result.Add(obj_h);
                }
            }
		}

		return result;
	}
	
	/// <summary>
	/// Creates the preview object shown while the player picks a spot. It refreshes the grids,
	/// builds the object with ignore_rules set and adds it to the game without putting it in any
	/// map list. Decorations also show their bonus radius. Returns null with an error log when the
	/// id has no game data.
	/// </summary>
	public virtual CityObject PlaceBuildingObject(GJIsoObjectPlaced o) {
        BuildGrid.Show();
        FillGridMap();

		CityObjectData cod = MainGame.game_data.GetCOD(o.obj_id);
		
		if(cod == null) {
			UnityEngine.Debug.LogError("PlaceBuildingObject id = " + o.obj_id + " not found in game data");
            return null;
		}
		
		CityObject co = CityObject.CreateCObyType(o);
        co.ignore_rules = true;
        MainGame.me.AddObject(co);
		co.co = GJIsoEngineBase.GetGJIsoObject(o.obj_id);
		co.data = cod;

		co.Create();
        co.SwitchToBuildingAnimation();
        if (cod.all_type == CityObject.T_DECOR)
        {
                BonusGrid.Show();
                BonusGrid.SetBonusRange(cod.decor_rad);
        }
		
        GameGUI.CreateBuildHouseGrid(co);
        
		return co;   
    }

    /// <summary>
    /// Looks for the nearest spot where the building preview fits, spiralling outward ring by ring.
    /// At most (2*rad+1)^2 offsets are tried. Ring 1 visits, in order, (1,0), (1,-1), (0,-1),
    /// (-1,-1), (-1,0), (-1,1), (0,1) and (1,1) around the start. Returns the first fitting
    /// position, or the preview's own position when none fits.
    /// </summary>
    public virtual Vector2 GetXYAvale(int rad) {
        Rect tt = new Rect(0, 0, 0, 0);
        Vector2 result ;
        result = default(Vector2);
        int step = rad * 2 + 1;
        int all = step * step;
        int tx = 0, ty = 0, stepx = 0, cur = 0;

        for (int i = 0; i < all; i++)
        {
            if (CheckObjectFit(MainGame.building_object, tt, tx, ty))
            {
                return new Vector2(MainGame.building_object.x, MainGame.building_object.y) + new Vector2(tx, ty);
            }
            else
            {
                // A finished ring (4*stepx cells) moves to the next ring's corner at (+1, +1), and
                // each side of the new ring is 2 cells longer.
                if (cur >= stepx * 4)
                {
                    tx += 1;
                    ty += 1;
                    stepx += 2;
                    cur = 0;
                }
                // cur / stepx selects the side being walked: 0 moves up in y, 1 left in x, 2 down
                // in y, 3 right in x.
                switch ((int) Mathf.Floor(cur * 1.0f / stepx))
                {
                    case 0:
						ty -= 1;
                        break;
                    case 1:
						tx -= 1;
                        break;
                    case 2:
						ty += 1;
                        break;
                    case 3:
						tx += 1;
                        break;
                }
            }
			cur += 1;
        }
		
		return new Vector2(MainGame.building_object.x, MainGame.building_object.y);
    }
    
    /// <summary>
    /// Moving objects go only into cos_moving: they are never painted into the grids and never
    /// saved.
    /// </summary>
    public virtual CityObject PlaceMovingObject(int obj_id, Vector2 pos, int obj_type) {
		GJIsoObjectPlaced o = new GJIsoObjectPlaced(obj_id, obj_type, ( int ) pos.x, ( int ) pos.y);
         
        CityObject co = CityObject.CreateCObyType(o);
        map_moving_objs.Add(co);
        co.ReInitSavedObject(this);
        return co;
    }
    
    public virtual CityObject PlaceBuilding(CityObjectData obj_to_place, Vector3 pos, bool finish_build, int build_step) {
        return PlaceBuilding(obj_to_place, pos, finish_build, build_step, true);
    }
    /// <summary>
    /// pos.z carries the rotation. With finish_build the object is placed for real, any pending
    /// road plan is built and dropped, and walking characters are recalculated. Otherwise a preview
    /// is created and set as the current building object, and the building state is entered unless
    /// the inventory building state is already active.
    /// </summary>
    public virtual CityObject PlaceBuilding(CityObjectData obj_to_place, Vector3 pos, bool finish_build, int build_step, bool count_trigger) {
		GJIsoObjectPlaced o = new GJIsoObjectPlaced(obj_to_place.all_id, obj_to_place.all_type, ( int ) pos.x, ( int ) pos.y);
        Debug.Log("PlaceBuilding build_step = " + build_step);
        CityObject co = null;
		o.rotation = ( int ) pos.z;
		if(finish_build) {
			co = PlaceObject(o, build_step, true, count_trigger);
			
            if (road_builder != null) {
                road_builder.BuildAllRoads();
                road_builder = null;
            }
			WalkingChars.Recalc();
		} else {
            if (!MainGame.IfGlobalStateIs(MainGame.GSTATE_INV_BUILDING)) {
    			MainGame.SetGlobalState(MainGame.GSTATE_OBJ_BUILDING);
    		}
            
			co = PlaceBuildingObject(o);
			MainGame.SetBuildingObject(co);
		}
		
		return co;
	}
	
	public virtual CityObject PlaceBuilding(CityObjectData obj_to_place, Vector3 pos, bool finish_build) {
		return PlaceBuilding(obj_to_place, pos, finish_build, -1);
	}

	public virtual CityObject PlaceBuilding(CityObjectData obj_to_place, Vector3 pos) {
		return PlaceBuilding(obj_to_place, pos, true, -1);
	}

	/// <summary>
	/// True when an expansion with that id is still in the locked list.
	/// </summary>
	public virtual bool ExpansionOnMap(int id) {
        foreach (var exp in expansions.GetArray() ) {
			if(exp.id == id) {
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Exposes the live grid array, which is null until ClearGrids has run.
	/// </summary>
	public virtual byte[,] map_fill_grid {
		get { return map_grid; }
	}

	/// <summary>
	/// No bounds check is made: x and y must lie within -70..441 to index the array.
	/// </summary>
	public virtual bool IsFreeToWalk(int x, int y) {
		return map_walk[x + MAP_OFFSET_X, y + MAP_OFFSET_Y] == 0;
	}

    public virtual bool IsRoadAt(int x, int y)
    {
        return road_byte_map.IsRoad(x, y);
    }

    public virtual byte GetMapGridXY(int x, int y)
    {
        return map_grid[x + MAP_OFFSET_X, y + MAP_OFFSET_Y];
    }

    /// <summary>
    /// Counts zero cells row by row over the inclusive rectangle min_coord..max_coord. Example: min
    /// (0,0) and max (1,1) checks 4 cells.
    /// </summary>
    public virtual int GetFreePlaceUnderExpansion(CityExpansionData exp) {
	    int result = 0;
		int cur_x = ( int ) exp.min_coord.x;
		int cur_y = ( int ) exp.min_coord.y;

	    while (cur_y <= exp.max_coord.y)
		{
		    if (map_grid[cur_x + MAP_OFFSET_X, cur_y + MAP_OFFSET_Y] == 0)
		    {
		        result += 1;
		    }

		    cur_x += 1;
		    if (cur_x > exp.max_coord.x)
		    {
		        cur_x = ( int ) exp.min_coord.x;
		        cur_y += 1;
		    }
		}
	    
	    return result;
	}
	
	/// <summary>
	/// Instantiates a 50x50 block of translucent green cell sprites at isometric positions for map
	/// cells (-j, -i); the map keeps no reference to them.
	/// </summary>
	public virtual void DrawMapGrid() {
		
		GJIsoEngine parent = GJIsoEngine.GetMe();
		exAtlas world_atlas = GJIsoEngineBase.atlas_dict["world_cell_build_1x1"];
		int test_sprite = world_atlas.GetIndexByName("world_cell_build_1x1");
		
		for(int i = 0; i < 50; i++) {
			for(int j = 0; j < 50; j++) {
				Vector2 pos = parent.GetIsoCoords(-j, -i);
				GameObject test_obj = ( GameObject ) UnityEngine.Object.Instantiate(GJIsoEngine.sprite_prefab, new Vector3(pos.x, pos.y, 0), Quaternion.Euler(Vector3.zero));
				exSprite spr = ( exSprite ) test_obj.GetComponent("exSprite");
				spr.SetSprite(world_atlas, test_sprite, false);
				spr.color = new Color(0.3f, 1, 0.3f, 0.5f);
			}
		}
	}

	/// <summary>
	/// Counts junk cells in an area. It zeroes map_grid, paints only junk, counts nonzero cells and
	/// then repaints everything with FillGridMap. Both loops include their upper bound, so a 4x4
	/// area scans 5x5 cells.
	/// </summary>
	public virtual int GetExpansionJunks(CityExpansionData exp) {
		var parent = this;
		ClearGrids(true, false);
		parent.FillGridMapFromList(map_junk);
        
        int result = 0;
		for(int i = exp.x; i <= exp.x + exp.width; i++) {
			for(int j = exp.y; j <= exp.y + exp.height; j++) {
				if(map_grid[i + MAP_OFFSET_X, j + MAP_OFFSET_Y] != 0) result++;
			}
		}
		
		FillGridMap();
		return result;
	}
	
	/// <summary>
	/// Walks the junk object across the area row by row until CheckObjectFitWithRoad accepts its
	/// spot, moving the object itself as it goes. The search stops on a fit, on returning to the
	/// start, or after 1000 steps. Failure returns (-100500, 0), which GenerateJunk tests for. A
	/// start below min_coord on either axis is reset to the min corner.
	/// </summary>
	public virtual Vector2 FindFreePlaceFoJunk(CityExpansionData exp, COJunk co_junk) {
	    Vector2 start_pos = new Vector2(co_junk.x, co_junk.y);

        if (start_pos.x < exp.min_coord.x || start_pos.y < exp.min_coord.y)
        {
            start_pos.x = exp.min_coord.x;
            start_pos.y = exp.min_coord.y;
        }
        bool coord_not_incrementet = false;
		
		int count = 0;
		while(true) {
			count += 1;
            if (CheckObjectFitWithRoad(co_junk))
            {
                return new Vector2(co_junk.x, co_junk.y);
            }
            else
            {
                co_junk.IncrementX();
			    // Past the last column that fits the object's width, x wraps to min and y steps
			    // on; past the last row, y wraps to min as well.
			    if(co_junk.x > exp.max_coord.x - co_junk.size_x) {
				    co_junk.easy_x = exp.min_coord.x;
				    co_junk.IncrementY();
                    if (co_junk.y > exp.max_coord.y - co_junk.size_y)
                    {
                        co_junk.easy_y = exp.min_coord.y;
					}
				}
				
				// Coming back to the starting cell means the whole area was tried.
				coord_not_incrementet = co_junk.x == start_pos.x && co_junk.y == start_pos.y;
            }
            if (count > 1000)
            {
                UnityEngine.Debug.LogError("Too many junk steps! step = " + count + ", co_junk: " + co_junk.x + ", " + co_junk.y + 
                    ", junk_size: " + co_junk.size_x + ", " + co_junk.size_y + ", exp: (" + exp.max_coord.x + ", " + exp.max_coord.y +
                    ")..(" + exp.min_coord.x + ", " + exp.min_coord.y + ")" + ", start_pos: " + start_pos);
                break;
            }
            if (coord_not_incrementet)
			{
				break;
			}
		}
		
		Debug.Log("no place");
		return new Vector2(-100500, 0);
	}

    /// <summary>
    /// Example: castle level 0 gives "castle_1".
    /// </summary>
    public virtual string GetCastleAtlasName()
	{
		return "castle_" + (MainGame.player.cur_castle_lvl + 1);
	}

    /// <summary>
    /// Untyped and moving objects have no availability cache refreshed here.
    /// </summary>
    public virtual void RefreshAvailabilityCache()
    {
        cos_block.RefreshAvailabilityCache();
        cos_decor.RefreshAvailabilityCache();
        cos_farm.RefreshAvailabilityCache();
        cos_house.RefreshAvailabilityCache();
        cos_junk.RefreshAvailabilityCache();
        cos_market.RefreshAvailabilityCache();
        cos_product.RefreshAvailabilityCache();
        cos_road.RefreshAvailabilityCache();
        cos_pophouse.RefreshAvailabilityCache();
        cos_dummy.RefreshAvailabilityCache();
	}
    
    /// <summary>
    /// param is "id [count]"; without a count every object of that id is taken. Objects are visited
    /// in list order, and already charmed ones still count toward the limit, so "42 3" charms
    /// whichever of the first three matches are not yet charmed.
    /// </summary>
    public virtual void CharmCO(string param)
    {
		string[] r_param = param.Split(" "[0]);
		int co_id = int.Parse(r_param[0]);
		int co_count = 99999999;
		if(r_param.Length > 1)
			co_count = int.Parse(r_param[1]);
        List<CityObject> obj_list = null;
        obj_list = GetObjectsOnMap(co_id);
		
		int count = 0;
        foreach(CityObject c in obj_list.GetArray())
        {
			if(!c.is_charmed ) {
				c.Charm();
			}
            count += 1;
            if (count >= co_count) break;
        }
		
    }

	/// <summary>
	/// Replaces objects of from_id with new_id at new_build_phase, optionally filtered by old build
	/// phase and capped by max_count (-1 for no cap). With use_fx the call only plays the change
	/// effect on every match and schedules itself after 3.5 with use_fx false, which does the real
	/// swap. Rotation carries over unless the new object has fewer rotations, in which case it
	/// becomes 0. New ids without data become untyped objects.
	/// </summary>
	public virtual void ChangeCO(int from_id, int new_id, int new_build_phase, int old_build_phase, int max_count, bool more_or_eq, bool use_fx) {
		List<CityObject> co_list = null;
        if (old_build_phase != -1) co_list = GetObjectsOnMap(from_id, 0, old_build_phase, more_or_eq);
        else co_list = GetObjectsOnMap(from_id);
		
		int m_count = 0;
		int cob_angle = 0;
        int ob_upting = 0;
        GJIsoObject egio = GJIsoEngineBase.GetGJIsoObject(new_id);

        Debug.Log("ChangeCO " + from_id + " -> " + new_id + " (build_step = " + new_build_phase + "). Total " + co_list.Count + " objects, use_fx = " + use_fx);
        foreach(CityObject obj in co_list.GetArray())
        {
            // The effect pass continues before the cap check, so every matched object shows the
            // effect.
            if (use_fx)
            {
                obj.DrawBuildChangeFX();
                continue;
            }
            
            ob_upting = obj.cur_upgrade;

			RemoveObject(obj);

            CityObjectData nw_CityOD = MainGame.game_data.GetCOD(new_id);
            if (nw_CityOD == null) {
				GJIsoObjectPlaced o = new GJIsoObjectPlaced(new_id, CityObject.T_UNTYPED, ( int ) obj.x, ( int ) obj.y);
				cob_angle = obj.rotation;

                if(cob_angle >= egio.rotations.Count) cob_angle = 0;
				o.rotation = cob_angle;
				CityObject nw_object = null;
                nw_object = PlaceObject(o, new_build_phase);
                if (use_fx) nw_object.DrawBuildChangeFX();
			} else {
                cob_angle = obj.rotation;
                if(cob_angle >= egio.rotations.Count) cob_angle = 0;
                // Finished placement with count_trigger false, so swaps do not advance placement
                // quests.
                CityObject nw_CityO = PlaceBuilding(nw_CityOD, new Vector3(obj.x, obj.y, cob_angle), true, new_build_phase, false);
			}

            if (max_count > -1) {
				++m_count;
				if(m_count >= max_count)
                    break;
			}
		}

        if (use_fx) GJTimer.AddTimer(3.5f, new CallableAction(delegate
        {
            ChangeCO(from_id, new_id, new_build_phase, old_build_phase, max_count, more_or_eq, false);
        }));
        else GJIsoEngine.Sort();
    }

	/// <summary>
	/// Parses "old new phase [op+oldphase] [max]". Example: "10 11 2 &gt;=3 5" turns up to 5 id-10
	/// objects with build_step &gt;= 3 into id 11 at phase 2, while "==3" matches step 3 only.
	/// Fewer than 3 fields logs an error, and any parse exception is caught and logged.
	/// </summary>
	public virtual void ChangeCO(string param, bool use_fx) {
		string[] param_list = param.Split(" "[0]);
		if(param_list.Length < 3) {
            UnityEngine.Debug.LogError("Error parsing ChangeCO command: " + param);
			return;
		}
		try {
			int old_id = int.Parse(param_list[0]);
			int new_id = int.Parse(param_list[1]);
			int new_build_phase = int.Parse(param_list[2]);
			int old_build_phase = -1;
			int max_count = -1;
            bool more_or_eq = false;

            if (param_list.Length >= 4)
            {
                // The first two characters are the operator; an unknown one is logged, more_or_eq
                // stays false, and the rest is still parsed as the phase.
                string c_symb = param_list[3].Substring(0, 2);
                if (c_symb == "==")
                {
                    more_or_eq = false;
                }
                else if (c_symb == ">=")
                {
                    more_or_eq = true;
                }
                else
                {
                    UnityEngine.Debug.LogError("wrong parameter: " + param_list[3]);
                }
                param_list[3] = param_list[3].Substring(2, param_list[3].Length - 2);
                old_build_phase = int.Parse(param_list[3]);
            }

            if (param_list.Length >= 5)
            {
                max_count = int.Parse(param_list[4]);
            }

			ChangeCO(old_id, new_id, new_build_phase, old_build_phase, max_count, more_or_eq, use_fx);
		} catch(Exception e) {
            UnityEngine.Debug.LogError("Error parsing ChangeCO command: " + param + "\n" + e);
        }
    }
    
    /// <summary>
    /// Waits while any window, script, background picture or simple window is active, rescheduling
    /// itself through GJTimer with delay 15. Players below level 3 never get the dialog.
    /// </summary>
    public virtual void ShowJunkRemoveDialog() {
        if (WindowStacker.opened || GameScriptEngine.running.Count > 0 || BackgroundPictureCS.visible || SimpleWindow.me != null) {
            GJTimer.AddTimer(15, new CallableAction(ShowJunkRemoveDialog));
            return;
        }
        if (MainGame.player.level < 3) return;
        WindowStacker.OpenWindow(new CallableAction(DoShowJunkRemoveDialog));
    }
    

	/// <summary>
	/// The confirm button runs TryRemoveAllJunk, and the displayed price comes from GetRemovePrice.
	/// </summary>
	private static void DoShowJunkRemoveDialog()
	{
		SimpleWindow window = new SimpleWindow(GJL.L("REMOVE_ALL_JUNK_HDR"), GJL.L("REMOVE_ALL_JUNK_TXT"), GJL.L("REMOVE_ALL_JUNK_BTN"), 
			new CallableAction(TryRemoveAllJunk), true, true);
		SimpleWindow.me.SetCri(GetRemovePrice(), GJL.L("REMOVE_ALL_JUNK_HDR2"));
	}

	/// <summary>
	/// Fixed price shown in the dialog and charged in TryRemoveAllJunk.
	/// </summary>
	private static int GetRemovePrice()
	{
		return 10;
	}

	/// <summary>
	/// The price goes in the sixth GameRes slot, and RemoveAllJunk is handed to SpendRes as its
	/// callback.
	/// </summary>
	private static void TryRemoveAllJunk()
	{
		StatCriSpend crires = new StatCriSpend("removealljunk", 1);
		GameRes res = new GameRes(0, 0, 0, 0, 0, GetRemovePrice());
		MainGame.player.SpendRes(crires, res, new CallableAction(RemoveAllJunk));
	}

	/// <summary>
	/// Removes every available junk object whose data allows mass removal on the current map, then
	/// re-sorts the engine.
	/// </summary>
	private static void RemoveAllJunk() 
    {
        Debug.Log("RemoveAllJunk");
        if (SimpleWindow.me != null) SimpleWindow.me.OnClosePressed();

		PlayerMap map = MainGame.player.GetCurrentMap();
		int i = 0;
        // RemoveObject shrinks map_junk, so i advances only when the object at i is kept.
        while (i < map.map_junk.Count)
        {
            CityObject c_junk = map.map_junk[i];
            if (c_junk.IsObjectAvailable() && c_junk.data != null && c_junk.data.junk_mass_remove)
            {
                map.RemoveObject(c_junk);
            } else {
                i += 1;
            }
        }

        GJIsoEngine.Sort();
    }

	/// <summary>
	/// Adds generated junk to every expansion area whose id is neither -1 nor in the locked list.
	/// Each area's candidates are trimmed so that total junk stays within 30% of its cells, then
	/// placed one by one with FindFreePlaceFoJunk. A candidate that finds no spot is swapped for a
	/// size-one junk, and if that fails too the area is left. Grids and draw order are rebuilt at
	/// the end.
	/// </summary>
	public virtual void GenerateJunk(int last_time) {
		var parent = this;
		ask_for_junk_remove = false;
		foreach (CityExpansionData exp in MainGame.game_data.expansion_data.GetArray()) {
			//search for 'not unlocked' places
			if(exp.expansion_id == -1 || ExpansionOnMap(exp.expansion_id)) {
				continue;
			}
			List<GJIsoObjectPlaced> objs_list;

			objs_list = exp.GenerateJunkList(last_time,
                                            GetFreePlaceUnderExpansion(exp));
            
			// GetExpansionJunks also restores the full grid, which the free-place search below
			// needs.
			int num_jun = GetExpansionJunks(exp);
            // Example: a 10x10 area gives a cap of 30 cells.
            int max_junk_count = ( int ) (exp.width * exp.height * MAX_JUNK_PERCENT);

			if(exp.calc_while_junk_remove && (num_jun > (exp.width * exp.height * MAX_JUNK_PERCENT_TO_REMOVE))) {
				ask_for_junk_remove = true;
			}

			if(objs_list.Count == 0) {
				continue;
			}
		    
			// Drops candidates from the front until their footprint plus existing junk fits the
			// cap. Example: cap 30, 25 existing, sizes 4, 1 and 1 make 31, so the first goes and
			// 27 remains.
			while(true) {
				int cur_junk = 0;
				foreach (GJIsoObjectPlaced c_obj in objs_list.GetArray()) {
					cur_junk += c_obj.co.size_x * c_obj.co.size_y;
                }
                if (cur_junk + num_jun <= max_junk_count) {
					break;
				}
				objs_list.Remove(objs_list[0]);
                if (objs_list.Count == 0) {
                    break;
                }
			}
		    foreach (GJIsoObjectPlaced obj in objs_list.GetArray()) {
                if (obj == null) {
                    continue;
                }
                COJunk item_obj = ( COJunk ) CityObject.CreateCObyType(obj);
				item_obj.MakeLinks();
				item_obj.Init();

				// The temporary object is moved during the search; only its final spot is copied
				// to the placed record.
				Vector2 place_to_junk = parent.FindFreePlaceFoJunk(exp, item_obj);
				if(place_to_junk.x != -100500) {
					obj.x = ( int ) place_to_junk.x;
					obj.y = ( int ) place_to_junk.y;
					CityObject obj1 = parent.PlaceObject(obj);
					// Painting the new junk at once keeps the next candidate from landing on it.
					parent.FillGridMapFromObj(obj1);
				} else {
					Vector2 p = new Vector2(item_obj.x, item_obj.y);
					item_obj.KillMe();
                    // The failed candidate's last position is kept in p and given to the size-one
                    // fallback as its search start.
                    item_obj = exp.GetJunkSizeOne();
					if(item_obj != null) {
						item_obj.Init();
						item_obj.x = p.x;
						item_obj.y = p.y;
						place_to_junk = parent.FindFreePlaceFoJunk(exp, item_obj);
                        if (place_to_junk.x != -100500) {
							obj.x = ( int ) place_to_junk.x;
							obj.y = ( int ) place_to_junk.y;
							obj.obj_id = item_obj.id;
							CityObject obj1 = parent.PlaceObject(obj);
							parent.FillGridMapFromObj(obj1);
						} else {
							break;
						}
					}
				}
				if(item_obj != null) item_obj.KillMe();
			}
		}

        // The grid is repainted in full because FillGridMapFromObj wrote no walk data.
        FillGridMap();
		GJIsoEngine.Sort();
	}


    //************************************** Building variants ******************************************************//
    //*************************************************************************************************************//

    public virtual int GetBuildingVariantCount() {
        return various_building.Count;
    }
    /// <summary>
    /// Returns false and changes nothing when the id is already recorded.
    /// </summary>
    public virtual bool TryAddBuildingVariant(int id) {
        if (!various_building.Contains(id)) {
            various_building.Add(id);
            return true;
        }
        return false;
    }
    /// <summary>
    /// RemoveObject calls this after taking the object out of its list, so the last object with an
    /// id removes the variant.
    /// </summary>
    public virtual bool TryRemBuildingVariant(int id) {
        if (various_building.Contains(id) && GetObjectCountOnMap(id) == 0)
        {
            various_building.Remove(id);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Writes the ids joined by "|" with no separator at either end; FromGJCode step 12 reads them
    /// back.
    /// </summary>
    private void VariousToGJCode(System.Text.StringBuilder sb) {
        bool first = true;
        foreach (int id in various_building.GetArray()) {
            if (!first) sb.Append("|");
            first = false;
            sb.Append(id);
        }
    }

    //************************************** Grass Optimization ***************************************************//
    //*************************************************************************************************************//
	
	public virtual void OptimizeMap() {
	    // While grass optimization is on, drops untyped grass objects straight from the list; the
	    // grass plane stands in for them. Then removes duplicate block objects sharing x, y and
	    // id, keeping one of each. With copies A, B and C, A is dropped because of B, and B
	    // because of C, while C sees only marked copies and stays. Removal goes straight to objs,
	    // without KillMe or SetDirty.
	    List<CityObject> tlist = new List<CityObject>();
	    CityObject tobj = null;
		if(DO_GRASS_OPTIMIZATION) {
			foreach(CityObject c_obj in cos_untyped.objs.GetArray()) {
				tobj = ( CityObject ) c_obj;
                if (tobj.id == 1000 || tobj.id == 1001) {
                    tlist.Add(tobj);
                }
			}
            foreach (CityObject c_obj in tlist.GetArray()) {
                tobj = ( CityObject ) c_obj;
                cos_untyped.objs.Remove(tobj);
            }	
        }
		tlist.Clear();
		
		//Remove duplicate expansions
		foreach(CityObject c_obj in cos_block.objs.GetArray()) {
			tobj = ( CityObject ) c_obj;
			foreach(CityObject second_cty in cos_block.objs.GetArray()) {
				// Skipping marked objects leaves the last copy of each group unmarked.
				if(second_cty == tobj || tlist.Contains(second_cty)) {
					continue;
				}
				if(second_cty.x == tobj.x && second_cty.y == tobj.y && tobj.id == second_cty.id) {
					tlist.Add(tobj);
					break;
				}
			}
		}

        foreach (CityObject c_obj in tlist.GetArray()) {
            tobj = ( CityObject ) c_obj;
			cos_block.objs.Remove(tobj);
        }
	}
	
	/// <summary>
	/// Does nothing unless grass optimization is on; otherwise loads the grass prefab at a fixed
	/// world position.
	/// </summary>
	public static void CreateGrassPlane() {
        if (!DO_GRASS_OPTIMIZATION)
        {
            return;
        }

		grass_plane = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Other_Prefabs/Grass Plane 2"), new Vector3(-430, -764, 700), Quaternion.Euler(Vector3.zero));
	}

	//************************************** Uncharm all Totem dialog ******************************************************//
	//*************************************************************************************************************//

	public virtual void ShowUncarmTotemeDialog() {
		// Waits until the charm check has run, then needs at least 5 charmed profit decorations
		// and an idle screen, retrying through GJTimer with delay 2. Players below level 3 never
		// get the dialog.
		if(!R_COCharm.charming_checked) {
			GJTimer.AddTimer(2, new CallableAction(ShowUncarmTotemeDialog));
			return;
		}
        int num_totems = CharmedTotemCount();
        if (num_totems < 5) return;
        if (WindowStacker.opened || GameScriptEngine.running.Count > 0 || BackgroundPictureCS.visible || SimpleWindow.me != null) {
            GJTimer.AddTimer(2, new CallableAction(ShowUncarmTotemeDialog));
            return;
        }
        if (MainGame.player.level < 3) return;
        WindowStacker.OpenWindow(new CallableAction(DoShowUncarmTotemeDialog));
    }


	/// <summary>
	/// Price shown in the dialog is the current number of charmed profit decorations.
	/// </summary>
	private static void DoShowUncarmTotemeDialog()
	{
		Debug.LogWarning("DoShowUncarmTotemeDialog");
		SimpleWindow window = new SimpleWindow(GJL.L("UNCHARM_ALL_TOTEM_HDR"), GJL.L("UNCHARM_ALL_TOTEM_TXT"), GJL.L("UNCHARM_ALL_TOTEM_BTN"), 
			new CallableAction(TryUncharmAllTotem), true, true);
		SimpleWindow.me.SetCri(MainGame.player.GetCurrentMap().CharmedTotemCount(), GJL.L("UNCHARM_ALL_TOTEM_HDR2"));
	}

	/// <summary>
	/// Charges one unit per charmed profit decoration counted at click time and passes
	/// UncharmAllTotems on the current map to SpendRes as its callback.
	/// </summary>
	private static void TryUncharmAllTotem()
	{
		StatCriSpend crires = new StatCriSpend("uncharmalltotem", 1);
		GameRes res = new GameRes(0, 0, 0, 0, 0, MainGame.player.GetCurrentMap().CharmedTotemCount());
		MainGame.player.SpendRes(crires, res, new CallableAction(MainGame.player.GetCurrentMap().UncharmAllTotems));
	}

	/// <summary>
	/// Counts decorations with positive decor_profit that are charmed.
	/// </summary>
	private int CharmedTotemCount() {
		int result = 0;
		foreach(CityObject obj in cos_decor.objs.GetArray()) {
			CODecoration co_decor = (CODecoration)obj;
			if(co_decor.data.decor_profit > 0 && co_decor.is_charmed) {
                result += 1;
            }
        }
        Debug.LogWarning("CharmedTotemCount = " + result);
        return result;
	}

	/// <summary>
	/// Uncharms the same set CharmedTotemCount counts, then closes any open simple window.
	/// </summary>
	private void UncharmAllTotems() {
        foreach (CityObject obj in cos_decor.objs.GetArray()) {
			CODecoration co_decor = (CODecoration)obj;
			if(co_decor.data.decor_profit > 0 && co_decor.is_charmed) {
				co_decor.OnUncharm();
            }
        }
        if (SimpleWindow.me != null) SimpleWindow.me.OnClosePressed();
	}

	/// <summary>
	/// Wraps an Action as a Boo ICallable for timers, windows and resource callbacks; Call ignores
	/// its arguments and returns null.
	/// </summary>
	private class CallableAction : ICallable {
		private readonly Action action;

		public CallableAction(Action action) {
			this.action = action;
		}

		public object Call(object[] args) {
			action();
			return null;
		}
	}
}
