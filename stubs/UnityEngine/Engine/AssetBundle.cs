// Stand-in for the Unity engine's AssetBundle: a downloaded bundle whose assets are looked up in
// Resources by name (the stand-in has no bundle format).
using System;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		public Object mainAsset => null;
		public bool Contains(string name) => Resources.Load(name) != null;
		public Object Load(string name) => Resources.Load(name);
		public Object Load(string name, Type type) => Resources.Load(name, type);
		public Object LoadAsset(string name) => Resources.Load(name);
		public Object LoadAsset(string name, Type type) => Resources.Load(name, type);
		public T LoadAsset<T>(string name) where T : Object => Resources.Load<T>(name);
		public Object[] LoadAll() => new Object[0];
		public Object[] LoadAllAssets() => new Object[0];
		public Object[] LoadAllAssets(Type type) => new Object[0];
		public string[] GetAllAssetNames() => new string[0];
		public void Unload(bool unloadAllLoadedObjects) { }
		public static AssetBundle LoadFromFile(string path) => System.IO.File.Exists(path) ? new AssetBundle { name = path } : null;
		public static AssetBundle LoadFromMemory(byte[] binary) => new AssetBundle();
		public static AssetBundle CreateFromMemoryImmediate(byte[] binary) => new AssetBundle();
	}
}
