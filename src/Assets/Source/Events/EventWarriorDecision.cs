/*
 * Defines an event that shows a choose-warrior panel and, once the player picks a unit, chains a
 * follow-up event carrying that unit and then the configured next event. A static registrar passes
 * four things to IEventRegistrar: the name, the factory, the editor parameter schema and the
 * SQL-row converter. The constructor and setupView read the same keys the converter writes:
 * text_header, text_body, text_action, select_mode, next_event and blackboard_override. Control
 * runs through create, then setupView, then onEventBegin via the base class, and finally
 * onViewEvent when the view reports a selection.
 */
using UnityEngine;
using ExtensionMethods;

public class EventWarriorDecision : IEventWithView
{
    /// <summary>
    /// Hands this event's name, factory, editor schema and converter to IEventRegistrar; the
    /// schema's parameter order and the converter's p-column order must stay in step.
    /// </summary>
    private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(),
                                                              create,
                                                              getEditorExportDictionary,
                                                              convertSQLDictionaryToGameDictionary);

    /// <summary>
    /// Dictionary of the event chained after the follow-up selection event, taken inline or looked
    /// up by id in the constructor.
    /// </summary>
    NSMutableDictionary m_nextEvent;
    /// <summary>
    /// Optional blackboard key; when non-empty it is passed on as blackboard_string in onViewEvent.
    /// </summary>
    string              m_blackboardOverride;

    public EventWarriorDecision(NSMutableDictionary dict) : base(dict)
    {
        m_nextEvent = null;

        // An inline next_event_dictionary takes priority. Only when it is absent is next_event
        // read as an event id and resolved through EventManager; the converter writes 0 for a
        // blank next event, so that lookup then receives id 0.
        NSMutableDictionary nextDictionary = (NSMutableDictionary)dict.objectForKey("next_event_dictionary");
        if (nextDictionary != null)
        {
            m_nextEvent = nextDictionary;
        }
        else
        {
            m_nextEvent = EventManager.it().getEventDictionary(dict.objectForKey("next_event").intValue());
        }
        // The converter stores an empty string here when the parameter is blank, and onViewEvent
        // treats that the same as null.
        m_blackboardOverride = (string)dict.objectForKey("blackboard_override");
    }

    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary returnDictionary = new NSMutableDictionary();

        returnDictionary.setObjectforKey(getNameStatic(), "name");

        // Parameters are numbered from 0 across both sections, so required entries take 0 to 3 and
        // optional ones continue at 4 to 6. Each entry is keyed by its index as a string and also
        // records that index under pindex.
        int paramter_index = 0;

        /// required stuff ///
        NSMutableDictionary requiredStuff = new NSMutableDictionary();

        NSMutableDictionary headerText = new NSMutableDictionary();
        {
            headerText.setObjectforKey("Text Header", "name");
            headerText.setObjectforKey("Bold title of the event", "tooltip");
            headerText.setObjectforKey(NSNumber.numberWithInt((int)eEventEditorObjectType.EEOT_LocalisedText), "type"); // localised_text type
            headerText.setObjectforKey(NSNumber.numberWithInt(paramter_index), "pindex");
            headerText.setObjectforKey(string.Empty, "sql");
        }
        requiredStuff.setObjectforKey(headerText, NSNumber.numberWithInt(paramter_index).stringValue());
        ++paramter_index;

        NSMutableDictionary mainBodyText = new NSMutableDictionary();
        {
            mainBodyText.setObjectforKey("Main Text Body", "name");
            mainBodyText.setObjectforKey("The main body of the text", "tooltip");
            mainBodyText.setObjectforKey(NSNumber.numberWithInt((int)eEventEditorObjectType.EEOT_LocalisedText), "type"); // localised_text type
            mainBodyText.setObjectforKey(NSNumber.numberWithInt(paramter_index), "pindex");
            mainBodyText.setObjectforKey(string.Empty, "sql");
        }
        requiredStuff.setObjectforKey(mainBodyText, NSNumber.numberWithInt(paramter_index).stringValue());
        ++paramter_index;

        // Button text
        NSMutableDictionary buttonText = new NSMutableDictionary();
        {
            // The converter stores this parameter (SQL p3) under text_action, which setupView
            // writes into the view's m_actionText.
            buttonText.setObjectforKey("Button Text", "name");
            buttonText.setObjectforKey("Text that goes on the button label", "tooltip");
            buttonText.setObjectforKey(NSNumber.numberWithInt((int)eEventEditorObjectType.EEOT_LocalisedText), "type"); // localised_text type
            buttonText.setObjectforKey(NSNumber.numberWithInt(paramter_index), "pindex");
            buttonText.setObjectforKey(string.Empty, "sql");
        }
        requiredStuff.setObjectforKey(buttonText, NSNumber.numberWithInt(paramter_index).stringValue());
        ++paramter_index;

        // select mode
        NSMutableDictionary selectMode = new NSMutableDictionary();
        {
            // This ends up as select_mode, which setupView reads as a bool, so any non-zero value
            // gives the dungeon layout.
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


        NSMutableDictionary optionalStuff = new NSMutableDictionary();

        // actionText
        NSMutableDictionary actionText = new NSMutableDictionary();
        {
            // Maps to action_text (SQL p5); the converter defaults it to an empty string when it
            // is blank.
            actionText.setObjectforKey("Action Text", "name");
            actionText.setObjectforKey("Text that goes on the button label", "tooltip");
            actionText.setObjectforKey(NSNumber.numberWithInt((int)eEventEditorObjectType.EEOT_LocalisedText), "type"); // localised_text type
            actionText.setObjectforKey(NSNumber.numberWithInt(paramter_index), "pindex");
            actionText.setObjectforKey(string.Empty, "sql");
        }
        optionalStuff.setObjectforKey(actionText, NSNumber.numberWithInt(paramter_index).stringValue());
        ++paramter_index;

        // next_event
        NSMutableDictionary nextEvent = new NSMutableDictionary();
        {
            nextEvent.setObjectforKey("Next Event", "name");
            nextEvent.setObjectforKey("What event does button trigger?", "tooltip");
            nextEvent.setObjectforKey(NSNumber.numberWithInt((int)eEventEditorObjectType.EEOT_EventType), "type");
            nextEvent.setObjectforKey(NSNumber.numberWithInt(paramter_index), "pindex");
            nextEvent.setObjectforKey(string.Empty, "sql");
        }
        optionalStuff.setObjectforKey(nextEvent, NSNumber.numberWithInt(paramter_index).stringValue());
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
        optionalStuff.setObjectforKey(blackboardOverride, NSNumber.numberWithInt(paramter_index).stringValue());
        ++paramter_index;
        ////////////
        returnDictionary.setObjectforKey(optionalStuff, "optional");

        return returnDictionary;
    }

    /// <summary>
    /// Translates a row whose columns are p1, p2 and so on into the named keys this event reads.
    /// SQL columns start at 1 while editor pindex starts at 0, so pindex n is read from p(n+1). For
    /// example, Party Select Mode has pindex 3 and comes from p4. The first four parameters are
    /// copied only when present; the last three always receive a value.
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

        // The caller supplies the name of the type column, and its value is stored under the fixed
        // key type.
        object typeObj = unmappedParameters.objectForKey(typeIdentifier);
        if (typeObj != null)
        {
            mappedParameters.setObjectforKey(typeObj, "type");
        }

        int p_index = 1;

        NSObject textHeader = (NSObject)unmappedParameters.objectForKey(NSString.stringWithFormat("p%i", p_index));
        if (textHeader != null)
        { mappedParameters.setObjectforKey(textHeader, "text_header"); }

        ++p_index;
        NSObject textbody = (NSObject)unmappedParameters.objectForKey(NSString.stringWithFormat("p%i", p_index));
        if (textbody != null)
        { mappedParameters.setObjectforKey(textbody, "text_body"); }

        ++p_index;
        NSObject textAction = (NSObject)unmappedParameters.objectForKey(NSString.stringWithFormat("p%i", p_index));
        if (textAction != null)
        { mappedParameters.setObjectforKey(textAction, "text_action"); }

        ++p_index;
        NSObject selectMode = (NSObject)unmappedParameters.objectForKey(NSString.stringWithFormat("p%i", p_index));
        if (selectMode != null)
        { mappedParameters.setObjectforKey(selectMode, "select_mode"); }

        ++p_index;
        NSObject actionText = (NSObject)unmappedParameters.objectForKey(NSString.stringWithFormat("p%i", p_index));
        // A missing or empty-string column becomes an empty-string NSObject, so the key is always
        // present in the result.
        if (actionText == null || (actionText.GetObject() is string && actionText.GetObject().Equals(string.Empty)) )
        { actionText = new NSObject(string.Empty); }
        mappedParameters.setObjectforKey(actionText, "action_text");

        ++p_index;
        NSObject nextEvent = (NSObject)unmappedParameters.objectForKey(NSString.stringWithFormat("p%i", p_index));
        // A blank next event becomes numeric 0, which the constructor turns into id 0 through
        // intValue.
        if (nextEvent == null || (nextEvent.GetObject() is string && nextEvent.GetObject().Equals(string.Empty)) )
        { nextEvent = NSNumber.numberWithFloat(0.0f); }
        mappedParameters.setObjectforKey(nextEvent, "next_event");

        ++p_index;
        NSObject blackboardOverride = (NSObject)unmappedParameters.objectForKey(NSString.stringWithFormat("p%i", p_index));
        if (blackboardOverride == null || (blackboardOverride.GetObject() is string && blackboardOverride.GetObject().Equals(string.Empty)) )
        { blackboardOverride = new NSObject(string.Empty); }
        mappedParameters.setObjectforKey(blackboardOverride, "blackboard_override");
        ++p_index;
        return mappedParameters;
    }

    /// <summary>
    /// setupView must run after the constructor and before onEventBegin, because the base
    /// onEventBegin calls into m_view and only setupView assigns it. The same dictionary feeds both
    /// calls.
    /// </summary>
    public static IEvent create(NSMutableDictionary dict)
    {
        IEventWithView retVal = new EventWarriorDecision(dict);
        retVal.setupView(dict);
        return retVal;
    }

    public new static string getNameStatic()
    {
        return "gen_warrior_decision";
    }

    public override string getNameIEvent()
    {
        return EventWarriorDecision.getNameStatic();
    }

    /// <summary>
    /// Returns true for this event's own name. Any other name falls through to
    /// IEventRespondsToIEvent, which accepts only the empty base name and logs an error otherwise.
    /// </summary>
    public override bool respondsToIEvent(string typeName)
    {
        if (!(typeName.Equals(EventWarriorDecision.getNameStatic())))
        {
            return this.IEventRespondsToIEvent(typeName);
        }
        return true;
    }

    public override void Dispose()
    {
        m_blackboardOverride.release();
        m_nextEvent.release();
        base.Dispose();
    }

    public override void setupView(NSMutableDictionary dictionary)
    {
        // This call must come first: it looks the view up by this event's name and stores it in
        // m_view, which the cast below depends on.
        base.setupView(dictionary);

        // The view found under gen_warrior_decision must be an EventViewChooseWarrior, or this
        // cast throws InvalidCastException.
        EventViewChooseWarrior theView = ((EventViewChooseWarrior)(m_view));

        // Each text key holds a localisation key. It is localised first, and aliases are then
        // replaced in the localised result.
        theView.m_header.text = AliasManager.it().replaceAliases(Localisation.GetLocalisedString((string)dictionary.objectForKey("text_header")));
        theView.m_mainBody.text = AliasManager.it().replaceAliases(Localisation.GetLocalisedString((string)dictionary.objectForKey("text_body")));
        theView.m_actionText.text = AliasManager.it().replaceAliases(Localisation.GetLocalisedString((string)dictionary.objectForKey("text_action")));

        // select_mode 1 makes this true and offers the dungeon warriors; 0 gives the full party,
        // matching the editor tooltip.
        bool isItDungeon = (dictionary.objectForKey("select_mode").boolValue());

        // setup view for different select modes
        if (isItDungeon)
        {
            theView.setupForDungeonParty();
        }
        else
        {
            theView.setupForFullParty();
        }

        ((OverlayEvent)(OverlayManager.it().getComponent(OverlayComponentType.eOverlayEvent))).ShowCallback = delegate
        {
            // Each time the overlay's ShowCallback fires, the body scrolls back to the top. The
            // scrollbars are refreshed only when a Unity scroll view is attached.
            theView.m_mainBodyScrollView.contentOffset = Vector2.zero;
            if (theView.m_mainBodyScrollView.unityScrollView != null)
            {
                theView.m_mainBodyScrollView.unityScrollView.UpdateScrollbars();
            }
        };
    }

    public override void onEventBegin()
    {
        // Keeps the base behaviour, which hands control to the view.
        base.onEventBegin();
    }

    public override void onViewEvent(NSMutableDictionary dictionary)
    {
        // The view reports the chosen unit as an int under selected_warrior, which is cast to
        // WQWarriorType.
        WQWarriorType selectedWarrior = (WQWarriorType)dictionary.objectForKey("selected_warrior").intValue();

        // The follow-up event is fetched by a fixed id and filled in with the chosen warrior
        // before it is chained.
        NSMutableDictionary eventDictionary = EventManager.it().getEventDictionary(227);
        {
            eventDictionary.setObjectforKey(selectedWarrior, "warrior_type_id");
            // Null and empty both mean no override, so blackboard_string is left unset.
            if (m_blackboardOverride != null && !(m_blackboardOverride.Equals(string.Empty)))
            {
                eventDictionary.setObjectforKey(m_blackboardOverride, "blackboard_string");
            }
        }
        // Chain order matters: the selection event goes first, then the configured next event.
        addEventToChain(eventDictionary);
        addEventToChain(m_nextEvent);

        // In IEventWithView this only marks the action committed and hides the overlay; the event
        // actually ends later, in onAnimationOutFinished.
        requestFinishEvent();
    }
}
