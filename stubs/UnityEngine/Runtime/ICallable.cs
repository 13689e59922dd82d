// Stands in for Boo.Lang.ICallable of the UnityScript/Boo runtime that ships with Unity:
// a value that can be called with an argument list.
namespace Boo.Lang
{
	public interface ICallable
	{
		object Call(object[] args);
	}
}
