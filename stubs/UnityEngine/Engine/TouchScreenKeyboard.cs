// Stand-in for the Unity engine's TouchScreenKeyboard: Open returns a keyboard whose text the host types in
// with TouchScreenKeyboard.Type (which also marks it done).
namespace UnityEngine
{
	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	public class TouchScreenKeyboard
	{
		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; private set; }
		public bool wasCanceled { get; private set; }
		public TouchScreenKeyboardType type { get; private set; }

		public static bool hideInput { get; set; }
		public static bool isSupported => true;
		public static bool visible => s_Open != null && s_Open.active && !s_Open.done;
		public static Rect area => new Rect(0, 0, Screen.width, Screen.height * 0.4f);
		/// The keyboard that Open returned last.
		public static TouchScreenKeyboard current => s_Open;
		static TouchScreenKeyboard s_Open;

		public static TouchScreenKeyboard Open(string text) => Open(text, TouchScreenKeyboardType.Default, true, false, false, false, "");
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) => Open(text, keyboardType, true, false, false, false, "");
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection) => Open(text, keyboardType, autocorrection, false, false, false, "");
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline) => Open(text, keyboardType, autocorrection, multiline, false, false, "");
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure) => Open(text, keyboardType, autocorrection, multiline, secure, false, "");
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert) => Open(text, keyboardType, autocorrection, multiline, secure, alert, "");
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			s_Open = new TouchScreenKeyboard { text = text ?? "", active = true, type = keyboardType };
			return s_Open;
		}

		/// Host side: the user types text into the open keyboard and confirms it. False if none is open.
		public static bool Type(string text)
		{
			if (s_Open == null || s_Open.done) return false;
			s_Open.text = text ?? "";
			s_Open.done = true;
			s_Open.active = false;
			return true;
		}
		/// Host side: the user closes the open keyboard without confirming.
		public static bool Cancel()
		{
			if (s_Open == null || s_Open.done) return false;
			s_Open.wasCanceled = true;
			s_Open.done = true;
			s_Open.active = false;
			return true;
		}

		internal static void ResetAll() => s_Open = null;
	}
}
