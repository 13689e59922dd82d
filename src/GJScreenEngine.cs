/*
 * Base screen engine with empty Update and move hooks for subclasses. The move hook receives the
 * object's previous x and y.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityScript.Lang;

[Serializable]
public class GJScreenEngine
{
	public GJScreenEngine() 
	{
	}
	
	public virtual void Update()
	{
	}
	
	public virtual void OnGameObjectMoved(GJGameObject obj, float old_x, float old_y)
	{
	}
}
