// lets the player choose an amount of gold on the reels, up to what the party has; kept in the event globals as
// "player_select_gold", then the chain goes on
public class EventSelectGoldAmount : IEventWithView
{
	private string m_caption;
	private int m_numReels;
	/// <summary>
	/// Id of the event added to the chain once the player confirms an amount.
	/// </summary>
	private int m_nextEvent;

	/// <summary>
	/// Reads the game-form keys that convertSQLDictionaryToGameDictionary writes.
	/// </summary>
	public EventSelectGoldAmount(NSMutableDictionary dictionary) : base(dictionary)
	{
		m_caption = dictionary.objectForKey("caption").stringValue();
		m_numReels = dictionary.objectForKey("num_reels").intValue();
		m_nextEvent = dictionary.objectForKey("next_event").intValue();
	}

	/// <summary>
	/// Pairs the type name "gen_select_gold_amount" with create and with the editor import
	/// function.
	/// </summary>
	private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(), new IEventCreationFunction(create), null, new EditorImportFunction(convertSQLDictionaryToGameDictionary));

	/// <summary>
	/// Maps the generic SQL columns to named keys: p1 becomes caption, p2 becomes num_reels and p3
	/// becomes next_event. The type is copied from the column whose name is passed in
	/// typeIdentifier.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary game = new NSMutableDictionary();
		game.setObjectforKey(sql.objectForKey("id"), "id");
		game.setObjectforKey(sql.objectForKey(typeIdentifier), "type");
		game.setObjectforKey(sql.objectForKey("p1").stringValue(), "caption");
		game.setObjectforKey(sql.objectForKey("p2").intValue(), "num_reels");
		game.setObjectforKey(sql.objectForKey("p3").intValue(), "next_event");
		return game;
	}

	public static IEvent create(NSMutableDictionary dictionary)
	{
		IEventWithView viewEvent = new EventSelectGoldAmount(dictionary);
		// setupView runs after construction because it reads m_caption and m_numReels, which the
		// constructor sets.
		viewEvent.setupView(dictionary);
		return viewEvent;
	}

	public static string getNameStatic()
	{
		return "gen_select_gold_amount";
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

		// m_view must be an EventViewSelectGold; with any other view this cast throws.
		EventViewSelectGold view = (EventViewSelectGold)m_view;
		view.m_caption.text = AliasManager.it().replaceAliases(Localisation.GetLocalisedString(m_caption));
		view.setNumReels(m_numReels);
		// The reels start at zero gold every time the view is set up.
		view.setGold(0);
	}

	public override void onViewEvent(NSMutableDictionary dictionary)
	{
		// The amount on the reels is capped at the party's gold. For example, reels showing 500
		// with 320 in the wallet store 320.
		int gold = System.Math.Min(dictionary.objectForKey("gold").intValue(), Adventure.it().getParty().getWallet().getGold());
		GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_eventGlobals).setObjectforKey(gold, "player_select_gold");

		// The next event is queued before this event asks to finish.
		addEventToChain(m_nextEvent);
		requestFinishEvent();
	}
}
