/**
Description
A generic meta game state for revealing hidden locations on the map

*/

using System;
using eQuestStatus = WQQuestStatus;

/// <summary>
/// Plays an animation that changes which locations appear on the map. It builds a list of location
/// IDs to show and a list of every other enabled location to hide. On a 0.25 s tick it disables one
/// hidden location per step and, once none remain, makes one shown location visible per step. The
/// show list comes from the to_show entry or, when that is absent, from links out of the current
/// location, unlocked black quests and the current location itself. Optional entries set a wait
/// after the last step and whether splines are drawn; the state pops once the wait runs out.
/// </summary>
public class MetaGameStateShowLocations : IMetaGameState
{
	private NSMutableArray<int> m_locationsToHide;
	private NSMutableArray<int> m_locationsToShow;
	private NSMutableArray<int> m_locationsThatAreShowing;
	private bool m_manualSet;
	private float m_postShowWait;
	private bool m_displaySplines;
	/// <summary>
	/// Countdown to the next hide or show step; onPush sets it to 0.25, so the first step comes
	/// after 0.25 s, and update tops it up by 0.25 after each step.
	/// </summary>
	private float m_tick;
	private bool m_hasFinishedShowing;
	public MetaGameStateShowLocations(NSMutableDictionary dict)
	{
	    m_tick = 0.0f;
	    m_displaySplines = false;
	    m_locationsToShow = new NSMutableArray<int>();
	    m_locationsToHide = new NSMutableArray<int>();
	    m_locationsThatAreShowing = new NSMutableArray<int>();
	    m_manualSet = false;
	    m_hasFinishedShowing = false;
	    m_postShowWait = 0.0f;

	    // Without a wait entry m_postShowWait stays 0, so the state pops on the update after the
	    // finished flag is set.
	    if (dict.objectForKey("wait") != null)
	    {
	        m_postShowWait = dict.objectForKey("wait").floatValue();
	    }

	    NSMutableArray<int> toShow = (NSMutableArray<int>)dict.objectForKey("to_show");
	    if (toShow != null)
	    {
	        m_manualSet = true;
	        m_locationsToShow = toShow.copyMutableDeep();
	    }

	    if (dict.objectForKey("display_splines") != null)
	    {
	        m_displaySplines = dict.objectForKey("display_splines").boolValue();
	    }
	}

	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(
		getNameStatic(),
		new IMetaGameStateCreationFunction(create));

	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStateShowLocations(dict);
	}

	public static string getNameStatic()
	{
		return "show_locations";
	}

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

	public override void Dispose()
	{
	    m_locationsThatAreShowing.removeAllObjects();
	    m_locationsThatAreShowing.release();
	    m_locationsToHide.removeAllObjects();
	    m_locationsToHide.release();
	    m_locationsToShow.removeAllObjects();
	    m_locationsToShow.release();

		base.Dispose();
	}

	public override void onPush()
	{
		base.onPush();

		MapStatus mapStatus = Adventure.it().getMapStatus();

		if (!m_manualSet)
		{
			int currentLocID = Adventure.it().getMapStatus().getCurrentLocationID();
			string query = NSString.stringWithFormat(
				"SELECT * FROM linkLocationNetwork WHERE start_location_id=%i", currentLocID);
			SQLResult data = new SQLResult(Database.it().queryDatabase(query));

			// Each row is a link starting at the current location. Self-links are skipped,
			// settlements are shown only once discovered, and dungeons go through the colour
			// checks below.
			for (int i = 0; i < data.getRowCount(); ++i)
			{
				int otherLocID = data.intForColumn(i, "end_location_id");
				MapLocation otherLoc = MapLocationData.it().getMapLocation(otherLocID);

				if (otherLocID == currentLocID)
				{
					continue;
				}

		        if (otherLoc.isSettlement())
		        {
		            bool discovered = mapStatus.getLocationStatus(otherLocID) ==
									  MapLocationStatus.eMapLocationDiscovered;
		            if (discovered)
		            {
		                m_locationsToShow.addObject(NSNumber.numberWithInt(otherLocID));
		            }
		        }
		        else if (otherLoc.isDungeon())
		        {
		            // A red dungeon needs a quest ID of at least 1 whose status is at least
		            // unlocked but still below completed; this relies on the ordering of the
		            // status enum.
		            if (otherLoc.getLocationType().isRedDungeon())
		            {
		                int questID = GlobalMembersQuestHelper.getQuestForMapLocation(otherLoc.getID());
		                if (questID < 1)
		                {
		                    continue;
		                }

		                if (GlobalMembersQuestHelper.getQuestStatus(questID) < eQuestStatus.eQuestStatusUnlocked)
		                {
		                    continue;
		                }

		                if (GlobalMembersQuestHelper.getQuestStatus(questID) >= eQuestStatus.eQuestStatusCompleted)
		                {
		                    continue;
		                }
		            }

		            if (otherLoc.getLocationType().isBlueDungeon())
		            {
		                BlueQuestStatus blueQuestStatus = Adventure.it().getMapStatus().getBlueQuestStatus();
		                if (blueQuestStatus.getBlueQuestLocationID() != otherLoc.getID())
		                {
		                    continue;
		                }
		            }

		            // Black dungeons are never added from links; the region loop below adds the
		            // map location of each unlocked black quest.
		            if (otherLoc.getLocationType().isBlackDungeon())
		            {
		                continue;
		            }
		            
		            m_locationsToShow.addObject(NSNumber.numberWithInt(otherLocID));
		        }
			}

			// Covers each region from first up to, but not including, max, and skips any black
			// quest that is below unlocked or has a location ID under 1.
			for (WQMapRegion i = WQMapRegion.eWQMapRegionFirst; 
				 i < WQMapRegion.eWQMapRegionMax; i = (WQMapRegion)(i + 1))
			{
				if (GlobalMembersQuestHelper.getBlackQuestStatus(i) < eQuestStatus.eQuestStatusUnlocked)
				{
					continue;
				}

				int mapLocationID = GlobalMembersQuestHelper.getBlackQuestMapLocation(i);
				if (mapLocationID < 1)
				{
					continue;
				}

				m_locationsToShow.addObject(mapLocationID);
			}

			// The current location is shown if it is a settlement, or if it is a dungeon while the
			// map screen is set to replay the last quest.
			MapLocation loc = MapLocationData.it().getMapLocation(currentLocID);
			if (loc.isSettlement())
			{
				m_locationsToShow.addObject(loc.getID());
			}
			else if (loc.isDungeon() && MapScreen.it().getReplayLastQuest())
			{
				m_locationsToShow.addObject(loc.getID());
			}
		}

		NSMutableDictionary mapLocations = MapScreen.it().getMapLocationRepresentations();

		// Each representation that is not in the show list and not already disabled goes on the
		// hide list.
		foreach (NSValue ptrVal in mapLocations.Values)
		{
			MapLocationRepresentation locationRep = (MapLocationRepresentation)(ptrVal.pointerValue());

			if (arrayContainsID(locationRep.getMapLocation().getID()))
			{
				continue;
			}

			if (locationRep.getState() == MapLocationState.eMapLocationDisabled)
			{
				continue;
			}

			m_locationsToHide.addObject(NSNumber.numberWithInt(locationRep.getMapLocation().getID()));
		}

		m_tick = 0.25f;

		// Splines 0 to 11 are cleared before update triggers any, and update picks a spline by the
		// show list's current length.
		for (int i = 0; i < 12; ++i)
		{
			MapSpline spline = MapScreen.it().getMapSpline(i);
			spline.removeSpline();
		}
	}

	public override void onPop()
	{
		base.onPop();
	}

	public override void onSuspend()
	{
		base.onSuspend();
	}

	public override void onResume()
	{
		base.onResume();
	}

	public override void update(float timeStep)
	{
		base.update(timeStep);

		if (m_hasFinishedShowing)
		{
			m_postShowWait -= timeStep;
			if (m_postShowWait <= 0.0f)
			{
				MapScreen.it().popState(this);
			}

			return;
		}

		bool foundSomething = false;

		// Subtracting the step and adding 0.25 back keeps the overshoot, so a 0.3 s frame takes
		// 0.25 to -0.05 and resets it to 0.2. At most one step runs per update.
		m_tick -= timeStep;
		if (m_tick <= 0.0f)
		{
			foundSomething = true;
			m_tick += 0.25f;
		}

		if (!foundSomething)
		{
			return;
		}

		MapStatus mapStatus = Adventure.it().getMapStatus();

		NSMutableDictionary mapLocationRepresentations = MapScreen.it().getMapLocationRepresentations();

		// Hiding comes first and the show list waits until the hide list is empty; both lists are
		// used up from their last entry. With 3 to hide and 2 to show, hides run at 0.25, 0.5 and
		// 0.75 s, shows at 1.0 and 1.25 s, and the finished flag is set at 1.5 s.
		if (m_locationsToHide.count() > 0)
		{
			int thisID = m_locationsToHide.objectAtIndex(m_locationsToHide.count() - 1);
		    MapLocationRepresentation thisRep = (MapLocationRepresentation)(
				mapLocationRepresentations.objectForKey(NSString.stringWithFormat("%i", thisID)).pointerValue());
		    thisRep.requestState(MapLocationState.eMapLocationDisabled);

		    if (thisRep.getMapLocation().isDungeon())
		    {
		        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_map_point_drop,
		                                  eAudioChannel.eAudioChannelUI, false);
		    }
		    m_locationsToHide.removeObject(thisID);
		}
		else if (m_locationsToShow.count() > 0)
		{
			int showThisLocationID = m_locationsToShow.objectAtIndex(m_locationsToShow.count() - 1);

		    MapLocationRepresentation showThisRep = (MapLocationRepresentation)(mapLocationRepresentations.objectForKey(NSString.stringWithFormat("%i", showThisLocationID)).pointerValue());
		    showThisRep.requestState(MapLocationState.eMapLocationVisible);

		    if (showThisRep.getMapLocation().isDungeon())
		    {
		        AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_map_point_drop,
		                                  eAudioChannel.eAudioChannelUI, false);
		    }

		    // The link is checked only in the direction from the shown location to the current
		    // one, and it matters only when splines are enabled.
		    bool areConnected = areLocationsConnected(showThisLocationID, mapStatus.getCurrentLocationID());

		    if (m_displaySplines && areConnected)
		    {
		        // The index is the show list's length minus one, taken before this removal, so
		        // with 3 entries left the shown locations use splines 2, 1 and then 0.
		        MapSpline spline = MapScreen.it().getMapSpline(m_locationsToShow.count() - 1);
		        spline.setupForLocations(Adventure.it().getMapStatus().getCurrentLocationID(),
		                                 showThisRep.getMapLocation().getID());
		        spline.triggerSpline(0.03f);
		    }

		    m_locationsToShow.removeObject(showThisLocationID);
		}
		else
		{
		    m_hasFinishedShowing = true;
		}
	}

	private bool areLocationsConnected(int locationA, int locationB)
	{
	    SQLResult data = new SQLResult(
	        Database.it().queryDatabase(NSString.stringWithFormat(
		        "SELECT * FROM linkLocationNetwork WHERE start_location_id=%i AND end_location_id=%i",
				locationA, locationB)));

	    // The locations count as connected only when exactly one link row runs from A to B; no
	    // rows or duplicate rows give false.
	    return data.getRowCount() == 1;
	}

	private bool arrayContainsID(int _id)
	{
		foreach (int i in m_locationsToShow)
		{
			if (_id == i)
			{
				return true;
			}
		}

		return false;
	}
}
