/*
 * Base rule that passes each object add and remove notification on to every one of its type
 * groups. It also offers empty Update, TryToRemove and TryToMove hooks that subclasses override.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityScript.Lang;

[Serializable]
public class GJGameRule
{
	public bool active;
	/// <summary>
	/// Empty after construction, so notifications reach only the groups added to this list later.
	/// </summary>
	protected List<GJGameObjectTypeGroup> groups;

	protected int cur_counter;
	protected int split_parts;
		
	public GJGameRule()
	{
		groups = new List<GJGameObjectTypeGroup>();
		active = true;
		split_parts = 3;
	}
	
	/// <summary>
	/// A group ignores objects that share none of its types.
	/// </summary>
	public virtual void OnGameObjectAdded(GJGameObject obj)
	{
		foreach(GJGameObjectTypeGroup g in groups)
		{
			g.OnGameObjectAdded(obj);
		}
	}
	
	public virtual void OnGameObjectRemoved(GJGameObject obj)
	{
		foreach (var g in groups)
		{
			g.OnGameObjectRemoved(obj);
		}
	}
	
	public virtual void Update()
	{
	}
	
	/// <summary>
	/// Removal and move requests on a city object; the rules that handle them override these.
	/// </summary>
	public virtual void TryToRemove(CityObject cur_co)
	{
	}
	
	public virtual void TryToMove(CityObject cur_co)
	{
	}
}
