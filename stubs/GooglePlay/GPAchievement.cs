// Stand-in for the Android Native plugin (Google Play services): not signed in, answers as with no account.
public class GPAchievement
{
	public GPAchievementType type;
	public GPAchievementState state;
	public int currentSteps;
	public int totalSteps;
}
