/*
 * Small drawing and geometry helpers.
 */
using System;
using UnityEngine;

[Serializable]
public class GJGraphics
{
	
	public GJGraphics()
	{
	}
	
	
	
	public static float DistanceToLine(Vector2 line_p1, Vector2 line_p2, Vector2 p)
	{
		// Projects p onto the infinite line through both points. For p1 (0,0), p2 (2,0) and p
		// (5,4), d is 5, the projected point is (5,0) and the distance is 4, even though p lies
		// past p2.
		var dir = new Vector2(line_p2.x - line_p1.x, line_p2.y - line_p1.y);
		dir.Normalize();
		
		var v = new Vector2(p.x - line_p1.x, p.y - line_p1.y);
		
		var d = v.x*dir.x + v.y*dir.y;
		var p_line = new Vector2(dir.x*d + line_p1.x, dir.y*d + line_p1.y);
		
		float dist = Mathf.Sqrt(Mathf.Pow(p.x - p_line.x, 2) + Mathf.Pow(p.y - p_line.y, 2));
		
		return dist;
	}
	
	public static void DrawRect(Rect r)
	{
		Color c = Color.red;
		var m = new Mesh();
		m.name ="Rect";
		
		// Each call creates a new GameObject holding an r.width by r.height quad at z 0.01, split
		// into two triangles and placed at (r.x, r.y).
		m.vertices = new Vector3[] {new Vector3(0, 0, 0.01f),
		                           new Vector3(r.width, 0, 0.01f),
		                           new Vector3(r.width, r.height, 0.01f),
					               new Vector3(0, r.height, 0.01f)};
		
		m.uv = new Vector2[] {new Vector2(0, 0),
							  new Vector2(0, 1),
							  new Vector2(1, 1),
							  new Vector2(1, 0)};
		
		
		m.triangles = new int[] {0, 1, 2, 0, 2, 3};
		
		m.RecalculateNormals();
		GameObject go = new GameObject("_RECT", typeof(MeshRenderer), typeof(MeshFilter));
		go.GetComponent<MeshFilter>().mesh = m;
		
		go.transform.position = new Vector3(r.x, go.transform.position.y, go.transform.position.z);
		go.transform.position = new Vector3(go.transform.position.x, r.y, go.transform.position.z);
	}
}
