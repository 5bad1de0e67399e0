// Game Center over the GameKit classes: the local player, achievements, friends and multiplayer invites and matches
public class GameCenter
{
	/// <summary>
	/// A static count shared by every instance: it goes up on each initialise call and down on each
	/// destroy call.
	/// </summary>
	public static int s_refCount;

	private NSArray m_friends;
	private GKInvite m_acceptedInvite;
	private GKMatch m_match;
	private NSMutableDictionary m_matchDungeonDictionary;

	public GameCenter()
	{
		m_friends = new NSArray();
		m_acceptedInvite = null;
		m_match = null;
		m_matchDungeonDictionary = null;
	}

	private static GameCenter s_singleton = null;
	/// <summary>
	/// Only the first call creates the instance, but every call adds a reference. For example, two
	/// calls followed by one destroy leave a count of 1 and keep the instance.
	/// </summary>
	public static GameCenter initialise()
	{
		if (s_singleton == null)
		{
			s_singleton = new GameCenter();
		}
		s_singleton.addReference();
		return s_singleton;
	}

	/// <summary>
	/// The count always drops by one, and the instance is cleared at zero. A non-zero forced value
	/// clears it regardless of the count.
	/// </summary>
	public static void destroy(int forced = 0)
	{
		s_singleton.removeReference();
		if (s_singleton.getReferenceCount() == 0 || forced != 0)
		{
			s_singleton = null;
		}
	}

	public static GameCenter it()
	{
		return s_singleton;
	}

	public static bool isActive()
	{
		return s_singleton != null;
	}

	protected void removeReference(int count = 1)
	{
		s_refCount -= count;
	}

	public void addReference()
	{
		s_refCount++;
	}

	public int getReferenceCount()
	{
		return s_refCount;
	}

	// local player
	public void requestAuthentication()
	{
		// signing in is the platform's (Bootstrap connects Google Play); until then the player stays signed out
		if (GKLocalPlayer.localPlayer().authenticated)
		{
			// Achievements load only when the player is already signed in; otherwise nothing
			// happens.
			requestAchievements();
		}
	}

	public string getLocalPlayerID()
	{
		return GKLocalPlayer.localPlayer().playerID;
	}

	public NSArray getFriendsList()
	{
		return m_friends;
	}

	/// <summary>
	/// An ID that is not among the friends is returned as it is, so the caller always gets a string
	/// to show.
	/// </summary>
	public string getFriendAliasFromID(string playerID)
	{
		foreach (GKPlayer player in m_friends)
		{
			if (player.playerID == playerID)
			{
				return player.alias;
			}
		}
		return playerID;
	}

	// achievements
	public void requestAchievements()
	{
		if (!GKLocalPlayer.localPlayer().authenticated)
		{
			return;
		}
		GKAchievement.loadAchievementsWithCompletionHandler(onAchievementsLoaded);
	}

	private void onAchievementsLoaded(NSArray achievements, int error)
	{
		// On an error, or with no AchievementManager, the loaded list is dropped.
		if (error == 0 && AchievementManager.isActive())
		{
			AchievementManager.it().achievementsLoadedFromGameCentre(achievements);
		}
	}

	public void reportAchievement(GKAchievement achievement)
	{
		if (!GKLocalPlayer.localPlayer().authenticated)
		{
			return;
		}
		// A null handler means the outcome of the report is not observed.
		achievement.reportAchievementWithCompletionHandler(null);
	}

	public void reportAchievements(NSArray achievements)
	{
		if (!GKLocalPlayer.localPlayer().authenticated)
		{
			return;
		}
		GKAchievement.reportAchievementswithCompletionHandler(achievements, null);
	}

	// multiplayer
	public GKInvite getAcceptedInvite()
	{
		return m_acceptedInvite;
	}

	public bool isMultiplayer()
	{
		return m_match != null;
	}

	/// <summary>
	/// Without a match, the dictionary is not stored. isMultiplayer depends on m_match alone.
	/// </summary>
	public void startMatch(NSMutableDictionary dungeonDictionary)
	{
		if (m_match == null)
		{
			return;
		}
		m_matchDungeonDictionary = dungeonDictionary;
	}
}
