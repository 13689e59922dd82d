/*
 * Serializable description of an iso layer: an id, a name and a clickable flag that defaults to
 * true.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityScript.Lang;

[Serializable]
public class GJIsoLayerDescription
{
	public int id;
	public string name;
	public bool clickable;
	
	public GJIsoLayerDescription()
	{
		clickable = true;
	}
}
