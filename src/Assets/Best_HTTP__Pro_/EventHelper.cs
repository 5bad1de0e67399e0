/*
 * Builds event descriptions as string-keyed NSMutableDictionary objects, with one static factory
 * per kind of game event. Most factories start from a new dictionary, write a "type" string naming
 * the event kind and then add its parameters. The two receive factories instead start from
 * whatever EventManager returns for event 62 and add their values to that. Each call returns the
 * filled dictionary to the caller, and nothing here keeps state between calls.
 */
using System;
using UnityEngine;


public static class GlobalMembersEventHelper
{

        /// <summary>
        /// Only the item ID is added to the dictionary from EventManager; no follow-on event key is
        /// written here.
        /// </summary>
        internal static NSMutableDictionary createReceiveItemEvent(int itemID)
        {
            NSMutableDictionary dict = EventManager.it().getEventDictionary(62);

            dict.setObjectforKey(itemID, "specific_item");

            return dict;
        }

        /// <summary>
        /// nextEventID defaults to 0, the same follow-on value the other factories write as a fixed
        /// constant.
        /// </summary>
        internal static NSMutableDictionary createReceiveGoldEvent(int gold, int nextEventID=0)
        {
            NSMutableDictionary dict = EventManager.it().getEventDictionary(62);

            dict.setObjectforKey(nextEventID, "next_event");

            dict.setObjectforKey(gold, "gold_amount");

            return dict;
        }


        internal static NSMutableDictionary createShowTextLarge(string header, string body, string button, int nextEventID)
        {

            NSMutableDictionary dict = new NSMutableDictionary();

            dict.setObjectforKey("gen_text_large", "type");

            dict.setObjectforKey(header, "text_header");
            dict.setObjectforKey(body, "text_body");
            dict.setObjectforKey(button,"button_text" );
            // The follow-on event is stored under "button_event", tying it to the button instead
            // of to "next_event".
            dict.setObjectforKey(nextEventID, "button_event");

            return dict;
        }



        internal static NSMutableDictionary createSetOutroEvent(int outroID)
        {
            NSMutableDictionary dict = new NSMutableDictionary();

            dict.setObjectforKey("gen_set_dungeon_outro", "type");
            dict.setObjectforKey(outroID, "outro_event");
            dict.setObjectforKey(0, "next_event");
            // The outro blackboard is written as an empty string, alongside a fixed follow-on
            // event of 0.
            dict.setObjectforKey("", "outro_event_blackboard");

            return dict;
        }

        internal static NSMutableDictionary createSetPrerequisite(String prerequisite, bool on)
        {
            NSMutableDictionary dict = new NSMutableDictionary();

            dict.setObjectforKey("gen_set_prerequisite", "type");
            dict.setObjectforKey(prerequisite, "prerequisite_name");
            // The flag is stored as an integer, so true becomes 1 and false becomes 0.
            dict.setObjectforKey(on ? 1 : 0, "prerequisite_value");
            dict.setObjectforKey(0, "next_event");

            return dict;
        }

        internal static NSMutableDictionary createSelectWarriorEvent(WQWarriorType warriorType)
        {
            NSMutableDictionary dict = new NSMutableDictionary();

            dict.setObjectforKey("gen_select_unit", "type");
            // The enum value is stored unconverted, and the follow-on key here is "next_event_id"
            // rather than "next_event".
            dict.setObjectforKey(warriorType, "warrior_type_id");
            dict.setObjectforKey(0, "next_event_id");

            return dict;
        }

        //--------------------------------------------- Turn and countdown events


        internal static NSMutableDictionary createTurnEvent(int numTurns, int eventToTrigger)
        {
            NSMutableDictionary dict = new NSMutableDictionary();

            dict.setObjectforKey("dun_set_turn_event", "type");

            // numTurns and eventToTrigger are stored under "turn_counter" and "trigger_event",
            // while "on_turn" and "next_event" both start at 0.
            dict.setObjectforKey(numTurns, "turn_counter");
            dict.setObjectforKey(eventToTrigger, "trigger_event");
            dict.setObjectforKey(0, "on_turn");
            dict.setObjectforKey(0, "next_event");

            return dict;
        }

        internal static NSMutableDictionary createTimerEvent(int seconds, int eventToTrigger)
        {
            NSMutableDictionary dict = new NSMutableDictionary();

            dict.setObjectforKey("dun_set_time_event", "type");

            // seconds is stored unchanged, with no check for zero or negative values.
            dict.setObjectforKey(seconds, "seconds");
            dict.setObjectforKey(eventToTrigger, "trigger_event");

            dict.setObjectforKey(0, "next_event");

            return dict;
        }


        //----------------------------------------  Apply talent event


        internal static NSMutableDictionary createApplyTalent(int talentToAdd, int whoTo, int howManyDungeons)
        {
            NSMutableDictionary dict = new NSMutableDictionary();

            dict.setObjectforKey("gen_apply_talent", "type");
            // The keys are written in a different order from the parameter list; the key names,
            // not the insertion order, tell the values apart.
            dict.setObjectforKey(howManyDungeons, "num_dungeons");
            dict.setObjectforKey(whoTo, "who_to_give_to");

            dict.setObjectforKey(talentToAdd, "talent_id");
            dict.setObjectforKey(0, "next_event");

            return dict;
        }
}
