// Stand-in for the Unity engine's Material (named shader properties: colors, floats, vectors, textures)
// and Shader (found by name).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		public Material() : this(Shader.Find("Diffuse")) { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { CopyPropertiesFromMaterial(source); shader = source.shader; name = source.name; renderQueue = source.renderQueue; }

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

		public void SetColor(string n, Color c) => m_Colors[n] = c;
		public Color GetColor(string n) => m_Colors.TryGetValue(n, out Color c) ? c : (n == "_Color" || n == "_TintColor" ? Color.white : default);
		public void SetFloat(string n, float v) => m_Floats[n] = v;
		public void SetVector(string n, Vector4 v) => m_Vectors[n] = v;
		public Vector4 GetVector(string n) => m_Vectors.TryGetValue(n, out Vector4 v) ? v : m_Colors.TryGetValue(n, out Color c) ? (Vector4)c : default;
		public void SetTexture(string n, Texture t) => m_Textures[n] = t;
		public Texture GetTexture(string n) => m_Textures.TryGetValue(n, out Texture t) ? t : null;

		public void CopyPropertiesFromMaterial(Material m)
		{
			m_Colors = new Dictionary<string, Color>(m.m_Colors);
			m_Floats = new Dictionary<string, float>(m.m_Floats);
			m_Vectors = new Dictionary<string, Vector4>(m.m_Vectors);
			m_Textures = new Dictionary<string, Texture>(m.m_Textures);
		}

		internal override void OnCloned() => CopyPropertiesFromMaterial(this);
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			if (name == null) return null;
			lock (s_Shaders)
			{
				// Any name gives a shader here, made on the first request and reused for later
				// ones, while Unity gives null for a shader it cannot find.
				if (!s_Shaders.TryGetValue(name, out Shader s)) s_Shaders[name] = s = new Shader { name = name };
				return s;
			}
		}
	}
}
