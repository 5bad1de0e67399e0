using UnityEngine;

// runs the event chains: a chain starts from an event (an Events row or a dictionary); each event may add the events
// that follow it (IEvent.addEventToChain) and ends itself (IEvent.finishEvent), and the chain goes on until none is left.
// Chains asked for while one runs wait their turn; a chain starts on the game update after it was asked for.
public class EventManager : RGSingleton
{
	public enum eEventChain
	{
		Event_Curse_Crypt_Die = 1500
	}

	public static int s_refCount;

	private NSMutableArray m_queuedChains;
	private NSMutableArray m_chainEvents;
	private int m_chainInsertIndex;
	private IEvent m_currentEvent;

	public EventManager() : base(10)
	{
		m_queuedChains = new NSMutableArray();
		m_chainEvents = new NSMutableArray();
		m_chainInsertIndex = 0;
		m_currentEvent = null;
	}

	private static EventManager s_singleton = null;
	public static EventManager initialise()
	{
		if (s_singleton == null)
		{
			s_singleton = new EventManager();
		}
		s_singleton.addReference();
		return s_singleton;
	}

	public static void destroy(int forced = 0)
	{
		s_singleton.removeReference();
		if (s_singleton.getReferenceCount() == 0 || forced != 0)
		{
			if (s_singleton != null)
			{
				s_singleton.Dispose();
			}
			s_singleton = null;
		}
	}

	public static EventManager it()
	{
		return s_singleton;
	}

	public static bool isActive()
	{
		return s_singleton != null;
	}

	protected void removeReference(int count = 1)
	{
		s_refCount -= count;
	}

	public void addReference()
	{
		s_refCount++;
	}

	public int getReferenceCount()
	{
		return s_refCount;
	}

	public override void Dispose()
	{
		if (m_currentEvent != null)
		{
			m_currentEvent.Dispose();
			m_currentEvent = null;
		}
		m_queuedChains.removeAllObjects();
		m_chainEvents.removeAllObjects();
		base.Dispose();
	}

	// the event of that id in the Events table, as its event class reads it
	public NSMutableDictionary getEventDictionary(int eventID)
	{
		SQLResult result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM Events WHERE id=%i", new object[] { eventID })));
		if (result.getRowCount() < 1)
		{
			Debug.LogError("EventManager: no event with id " + eventID);
			return null;
		}
		return EventFactory.it().convertSQLDictionaryToGameDictionary("event_type", result.getSQLRow(0));
	}

	// chains
	public void requestEventChain(int eventID)
	{
		if (eventID == 0)
		{
			return;
		}
		requestEventChain(getEventDictionary(eventID));
	}

	public void requestEventChain(NSMutableDictionary eventDictionary)
	{
		if (eventDictionary == null)
		{
			return;
		}
		m_queuedChains.addObject(eventDictionary);
	}

	public bool hasEventsInQueue()
	{
		return m_queuedChains.count() > 0 || m_chainEvents.count() > 0;
	}

	public IEvent getCurrentEvent()
	{
		return m_currentEvent;
	}

	// the events an event adds follow it, in the order added, before the rest of the chain
	public void addEventToChain(int eventID)
	{
		if (eventID == 0)
		{
			return;
		}
		addEventToChain(getEventDictionary(eventID));
	}

	public void addEventToChain(NSMutableDictionary eventDictionary)
	{
		if (eventDictionary == null)
		{
			return;
		}
		m_chainEvents.insertObjectatIndex(eventDictionary, m_chainInsertIndex);
		m_chainInsertIndex++;
	}

	public void endCurrentEventInChain()
	{
		IEvent finishedEvent = m_currentEvent;
		m_currentEvent = null;
		if (finishedEvent != null)
		{
			finishedEvent.Dispose();
		}
		startNextEventInChain();
	}

	private void startNextEventInChain()
	{
		while (m_currentEvent == null && m_chainEvents.count() > 0)
		{
			NSMutableDictionary eventDictionary = (NSMutableDictionary)m_chainEvents.objectAtIndex(0);
			m_chainEvents.removeObjectAtIndex(0);

			IEvent newEvent = EventFactory.it().createObject(eventDictionary);
			if (newEvent == null)
			{
				Debug.LogError("EventManager: no event of type " + eventDictionary.objectForKey("type").stringValue());
				continue;
			}

			m_currentEvent = newEvent;
			m_chainInsertIndex = 0;
			newEvent.onEventBegin();
		}

		// the chain is over: the room its events were about (an object, never saved) goes from the event folder
		if (m_currentEvent == null && m_chainEvents.count() == 0)
		{
			GlobalMembersBlackboard.clearBlackboardFolder(GlobalMembersBlackboard.s_eventTempFolder);
		}
	}

	// RGSingleton
	public override void gameUpdate(float timeStep)
	{
		if (m_currentEvent == null && m_chainEvents.count() == 0 && m_queuedChains.count() > 0)
		{
			NSMutableDictionary chainStart = (NSMutableDictionary)m_queuedChains.objectAtIndex(0);
			m_queuedChains.removeObjectAtIndex(0);
			m_chainEvents.addObject(chainStart);
			startNextEventInChain();
		}

		if (m_currentEvent != null)
		{
			m_currentEvent.gameUpdate(timeStep);
		}
	}
}
