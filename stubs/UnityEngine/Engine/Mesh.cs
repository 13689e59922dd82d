// Stand-in for the Unity engine's Mesh (vertex data holder with bounds) and Bounds (an axis-aligned box).
using System;

namespace UnityEngine
{
	public struct Bounds
	{
		Vector3 m_Center, m_Extents;

		public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

		public Vector3 center { get => m_Center; set => m_Center = value; }
		public Vector3 extents { get => m_Extents; set => m_Extents = value; }
		public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
		public Vector3 min { get => m_Center - m_Extents; set => SetMinMax(value, max); }
		public Vector3 max { get => m_Center + m_Extents; set => SetMinMax(min, value); }

		public void SetMinMax(Vector3 min, Vector3 max) { m_Extents = (max - min) * 0.5f; m_Center = min + m_Extents; }
		public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
		public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
		public void Expand(float amount) { m_Extents += new Vector3(amount, amount, amount) * 0.5f; }
		public void Expand(Vector3 amount) { m_Extents += amount * 0.5f; }
		public bool Contains(Vector3 p)
		{
			Vector3 a = min, b = max;
			return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
		}
		public bool Intersects(Bounds o)
		{
			Vector3 a = min, b = max, oa = o.min, ob = o.max;
			return a.x <= ob.x && b.x >= oa.x && a.y <= ob.y && b.y >= oa.y && a.z <= ob.z && b.z >= oa.z;
		}
		public float SqrDistance(Vector3 p) { Vector3 c = Vector3.Max(min, Vector3.Min(max, p)); return (c - p).sqrMagnitude; }
		public override string ToString() => "Center: " + m_Center + ", Extents: " + m_Extents;
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		int[][] m_SubMeshes = { new int[0] };

		public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector4[] tangents { get; set; } = new Vector4[0];
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 { get => Array.ConvertAll(colors, c => (Color32)c); set => colors = value == null ? new Color[0] : Array.ConvertAll(value, c => (Color)c); }
		public int[] triangles { get => (int[])m_SubMeshes[0].Clone(); set { m_SubMeshes = new[] { value == null ? new int[0] : (int[])value.Clone() }; RecalculateBounds(); } }
		public Bounds bounds { get; set; }
		public int vertexCount => m_Vertices.Length;
		public int subMeshCount
		{
			get => m_SubMeshes.Length;
			set { var n = new int[Math.Max(1, value)][]; for (int i = 0; i < n.Length; i++) n[i] = i < m_SubMeshes.Length ? m_SubMeshes[i] : new int[0]; m_SubMeshes = n; }
		}

		public void SetTriangles(int[] tris, int submesh) { if (submesh >= subMeshCount) subMeshCount = submesh + 1; m_SubMeshes[submesh] = tris == null ? new int[0] : (int[])tris.Clone(); }
		public int[] GetTriangles(int submesh) => (int[])m_SubMeshes[submesh].Clone();
		public int[] GetIndices(int submesh) => GetTriangles(submesh);

		public void Clear() => Clear(true);
		public void Clear(bool keepVertexLayout)
		{
			m_Vertices = new Vector3[0]; uv = new Vector2[0]; uv2 = new Vector2[0]; normals = new Vector3[0]; tangents = new Vector4[0];
			colors = new Color[0]; m_SubMeshes = new[] { new int[0] }; bounds = default;
		}
		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = default; return; }
			var b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
			bounds = b;
		}
		public void RecalculateNormals() { normals = new Vector3[m_Vertices.Length]; for (int i = 0; i < normals.Length; i++) normals[i] = Vector3.back; }
		public void Optimize() { }
		public void MarkDynamic() { }
		public void UploadMeshData(bool markNoLogerReadable) { }

		internal override void OnCloned()
		{
			m_Vertices = (Vector3[])m_Vertices.Clone();
			m_SubMeshes = Array.ConvertAll(m_SubMeshes, s => (int[])s.Clone());
		}
	}
}
