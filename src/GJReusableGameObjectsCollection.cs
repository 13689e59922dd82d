/*
 * Holds a list of GameObjects, a list of ints and a stack of free indexes, all created empty by
 * the constructor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
internal class GJReusableGameObjectsCollection
{
	public List<GameObject> objs;
	public List<int> ids;
	public Stack<int> free_idxs;

	public GJReusableGameObjectsCollection ()
	{
		objs = new List<GameObject>();
		ids = new List<int>();
		free_idxs =  new Stack<int>();
	}

	/// <summary>
	/// An empty stack gives false.
	/// </summary>
	public virtual bool has_free { get { return free_idxs.Count != 0; } }
}
