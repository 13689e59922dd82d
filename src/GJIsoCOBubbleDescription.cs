/*
 * Serializable record that pairs an id with a sprite name, empty by default.
 */
using System;

[Serializable]
public class GJIsoCOBubbleDescription
{
	public int id;
	public string spr_name = string.Empty;
	
	
	public GJIsoCOBubbleDescription()
	{
	}
}
