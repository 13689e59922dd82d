// Stand-in for the Unity engine's Mesh: a vertex data holder (it keeps no bounds).
using System;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		int[][] m_SubMeshes = { new int[0] };

		public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public int[] triangles { get => (int[])m_SubMeshes[0].Clone(); set { m_SubMeshes = new[] { value == null ? new int[0] : (int[])value.Clone() }; RecalculateBounds(); } }
		public int vertexCount => m_Vertices.Length;

		public void RecalculateBounds() { }
		/// <summary>
		/// Every normal is set to Vector3.back here, while Unity computes the normals from the
		/// triangles.
		/// </summary>
		public void RecalculateNormals() { normals = new Vector3[m_Vertices.Length]; for (int i = 0; i < normals.Length; i++) normals[i] = Vector3.back; }

		internal override void OnCloned()
		{
			m_Vertices = (Vector3[])m_Vertices.Clone();
			m_SubMeshes = Array.ConvertAll(m_SubMeshes, s => (int[])s.Clone());
		}
	}
}
