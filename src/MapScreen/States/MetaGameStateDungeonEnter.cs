/*
 * Builds a dungeon and switches to the dungeon view. onPush puts party_select above this state.
 * update clears the dungeon-transition blackboard folder, builds the dungeon dictionary once and
 * pops itself. onPop starts a multiplayer match if one applies, sends analytics, and swaps the
 * game view to DungeonController with the dictionary as its option. The dictionary holds the party
 * units, the layout generated for the current location and a states list containing one intro
 * state.
 */
using System;
using System.Collections.Generic;
using ELROREL;
using ExtensionMethods;
using Parse;

public class MetaGameStateDungeonEnter : IMetaGameState
{
    /// <summary>
    /// Null until the first update builds it; onPop and Dispose both use it.
    /// </summary>
    private NSMutableDictionary m_dungeonDictionary;
    public MetaGameStateDungeonEnter(NSMutableDictionary dict)
    {
        m_dungeonDictionary = null;
    }

    static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(getNameStatic(), create);
    public static IMetaGameState create(NSMutableDictionary dict)
    {
        return new MetaGameStateDungeonEnter(dict);
    }
    public static string getNameStatic()
    {
        return "dungeon_enter";
    }
    public override string getNameIMetaGameState()
    {
        return getNameStatic();
    }

    public override bool respondsToIMetaGameState(string typeName)
    {
        if (typeName.Equals(getNameStatic()))
        {
            return true;
        }
        return base.respondsToIMetaGameState(typeName);
    }
    public override void Dispose()
    {
        m_dungeonDictionary.release();

        base.Dispose();
    }
    public override void onPush()
    {
        base.onPush();

        // Push party select first. If arrived to location, the party select will modify the active party appropriately.
        IMetaGameState enterPartySelection = MetaGameStateFactory.it().createObject("party_select");
        MapScreen.it().pushState(enterPartySelection);
    }

    public override void update(float timeStep)
    {
        base.update(timeStep);

        // Cleanup the blackboard
        GlobalMembersBlackboard.clearBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder);

        // The null check keeps the dictionary from being rebuilt if update runs more than once.
        if (m_dungeonDictionary == null)
        {
            if (GameCenter.it().isMultiplayer())
            {
                createMultiplayerDungeon();
            }
            else
            {
                createSinglePlayerDungeon();
            }
        }

        // onPop hands m_dungeonDictionary to the match and the view swap, so the pop must follow
        // the build above.
        MapScreen.it().popState(this);
    }
    
    public override void onPop()
    {
        base.onPop();

        if (GameCenter.it().isMultiplayer())
        {
            GameCenter.it().startMatch(m_dungeonDictionary);
        }

        // Analytics: report the warriors in the party and the quest being started
        try
        {
            NSDictionary layout = (NSMutableDictionary)m_dungeonDictionary["layout"];
            Dictionary<string, string> questParams = new Dictionary<string, string>();
            questParams.Add("questID", (string)layout["quest_id"]);

            NSMutableArray<int> dungeonParty = Adventure.it().getParty().getDungeonPartyArray();
            foreach (int warriorID in dungeonParty)
            {
                // Non-positive IDs in the dungeon party array produce no warrior event.
                if (warriorID <= 0)
                {
                    continue;
                }

                // The name comes from the WQWarriorType enum, except that ID 1 is always reported
                // under a fixed name.
                string warriorName = ((WQWarriorType)warriorID).ToString();
                if (warriorID == 1)
                {
                    warriorName = "eWQWarriorNorseMarauder";
                }

                Dictionary<string, string> warriorParams = new Dictionary<string, string>();
                warriorParams.Add("warriorID", warriorName);
                ParseAnalytics.TrackEventAsync("PlayedWithWarrior", warriorParams);
            }

            if (layout.ContainsKey("event_intro"))
            {
                NSArray introEvents = (NSArray)layout["event_intro"];
                // When several intro events have force_title, each overwrites questTitle, so the
                // last one wins.
                foreach (NSDictionary introEvent in introEvents)
                {
                    if (introEvent.ContainsKey("force_title"))
                    {
                        questParams["questTitle"] = (string)introEvent["force_title"];
                    }
                }
            }

            ParseAnalytics.TrackEventAsync("QuestStarted", questParams);
        }
        catch
        {
        }

        GameViewOptions options = GameViewOptions.optionsWithName("DungeonController");
        // The dungeon dictionary travels to DungeonController through objectVar, and the swap is
        // requested with a delay of 0.
        options.objectVar = m_dungeonDictionary;

        GameViewInit init = new GameViewInit("DungeonController", "StandardLoadingController", options);
        GameControl.it().swapGameView(init, 0f);
    }

    private void createSinglePlayerDungeon()
    {
        Party party = Adventure.it().getParty();
        // Same construction as createMultiplayerDungeon except for two things: party units are
        // local players here rather than remote, and the choreographer is single-player rather
        // than master.
        NSMutableArray party_array = GlobalMembersDungeonHelper.createPartyUnitArray(party, ePlayerType.ePlayerLocal);

        m_dungeonDictionary = GlobalMembersDungeonHelper.createDungeonDictionary(party_array, eChoreographerType.eChoreographerSinglePlayer);
        NSMutableDictionary layoutDict = createDungeonLayout();
        m_dungeonDictionary.setObjectforKey(layoutDict, "layout");

        NSMutableArray states = new NSMutableArray();

        NSMutableDictionary introState = new NSMutableDictionary();
        introState.setObjectforKey(DungeonStateIntro.getNameStatic(), "type");
        // event_intro is copied into the intro state only when the layout provides it; otherwise
        // the intro state carries just its type.
        NSArray introArray = (NSArray)layoutDict.objectForKey("event_intro");
        if (introArray != null)
        {
            introState.setObjectforKey(introArray, "event_intro");
        }

        states.addObject(introState);
        m_dungeonDictionary.setObjectforKey(states, "states");
    }
    private void createMultiplayerDungeon()
    {
        Party party = Adventure.it().getParty();
        NSMutableArray party_array = GlobalMembersDungeonHelper.createPartyUnitArray(party, ePlayerType.ePlayerRemote);

        m_dungeonDictionary = GlobalMembersDungeonHelper.createDungeonDictionary(party_array, eChoreographerType.eChoreographerMaster);
        NSMutableDictionary layoutDict = createDungeonLayout();
        m_dungeonDictionary.setObjectforKey(layoutDict, "layout");

        NSMutableArray states = new NSMutableArray();
       
        NSMutableDictionary introState = new NSMutableDictionary();
        introState.setObjectforKey(DungeonStateIntro.getNameStatic(), "type");
        NSArray introArray = (NSArray)layoutDict.objectForKey("event_intro");
        if (introArray != null)
        {
            introState.setObjectforKey(introArray, "event_intro");
        }

        states.addObject(introState);
        m_dungeonDictionary.setObjectforKey(states, "states");
    }

    private NSMutableArray getBlueprintArray(NSMutableDictionary layoutDict)
    {
        Dice dice = new Dice();
        // The 64-bit file time is cut down to an int by the cast, giving a time-dependent seed for
        // the room deck.
        dice.setSeed((int)DateTime.Now.ToFileTime());
        NSMutableArray roomDeck = GlobalMembersDungeonHelper.generateRoomDeck(dice, layoutDict);
        return roomDeck;
    }

    private NSMutableDictionary createDungeonLayout()
    {
        DungeonCreator dungeon = new DungeonCreator();
        // The layout is built for the current location ID at the moment update runs.
        NSMutableDictionary layoutDict = dungeon.createDungeonForLocation(Adventure.it().getMapStatus().getCurrentLocationID());
        return layoutDict;
    }
}
