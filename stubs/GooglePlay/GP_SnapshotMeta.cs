// Stand-in for the Android Native plugin (Google Play services): not signed in, answers as with no account.
public class GP_SnapshotMeta
{
	public string Title;
	public string Description;
	public long LastModifiedTimestamp;
}
