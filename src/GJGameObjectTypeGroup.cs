/*
 * Keeps a list of game objects whose types include at least one of the group's type ids. Add and
 * remove notifications keep the list current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityScript.Lang;

[Serializable]
public class GJGameObjectTypeGroup
{
	public List<GJGameObject> objects;
	protected int[] types;

	public GJGameObjectTypeGroup(int[] types) 
	{
		objects = new List<GJGameObject>();
		this.types = types;
	}
	
	public virtual void OnGameObjectRemoved(GJGameObject obj)
	{
		for (var i = 0; i < types.Length; i++)
		{
			if(obj.types.Contains(types[i]))
			{
				objects.Remove(obj);
				// The break stops at the first shared type, so an object sharing several types is
				// added or removed only once.
				break;
			}
		}
	}
	
	public virtual void OnGameObjectAdded(GJGameObject obj)
	{
		for (var i = 0; i < types.Length; i++)
		{
			if(obj.types.Contains(types[i]))
			{
				objects.Add(obj);
				break;
			}
		}
	}
}
