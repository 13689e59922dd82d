/*
 * Keeps atlas references and graphics lists in static fields, so one set is shared across the
 * whole program without creating an instance.
 */
using System.Collections.Generic;

[System.Serializable]
public class ExternalGFX
{

    static public exAtlas gui_atlas_2;
    static public exAtlas gui_atlas_3;

    static public exAtlas gui_atlas_hq;

    static public exAtlas icons_gui;
    static public exAtlas shopicons;
    static public exAtlas dropitem_atlas;

    static public exAtlas gui_atlas_retina_2;

    static public List<exAtlas> cobjs = new List<exAtlas>();
    static public List<exAtlas> gui = new List<exAtlas>();
    static public List<GJIsoPack> iso_objs = new List<GJIsoPack>();
    static public List<string> iso_objs_names = new List<string>();

    static public void Reset()
    {

        // The chained assignment nulls all seven atlas fields, while the four lists keep their
        // items because Reset does not clear them.
        gui_atlas_2 = gui_atlas_3 = gui_atlas_hq = icons_gui = shopicons = dropitem_atlas = gui_atlas_retina_2 = null;
    }
}
