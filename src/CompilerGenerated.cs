using System;
using System.Collections;

// The callable types that the UnityScript compiler generated for the decompiled files.
namespace CompilerGenerated
{
	/// <summary>
	/// A coroutine function taking no arguments (the preloader's load function).
	/// </summary>
	public delegate IEnumerator bw();

	/// <summary>
	/// A parameterless method usable where an ICallable is expected.
	/// </summary>
	public class bx : Boo.Lang.ICallable
	{
		private Action action;

		public bx(Action action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			action();
			return null;
		}
	}

	/// <summary>
	/// A parameterless method returning nothing, usable where an ICallable is expected.
	/// </summary>
	public class VoidCallable : Boo.Lang.ICallable
	{
		private Action action;

		public VoidCallable(Action action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			action();
			return null;
		}
	}
}
