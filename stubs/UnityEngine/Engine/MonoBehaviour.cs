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

		public static void print(object message) => Debug.Log(message);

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
			return EngineLoop.StartCoroutine(this, routine, null);
		}
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object r = Lifecycle.InvokeByName(this, methodName, value, out bool found);
			if (!found) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			if (!(r is IEnumerator e)) return null;
			if (m_GameObject == null || !m_GameObject.activeInHierarchy) return null;
			return EngineLoop.StartCoroutine(this, e, methodName);
		}
		public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in m_Coroutines.ToArray()) if (c.m_Routine == routine) c.Stop();
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_Owner == this) routine.Stop(); }
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in m_Coroutines.ToArray()) if (c.m_MethodName == methodName) c.Stop();
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in m_Coroutines.ToArray()) c.Stop();
			m_Coroutines.Clear();
		}

		// Invoke timers (game time)
		public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time, -1f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineLoop.AddInvoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => EngineLoop.CancelInvoke(this, null);
		public void CancelInvoke(string methodName) => EngineLoop.CancelInvoke(this, methodName);
		public bool IsInvoking() => EngineLoop.IsInvoking(this, null);
		public bool IsInvoking(string methodName) => EngineLoop.IsInvoking(this, methodName);
	}
}
