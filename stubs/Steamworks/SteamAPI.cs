// Stand-in for Steamworks.NET (Steamworks): Steam is not running.
namespace Steamworks
{
	public static class SteamAPI
	{
		// Passing the invalid app id 0 never asks for a restart through Steam.
		public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
		{
			return false;
		}

		// The Steam client isn't running, so the API can't start.
		public static bool Init()
		{
			return false;
		}

		public static void RunCallbacks()
		{
		}

		public static void Shutdown()
		{
		}

		// What the client's interfaces throw when called before the API has started.
		internal static System.InvalidOperationException notInitialised()
		{
			return new System.InvalidOperationException("Steamworks is not initialized.");
		}
	}
}
