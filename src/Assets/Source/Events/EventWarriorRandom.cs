/*
 * Defines an event with no view that picks a random warrior from the party, then chains a
 * gen_select_unit event for that warrior followed by the configured next event. The registrar,
 * editor schema and converter follow the same pattern as the decision event but carry only three
 * parameters. The constructor reads the converted keys select_mode, next_event and
 * blackboard_override. The selection happens in onEventBegin, which then finishes the event at
 * once through the base requestFinishEvent.
 */
using UnityEngine;
using ExtensionMethods;

public class EventWarriorRandom : IEvent
{
    private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(),
                                                              create,
                                                              getEditorExportDictionary,
                                                              convertSQLDictionaryToGameDictionary);

    NSMutableDictionary m_nextEvent;
    string m_blackboardOverride;
    /// <summary>
    /// 0 picks from the full party and 1 from the alive dungeon warriors; any other value makes
    /// onEventBegin chain nothing.
    /// </summary>
    int m_selectMode;

    public EventWarriorRandom(NSMutableDictionary dict)
        : base(dict)
    {
        m_nextEvent = null;

        // An inline next_event_dictionary wins; otherwise next_event is treated as an id, and it
        // is 0 when the converter found it blank.
        NSMutableDictionary nextDictionary = (NSMutableDictionary)dict.objectForKey("next_event_dictionary");
        if (nextDictionary != null)
        {
            m_nextEvent = nextDictionary;
        }
        else
        {
            m_nextEvent = EventManager.it().getEventDictionary(dict.objectForKey("next_event").intValue());
        }

        // Read as an int, so values other than 0 and 1 can arrive here; onEventBegin handles them.
        m_selectMode = dict.objectForKey("select_mode").intValue();

        // Must be non-null, because onEventBegin calls Equals on it directly; the converter
        // supplies an empty string when the parameter is blank.
        m_blackboardOverride = (string)dict.objectForKey("blackboard_override");
    }

    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary returnDictionary = new NSMutableDictionary();

        returnDictionary.setObjectforKey(getNameStatic(), "name");

        // Select mode takes index 0 in required, and next event and override take 1 and 2 in
        // optional. The converter reads them from p1, p2 and p3.
        int paramter_index = 0;

		/// required stuff ///
		NSMutableDictionary requiredStuff = new NSMutableDictionary();

        NSMutableDictionary selectMode = new NSMutableDictionary();
        {
            selectMode.setObjectforKey("Party Select Mode", "name");
            selectMode.setObjectforKey("0 = Full Party, 1 = Dungeon Warriors", "tooltip");
            selectMode.setObjectforKey(NSNumber.numberWithInt((int)eEventEditorObjectType.EEOT_Int), "type");
            selectMode.setObjectforKey(NSNumber.numberWithInt(paramter_index), "pindex");
            selectMode.setObjectforKey(string.Empty, "sql");
        }
        requiredStuff.setObjectforKey(selectMode, NSNumber.numberWithInt(paramter_index).stringValue());
        ++paramter_index;
        //////////////////////////////////////////
        returnDictionary.setObjectforKey(requiredStuff, "required");

        NSMutableDictionary optional_stuff = new NSMutableDictionary();
        // next_event
        NSMutableDictionary nextEvent = new NSMutableDictionary();
        {
            nextEvent.setObjectforKey("Next Event", "name");
            nextEvent.setObjectforKey("What event does button trigger?", "tooltip");
            nextEvent.setObjectforKey(NSNumber.numberWithInt((int)eEventEditorObjectType.EEOT_EventType), "type");
            nextEvent.setObjectforKey(NSNumber.numberWithInt(paramter_index), "pindex");
            nextEvent.setObjectforKey(string.Empty, "sql");
        }
        optional_stuff.setObjectforKey(nextEvent, NSNumber.numberWithInt(paramter_index).stringValue());
        ++paramter_index;

        // blackboard_override
        NSMutableDictionary blackboardOverride = new NSMutableDictionary();
        {
            blackboardOverride.setObjectforKey("Override Blackboard", "name");
            blackboardOverride.setObjectforKey("Uses this blackboard value instead of selected unit", "tooltip");
            blackboardOverride.setObjectforKey(NSNumber.numberWithInt((int)eEventEditorObjectType.EEOT_LocalisedText), "type");
            blackboardOverride.setObjectforKey(NSNumber.numberWithInt(paramter_index), "pindex");
            blackboardOverride.setObjectforKey(string.Empty, "sql");
        }
        optional_stuff.setObjectforKey(blackboardOverride, NSNumber.numberWithInt(paramter_index).stringValue());
        ++paramter_index;
        ////////////
        returnDictionary.setObjectforKey(optional_stuff, "optional");

        return returnDictionary;
    }

    /// <summary>
    /// Maps p1 to select_mode, p2 to next_event and p3 to blackboard_override. select_mode is
    /// copied only if present, while a missing or blank next_event becomes 0 and a missing or blank
    /// override becomes an empty string.
    /// </summary>
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary unmappedParameters = sql;
        NSMutableDictionary mappedParameters = new NSMutableDictionary();

        object idObj = unmappedParameters.objectForKey("id");
        if (idObj != null)
        {
            mappedParameters.setObjectforKey(idObj, "id");
        }

        object typeObj = unmappedParameters.objectForKey(typeIdentifier);
        if (typeObj != null)
        {
            mappedParameters.setObjectforKey(typeObj, "type");
        }

        int p_index = 1;

        NSObject selectMode = (NSObject)unmappedParameters.objectForKey(NSString.stringWithFormat("p%i", p_index));
        if (selectMode != null)
        { mappedParameters.setObjectforKey(selectMode, "select_mode"); }

        ++p_index;
        NSObject nextEvent = (NSObject)unmappedParameters.objectForKey(NSString.stringWithFormat("p%i", p_index));
        if (nextEvent == null || (nextEvent.GetObject() is string && nextEvent.GetObject().Equals(string.Empty)))
        { nextEvent = NSNumber.numberWithFloat(0.0f); }
        mappedParameters.setObjectforKey(nextEvent, "next_event");

        ++p_index;
        NSObject blackboardOverride = (NSObject)unmappedParameters.objectForKey(NSString.stringWithFormat("p%i", p_index));
        if (blackboardOverride == null || (blackboardOverride.GetObject() is string && blackboardOverride.GetObject().Equals(string.Empty)))
        { blackboardOverride = new NSObject(string.Empty); }
        mappedParameters.setObjectforKey(blackboardOverride, "blackboard_override");
        ++p_index;

        return mappedParameters;
    }

    /// <summary>
    /// No setupView step is needed because this event has no view.
    /// </summary>
    public static IEvent create(NSMutableDictionary dict)
    {
        return new EventWarriorRandom(dict);
    }

    public new static string getNameStatic()
    {
        return "gen_warrior_random";
    }

    public override string getNameIEvent()
    {
        return EventWarriorRandom.getNameStatic();
    }

    /// <summary>
    /// Returns true for its own name; any other name goes to the base check, which accepts only the
    /// empty name.
    /// </summary>
    public override bool respondsToIEvent(string typeName)
    {
        if (typeName.Equals(EventWarriorRandom.getNameStatic()))
        {
            return true;
        }

        return base.respondsToIEvent(typeName);
    }
    public override void Dispose()
    {
        m_nextEvent.release();
        m_blackboardOverride.release();
        base.Dispose();
    }

    /// <summary>
    /// Chooses the party list by mode. When that list is non-empty, one warrior is picked, a
    /// gen_select_unit event is built for it, and that event and the next event are chained.
    /// requestFinishEvent runs in every case and ends this event at once, because IEvent's version
    /// calls finishEvent directly.
    /// </summary>
    public override void onEventBegin()
    {
        NSMutableArray<int> party = null;

        if (m_selectMode == 0)
        {
            party = Adventure.it().getParty().getFullPartyArray();
        }
        else if (m_selectMode == 1)
        {
            party = Adventure.it().getParty().getAliveDungeonPartyArray();
        }

        // An empty party or an unknown mode skips both chained events, including m_nextEvent.
        if (party != null && (int)(party.count()) > 0)
        {
            // The index is NextNumber modulo the party size: with 3 members and NextNumber
            // returning 10, 10 % 3 = 1 picks the second entry.
            WQWarriorType warriorTypeSelected = (WQWarriorType)party.objectAtIndex((int)(RandomNumbers.NextNumber() % (int)(party.count()))).intValue();

            NSMutableDictionary eventDictionary = new NSMutableDictionary();
            eventDictionary.setObjectforKey("gen_select_unit", "type");
            eventDictionary.setObjectforKey(warriorTypeSelected, "warrior_type_id");
            eventDictionary.setObjectforKey(eCharacterProperty.eCharacterPropertyLast, "highest_property");
            // With an empty override, no blackboard_string is added.
            if (!m_blackboardOverride.Equals(string.Empty))
            {
                eventDictionary.setObjectforKey(m_blackboardOverride, "blackboard_string");
            }
            addEventToChain(eventDictionary);
            // Chained after the select-unit event, so that event runs first.
            addEventToChain(m_nextEvent);
        }
        requestFinishEvent();
    }
}
