/// <summary>
/// A callback kept in a list and run later with no arguments (see GameGUI.AddOnShowHUDListener).
/// </summary>
public class GJAnonymousFunction
{
	private Boo.Lang.ICallable function;

	public GJAnonymousFunction(Boo.Lang.ICallable function)
	{
		this.function = function;
	}

	public void Execute()
	{
		if (function != null)
			function.Call(new object[0]);
	}
}
