// Stand-in for Steamworks.NET (Steamworks): Steam is not running.
namespace Steamworks
{
	public static class SteamUtils
	{
		public static AppId_t GetAppID()
		{
			throw SteamAPI.notInitialised();
		}

		public static bool IsOverlayEnabled()
		{
			throw SteamAPI.notInitialised();
		}
	}
}
