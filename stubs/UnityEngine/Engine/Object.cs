// Stand-in for the Unity engine's Object: name, instance id, Destroy (deferred to the frame's end, then
// the object compares == null), Instantiate (a copy of a GameObject tree with its components).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		int m_InstanceID = ++s_NextId;
		string m_Name = "";
		internal bool m_Destroyed;
		internal bool m_DestroyQueued;

		public virtual string name { get => m_Name; set => m_Name = value ?? ""; }

		public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
		public override int GetHashCode() => m_InstanceID;
		public override bool Equals(object other) => other is Object o ? Compare(this, o) : (other == null && IsNull(this));

		internal static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;
		static bool Compare(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object a, Object b) => Compare(a, b);
		public static bool operator !=(Object a, Object b) => !Compare(a, b);
		public static implicit operator bool(Object o) => !IsNull(o);

		// Destroy: done at the end of the current frame (or after t seconds of game time).
		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineLoop.QueueDestroy(obj, t);
		}
		public static void DestroyObject(Object obj) => Destroy(obj, 0f);

		internal virtual void DestroyInternal() { m_Destroyed = true; }

		// Instantiate: a copy; a GameObject (or a component's GameObject) is copied with its whole tree.
		public static Object Instantiate(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return CloneObject(original, null, false, default, default);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return CloneObject(original, null, true, position, rotation);
		}
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);

		static Object CloneObject(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
		{
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				Object copy = original.CloneShallow();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(srcGo, map);
			root.name = srcGo.name + "(Clone)";
			foreach (var kv in map)
				if (kv.Value is Component c && !(c is Transform)) RemapFields(c, map);
			if (place) { root.transform.position = position; root.transform.rotation = rotation; }
			root.transform.SetParent(parent, false);
			root.AwakeTree();
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false);
			go.layer = src.layer;
			go.tag = src.tag;
			go.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.CopyLocalFrom(src.transform);
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || IsNull(c)) continue;
				Component cc = (Component)c.CloneShallow();
				cc.AttachTo(go);
				map[c] = cc;
			}
			foreach (Transform child in src.transform.m_Children.ToArray())
			{
				GameObject cg = CloneTree(child.gameObject, map);
				cg.transform.SetParent(go.transform, false);
			}
			return go;
		}

		// A shallow copy with a new identity and the engine's own bookkeeping cleared.
		internal Object CloneShallow()
		{
			// MemberwiseClone copies every field, private and non-serialized ones included, and
			// shares arrays and lists with the original, while Unity's Instantiate carries over
			// only serialized fields and gives the copy its own arrays and lists; inside a
			// GameObject tree, RemapFields afterwards points references at the copied objects.
			Object copy = (Object)MemberwiseClone();
			copy.m_InstanceID = ++s_NextId;
			copy.m_Destroyed = false;
			copy.m_DestroyQueued = false;
			copy.OnCloned();
			return copy;
		}

		internal virtual void OnCloned() { }

		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		internal static FieldInfo[] UserFields(Type t)
		{
			lock (s_Fields)
			{
				if (s_Fields.TryGetValue(t, out var fs)) return fs;
				var list = new List<FieldInfo>();
				for (Type cur = t; cur != null && cur.Assembly != typeof(Object).Assembly; cur = cur.BaseType)
					foreach (FieldInfo f in cur.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						list.Add(f);
				return s_Fields[t] = list.ToArray();
			}
		}

		static void RemapFields(Component c, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in UserFields(c.GetType()))
			{
				if (f.IsInitOnly || f.IsLiteral) continue;
				object v = f.GetValue(c);
				object nv = Remap(v, map);
				if (!ReferenceEquals(v, nv)) f.SetValue(c, nv);
			}
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out var n) ? n : v;
			if (v is Array arr && !arr.GetType().GetElementType().IsValueType)
			{
				Array copy = null;
				for (int i = 0; i < arr.Length; i++)
				{
					object e = arr.GetValue(i), ne = Remap(e, map);
					if (!ReferenceEquals(e, ne)) { copy ??= (Array)arr.Clone(); copy.SetValue(ne, i); }
				}
				return copy ?? v;
			}
			if (v is IList list && v.GetType().IsGenericType && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
			{
				IList copy = null;
				for (int i = 0; i < list.Count; i++)
				{
					object e = list[i], ne = Remap(e, map);
					if (!ReferenceEquals(e, ne))
					{
						if (copy == null) { copy = (IList)Activator.CreateInstance(v.GetType()); foreach (object x in list) copy.Add(x); }
						copy[i] = ne;
					}
				}
				return copy ?? v;
			}
			return v;
		}
	}
}
