// Stand-in for the Android Native plugin (Google Play services): not signed in, answers as with no account.
using System;
using System.Collections.Generic;

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public static Action<GooglePlayResult> ActionAchievementsLoaded = delegate {};

	private string _currentAccount = null;
	private Dictionary<string, GPAchievement> _achievementsMap = new Dictionary<string, GPAchievement>();

	// Null while no player is signed in.
	public string currentAccount
	{
		get { return _currentAccount; }
	}

	public Dictionary<string, GPAchievement> achievements
	{
		get { return _achievementsMap; }
	}

	public void loadAchievements()
	{
		ActionAchievementsLoaded(new GooglePlayResult(GP_GamesStatusCodes.STATUS_CLIENT_RECONNECT_REQUIRED));
	}

	// Not signed in: nothing is reported and there is no achievements screen to show.
	public void UnlockAchievementById(string achievementId)
	{
	}

	public void IncrementAchievementById(string achievementId, int numsteps)
	{
	}

	public void showAchievementsUI()
	{
	}

	// The plugin's object lives as long as the app: when it goes, the app's listeners go with it.
	void OnDestroy()
	{
		ActionAchievementsLoaded = delegate {};
	}
}
