// Stand-in for the Android Native plugin (Google Play services): not signed in, answers as with no account.
public class GP_SnapshotConflict
{
	public GP_Snapshot Snapshot;
	public GP_Snapshot ConflictingSnapshot;
}
