/*
 * Runs the per-frame game loop: it advances timers, then active rules, the screen engine, and
 * registered game objects. Objects live in static lists shared through the static `_me` instance.
 * Normal-update objects are spread over frames with a per-frame cap and a cursor that resumes
 * where the last frame stopped. Smooth-update objects are updated every frame. Deferred callbacks
 * are queued with `AddLateUpdateCall` and run in a batch by `OnLateUpdate`.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[System.Serializable]
public class GJGameEngine : MonoBehaviour
{
	[NonSerialized]
	public static GJGameEngine _me;
	protected List<GJGameRule> rules = new List<GJGameRule>();
	[NonSerialized]
	public static List<GJGameObject> objects = new List<GJGameObject>();
	[NonSerialized]
	public static LinkedList<GJGameObject> object_need_update = new LinkedList<GJGameObject>();
	[NonSerialized]
	public static LinkedList<GJGameObject> object_need_smooth_update = new LinkedList<GJGameObject>();
	[NonSerialized]
	public static bool is_enabled = true;
	[NonSerialized]
	private static int last_objs_count = -1;
	[NonSerialized]
	private static List<Boo.Lang.ICallable> late_update_calls = new List<Boo.Lang.ICallable>();
	[NonSerialized]
	private static int LIMIT_OBJECTS_UPDATE_NUM = 1500;
	/// <summary>
	/// The four timer lists are parallel and indexed together, so `AddTimer` and the removal in
	/// `Update` must always touch all four.
	/// </summary>
	protected List<Boo.Lang.ICallable> timers_every_frame = new List<Boo.Lang.ICallable>();
	protected List<Boo.Lang.ICallable> timers_finished = new List<Boo.Lang.ICallable>();
	protected List<float> timers_every_frame_time = new List<float>();
	protected List<float> timers_every_frame_len = new List<float>();
	private float last_time;
	[NonSerialized]
	public static float time_elapsed;

	protected GJScreenEngine screen;
	
	public GJGameEngine()
	{
		_me = this;
	}
	
	public virtual void Start()
	{
	
	}
	
	private LinkedListNode<GJGameObject> last_update_obj;
	
	public virtual void Update()
	{
		time_elapsed = (GJCommon.ticks_in_seconds - last_time);
		last_time = GJCommon.ticks_in_seconds;

		// Iterates backwards so that `RemoveAt` on a finished timer only shifts entries that have
		// already been visited.
		int timers_iter = timers_every_frame.Count - 1;
		float timer_completion;
		while (timers_iter >= 0)
		{
			// Fraction of the timer's length elapsed since it was added. For example, start 10,
			// length 2 and now 11 gives 0.5. The final call can pass a value above 1.
			timer_completion = (GJCommon.ticks_in_seconds - timers_every_frame_time[timers_iter]) / timers_every_frame_len[timers_iter];
			if (RuntimeServices.EqualityOperator(timers_every_frame[timers_iter], null) == false)
			{
				timers_every_frame[timers_iter].Call(new object[] { timer_completion });
			}
			if (timer_completion >= 1)
			{
				if (RuntimeServices.EqualityOperator(timers_finished[timers_iter], null) == false)
				{
					timers_finished[timers_iter].Call(new object[0]);
				}
				timers_every_frame.RemoveAt(timers_iter);
				timers_every_frame_time.RemoveAt(timers_iter);
				timers_every_frame_len.RemoveAt(timers_iter);
				timers_finished.RemoveAt(timers_iter);
			}
			timers_iter--;
		}

		// Timers above still run while the engine is disabled; only rules and objects stop.
		if (!is_enabled)
			return;

		foreach (GJGameRule rule in rules)
		{
			if (rule.active)
			{
				rule.Update();
			}
		}
		if (screen != null)
		{
			screen.Update();
		}
		int i = 0;
		bool started_null = false;
		// The node was removed from the list since last frame, so its `Next` is no longer usable;
		// restart from the head.
		if (last_update_obj != null && last_update_obj.List != object_need_update)
		{
			last_update_obj = null;
		}
		if (last_update_obj == null)
		{
			last_update_obj = object_need_update.First;
			started_null = true;
		}
		GJGameObject obj;
		// Because `i` is pre-incremented from 0, at most 1499 objects are updated per frame. The
		// cursor is kept for the next frame.
		while (last_update_obj != null && ++i < LIMIT_OBJECTS_UPDATE_NUM)
		{
			obj = last_update_obj.Value;
			obj.Update();

			// If the object's `Update` removed itself, stop here; the next frame starts again from
			// the head.
			if (last_update_obj.List != object_need_update)
			{
				last_update_obj = null;
				break;
			}
			last_update_obj = last_update_obj.Next;
			// A pass that began at the head ends at the tail. A pass that resumed mid-list wraps
			// around and continues until the cap.
			if (last_update_obj == null)
			{
				last_update_obj = object_need_update.First;
				if (started_null)
				{
					last_update_obj = null;
					break;
				}
			}
		}
		// If an object removes itself during `Update`, its node's `Next` becomes null and the loop
		// ends early for this frame.
		for (LinkedListNode<GJGameObject> curr = object_need_smooth_update.First; curr != null; curr = curr.Next)
		{
			obj = curr.Value;
			obj.Update();
		}
	}
	
	public virtual void RemoveObject(GJGameObject obj)
	{
		objects.Remove(obj);
		// The list is chosen from the object's current flags, so changing them after `AddObject`
		// makes this removal miss the list that holds it.
		if (obj.need_update_call)
		{
			if (obj.smooth_update)
			{
				object_need_smooth_update.Remove(obj);
			}
			else
			{
				object_need_update.Remove(obj);
			}
		}
		// Unlike `AddObject`, rules are notified even for objects with `ignore_rules` set.
		foreach (GJGameRule rule in rules)
		{
			rule.OnGameObjectRemoved(obj);
		}
	}
	
	public virtual void AddObject(GJGameObject obj)
	{
		objects.Add(obj);
		if (obj.need_update_call)
		{
			if (obj.smooth_update)
			{
				object_need_smooth_update.AddLast(obj);
			}
			else
			{
				object_need_update.AddLast(obj);
			}
		}
		if (obj.ignore_rules == false)
		{
			foreach (GJGameRule rule in rules)
			{
				rule.OnGameObjectAdded(obj);
			}
		}
	}

	public virtual void AddObjectSmoothUpdate(GJGameObject obj)
	{
		// The flag is set first so `AddObject` places the object in the smooth list, but only if
		// `need_update_call` is true.
		obj.smooth_update = true;
		AddObject(obj);
	}

	public virtual void AddRule(GJGameRule rule)
	{
		rules.Add(rule);
	}

	public virtual void SetScreenEngine(GJScreenEngine screen_engine)
	{
		screen = screen_engine;
	}

	public virtual void AddTimer(float seconds, Boo.Lang.ICallable every_frame_listener, Boo.Lang.ICallable finished_listener)
	{
		timers_every_frame.Add(every_frame_listener);
		timers_finished.Add(finished_listener);
		timers_every_frame_len.Add(seconds);
		timers_every_frame_time.Add(GJCommon.ticks_in_seconds);
	}
	
	public virtual void OnGameObjectMoved(GJGameObject obj, float old_x, float old_y)
	{
		if (screen != null)
		{
			screen.OnGameObjectMoved(obj, old_x, old_y);
		}
	}

	public static void AddLateUpdateCall(Boo.Lang.ICallable f)
	{
		late_update_calls.Add(f);
	}

	public virtual void OnLateUpdate()
	{
		if (late_update_calls.Count == 0)
		{
			return;
		}
		// Snapshots and clears the queue first, so callbacks queued while these run wait for the
		// next `OnLateUpdate` and the list is not modified during enumeration.
		List<Boo.Lang.ICallable> calls_scoped = new List<Boo.Lang.ICallable>();
		calls_scoped.AddRange(late_update_calls);
		late_update_calls.Clear();
		foreach (Boo.Lang.ICallable call in calls_scoped)
		{
			call.Call(new object[0]);
		}
	}
}
