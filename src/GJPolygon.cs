/*
 * Holds a closed polygon as an ordered vertex list and answers two geometric queries about it:
 * which edge lies nearest a point, and whether a point is inside. The edge from the last vertex
 * back to the first closes the outline, and both queries walk every edge of it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GJPolygon
{
    public GJPolygon()
    {
        verts = new List<Vector2>();
    }

    // returns the index of the edge the point is closest to
    public virtual int FindNearestEdge(Vector2 point)
    {
        // The value here is never compared: the i == 0 test below makes the first edge the
        // starting best. With no vertices the loop never runs and edge 0 is returned.
        var best_distance = 0f;
        var nearest_edge_index = 0;
        for (var i = 0; i < verts.Count; i++)
        {
            var seg_start = i;
            var seg_end = i + 1;
            // Wraps around so the last index pairs with vertex 0, covering the closing edge.
            if (seg_end >= verts.Count) seg_end = 0;

            var new_distance = GJGraphics.DistanceToLine(verts[seg_start], verts[seg_end], point);
            if (i == 0 || new_distance < best_distance)
            {
                nearest_edge_index = i;
                best_distance = new_distance;
            }
        }

        return nearest_edge_index;
    }

    public virtual int FindNearestEdge(float x, float y)
    {
        return FindNearestEdge(new Vector2(x, y));
    }

    public virtual bool IsPointInside(float x, float y)
    {
        // Fewer than three vertices enclose no area, so every point counts as outside.
        if (verts.Count < 3)
            return false;

        var j = verts.Count - 1;
        var inside = false;

        for (var i = 0; i < verts.Count; i++)
        {
            // Ray casting: each edge crossing the horizontal line through y to the left of x flips
            // the result. The strict-below, at-or-above test counts a shared vertex only once.
            if (((verts[i].y < y && verts[j].y >= y) || (verts[j].y < y && verts[i].y >= y)) &&
                (verts[i].x + (y - verts[i].y) / (verts[j].y - verts[i].y) * (verts[j].x - verts[i].x) < x))
                inside = !inside;

            j = i;
        }

        return inside;
    }

    public virtual bool IsPointInside(Vector2 p)
    {
        return IsPointInside(p.x, p.y);
    }

    public virtual GJPolygon Clone()
    {
        var clone = new GJPolygon();
        // Vector2 is a struct, so the clone's list holds copies independent of this polygon.
        foreach (var v in verts)
            clone.verts.Add(v);
        return clone;
    }

    public List<Vector2> verts;
}
