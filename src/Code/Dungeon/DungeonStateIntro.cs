/*
 * The opening state. On push it queues every event chain listed under "event_intro" in its
 * dictionary. It then shows the intro card for two seconds. After that it waits until no event is
 * running or queued and the dungeon is idle, and only then replaces itself with the power phase.
 */
using UnityEngine;

// start of the dungeon: plays the quest's intro events while the party takes its places
public class DungeonStateIntro : DungeonState
{
	private static DungeonStateRegistrar s_registrar = new DungeonStateRegistrar(DungeonStateIntro.getNameStatic(), new DungeonStateCreationFunction(DungeonStateIntro.create), null, null);

	/// <summary>
	/// Minimum time in seconds that the intro card stays up, counted from the first update.
	/// </summary>
	private const float c_introDuration = 2.0f;
	private float m_timer;

	public DungeonStateIntro(NSMutableDictionary dict) : base(dict)
	{
		m_timer = 0;
	}

	public static DungeonState create(NSMutableDictionary dict)
	{
		return new DungeonStateIntro(dict);
	}

	public static string getNameStatic()
	{
		return "intro";
	}

	public override string getNameDungeonState()
	{
		return DungeonStateIntro.getNameStatic();
	}

	public override bool respondsToDungeonState(string typeName)
	{
		if (!typeName.Equals(DungeonStateIntro.getNameStatic()))
			return base.respondsToDungeonState(typeName);
		return true;
	}

	public override void onPush()
	{
		base.onPush();

		NSArray events = (NSArray)m_dictionary.objectForKey("event_intro");
		if (events != null)
		{
			// Every entry in the array must be an NSMutableDictionary, because foreach casts each
			// one to that type.
			foreach (NSMutableDictionary eventDict in events)
			{
				EventManager.it().requestEventChain(eventDict);
			}
		}
	}

	public override void update(float timeStep)
	{
		base.update(timeStep);

		m_timer += timeStep;
		// Example: at 60 frames per second, a timeStep of about 0.0167 keeps the card shown for
		// about 120 frames.
		if (m_timer < c_introDuration)
		{
			OverlayManager.it().showComponent(OverlayComponentType.eOverlayDungeonIntro);
			return;
		}

		// The intro waits past its two seconds for the queued intro events to finish, so the turns
		// never begin in the middle of a scripted event.
		if (EventManager.it().getCurrentEvent() != null || EventManager.it().hasEventsInQueue() || !Dungeon.it().isIdle())
		{
			return;
		}

		Dungeon.it().replaceState(DungeonStatePowerPhase.getNameStatic());
	}
}
