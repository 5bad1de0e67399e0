/*
 * Runs for each travel week pushed by map_travel. On push it may pick one event (a black quest
 * reveal, a perishable-consumption event or a random event chain) and push a map_travel_zing
 * animation; on resume it requests the matching event chain. update waits for the event to end,
 * drops a pin for a revealed black quest, then pops. onPop adds one to the weeks travelled, which
 * map_travel compares against the weeks to travel to end the trip.
 */
using System;

public class MetaGameStateMapTravelEvent : IMetaGameState
{
	private bool m_hasEventToTrigger;
	private int m_eventID;

	/// <summary>
	/// At most one outcome is chosen per week; onResume checks them in the order perishables, black
	/// quest, random chain.
	/// </summary>
	private bool m_eventIsConsumePerishables;

	private WQMapRegion m_regionOfBlackQuestToReveal;
	
	public MetaGameStateMapTravelEvent(NSMutableDictionary dict)
	{
		m_hasEventToTrigger = false;
		m_eventID = 0;
		m_eventIsConsumePerishables = false;
		
		m_regionOfBlackQuestToReveal = WQMapRegion.eWQMapRegionNone;
	}
	
	//Start GetName Boilerplate
	
	//static
	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(getNameStatic(), new IMetaGameStateCreationFunction(create));
	
	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStateMapTravelEvent(dict);
	}
	
	public static string getNameStatic()
	{
		return "map_travel_event";
	}
	
	//local
	public override string getNameIMetaGameState()
	{
		return getNameStatic();
	}
	
	public override bool respondsToIMetaGameState(string typeName)
	{
		if (!typeName.Equals(getNameStatic()))
		{
			return base.respondsToIMetaGameState(typeName);
		}
		
		return true;
	}
	
	//End GetName Boilerplate
	
	public override void  Dispose()
	{
		base.Dispose();
	}
	
	public override bool onTap(UnityEngine.Vector4 worldPos)
	{
		return false;
	}
	
	public override void  onPush()
	{
		base.onPush();


		// An empty party, or a trip of two weeks or less, gets no event; the state then only waits
		// to pop and count the week.
		if(Adventure.it().getParty().getPartyCount() < 1)
		{
			return;
		}

		//no random events on short trips
		if(Adventure.it().getMapStatus().getWeeksToTravel() <= 2)
		{
			return;
		}

		//Weekly chance of a random event
		float chanceOfPerishalePartyEventPerWeek = 0.90f;
		// The draw is scaled by Int32.MaxValue into a 0 to 1 range; the week goes on toward an
		// event only when it is above 0.90.
		float randNum = RandomNumbers.NextNumber()/(float)Int32.MaxValue;
		
		if(chanceOfPerishalePartyEventPerWeek >= randNum)
		{
			return;
		}

		MapStatus currentStatus = Adventure.it().getMapStatus();

		//not going toward a dungeon, the black quest may be shown
		if(currentStatus.isCurrentRouteTowardsDungeon() == false)
		{
			// A region other than none means a black quest should be revealed; this outcome is
			// checked before perishables and random chains.
			m_regionOfBlackQuestToReveal = GlobalMembersQuestHelper.isBlackQuestToBeShown();
			
			if(m_regionOfBlackQuestToReveal != WQMapRegion.eWQMapRegionNone)
			{
				//custom spawn animation
				IMetaGameState mapTravelEvent = MetaGameStateFactory.it().createObject("map_travel_zing");
				MapScreen.it().pushState(mapTravelEvent);
				
				return;
			}
		}
		
		//if travelling away from dungeon
		if(currentStatus.isCurrentRouteAwayFromDungeon() == true &&
		   Adventure.it().getParty().doesPartyHavePerishables() == true)
		{
			// Unlike the first check, this one succeeds when the draw is at most 0.25.
			float chanceOfConsumePerishable = 0.25f;
			float consumeRandNum = RandomNumbers.NextNumber()/(float)Int32.MaxValue;
			
			if(chanceOfConsumePerishable >= consumeRandNum)
			{
				m_eventIsConsumePerishables = true;
				
				IMetaGameState mapTravelEvent = MetaGameStateFactory.it().createObject("map_travel_zing");
				MapScreen.it().pushState(mapTravelEvent);
				
				return;
			}
		}
		
		//random event chain
		String query = NSString.stringWithFormat("SELECT * FROM Events WHERE event_category=1 AND is_random_event_chain_start=1");
		SQLResult result = new SQLResult(Database.it().queryDatabase(query));
		if(result.getRowCount() < 1)
		{
			return;
		}
		
		// For example, with 7 qualifying rows and a draw of 23, the chosen index is 23 % 7 = 2.
		int chosenEventIndex = RandomNumbers.NextNumber() % result.getRowCount();
		m_eventID = result.intForColumn(chosenEventIndex, "id");
		
		// An id of 0 pushes nothing.
		if(m_eventID != 0)
		{
			//custom random spawn event
			IMetaGameState mapTravelEvent = MetaGameStateFactory.it().createObject("map_travel_zing");
			MapScreen.it().pushState(mapTravelEvent);
		}
	}
	
	public override void  onPop()
	{
		base.onPop();
		
		int weeksTravelled = Adventure.it().getMapStatus().getWeeksTravelled();
		// Counted in onPop, so every week is counted whether or not an event happened.
		Adventure.it().getMapStatus().setWeeksTravelled(weeksTravelled + 1);
	}
	
	
	public override void  onResume()
	{
		base.onResume();
		
		// Requests the chain for the outcome chosen in onPush. The perishables case is built from
		// a type dictionary and the others from an event id; with no outcome chosen, m_eventID is
		// still 0.
		if(m_eventIsConsumePerishables)
		{
			NSMutableDictionary eventDict = new NSMutableDictionary();
			eventDict.setObjectforKey("gen_consume_perishables", "type");
			EventManager.it().requestEventChain(eventDict);
		}
		else if(m_regionOfBlackQuestToReveal != WQMapRegion.eWQMapRegionNone)
		{
			int introEventID = GlobalMembersQuestHelper.getBlackQuestIntroEventID(m_regionOfBlackQuestToReveal);
			EventManager.it().requestEventChain(introEventID);
		}
		else
		{
			EventManager.it().requestEventChain(m_eventID);
		}
	}
	
	public override void  update(float timeStep)
	{
		base.update(timeStep);

		if(EventManager.it().getCurrentEvent() == null)
		{
			// After the black quest intro ends, a pin is dropped at the quest's map location;
			// clearing the region lets the next update with no event pop the state.
			if ( m_regionOfBlackQuestToReveal != WQMapRegion.eWQMapRegionNone )
			{
				int mapLocationID = GlobalMembersQuestHelper.getBlackQuestMapLocation(m_regionOfBlackQuestToReveal);
				if (mapLocationID <= 0)
				{
					return;
				}
				
				//Drop a pin
				NSMutableDictionary dict = new NSMutableDictionary();
				dict.setObjectforKey("drop_location_pin", "type");
				dict.setObjectforKey(mapLocationID, "map_location_id");
				
				IMetaGameState state = MetaGameStateFactory.it().createObject(dict);
				MapScreen.it().pushState(state);

				m_regionOfBlackQuestToReveal = WQMapRegion.eWQMapRegionNone;
			}
			else
			{
				MapScreen.it().popState(this);
			}
		}
	}
}
