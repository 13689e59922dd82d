// Stand-in for the Facebook SDK's Facebook.MiniJSON.Json: Serialize writes real JSON through Newtonsoft.Json.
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
