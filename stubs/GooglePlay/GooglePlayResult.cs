// Stand-in for the Android Native plugin (Google Play services): not signed in, answers as with no account.
public class GooglePlayResult
{
	public GP_GamesStatusCodes response;
	public string message;

	public GooglePlayResult(GP_GamesStatusCodes code)
	{
		response = code;
		message = code.ToString();
	}

	public bool isSuccess
	{
		get { return response == GP_GamesStatusCodes.STATUS_OK; }
	}
}
