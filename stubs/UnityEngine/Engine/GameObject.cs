// Stand-in for the Unity engine's GameObject: a named node with components, a Transform, an active flag,
// layer and tag; Find by name or path over the scene's active objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_IsAsset;
		Transform m_Transform;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_IsAsset = asset;
			m_Transform = new Transform();
			m_Transform.AttachTo(this);
			if (!asset) EngineLoop.Register(this);
		}

		public Transform transform => m_Transform;
		/// <summary>
		/// Any int is stored, unlike Unity, which accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here, and null becomes "Untagged", unlike Unity, which
		/// throws for a tag that is not defined in the project.
		/// </summary>
		public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.parent)
					if (!t.gameObject.m_ActiveSelf) return false;
				return true;
			}
		}
		public bool active { get => activeInHierarchy; set => SetActive(value); }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			bool after = activeInHierarchy;
			if (before != after) OnHierarchyActiveChanged(after);
		}
		public void SetActiveRecursively(bool state)
		{
			SetActive(state);
			foreach (Transform c in m_Transform.m_Children.ToArray()) c.gameObject.SetActiveRecursively(state);
		}

		internal void SetActiveChanged(bool wasActive) => OnHierarchyActiveChanged(!wasActive);

		void OnHierarchyActiveChanged(bool nowActive)
		{
			if (m_IsAsset) return;
			foreach (Transform t in m_Transform.SelfAndDescendants())
			{
				GameObject go = t.gameObject;
				if (!ActiveBelow(t, m_Transform)) continue;
				foreach (Component c in go.m_Components.ToArray())
					if (c is MonoBehaviour mb && !IsNull(mb))
					{
						if (nowActive) { mb.EnsureAwake(); if (mb.enabled) mb.CallOnEnable(); }
						else { mb.StopAllCoroutines(); if (mb.enabled && mb.m_Awoken) mb.CallOnDisable(); }
					}
			}
		}

		static bool ActiveBelow(Transform t, Transform top)
		{
			for (; t != null && !ReferenceEquals(t, top); t = t.parent) if (!t.gameObject.m_ActiveSelf) return false;
			return true;
		}

		// Awake (and OnEnable) for every behaviour in this tree that is now active and was not woken yet.
		internal void AwakeTree()
		{
			if (m_IsAsset || !activeInHierarchy) return;
			foreach (Transform t in m_Transform.SelfAndDescendants())
			{
				if (!t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.m_Components.ToArray())
					if (c is MonoBehaviour mb && !IsNull(mb) && !mb.m_Awoken)
					{
						mb.EnsureAwake();
						if (mb.enabled && !IsNull(mb)) mb.CallOnEnable();
					}
			}
		}

		// Components
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return m_Transform;
			// No DisallowMultipleComponent check is made, so a second copy of such a component is
			// always added, whereas Unity refuses it and returns null.
			var c = (Component)Activator.CreateInstance(type, true);
			c.AttachTo(this);
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			if (c is MonoBehaviour mb && !m_IsAsset && activeInHierarchy)
			{
				mb.EnsureAwake();
				if (mb.enabled && !IsNull(mb)) mb.CallOnEnable();
			}
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!IsNull(c) && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				if (!IsNull(c) && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}
		public Component[] GetComponents(Type type)
		{
			var r = new List<Component>();
			foreach (Component c in m_Components) if (!IsNull(c) && type.IsInstanceOfType(c)) r.Add(c);
			return r.ToArray();
		}
		public T[] GetComponents<T>() => Cast<T>(GetComponents(typeof(T)));

		public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (Transform t in m_Transform.SelfAndDescendants())
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
		public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var r = new List<Component>();
			foreach (Transform t in m_Transform.SelfAndDescendants())
				if (includeInactive || t.gameObject.activeInHierarchy) r.AddRange(t.gameObject.GetComponents(type));
			return r.ToArray();
		}
		public T[] GetComponentsInChildren<T>() => Cast<T>(GetComponentsInChildren(typeof(T), false));

		static T[] Cast<T>(Component[] cs) { var r = new T[cs.Length]; for (int i = 0; i < cs.Length; i++) r[i] = (T)(object)cs[i]; return r; }

		// Old shortcuts.
		public Renderer renderer => GetComponent<Renderer>();

		// Find: an active object by name, or by a path "a/b" ("/a/b": from a root).
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			string[] parts = name.Split('/');
			bool fromRoot = name.StartsWith("/");
			var segs = new List<string>();
			foreach (string p in parts) if (p.Length > 0) segs.Add(p);
			if (segs.Count == 0) return null;
			foreach (GameObject go in EngineLoop.LiveObjects())
			{
				if (go.name != segs[segs.Count - 1] || !go.activeInHierarchy) continue;
				Transform t = go.transform;
				bool ok = true;
				for (int i = segs.Count - 2; i >= 0 && ok; i--)
				{
					t = t.parent;
					ok = t != null && t.name == segs[i];
				}
				if (ok && segs.Count > 1 && fromRoot) ok = t.parent == null;
				if (ok) return go;
			}
			return null;
		}

		internal override void DestroyInternal()
		{
			if (m_Destroyed) return;
			if (!m_IsAsset && activeInHierarchy)
				foreach (Component c in m_Components.ToArray())
					if (c is MonoBehaviour mb && !IsNull(mb) && mb.enabled && mb.m_Awoken) mb.CallOnDisable();
			foreach (Transform child in m_Transform.m_Children.ToArray()) child.gameObject.DestroyInternal();
			foreach (Component c in m_Components.ToArray())
			{
				if (c is MonoBehaviour mb && !IsNull(mb) && mb.m_Awoken && !m_IsAsset) Lifecycle.Call(mb, Lifecycle.Kind.OnDestroy);
				c.m_Destroyed = true;
				if (c is MonoBehaviour m) m.StopAllCoroutines();
			}
			m_Destroyed = true;
			m_Transform.m_Destroyed = true;
			m_Transform.SetParent(null, false);
			EngineLoop.Unregister(this);
		}

		internal void RemoveComponent(Component c) { m_Components.Remove(c); }
	}
}
