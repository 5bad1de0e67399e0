/*
 * Dungeon state that, when pushed, either fires a queued random event or rolls for one, and then
 * takes itself off the state stack. It reads and writes three entries in the dungeon blackboard
 * folder: an inhibit counter, a stored next event id and a threat level. The threat level caps how
 * many attack events can stack up, with the cap set by difficulty. The rest of the class hands its
 * name and factory to the registrar and reports that name.
 */
using UnityEngine;

public class DungeonStateRandomEvent : DungeonStateWithTargetRoom
{
    public DungeonStateRandomEvent(NSMutableDictionary dict) : base(dict)
    {
    }

    /// <summary>
    /// Built when the class is initialised; it passes the state's name and the create factory to
    /// DungeonStateRegistrar.
    /// </summary>
    private static DungeonStateRegistrar s_registrar = new DungeonStateRegistrar(DungeonStateRandomEvent.getNameStatic(), create, null, null);
    public static new DungeonState create(NSMutableDictionary dict)
    {
        return new DungeonStateRandomEvent(dict);
    }
    
    public static new string getNameStatic()
    {
        return "randomevent";
    }
    public override string getNameDungeonState()
    {
        return getNameStatic();
    }
    public override bool respondsToDungeonState(string typeName)
    {
        if (typeName.Equals(getNameStatic()))
        {
            return true;
        }
        
        return base.dungeonStateRespondsToDungeonState(typeName);
    }
    
    public override void Dispose()
    {
        // inherited Dispose
        base.Dispose();
    }
    public override void onPush()
    {
        base.onPush();
        
        NSMutableDictionary dungeonFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);
        
        DictionaryValueItem inhibitRandomEvents = dungeonFolder.objectForKey("inhibit_random_dungeon_events");
        
        UnitGroup pug = Dungeon.it().getPlayerUnitGroup();
        // The state leaves at once if the inhibit value is positive, if there is no player unit
        // group, or if that group is defeated.
        if ((inhibitRandomEvents.intValue() > 0) || (pug == null) || pug.isDefeated())
        {
            Dungeon.it().popState();
            return;
        }
        
        int threatLevel = 0;
        // A missing threat level counts as 0.
        DictionaryValueItem threatLevelObject = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder).objectForKey("current_threat_level");
        if (threatLevelObject != (DictionaryValueItem)null)
        {
            threatLevel = threatLevelObject.intValue();
        }
        
        // Fetch next event id
        DictionaryValueItem nextRandomEventIdValue = dungeonFolder.objectForKey("next_random_event_id");
        // A stored event id takes priority over the random roll. It is removed after use, so the
        // next push rolls again.
        if (nextRandomEventIdValue != (DictionaryValueItem)null)
        {
            NSMutableDictionary nextEvent = EventManager.it().getEventDictionary(nextRandomEventIdValue.intValue());
            
            EventManager.it().requestEventChain(nextEvent);
            // remove from blackboard and pop this state.
            dungeonFolder.removeObjectForKey("next_random_event_id");
            Dungeon.it().popState();
        }
        else
        {
            // Choose an event
            int[] probabilityVal = new int[2];
            
            probabilityVal[0] = 35;
            probabilityVal[1] = 65;
            
            // Weighted pick between two weights, 35 and 65, out of 100; attack is true for any
            // result except index 0.
            bool attack = !(GlobalMembersMathsFunctions.GetRandomValueWeighted(probabilityVal, 2, 100) == 0);
            
            // Being in combat forces the attack branch, whatever the roll gave.
            if (CombatManager.it().getInCombat())
            {
                attack = true;
            }
            
            if (attack)
            {
                // Cap per difficulty index: 0 allows up to threat 1, 1 up to 2, and 2 up to 4. For
                // example, at index 1 a threat of 2 pops with no event, while a threat of 1 is
                // raised to 2 and event 21 is requested.
                int[] minThreatLevel = new int[]{ 1, 2, 4 };
                if (threatLevel >= minThreatLevel[(int)Adventure.it().getDifficulty()])
                {
                    Dungeon.it().popState();
                    return;
                }
                
                threatLevel++;
                GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder).setObjectforKey((NSObject) threatLevel, "current_threat_level");
                
                NSMutableDictionary eventDict = EventManager.it().getEventDictionary(21);
                // Event 21 gets this state's target room, wrapped as a pointer, under target_room.
                eventDict.setObjectforKey(NSValue.valueWithPointer(getTargetRoom()), "target_room");
                // This branch does not pop the state, so it stays pushed until onResume.
                EventManager.it().requestEventChain(eventDict);
            }
            else
            {
                // The non-attack event, 152, only runs while no threat is recorded.
                if (threatLevel > 0)
                {
                    Dungeon.it().popState();
                    return;
                }
                
                NSMutableDictionary eventDict = EventManager.it().getEventDictionary(152);
                EventManager.it().requestEventChain(eventDict);
                
                Dungeon.it().popState();
            }
        }
    }
    /// <summary>
    /// When resumed, the state pops itself; this ends the attack branch, which left the state on
    /// the stack.
    /// </summary>
    public override void onResume()
    {
        base.onResume();
        
        Dungeon.it().popState();
    }
    
}
