/*
 * Holds the state of one running adventure (header, party, map status, prerequisites, quest
 * generation status and a blackboard dictionary) behind a reference-counted singleton, and moves
 * that state to and from a save dictionary. initialise builds the instance on its first call and
 * counts every caller, while destroy drops a count and disposes the instance at zero or when
 * forced. A game starts through createNewGame followed by createNewGamePostInitialise, or is
 * rebuilt by loadGame; both first close any loaded game. saveGame writes back the same keys
 * loadGame reads, and m_gameIsLoaded gates saving the per-game parts, closing and updating.
 */
using ExtensionMethods;

public class Adventure : RGSingleton
{
    /// <summary>
    /// Shared instance returned by it(); null before the first initialise and again after destroy
    /// disposes it.
    /// </summary>
    static Adventure s_singleton;

    bool m_gameIsLoaded; ///< If this is false, we can't use any other methods in this class

    MetaGameController m_metaGameController;
    AdventureHeader m_adventureHeader;
    Party m_party;
    MapStatus m_mapStatus;
    MonsterTable m_monsterTable;
    PrerequisiteSet m_prerequisiteSet;
    QuestGenerationStatus m_questGenerationStatus;
    NSMutableDictionary m_blackboard;

    /// <summary>
    /// Set true by createNewGame and cleared by a save made inside a dungeon; saveGame writes its
    /// inverse as "LoadedFirstDungeon".
    /// </summary>
    bool m_IsNewSave;
    bool m_tutorialRequested;
    /// <summary>
    /// Read and written through SetLastPlayerIntroLocation and GetLastPlayerIntroLocation, and
    /// stored under "LastPlayedOutroLocation".
    /// </summary>
    int m_lastPlayedOutroLocation;
    /// <summary>
    /// Optional: loadGame sets it to null when the key is absent, and saveGame removes the key when
    /// it is null or empty.
    /// </summary>
    string m_consumablesPurchasedByUser;

    /// <summary>
    /// The talent data, map location data and monster table are set up here rather than per game,
    /// so closeGame leaves them in place and only Dispose releases them.
    /// </summary>
    public Adventure() : base(0)
    {
        m_gameIsLoaded = false;
        m_metaGameController = null;
        m_party = null;
        m_mapStatus = null;
        m_adventureHeader = null;
        m_monsterTable = null;
        m_prerequisiteSet = null;
        m_questGenerationStatus = null;
        m_blackboard = null;
        m_IsNewSave = false;	// important that this is false!  it is used to prevent repeatedly triggering the starting quest.
        m_tutorialRequested = false;

        TalentManager.initialise();
        MapLocationData.initialise();
        m_monsterTable = new MonsterTable();
    }

    // Implement RGSingleton
    new public static Adventure initialise()
    {
        // Only the first call constructs the instance, but every call adds a reference, so each
        // initialise needs a matching destroy.
        if (s_singleton == null)
        {
            s_singleton = new Adventure();
        }
        s_singleton.addReference();
        return s_singleton;
    }
    /// <summary>
    /// Every call drops one reference; a nonzero forced disposes even while references remain.
    /// Example: two initialise calls give a count of 2, the first destroy leaves 1 and keeps the
    /// instance, and the second reaches 0 and disposes it.
    /// </summary>
    new public static void destroy(int forced = 0)
    {
        s_singleton.removeReference();
        if (s_singleton.getReferenceCount() == 0 || forced != 0)
        {
            // now destroy the singleton
            if (s_singleton != null)
                s_singleton.Dispose();
            s_singleton = null;
        }
    }
    new public static Adventure it()
    {
        return s_singleton;
    }
    new public static bool isActive()
    {
        return s_singleton != null;
    }
    /// <summary>
    /// Static counter behind addReference, removeReference and getReferenceCount, which hide the
    /// base versions with new; being static, it is not reset when a new instance is built.
    /// </summary>
    public static int s_refCount;
    new protected void removeReference(int count = 1)
    {
        s_refCount -= count;
    }

    new public void addReference()
    {
        s_refCount++;
    }

    new public int getReferenceCount()
    {
        return s_refCount;
    }

    /// <summary>
    /// Starts the alias, event, personal goal and journal managers; loadGame calls Journal.it() and
    /// AliasManager.it(), so this has to run before a game is loaded.
    /// </summary>
    public void initialiseDependencies()
    {
        AliasManager.initialise();
        EventManager.initialise();
        PersonalGoalManager.initialise();
        Journal.initialise();
    }

    public void setMetaGameController(MetaGameController controller) //< this is called from MetaGameController constructor - after everything else is now ready
    {
        m_metaGameController = controller;
    }

    public MetaGameController getMetaGameController()
    {
        return m_metaGameController;
    }

    public bool getIsLoaded()
    {
        return m_gameIsLoaded;
    }

    /// <summary>
    /// Builds every per-game part fresh from a dictionary that must hold "difficulty" (an int cast
    /// to eDifficulty) and "name". Quests are not generated here; createNewGamePostInitialise does
    /// that afterwards.
    /// </summary>
    public void createNewGame(NSDictionary dictionary, bool tutorialRequested)
    {
        if (m_gameIsLoaded)
            closeGame();

        m_IsNewSave = true;
        m_tutorialRequested = tutorialRequested;

        m_adventureHeader = new AdventureHeader();
        m_adventureHeader.setDifficulty((eDifficulty)dictionary.objectForKey("difficulty").intValue());
        m_adventureHeader.setDescription(Localisation.GetLocalisedString("PREPARING_FOR_ADVENTURE"));
        string partyName = (string)dictionary.objectForKey("name");
        m_adventureHeader.setPartyName(partyName);

        m_party = new Party();

        m_mapStatus = new MapStatus();

        m_prerequisiteSet = new PrerequisiteSet();

        m_blackboard = GlobalMembersBlackboard.createNewAdventureBlackboard();

        m_questGenerationStatus = new QuestGenerationStatus();
        // Must be set before the save below, because saveGame returns before writing the per-game
        // sections while this is false.
        m_gameIsLoaded = true;

        SaveGameManager.it().saveGame();
    }

    /// <summary>
    /// Depends on m_questGenerationStatus, so it must follow createNewGame or loadGame.
    /// </summary>
    public void createNewGamePostInitialise()
    {
        m_questGenerationStatus.generateNewQuestsAtLocation((int)eMetaLocation.eMetaLocation_Village);
    }

    /// <summary>
    /// Rebuilds each part from its sub-dictionary under the c_metaSaveKey slot that saveGame uses
    /// for it, so the two methods must stay in step. The blackboard is taken as the stored
    /// dictionary itself instead of being rebuilt, "LastPlayedOutroLocation" is expected to exist,
    /// and "LoadedFirstDungeon" and "TutorialRequested" are not read here.
    /// </summary>
    public void loadGame(NSDictionary dictionary)
    {
        if (m_gameIsLoaded)
            closeGame();

        m_lastPlayedOutroLocation = dictionary.objectForKey("LastPlayedOutroLocation").intValue();
        if (dictionary.ContainsKey("ConsumablesPurchasedByUser"))
        {
            m_consumablesPurchasedByUser = dictionary.objectForKey("ConsumablesPurchasedByUser").stringValue();
        }
        else
        {
            m_consumablesPurchasedByUser = null;
        }

        Journal.it().loadUnlockArray((NSMutableArray)dictionary.objectForKey("journal"));

        NSMutableDictionary adventureDict = (NSMutableDictionary)dictionary.objectForKey(GlobalMembersMetaGameEnums.c_metaSaveKey[0]);
        m_adventureHeader = new AdventureHeader(adventureDict);

        NSMutableDictionary blackboardDict = (NSMutableDictionary)dictionary.objectForKey(GlobalMembersMetaGameEnums.c_metaSaveKey[5]);
        m_blackboard = blackboardDict;

        NSMutableDictionary partyDict = (NSMutableDictionary)dictionary.objectForKey(GlobalMembersMetaGameEnums.c_metaSaveKey[1]);
        m_party = new Party(partyDict);

        NSMutableDictionary areaStatesDict = (NSMutableDictionary)dictionary.objectForKey(GlobalMembersMetaGameEnums.c_metaSaveKey[2]);
        m_mapStatus = new MapStatus(areaStatesDict);

        NSMutableDictionary prerequisitesDict = (NSMutableDictionary)dictionary.objectForKey(GlobalMembersMetaGameEnums.c_metaSaveKey[4]);
        m_prerequisiteSet = new PrerequisiteSet(prerequisitesDict);

        NSMutableDictionary questDict = (NSMutableDictionary)dictionary.objectForKey(GlobalMembersMetaGameEnums.c_metaSaveKey[6]);
        m_questGenerationStatus = new QuestGenerationStatus(questDict);

        NSMutableDictionary aliasDict = (NSMutableDictionary)dictionary.objectForKey(GlobalMembersMetaGameEnums.c_metaSaveKey[7]);
        AliasManager.it().loadAliases(aliasDict);

        m_gameIsLoaded = true;
    }

    /// <summary>
    /// The flag and outro keys are written even when no game is loaded; only the per-game sections
    /// after the early return depend on m_gameIsLoaded. Inside a dungeon both flags are cleared
    /// first, so later saves also report the first dungeon as loaded.
    /// </summary>
    public void saveGame(ref NSMutableDictionary dictionary)
    {
        if (Dungeon.isActive())
        {
            // in a dungeon, we know that they have started the game
            m_IsNewSave = false;
            m_tutorialRequested = false;
            dictionary.setObjectforKey((NSObject)true, "LoadedFirstDungeon");
            dictionary.setObjectforKey((NSObject)false, "TutorialRequested");
        }
        else
        {
            dictionary.setObjectforKey((NSObject)!m_IsNewSave, "LoadedFirstDungeon");
            dictionary.setObjectforKey((NSObject)m_tutorialRequested, "TutorialRequested");
        }

        dictionary.setObjectforKey((NSObject)m_lastPlayedOutroLocation, "LastPlayedOutroLocation");
        if (!string.IsNullOrEmpty(m_consumablesPurchasedByUser))
        {
            dictionary.setObjectforKey(m_consumablesPurchasedByUser, "ConsumablesPurchasedByUser");
        }
        else
        {
            dictionary.removeObjectForKey("ConsumablesPurchasedByUser");
        }

        if (!m_gameIsLoaded)
            return;


        // update the last location
        m_adventureHeader.setMapRegion(m_mapStatus.getCurrentLocation().getRegionID());

        NSMutableDictionary adventureDict = new NSMutableDictionary();
        m_adventureHeader._saveDictionary(adventureDict);
        dictionary.setObjectforKey(adventureDict, GlobalMembersMetaGameEnums.c_metaSaveKey[0]);

        NSMutableDictionary partyDict = new NSMutableDictionary();
        m_party._saveDictionary(partyDict);
        dictionary.setObjectforKey(partyDict, GlobalMembersMetaGameEnums.c_metaSaveKey[1]);

        NSMutableDictionary mapDict = new NSMutableDictionary();
        m_mapStatus._saveDictionary(mapDict);
        dictionary.setObjectforKey(mapDict, GlobalMembersMetaGameEnums.c_metaSaveKey[2]);

        NSMutableDictionary prereqDict = new NSMutableDictionary();
        m_prerequisiteSet._saveDictionary(prereqDict);
        dictionary.setObjectforKey(prereqDict, GlobalMembersMetaGameEnums.c_metaSaveKey[4]);

        // Stored as the live dictionary, matching loadGame, which takes the stored one back
        // without copying.
        dictionary.setObjectforKey(m_blackboard, GlobalMembersMetaGameEnums.c_metaSaveKey[5]);

        NSMutableDictionary questDict = new NSMutableDictionary();
        m_questGenerationStatus._saveDictionary(questDict);
        dictionary.setObjectforKey(questDict, GlobalMembersMetaGameEnums.c_metaSaveKey[6]);

        // Aliases and the journal are written only while their singletons are active.
        if (AliasManager.isActive())
            dictionary.setObjectforKey(AliasManager.it().saveAliases(), GlobalMembersMetaGameEnums.c_metaSaveKey[7]);

        if (Journal.isActive())
            dictionary.setObjectforKey(Journal.it().getUnlockArray(), "journal");
    }


    /// <summary>
    /// Disposes the header, party, map status and prerequisites and releases the blackboard. The
    /// monster table stays because the constructor owns it, and the method does nothing when no
    /// game is loaded.
    /// </summary>
    public void closeGame()
    {
        if (m_gameIsLoaded)
        {
            if (m_prerequisiteSet != null)
                m_prerequisiteSet.Dispose();
            m_prerequisiteSet = null;
            if (m_mapStatus != null)
                m_mapStatus.Dispose();
            m_mapStatus = null;
            if (m_party != null)
                m_party.Dispose();
            m_party = null;
            if (m_adventureHeader != null)
                m_adventureHeader.Dispose();
            m_adventureHeader = null;
            m_blackboard.release();
            m_blackboard = null;
            m_gameIsLoaded = false;
        }
    }

    public AdventureHeader getAdventureHeader()
    {
        return m_adventureHeader;
    }

    public Party getParty()
    {
        return m_party;
    }

    public MapStatus getMapStatus()
    {
        return m_mapStatus;
    }

    public MonsterTable getMonsterTable()
    {
        return m_monsterTable;
    }

    public PrerequisiteSet getPrerequisiteSet()
    {
        return m_prerequisiteSet;
    }

    public QuestGenerationStatus getQuestGenerationStatus()
    {
        return m_questGenerationStatus;
    }

    public NSMutableDictionary getBlackboard()
    {
        return m_blackboard;
    }

    /// <summary>
    /// Reads through the header, so it needs a loaded game.
    /// </summary>
    public eDifficulty getDifficulty()
    {
        return m_adventureHeader.getDifficulty();
    }

    /// <summary>
    /// The header is null while no game is loaded, hence the guard before forwarding the time step.
    /// </summary>
    public override void systemUpdate(float timeStep)
    {
        if (m_gameIsLoaded == false)
            return;

        m_adventureHeader.systemUpdate(timeStep);
    }

    public override void gameUpdate(float timeStep)
    {
    }

    public override void draw()
    {
    }


    /// <summary>
    /// Releases the monster table and destroys the managers started in the constructor and
    /// initialiseDependencies before the base teardown.
    /// </summary>
    public override void Dispose()
    {
        if (m_monsterTable != null)
            m_monsterTable.Dispose();

        Journal.destroy(0);
        PersonalGoalManager.destroy(0);
        MapLocationData.destroy(0);
        TalentManager.destroy(0);
        EventManager.destroy(0);
        AliasManager.destroy(0);

        base.Dispose();
    }

    /// <summary>
    /// Lets callers set the flag that saveGame writes inverted as "LoadedFirstDungeon".
    /// </summary>
    public void SetIsNewSave(bool isNew)
    {
        m_IsNewSave = isNew;
    }

    public void SetLastPlayerIntroLocation(int locationID)
    {
        m_lastPlayedOutroLocation = locationID;
    }

    public int GetLastPlayerIntroLocation()
    {
        return m_lastPlayedOutroLocation;
    }

    public void SetConsumablesPurchasedByUser(string userID)
    {
        m_consumablesPurchasedByUser = userID;
    }

    public string GetConsumablesPurchasedByUser()
    {
        return m_consumablesPurchasedByUser;
    }

};
