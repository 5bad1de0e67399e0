// Stand-in for the Android Native plugin (Google Play services): not signed in, answers as with no account.
using System;

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static Action ActionPlayerConnected = delegate {};
	public static Action ActionPlayerDisconnected = delegate {};
	public static Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate {};

	private static GPConnectionState _state = GPConnectionState.STATE_UNCONFIGURED;

	public static GPConnectionState state
	{
		get { return _state; }
	}

	// There is no Google account to sign in with: the attempt ends disconnected.
	public void connect()
	{
		_state = GPConnectionState.STATE_DISCONNECTED;
		ActionConnectionResultReceived(new GooglePlayConnectionResult(GP_ConnectionResultCode.SIGN_IN_REQUIRED));
	}

	// The plugin's object lives as long as the app: when it goes, the app's listeners and state go with it.
	void OnDestroy()
	{
		ActionPlayerConnected = delegate {};
		ActionPlayerDisconnected = delegate {};
		ActionConnectionResultReceived = delegate {};
		_state = GPConnectionState.STATE_UNCONFIGURED;
	}
}
