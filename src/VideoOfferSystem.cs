using UnityEngine;

using Any.RepSys;
using System;

/// <summary>
/// Base provider does nothing: never available, Show never invokes the callback.
/// </summary>
[System.Serializable]
public class VideoOfferSystem
{
	protected Boo.Lang.ICallable cf;
	public VideoOfferSystem()
	{
	}

	public virtual void Init()
	{
	}

	/// <summary>
	/// Subclasses override this; the default false keeps callers from showing ads.
	/// </summary>
	public virtual bool IsAvailable()
	{
		return false;
	}

	public virtual void Show(Boo.Lang.ICallable callback)
	{
	}

	/// <summary>
	/// A video watched to the end calls back once: the callback is dropped before it runs.
	/// </summary>
	protected void OnVideoFinished(bool watched)
	{
		Boo.Lang.ICallable done = cf;
		cf = null;
		if (watched && done != null)
			done.Call(new object[0]);
	}
}
