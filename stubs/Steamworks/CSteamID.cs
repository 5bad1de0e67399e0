// Stand-in for Steamworks.NET (Steamworks): Steam is not running.
namespace Steamworks
{
	public struct CSteamID
	{
	}
}
