/*
 * Adapts Boo ICallable callbacks to the engine timer. AddTimer calls on_end with no arguments, and
 * AddTimerEveryFrame also passes each tick's float to on_every_frame.
 */
using UnityEngine;
using Boo.Lang;

[System.Serializable]
public class GJTimer {

	/// <summary>
	/// on_end must be non-null; unlike the per-frame version, it is not checked.
	/// </summary>
	public static void AddTimer(float time, ICallable on_end)
	{
		GJGameEngine.GetMe().AddTimer(time, null, new GJCommon.Function(delegate() {
			on_end.Call(new object[0]);
		}));
	}

	public static void AddTimerEveryFrame(float time, ICallable on_every_frame, ICallable on_end)
	{
		GJGameEngine.GetMe().AddTimer(time, delegate(float t) {
			on_every_frame.Call(new object[] { t });
		}, delegate() {
			if (on_end != null)
				on_end.Call(new object[0]);
		});
	}
}
