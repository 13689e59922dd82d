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
		Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

		public Material() : this(Shader.Find("Diffuse")) { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { CopyPropertiesFromMaterial(source); shader = source.shader; name = source.name; renderQueue = source.renderQueue; }
		public Material(string contents) : this(Shader.Find("Diffuse")) { }

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public string[] shaderKeywords { get; set; } = new string[0];
		public int passCount => 1;

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
		public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

		public void SetColor(string n, Color c) => m_Colors[n] = c;
		public Color GetColor(string n) => m_Colors.TryGetValue(n, out Color c) ? c : (n == "_Color" || n == "_TintColor" ? Color.white : default);
		public void SetFloat(string n, float v) => m_Floats[n] = v;
		public float GetFloat(string n) => m_Floats.TryGetValue(n, out float v) ? v : 0f;
		public void SetInt(string n, int v) => m_Floats[n] = v;
		public int GetInt(string n) => (int)GetFloat(n);
		public void SetVector(string n, Vector4 v) => m_Vectors[n] = v;
		public Vector4 GetVector(string n) => m_Vectors.TryGetValue(n, out Vector4 v) ? v : m_Colors.TryGetValue(n, out Color c) ? (Vector4)c : default;
		public void SetTexture(string n, Texture t) => m_Textures[n] = t;
		public Texture GetTexture(string n) => m_Textures.TryGetValue(n, out Texture t) ? t : null;
		public void SetTextureOffset(string n, Vector2 v) => m_Offsets[n] = v;
		public Vector2 GetTextureOffset(string n) => m_Offsets.TryGetValue(n, out Vector2 v) ? v : Vector2.zero;
		public void SetTextureScale(string n, Vector2 v) => m_Scales[n] = v;
		public Vector2 GetTextureScale(string n) => m_Scales.TryGetValue(n, out Vector2 v) ? v : Vector2.one;
		public bool HasProperty(string n) => true;
		public void EnableKeyword(string k) { }
		public void DisableKeyword(string k) { }
		public void SetPass(int pass) { }

		public void CopyPropertiesFromMaterial(Material m)
		{
			m_Colors = new Dictionary<string, Color>(m.m_Colors);
			m_Floats = new Dictionary<string, float>(m.m_Floats);
			m_Vectors = new Dictionary<string, Vector4>(m.m_Vectors);
			m_Textures = new Dictionary<string, Texture>(m.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(m.m_Offsets);
			m_Scales = new Dictionary<string, Vector2>(m.m_Scales);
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
				if (!s_Shaders.TryGetValue(name, out Shader s)) s_Shaders[name] = s = new Shader { name = name };
				return s;
			}
		}
		public bool isSupported => true;
		public int maximumLOD { get; set; } = -1;
		public static int PropertyToID(string name) => name.GetHashCode();
		public static void SetGlobalColor(string n, Color c) { }
		public static void SetGlobalFloat(string n, float v) { }
		public static void SetGlobalTexture(string n, Texture t) { }
	}
}
