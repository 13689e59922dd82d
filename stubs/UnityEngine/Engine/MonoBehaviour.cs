// Stand-in for the Unity engine's MonoBehaviour: a script component whose Awake/Start/Update/... are called
// by EngineLoop, with coroutines and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		internal List<Coroutine> m_Coroutines = new List<Coroutine>();

		public bool useGUILayout { get; set; } = true;

		internal void EnsureAwake()
		{
			if (m_Awoken) return;
			m_Awoken = true;
			Lifecycle.Call(this, Lifecycle.Kind.Awake);
		}
		internal void CallOnEnable() => Lifecycle.Call(this, Lifecycle.Kind.OnEnable);
		internal void CallOnDisable() => Lifecycle.Call(this, Lifecycle.Kind.OnDisable);

		internal override void OnEnabledChanged(bool value)
		{
			if (m_GameObject == null || m_GameObject.m_IsAsset || !m_Awoken || !m_GameObject.activeInHierarchy) return;
			if (value) CallOnEnable(); else CallOnDisable();
		}

		internal override void OnCloned()
		{
			m_Awoken = false;
			m_Started = false;
			m_Coroutines = new List<Coroutine>();
		}

		// Coroutines
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (m_GameObject == null || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return EngineLoop.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in m_Coroutines.ToArray()) c.Stop();
			m_Coroutines.Clear();
		}

		// Invoke timers (game time)
		public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time, -1f);
	}
}
