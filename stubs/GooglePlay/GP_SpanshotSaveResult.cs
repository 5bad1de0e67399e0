// Stand-in for the Android Native plugin (Google Play services): not signed in, answers as with no account.
public class GP_SpanshotSaveResult : GooglePlayResult
{
	public GP_SpanshotSaveResult(GP_GamesStatusCodes code) : base(code)
	{
	}
}
