/*
 * Handles the map-side return from a dungeon. On push it settles warrior deaths by difficulty,
 * restarts a wiped party at the last settlement, clears the dungeon blackboard data and picks at
 * most one neighbouring non-dungeon location to mark as discovered. When a location is picked,
 * four flags queue a reveal that onResume plays one step per resume: frame the camera on the
 * location, reveal its region, show the discovery overlay, then re-center the camera. update pops
 * the state whenever it runs, so the reveal is driven only by the pushes made in onPush and
 * onResume.
 */
using System;
public class MetaGameStateDungeonExit : IMetaGameState
{
	//to reveal
	private bool m_needsFrameReveal;
	/// <summary>
	/// Together with the flag above, these four step flags are consumed in declaration order by
	/// onResume; the constructor defaults are overwritten in onPush before any use.
	/// </summary>
	private bool m_needsRevealRegion;
	private bool m_needsShowOverlay;
	private bool m_needsReturnToParty;

	/// <summary>
	/// The location the party is at when onPush runs, and the neighbour whose reveal is played; the
	/// neighbour stays null when nothing is revealed.
	/// </summary>
	private MapLocation m_startLocation;
	private MapLocation m_locationToReveal;

	public MetaGameStateDungeonExit(NSMutableDictionary dict)
	{
		//defaults
		m_needsFrameReveal = true;
		m_needsRevealRegion = true;
		m_needsShowOverlay = true;
	}
	
	//Start GetName Boilerplate

	//static
	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(getNameStatic(), new IMetaGameStateCreationFunction(create));

	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStateDungeonExit(dict);
	}
	
	public static string getNameStatic()
	{
		return "dungeon_exit";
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
	
	public override void  onPush()
	{
		base.onPush();
		
		Party party = Adventure.it().getParty();
		var warriorList = party.getFullPartyArray();
		eDifficulty gameDifficulty = Adventure.it().getDifficulty();
		
		// Entries of the full party array are warrior type values; a warrior without a unit or
		// metadata is skipped and its death flag is left untouched.
		foreach (int warriorInt in warriorList)
		{
			WQWarriorType warriorType = (WQWarriorType)warriorInt;
			Unit warriorUnit = party.getWarriorUnitFromAdventure(warriorType);
			
			if(warriorUnit == null)
			{
				continue;
			}
			
			UnitMetadata warriorMetadata = warriorUnit.getMetadata();
			
			if(warriorMetadata == null)
			{
				continue;
			}
			
			// On hardcore a dungeon death is permanent; on every other difficulty the
			// died-in-dungeon flag is cleared and the warrior stays in the party.
			if(gameDifficulty == eDifficulty.eDifficultyHardcore)
			{
				//we kill Warrior in hardcore mode
				if(warriorMetadata.didDieInDungeon() == true)
				{
					party.killWarrior(warriorType);
				}
			}
			else
			{
				//otherwise, we reset this flag
				warriorMetadata.setDidDieInDungeon( false);
			}
		}
		
		// A wiped party restarts at the last visited settlement with fresh quests, vendors and
		// warriors. Because the current location is moved here, the start location read below is
		// that settlement, so the reveal search only runs if it reports isDungeon.
		if(party.getPartyCount() <= 0)
		{
			Adventure.it().getMapStatus().setCurrentLocation(Adventure.it().getMapStatus().getLastSettlementVisited());
			Adventure.it().getQuestGenerationStatus().generateNewQuestsAtLocation(Adventure.it().getMapStatus().getLastSettlementVisited());
			Adventure.it().getMapStatus().regenerateVendors();
			party.createNewWarriorSet();
		}
		
		//Clear dungeon folder
		GlobalMembersBlackboard.clearBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder);

		//Zoom the camera out
		IMetaGameState centerCamera = MetaGameStateFactory.it().createObject("center_camera");
		// The camera state is pushed before the reveal is computed; onResume picks up the reveal
		// once this state is popped.
		MapScreen.it().pushState(centerCamera);
		
		//Check to see if we have something to reveal
		m_needsFrameReveal = false;
		m_needsRevealRegion = false;
		m_needsShowOverlay = false;
		m_needsReturnToParty = false;
		m_locationToReveal = null;
		m_startLocation = null;
		
		//by default, the start location is the persistantly collected location
		MapStatus mapStatus = Adventure.it().getMapStatus();
		m_startLocation = mapStatus.getCurrentLocation();
		
		if(m_startLocation.isDungeon())
		{
			//only reveal something if the dungeon was completed successfully
			NSMutableDictionary dictTransitionFolder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder);
			
			// A missing transition folder counts as success; only an explicit false is_success
			// skips the reveal.
			if(dictTransitionFolder != null)
			{
				bool s = dictTransitionFolder.objectForKey("is_success").boolValue();
				if(s == false)
				{
					return;
				}
			}
			
				// First search, over links leaving the dungeon. The first end location that is
				// neither a dungeon nor already discovered is chosen and marked discovered at
				// once, so a later exit from the same dungeon picks a different neighbour.
				string query = NSString.stringWithFormat("SELECT * FROM linkLocationNetwork WHERE start_location_id=%i", new object[] { m_startLocation.getID() });
				SQLResult result = new SQLResult(Database.it().queryDatabase(query));
				
				for (int index=0; index < result.getRowCount (); index++)
				{
					int location = result.intForColumn(index, "end_location_id");
					MapLocation mapLocation = MapLocationData.it().getMapLocation(location);
					
					if(mapLocation.isDungeon() == true)
					{
						continue;
					}
					
					MapLocationStatus currentStatus = mapStatus.getLocationStatus(mapLocation.getID());
					
					if(currentStatus == MapLocationStatus.eMapLocationDiscovered)
					{
						continue;
					}
					
					m_locationToReveal = mapLocation;
					mapStatus.setLocationStatus(mapLocation.getID(), MapLocationStatus.eMapLocationDiscovered);
					break;
				}
				
				// Second search, run only when no outgoing link qualified: links arriving at the
				// dungeon, taking their start location and applying the same filters.
				if(m_locationToReveal == null)
				{
					string query2 = NSString.stringWithFormat("SELECT * FROM linkLocationNetwork WHERE end_location_id=%i", new object[] { m_startLocation.getID() });
					SQLResult result2 = new SQLResult(Database.it().queryDatabase(query2));
					
					for (int index=0; index < result2.getRowCount (); index++)
					{
						int location = result2.intForColumn(index, "start_location_id");
						MapLocation mapLocation = MapLocationData.it().getMapLocation(location);
						
						if(mapLocation.isDungeon() == true)
						{
							continue;
						}
						
						MapLocationStatus currentStatus = mapStatus.getLocationStatus(mapLocation.getID());
						
						if(currentStatus == MapLocationStatus.eMapLocationDiscovered)
						{
							continue;
						}
						
						m_locationToReveal = mapLocation;
						mapStatus.setLocationStatus(mapLocation.getID(), MapLocationStatus.eMapLocationDiscovered);
						break;
					}
				}
			
		}
		
		// All four steps are queued together, so a reveal plays in full or not at all.
		if((m_startLocation != null) &&
		   (m_locationToReveal != null))
		{
			m_needsFrameReveal = true;
			m_needsRevealRegion = true;
			m_needsShowOverlay = true;
			m_needsReturnToParty = true;
		}
	}
	
	public override void onResume()
	{
		base.onResume();
		
		// Each resume runs exactly one step and returns. Four resumes after onPush play frame,
		// region, overlay and return in turn; a fifth does nothing.
		if(m_needsFrameReveal)
		{
			// Zooms to the revealed location: zoom 2.5 over 2 seconds, centred on its map
			// position.
			float cameraFocusX = 0f;
			float cameraFocusY = 0f;
			m_locationToReveal.getPosition(ref cameraFocusX, ref cameraFocusY);
			
			NSMutableDictionary centerCameraDict = new NSMutableDictionary();
			centerCameraDict.setObjectforKey("center_camera", "type");
			centerCameraDict.setObjectforKey(NSNumber.numberWithFloat(cameraFocusX), "x");
			centerCameraDict.setObjectforKey(NSNumber.numberWithFloat(cameraFocusY), "y");
			centerCameraDict.setObjectforKey(NSNumber.numberWithFloat(2.5f), "zoom");
			centerCameraDict.setObjectforKey(NSNumber.numberWithFloat(2.0f), "seconds");
			
			IMetaGameState state = MetaGameStateFactory.it().createObject(centerCameraDict);
			MapScreen.it().pushState(state);
			
			
			m_needsFrameReveal = false;
			return;
		}
		else if(m_needsRevealRegion)
		{
			// Region reveal for the chosen location, lasting 1.5 seconds.
			NSMutableDictionary revealRegionDict = new NSMutableDictionary();
			revealRegionDict.setObjectforKey("reveal_region", "type");
			revealRegionDict.setObjectforKey(NSNumber.numberWithInt(m_locationToReveal.getID()), "location_id");
			revealRegionDict.setObjectforKey(NSNumber.numberWithFloat(1.5f), "seconds");
			
			IMetaGameState state = MetaGameStateFactory.it().createObject(revealRegionDict);
			MapScreen.it().pushState(state);
			
			
			m_needsRevealRegion = false;
			return;
		}
		else if(m_needsShowOverlay)
		{
			// No seconds key is set, so location_discovered falls back to its 3-second default.
			NSMutableDictionary locationDiscoveredDict = new NSMutableDictionary();
			locationDiscoveredDict.setObjectforKey("location_discovered", "type");
			locationDiscoveredDict.setObjectforKey(NSNumber.numberWithInt(m_locationToReveal.getID()), "location_id");
			
			IMetaGameState state = MetaGameStateFactory.it().createObject(locationDiscoveredDict);
			MapScreen.it().pushState(state);
			
			
			m_needsShowOverlay = false;
			return;
		}
		else if(m_needsReturnToParty)
		{
			// The return camera move carries only a duration, with no x or y, unlike the first
			// step.
			NSMutableDictionary centerCameraDict = new NSMutableDictionary();
			centerCameraDict.setObjectforKey("center_camera", "type");
			centerCameraDict.setObjectforKey(NSNumber.numberWithFloat(2.0f), "seconds");
			
			IMetaGameState state = MetaGameStateFactory.it().createObject(centerCameraDict);
			MapScreen.it().pushState(state);
			
			
			m_needsReturnToParty = false;
			return;
		}
	}
	
	public override void  onPop()
	{
		base.onPop();
	}

	/// <summary>
	/// Pops on any update it receives, so all of the reveal work has to be pushed from onPush and
	/// onResume.
	/// </summary>
	public override void  update(float timeStep)
	{
		base.update(timeStep);

		MapScreen.it().popState(this);
	}
}
