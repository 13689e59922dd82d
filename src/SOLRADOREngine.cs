/*
 * A static GUI engine that keeps loaded scenes, the scenes currently on screen, their drawn
 * elements, text fields that refresh automatically, a single modal close callback and a texture
 * atlas dictionary. Init supplies the atlas dictionary, the element prefab and the screen size.
 * LoadScene adds scenes to a pool that DrawScene searches by name; drawing registers the scene and
 * its non-group elements as on screen. OnMouseDown and OnMouseClick send a touch through the
 * on-screen scenes in sorted order until one handles it. Update runs each frame to update
 * on-screen scenes and rewrite the auto-updated text fields from their listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SOLRADOREngine
{
    /// <summary>
    /// Every scene added by LoadScene; RemoveScene only takes a scene off screen and leaves it
    /// here, so GetSceneByName can still find it by name afterwards.
    /// </summary>
    [NonSerialized]
    protected static List<SOLRADORScene> scenes = new List<SOLRADORScene>();
    [NonSerialized]
    public static List<SOLRADORElement> elements_on_screen = new List<SOLRADORElement>();
    [NonSerialized]
    protected static List<SOLRADORScene> scenes_on_screen = new List<SOLRADORScene>();
    [NonSerialized]
    protected static List<SOLRADORAutoUpdateElement> autoupdate = new List<SOLRADORAutoUpdateElement>();
    [NonSerialized]
    public static float multiplier = 1f;
    [NonSerialized]
    public static GJAtlasDictionary atlas_dict = new GJAtlasDictionary();
    [NonSerialized]
    public static bool clicks_enabled = true;
    /// <summary>
    /// A non-null value means a modal window is open; CheckModal calls it once and then clears it.
    /// </summary>
    [NonSerialized]
    private static Boo.Lang.ICallable modal_close_function;

    // Element alignment to the screen or to the parent element (SOLRADORElement.align_hor and
    // align_vert), and the parent_id of an element with no parent.
    public const int ALIGN_HOR_LEFT = 0;
    public const int ALIGN_HOR_CENTER = 1;
    public const int ALIGN_HOR_RIGHT = 2;
    public const int ALIGN_VERT_TOP = 0;
    public const int ALIGN_VERT_MIDDLE = 1;
    public const int ALIGN_VERT_BOTTOM = 2;
    public const int GUIITEM_NO_PARENT = -1;

    /// <summary>
    /// If the resource is missing, an error is logged and nothing is added. Loading the same
    /// resource twice adds two entries, and GetSceneByName then returns the earlier one.
    /// </summary>
    public static void LoadScene(string res_name)
    {
        SOLRADORScene loaded = GJCommons.LoadResource<SOLRADORScene>(res_name);
        if(loaded == null)
        {
            UnityEngine.Debug.LogError(message:  "LoadScene('" + res_name + "'): Resource not found!");
            return;
        }
        
        UnityEngine.Debug.Log(message:  "scene loaded: " + res_name + ", real name: " + loaded.scene_name);
        scenes.Add(item:  loaded);
    }
    /// <summary>
    /// A linear search that returns the first scene whose scene_name matches exactly, or null.
    /// </summary>
    public static SOLRADORScene GetSceneByName(string scene_name)
    {
        foreach(SOLRADORScene scene in CollectionViews.GetArray<SOLRADORScene>(SOLRADOREngine.scenes))
        {
            if(scene.scene_name == scene_name)
            {
                return scene;
            }
        }
        
        return null;
    }
    /// <summary>
    /// Auto-update entries belonging to the scene are gathered first and removed in a second loop,
    /// so autoupdate is not changed while it is being enumerated. They are dropped before the scene
    /// leaves the screen, so Update stops writing text into its fields.
    /// </summary>
    public static void RemoveScene(SOLRADORScene scene)
    {
        if(null == scene)
        {
            UnityEngine.Debug.LogWarning(message:  "SOLRADOREngine.RemoveScene(null)");
            return;
        }
        
        System.Collections.Generic.List<SOLRADORAutoUpdateElement> to_remove = new System.Collections.Generic.List<SOLRADORAutoUpdateElement>();
        foreach(SOLRADORAutoUpdateElement element in CollectionViews.GetArray<SOLRADORAutoUpdateElement>(SOLRADOREngine.autoupdate))
        {
            if(element.el.GetParentScene() == scene)
            {
                to_remove.Add(item:  element);
            }
        }
        
        foreach(SOLRADORAutoUpdateElement element in CollectionViews.GetArray<SOLRADORAutoUpdateElement>(to_remove))
        {
            SOLRADOREngine.autoupdate.Remove(item:  element);
        }
        
        scene.OnRemovedFromScreen();
        SOLRADOREngine.scenes_on_screen.Remove(item:  scene);
    }
    /// <summary>
    /// The scene is drawn before its elements are registered. Each draw adds the scene to
    /// scenes_on_screen, so drawing a scene twice lists it twice. The list is re-sorted each time
    /// to keep the order that click routing depends on.
    /// </summary>
    public static SOLRADORScene DrawScene(SOLRADORScene scene, float x, float y, float z, bool reuse)
    {
        scene.DrawOnScreen(x, y, z, reuse);
        foreach(SOLRADORElement element in CollectionViews.GetArray<SOLRADORElement>(scene.elements))
        {
            if(element.is_group == false)
            {
                element.visible = true;
                SOLRADOREngine.elements_on_screen.Add(item:  element);
            }
        }
        
        SOLRADOREngine.scenes_on_screen.Add(item:  scene);
        SOLRADOREngine.scenes_on_screen.Sort(SOLRADORScene.CompareScenes);
        return scene;
    }
    /// <summary>
    /// Draws with reuse set to true.
    /// </summary>
    public static SOLRADORScene DrawScene(SOLRADORScene scene, float x, float y, float z)
    {
        return SOLRADOREngine.DrawScene(scene:  scene, x:  x, y:  y, z:  z, reuse:  true);
    }
    /// <summary>
    /// For an unknown name, an error is logged with the number of loaded scenes and null is
    /// returned.
    /// </summary>
    public static SOLRADORScene DrawScene(string scene_name, float x, float y, float z)
    {
        SOLRADORScene found = SOLRADOREngine.GetSceneByName(scene_name:  scene_name);
        if(found == null)
        {
            UnityEngine.Debug.LogError(message:  "DrawScene('" + scene_name + "'): Scene not found! Total scenes: " + SOLRADOREngine.scenes.Count);
            return null;
        }
        
        return SOLRADOREngine.DrawScene(scene:  found, x:  x, y:  y, z:  z);
    }
    /// <summary>
    /// Draws the named scene at the origin, with z set to 0.
    /// </summary>
    public static SOLRADORScene DrawScene(string scene_name)
    {
        return SOLRADOREngine.DrawScene(scene_name, 0f, 0f, 0f);
    }
    /// <summary>
    /// x and y are scaled by the screen size to give pixels. For example, x = 0.5 on a 1024-wide
    /// screen gives screen_x 512; with the main camera at x 100, camera_x is 412. Moving scenes
    /// receive the screen coordinates and all other scenes receive camera-relative ones. Returns
    /// false without doing anything while clicks are disabled.
    /// </summary>
    private static bool ProcessClickObjects(float x, float y, bool do_click)
    {
        if(SOLRADOREngine.clicks_enabled == false)
        {
            return false;
        }
        
        // Only a full click clears the glow from elements; a mouse-down leaves it in place.
        if(do_click != false)
        {
            SOLRADOREngine.UnGlowAllElements();
        }
        
        int screen_x = (int)(x * GlobalPrefs.screen_width);
        int screen_y = (int)(y * GlobalPrefs.screen_height);
        int camera_x = (int)(screen_x - UnityEngine.Camera.main.transform.position.x);
        int camera_y = (int)(screen_y - UnityEngine.Camera.main.transform.position.y);
        bool handled = false;
        // scenes_on_screen is kept sorted by SOLRADORScene.CompareScenes, so scenes earlier in that
        // order get the touch first. The first scene that handles it stops the loop.
        for(int i = 0; i < SOLRADOREngine.scenes_on_screen.Count; i++)
        {
            SOLRADORScene scene = SOLRADOREngine.scenes_on_screen[i];
            if(scene == null)
            {
                UnityEngine.Debug.LogError(message:  "Null scene on the screen! WTF?");
            }
            
            if(scene.visible == false || scene.interactive == false)
            {
                continue;
            }
            
            if(handled == false)
            {
                if(scene.is_moving)
                {
                    handled = do_click ? scene.OnMouseClick(screen_x, screen_y) : scene.OnMouseDown(screen_x, screen_y);
                }
                else
                {
                    handled = do_click ? scene.OnMouseClick(camera_x, camera_y) : scene.OnMouseDown(camera_x, camera_y);
                }
            }
            
            if(handled == true)
            {
                break;
            }
        }
        
        return handled;
    }
    /// <summary>
    /// Plays the unglow effect on every element in the shared glow list, then empties that list.
    /// </summary>
    public static void UnGlowAllElements()
    {
        if(SOLRADORElement.glown_elemets.Count > 0)
        {
            foreach(SOLRADORElement element in CollectionViews.GetArray<SOLRADORElement>(SOLRADORElement.glown_elemets))
            {
                element.PlayUnGlowEffect();
            }
            
            SOLRADORElement.glown_elemets.Clear();
        }
    }
    public static bool OnMouseDown(float x, float y)
    {
        return SOLRADOREngine.ProcessClickObjects(x:  x, y:  y, do_click:  false);
    }
    public static bool OnMouseClick(float x, float y)
    {
        return SOLRADOREngine.ProcessClickObjects(x:  x, y:  y, do_click:  true);
    }
    /// <summary>
    /// Scenes are updated first, then the auto-updated fields. A listener is called with no
    /// arguments; a result that is not a string becomes null through the as cast. Entries whose
    /// element is not a text field are skipped.
    /// </summary>
    public static void Update()
    {
        for(int i = 0; i < SOLRADOREngine.scenes_on_screen.Count; i++)
        {
            SOLRADOREngine.scenes_on_screen[i].Update();
        }
        
        for(int i = 0; i < SOLRADOREngine.autoupdate.Count; i++)
        {
            SOLRADORAutoUpdateElement element = SOLRADOREngine.autoupdate[i];
            if(element.el.is_text_field)
            {
                element.el.SetText(element.listener.Call(new object[0]) as string);
            }
        }
    }
    /// <summary>
    /// Returns the first entry for the element, or null.
    /// </summary>
    private static SOLRADORAutoUpdateElement FindAutoupdate(SOLRADORElement el)
    {
        foreach(SOLRADORAutoUpdateElement element in CollectionViews.GetArray<SOLRADORAutoUpdateElement>(SOLRADOREngine.autoupdate))
        {
            if(element.el == el)
            {
                return element;
            }
        }
        
        return null;
    }
    /// <summary>
    /// Removes only the first matching entry; an element added more than once keeps its other
    /// entries.
    /// </summary>
    public static void RemoveAutoupdate(SOLRADORElement el)
    {
        SOLRADORAutoUpdateElement found = SOLRADOREngine.FindAutoupdate(el:  el);
        if(found == null)
        {
            return;
        }
        
        SOLRADOREngine.autoupdate.Remove(item:  found);
    }
    /// <summary>
    /// No duplicate check is made. Update is called straight away so the text shows at once, which
    /// also updates every on-screen scene.
    /// </summary>
    public static void AddAutoupdate(SOLRADORElement el, Boo.Lang.ICallable listener)
    {
        SOLRADOREngine.autoupdate.Add(item:  new SOLRADORAutoUpdateElement(el, listener));
        SOLRADOREngine.Update();
    }
    /// <summary>
    /// Any modal already open is closed through its callback before the new one is stored.
    /// </summary>
    public static void SetModal(Boo.Lang.ICallable close_function)
    {
        SOLRADOREngine.CheckModal();
        SOLRADOREngine.modal_close_function = close_function;
    }
    public static void UnsetModal()
    {
        SOLRADOREngine.modal_close_function = null;
    }
    public static bool IsModal()
    {
        return SOLRADOREngine.modal_close_function != null;
    }
    /// <summary>
    /// The callback is cleared after it is called, so a second CheckModal does nothing.
    /// </summary>
    public static void CheckModal()
    {
        if(SOLRADOREngine.modal_close_function == null)
        {
            return;
        }
        
        UnityEngine.Debug.Log(message:  "Closing modal window, function: " + SOLRADOREngine.modal_close_function);
        SOLRADOREngine.modal_close_function.Call(new object[0]);
        SOLRADOREngine.modal_close_function = null;
    }
    /// <summary>
    /// Divides the mouse position by the camera size divider and flips y, because Unity's mouse
    /// origin is at the bottom-left. For example, with a screen height of 768, divider 1 and mouse
    /// y 200, this gives 568.
    /// </summary>
    public static UnityEngine.Vector2 MousePos()
    {
        float mouse_x = UnityEngine.Input.mousePosition.x / MainGame.prefs.cam_size_divider;
        float mouse_y = (float)GlobalPrefs.screen_height - UnityEngine.Input.mousePosition.y / MainGame.prefs.cam_size_divider;
        return new UnityEngine.Vector2(mouse_x, mouse_y);
    }
    public static void LoadAtlas(string name)
    {
        UnityEngine.Debug.Log(message:  "<color=yellowcol>LoadAtlas: " + name + "</color>");
        SOLRADOREngine.atlas_dict.LoadAtlas(name, GJCommon.PVR_SUPPORTED, GJCommon.USE_ETC_TEXTURES);
    }
    public static void LoadAtlas(exAtlas atlas)
    {
        SOLRADOREngine.atlas_dict.LoadAtlas(atlas);
    }
    /// <summary>
    /// A null atlas dictionary keeps the current one. A null prefab logs an error and returns
    /// before the screen size is stored, so GlobalPrefs keeps its old dimensions.
    /// </summary>
    public static void Init(GJAtlasDictionary atlases_dict, UnityEngine.GameObject gui_element_prefab, int screen_width, int screen_height)
    {
        if(atlases_dict != null)
        {
            SOLRADOREngine.atlas_dict = atlases_dict;
        }
        
        if(gui_element_prefab == null)
        {
            UnityEngine.Debug.LogError(message:  "Init GUI Engine: prefab is null!");
            return;
        }
        
        SOLRADORScene.prefab = gui_element_prefab;
        DynamicPicture.prefab_layer = SOLRADORScene.prefab.layer;
        GlobalPrefs.screen_height = screen_height;
        GlobalPrefs.screen_width = screen_width;
    }
    /// <summary>
    /// Affects only scenes that are on screen at the time of the call; click routing skips scenes
    /// that are not interactive.
    /// </summary>
    public static void SetAllOnscreenScenesInteraction(bool v)
    {
        foreach(SOLRADORScene scene in CollectionViews.GetArray<SOLRADORScene>(SOLRADOREngine.scenes_on_screen))
        {
            scene.interactive = v;
        }
    }

}
