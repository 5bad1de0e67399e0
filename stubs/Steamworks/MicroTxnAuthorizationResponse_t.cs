// Stand-in for Steamworks.NET (Steamworks): Steam is not running.
namespace Steamworks
{
	// Sent when the player answers a purchase request in the Steam overlay; never sent without Steam.
	public struct MicroTxnAuthorizationResponse_t
	{
	}
}
