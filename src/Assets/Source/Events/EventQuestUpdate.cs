// a story quest's status changes (a settlement gives it: started), shown on the event overlay's quest view, which
// finishes by itself
public class EventQuestUpdate : IEventWithView
{
	private int m_questID;
	private WQQuestStatus m_questStatus;

	public EventQuestUpdate(NSMutableDictionary dictionary) : base(dictionary)
	{
		// Both values come from the p1 and p2 columns, which convertSQLDictionaryToGameDictionary
		// stores as ints.
		m_questID = dictionary.objectForKey("quest_id").intValue();
		m_questStatus = (WQQuestStatus)dictionary.objectForKey("quest_status").intValue();
	}

	/// <summary>
	/// Ties getNameStatic() to create and to the SQL conversion through an IEventRegistrar built at
	/// static initialisation.
	/// </summary>
	private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(), new IEventCreationFunction(create), null, new EditorImportFunction(convertSQLDictionaryToGameDictionary));

	/// <summary>
	/// typeIdentifier names the column holding the event type; EventManager passes "event_type". id
	/// is copied as is, p1 becomes quest_id and p2 becomes quest_status.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary game = new NSMutableDictionary();
		game.setObjectforKey(sql.objectForKey("id"), "id");
		game.setObjectforKey(sql.objectForKey(typeIdentifier), "type");
		game.setObjectforKey(sql.objectForKey("p1").intValue(), "quest_id");
		game.setObjectforKey(sql.objectForKey("p2").intValue(), "quest_status");
		return game;
	}

	public static IEvent create(NSMutableDictionary dictionary)
	{
		IEventWithView questEvent = new EventQuestUpdate(dictionary);
		// The view is set up before the event is returned, so m_view exists when onEventBegin
		// casts it.
		questEvent.setupView(dictionary);
		return questEvent;
	}

	public static string getNameStatic()
	{
		return "gen_quest_update";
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

	public override void onEventBegin()
	{
		// The status is stored first, so getQuestStatusString reads the new status when the labels
		// are filled.
		GlobalMembersQuestHelper.setQuestStatus(m_questID, m_questStatus);

		EventViewQuestUpdate theView = (EventViewQuestUpdate)m_view;
		theView.m_questName.text = Localisation.GetLocalisedString(GlobalMembersQuestHelper.getQuestName(m_questID));
		theView.m_questStatus.text = Localisation.GetLocalisedString(GlobalMembersQuestHelper.getQuestStatusString(m_questID));

		// The base begin runs only after both labels hold their text.
		base.onEventBegin();
	}

	public override void gameUpdate(float timeStep)
	{
		// The view is stepped on every game update after the base event.
		base.gameUpdate(timeStep);
		((EventViewQuestUpdate)m_view).update(timeStep);
	}

	public override void onViewEvent(NSMutableDictionary dictionary)
	{
		// Any event from the view finishes this event.
		requestFinishEvent();
	}
}
