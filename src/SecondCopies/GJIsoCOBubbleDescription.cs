/*
 * Serializable bubble description that pairs an id with a sprite name, which starts as an empty
 * string rather than null.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityScript.Lang;

[Serializable]
public class GJIsoCOBubbleDescription
{
	public string spr_name;
	public int id;
	
	public GJIsoCOBubbleDescription()
	{
		spr_name = (string.Empty);
	}
}
