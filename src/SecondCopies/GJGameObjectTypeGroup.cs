/*
 * Tracks the objects whose type list shares at least one type with this group's types, kept
 * current by add and remove notices from a rule.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GJGameObjectTypeGroup
{
	protected int[] types;
	public List<GJGameObject> objects = new List<GJGameObject>();
	
	public GJGameObjectTypeGroup(int[] types)
	{
		this.types = types;
	}
	
	public void OnGameObjectRemoved(GJGameObject obj)
	{
		foreach(int i in types)
		{
			if(obj.types.Contains(i))
			{
				objects.Remove(obj);
				return;
			}
		}
	}
	
	public void OnGameObjectAdded(GJGameObject obj)
	{
		foreach(int i in types)
		{
			// Returning on the first match adds an object only once, even when several of its
			// types match.
			if(obj.types.Contains(i))
			{
				objects.Add(obj);
				return;
			}				
		}
	}
}
