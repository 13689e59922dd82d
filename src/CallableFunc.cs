using System;

/// <summary>
/// Adapts a function of the call's arguments to Boo.Lang.ICallable, for listeners that are called
/// with arguments or whose result is used (search conditions, atlas-name and text providers).
/// </summary>
public class CallableFunc : Boo.Lang.ICallable
{
	Func<object[], object> func;
	public CallableFunc(Func<object[], object> func)
	{
		this.func = func;
	}
	public object Call(object[] args)
	{
		return func(args);
	}
}
