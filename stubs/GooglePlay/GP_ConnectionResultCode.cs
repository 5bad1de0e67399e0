// Stand-in for the Android Native plugin (Google Play services): not signed in, answers as with no account.
// The codes of Google's ConnectionResult.
public enum GP_ConnectionResultCode
{
	SUCCESS = 0,
	SERVICE_MISSING = 1,
	SERVICE_VERSION_UPDATE_REQUIRED = 2,
	SIGN_IN_REQUIRED = 4,
	SERVICE_UPDATING = 18,
}
