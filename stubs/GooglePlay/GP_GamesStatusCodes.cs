// Stand-in for the Android Native plugin (Google Play services): not signed in, answers as with no account.
// The codes of Google's GamesStatusCodes.
public enum GP_GamesStatusCodes
{
	STATUS_OK = 0,
	STATUS_CLIENT_RECONNECT_REQUIRED = 2,
	STATUS_NETWORK_ERROR_STALE_DATA = 3,
	STATUS_TIMEOUT = 15,
	STATUS_SNAPSHOT_CONFLICT = 4004,
}
