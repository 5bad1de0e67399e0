/// <summary>
/// Stores which event is placed at each settlement location of a map location, in the
/// settlement-location-events blackboard folder. That folder holds one sub-dictionary per map
/// location, keyed by the map location ID as a decimal string, and each sub-dictionary maps the
/// settlement location's number, also as a string, to an event ID number. Setting creates the
/// sub-dictionary on first use and overwrites any earlier event, getting returns 0 when either
/// level is missing, and clearing removes only the one entry, leaving the map location's
/// sub-dictionary in place even if it becomes empty.
/// </summary>
public static class GlobalMembersSettlementLocationHelper
{
	public static void setEventAtSettlementLocation(int mapLocationID, WQSettlementLocation settlementLocationID, int eventID)
	{
		var ml = MapLocationData.it().getMapLocation(mapLocationID);

		var settlementLocations = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_settlementLocationEvents);
		var locationFolder = (NSMutableDictionary)settlementLocations.objectForKey(NSString.stringWithFormat("%i", mapLocationID));

		if(locationFolder == null)
		{
			locationFolder = new NSMutableDictionary();
			settlementLocations.setObjectforKey(locationFolder, NSString.stringWithFormat("%i", mapLocationID));
		}

		locationFolder.setObjectforKey(NSNumber.numberWithInt(eventID), NSString.stringWithFormat("%i", settlementLocationID));
	}

	public static int getEventAtSettlementLocation(int mapLocationID, WQSettlementLocation settlementLocationID)
	{
		var ml = MapLocationData.it().getMapLocation(mapLocationID);

		var settlementLocations = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_settlementLocationEvents);
		var locationFolder = (NSMutableDictionary)settlementLocations.objectForKey(NSString.stringWithFormat("%i", mapLocationID));
		if(locationFolder == null)
		{
			return 0;
		}

		var eventID = locationFolder.objectForKey(NSString.stringWithFormat("%i", settlementLocationID));
		if(eventID == null)
		{
			return 0;
		}
		return eventID.intValue();
	}

	public static void clearSettlementLocationEvent(int mapLocationID, WQSettlementLocation settlementLocationID)
	{
		var ml = MapLocationData.it().getMapLocation(mapLocationID);

		var settlementLocations = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_settlementLocationEvents);
		var locationFolder = (NSMutableDictionary)settlementLocations.objectForKey(NSString.stringWithFormat("%i", mapLocationID));

		if(locationFolder == null)
		{
			return;
		}

		locationFolder.removeObjectForKey(NSString.stringWithFormat("%i", settlementLocationID));
	}
}
