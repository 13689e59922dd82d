// Stand-in for the Commons library's StreamingJsonDecoder: real JSON through Newtonsoft.Json.
// Objects decode to Dictionary<string, object>, arrays to ArrayList, whole numbers to int (long
// when too big for an int) and other numbers to double, as the callers cast them.
namespace Commons
{
	public class StreamingJsonDecoder
	{
		/// <summary>Returns null for malformed text.</summary>
		public object Decode(string json)
		{
			return Plugins.JsonTree.Parse(json, true, true);
		}
	}
}
