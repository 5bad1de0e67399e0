/*
 * Tracks the player's achievement progress by turning game events into percent-complete values on
 * GKAchievement objects and reporting them to GameCenter. A ref-counted static singleton owns two
 * dictionaries keyed by achievement id strings: one holds GKAchievement objects and the other
 * plain progress floats, and saveGame writes only the float one. Side dictionaries record which
 * settlements were visited and which unique enemy types were killed; they are seeded from database
 * tables, so their entry counts serve as ratio denominators. The eventTriggered overloads route
 * each event to completeAchievement, incrementAchievement or updateAchievementProgress, which look
 * the achievement up through getAchievement and only raise its progress before reporting.
 * createNewGame or loadGame must run before any event, because those calls build the dictionaries
 * that every event path reads.
 */
using System;
using System.Collections.Generic;
using ExtensionMethods;

/// <summary>
/// Plain class with a hand-rolled lifetime: callers go through initialise, it and destroy rather
/// than constructing it directly, and Dispose releases the dictionaries that the game calls built.
/// </summary>
public class AchievementManager
{
    /// <summary>
    /// The one shared instance, created lazily by initialise and cleared by destroy; it returns it,
    /// so it() yields null before initialise or after the last destroy.
    /// </summary>
    private static AchievementManager s_singleton;
    /// <summary>
    /// Counts initialise calls not yet matched by destroy. It is static and public, so it outlives
    /// any single instance and any code can change it.
    /// </summary>
    public static int s_refCount;

    /// <summary>
    /// Maps each achievement identifier string, the same strings that
    /// achievementIdentifierStringFromEnum produces, to a second id string for a separate
    /// achievement service; the GameCenter paths here report the identifier strings themselves.
    /// </summary>
    public static Dictionary<string, string> GoogleAchievementIDs = new Dictionary<string, string>()
    {
         {"WQ_OLD_NELL", "PLACEHOLDER_WQ_OLD_NELL"},
		 {"WQ_ONE_HIT_BOSS_KILL", "PLACEHOLDER_WQ_ONE_HIT_BOSS_KILL"},
		 {"WQ_NO_HEALING", "PLACEHOLDER_WQ_NO_HEALING"},
		 {"WQ_MARAUDER_LEVEL_6", "PLACEHOLDER_WQ_MARAUDER_LEVEL_6"},
		 {"WQ_WAYWATCHER_LEVEL_6", "PLACEHOLDER_WQ_WAYWATCHER_LEVEL_6"},
		 {"WQ_IRONBREAKER_LEVEL_6", "PLACEHOLDER_WQ_IRONBREAKER_LEVEL_6"},
		 {"WQ_GREY_WIZARD_LEVEL_6", "PLACEHOLDER_WQ_GREY_WIZARD_LEVEL_6"},
		 {"WQ_TROLLSLAYER_LEVEL_6", "PLACEHOLDER_WQ_TROLLSLAYER_LEVEL_6"},
		 {"WQ_ARCHMAGE_LEVEL_6", "PLACEHOLDER_WQ_ARCHMAGE_LEVEL_6"},
		 {"WQ_WARRIOR_PRIEST_LEVEL_6", "PLACEHOLDER_WQ_WARRIOR_PRIEST_LEVEL_6"},
		 {"WQ_KILL_500_ORCS", "PLACEHOLDER_WQ_KILL_500_ORCS"},
		 {"WQ_KILL_500_SKAVEN", "PLACEHOLDER_WQ_KILL_500_SKAVEN"},
		 {"WQ_KILL_500_CRITTERS", "PLACEHOLDER_WQ_KILL_500_CRITTERS"},
		 {"WQ_COMPLETE_STIRLAND_RED_QUESTS", "PLACEHOLDER_WQ_COMPLETE_STIRLAND_RED_QUESTS"},
		 {"WQ_COMPLETE_REIKLAND_RED_QUESTS", "PLACEHOLDER_WQ_COMPLETE_REIKLAND_RED_QUESTS"},
		 {"WQ_COMPLETE_STIRLAND_BLACK_QUEST", "PLACEHOLDER_WQ_COMPLETE_STIRLAND_BLACK_QUEST"},
		 {"WQ_COMPLETE_REIKLAND_BLACK_QUEST", "PLACEHOLDER_WQ_COMPLETE_REIKLAND_BLACK_QUEST"},
		 {"WQ_VISIT_EVERY_STIRLAND_SETTLEMENT", "PLACEHOLDER_WQ_VISIT_EVERY_STIRLAND_SETTLEMENT"},
		 {"WQ_VISIT_EVERY_REIKLAND_SETTLEMENT", "PLACEHOLDER_WQ_VISIT_EVERY_REIKLAND_SETTLEMENT"},
		 {"WQ_ONE_HIT_WARRIOR_DEATH", "PLACEHOLDER_WQ_ONE_HIT_WARRIOR_DEATH"},
		 {"WQ_SELL_TREASURE", "PLACEHOLDER_WQ_SELL_TREASURE"},
		 {"WQ_KILL_EVERY_BEAST", "PLACEHOLDER_WQ_KILL_EVERY_BEAST"},
		 {"WQ_KILL_EVERY_GREENSKIN", "PLACEHOLDER_WQ_KILL_EVERY_GREENSKIN"},
		 {"WQ_KILL_EVERY_SKAVEN", "PLACEHOLDER_WQ_KILL_EVERY_SKAVEN"},
		 {"WQ_PERFORM_7_DEATHBLOWS", "PLACEHOLDER_WQ_PERFORM_7_DEATHBLOWS"},
		 {"WQ_KILL_INSTEAD_OF_HEAL", "PLACEHOLDER_WQ_KILL_INSTEAD_OF_HEAL"},
		 {"WQ_KILL_FRIENDLY_WITH_BERSERK", "PLACEHOLDER_WQ_KILL_FRIENDLY_WITH_BERSERK"},
		 {"WQ_SAVED_BY_RING_OF_JADE", "PLACEHOLDER_WQ_SAVED_BY_RING_OF_JADE"},
		 {"WQ_JOURNAL_UNLOCK_CRITTER", "PLACEHOLDER_WQ_JOURNAL_UNLOCK_CRITTER"},
		 {"WQ_JOURNAL_UNLOCK_GREENSKIN", "PLACEHOLDER_WQ_JOURNAL_UNLOCK_GREENSKIN"},
		 {"WQ_JOURNAL_UNLOCK_SKAVEN", "PLACEHOLDER_WQ_JOURNAL_UNLOCK_SKAVEN"},
		 {"WQ_IRONGUT_LEVEL_6", "PLACEHOLDER_WQ_IRONGUT_LEVEL_6"},
		 {"WQ_BRIGHT_WIZARD_LEVEL_6", "PLACEHOLDER_WQ_BRIGHT_WIZARD_LEVEL_6"},
		 {"WQ_SHADOW_WARRIOR_LEVEL_6", "PLACEHOLDER_WQ_SHADOW_WARRIOR_LEVEL_6"},
		 {"WQ_MARAUDER_LEVEL_8", "PLACEHOLDER_WQ_MARAUDER_LEVEL_8"},
		 {"WQ_WAYWATCHER_LEVEL_8", "PLACEHOLDER_WQ_WAYWATCHER_LEVEL_8"},
		 {"WQ_IRONBREAKER_LEVEL_8", "PLACEHOLDER_WQ_IRONBREAKER_LEVEL_8"},
		 {"WQ_GREY_WIZARD_LEVEL_8", "PLACEHOLDER_WQ_GREY_WIZARD_LEVEL_8"},
		 {"WQ_TROLLSLAYER_LEVEL_8", "PLACEHOLDER_WQ_TROLLSLAYER_LEVEL_8"},
		 {"WQ_ARCHMAGE_LEVEL_8", "PLACEHOLDER_WQ_ARCHMAGE_LEVEL_8"},
		 {"WQ_WARRIOR_PRIEST_LEVEL_8", "PLACEHOLDER_WQ_WARRIOR_PRIEST_LEVEL_8"},
		 {"WQ_IRONGUT_LEVEL_8", "PLACEHOLDER_WQ_IRONGUT_LEVEL_8"},
		 {"WQ_BRIGHT_WIZARD_LEVEL_8", "PLACEHOLDER_WQ_BRIGHT_WIZARD_LEVEL_8"},
		 {"WQ_SHADOW_WARRIOR_LEVEL_8", "PLACEHOLDER_WQ_SHADOW_WARRIOR_LEVEL_8"},
		 {"WQ_ANY_WARRIOR_LEVEL_7", "PLACEHOLDER_WQ_ANY_WARRIOR_LEVEL_7"},
		 {"WQ_ADMIT_NECROMANCER_NOT_DEAD", "PLACEHOLDER_WQ_ADMIT_NECROMANCER_NOT_DEAD"},
		 {"WQ_COMPLETE_AVERLAND_BLACK_QUEST", "PLACEHOLDER_WQ_COMPLETE_AVERLAND_BLACK_QUEST"},
		 {"WQ_VISIT_EVERY_AVERLAND_SETTLEMENT", "PLACEHOLDER_WQ_VISIT_EVERY_AVERLAND_SETTLEMENT"},
		 {"WQ_ANSWER_ALL_CORRECT_STREITSSEN", "PLACEHOLDER_WQ_ANSWER_ALL_CORRECT_STREITSSEN"},
		 {"WQ_COMPLETE_AVERLAND_RED_QUESTS", "PLACEHOLDER_WQ_COMPLETE_AVERLAND_RED_QUESTS"},
		 {"WQ_LOSE_LEVEL_6", "PLACEHOLDER_WQ_LOSE_LEVEL_6"},
		 {"WQ_WITCH_HUNTER_LEVEL_6", "PLACEHOLDER_WQ_WITCH_HUNTER_LEVEL_6"},
		 {"WQ_WITCH_HUNTER_LEVEL_8", "PLACEHOLDER_WQ_WITCH_HUNTER_LEVEL_8"},
		 {"WQ_COMPLETE_FINAL_BLACK_QUEST_CASUAL", "PLACEHOLDER_WQ_COMPLETE_FINAL_BLACK_QUEST_CASUAL"},
		 {"WQ_COMPLETE_FINAL_BLACK_QUEST_ADVENTURE", "PLACEHOLDER_WQ_COMPLETE_FINAL_BLACK_QUEST_ADVENTURE"},
		 {"WQ_COMPLETE_FINAL_BLACK_QUEST_HARDCORE", "PLACEHOLDER_WQ_COMPLETE_FINAL_BLACK_QUEST_HARDCORE"}
    };

    /// <summary>
    /// Internal keys for each achievement. They are turned into strings by
    /// achievementIdentifierStringFromEnum before any dictionary or GameCenter use, so the numeric
    /// order here is never stored.
    /// </summary>
    private enum eAchievementIdentifiers
    {
        /// <summary>
        /// Sentinel meaning no achievement was selected. Event handlers start with it and bail out
        /// or skip when no case replaced it.
        /// </summary>
        WQ_INVALID = 0,
        WQ_MARAUDER_LEVEL_6,
        WQ_WAYWATCHER_LEVEL_6,
        WQ_IRONBREAKER_LEVEL_6,
        WQ_GREY_WIZARD_LEVEL_6,
        WQ_TROLLSLAYER_LEVEL_6,
        WQ_ARCHMAGE_LEVEL_6,
        WQ_WARRIOR_PRIEST_LEVEL_6,
        WQ_KILL_500_ORCS,
        WQ_KILL_500_SKAVEN,
        WQ_KILL_500_CRITTERS,
        WQ_COMPLETE_STIRLAND_RED_QUESTS,
        WQ_COMPLETE_REIKLAND_RED_QUESTS,
        WQ_COMPLETE_STIRLAND_BLACK_QUEST,
        WQ_COMPLETE_REIKLAND_BLACK_QUEST,
        WQ_VISIT_EVERY_STIRLAND_SETTLEMENT,
        WQ_VISIT_EVERY_REIKLAND_SETTLEMENT,
        WQ_ONE_HIT_WARRIOR_DEATH,
        WQ_SELL_TREASURE,
        WQ_ONE_HIT_BOSS_KILL,
        WQ_KILL_EVERY_BEAST,
        WQ_KILL_EVERY_GREENSKIN,
        WQ_KILL_EVERY_SKAVEN,
        WQ_PERFORM_7_DEATHBLOWS,
        WQ_KILL_INSTEAD_OF_HEAL,
        WQ_KILL_FRIENDLY_WITH_BERSERK,
        WQ_SAVED_BY_RING_OF_JADE,
        WQ_NO_HEALING,
        WQ_OLD_NELL,
        WQ_JOURNAL_UNLOCK_CRITTER,
        WQ_JOURNAL_UNLOCK_GREENSKIN,
        WQ_JOURNAL_UNLOCK_SKAVEN,
        WQ_IRONGUT_LEVEL_6,
        WQ_BRIGHT_WIZARD_LEVEL_6,
        WQ_SHADOW_WARRIOR_LEVEL_6,
        WQ_MARAUDER_LEVEL_8,
        WQ_WAYWATCHER_LEVEL_8,
        WQ_IRONBREAKER_LEVEL_8,
        WQ_GREY_WIZARD_LEVEL_8,
        WQ_TROLLSLAYER_LEVEL_8,
        WQ_ARCHMAGE_LEVEL_8,
        WQ_WARRIOR_PRIEST_LEVEL_8,
        WQ_IRONGUT_LEVEL_8,
        WQ_BRIGHT_WIZARD_LEVEL_8,
        WQ_SHADOW_WARRIOR_LEVEL_8,
        WQ_ANY_WARRIOR_LEVEL_7,
        WQ_ADMIT_NECROMANCER_NOT_DEAD,
        WQ_COMPLETE_AVERLAND_BLACK_QUEST,
        WQ_VISIT_EVERY_AVERLAND_SETTLEMENT,
        WQ_ANSWER_ALL_CORRECT_STREITSSEN,
        WQ_COMPLETE_AVERLAND_RED_QUESTS,
        /// <summary>
        /// Its identifier string is "WQ_LOSE_LEVEL_6" rather than its own name; see
        /// achievementIdentifierStringFromEnum.
        /// </summary>
        WQ_LOSE_LEVEL_MAX,
        WQ_WITCH_HUNTER_LEVEL_6,
        WQ_WITCH_HUNTER_LEVEL_8,
        WQ_COMPLETE_FINAL_BLACK_QUEST_CASUAL,
        WQ_COMPLETE_FINAL_BLACK_QUEST_ADVENTURE,
        WQ_COMPLETE_FINAL_BLACK_QUEST_HARDCORE
    };

    /// <summary>
    /// Live GKAchievement objects keyed by identifier string, rebuilt from saved progress on load
    /// and filled lazily by getAchievement.
    /// </summary>
    NSMutableDictionary m_achievementsDictionary;
    /// <summary>
    /// Percent complete (0 to 100) per identifier string, kept in step with the objects above. This
    /// is the copy written to and read back from the save game.
    /// </summary>
    NSMutableDictionary m_achievementsProgressDictionary;

    //
    // stuff for keeping track of achievements that need tracking dictionaries
    //

    NSMutableDictionary m_settlementsVisited;

    /// <summary>
    /// The three kill dictionaries map an enemy CSID string to a killed flag; keys come from the
    /// UniqueEnemyTypesAchievement table, with orcs and goblins sharing the greenskin dictionary.
    /// </summary>
    NSMutableDictionary m_crittersKilled;
    NSMutableDictionary m_greenskinsKilled;
    NSMutableDictionary m_skavensKilled;

    /// <summary>
    /// Rune talent ID string to inscribed flag, seeded from the Talents table and saved and loaded
    /// alongside the others; the eInscribeRune event records nothing into it.
    /// </summary>
    NSMutableDictionary m_runesInscribed;

    //
    // stuff for tracking gameplay state stuff
    //

    bool m_warriorHealedDuringQuest;

    // ==============================
    // static factory methods
    // ==============================
    public static AchievementManager initialise()
    {
        // Lazy creation: only the first caller builds the instance, and later callers share it.
        if (s_singleton == null)
        {
            s_singleton = new AchievementManager();
        }

        // Every initialise call adds one reference, including the one that created the instance,
        // so each call needs a matching destroy.
        s_singleton.addReference();

        return s_singleton;
    }
    /// <summary>
    /// Drops one reference and tears the singleton down when the count reaches zero, or at once
    /// when forced is non-zero. For example, two initialise calls followed by one destroy leave the
    /// count at 1 and keep the instance alive.
    /// </summary>
    public static void destroy(int forced = 0)
    {
        AchievementManager.s_singleton.removeReference();

        // A forced destroy disposes even with outstanding references; those holders are then left
        // with a disposed object while it() returns null.
        if (AchievementManager.s_singleton.getReferenceCount() == 0 || forced != 0)
        {
            if (AchievementManager.s_singleton != null)
            {
                AchievementManager.s_singleton.Dispose();
            }
            s_singleton = null;
        }
    }
    /// <summary>
    /// Global accessor; returns null when isActive is false, so callers outside the
    /// initialise/destroy pairing should check isActive first.
    /// </summary>
    public static AchievementManager it()
    {
        return s_singleton;
    }
    public static bool isActive()
    {
        return s_singleton != null;
    }
    /// <summary>
    /// The count parameter lets one call drop several references, though destroy always passes the
    /// default of 1.
    /// </summary>
    protected void removeReference(int count = 1)
    {
        AchievementManager.s_refCount -= count;
    }
    public void addReference()
    {
        AchievementManager.s_refCount++;
    }
    public int getReferenceCount()
    {
        return AchievementManager.s_refCount;
    }
    // ==============================
    // load/save methods
    // ==============================
    public void createNewGame(NSDictionary dictionary)
    {
        // A new game starts from empty achievement objects and freshly seeded tracking
        // dictionaries; the passed dictionary is not read.
        createAllDictionaries();
    }
    public void loadGame(NSDictionary dictionary)
    {
        // Releases the previous game's dictionaries before the fields are replaced with the loaded
        // ones.
        releaseAllDictionaries();

        // Rebuilds both achievement dictionaries from the saved progress floats and asks
        // GameCenter for the remote list.
        achievementsLoadedFromSaveGame(dictionary);

        // The tracking dictionaries are taken straight from the save by their meta save keys,
        // mirroring the keys saveGame writes them under.
        m_settlementsVisited = (NSMutableDictionary)dictionary.objectForKey(GlobalMembersMetaGameEnums.c_metaSaveKey[(int)eMetaSaveKey.eMetaSaveKeySettlementsVisited]);

        m_crittersKilled = (NSMutableDictionary)dictionary.objectForKey(GlobalMembersMetaGameEnums.c_metaSaveKey[(int)eMetaSaveKey.eMetaSaveKeyCrittersKilled]);
        m_greenskinsKilled = (NSMutableDictionary)dictionary.objectForKey(GlobalMembersMetaGameEnums.c_metaSaveKey[(int)eMetaSaveKey.eMetaSaveKeyGreenskinsKilled]);
        m_skavensKilled = (NSMutableDictionary)dictionary.objectForKey(GlobalMembersMetaGameEnums.c_metaSaveKey[(int)eMetaSaveKey.eMetaSaveKeySkavensKilled]);
        m_runesInscribed = (NSMutableDictionary)dictionary.objectForKey(GlobalMembersMetaGameEnums.c_metaSaveKey[(int)eMetaSaveKey.eMetaSaveKeyRunesInscribed]);

        // Saves with version 1 kept kill dictionaries keyed in a way that does not match the
        // current CSID keys, so they are rebuilt below.
        DictionaryValueItem versionItem = dictionary.objectForKey("version");

        int version = versionItem.intValue();

        // Only version 1 needs migration; any other version uses the loaded dictionaries as they
        // are.
        if (version == 1)
        {
            // Converts the kill dictionaries first, then recomputes the red-quest progress for the
            // first region and Reikland. updateAchievementProgress only raises values, so running
            // this on an up-to-date save changes nothing.
            convertKilledDictionariesToVersionTwo();

            checkForRegionRedQuestCompletion((int)WQMapRegion.eWQMapRegionFirst);
            checkForRegionRedQuestCompletion((int)WQMapRegion.eWQMapRegionReikland);
        }
    }
    public void saveGame(NSMutableDictionary dictionary)
    {
        // Only the progress floats are saved, never the GKAchievement objects;
        // achievementsLoadedFromSaveGame rebuilds the objects from these numbers.
        dictionary.setObjectforKey(m_achievementsProgressDictionary, GlobalMembersMetaGameEnums.c_metaSaveKey[(int)eMetaSaveKey.eMetaSaveKeyAchievements]);
        dictionary.setObjectforKey(m_settlementsVisited, GlobalMembersMetaGameEnums.c_metaSaveKey[(int)eMetaSaveKey.eMetaSaveKeySettlementsVisited]);
        dictionary.setObjectforKey(m_crittersKilled, GlobalMembersMetaGameEnums.c_metaSaveKey[(int)eMetaSaveKey.eMetaSaveKeyCrittersKilled]);
        dictionary.setObjectforKey(m_greenskinsKilled, GlobalMembersMetaGameEnums.c_metaSaveKey[(int)eMetaSaveKey.eMetaSaveKeyGreenskinsKilled]);
        dictionary.setObjectforKey(m_skavensKilled, GlobalMembersMetaGameEnums.c_metaSaveKey[(int)eMetaSaveKey.eMetaSaveKeySkavensKilled]);
        dictionary.setObjectforKey(m_runesInscribed, GlobalMembersMetaGameEnums.c_metaSaveKey[(int)eMetaSaveKey.eMetaSaveKeyRunesInscribed]);
    }
    public void closeGame()
    {
        // Returning to a clean state needs both steps: release the old game's dictionaries, then
        // seed fresh ones the way createNewGame does.
        releaseAllDictionaries();
        createAllDictionaries();
    }
    // ==============================
    // game event methods
    // ==============================
    public void achievementsLoadedFromGameCentre(NSArray achievements)
    {
        // First pass: push local progress that GameCenter has not seen. Any local achievement with
        // non-zero progress and no matching identifier in the remote list is reported.
        foreach (string key in m_achievementsDictionary.Keys)
        {
            GKAchievement gkachievement = (GKAchievement)m_achievementsDictionary.objectForKey(key).pointerValue();

            // Achievements never started locally are skipped, so the zero entries that
            // getAchievement creates are not uploaded.
            if (gkachievement.percentComplete == 0.0f) { continue; }

            bool found = false;

            // Linear scan by identifier; with n local and m remote achievements this pass costs n
            // times m comparisons.
            foreach (GKAchievement gkachievement2 in achievements)
            {
                if (gkachievement2.identifier.Equals(gkachievement.identifier))
                {
                    found = true;
                    break;
                }
            }

            // Reporting goes straight to GameCenter here, bypassing the private reportAchievement
            // wrapper.
            if (!found)
            {
                GameCenter.it().reportAchievement(gkachievement);
            }
        }

        // Second pass reconciles each remote achievement against the local copy, in whichever
        // direction is ahead.
        foreach (GKAchievement gkachievement in achievements)
        {
            string achievementID = gkachievement.identifier;
            GKAchievement gkachmine = (GKAchievement)m_achievementsDictionary.objectForKey(achievementID).pointerValue();
            // Local is ahead and the remote one is not yet complete, so the local value is
            // re-reported; for example, local 60 against remote 40 resends 60.
            if (gkachmine != null && gkachmine.percentComplete > gkachievement.percentComplete && gkachievement.percentComplete < 100.0f)
            {
                GameCenter.it().reportAchievement(gkachmine);
            }
            else if (gkachmine == null || gkachmine.percentComplete < gkachievement.percentComplete)
            {
                // Otherwise, when there is no local entry or the remote value is higher (say
                // remote 80 against local 50), the remote object replaces the local one; equal
                // values fall through both branches untouched.
                float progress = gkachmine == null ? (0.0f) : (gkachmine.percentComplete);

                // The adopted remote object gets the same completion banner setting that locally
                // created achievements have.
                gkachievement.showsCompletionBanner = true;

                // Storing under the identifier also puts a key in the progress dictionary, so the
                // id is included in the next save.
                m_achievementsDictionary.setObjectforKey(gkachievement, achievementID);
                m_achievementsProgressDictionary.setObjectforKey(progress, achievementID);
            }
        }
    }
    public void achievementsLoadedFromSaveGame(NSDictionary dictionary)
    {
        // The object dictionary starts empty and is filled only from ids found in the saved
        // progress dictionary.
        m_achievementsDictionary = new NSMutableDictionary();
        // The saved progress dictionary is taken as the live one, so later progress updates write
        // into the same object the save was loaded from.
        m_achievementsProgressDictionary = (NSMutableDictionary)dictionary.objectForKey(GlobalMembersMetaGameEnums.c_metaSaveKey[(int)eMetaSaveKey.eMetaSaveKeyAchievements]);

        foreach (string achievementID in m_achievementsProgressDictionary.Keys)
        {
            // Each saved id becomes a GKAchievement whose percentComplete is the saved float; a
            // saved 25 restores as 25 percent complete.
            GKAchievement achievement = new GKAchievement().initWithIdentifier(achievementID);
            achievement.showsCompletionBanner = true;
            achievement.percentComplete = m_achievementsProgressDictionary.objectForKey(achievementID).floatValue();

            m_achievementsDictionary.setObjectforKey(achievement, achievementID);

            // The object is released after being added to the dictionary, which then keeps its own
            // reference.
            achievement.release();
        }

        // The GameCenter request is made after the local state is rebuilt, so local progress
        // exists before any remote list is merged in.
        GameCenter.it().requestAchievements();
    }
    public void eventTriggered(eAchievementEvent eventVar, int eventData = 0)
    {
        // Events whose data is a plain int; eventData means a different thing for each event (item
        // id, count, quest id or region id).
        switch (eventVar)
        {
            case eAchievementEvent.eItemUsed:
            {
                // Only the repair hammer consumable counts; any other item id is ignored.
                if (eventData == (int)WQConsumableItem.eWQConsumableItemRepairHammer)
                {
                    completeAchievement(eAchievementIdentifiers.WQ_OLD_NELL);
                }
            }
            break;
            case eAchievementEvent.eJournalUnlock:
            {
                // Journal progress is recomputed from the database and Journal on every unlock
                // rather than counted incrementally.
                checkForJournalUnlockProgress();
            }
            break;
            case eAchievementEvent.eSpecialDeathBlowTalentUsed:
            {
                // eventData is the running number of special death blows, measured against a
                // target of 7.
                const int playerMaxAchievements = 7;

                // For example, eventData 3 gives 3/7 ≈ 0.4286, stored as about 42.86 percent; 7 or
                // more reaches 100 or beyond, and a lower count never lowers stored progress.
                float progress = eventData / (float)playerMaxAchievements;
                updateAchievementProgress(eAchievementIdentifiers.WQ_PERFORM_7_DEATHBLOWS, progress, eventData, playerMaxAchievements);
            }
            break;
            case eAchievementEvent.eSpecialKillInsteadOfHeal:
            {
                completeAchievement(eAchievementIdentifiers.WQ_KILL_INSTEAD_OF_HEAL);
            }
            break;
            case eAchievementEvent.eSpecialFriendlyKillByBerserk:
            {
                completeAchievement(eAchievementIdentifiers.WQ_KILL_FRIENDLY_WITH_BERSERK);
            }
            break;
            case eAchievementEvent.eSpecialSavedByRingOfJade:
            {
                completeAchievement(eAchievementIdentifiers.WQ_SAVED_BY_RING_OF_JADE);
            }
            break;
            // No achievement progress is recorded for rune inscription.
            case eAchievementEvent.eInscribeRune:
            {
            }
            break;
            case eAchievementEvent.eQuestStarted:
            {
                // Starting a quest clears the healing flag, and an eWarriorHealed event sets it;
                // completion checks it to award WQ_NO_HEALING.
                m_warriorHealedDuringQuest = false;
            }
            break;
            case eAchievementEvent.eQuestCompleted:
            {
                // Two lookups: the quest's map location id, then that location's row, which
                // supplies the region and the location type.
                string query = NSString.stringWithFormat("SELECT map_location_id FROM Quests WHERE id=%i", eventData);
                SQLResult locResult = new SQLResult(Database.it().queryDatabase(query));
                int mapLocationID = locResult.intForColumnIndex(0);

                query = NSString.stringWithFormat("SELECT * FROM MapLocation WHERE id=%i", mapLocationID);
                SQLResult mapResult = new SQLResult(Database.it().queryDatabase(query));

                // A quest with no matching map location ends handling early, so WQ_NO_HEALING and
                // the quest-specific checks are skipped too.
                if (mapResult.getRowCount() == 0)
                    return;

                int mapRegionID = mapResult.intForColumn(0, "map_region_id");
                int locType = mapResult.intForColumn(0, "Type");

                // Only quest-type locations count toward the region's red-quest total.
                if (locType == (int)WQMapLocationTypes.eWQLocationTypeQuest)
                {
                    checkForRegionRedQuestCompletion(mapRegionID);
                }

                // Awarded for any completed quest with a resolvable location during which no heal
                // was reported since the last eQuestStarted.
                if (!m_warriorHealedDuringQuest)
                {
                    completeAchievement(eAchievementIdentifiers.WQ_NO_HEALING);
                }

                // Quest-specific checks read values left on the blackboard by quest scripts; the
                // first quest needs exactly 3 correct answers.
                if (locType == (int)WQMapLocationTypes.eWQLocationTypeQuest && eventData == (int)WQQuest.eWQQuestFirstQ06)
                {
                    NSMutableDictionary questInformation = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_currentQuestInfo);
                    int correctAnswers = questInformation.objectForKey("correct_answers").intValue();

                    // Exactly 3 is required; any other count, including more than 3, does not
                    // award it.
                    if (correctAnswers == 3)
                    {
                        completeAchievement(eAchievementIdentifiers.WQ_ANSWER_ALL_CORRECT_STREITSSEN);
                    }
                }
                else if (locType == (int)WQMapLocationTypes.eWQLocationTypeQuest && eventData == (int)WQQuest.eWQQuestWarriorPriestQ07)
                {
                    // For the warrior priest quest, a q07 legacy-event value of 0 awards the
                    // necromancer achievement; any non-zero value does not.
                    NSMutableDictionary eventsAvailable = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_legacyEventsAvailable);
                    int recruitedNecro = eventsAvailable.objectForKey("q07").intValue();

                    if (recruitedNecro == 0)
                    {
                        completeAchievement(eAchievementIdentifiers.WQ_ADMIT_NECROMANCER_NOT_DEAD);
                    }
                }
            }
            break;
            case eAchievementEvent.eBlackQuestCompleted:
            {
                // Here eventData carries the map region id of the completed black quest.
                switch ((WQMapRegion)eventData)
                {
                    case WQMapRegion.eWQMapRegionFirst:
                    {
                        completeAchievement(eAchievementIdentifiers.WQ_COMPLETE_STIRLAND_BLACK_QUEST);
                    }
                    break;
                    case WQMapRegion.eWQMapRegionReikland:
                    {
                        completeAchievement(eAchievementIdentifiers.WQ_COMPLETE_REIKLAND_BLACK_QUEST);
                    }
                    break;
                    case WQMapRegion.eWQMapRegionAverland:
                    {
                        completeAchievement(eAchievementIdentifiers.WQ_COMPLETE_AVERLAND_BLACK_QUEST);
                    }
                    break;
                    case WQMapRegion.eWQMapRegionEntrance:
                    {
                        // Higher difficulties also award every lower tier: hardcore grants all
                        // three, adventurer grants two, and casual grants one. Any other
                        // difficulty grants none.
                        if (Adventure.it().getDifficulty() == eDifficulty.eDifficultyHardcore)
                        {
                            completeAchievement(eAchievementIdentifiers.WQ_COMPLETE_FINAL_BLACK_QUEST_HARDCORE);
                            completeAchievement(eAchievementIdentifiers.WQ_COMPLETE_FINAL_BLACK_QUEST_ADVENTURE);
                            completeAchievement(eAchievementIdentifiers.WQ_COMPLETE_FINAL_BLACK_QUEST_CASUAL);
                        }

                        else if (Adventure.it().getDifficulty() == eDifficulty.eDifficultyAdventurer)
                        {
                            completeAchievement(eAchievementIdentifiers.WQ_COMPLETE_FINAL_BLACK_QUEST_ADVENTURE);
                            completeAchievement(eAchievementIdentifiers.WQ_COMPLETE_FINAL_BLACK_QUEST_CASUAL);
                        }
                        else if (Adventure.it().getDifficulty() == eDifficulty.eDifficultyCasual)
                        {
                            completeAchievement(eAchievementIdentifiers.WQ_COMPLETE_FINAL_BLACK_QUEST_CASUAL);
                        }
                    }
                    break;
                    default:
                    break;
                }

                // Black quests also qualify for WQ_NO_HEALING under the same flag rule as ordinary
                // quests, even in regions that matched no case above.
                if (!m_warriorHealedDuringQuest)
                {
                    completeAchievement(eAchievementIdentifiers.WQ_NO_HEALING);
                }
            }
            break;
            default:
            {
            }
            break;
        }
    }
    /// <summary>
    /// Events about a specific unit; the unit's player type decides whether a kill counts as a
    /// monster kill or a warrior death.
    /// </summary>
    public void eventTriggered(eAchievementEvent eventVar, Unit unit)
    {
        // eWarriorHealed only sets the flag, and the award for it is decided later at quest
        // completion.
        switch (eventVar)
        {
            case eAchievementEvent.eWarriorHealed:
            {
                m_warriorHealedDuringQuest = true;
            }
            break;
            case eAchievementEvent.eWarriorLevelUp:
            {
                warriorLevelUp(unit);
            }
            break;
            case eAchievementEvent.eUnitKilled:
            {
                // AI-owned units are monsters, while local and remote players' units are warriors.
                switch (unit.getPlayerType())
                {
                    case ePlayerType.ePlayerAI:
                    {
                        monsterKilled(unit);
                    }
                    break;
                    case ePlayerType.ePlayerLocal:
                    case ePlayerType.ePlayerRemote:
                    {
                        warriorKilled(unit);
                    }
                    break;
                    // Neutral units and any other player type affect no achievement.
                    case ePlayerType.ePlayerNeutral:
                    default:
                    break;
                }
            }
            break;
            case eAchievementEvent.eUnitKnockedDown:
            {
                // Only the local player's knocked-down warriors are checked, unlike deaths, which
                // also include remote players.
                if (unit.getPlayerType() == ePlayerType.ePlayerLocal)
                {
                    warriorKnockedDown(unit);
                }
            }
            break;
            default:
            {
            }
            break;
        }
    }
    public void eventTriggered(eAchievementEvent eventVar, MapLocation location)
    {
        switch (eventVar)
        {
            case eAchievementEvent.eLocationVisited:
            {
                // Only settlements count; other location types leave everything unchanged.
                if (location.isSettlement())
                {
                    eAchievementIdentifiers achID = eAchievementIdentifiers.WQ_INVALID;

                    switch (location.getRegionID())
                    {
                        case WQMapRegion.eWQMapRegionFirst:
                        {
                            achID = eAchievementIdentifiers.WQ_VISIT_EVERY_STIRLAND_SETTLEMENT;
                        }
                        break;
                        case WQMapRegion.eWQMapRegionReikland:
                        {
                            achID = eAchievementIdentifiers.WQ_VISIT_EVERY_REIKLAND_SETTLEMENT;
                        }
                        break;
                        case WQMapRegion.eWQMapRegionAverland:
                        {
                            achID = eAchievementIdentifiers.WQ_VISIT_EVERY_AVERLAND_SETTLEMENT;
                        }
                        break;
                        default:
                        break;
                    }

                    // Settlements outside the three tracked regions are not marked as visited at
                    // all.
                    if (achID == eAchievementIdentifiers.WQ_INVALID)
                    {
                        return;
                    }

                    // Keys are location IDs in string form, the same form
                    // clearSettlementDictionary seeds them with.
                    string key = NSNumber.numberWithInt(location.getID()).ToString();
                    m_settlementsVisited.setObjectforKey(NSNumber.numberWithBool(true), key);

                    // Counts the region's village, town and city locations as the denominator,
                    // which is a narrower set than the isSettlement join used to seed the
                    // dictionary.
                    string query = NSString.stringWithFormat("SELECT ID FROM MapLocation WHERE map_region_id=%i AND (Type=%i OR Type=%i OR Type=%i)", location.getRegionID(), (int)WQMapLocationTypes.eWQLocationTypeVillage, (int)WQMapLocationTypes.eWQLocationTypeTown, (int)WQMapLocationTypes.eWQLocationTypeCity);
                    SQLResult result = new SQLResult(Database.it().queryDatabase(query));
                    int settlementsVisited = 0;

                    int rowCount = result.getRowCount();

                    // Each region settlement counts once if flagged true; revisiting a settlement
                    // sets the same key again and does not raise the count.
                    for (int i = 0; i < rowCount; i++)
                    {
                        int ID = result.intForColumnIndex(i);
                        key = NSNumber.numberWithInt(ID).ToString();
                        DictionaryValueItem valueItem = m_settlementsVisited.objectForKey(key);
                        if (valueItem.boolValue())
                        {
                            settlementsVisited++;
                        }
                    }

                    // For example, 4 visited of 10 settlements gives 0.4, stored as 40 percent.
                    float percentage = (float)settlementsVisited / (float)rowCount;
                    updateAchievementProgress(achID, percentage, settlementsVisited, rowCount);
                }
            }
            break;
            default:
            {
            }
            break;
        }
    }
    public void eventTriggered(eAchievementEvent eventVar, ItemInstance item)
    {
        switch (eventVar)
        {
            case eAchievementEvent.eItemSold:
            {
                // Each sale adds 1/200 of the achievement, so 200 sales fill it.
                const uint sellTreasureCurrMax = 200;
                const float sellTreasureMax = 1.0f;
                // 1/200 = 0.005, which incrementAchievement turns into 0.5 percentage points per
                // sale.
                const float sellTreasureInc = sellTreasureMax / sellTreasureCurrMax;
                incrementAchievement(eAchievementIdentifiers.WQ_SELL_TREASURE, sellTreasureInc, sellTreasureCurrMax);
            }
            break;
            default:
            {
            }
            break;
        }
    }

    /// <summary>
    /// Releases every dictionary field but does not null them; destroy clears the static reference
    /// after calling this.
    /// </summary>
    public virtual void Dispose()
    {
        m_achievementsDictionary.release();
        m_achievementsProgressDictionary.release();

        m_settlementsVisited.release();

        m_crittersKilled.release();
        m_greenskinsKilled.release();
        m_skavensKilled.release();

        m_runesInscribed.release();
    }

    /// <summary>
    /// Looks the achievement up by its identifier string and creates it on first use, so callers
    /// always work with a stored object. A new one starts at 0 percent and is registered in both
    /// dictionaries.
    /// </summary>
    private GKAchievement getAchievement(eAchievementIdentifiers identifier)
    {
        string achievementID = achievementIdentifierStringFromEnum(identifier);

        GKAchievement gkachievement = (GKAchievement)m_achievementsDictionary.objectForKey(achievementID).pointerValue();

        // A missing entry is created here rather than treated as an error, which is why event code
        // can update achievements that were never loaded.
        if (gkachievement == null)
        {
            gkachievement = new GKAchievement().initWithIdentifier(achievementID);
            gkachievement.showsCompletionBanner = true;

            m_achievementsDictionary.setObjectforKey(gkachievement, achievementID);
            // The zero entry makes the id part of the saved progress even before any progress is
            // made.
            m_achievementsProgressDictionary.setObjectforKey(0, achievementID); /* used for saving to metagame */
        }

        return gkachievement;
    }
    /// <summary>
    /// Turns an identifier enum into the string used as the dictionary key and as the GameCenter
    /// identifier.
    /// </summary>
    private static string achievementIdentifierStringFromEnum(eAchievementIdentifiers identifier)
    {
        switch (identifier)
        {
            case eAchievementIdentifiers.WQ_KILL_500_ORCS:
            return "WQ_KILL_500_ORCS";

            case eAchievementIdentifiers.WQ_KILL_500_SKAVEN:
            return "WQ_KILL_500_SKAVEN";

            case eAchievementIdentifiers.WQ_KILL_500_CRITTERS:
            return "WQ_KILL_500_CRITTERS";

            // The one entry whose string differs from its enum name; the enum value and this
            // string refer to the same achievement.
            case eAchievementIdentifiers.WQ_LOSE_LEVEL_MAX:
            return "WQ_LOSE_LEVEL_6";

            case eAchievementIdentifiers.WQ_ONE_HIT_WARRIOR_DEATH:
            return "WQ_ONE_HIT_WARRIOR_DEATH";

            case eAchievementIdentifiers.WQ_VISIT_EVERY_STIRLAND_SETTLEMENT:
            return "WQ_VISIT_EVERY_STIRLAND_SETTLEMENT";

            case eAchievementIdentifiers.WQ_VISIT_EVERY_REIKLAND_SETTLEMENT:
            return "WQ_VISIT_EVERY_REIKLAND_SETTLEMENT";

            case eAchievementIdentifiers.WQ_SELL_TREASURE:
            return "WQ_SELL_TREASURE";

            case eAchievementIdentifiers.WQ_COMPLETE_STIRLAND_RED_QUESTS:
            return "WQ_COMPLETE_STIRLAND_RED_QUESTS";

            case eAchievementIdentifiers.WQ_COMPLETE_REIKLAND_RED_QUESTS:
            return "WQ_COMPLETE_REIKLAND_RED_QUESTS";

            case eAchievementIdentifiers.WQ_ONE_HIT_BOSS_KILL:
            return "WQ_ONE_HIT_BOSS_KILL";

            case eAchievementIdentifiers.WQ_KILL_EVERY_BEAST:
            return "WQ_KILL_EVERY_BEAST";

            case eAchievementIdentifiers.WQ_KILL_EVERY_GREENSKIN:
            return "WQ_KILL_EVERY_GREENSKIN";

            case eAchievementIdentifiers.WQ_PERFORM_7_DEATHBLOWS:
            return "WQ_PERFORM_7_DEATHBLOWS";

            case eAchievementIdentifiers.WQ_KILL_INSTEAD_OF_HEAL:
            return "WQ_KILL_INSTEAD_OF_HEAL";

            case eAchievementIdentifiers.WQ_KILL_FRIENDLY_WITH_BERSERK:
            return "WQ_KILL_FRIENDLY_WITH_BERSERK";

            case eAchievementIdentifiers.WQ_NO_HEALING:
            return "WQ_NO_HEALING";

            case eAchievementIdentifiers.WQ_COMPLETE_STIRLAND_BLACK_QUEST:
            return "WQ_COMPLETE_STIRLAND_BLACK_QUEST";

            case eAchievementIdentifiers.WQ_COMPLETE_REIKLAND_BLACK_QUEST:
            return "WQ_COMPLETE_REIKLAND_BLACK_QUEST";

            case eAchievementIdentifiers.WQ_ARCHMAGE_LEVEL_6:
            return "WQ_ARCHMAGE_LEVEL_6";

            case eAchievementIdentifiers.WQ_GREY_WIZARD_LEVEL_6:
            return "WQ_GREY_WIZARD_LEVEL_6";

            case eAchievementIdentifiers.WQ_IRONBREAKER_LEVEL_6:
            return "WQ_IRONBREAKER_LEVEL_6";

            case eAchievementIdentifiers.WQ_MARAUDER_LEVEL_6:
            return "WQ_MARAUDER_LEVEL_6";

            case eAchievementIdentifiers.WQ_TROLLSLAYER_LEVEL_6:
            return "WQ_TROLLSLAYER_LEVEL_6";

            case eAchievementIdentifiers.WQ_WARRIOR_PRIEST_LEVEL_6:
            return "WQ_WARRIOR_PRIEST_LEVEL_6";

            case eAchievementIdentifiers.WQ_WAYWATCHER_LEVEL_6:
            return "WQ_WAYWATCHER_LEVEL_6";

            case eAchievementIdentifiers.WQ_KILL_EVERY_SKAVEN:
            return "WQ_KILL_EVERY_SKAVEN";

            case eAchievementIdentifiers.WQ_OLD_NELL:
            return "WQ_OLD_NELL";

            case eAchievementIdentifiers.WQ_JOURNAL_UNLOCK_CRITTER:
            return "WQ_JOURNAL_UNLOCK_CRITTER";

            case eAchievementIdentifiers.WQ_JOURNAL_UNLOCK_GREENSKIN:
            return "WQ_JOURNAL_UNLOCK_GREENSKIN";

            case eAchievementIdentifiers.WQ_JOURNAL_UNLOCK_SKAVEN:
            return "WQ_JOURNAL_UNLOCK_SKAVEN";

            case eAchievementIdentifiers.WQ_SAVED_BY_RING_OF_JADE:
            return "WQ_SAVED_BY_RING_OF_JADE";

            case eAchievementIdentifiers.WQ_SHADOW_WARRIOR_LEVEL_6:
            return "WQ_SHADOW_WARRIOR_LEVEL_6";

            case eAchievementIdentifiers.WQ_BRIGHT_WIZARD_LEVEL_6:
            return "WQ_BRIGHT_WIZARD_LEVEL_6";

            case eAchievementIdentifiers.WQ_ADMIT_NECROMANCER_NOT_DEAD:
            return "WQ_ADMIT_NECROMANCER_NOT_DEAD";

            case eAchievementIdentifiers.WQ_ANY_WARRIOR_LEVEL_7:
            return "WQ_ANY_WARRIOR_LEVEL_7";

            case eAchievementIdentifiers.WQ_ARCHMAGE_LEVEL_8:
            return "WQ_ARCHMAGE_LEVEL_8";

            case eAchievementIdentifiers.WQ_BRIGHT_WIZARD_LEVEL_8:
            return "WQ_BRIGHT_WIZARD_LEVEL_8";

            case eAchievementIdentifiers.WQ_COMPLETE_AVERLAND_BLACK_QUEST:
            return "WQ_COMPLETE_AVERLAND_BLACK_QUEST";

            case eAchievementIdentifiers.WQ_COMPLETE_AVERLAND_RED_QUESTS:
            return "WQ_COMPLETE_AVERLAND_RED_QUESTS";

            case eAchievementIdentifiers.WQ_GREY_WIZARD_LEVEL_8:
            return "WQ_GREY_WIZARD_LEVEL_8";

            case eAchievementIdentifiers.WQ_IRONBREAKER_LEVEL_8:
            return "WQ_IRONBREAKER_LEVEL_8";

            case eAchievementIdentifiers.WQ_IRONGUT_LEVEL_6:
            return "WQ_IRONGUT_LEVEL_6";

            case eAchievementIdentifiers.WQ_IRONGUT_LEVEL_8:
            return "WQ_IRONGUT_LEVEL_8";

            case eAchievementIdentifiers.WQ_MARAUDER_LEVEL_8:
            return "WQ_MARAUDER_LEVEL_8";

            case eAchievementIdentifiers.WQ_SHADOW_WARRIOR_LEVEL_8:
            return "WQ_SHADOW_WARRIOR_LEVEL_8";

            case eAchievementIdentifiers.WQ_TROLLSLAYER_LEVEL_8:
            return "WQ_TROLLSLAYER_LEVEL_8";

            case eAchievementIdentifiers.WQ_VISIT_EVERY_AVERLAND_SETTLEMENT:
            return "WQ_VISIT_EVERY_AVERLAND_SETTLEMENT";

            case eAchievementIdentifiers.WQ_WARRIOR_PRIEST_LEVEL_8:
            return "WQ_WARRIOR_PRIEST_LEVEL_8";

            case eAchievementIdentifiers.WQ_WAYWATCHER_LEVEL_8:
            return "WQ_WAYWATCHER_LEVEL_8";

            case eAchievementIdentifiers.WQ_ANSWER_ALL_CORRECT_STREITSSEN:
            return "WQ_ANSWER_ALL_CORRECT_STREITSSEN";

            case eAchievementIdentifiers.WQ_WITCH_HUNTER_LEVEL_6:
            return "WQ_WITCH_HUNTER_LEVEL_6";

            case eAchievementIdentifiers.WQ_WITCH_HUNTER_LEVEL_8:
            return "WQ_WITCH_HUNTER_LEVEL_8";

            case eAchievementIdentifiers.WQ_COMPLETE_FINAL_BLACK_QUEST_CASUAL:
            return "WQ_COMPLETE_FINAL_BLACK_QUEST_CASUAL";

            case eAchievementIdentifiers.WQ_COMPLETE_FINAL_BLACK_QUEST_ADVENTURE:
            return "WQ_COMPLETE_FINAL_BLACK_QUEST_ADVENTURE";

            case eAchievementIdentifiers.WQ_COMPLETE_FINAL_BLACK_QUEST_HARDCORE:
            return "WQ_COMPLETE_FINAL_BLACK_QUEST_HARDCORE";

            // WQ_INVALID and any unlisted value yield null, which getAchievement would then use as
            // a key.
            case eAchievementIdentifiers.WQ_INVALID:
            default:
            return null;
        }
    }

    /// <summary>
    /// Single-achievement reporting path used by every progress update; it forwards the object to
    /// GameCenter whatever its percentage.
    /// </summary>
    private void reportAchievement(GKAchievement achievement)
    {
        if (achievement.percentComplete >= 100.0f)
        {
            NSMutableDictionary dictionary = NSMutableDictionary.dictionaryWithObjectsAndKeys(achievement.identifier, "Achievement ID", null);
        }

        // Reports on every call, including partial progress, so GameCenter receives each
        // intermediate value.
        GameCenter.it().reportAchievement(achievement);
    }
    /// <summary>
    /// Batch variant of reportAchievement that hands the whole array to GameCenter in one call.
    /// </summary>
    private void reportAchievements(NSArray achievements)
    {
        foreach (GKAchievement achievement in achievements)
        {
            if (achievement.percentComplete >= 100.0f)
            {
                NSMutableDictionary dictionary = NSMutableDictionary.dictionaryWithObjectsAndKeys(achievement.identifier, "Achievement ID", null);
            }
        }

        GameCenter.it().reportAchievements(achievements);
    }

    /// <summary>
    /// Handles an AI unit's death: bumps the 500-kill counter for its race, marks its CSID in the
    /// unique-kill dictionary and refreshes the kill-every-type ratio, then checks for a one-hit
    /// named kill.
    /// </summary>
    private void monsterKilled(Unit unit)
    {
        // The race comes from the owner's CSID, and that same CSID is the unique-kill key.
        int unitCSID = unit.getOwner().getCSID();
        int race = GlobalMembersDungeonHelper.getUnitRace(unitCSID);

        switch ((WQRace)race)
        {
            case WQRace.eWQRaceCritter:
            {
                const uint critterKillMaxCounter = 500;
                const float critterKillMax = 1.0f;
                const float critterKillInc = critterKillMax / (float)critterKillMaxCounter;

                incrementAchievement(eAchievementIdentifiers.WQ_KILL_500_CRITTERS, critterKillInc, critterKillMaxCounter);

                // Each race follows the same steps: the counter increment comes first, then the
                // unique-kill update only when this CSID is not yet flagged.
                DictionaryValueItem valueItem = m_crittersKilled.objectForKey(NSNumber.numberWithInt(unitCSID));

                // An already-killed type skips the ratio refresh, because nothing can change.
                if (valueItem.boolValue() == false)
                {
                    string key = NSNumber.numberWithInt(unitCSID).ToString();
                    m_crittersKilled.setObjectforKey(NSNumber.numberWithBool(true), key);

                    // The denominator is the dictionary size, seeded with every critter CSID, plus
                    // any key added for a CSID that was not seeded.
                    float total = m_crittersKilled.Count;
                    int count = 0;

                    foreach (string key2 in m_crittersKilled.Keys)
                    {
                        if (m_crittersKilled.objectForKey(key2).boolValue())
                        {
                            count++;
                        }
                    }

                    // For example, 3 of 12 critter types killed gives 0.25, stored as 25 percent.
                    float percentage = count / total;

                    updateAchievementProgress(eAchievementIdentifiers.WQ_KILL_EVERY_BEAST, percentage, count, total);
                }
            }
            break;
            // Orcs and goblins share one counter and one unique-kill dictionary, both keyed under
            // the orc achievement.
            case WQRace.eWQRaceOrc:
            case WQRace.eWQRaceGoblin:
            {
                const uint greenskinKillMaxCounter = 500;
                const float greenskinKillMax = 1.0f;
                const float greenskinKillInc = greenskinKillMax / (float)greenskinKillMaxCounter;

                // 1/500 = 0.002 per kill, so each greenskin kill adds 0.2 percentage points.
                incrementAchievement(eAchievementIdentifiers.WQ_KILL_500_ORCS, greenskinKillInc, greenskinKillMaxCounter);

                DictionaryValueItem valueItem = m_greenskinsKilled.objectForKey(NSNumber.numberWithInt(unitCSID));

                if (valueItem.boolValue() == false)
                {
                    string key = NSNumber.numberWithInt(unitCSID).ToString();
                    m_greenskinsKilled.setObjectforKey(NSNumber.numberWithBool(true), key);

                    float total = m_greenskinsKilled.Count;
                    int count = 0;

                    foreach (string key2 in m_greenskinsKilled.Keys)
                    {
                        if (m_greenskinsKilled.objectForKey(key2).boolValue())
                        {
                            count++;
                        }
                    }

                    float percentage = count / total;

                    updateAchievementProgress(eAchievementIdentifiers.WQ_KILL_EVERY_GREENSKIN, percentage, count, total);
                }
            }
            break;
            case WQRace.eWQRaceSkaven:
            {
                const uint skavenKillMaxCounter = 500;
                const float skavenKillMax = 1.0f;
                const float skavenKillInc = skavenKillMax / (float)skavenKillMaxCounter;

                incrementAchievement(eAchievementIdentifiers.WQ_KILL_500_SKAVEN, skavenKillInc, skavenKillMaxCounter);

                DictionaryValueItem valueItem = m_skavensKilled.objectForKey(NSNumber.numberWithInt(unitCSID));

                if (valueItem.boolValue() == false)
                {
                    string key = NSNumber.numberWithInt(unitCSID).ToString();
                    m_skavensKilled.setObjectforKey(NSNumber.numberWithBool(true), key);

                    float total = m_skavensKilled.Count;
                    int count = 0;

                    foreach (string key2 in m_skavensKilled.Keys)
                    {
                        if (m_skavensKilled.objectForKey(key2).boolValue())
                        {
                            count++;
                        }
                    }

                    float percentage = count / total;

                    updateAchievementProgress(eAchievementIdentifiers.WQ_KILL_EVERY_SKAVEN, percentage, count, total);
                }
            }
            break;
            default:
            break;
        }

        // Applies to named NPCs of any race: if the last hit dealt at least the unit's full max
        // wounds, it was killed in one blow.
        if (unit.isNamedNPC() == true && unit.getProperty(eCharacterProperty.eMaxWounds) <= unit.getDamageFromLastHit())
        {
            completeAchievement(eAchievementIdentifiers.WQ_ONE_HIT_BOSS_KILL);
        }
    }
    /// <summary>
    /// A warrior of level 7 or higher dying on hardcore difficulty awards the level-loss
    /// achievement, whose identifier string is "WQ_LOSE_LEVEL_6".
    /// </summary>
    private void warriorKilled(Unit unit)
    {
        if (unit.getLevel() >= 7 && Adventure.it().getDifficulty() == eDifficulty.eDifficultyHardcore)
        {
            completeAchievement(eAchievementIdentifiers.WQ_LOSE_LEVEL_MAX);
        }
    }
    /// <summary>
    /// Runs when the local player's warrior is knocked down; if the last hit alone dealt at least
    /// its max wounds, the one-hit-death achievement is awarded.
    /// </summary>
    private void warriorKnockedDown(Unit unit)
    {
        if (unit.getProperty(eCharacterProperty.eMaxWounds) <= unit.getDamageFromLastHit())
        {
            completeAchievement(eAchievementIdentifiers.WQ_ONE_HIT_WARRIOR_DEATH);
        }
    }
    /// <summary>
    /// Updates the warrior type's two level achievements from the level reached, with targets of 5
    /// and 7.
    /// </summary>
    private void warriorLevelUp(Unit unit)
    {
        eAchievementIdentifiers achID = eAchievementIdentifiers.WQ_INVALID;

        int level = unit.getLevel();

        // Reaching level 6 awards WQ_ANY_WARRIOR_LEVEL_7 for any warrior type.
        if (level == 6)
        {
            completeAchievement(eAchievementIdentifiers.WQ_ANY_WARRIOR_LEVEL_7);
        }

        // Iteration 0 picks the type's _LEVEL_6 achievement and iteration 1 its _LEVEL_8
        // achievement; warrior types not listed leave achID invalid for both.
        for (int i = 0; i < 2; i++)
        {
            switch (unit.getWarriorTypeID())
            {
                case WQWarriorType.eWQWarriorFirst:
                {
                    achID = ((i == 0) ? (eAchievementIdentifiers.WQ_MARAUDER_LEVEL_6) : (eAchievementIdentifiers.WQ_MARAUDER_LEVEL_8));
                }
                break;
                case WQWarriorType.eWQWarriorElfWaywatcher:
                {
                    achID = ((i == 0) ? (eAchievementIdentifiers.WQ_WAYWATCHER_LEVEL_6) : (eAchievementIdentifiers.WQ_WAYWATCHER_LEVEL_8));
                }
                break;
                case WQWarriorType.eWQWarriorDwarfIronbreaker:
                {
                    achID = ((i == 0) ? (eAchievementIdentifiers.WQ_IRONBREAKER_LEVEL_6) : (eAchievementIdentifiers.WQ_IRONBREAKER_LEVEL_8));
                }
                break;
                case WQWarriorType.eWQWarriorGreyWizard:
                {
                    achID = ((i == 0) ? (eAchievementIdentifiers.WQ_GREY_WIZARD_LEVEL_6) : (eAchievementIdentifiers.WQ_GREY_WIZARD_LEVEL_8));
                }
                break;
                case WQWarriorType.eWQWarriorDwarfTrollslayer:
                {
                    achID = ((i == 0) ? (eAchievementIdentifiers.WQ_TROLLSLAYER_LEVEL_6) : (eAchievementIdentifiers.WQ_TROLLSLAYER_LEVEL_8));
                }
                break;
                case WQWarriorType.eWQWarriorWarriorPriest:
                {
                    achID = ((i == 0) ? (eAchievementIdentifiers.WQ_WARRIOR_PRIEST_LEVEL_6) : (eAchievementIdentifiers.WQ_WARRIOR_PRIEST_LEVEL_8));
                }
                break;
                case WQWarriorType.eWQWarriorArchMage:
                {
                    achID = ((i == 0) ? (eAchievementIdentifiers.WQ_ARCHMAGE_LEVEL_6) : (eAchievementIdentifiers.WQ_ARCHMAGE_LEVEL_8));
                } 
                break;
                case WQWarriorType.eWQWarriorBrightWizard:
                {
                    achID = ((i == 0) ? (eAchievementIdentifiers.WQ_BRIGHT_WIZARD_LEVEL_6) : (eAchievementIdentifiers.WQ_BRIGHT_WIZARD_LEVEL_8));
                }
                break;
                case WQWarriorType.eWQWarriorShadowWarrior:
                {
                    achID = ((i == 0) ? (eAchievementIdentifiers.WQ_SHADOW_WARRIOR_LEVEL_6) : (eAchievementIdentifiers.WQ_SHADOW_WARRIOR_LEVEL_8));
                }
                break;
                case WQWarriorType.eWQWarriorOgreIrongut:
                {
                    achID = ((i == 0) ? (eAchievementIdentifiers.WQ_IRONGUT_LEVEL_6) : (eAchievementIdentifiers.WQ_IRONGUT_LEVEL_8));
                }
                break;
                case WQWarriorType.eWQWarriorWitchHunter:
                {
                    achID = ((i == 0) ? (eAchievementIdentifiers.WQ_WITCH_HUNTER_LEVEL_6) : (eAchievementIdentifiers.WQ_WITCH_HUNTER_LEVEL_8));
                }
                break;
                default:
                {
                }
                break;
            }

            // Only known warrior types reach the progress update.
            if (achID != eAchievementIdentifiers.WQ_INVALID)
            {
                // Level 5 gives 5/5 = 100 percent on the first achievement and 5/7 ≈ 71.4 percent
                // on the second; level 7 fills the second.
                float total = ((i == 0) ? (5.0f) : (7.0f));
                float percentage = level / total;
                updateAchievementProgress(achID, percentage, level, total);
            }
        }
    }
    /// <summary>
    /// Builds empty achievement dictionaries and reseeds the tracking dictionaries from the
    /// database; used by createNewGame and closeGame.
    /// </summary>
    private void createAllDictionaries()
    {
        m_achievementsDictionary = new NSMutableDictionary();
        m_achievementsProgressDictionary = new NSMutableDictionary();

        clearSettlementDictionary();
        clearKilledDictionaries();
        clearInscribedRunesDictionary();
    }
    /// <summary>
    /// Each field is released and then nulled; the dictionaries must already exist, so this runs
    /// only after a create or a load.
    /// </summary>
    private void releaseAllDictionaries()
    {
        m_achievementsDictionary.release();
        m_achievementsDictionary = null;

        m_achievementsProgressDictionary.release();
        m_achievementsProgressDictionary = null;

        m_settlementsVisited.release();
        m_settlementsVisited = null;

        m_crittersKilled.release();
        m_crittersKilled = null;

        m_greenskinsKilled.release();
        m_greenskinsKilled = null;

        m_skavensKilled.release();
        m_skavensKilled = null;

        m_runesInscribed.release();
        m_runesInscribed = null;
    }
    /// <summary>
    /// Seeds one false flag per settlement location from the database, so later visits flip
    /// existing keys rather than adding new ones.
    /// </summary>
    private void clearSettlementDictionary()
    {
        m_settlementsVisited = new NSMutableDictionary();

        // Settlement status comes from the location type's isSettlement column here, while visit
        // progress counts the village, town and city types.
        SQLResult result = new SQLResult(Database.it().queryDatabase("SELECT MapLocation.ID FROM MapLocation JOIN MapLocationTypes WHERE MapLocation.Type=MapLocationTypes.ID AND MapLocationTypes.isSettlement=1"));
        int rowCount = result.getRowCount();

        for (int i = 0; i < rowCount; i++)
        {
            int ID = result.intForColumnIndex(i);

            string key = NSNumber.numberWithInt(ID).ToString();

            // Values are stored as false rather than left absent, so a lookup of any seeded
            // settlement returns an explicit flag.
            m_settlementsVisited.setObjectforKey(NSNumber.numberWithBool(false), key);
        }
    }
    /// <summary>
    /// Creates the three kill dictionaries and fills them with one false entry per unique enemy
    /// CSID, sorted by race.
    /// </summary>
    private void clearKilledDictionaries()
    {
        m_crittersKilled = new NSMutableDictionary();
        m_greenskinsKilled = new NSMutableDictionary();
        m_skavensKilled = new NSMutableDictionary();

        // Column 0 holds the CSID and column 1 the race id, read below by index.
        string query = NSString.stringWithFormat("SELECT CSID,race_id FROM UniqueEnemyTypesAchievement");

        SQLResult result = new SQLResult(Database.it().queryDatabase(query));
        int rowCount = result.getRowCount();

        for (int i = 0; i < rowCount; i++)
        {
            int CSID = result.intForColumnIndex(i);
            // Races outside the three groups are left out of every dictionary, so kills of them
            // only count toward nothing here.
            WQRace race = (WQRace)result.intForColumnIndex(i, 1);

            switch (race)
            {
                case WQRace.eWQRaceCritter:
                {
                    m_crittersKilled.setObjectforKey(false, CSID.ToString());
                }
                break;
                // Orcs and goblins both go into the greenskin dictionary, matching how
                // monsterKilled groups them.
                case WQRace.eWQRaceOrc:
                case WQRace.eWQRaceGoblin:
                {
                    m_greenskinsKilled.setObjectforKey(false, CSID.ToString());
                }
                break;
                case WQRace.eWQRaceSkaven:
                {
                    m_skavensKilled.setObjectforKey(false, CSID.ToString());
                }
                break;
                default:
                break;
            }
        }
    }
    /// <summary>
    /// Seeds a false flag for each rune talent, whether passive or active, keyed by talent ID
    /// string.
    /// </summary>
    private void clearInscribedRunesDictionary()
    {
        m_runesInscribed = new NSMutableDictionary();

        // Both rune talent categories are included, so the dictionary covers passive and active
        // runes together.
        string query = NSString.stringWithFormat("SELECT ID FROM Talents WHERE talent_category_id=%i OR talent_category_id=%i", (int)WQTalentCategory.eWQTalentCategoryRunePassive, (int)WQTalentCategory.eWQTalentCategoryRuneActive);

        SQLResult result = new SQLResult(Database.it().queryDatabase(query));
        int rowCount = result.getRowCount();

        for (int i = 0; i < rowCount; i++)
        {
            int ID = result.intForColumnIndex(i);

            string key = NSNumber.numberWithInt(ID).ToString();

            m_runesInscribed.setObjectforKey(NSNumber.numberWithBool(false), key);
        }
    }

    /// <summary>
    /// Adds a fixed fraction to an unfinished achievement. The increment is a 0 to 1 fraction
    /// converted to percentage points, and progressTotal is not used in the arithmetic.
    /// </summary>
    private void incrementAchievement(eAchievementIdentifiers achievementID, float increment, uint progressTotal)
    {
        GKAchievement achievement = getAchievement(achievementID);

        // Finished achievements are left alone, so extra events after 100 percent report nothing.
        if (achievement.percentComplete < 100.0f)
        {
            float oldPercentComplete = achievement.percentComplete;
            // For example, an increment of 0.002 adds 0.2 points, so 500 calls move the value from
            // 0 to about 100.
            achievement.percentComplete += (increment * 100.0f);
            m_achievementsProgressDictionary.setObjectforKey(achievement.percentComplete, achievement.identifier);
            reportAchievement(achievement);
        }
    }
    /// <summary>
    /// Jumps an achievement straight to 100 percent and reports it once; repeated triggers are
    /// ignored by the guard.
    /// </summary>
    private void completeAchievement(eAchievementIdentifiers achievementID)
    {
        GKAchievement achievement = getAchievement(achievementID);

        // Keeps completion idempotent, which matters because events such as WQ_NO_HEALING fire on
        // every qualifying quest.
        if (achievement.percentComplete < 100.0f)
        {
            achievement.percentComplete = 100.0f;
            m_achievementsProgressDictionary.setObjectforKey(achievement.percentComplete, achievement.identifier);
            reportAchievement(achievement);
        }
    }
    /// <summary>
    /// Sets progress to a 0 to 1 fraction converted to percent, but only when that is higher than
    /// the stored value; the gained and total arguments do not enter the calculation.
    /// </summary>
    private void updateAchievementProgress(eAchievementIdentifiers achievementID, float unitProgress, float progressGained, float progressTotal)
    {
        // For example, 0.4 becomes 40 percent.
        float percent = unitProgress * 100.0f;

        GKAchievement achievement = getAchievement(achievementID);

        float oldPercent = achievement.percentComplete;

        // Progress never goes backwards: a lower recomputed ratio is ignored, and a NaN from a 0/0
        // ratio upstream fails this comparison, so nothing changes.
        if (achievement.percentComplete < percent)
        {
            achievement.percentComplete = percent;
            m_achievementsProgressDictionary.setObjectforKey(achievement.percentComplete, achievement.identifier);
            reportAchievement(achievement);
        }
    }
    /// <summary>
    /// Recomputes a region's red-quest completion ratio from the quest helper and raises the
    /// achievement to it.
    /// </summary>
    private void checkForRegionRedQuestCompletion(int regionID)
    {
        GKAchievement achievement = null;
        eAchievementIdentifiers achID = eAchievementIdentifiers.WQ_INVALID;

        switch ((WQMapRegion)regionID)
        {
            case WQMapRegion.eWQMapRegionFirst:
            {
                achID = eAchievementIdentifiers.WQ_COMPLETE_STIRLAND_RED_QUESTS;
            }
            break;
            case WQMapRegion.eWQMapRegionReikland:
            {
                achID = eAchievementIdentifiers.WQ_COMPLETE_REIKLAND_RED_QUESTS;
            }
            break;
            case WQMapRegion.eWQMapRegionAverland:
            {
                achID = eAchievementIdentifiers.WQ_COMPLETE_AVERLAND_RED_QUESTS;
            }
            break;
            // Regions without a red-quest achievement return here without touching any dictionary.
            default:
            {
                return;
            }
        }

        // This also creates the achievement at 0 percent if it did not exist yet.
        achievement = getAchievement(achID);

        if (achievement != null)
        {
            // For example, 6 of 8 red quests done gives 0.75, stored as 75 percent.
            int questsDone = GlobalMembersQuestHelper.getCompleteQuestsForRegion((WQMapRegion)regionID);
            int questsTotal = GlobalMembersQuestHelper.getRedQuestCountForRegion((WQMapRegion)regionID);

            // Both counts are converted to float before dividing, so the ratio is fractional
            // rather than an integer quotient.
            float percentage = (float)questsDone / (float)questsTotal;

            updateAchievementProgress(achID, percentage, questsDone, questsTotal);
        }
    }
    /// <summary>
    /// Walks the main journal folder's pages, maps each page title to a denizen group, and sets
    /// that group's journal achievement from Journal's unlock progress.
    /// </summary>
    private void checkForJournalUnlockProgress()
    {
        // Only direct children of the main journal folder are examined.
        string query = NSString.stringWithFormat("SELECT * FROM JournalContents WHERE parent_id=%i", (int)ASSETID.FOLDER_3_JOURNAL_MAIN);
        SQLResult result = new SQLResult(Database.it().queryDatabase(query));
        int rowCount = result.getRowCount();

        for (int i = 0; i < rowCount; i++)
        {
            string page_title = result.stringForColumn(i, "display_name");

            // Single quotes in the page title are doubled before the title is placed inside the
            // SQL string literal.
            query = NSString.stringWithFormat("SELECT id FROM Denizen WHERE display_name='%'", (page_title == null ? null : page_title.Replace("'", "''")));
            SQLResult result2 = new SQLResult(Database.it().queryDatabase(query));
            // The first column of the first row is taken as the denizen id, which decides the
            // achievement below.
            int denizenType = result2.intForColumnIndex(0);

            eAchievementIdentifiers achID = eAchievementIdentifiers.WQ_INVALID;

            switch ((WQDenizen)denizenType)
            {
                case WQDenizen.eWQDenizenFirst:
                {
                    achID = eAchievementIdentifiers.WQ_JOURNAL_UNLOCK_CRITTER;
                }
                break;
                case WQDenizen.eWQDenizenOrcsGoblins:
                {
                    achID = eAchievementIdentifiers.WQ_JOURNAL_UNLOCK_GREENSKIN;
                }
                break;
                case WQDenizen.eWQDenizenSkaven:
                {
                    achID = eAchievementIdentifiers.WQ_JOURNAL_UNLOCK_SKAVEN;
                }
                break;
                default:
                break;
            }

            // Pages for denizen groups without a journal achievement are skipped.
            if (achID == eAchievementIdentifiers.WQ_INVALID)
            {
                continue;
            }

            // The page's own ID, read from the outer query, is what Journal uses to report how
            // much of that page is unlocked.
            int journalID = result.intForColumn(i, "iD");
            float progress = Journal.it().getUnitProgressForJournalContentID(journalID);

            // The Journal value is treated as a 0 to 1 fraction and converted to percent by
            // updateAchievementProgress.
            updateAchievementProgress(achID, progress, 0.0f, 0.0f);
        }
    }

    //
    // stuff that was needed for a mistake that was made for version 1 not storing denizen CSIDs correctly
    //

    private void convertKilledDictionariesToVersionTwo()
    {
        // Builds fresh kill dictionaries keyed exactly by the current table's CSIDs and copies
        // each flag over from the loaded dictionaries by the same key.
        NSMutableDictionary crittersKilled = new NSMutableDictionary();
        NSMutableDictionary greenskinsKilled = new NSMutableDictionary();
        NSMutableDictionary skavensKilled = new NSMutableDictionary();

        string query = NSString.stringWithFormat("SELECT CSID,race_id FROM UniqueEnemyTypesAchievement");

        SQLResult result = new SQLResult(Database.it().queryDatabase(query));
        int rowCount = result.getRowCount();
        // Each entry's killed value is looked up from the matching loaded dictionary inside the
        // loop below.
        bool killed = false;

        for (int i = 0; i < rowCount; i++)
        {
            int CSID = result.intForColumnIndex(i);
            WQRace race = (WQRace)result.intForColumnIndex(i, 1);

            switch (race)
            {
                case WQRace.eWQRaceCritter:
                {
                    // The flag is read from the loaded dictionary under the CSID string, and its
                    // boolean value is carried into the new one.
                    killed = m_crittersKilled.objectForKey(CSID.ToString()).boolValue();
                    crittersKilled.setObjectforKey(killed, CSID.ToString());
                }
                break;
                case WQRace.eWQRaceOrc:
                case WQRace.eWQRaceGoblin:
                {
                    killed = m_greenskinsKilled.objectForKey(CSID.ToString()).boolValue();
                    greenskinsKilled.setObjectforKey(killed, CSID.ToString());
                }
                break;
                case WQRace.eWQRaceSkaven:
                {
                    killed = m_skavensKilled.objectForKey(CSID.ToString()).boolValue();
                    skavensKilled.setObjectforKey(killed, CSID.ToString());
                }
                break;
                default:
                break;
            }
        }

        // Swapping in the rebuilt dictionaries drops any loaded key that is not a CSID in the
        // table, so the kill ratios count only current enemy types.
        m_crittersKilled = crittersKilled;
        m_greenskinsKilled = greenskinsKilled;
        m_skavensKilled = skavensKilled;
    }
}
