/*
 * Settlement state that plays the arrival event chain and then hands over to quest giving. onPush
 * requests the chain. update hides the back button every frame and pops this state once no event
 * is queued or running. onPop then pushes a give_quest state for the current location.
 */
using System;

public class SettlementStateArrivalEvent : ISettlementState
{
	private static ISettlementStateRegistrar s_registrar = new ISettlementStateRegistrar(SettlementStateArrivalEvent.getNameStatic(), new ISettlementStateCreationFunction(SettlementStateArrivalEvent.create), null, null);

	public SettlementStateArrivalEvent(NSMutableDictionary dictionary)
	{
	}

	public static ISettlementState create(NSMutableDictionary dictionary)
	{
		return new SettlementStateArrivalEvent(dictionary);
	}

	public static string getNameStatic()
	{
		return "arrival_event";
	}

	public override string getNameISettlementState()
	{
		return SettlementStateArrivalEvent.getNameStatic();
	}

	public override bool respondsToISettlementState(string typeName)
	{
		return typeName.Equals(SettlementStateArrivalEvent.getNameStatic()) || base.respondsToISettlementState(typeName);
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public override void onPush()
	{
		base.onPush();
		// Requests the arrival event chain by its fixed chain id.
		EventManager.it().requestEventChain(8);
	}

	public override void onPop()
	{
		base.onPop();
		int currentLocationID = Adventure.it().getMapStatus().getCurrentLocationID();
		NSMutableDictionary nSMutableDictionary = new NSMutableDictionary();
		nSMutableDictionary.setObjectforKey("give_quest", "type");
		// Stored as settlement_id, the key SettlementStateGiveQuest's constructor reads for the
		// quests to scan.
		nSMutableDictionary.setObjectforKey(NSNumber.numberWithInt(currentLocationID), "settlement_id");
		ISettlementState state = SettlementStateFactory.it().createObject(nSMutableDictionary);
		SettlementScreen.it().pushState(state);
	}

	public override void update(float timeStep)
	{
		base.update(timeStep);
		OverlayHeaderTab overlayHeaderTab = (OverlayHeaderTab)OverlayManager.it().getComponent(OverlayComponentType.eOverlayHeaderTab);
		overlayHeaderTab.hideBackButton();
		// Both checks are needed: the queue can be empty while the last event is still running,
		// and popping then would cut that event off.
		if (!EventManager.it().hasEventsInQueue() && EventManager.it().getCurrentEvent() == null)
		{
			SettlementScreen.it().popState(this);
		}
	}

	public override bool destroyOnPop()
	{
		return true;
	}
}
