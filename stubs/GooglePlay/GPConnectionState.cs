// Stand-in for the Android Native plugin (Google Play services): not signed in, answers as with no account.
public enum GPConnectionState
{
	STATE_UNCONFIGURED,
	STATE_CONNECTED,
	STATE_CONNECTING,
	STATE_DISCONNECTED,
}
