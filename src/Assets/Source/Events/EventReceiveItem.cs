// the party receives an item (to the stash, or discarded) or an amount of gold, shown on the event overlay's receive view
public class EventReceiveItem : IEventWithView
{
	private int m_itemID;
	private int m_goldAmount;
	private int m_nextEvent;

	public EventReceiveItem(NSMutableDictionary dictionary) : base(dictionary)
	{
		m_itemID = dictionary.objectForKey("specific_item").intValue();
		m_goldAmount = dictionary.objectForKey("gold_amount").intValue();
		m_nextEvent = dictionary.objectForKey("next_event").intValue();
	}

	/// <summary>
	/// Registers the event type under "gen_receive_item" with its creation and SQL import
	/// functions, passing no editor export function.
	/// </summary>
	private static IEventRegistrar s_registrar = new IEventRegistrar(getNameStatic(), new IEventCreationFunction(create), null, new EditorImportFunction(convertSQLDictionaryToGameDictionary));

	/// <summary>
	/// Maps an Events row to the keys the constructor reads: p1 becomes the item id, p2 the gold
	/// amount, p3 the next event id; typeIdentifier names the column holding the event type.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary game = new NSMutableDictionary();
		game.setObjectforKey(sql.objectForKey("id"), "id");
		game.setObjectforKey(sql.objectForKey(typeIdentifier), "type");
		game.setObjectforKey(sql.objectForKey("p1").intValue(), "specific_item");
		game.setObjectforKey(sql.objectForKey("p2").intValue(), "gold_amount");
		game.setObjectforKey(sql.objectForKey("p3").intValue(), "next_event");
		return game;
	}

	public static IEvent create(NSMutableDictionary dictionary)
	{
		IEventWithView receiveEvent = new EventReceiveItem(dictionary);
		// The view is set up right after construction, once the item and gold fields it reads are
		// filled in.
		receiveEvent.setupView(dictionary);
		return receiveEvent;
	}

	public static string getNameStatic()
	{
		return "gen_receive_item";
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

		EventViewReceiveItem theView = (EventViewReceiveItem)m_view;
		// A non-zero item id wins: the gold amount is then ignored, both here and when the view
		// answers.
		if (m_itemID != 0)
		{
			theView.setItem(m_itemID);
		}
		else
		{
			theView.setGoldAmount(m_goldAmount);
		}
	}

	public override void onViewEvent(NSMutableDictionary dictionary)
	{
		Party party = Adventure.it().getParty();
		if (m_itemID != 0)
		{
			// An item goes to the stash only when the view's answer sets add_to_stash; otherwise
			// it is not added anywhere.
			if (dictionary.objectForKey("add_to_stash").boolValue())
			{
				party.getStash().addItem(((EventViewReceiveItem)m_view).m_itemCard.getItemInstance());
			}
		}
		else
		{
			party.getWallet().addGold(m_goldAmount);
		}

		// The next event is added before the finish is asked for, so it is queued as this event's
		// follower in the chain.
		addEventToChain(m_nextEvent);
		requestFinishEvent();
	}
}
