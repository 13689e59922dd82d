// Stand-in for the Commons library's StreamingJsonEncoder: real JSON through Newtonsoft.Json.
namespace Commons
{
	public class StreamingJsonEncoder
	{
		public string Encode(object value)
		{
			return Plugins.JsonTree.Write(value);
		}
	}
}
