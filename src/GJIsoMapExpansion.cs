/*
 * Holds a rectangular map region by id, corner position and size, defaulting to 20 by 20. It is
 * written to and read from a keyed dictionary that omits the size when it equals 20, and a
 * colon-joined string that carries all five values. Static lookups test a point against a list of
 * regions.
 */
using NorteNia.Utilities;

[System.Serializable]
public class GJIsoMapExpansion {
	public int id;
	public int x;
	public int y;
	public int width;
	public int height;
	
	[System.NonSerialized] public bool debug_visible;
	
	public GJIsoMapExpansion () {
		width = 20;
		height = 20;
	}
	
	public GJIsoMapExpansion (System.Collections.Generic.Dictionary<string,object> table) {
		width = 20;
		height = 20;
		id = (table).GetInt("id");
		x = (table).GetInt("x");
		y = (table).GetInt("y");
		width = (table).GetInt("w", width);
		height = (table).GetInt("h", height);
	}
	
	public virtual System.Collections.Generic.Dictionary<string,object> ToEncode () {
		System.Collections.Generic.Dictionary<string,object> result = new System.Collections.Generic.Dictionary<string,object>();
		result.Add("id", id);
		result.Add("x", x);
		result.Add("y", y);
		// Sizes of 20 are left out; the table constructor falls back to 20 for w and h.
		if (width != 20)
			result.Add("w", width);
		if (height != 20)
			result.Add("h", height);
		return result;
	}
	
	public virtual void ToGJCode (System.Text.StringBuilder sb) {
		// Writes id:x:y:width:height, so id 3 at (10,40) with default size gives 3:10:40:20:20.
		sb.Append(id);
		sb.Append(":");
		sb.Append(x);
		sb.Append(":");
		sb.Append(y);
		sb.Append(":");
		sb.Append(width);
		sb.Append(":");
		sb.Append(height);
	}
	
	public static GJIsoMapExpansion FromGJCode (string input) {
		GJIsoMapExpansion result = new GJIsoMapExpansion();
		// Fewer than five tokens throws IndexOutOfRangeException.
		string[] toks = input.Split(":"[0]);
		result.id = System.Int32.Parse(toks[0]);
		result.x = System.Int32.Parse(toks[1]);
		result.y = System.Int32.Parse(toks[2]);
		result.width = System.Int32.Parse(toks[3]);
		result.height = System.Int32.Parse(toks[4]);
		return result;
	}
	
	public static GJIsoMapExpansion FindExpansionUnderXY (System.Collections.Generic.List<GJIsoMapExpansion> active_expansions, int x, int y) {
		
		// Bounds are half-open: a region at x 10 with width 20 covers x 10 to 29, and overlapping
		// regions resolve to the first in list order.
		foreach (GJIsoMapExpansion exp in CollectionViews.GetArray<GJIsoMapExpansion>(active_expansions))
			if (x >= exp.x && y >= exp.y && x < (exp.x+exp.width) && y < (exp.y+exp.height))
				return exp;
		
		return null;
	}

	public static System.Boolean IsPointOnExpansion (System.Collections.Generic.List<GJIsoMapExpansion> active_expansions, int x, int y) {
		return GJIsoMapExpansion.FindExpansionUnderXY(active_expansions, x, y) != null;
	}
}
