// Part of the engine stand-in: the host's frame loop. RunFrame runs one frame (Start, Update, Invoke
// timers, coroutines, LateUpdate, end-of-frame coroutines, pending Destroy, then Time and Input advance).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float time)> s_DestroyQueue = new List<(Object, float)>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

		class InvokeEntry { public MonoBehaviour target; public string method; public float time; public float repeat; }

		/// Seconds of game time per frame.
		public static float FrameStep { get; set; } = 1f / 30f;
		public static bool QuitRequested { get; internal set; }
		/// The last exception thrown by a game callback (it is logged, as the engine does, and the frame goes on).
		public static Exception LastException { get; set; }
		public static IEnumerable<GameObject> AllObjects => LiveObjects();

		public static void RunFrame()
		{
			MonoBehaviour[] list = s_Behaviours.ToArray();
			foreach (MonoBehaviour mb in list)
				if (Runnable(mb) && !mb.m_Started)
				{
					mb.m_Started = true;
					Lifecycle.Call(mb, Lifecycle.Kind.Start);
				}
			foreach (MonoBehaviour mb in list)
				if (Runnable(mb) && mb.m_Started) Lifecycle.Call(mb, Lifecycle.Kind.Update);
			// No FixedUpdate or OnGUI pass runs in this frame, unlike Unity, which calls both.
			RunInvokes();
			StepCoroutines(false);
			foreach (MonoBehaviour mb in list)
				if (Runnable(mb) && mb.m_Started) Lifecycle.Call(mb, Lifecycle.Kind.LateUpdate);
			StepCoroutines(true);
			RunDestroyQueue();
			// Preferences are written to disk every frame, unlike Unity, which by default writes
			// them only on quit or an explicit Save.
			PlayerPrefs.Save();
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			// Game time always moves by the fixed FrameStep, however much real time the frame
			// took, whereas Unity advances it by the measured frame time.
			Time.Advance(FrameStep);
			Input.EndFrame();
		}

		static bool Runnable(MonoBehaviour mb) => !mb.m_Destroyed && mb.m_Awoken && mb.enabled && mb.m_GameObject.activeInHierarchy;

		public static void Pause(bool paused)
		{
			Broadcast(Lifecycle.Kind.OnApplicationPause, paused);
			if (paused) PlayerPrefs.Save();
		}
		public static void Focus(bool focused) => Broadcast(Lifecycle.Kind.OnApplicationFocus, focused);
		public static void Quit()
		{
			Broadcast(Lifecycle.Kind.OnApplicationQuit, null);
			QuitRequested = true;
			PlayerPrefs.Save();
		}

		static void Broadcast(Lifecycle.Kind kind, object arg)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken) Lifecycle.Call(mb, kind, arg);
		}

		/// Destroys every object and clears the stand-in's statics (for tests).
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				foreach (Component c in go.m_Components) { c.m_Destroyed = true; }
				go.m_Destroyed = true;
			}
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_DestroyQueue.Clear();
			s_Invokes.Clear();
			QuitRequested = false;
			LastException = null;
			FrameStep = 1f / 30f;
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			Camera.ResetAll();
			Resources.ResetCache();
			PlayerPrefs.Reload();
			TouchScreenKeyboard.ResetAll();
			Application.ResetState();
			Social.ResetAll();
			Random.InitState(Environment.TickCount);
		}

		internal static void ReportException(Exception e)
		{
			LastException = e;
			Debug.LogException(e);
		}

		// Registry
		internal static void Register(GameObject go) => s_Objects.Add(go);
		internal static void Unregister(GameObject go) => s_Objects.Remove(go);
		internal static void Register(MonoBehaviour mb) => s_Behaviours.Add(mb);
		internal static IEnumerable<GameObject> LiveObjects()
		{
			for (int i = 0; i < s_Objects.Count; i++) if (!s_Objects[i].m_Destroyed) yield return s_Objects[i];
		}

		// Types by name among the assemblies loaded beside this engine (a host may load the game twice, apart).
		internal static Type FindType(string name)
		{
			lock (s_Types)
			{
				if (s_Types.TryGetValue(name, out Type t)) return t;
				foreach (Assembly a in System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(EngineLoop).Assembly).Assemblies)
				{
					t = a.GetType(name, false);
					if (t != null) break;
				}
				if (t == null)
					foreach (Assembly a in System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(EngineLoop).Assembly).Assemblies)
					{
						Type[] ts;
						try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types; }
						foreach (Type c in ts) if (c != null && c.Name == name) { t = c; break; }
						if (t != null) break;
					}
				if (t != null) s_Types[name] = t;
				return t;
			}
		}

		// Destroy queue
		internal static void QueueDestroy(Object obj, float delay)
		{
			if (delay <= 0f && obj.m_DestroyQueued) return;
			obj.m_DestroyQueued = true;
			s_DestroyQueue.Add((obj, Time.time + Math.Max(0f, delay)));
		}
		static void RunDestroyQueue()
		{
			float now = Time.time;
			var due = s_DestroyQueue.FindAll(e => e.time <= now);
			s_DestroyQueue.RemoveAll(e => e.time <= now);
			foreach (var e in due) if (!Object.IsNull(e.obj)) e.obj.DestroyInternal();
		}

		// Invoke timers
		internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat) =>
			s_Invokes.Add(new InvokeEntry { target = mb, method = method, time = Time.time + Math.Max(0f, delay), repeat = repeat });
		static void RunInvokes()
		{
			float now = Time.time;
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.time > now || !s_Invokes.Contains(e)) continue;
				if (Object.IsNull(e.target)) { s_Invokes.Remove(e); continue; }
				if (e.repeat > 0f) e.time += e.repeat; else s_Invokes.Remove(e);
				if (e.target.m_GameObject.activeInHierarchy) Lifecycle.CallByName(e.target, e.method, null);
			}
		}

		// Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine(owner, routine);
			owner.m_Coroutines.Add(c);
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			if (c.m_Done) return;
			bool more;
			try { more = c.m_Routine.MoveNext(); }
			catch (Exception e) { ReportException(e); more = false; }
			if (!more || c.m_Done)
			{
				c.Stop();
				return;
			}
			object y = c.m_Routine.Current;
			c.m_Wait = y;
			c.m_WaitingOn = null;
			c.m_ReadyFrame = Time.frameCount + 1;
			switch (y)
			{
				case WaitForSeconds w: c.m_ResumeTime = Time.time + w.m_Seconds; break;
				case Coroutine co: c.m_WaitingOn = co; break;
				case IEnumerator e: c.m_WaitingOn = StartCoroutine(c.m_Owner, e); break;
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			switch (c.m_Wait)
			{
				case WaitForEndOfFrame _: return endOfFrame;
				case WaitForSeconds _: return !endOfFrame && Time.time >= c.m_ResumeTime;
				case WWW w: return w.isDone;
				case AsyncOperation a: return a.isDone;
				case Coroutine _:
				case IEnumerator _: return c.m_WaitingOn == null || c.m_WaitingOn.m_Done;
				default: return !endOfFrame && Time.frameCount >= c.m_ReadyFrame;
			}
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (Object.IsNull(c.m_Owner) || !c.m_Owner.m_GameObject.activeInHierarchy) { c.Stop(); continue; }
				if (Ready(c, endOfFrame)) Step(c);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}
	}
}
