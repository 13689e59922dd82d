/*
 * Runs an isometric scene. It converts grid cells to screen positions and back, tracks the objects
 * and drops on screen, hit-tests mouse clicks, orders objects in depth, and reacts to zoom and
 * camera moves. Scene objects sit in a linked list walked through first, _next and next_is_null,
 * and drops sit in a plain list; the add and remove methods fill both. Cell size and the layer,
 * bubble and drop descriptions come from one resource asset loaded lazily by GetMe.
 * ResortSingleObject only records which layer needs new Z values, and Update applies them later.
 */
using System;
using Boo.Lang.Runtime;
using System.Collections.Generic;
using UnityScript.Lang;
using UnityEngine;
using ICallable = Boo.Lang.ICallable;

[Serializable]
public class GJIsoEngine : GJIsoEngineBase
{
	/// <summary>
	/// Tracks whether invisible-houses mode is on, so SetInvisibleHousesMode can ignore a repeat
	/// request.
	/// </summary>
	[NonSerialized]
	public static bool _invisible_houses_mode ;
	[NonSerialized]
	public static bool map_drag_available = true;

	[NonSerialized]
	public static float MAX_ZOOM = 1.5f;
	[NonSerialized]
	public static float MIN_ZOOM = 0.75f;

	[NonSerialized]
	public static int LAYER_MOVING_ITEMS = 11;
	[NonSerialized]
	public static int LAYER_STATIC_ITEMS = 9;

	[NonSerialized]
	public static string MAIN_SETUP_RESOURCE_NAME = "GJIsoEngine_Setup";

	/// <summary>
	/// Scene objects in draw order, kept as a linked list; every hit test and Z pass walks it from
	/// first.
	/// </summary>
	[NonSerialized]
	public static GJIsoCityObjectList objs_on_scene = new GJIsoCityObjectList();

	[NonSerialized]
	public static List<GJIsoDropObject > drop_on_scene = new List<GJIsoDropObject  >();

	/// <summary>
	/// Half-extents of one iso cell in world units, shared by both coordinate conversions.
	/// </summary>
	public Vector2 cell_size = new Vector2(20, 10);

	public List<GJIsoLayerDescription > layers = new List<GJIsoLayerDescription  >();

	[SerializeField]
	public List<GJIsoCOBubbleDescription > co_bubble_types = new List<GJIsoCOBubbleDescription  >();

	[SerializeField]
	public List<GJIsoDropObjectTypeDescription > drop_item_types = new List<GJIsoDropObjectTypeDescription  >();

	[NonSerialized]
	public static float zoom_factor = 1;

	[NonSerialized]
	public static int stats_objects = 0;

	/// <summary>
	/// Callback run with the clicked object as its single argument; null means clicks go
	/// unreported.
	/// </summary>
	[NonSerialized]
	private static ICallable on_co_clicked_listener;

	/// <summary>
	/// Cached settings asset, filled on the first GetMe call.
	/// </summary>
	[NonSerialized]
	protected static GJIsoEngine _me ;

	[NonSerialized]
	public static GameObject sprite_prefab ;

	[NonSerialized]
	public static GameObject bubble_prefab ;

	[NonSerialized]
	public static GameObject dropitem_prefab ;

	[NonSerialized]
	protected static GJIsoScreenEngine scr_engine ;
	[NonSerialized]
	protected static GJGameEngine game_engine ;

	[NonSerialized]
	public static List<GameObject > particles = new List<GameObject  >();

	/// <summary>
	/// Visible area plus margin, stored as (minX, minY, maxX, maxY) in world units.
	/// </summary>
	[NonSerialized]
	public static Vector4 particles_active_area ;

	/// <summary>
	/// Pending Z-pass layer: -9 means nothing pending, -1 means every layer, any other value is one
	/// layer id.
	/// </summary>
	[NonSerialized]
	static int need_resort_layer = -9;
	[NonSerialized]
	static bool was_resorted=false;
	/// <summary>
	/// Bubble visibility saved on entering invisible-houses mode, restored on leaving it.
	/// </summary>
	[NonSerialized]
	static bool prev_bubbles_visible = true;

	/// <summary>
	/// Maps cell (x, y) to world offsets. With cell_size (20,10), cell (1,0) gives (-20,10) and
	/// cell (0,1) gives (20,10).
	/// </summary>
	public virtual Vector2 GetIsoCoords(float x, float y)
	{
        float scale = 1;
		return new Vector2(
			Mathf.Round((-x * cell_size .x+ y * cell_size .x)*scale), 
			Mathf.Round((y * cell_size .y+ x * cell_size .y) *scale)
		);
	}

	/// <summary>
	/// Inverse of GetIsoCoords with floor rounding; det is 2*cell_size.x*cell_size.y, 400 for
	/// (20,10), so (20,10) maps back to cell (0,1).
	/// </summary>
	public virtual Vector2 ConvertToIsoCoords(float x, float y)
	{
        float scale = 1;
        float det = (2 * scale* cell_size.x* cell_size.y); //det
		return new Vector2(
		    Mathf.Floor((cell_size.x * y - cell_size.y * x)/det), 
		    Mathf.Floor((cell_size.x * y + cell_size.y * x)/det)
		);
	}

	/// <summary>
	/// Sets up the screen engine and builds the bubble and drop prefabs; run it before anything
	/// uses those prefabs.
	/// </summary>
	public static void Init(GJGameEngine _game_engine)
	{
		scr_engine = new GJIsoScreenEngine();
		game_engine = _game_engine;
		game_engine.SetScreenEngine((GJScreenEngine)scr_engine);

		exSprite _spr = null;
		sprite_prefab = MainGame.me.tk2d_sprite_prefab.gameObject;

		GJSpriteStruct __st = GJex2D.CreateEx2DSprite("Bubble");
		bubble_prefab = __st.go;
		_spr = __st.spr;
		_spr.anchor =  exPlane.Anchor.BotCenter;
		_spr.useTextureOffset =  false;
		// Parks the prefab far outside any camera view so it never shows on screen.
		_spr.transform.position = new Vector3( -9999999, 9999999, 0);

		__st = GJex2D.CreateEx2DSprite("Drop Item");
		dropitem_prefab = __st.go;
		// Same value as LAYER_MOVING_ITEMS.
		dropitem_prefab.layer = 11;
		_spr = __st.spr;

		_spr.transform.position = new Vector3( -9999999, 9999999, 0);
		_spr.anchor = exPlane.Anchor.TopLeft;
	}

	public static void RemoveObjOnScene(GJIsoCityObject  obj)
	{
		objs_on_scene.Remove(obj);
	}

	/// <summary>
	/// Loads lazily. When loading fails, the error is logged and null is returned; _me stays null,
	/// so the next call tries again.
	/// </summary>
	public static GJIsoEngine  GetMe()
	{
		if (_me == null)
		{
			_me = GJCommons.LoadResource(MAIN_SETUP_RESOURCE_NAME) as GJIsoEngine ;
			if (_me == null) Debug.LogError("GJIsoEngine.GetMe(): Load resource '"+ MAIN_SETUP_RESOURCE_NAME+"' failed!");
		}
		return _me;
	}

	/// <summary>
	/// Screen point to world point, then click dispatch. Drops take precedence: if any drop is
	/// under the point, every one is clicked and scene objects are ignored.
	/// </summary>
	public static void OnMouseClick(float x, float y)
	{
	    if (SOLRADOREngine.IsModal()) return;

        Vector3 pos = new Vector3(x, y, 1);
        pos = Camera.main.ScreenToWorldPoint(pos);

        Vector2 xy = new Vector2(pos.x, pos.y);

        #region drops
        List<GJIsoDropObject> drops = GetDropsUnderXY(xy);
        if (drops.Count > 0)
        {
            for (int i = 0; i < drops.Count; i++)
            {
                drops[i].OnClick();
            }
        }
        #endregion
	    else
	    {
            List<GJIsoCityObject> objs_under_mouse = GetObjectsUnderXY(xy, true);
            int count = objs_under_mouse.Count;
            if (count > 0)
            {
                // Orders the hits by ascending Z, so the first entry has the smallest Z.
                if (count > 1)
                {
                    //sort
                    for( int i=0; i<count; i++)
                    for (int j = i + 1; j < count; j++)
                    {
                        GJIsoCityObject c = objs_under_mouse[i];
                        if (c.GetZ() <= objs_under_mouse[j].GetZ()) continue;
                        objs_under_mouse[i]=objs_under_mouse[j];
                        objs_under_mouse[j] = c;
                    }
                }


                // A value of -1 allows any object; any other value lets only the object with that
                // id take the click.
                if (GJIsoMouseInput.map_clicks_only_by_id != -1)
                {
                    if (objs_under_mouse[0].id != GJIsoMouseInput.map_clicks_only_by_id)
                        return;
                }
                // The listener is told before the object's own OnPreClick runs.
                OnObjectClicked(objs_under_mouse[0]);
                objs_under_mouse[0].OnPreClick();
            }
            else
            {
                Debug.Log("Click on no object");
            }
	    }
	}

	private static void OnObjectClicked(GJIsoCityObject co)
	{
		if (!RuntimeServices.EqualityOperator(on_co_clicked_listener, null))
		{
		    on_co_clicked_listener.Call(new object[] { co});
		}
	}

	public static void SetOnObjectClickedListener(ICallable lisneter)
	{
		on_co_clicked_listener = lisneter;
	}

	public static void OnObjectAddedOnScreen(GJIsoCityObject obj)
	{
		objs_on_scene.Add(obj);
	}
	
	public static void OnDropItemAddedOnScreen(GJIsoDropObject obj)
	{
		drop_on_scene.Add(obj);		
	}

	/// <summary>
	/// Walks the scene list, skipping temporarily disabled objects, and also layers that are not
	/// clickable when only_clickable is set. An object counts when its bounding rect holds the
	/// point and the sprite pixel there is clickable, or when its bubble rect holds the point.
	/// </summary>
	public static List<GJIsoCityObject > GetObjectsUnderXY(Vector2 world_pos, bool only_clickable)
	{
		List<GJIsoCityObject > objs_under_mouse = new List<GJIsoCityObject  >();
		
		GJIsoCityObject co = objs_on_scene.first;
		if (RuntimeServices.EqualityOperator(co, null)) return objs_under_mouse;
	
		for(;;) 
		{
			if ((only_clickable) && (!co.layer.clickable) || co.temporary_disabled) {
				if (co.next_is_null) break;
				co = co._next;
				continue;
			}

			// Every visited object gets its first sprite's color reset to white.
			co.spr[0].color = Color.white;
			Rect u = co.GetBoundingRect();

			if (u.Contains(world_pos))
			{

                //check spr for mouse poiter in iso rect
				Vector2 lol = new Vector2(world_pos.x - u.x + co.spr_0_offset.x, u.height - (world_pos.y - u.y - co.spr_0_offset.y));
				// The local point is measured from the rect's left edge and flipped to count down
				// from its top, both shifted by the sprite offset. A failed pixel test skips the
				// object without checking its bubble.
				if (!(co.IsClickablePoint((int)lol.x, (int)lol.y)) )
				{
					if (co.next_is_null) break;
					co = co._next;
					continue;
				}

				objs_under_mouse.Add(co);
			}
			if (co.GetBubbleBoundingRect().Contains(world_pos))
			{
				objs_under_mouse.Add(co);
			}

			if (co.next_is_null) break;
			co=co._next;
		}
		return objs_under_mouse;
	}

	public static List<GJIsoCityObject > GetObjectsUnderXY(Vector2 world_pos)
	{
		return GetObjectsUnderXY(world_pos, false);
	}

	/// <summary>
	/// Adds an object when the iso rect contains any of the tested corner points of its cell
	/// footprint.
	/// </summary>
	public static List<GJIsoCityObject > GetObjectsUnderIsoRect(Rect iso_rect, bool only_clickable)
	{
		List<GJIsoCityObject > result = new List<GJIsoCityObject   >();
		
		GJIsoCityObject co = objs_on_scene.first;
		if (RuntimeServices.EqualityOperator(co, null)) return result;
		for(;;) 
		{
			if ((only_clickable) && (!co.layer.clickable)) {
				if (co.next_is_null) break;
				co = co._next;
				continue;
			}

			if((iso_rect.Contains(new Vector2(co._x, co._y) )) || 
			   (iso_rect.Contains(new Vector2(co._x+co.size_x-1, co._y+co.size_y-1))) || 
			   (iso_rect.Contains(new Vector2(co._x+co.size_x-1, co.y))) || 
			   (iso_rect.Contains(new Vector2(co._x, co._y+co.size_y-1))) ) result.Add(co);
			
			if (co.next_is_null) break;
			co=co._next;
		}
		return result;
	}

	public static List<GJIsoCityObject > GetObjectsUnderIsoRect(Rect iso_rect)
	{
		return GetObjectsUnderIsoRect(iso_rect, false);
	}
		
	/// <summary>
	/// Checks every drop's bounding rect. The result follows list order and may hold several drops.
	/// </summary>
	public static  List<GJIsoDropObject > GetDropsUnderXY(Vector2 world_pos)
	{
		List<GJIsoDropObject > objs_under_mouse = new List<GJIsoDropObject  >();
		
		for(int co=0; co<drop_on_scene.Count; co++)
		{
			GJIsoDropObject   _co = drop_on_scene[co];
			
			Rect u = _co.GetBoundingRect();
			if(u.Contains(world_pos))
				objs_under_mouse.Add(_co);			
		}
		return objs_under_mouse;
	}
	
	public static void FastFixZCoordinate(GJIsoCityObject co)
	{
		co.SetZ(0);
	}
	
	static void SortFast()
	{
		objs_on_scene.Sort();
	}
	
	/// <summary>
	/// Reorders the whole list, then recomputes Z for every layer.
	/// </summary>
	public static void Sort()
	{
        objs_on_scene.SortSimple();
		_SetZCoordsAfterSort();
	}
	public static void _SetZCoordsAfterSort()
	{
		_SetZCoordsAfterSort(-1);
	}
	/// <summary>
	/// Layer -1 means all layers. Z is (pos.y + 4000 - size_y*cell_height)/100 + pos.x/10000 + 200
	/// - layer*10. For pos (500,100), size_y 2, cell height 10 and layer 1, that gives 40.8 + 0.05
	/// + 200 - 10 = 230.85. Objects lower on screen and on higher layers get smaller Z.
	/// </summary>
	public static void _SetZCoordsAfterSort(int layer)
	{
		int count = objs_on_scene.Count;
		float z = 10f / count;
		float dz = 200.0f;
		bool all_layers = (layer == -1);
		int layer_mod = layer*10;
		
		GJIsoCityObject co = objs_on_scene.first;
		int coef = (int)GetMe().cell_size.y;

		if (RuntimeServices.EqualityOperator(co, null)) return;
		for(;;) 
		{
			int clayer = co.co.layer;

            // With all layers, each object's own layer sets the offset.
            if (all_layers) layer_mod = clayer * 10; //auto layer
            if ((all_layers) || (clayer == layer))
			    if (!co.ignore_iso_sort)
			    {
				    Vector3 pos = co.spr[0].transform.position;
				    dz = pos.y + 4000 - co.size_y * coef;
				    dz = (dz / 100) + pos.x /10000 + 200 - layer_mod;
				    co.SetZDuringSortSmart(dz);
			    }

			if (co.next_is_null) break;
			co = co._next;
		}
	}
	
	/// <summary>
	/// Inserts after the object FindPrevForObject picks, searching across all layers.
	/// </summary>
	private static void _InsertItem(GJIsoCityObject new_item, GJIsoCityObjectList map, int map_len)
	{
		GJIsoCityObject before_what = FindPrevForObject(new_item, map, map_len, -1);
		map.InsertAfter(before_what, new_item);
	}
	
	/// <summary>
	/// Returns the object to insert after: the one before the first list entry in the given layer
	/// whose far footprint corner (x+size-1, y+size-1) is at or beyond the new item's cell on both
	/// axes and is not exactly that cell. Returns null for an empty list or when that entry is
	/// first, and the last visited object when nothing matches. A null map means the scene list,
	/// and map_len -1 means its full count.
	/// </summary>
	private static GJIsoCityObject FindPrevForObject(GJIsoCityObject new_item, GJIsoCityObjectList map, int map_len, int layer)
	{
		if (RuntimeServices.EqualityOperator(map, null)) map = objs_on_scene;
		if (map_len==-1) map_len = map.Count;
		if (map_len == 0) return null;
		
		int nx = (int)new_item.x;
		int ny = (int)new_item.y;
		
		GJIsoCityObject curr = map.first;
		int len = 0;
		GJIsoCityObject prev = null;

        bool all_layers = (layer==-1);
        for (;;)
		{
            if ((all_layers) || (curr.co.layer == layer))
            {
                int x = (int)(curr._x + curr.size_x - 1);
                int y = (int)(curr._y + curr.size_y - 1);

                if (((nx != x) || (ny != y)) && (nx <= x) && (ny <= y))
			    {
				    return prev;
			    }
            }
			prev = curr;
			
			if ((++len >= map_len) || (curr.next_is_null)) {
				break;
			}
			curr = curr._next;
		}
		return prev;
	}
	
	/// <summary>
	/// Moves one object to its sorted place within its own layer, then marks its layer for a Z
	/// pass. A second object from a different layer widens the pass to every layer.
	/// </summary>
	public static void ResortSingleObject(GJIsoCityObject co)
	{
		int layer = co.co.layer; 
		objs_on_scene.RemoveTemporary(co);
		GJIsoCityObject before = FindPrevForObject(co, null, -1, co.co.layer);
		objs_on_scene.InsertBackAfter(before, co);
		was_resorted = true;
		if (need_resort_layer == -9)
			need_resort_layer = layer;
		else
		{
			if (need_resort_layer != layer)
			{
				need_resort_layer = -1;
			}
		}
	}
	
	public static GJIsoDropObjectTypeDescription GetDropObjectTypeDescriptionByID(int id)
	{
		GJIsoDropObjectTypeDescription iodot;
		// Items that are not already this type are coerced into it before the id check.
		foreach(object item in CollectionViews.GetArray(GetMe().drop_item_types))
		{
			object o = item;
			if (!(o is GJIsoDropObjectTypeDescription)) o= RuntimeServices.Coerce(o, typeof(GJIsoDropObjectTypeDescription));
			iodot = (GJIsoDropObjectTypeDescription)o;
		
			if (iodot.id == id) return iodot;
		}
		
		return null;
	}
	
	public static GJIsoCOBubbleDescription GetBubbleDescriptionByID(int id)
	{
		GJIsoCOBubbleDescription iocod;
		foreach(object item in CollectionViews.GetArray(GetMe().co_bubble_types))
		{
			object o = item;
			if (!(o is GJIsoCOBubbleDescription)) o = RuntimeServices.Coerce(o, typeof(GJIsoCOBubbleDescription));
			iocod = (GJIsoCOBubbleDescription)o;
		
			if (iocod.id == id) return iocod;
		}
		
		
		return null;
	}
	
	/// <summary>
	/// Unlike the bubble and drop lookups, a missing id here is also logged as an error.
	/// </summary>
	public static GJIsoLayerDescription GetLayerDescriptionByID(int id)
	{
		GJIsoLayerDescription iold;
		foreach(object item in CollectionViews.GetArray(GetMe().layers))
		{
			object o = item;
			if (!(o is GJIsoLayerDescription)) o= RuntimeServices.Coerce(o, typeof(GJIsoLayerDescription));
			iold = (GJIsoLayerDescription)o;
		
			if (iold.id == id) return iold;
		}
		
		//нет такого слоя - що поробиш
		Debug.LogError("GetLayerDescriptionByID("+ id +") - layer not found!");
		return null;
	}
	
	/// <summary>
	/// Hints and progress bars get dy negated, while particles get it as passed; the particle
	/// culling area is then recomputed.
	/// </summary>
	public static void OnChangedCameraOffset(float dx, float dy)
	{
		CityObjectHint.Move(dx, -dy);
		ProgressBar.OnChangedCameraOffset(dx, -dy);
		GJParticleSystem.OnCameraOffset(dx,dy);
		
		CalculateParticlesActiveArea();		
	}
	
	/// <summary>
	/// Divides each drop sprite's position by the zoom change and rounds it. At dzoom 1.5, x 300
	/// becomes 200.
	/// </summary>
	public static void OnChangedCameraZoom(float dzoom)
	{
		foreach(GJIsoDropObject o in drop_on_scene)
		{
			float x =  Mathf.Round(o.spr.transform.position.x/dzoom);
			Vector3 __v=o.spr.transform.position;
			__v.x= x;
			o.spr.transform.position = __v;
											
			float y =  Mathf.Round(o.spr.transform.position.y/dzoom);
		 	Vector3 v_=o.spr.transform.position;
			v_.y= y;
			o.spr.transform.position= v_;
		}
		
	    ProgressBar.OnChangedCameraZoom(dzoom);
		GJIsoCityObject.UpdateAllBubbledObjects();
	}
	
	/// <summary>
	/// Turns screen coordinates into coordinates centered on the screen with y flipped. On an
	/// 800x600 screen, element (500,100) gives a target of (100,200).
	/// </summary>
	public static void SetDropItemTargetToSceneElement(int drop_item_description_id, SOLRADORElement scene_element)
	{
		GJIsoDropObjectTypeDescription ddt = GetDropObjectTypeDescriptionByID(drop_item_description_id);
		
		ddt.target.x = scene_element.x - GlobalPrefs.screen_width/2;
		ddt.target.y = - (scene_element.y - GlobalPrefs.screen_height/2);
	}
	
	/// <summary>
	/// Unity destroys the object at the end of the frame, but the list entry goes away at once.
	/// </summary>
	public static void RemoveDropObject(GJIsoDropObject d)
	{
		UnityEngine.Object.Destroy(d.go);
		drop_on_scene.Remove(d);
	}
	
	public static Dictionary<int, GJIsoObject > GetIsoObjectsCollection()
	{
		return GJIsoEngineBase.gj_iso_objs;
	}	
	
	public static float GetZoomFactor()
	{
		return zoom_factor;
	}
	
	/// <summary>
	/// Skips clamping. Orthographic size is half the screen height times zoom, so 600 at zoom 1.5
	/// gives 450.
	/// </summary>
	public static void SetZoomFactorNoCheck(float z)
	{
		zoom_factor = z;
		Camera.main.orthographicSize = GlobalPrefs.screen_height / 2 * zoom_factor;		
	}
	
	/// <summary>
	/// Clamps to [MIN_ZOOM, MAX_ZOOM] and snaps values within 0.05 of 1 to 1. For example, 1.03
	/// becomes 1.0, 2.0 becomes 1.5 and 0.5 becomes 0.75.
	/// </summary>
	public static float CalcZoomFactor(float z)
	{
		if (z > MAX_ZOOM) z = MAX_ZOOM;
		if (z < MIN_ZOOM) z = MIN_ZOOM;
		if (Mathf.Abs(1-z) < 0.05f) z = 1.0f;	
		return z;
	}
	
	/// <summary>
	/// Applies the same clamp and snap as CalcZoomFactor, then resizes the camera.
	/// </summary>
	public static void SetZoomFactor(float z)
	{
		zoom_factor = z;
		if (z > MAX_ZOOM) zoom_factor = MAX_ZOOM;
		if (z < MIN_ZOOM) zoom_factor = MIN_ZOOM;
		if (Mathf.Abs(1-zoom_factor) < 0.05f) zoom_factor = 1.0f;
		
		Camera.main.orthographicSize = GlobalPrefs.screen_height / 2 * zoom_factor;		
	}
	
	/// <summary>
	/// Camera view scaled by zoom, plus a 100-unit margin. With the camera at the origin, an
	/// 800x600 screen and zoom 1, the area is (-500,-400,500,400).
	/// </summary>
	private static void CalculateParticlesActiveArea()
	{
		particles_active_area= new Vector4(
			Camera.main.transform.position.x - GlobalPrefs.screen_width /2 * zoom_factor  -100,
			Camera.main.transform.position.y - GlobalPrefs.screen_height / 2 * zoom_factor  -100,
			Camera.main.transform.position.x + GlobalPrefs.screen_width /2 * zoom_factor  + 100,
			Camera.main.transform.position.y + GlobalPrefs.screen_height / 2 * zoom_factor  + 100
		);	
	}
	
	/// <summary>
	/// Deactivates particle objects outside the active area and clears their emitters. It
	/// reactivates those back inside, restarts their emission and emits once. Only objects whose
	/// state changes are touched.
	/// </summary>
	public static void HideInactiveParticles()
	{
		GameObject g;
		Vector3 coors;
		ParticleEmitter emitter;
		int i = particles.Count;
		for(int id=i-1; id>=0; id--)
		{
			g=particles[id];
			coors = g.transform.position;
			if ((coors.x < particles_active_area.x) || (coors.y < particles_active_area.y) ||
			    (coors.x > particles_active_area.z) || (coors.y > particles_active_area.w))
			{
				if (g.active)
				{
					g.active = false;
					emitter = g.GetComponent<ParticleEmitter>();
					if (emitter != null)
					{
						emitter.ClearParticles();
						emitter.emit = false;
						emitter.enabled = false;
					}
				}
			}
			else
			{
				if (!g.active)
				{
					if (g.GetComponent<ParticleEmitter>() != null)
					{
						g.GetComponent<ParticleEmitter>().enabled = true;
						g.GetComponent<ParticleEmitter>().emit = true;
						g.GetComponent<ParticleEmitter>().Emit();
					}
					
					g.active = true;
				}				
			}
		}
	}
	
	/// <summary>
	/// Returns the ratio actually applied after clamping. Zoom 1.4 times 1.2 clamps to 1.5, so the
	/// method returns about 1.071.
	/// </summary>
	public static float MultiplyZoomFactorBy(float multiplier)
	{
		float last_zoom = zoom_factor;
		SetZoomFactor(zoom_factor*multiplier);	
		return zoom_factor / last_zoom;
	}
	
	/// <summary>
	/// Sort key is y*50000 + x + 10000000*layer, in descending order. Ties return -1, so 0 is never
	/// returned.
	/// </summary>
	protected static int CompareObjectsByPosWithLayer(GJIsoCityObject a, GJIsoCityObject b)
	{
		return (a.y*50000 + a.x + 10000000* a.co.layer >= b.y*50000 + b.x + 10000000* b.co.layer) ? -1 : 1;
	}
	
	/// <summary>
	/// Same scheme as CompareObjectsByPosWithLayer but on iso coordinates, with y weighted by
	/// 100000 and no layer term.
	/// </summary>
	protected static int CompareObjectsByIsoPos(GJIsoCityObject a, GJIsoCityObject b)
	{
		Vector2 ia = GetMe().GetIsoCoords(a.x, a.y);
		Vector2 ib = GetMe().GetIsoCoords(b.x, b.y);
		return (ia.y*100000 + ia.x >= ib.y*100000 + ib.x) ? -1 : 1;
	}
	
	/// <summary>
	/// Runs the pending Z pass once and resets the marker to -9, so several resorts in one frame
	/// cost one pass.
	/// </summary>
	public static void Update()
	{
		if (was_resorted)
		{
			_SetZCoordsAfterSort(need_resort_layer);
			was_resorted = false;
			need_resort_layer = -9;
		}
	}

    public static void SetInvisibleHousesMode(bool invis)
    {
        if (invis == _invisible_houses_mode) return;
        _invisible_houses_mode = invis;
        // Saves current bubble visibility before hiding the bubbles, so leaving the mode restores
        // them only if they were shown.
        if (invis)
        {
            prev_bubbles_visible = GJIsoCityObject.bubbles_enabled;
            MainGame.HideAllBubbles();
            MainGame.player.GetCurrentMap().FillGridMap();
            BuildGrid.Show();
        }
        else
        {
            if (prev_bubbles_visible) MainGame.ShowAllBubbles();
            BuildGrid.Hide();
        }        
    }
}
