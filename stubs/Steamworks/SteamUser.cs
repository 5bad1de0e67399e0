// Stand-in for Steamworks.NET (Steamworks): Steam is not running.
namespace Steamworks
{
	public static class SteamUser
	{
		public static CSteamID GetSteamID()
		{
			throw SteamAPI.notInitialised();
		}
	}
}
