// Part of the engine stand-in: finds a MonoBehaviour's message methods (Awake, Start, Update, ...) by
// reflection, public or private, in the class or its bases, cached per type, and calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		internal enum Kind { Awake, Start, Update, LateUpdate, FixedUpdate, OnEnable, OnDisable, OnDestroy, OnApplicationPause, OnApplicationFocus, OnApplicationQuit, Count }

		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, MethodInfo[]> s_Cache = new Dictionary<Type, MethodInfo[]>();
		static readonly Dictionary<(Type, string), MethodInfo> s_ByName = new Dictionary<(Type, string), MethodInfo>();

		static MethodInfo[] Methods(Type t)
		{
			if (s_Cache.TryGetValue(t, out var ms)) return ms;
			ms = new MethodInfo[(int)Kind.Count];
			for (int k = 0; k < ms.Length; k++)
			{
				string n = ((Kind)k).ToString();
				bool boolArg = k == (int)Kind.OnApplicationPause || k == (int)Kind.OnApplicationFocus;
				for (Type cur = t; cur != null && cur != typeof(MonoBehaviour); cur = cur.BaseType)
				{
					MethodInfo m = null;
					foreach (MethodInfo c in cur.GetMethods(Flags))
					{
						if (c.Name != n || c.IsGenericMethodDefinition) continue;
						ParameterInfo[] ps = c.GetParameters();
						if (ps.Length == 0 && !boolArg) { m = c; break; }
						if (boolArg && (ps.Length == 0 || (ps.Length == 1 && ps[0].ParameterType == typeof(bool)))) { m = c; if (ps.Length == 1) break; }
					}
					if (m != null) { ms[k] = m; break; }
				}
			}
			return s_Cache[t] = ms;
		}

		internal static void Call(MonoBehaviour mb, Kind k, object arg = null)
		{
			MethodInfo m = Methods(mb.GetType())[(int)k];
			if (m == null) return;
			object r = Invoke(mb, m, m.GetParameters().Length == 1 ? new object[] { arg } : null);
			// Any message method here that returns an IEnumerator is run as a coroutine, Update
			// and FixedUpdate included, while Unity accepts a coroutine only for Start and some
			// event messages and reports an error for the per-frame ones.
			if (r is IEnumerator e && !Object.IsNull(mb) && mb.gameObject.activeInHierarchy)
				EngineLoop.StartCoroutine(mb, e);
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { EngineLoop.ReportException(e.InnerException ?? e); }
			catch (Exception e) { EngineLoop.ReportException(e); }
			return null;
		}

		static MethodInfo FindByName(Type t, string name, int argCount)
		{
			lock (s_ByName)
			{
				var key = (t, name + "/" + argCount);
				if (s_ByName.TryGetValue(key, out var m)) return m;
				for (Type cur = t; cur != null && m == null; cur = cur.BaseType)
					foreach (MethodInfo c in cur.GetMethods(Flags))
						if (c.Name == name && !c.IsGenericMethodDefinition && c.GetParameters().Length == argCount) { m = c; break; }
				return s_ByName[key] = m;
			}
		}

		// Calls a method by name with no argument or with one; reports whether one was found.
		internal static object InvokeByName(object target, string name, object arg, out bool found)
		{
			MethodInfo m = null;
			if (arg != null) m = FindByName(target.GetType(), name, 1);
			if (m == null) m = FindByName(target.GetType(), name, 0);
			if (m == null && arg == null) m = FindByName(target.GetType(), name, 1);
			found = m != null;
			if (m == null) return null;
			int n = m.GetParameters().Length;
			return Invoke(target, m, n == 0 ? null : new object[] { arg });
		}

		// A parameterless message method (Awake, OnEnable...) on any object, if it has one.
		internal static void InvokeMessage(object target, string name)
		{
			MethodInfo m = FindByName(target.GetType(), name, 0);
			if (m != null) Invoke(target, m, null);
		}

		internal static bool CallByName(MonoBehaviour mb, string name, object arg)
		{
			object r = InvokeByName(mb, name, arg, out bool found);
			if (r is IEnumerator e && !Object.IsNull(mb) && mb.gameObject.activeInHierarchy) EngineLoop.StartCoroutine(mb, e);
			return found;
		}
	}
}
