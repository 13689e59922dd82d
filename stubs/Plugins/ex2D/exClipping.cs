// Stand-in for the ex2D sprite plugin's exClipping: a rectangle (anchor, width, height at its
// object's position) that cuts the planes added to it. It keeps the list of those planes; each
// plane knows its clipping rectangle, so what is left visible can be worked out.
using System.Collections.Generic;
using UnityEngine;

public class exClipping : exPlane
{
	public List<exPlane> planes = new List<exPlane>();

	public void AddPlane(exPlane plane)
	{
		if (plane == null) return;
		if (!planes.Contains(plane)) planes.Add(plane);
		plane.clippingPlane = this;
	}

	public void RemovePlane(exPlane plane)
	{
		if (plane == null) return;
		planes.Remove(plane);
		if (plane.clippingPlane == this) plane.clippingPlane = null;
	}

	/// <summary>Releases all planes.</summary>
	public void Clear()
	{
		foreach (exPlane p in planes)
		{
			if (p != null && p.clippingPlane == this) p.clippingPlane = null;
		}
		planes.Clear();
	}
}
