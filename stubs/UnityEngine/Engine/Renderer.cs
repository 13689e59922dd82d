// Stand-in for the Unity engine's Renderer, MeshRenderer and MeshFilter: holders of what is set on them
// (nothing is drawn). Renderer.material gives this renderer its own copy of the shared material, as the engine does.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Shared = new Material[0];
		Material[] m_Instanced;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get => m_Shared.Length > 0 ? m_Shared[0] : null;
			set { sharedMaterials = value == null ? new Material[0] : new[] { value }; }
		}
		public Material[] sharedMaterials
		{
			get => (Material[])m_Shared.Clone();
			set { m_Shared = value == null ? new Material[0] : (Material[])value.Clone(); m_Instanced = null; }
		}
		public Material material
		{
			get { Material[] ms = materials; return ms.Length > 0 ? ms[0] : null; }
			set { sharedMaterial = value; m_Instanced = (Material[])m_Shared.Clone(); }
		}
		public Material[] materials
		{
			get
			{
				if (m_Instanced == null)
				{
					m_Instanced = new Material[m_Shared.Length];
					for (int i = 0; i < m_Shared.Length; i++)
						m_Instanced[i] = m_Shared[i] == null ? null : new Material(m_Shared[i]) { name = m_Shared[i].name + " (Instance)" };
					m_Shared = (Material[])m_Instanced.Clone();
				}
				return (Material[])m_Instanced.Clone();
			}
			set { sharedMaterials = value; m_Instanced = (Material[])m_Shared.Clone(); }
		}

		internal override void OnCloned()
		{
			if (m_Instanced != null) m_Shared = (Material[])m_Instanced.Clone();
			m_Instanced = null;
		}
	}

	public class MeshRenderer : Renderer { }

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;
		public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
		public Mesh mesh { get => m_Mesh ??= new Mesh(); set => m_Mesh = value; }
	}
}
