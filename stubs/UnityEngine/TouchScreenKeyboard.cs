// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
namespace UnityEngine
{
	// No on-screen keyboard on a desktop: it closes at once, leaving the text as it was.
	public class TouchScreenKeyboard
	{
		public string text;
		public bool active;

		TouchScreenKeyboard(string text)
		{
			this.text = text;
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			return new TouchScreenKeyboard(text);
		}

		public bool done
		{
			get { return true; }
		}

		public bool wasCanceled
		{
			get { return false; }
		}
	}
}
