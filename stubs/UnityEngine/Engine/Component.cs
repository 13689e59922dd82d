// Stand-in for the Unity engine's Component and Behaviour: a part of a GameObject, with the
// GameObject's lookups forwarded; a Behaviour can be enabled or disabled.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject?.transform;
		public override string name { get => m_GameObject != null ? m_GameObject.name : base.name; set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }

		internal void AttachTo(GameObject go)
		{
			m_GameObject = go;
			go.m_Components.Add(this);
			if (this is MonoBehaviour mb && !go.m_IsAsset) EngineLoop.Register(mb);
			if (!go.m_IsAsset) OnAttached();
		}

		internal virtual void OnAttached() { }

		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public Component GetComponent(string type) => m_GameObject.GetComponent(type);
		public Component GetComponentInChildren(Type type) => m_GameObject.GetComponentInChildren(type);
		public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) => m_GameObject.GetComponentsInChildren(type, includeInactive);

		internal override void DestroyInternal()
		{
			if (m_Destroyed) return;
			if (this is MonoBehaviour mb && m_GameObject != null && !m_GameObject.m_IsAsset)
			{
				if (mb.enabled && mb.m_Awoken && m_GameObject.activeInHierarchy) mb.CallOnDisable();
				if (mb.m_Awoken) Lifecycle.Call(mb, Lifecycle.Kind.OnDestroy);
				mb.StopAllCoroutines();
			}
			m_Destroyed = true;
			m_GameObject?.RemoveComponent(this);
		}
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				OnEnabledChanged(value);
			}
		}

		internal virtual void OnEnabledChanged(bool value) { }
	}
}
