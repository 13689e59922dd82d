/*
 * Static helpers that return the given collection, or its keys, as the same object rather than a
 * copy, with GetArray overloaded as an extension.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class CollectionViews
{
	public static Dictionary<string,float>.KeyCollection GetKeysOfDictStringFloat(Dictionary<string,float> d) {
		// Keys is a live view, so later edits to the dictionary show through it.
		return d.Keys;
	}
	
	public static IList<T> GetArray<T>(this IList<T> list) {
        return list;
    }	
	
	public static IEnumerable<T> GetArray<T>(this IEnumerable<T> list) {
        return list;
    }
	
	public static IEnumerable<T> GetArrayOfEnumerable<T>(IEnumerable<T> list) {
        return list;
    }

	public static ICollection GetStringArrayOfHashtable(Hashtable ht) {
		return ht.Keys;
	}
	
	public static ArrayList GetArray(this ArrayList list) {
        return list;
    }
}
