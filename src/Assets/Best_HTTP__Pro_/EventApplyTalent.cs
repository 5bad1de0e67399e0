// gives a talent for a number of dungeons to the whole dungeon party (0), a random warrior of it (1) or the selected warrior (2),
// and shows who receives it; OK goes on with the chain
public class EventApplyTalent : IEventWithView
{
	private int m_talentID;
	/// <summary>
	/// Any value other than 0 or 1 falls to the final branch of setupView, which uses the selected
	/// warrior.
	/// </summary>
	private int m_whoToGiveTo;
	private int m_numDungeons;
	private int m_nextEvent;
	/// <summary>
	/// setupView fills this list and onEventBegin reads it, so setupView must run first; create
	/// calls it right after construction.
	/// </summary>
	private NSMutableArray<Unit> m_receivers;

	public EventApplyTalent(NSMutableDictionary dictionary) : base(dictionary)
	{
		m_talentID = dictionary.objectForKey("talent_id").intValue();
		m_whoToGiveTo = dictionary.objectForKey("who_to_give_to").intValue();
		m_numDungeons = dictionary.objectForKey("num_dungeons").intValue();
		m_nextEvent = dictionary.objectForKey("next_event").intValue();
		m_receivers = new NSMutableArray<Unit>();
	}

	private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(), new IEventCreationFunction(create), null, new EditorImportFunction(convertSQLDictionaryToGameDictionary));

	/// <summary>
	/// The editor's columns p1 to p4 become named keys. The type value is copied from the column
	/// whose name typeIdentifier gives.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary game = new NSMutableDictionary();
		game.setObjectforKey(sql.objectForKey("id"), "id");
		game.setObjectforKey(sql.objectForKey(typeIdentifier), "type");
		game.setObjectforKey(sql.objectForKey("p1").intValue(), "talent_id");
		game.setObjectforKey(sql.objectForKey("p2").intValue(), "who_to_give_to");
		game.setObjectforKey(sql.objectForKey("p3").intValue(), "num_dungeons");
		game.setObjectforKey(sql.objectForKey("p4").intValue(), "next_event");
		return game;
	}

	public static IEvent create(NSMutableDictionary dictionary)
	{
		// The view and the receiver list are ready before the event begins.
		IEventWithView viewEvent = new EventApplyTalent(dictionary);
		viewEvent.setupView(dictionary);
		return viewEvent;
	}

	public static string getNameStatic()
	{
		return "gen_apply_talent";
	}

	public override string getNameIEvent()
	{
		return getNameStatic();
	}

	public override bool respondsToIEvent(string typeName)
	{
		if (typeName.Equals(getNameStatic()))
			return true;
		return base.respondsToIEvent(typeName);
	}

	public override void setupView(NSMutableDictionary dictionary)
	{
		base.setupView(dictionary);

		Party party = Adventure.it().getParty();
		NSMutableArray<int> dungeonParty = party.getAliveDungeonPartyArray();
		if (m_whoToGiveTo == 0)
		{
			foreach (int warriorType in dungeonParty)
			{
				addReceiver(party.getWarriorUnit((WQWarriorType)warriorType));
			}
		}
		else if (m_whoToGiveTo == 1)
		{
			if (dungeonParty.count() > 0)
			{
				// The index is the random number modulo the party size. With 3 living warriors and
				// a draw of 7, 7 % 3 = 1, so the second warrior is chosen.
				int warriorType = dungeonParty.objectAtIndex(RandomNumbers.NextNumber() % dungeonParty.count());
				addReceiver(party.getWarriorUnit((WQWarriorType)warriorType));
			}
		}
		else
		{
			NSMutableDictionary eventGlobals = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_eventGlobals);
			// This reads the "selected_warrior" key that EventSelectUnit writes by default. A
			// selection stored under another key is not seen here.
			addReceiver(party.getWarriorUnit((WQWarriorType)eventGlobals.objectForKey("selected_warrior").intValue()));
		}

		string names = string.Empty;
		foreach (Unit receiver in m_receivers)
		{
			// Names are joined with ", ", so two receivers show as "A, B".
			names = names.Length == 0 ? receiver.getName() : names + ", " + receiver.getName();
		}
		((EventViewApplyTalent)m_view).setupForTalentIDnumDungeonseffectedName(m_talentID, m_numDungeons, names);
	}

	private void addReceiver(Unit warrior)
	{
		// Null units are skipped, so they get neither the talent nor a place in the names.
		if (warrior != null)
		{
			m_receivers.addObject(warrior);
		}
	}

	public override void onEventBegin()
	{
		foreach (Unit receiver in m_receivers)
		{
			// The talent is given when the event begins, not when the view is set up.
			receiver.getMetadata().addLongTermTalent(m_talentID, m_numDungeons);
		}
		base.onEventBegin();
	}

	public override void onViewEvent(NSMutableDictionary dictionary)
	{
		// OK in the view is what continues the chain.
		addEventToChain(m_nextEvent);
		requestFinishEvent();
	}
}
