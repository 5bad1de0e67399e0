/*
 * Settlement state that may start a random settlement event. onPush makes a weighted random pick,
 * and on a non-zero result chooses one random event-chain start from the database. It then
 * requests a unit-selection chain for the selected warrior, followed by that event chain. update
 * pops this state whenever no event is current, so when nothing was requested it pops on its first
 * update.
 */
using System;

public class SettlementStateEvent : ISettlementState
{
	private static ISettlementStateRegistrar s_registrar = new ISettlementStateRegistrar(SettlementStateEvent.getNameStatic(), new ISettlementStateCreationFunction(SettlementStateEvent.create), null, null);

	public SettlementStateEvent(NSMutableDictionary dictionary)
	{
	}

	public static ISettlementState create(NSMutableDictionary dictionary)
	{
		return new SettlementStateEvent(dictionary);
	}

	public static string getNameStatic()
	{
		return "settlement_event";
	}

	public override string getNameISettlementState()
	{
		return SettlementStateEvent.getNameStatic();
	}

	public override bool respondsToISettlementState(string typeName)
	{
		return typeName.Equals(SettlementStateEvent.getNameStatic()) || base.respondsToISettlementState(typeName);
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public override void onPush()
	{
		base.onPush();
		// Two weights totalling 100 are passed with a count of 2. A result of 0 returns with no
		// event requested.
		int[] aucWeights = new int[]
		{
			80,
			20
		};
		int randomValueWeighted = GlobalMembersMathsFunctions.GetRandomValueWeighted(aucWeights, 2, 100);
		if (randomValueWeighted == 0)
		{
			return;
		}
		string query = NSString.stringWithFormat("SELECT * FROM Events WHERE event_category=2 AND is_random_event_chain_start=1", new object[0]);
		SQLResult sQLResult = new SQLResult(Database.it().queryDatabase(query));
		if (sQLResult.getRowCount() < 1)
		{
			return;
		}
		// The modulo spreads the pick across the returned rows. The row-count check above
		// guarantees the divisor is at least 1.
		int index = RandomNumbers.NextNumber() % sQLResult.getRowCount();
		int eventChainID = sQLResult.intForColumn(index, "id");
		WQWarriorType selectedWarrior = SettlementScreen.it().getSelectedWarrior();
		NSMutableDictionary nSMutableDictionary = new NSMutableDictionary();
		nSMutableDictionary.setObjectforKey("gen_select_unit", "type");
		nSMutableDictionary.setObjectforKey(selectedWarrior, "warrior_type_id");
		// The unit-selection chain is requested before the event chain itself.
		EventManager.it().requestEventChain(nSMutableDictionary);
		EventManager.it().requestEventChain(eventChainID);
	}

	public override void onPop()
	{
		base.onPop();
	}

	public override void update(float timeStep)
	{
		base.update(timeStep);
		if (EventManager.it().getCurrentEvent() == null)
		{
			SettlementScreen.it().popState(this);
		}
	}

	public override bool destroyOnPop()
	{
		return true;
	}
}
