// Stand-in for the Facebook SDK's Facebook.MiniJSON.Json: real JSON through Newtonsoft.Json.
// Objects decode to Dictionary<string, object>, arrays to List<object>, whole numbers to long and
// other numbers to double.
namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static string Serialize(object obj)
		{
			return Plugins.JsonTree.Write(obj);
		}
	}
}
