// Stand-in for Google's expansion-file (OBB) downloader for Unity: not on Android, no expansion files needed.
public class GooglePlayDownloader
{
	public static bool RunningOnAndroid()
	{
		// Fixed false here, even on an Android device, unlike the plugin, which checks the
		// platform.
		return false;
	}

	// No external storage holds expansion files.
	public static string GetExpansionFilePath()
	{
		return null;
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		return null;
	}

	public static void FetchOBB()
	{
	}
}
