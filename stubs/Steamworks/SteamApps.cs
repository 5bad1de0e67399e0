// Stand-in for Steamworks.NET (Steamworks): Steam is not running.
namespace Steamworks
{
	public static class SteamApps
	{
		public static string GetCurrentGameLanguage()
		{
			throw SteamAPI.notInitialised();
		}
	}
}
