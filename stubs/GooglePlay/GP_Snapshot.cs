// Stand-in for the Android Native plugin (Google Play services): not signed in, answers as with no account.
public class GP_Snapshot
{
	public GP_SnapshotMeta meta;
	public byte[] bytes;
}
