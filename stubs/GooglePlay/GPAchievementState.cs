// Stand-in for the Android Native plugin (Google Play services): not signed in, answers as with no account.
public enum GPAchievementState
{
	STATE_UNLOCKED = 0,
	STATE_REVEALED = 1,
	STATE_HIDDEN = 2,
}
