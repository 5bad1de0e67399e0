// the on-screen keyboard of TV mode, where the platform keyboard isn't there
public static class AndroidKeyboard
{
	public static string Text = string.Empty;

	public static bool IsVisible { get; private set; }
	public static bool IsDone { get; private set; }
	public static bool IsCanceled { get; private set; }

	public static void Open(string textValue)
	{
		Text = textValue;
		IsVisible = true;
		IsDone = false;
		IsCanceled = false;
	}

	// closed before the text was done: cancelled
	public static void Close()
	{
		if (IsVisible && !IsDone)
		{
			IsCanceled = true;
		}
		IsVisible = false;
	}
}
