/*
 * Holds the integer codes that identify kinds of game objects: city object kinds from 1 to 17 with
 * gaps, and character kinds at 50 and 51. The fields are static and not readonly, so any code can
 * reassign them.
 */
using System;

[Serializable]
public class GEOT {
	[NonSerialized]
	static public int T_CO_HOUSE = 1;
	[NonSerialized]
	static public int T_CO_JUNK = 3;
	[NonSerialized]
	static public int T_CO_REMOVE = 4;
	[NonSerialized]
	static public int T_CO_MOVE = 5;
	[NonSerialized]
	static public int T_CO_CHARM = 6;
	[NonSerialized]
	static public int T_CO_POP_HOUSE = 7;
    
	[NonSerialized]
    static public int T_DO_COLLECTABLE = 11;
    [NonSerialized]
	static public int T_CO_BUILD = 12;
    [NonSerialized]
	static public int T_CO_PRODUCT = 13;
    [NonSerialized]
	static public int T_CO_EXPANSION = 14;
    [NonSerialized]
	static public int T_CO_SHOW_HINT = 15;
    [NonSerialized]
	static public int T_CO_TO_INVENTORY = 16;
    [NonSerialized]
	static public int T_CO_MARKET = 17;
    
    /// <summary>
    /// Character codes sit apart from the object codes, which all stay below 20.
    /// </summary>
    [NonSerialized]
    static public int T_CHAR_BUILDER = 50;
    [NonSerialized]
    static public int T_CHAR_WONDERER = 51;
}
