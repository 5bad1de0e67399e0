// Stand-in for the Android Native plugin (Google Play services): not signed in, answers as with no account.
public enum GPAchievementType
{
	TYPE_STANDARD = 0,
	TYPE_INCREMENTAL = 1,
}
