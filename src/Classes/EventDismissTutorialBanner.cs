/*
 * Defines a scripted event that tells the tutorial banner overlay to dismiss its message as soon
 * as it begins, then requests its own finish without pausing the game. A static registrar is built
 * with the event's name and its factory, editor export and editor import functions. The export
 * declares no required or optional fields, and the import keeps only an id and a type.
 */
using System;
using UnityEngine;

public class EventDismissTutorialBanner : IEvent 
{
    // Constructor
    public EventDismissTutorialBanner(NSMutableDictionary dictionary) : base(dictionary) {}

    // Registration data
    private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(),
        new IEventCreationFunction(create),
        new EditorExportFunction(getEditorExportDictionary),
        new EditorImportFunction(convertSQLDictionaryToGameDictionary));

    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary eventDictionary = new NSMutableDictionary();

        eventDictionary.setObjectforKey(getNameStatic(), "name");

        NSMutableDictionary requiredInfo = new NSMutableDictionary();
        eventDictionary.setObjectforKey(requiredInfo, "required");
        
        NSMutableDictionary optionalInfo = new NSMutableDictionary();
        eventDictionary.setObjectforKey(optionalInfo, "optional");

        return eventDictionary;
    }

    /// <summary>
    /// Copies the "id" value, and stores the value under the column named by typeIdentifier as
    /// "type". Either key is left out when absent, so input with neither key yields an empty
    /// dictionary.
    /// </summary>
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary docDic = new NSMutableDictionary();
    
        // Stamp dictionary
        object stamp = sql.objectForKey("id");
        if (stamp != null)
            docDic.setObjectforKey(stamp, "id");

        // Event type identifier
        object id = sql.objectForKey(typeIdentifier);
        if (id != null)
            docDic.setObjectforKey(id, "type");

        return docDic;
    }

    public static IEvent create(NSMutableDictionary dictionary)
    {
        return new EventDismissTutorialBanner(dictionary);
    }

    public static string getNameStatic()
    {
        return "tut_dismiss_banner_event";
    }

    public override string getNameIEvent()
    {
        return getNameStatic();
    }

    public override bool respondsToIEvent(string typeName)
    {
        // Claims its own name first and otherwise defers to the base type's matching.
        if (typeName.Equals(getNameStatic()))
            return true;
        else
            return base.respondsToIEvent(typeName);
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    // Event logic
    public override void onEventBegin()
    {
        OverlayTutorialBanner banner = (OverlayTutorialBanner)OverlayManager.it().getComponent(OverlayComponentType.eOverlayTutorialBanner);
        // When the overlay lookup returns null, the dismissal is skipped.
        if (banner != null) { banner.dismissMessage(); }
        // Finish is requested whether or not a banner was found, so the event ends either way.
        requestFinishEvent();
    }

    public override bool doesEventPauseGame()
    {
        return false;
    }
}
