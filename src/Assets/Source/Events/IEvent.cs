/*
 * Base class for events. The constructor copies any target_room value into the blackboard's event
 * temp folder, and the helper methods pass chaining and finishing to EventManager. Subclasses
 * supply onEventBegin and, for a named type, override getNameIEvent and respondsToIEvent. By
 * default requestFinishEvent ends the current event at once, and events pause the game.
 */
using UnityEngine;

public abstract class IEvent
{
    public static string s_targetRoom = "target_room";

    public IEvent(NSMutableDictionary dictionary)
    {
        DictionaryValueItem targetRoom = dictionary.objectForKey(s_targetRoom);
        if (targetRoom != null)
        {
            NSMutableDictionary eventTempFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_eventTempFolder);
            eventTempFolder.setObjectforKey(targetRoom, s_targetRoom);
        }
    }

    public static string getNameStatic()
    {
        return string.Empty;
    }

    public virtual string getNameIEvent()
    {
        return IEvent.getNameStatic();
    }

    public virtual bool respondsToIEvent(string typeName)
    {
        return IEventRespondsToIEvent(typeName);
    }

    /// <summary>
    /// The base name is the empty string, so only that name is accepted. Any other name reaching
    /// here logs a cyclic error and returns false.
    /// </summary>
    public bool IEventRespondsToIEvent(string typeName)
    {
        if (!(typeName.Equals(IEvent.getNameStatic())))
        {
            Debug.LogError("Cyclic respondsToIEvent");
            return false;
        }
        return true;
    }

    public virtual void Dispose()
    {
    }

    public abstract void onEventBegin();

    public virtual void requestFinishEvent()
    {
        finishEvent();
    }

    public virtual void gameUpdate(float timeStep)
    {
    }

    public virtual bool doesEventPauseGame()
    {
        return true;
    }

    public void addEventToChain(int eventID)
    {
        EventManager.it().addEventToChain(eventID);
    }

    public void addEventToChain(NSMutableDictionary eventDictionary)
    {
        EventManager.it().addEventToChain(eventDictionary);
    }

    protected void finishEvent()
    {
        EventManager.it().endCurrentEventInChain();
    }
}
