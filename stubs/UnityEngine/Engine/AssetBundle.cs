// Stand-in for the Unity engine's AssetBundle: a downloaded bundle whose assets are looked up in
// Resources by name (the stand-in has no bundle format).
using System;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		public bool Contains(string name) => Resources.Load(name) != null;
		public Object LoadAsset(string name) => Resources.Load(name);
		public T LoadAsset<T>(string name) where T : Object => Resources.Load<T>(name);
	}
}
