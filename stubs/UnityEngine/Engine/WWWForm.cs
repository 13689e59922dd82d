// Stand-in for the Unity engine's WWWForm: only its headers are read, those of a URL-encoded form.
using System.Collections.Generic;

namespace UnityEngine
{
	public class WWWForm
	{
		public Dictionary<string, string> headers
		{
			get
			{
				var h = new Dictionary<string, string>();
				h["Content-Type"] = "application/x-www-form-urlencoded";
				return h;
			}
		}
	}
}
