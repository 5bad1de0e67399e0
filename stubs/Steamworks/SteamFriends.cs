// Stand-in for Steamworks.NET (Steamworks): Steam is not running.
namespace Steamworks
{
	public static class SteamFriends
	{
		public static void ActivateGameOverlay(string pchDialog)
		{
			throw SteamAPI.notInitialised();
		}
	}
}
