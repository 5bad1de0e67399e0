// shows the tutorial banner with a Tutorials row; the banner goes away as the row's dismiss condition says
public class EventShowTutorialBanner : IEvent
{
	/// <summary>
	/// Tutorial row id that is passed to the banner overlay.
	/// </summary>
	private int m_tutorialID;
	/// <summary>
	/// Id of the event added to the chain after this one.
	/// </summary>
	private int m_nextEvent;

	public EventShowTutorialBanner(NSMutableDictionary dictionary) : base(dictionary)
	{
		m_tutorialID = dictionary.objectForKey("tutorial_id").intValue();
		m_nextEvent = dictionary.objectForKey("next_event").intValue();
	}

	/// <summary>
	/// Registers the event under "tut_show_banner_event", with a creation function and an import
	/// function but no export function.
	/// </summary>
	private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(), new IEventCreationFunction(create), null, new EditorImportFunction(convertSQLDictionaryToGameDictionary));

	/// <summary>
	/// Maps an editor SQL row to the event dictionary: id stays id, the column named by
	/// typeIdentifier becomes type, p1 becomes tutorial_id and p2 becomes next_event.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary game = new NSMutableDictionary();
		game.setObjectforKey(sql.objectForKey("id"), "id");
		game.setObjectforKey(sql.objectForKey(typeIdentifier), "type");
		game.setObjectforKey(sql.objectForKey("p1").intValue(), "tutorial_id");
		game.setObjectforKey(sql.objectForKey("p2").intValue(), "next_event");
		return game;
	}

	public static IEvent create(NSMutableDictionary dictionary)
	{
		return new EventShowTutorialBanner(dictionary);
	}

	public static string getNameStatic()
	{
		return "tut_show_banner_event";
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

	/// <summary>
	/// The banner is set up only if the overlay exists, but the next event is chained and this
	/// event finishes either way, so the event chain never stalls here.
	/// </summary>
	public override void onEventBegin()
	{
		OverlayTutorialBanner banner = (OverlayTutorialBanner)OverlayManager.it().getComponent(OverlayComponentType.eOverlayTutorialBanner);
		if (banner != null)
		{
			banner.setupWithMessage(m_tutorialID);
		}
		addEventToChain(m_nextEvent);
		requestFinishEvent();
	}

	/// <summary>
	/// The game keeps running while the banner is up.
	/// </summary>
	public override bool doesEventPauseGame()
	{
		return false;
	}
}
