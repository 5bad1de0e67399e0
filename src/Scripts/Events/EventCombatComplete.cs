/*
 * Defines a dungeon event that, when it begins, sets a "combat_complete" flag to true in the
 * dungeon blackboard folder and then requests its own finish. The name, factory, editor export
 * builder and SQL converter are handed together to an IEventRegistrar in a static field
 * initializer.
 */
using System;

public class EventCombatComplete : IEvent
{
    private static IEventRegistrar s_registrar = new IEventRegistrar(
        getNameStatic(),
        create,
        getEditorExportDictionary,
        convertSQLDictionaryToGameDictionary);
    public EventCombatComplete(NSMutableDictionary dict)
        : base(dict)
    {

    }

    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary export_dict = new NSMutableDictionary();

        export_dict.setObjectforKey(getNameStatic(), "name");

        //internally used fields
        NSMutableDictionary required_fields = new NSMutableDictionary();
        // Both field groups stay empty, so the export declares no configurable fields.
        export_dict.setObjectforKey(required_fields, "required");

        NSMutableDictionary optional_fields = new NSMutableDictionary();
        export_dict.setObjectforKey(optional_fields, "optional");

        return export_dict;
    }

    /// <summary>
    /// Only "id" and the value under typeIdentifier, renamed to "type", are copied; keys absent
    /// from sql are omitted, so an empty sql yields an empty dictionary.
    /// </summary>
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary out_dict = new NSMutableDictionary();
        object id = sql.objectForKey("id");
        if (id != null)
        {
            out_dict.setObjectforKey(id, "id");
        }
        object type = sql.objectForKey(typeIdentifier);
        if (type != null)
        {
            out_dict.setObjectforKey(type, "type");
        }

        return out_dict;
    }

    public static IEvent create(NSMutableDictionary dict)
    {
        return new EventCombatComplete(dict);
    }

    public static string getNameStatic()
    {
        return "dun_combat_complete";
    }

    public override string getNameIEvent()
    {
        return getNameStatic();
    }

    public override bool respondsToIEvent(string typeName)
    {
        // Answers true for its own name and otherwise defers to the base type.
        if (typeName.Equals(getNameStatic()))
            return true;
        return base.respondsToIEvent(typeName);
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    public override void onEventBegin()
    {
        // The flag is written before requesting finish.
        GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder).setObjectforKey(true, "combat_complete");
        requestFinishEvent();
    }
}
