/*
 * Grid cell record for the A* search, holding its costs and the link back to its predecessor.
 */
using System;
using UnityEngine;

[Serializable]
public class GJPathFinderNode
{
	public int x;
	public int y;
	
	public int _g;
	public int _h;
	
	public GJPathFinderNode _came_from;

    public GJPathFinderNode()
    {
    }
    public GJPathFinderNode(int _x, int _y)
    {
        x = _x;
		y = _y;
    }
}
