/*
 * Base rule that forwards every added or removed object to each of its type groups. Its Update
 * does nothing, and the engine skips a rule whose active flag is false.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GJGameRule
{
	public bool active = true;
	protected List<GJGameObjectTypeGroup> groups = new List<GJGameObjectTypeGroup>();
	protected int cur_counter = 0;
	
	protected int split_parts = 3;
	
	public void OnGameObjectAdded(GJGameObject obj)
	{
		foreach(GJGameObjectTypeGroup g in groups)
		{
			g.OnGameObjectAdded(obj);
		}
	}
	
	
	public void OnGameObjectRemoved(GJGameObject obj)
	{
		foreach(GJGameObjectTypeGroup g in groups)
		{
			g.OnGameObjectRemoved(obj);
		}
	}
	
	public virtual void Update()
	{
		
	}
}
