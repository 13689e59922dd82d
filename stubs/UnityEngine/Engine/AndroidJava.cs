// Stand-in for the Unity engine's Java bridge (AndroidJavaClass/AndroidJavaObject): every call is logged and
// returns the type's default value (an AndroidJavaObject for object results), as if the Java side said nothing;
// but an intent's getDataString gives the link the app was launched with (LaunchUri, which the host sets).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string m_ClassName;

		/// <summary>The data of the intent that launched the app (a deep link), as the host hands it over; empty: none.</summary>
		public static string LaunchUri = "";

		public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; Debug.Log("AndroidJavaObject: new " + className); }

		protected static T Default<T>(string what)
		{
			Debug.Log("AndroidJava: " + what);
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("java.lang.Object");
			if (typeof(T) == typeof(string)) return (T)(object)"";
			return default;
		}

		public T Call<T>(string methodName, params object[] args) => methodName == "getDataString" ? (T)(object)LaunchUri : Default<T>(m_ClassName + "." + methodName);
		public T CallStatic<T>(string methodName, params object[] args) => Default<T>(m_ClassName + "." + methodName);
		public T GetStatic<T>(string fieldName) => Default<T>(m_ClassName + "." + fieldName);
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
