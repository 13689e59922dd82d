// Stand-in for the Unity engine's Resources: loads from the repo's Resources/ folder.
//   path.prefab.json  a GameObject tree: {"name", "active", "layer", "tag", "localPosition", "localEulerAngles",
//                     "localScale", "components": [{"$type": "TypeName", field: value...}], "children": [...]}
//   path.json         a ScriptableObject (or other object): the type named by "$type", else the one asked for,
//                     its serialized fields set from the JSON; asked as a Component: a lone GameObject holding it;
//                     asked as a TextAsset, or untyped with no "$type": a TextAsset of the file's text
//   path.txt/.bytes/.xml/.csv/... a TextAsset
//   art (Texture2D, Material, AudioClip, Sprite, Shader, Mesh, Font...): a blank placeholder, file or not.
// The folder: $GAME_RESOURCES, else Resources/ beside Game.sln above the program or the current directory.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static string s_Root;
		static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
		static readonly string[] s_TextExts = { ".txt", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		static readonly (string ext, Type type)[] s_ArtExts =
		{
			(".png", typeof(Texture2D)), (".jpg", typeof(Texture2D)), (".jpeg", typeof(Texture2D)), (".psd", typeof(Texture2D)),
			(".tga", typeof(Texture2D)), (".pvr", typeof(Texture2D)), (".mat", typeof(Material)), (".shader", typeof(Shader)),
			(".wav", typeof(AudioClip)), (".mp3", typeof(AudioClip)), (".ogg", typeof(AudioClip)), (".aif", typeof(AudioClip)),
		};

		public static string Root
		{
			get
			{
				if (s_Root != null) return s_Root;
				string env = Environment.GetEnvironmentVariable("GAME_RESOURCES");
				if (!string.IsNullOrEmpty(env)) return s_Root = env;
				return s_Root = FindRepoResources(AppContext.BaseDirectory) ?? FindRepoResources(Directory.GetCurrentDirectory())
					?? Path.Combine(Directory.GetCurrentDirectory(), "Resources");
			}
		}

		static string FindRepoResources(string start)
		{
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				if (File.Exists(Path.Combine(d.FullName, "Game.sln"))) return Path.Combine(d.FullName, "Resources");
			return null;
		}

		internal static void ResetCache() => s_Cache.Clear();

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			Type type = systemTypeInstance ?? typeof(Object);
			path = path.Replace('\\', '/').Trim('/');
			if (s_Cache.TryGetValue((path, type), out Object cached) && !Object.IsNull(cached)) return cached;
			Object o = null;
			try { o = LoadUncached(path, type); }
			catch (Exception e) { Debug.LogError("Resources.Load(\"" + path + "\"): " + e.Message); }
			if (o != null) s_Cache[(path, type)] = o;
			return o;
		}

		static Object LoadUncached(string path, Type type)
		{
			string full = Path.Combine(Root, path);
			string name = Path.GetFileName(path);

			if (File.Exists(full + ".prefab.json") && (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type)))
			{
				GameObject go = LoadPrefab(JObject.Parse(File.ReadAllText(full + ".prefab.json")), name, null);
				if (type.IsAssignableFrom(typeof(GameObject))) return go;
				return go.GetComponent(type);
			}
			if (File.Exists(full + ".json"))
			{
				string text = File.ReadAllText(full + ".json");
				if (type == typeof(TextAsset)) return new TextAsset(text) { name = name };
				JObject json = JObject.Parse(text);
				if (json["$type"] == null && (type == typeof(Object) || type.IsAssignableFrom(typeof(TextAsset)))) return new TextAsset(text) { name = name };
				return FromJson(json, type, name);
			}
			if (typeof(TextAsset).IsAssignableFrom(type) || type == typeof(Object))
				foreach (string ext in s_TextExts)
					if (File.Exists(full + ext)) return new TextAsset(File.ReadAllBytes(full + ext)) { name = name };
			if (type == typeof(Object) || type == typeof(Texture))
				foreach (var (ext, artType) in s_ArtExts)
					if (File.Exists(full + ext) && type.IsAssignableFrom(artType)) return Blank(artType, name);
			if (IsArt(type)) return Blank(type, name);
			return null;
		}

		static bool IsArt(Type t) =>
			typeof(Texture).IsAssignableFrom(t) || t == typeof(Material) || t == typeof(AudioClip) || t == typeof(Sprite)
			|| t == typeof(Shader) || t == typeof(Mesh);

		static Object Blank(Type t, string name)
		{
			if (t == typeof(Texture)) t = typeof(Texture2D);
			Object o = t == typeof(Shader) ? Shader.Find(name) : (Object)Activator.CreateInstance(t, true);
			o.name = name;
			return o;
		}

		static Object FromJson(JObject json, Type type, string name)
		{
			Type t = type;
			if (json["$type"] is JValue tv)
			{
				Type named = EngineLoop.FindType((string)tv);
				if (named == null) { Debug.LogError("Resources: no type named " + tv + " for " + name); return null; }
				if (!type.IsAssignableFrom(named) && !typeof(Component).IsAssignableFrom(named)) return null;
				t = named;
			}
			if (t.IsAbstract || t == typeof(Object)) { Debug.LogError("Resources: " + name + ".json names no type ($type)"); return null; }
			if (typeof(Component).IsAssignableFrom(t))
			{
				var go = new GameObject(name, true);
				Component c = go.AddComponent(t);
				Serialization.Populate(c, json);
				return type == typeof(Object) || type == typeof(GameObject) ? go : type.IsAssignableFrom(t) ? c : null;
			}
			var o = (Object)Activator.CreateInstance(t, true);
			o.name = name;
			Serialization.Populate(o, json);
			if (o is ScriptableObject so) so.Enable();
			return o;
		}

		// A prefab: an asset GameObject tree, outside the scene until it is instantiated.
		internal static GameObject LoadPrefab(JObject json, string defaultName, Transform parent)
		{
			var go = new GameObject((string)json["name"] ?? defaultName, true);
			if (parent != null) go.transform.SetParent(parent, false);
			if (json["active"] != null) go.m_ActiveSelf = (bool)json["active"];
			if (json["layer"] != null) go.layer = (int)json["layer"];
			if (json["tag"] != null) go.tag = (string)json["tag"];
			if (json["localPosition"] != null) go.transform.localPosition = Serialization.ToObject(json["localPosition"], typeof(Vector3)) is Vector3 p ? p : default;
			if (json["localEulerAngles"] != null) go.transform.localEulerAngles = (Vector3)Serialization.ToObject(json["localEulerAngles"], typeof(Vector3));
			if (json["localScale"] != null) go.transform.localScale = (Vector3)Serialization.ToObject(json["localScale"], typeof(Vector3));
			if (json["components"] is JArray comps)
				foreach (JObject cj in comps)
				{
					Type t = EngineLoop.FindType((string)cj["$type"] ?? "");
					if (t == null || !typeof(Component).IsAssignableFrom(t)) { Debug.LogError("Resources: prefab " + defaultName + ": no component type " + cj["$type"]); continue; }
					Component c = t == typeof(Transform) ? go.transform : go.GetComponent(t) ?? go.AddComponent(t);
					if (!(c is Transform)) Serialization.Populate(c, cj);
				}
			if (json["children"] is JArray kids)
				foreach (JObject kj in kids) LoadPrefab(kj, "GameObject", go.transform);
			return go;
		}

		/// <summary>
		/// Here this only drops the cache entries that hold the object, so a later Load builds a
		/// new one and the object itself stays usable, while Unity unloads the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload)
		{
			if ((object)assetToUnload == null) return;
			var keys = new List<(string, Type)>();
			foreach (var kv in s_Cache) if (ReferenceEquals(kv.Value, assetToUnload)) keys.Add(kv.Key);
			foreach (var k in keys) s_Cache.Remove(k);
		}
		/// <summary>
		/// Nothing is unloaded and the cache is left as it is, while Unity frees the assets that
		/// nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
	}
}
