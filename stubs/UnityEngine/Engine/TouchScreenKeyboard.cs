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

		static TouchScreenKeyboard s_Open;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert) => Open(text, keyboardType, autocorrection, multiline, secure, alert, "");
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			s_Open = new TouchScreenKeyboard { text = text ?? "", active = true };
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

		internal static void ResetAll() => s_Open = null;
	}
}
