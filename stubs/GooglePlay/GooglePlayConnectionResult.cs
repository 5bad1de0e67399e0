// Stand-in for the Android Native plugin (Google Play services): not signed in, answers as with no account.
public class GooglePlayConnectionResult
{
	public GP_ConnectionResultCode code;

	public GooglePlayConnectionResult(GP_ConnectionResultCode code)
	{
		this.code = code;
	}

	public bool IsSuccess
	{
		get { return code == GP_ConnectionResultCode.SUCCESS; }
	}
}
