using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GJGameEngine : MonoBehaviour
{
	/// <summary>
	/// Holds the previous frame's tick reading; time_elapsed is the difference between it and the
	/// current reading.
	/// </summary>
	private float last_time = 0f;
	public static float time_elapsed;
	
	public delegate void FloatParamDelegate(float p);
	public delegate void BoolParamDelegate(bool p);
	
	protected List<GJGameRule> rules = new List<GJGameRule>();
	public static List<GJGameObject> objects = new List<GJGameObject>();
	public static LinkedList<GJGameObject> object_need_update = new LinkedList<GJGameObject>();
	public static LinkedList<GJGameObject> object_need_smooth_update = new LinkedList<GJGameObject>();
	
	protected List<FloatParamDelegate> timers_every_frame = new List<FloatParamDelegate>();
	protected List<GJCommon.Function> timers_finished = new List<GJCommon.Function>();
	protected List<float> timers_every_frame_time = new List<float>();
	protected List<float> timers_every_frame_len = new List<float>();
	
	protected GJScreenEngine screen;
	public GJGameEngine()
	{
		_me = this;
	}
	
	public static bool is_enabled = true;
	
	public static GJGameEngine _me;
	
	private LinkedListNode<GJGameObject> last_update_obj;
	public virtual void Start()
	{
	}
	
	static List<GJCommon.Function> late_update_calls = new List<GJCommon.Function>();
	
	static int LIMIT_OBJECTS_UPDATE_NUM = 1500;
	
	/// <summary>
	/// Order per frame: timers, then the enable check, rules, screen, capped objects, smooth
	/// objects. Timers keep running while is_enabled is false.
	/// </summary>
	public virtual void Update()
	{
		time_elapsed = GJCommon.ticks_in_seconds - last_time;
		last_time = GJCommon.ticks_in_seconds;
		// Walks backwards so RemoveAt does not shift entries that have not been visited yet. The
		// four parallel lists must stay index-aligned.
		for(int i = timers_every_frame.Count - 1; i >= 0; i--)
		{
			// Progress fraction: started at 10.0 with length 2.0, at 11.0 p is 0.5. It can exceed
			// 1 on a late frame. A zero length gives infinity or NaN.
			float p = (GJCommon.ticks_in_seconds - timers_every_frame_time[i])/timers_every_frame_len[i];
			if(timers_every_frame[i] != null)
				timers_every_frame[i](p);
			// The every-frame listener has already seen p >= 1 before the finished listener runs.
			if(p >= 1)
			{
				if(timers_finished[i] != null)
					timers_finished[i]();
				timers_every_frame.RemoveAt(i);
				timers_every_frame_time.RemoveAt(i);
				timers_every_frame_len.RemoveAt(i);
				timers_finished.RemoveAt(i);
				
			}
		}
		
		if(!is_enabled)
			return;
		
		foreach(GJGameRule r in rules)
		{
			if(r.active)
				r.Update();
		}
		if(screen != null)
			screen.Update();
		
		int num = 0;
		bool round = false;
		// The cursor persists across frames, so a list longer than the cap is updated in slices
		// that resume where the last frame stopped. A cursor whose object has left the list
		// starts again at the head.
		if(last_update_obj != null && last_update_obj.List != object_need_update)
			last_update_obj = null;
		if(last_update_obj == null)
		{
			
			last_update_obj = object_need_update.First;
			round = true;
		}
		GJGameObject o = null;
		// The pre-increment makes the cap allow at most LIMIT_OBJECTS_UPDATE_NUM - 1 updates per
		// frame. With no regular objects the loop does not run; smooth objects still do below.
		while(last_update_obj != null && (++num) < LIMIT_OBJECTS_UPDATE_NUM)
		{
			o = last_update_obj.Value;
			o.Update();
			last_update_obj = last_update_obj.Next;
			if(last_update_obj == null)
			{
				last_update_obj = object_need_update.First;
				// A pass stops at the end of the list, so each object is updated at most once a
				// frame; a list longer than the cap is finished on the next frames.
				break;
			}
			
		}
		// Smooth objects skip the cap and are all updated every frame.
		for(LinkedListNode<GJGameObject> node = object_need_smooth_update.First; node != null; node = node.Next)
		{
			o = node.Value;
			o.Update();
		}
		
	}
	public void RemoveObject(GJGameObject obj)
	{
		objects.Remove(obj);
		
		// The object is removed from the list chosen by its current flags, so they must not change
		// while it is registered.
		if(obj.need_update_call)
		{
			if(obj.smooth_update)
				object_need_smooth_update.Remove(obj);
			else
				object_need_update.Remove(obj);
		}
		
		foreach(GJGameRule r in rules)
		{
			r.OnGameObjectRemoved(obj);
		}
	}
	
	public void AddObject(GJGameObject obj)
	{
		objects.Add(obj);
		
		if(obj.need_update_call)
		{
			if(obj.smooth_update)
				object_need_smooth_update.AddLast(obj);
			else
				object_need_update.AddLast(obj);
		}
		
		// Objects with ignore_rules are never passed to the rules' add hook. Removal still
		// notifies every rule.
		if(obj.ignore_rules)
			return;
		
		foreach(GJGameRule r in rules)
		{
			r.OnGameObjectAdded(obj);
		}
	}
	
	public void AddObjectSmoothUpdate(GJGameObject obj)
	{
		obj.smooth_update = true;
		AddObject(obj);
	}
	
	public void AddRule(GJGameRule rule)
	{
		rules.Add(rule);
	}
	
	public void SetScreenEngine(GJScreenEngine screen_engine)
	{
		screen = screen_engine;
	}
	
	public void AddTimer(float seconds, FloatParamDelegate every_frame_listener, GJCommon.Function finished_listener)
	{
		timers_every_frame.Add(every_frame_listener);
		timers_finished.Add(finished_listener);
		timers_every_frame_len.Add(seconds);
		timers_every_frame_time.Add(GJCommon.ticks_in_seconds);
	}
	
	public void OnGameObjectMoved(GJGameObject obj, float old_x, float old_y)
	{
		if(screen != null)
			screen.OnGameObjectMoved(obj, old_x, old_y);
	}
	
	public static void AddLateUpdateCall(GJCommon.Function f)
	{
		late_update_calls.Add(f);
	}
	
	/// <summary>
	/// Works on a snapshot, so calls queued while it runs wait for the next invocation.
	/// </summary>
	public void OnLateUpdate()
	{
		if(late_update_calls.Count == 0)
			return;
		
		List<GJCommon.Function> _late_update_calls = new List<GJCommon.Function>();
		_late_update_calls.AddRange(late_update_calls);
		late_update_calls.Clear();
		
		foreach(GJCommon.Function f in _late_update_calls)
		{
			f();
		}
	}
	
	static Dictionary<string, GJCommon.Function> exit_handlers = new Dictionary<string, GJCommon.Function>();
	static Dictionary<string, BoolParamDelegate> pause_handlers = new Dictionary<string, BoolParamDelegate>();
	
	/// <summary>
	/// Handlers are kept by name: adding one under a name already used replaces the old one.
	/// </summary>
	public static void AddExitHandler(string name, GJCommon.Function handler)
	{
		exit_handlers[name] = handler;
	}
	
	public static void AddPauseHandler(string name, BoolParamDelegate handler)
	{
		pause_handlers[name] = handler;
	}
	
	/// <summary>
	/// Sent by the engine when the application quits: every exit handler runs.
	/// </summary>
	public void OnApplicationQuit()
	{
		foreach(GJCommon.Function f in new List<GJCommon.Function>(exit_handlers.Values))
			f();
	}
	
	/// <summary>
	/// Sent by the engine when the application is paused (true) or resumed (false): every pause
	/// handler runs with that flag.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		foreach(BoolParamDelegate f in new List<BoolParamDelegate>(pause_handlers.Values))
			f(pause);
	}
	
	// Hooks of the game built on the engine. The engine itself does nothing in them.
	protected virtual IEnumerator DoMainLoad() { yield break; }
	public virtual void RestartGame() {}
	public virtual void OnFinishBuildTestHouse() {}
	public virtual void BuildCO(int co_id) {}
	public virtual void BuildRoad(int co_id) {}
	public virtual void StartMoving() {}
	public virtual void RotateBuilding() {}
	public virtual void FinishBuilding() {}
	public virtual void CancelBuilding() {}
	public virtual void OnAddRoad() {}
	public virtual void StartCastleUpgrade(int from_level, int to_level) {}
	public virtual void MyOnAppClosed() {}
	public virtual void CreateLocalNotification(int type, string body, string button, int seconds_shift) {}
	public virtual void OnApplicationExit() {}
	public virtual void OnPauseApplication(bool pause) {}
	public virtual void OnApplicationFocus() {}
	public virtual void StartFadeIn() {}
	public virtual void StartFadeOut() {}
	public virtual void SetBlackSquareAlpha(float a) {}
	public virtual void BenchmarkStart() {}
	public virtual void BenchmarkEnd() {}
	
	public static GJGameEngine GetMe() { return _me; }
}
