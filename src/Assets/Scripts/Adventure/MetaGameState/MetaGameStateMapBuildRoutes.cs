/// <summary>
/// Rebuilds which map locations are shown for the current position, then pops on its first update.
/// onPush disposes and clears the previous dungeon representations and sets each location
/// representation to visible if its status is non-zero, disabled otherwise. It then walks the links
/// leaving the current location: non-dungeon ends are made visible even if undiscovered, and
/// dungeon ends get new representations that are added to the dungeon list and made visible. A red
/// dungeon is added only when it has a quest whose status is at least accepted and not completed.
/// Taps are declined.
/// </summary>
public class MetaGameStateMapBuildRoutes : IMetaGameState
{
	public MetaGameStateMapBuildRoutes(NSMutableDictionary dict)
	{
	}
	
	//Start GetName Boilerplate
	
	//static
	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(getNameStatic(), new IMetaGameStateCreationFunction(create));
	
	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStateMapBuildRoutes(dict);
	}
	
	public static string getNameStatic()
	{
		return "map_build_routes";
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
		
		
		//Activate base linking stuff...
		MapStatus mapStatus = Adventure.it().getMapStatus();
		
		NSMutableArray locationRepresentations = MapScreen.it().getLocationRepresentations();
		NSMutableArray dungeonRepresenations = MapScreen.it().getDungeonRepresentations();
		
		//clean up old ones
		foreach(NSValue pointerObject in dungeonRepresenations)
		{
			// Representations are held as pointer values, so each one is disposed explicitly
			// before the list is emptied.
			MapLocationRepresentation locRep = (MapLocationRepresentation)pointerObject.pointerValue();
			if(locRep != null)
			{
				locRep.Dispose();
			}
		}
		dungeonRepresenations.removeAllObjects();
		
		//Disable all
		foreach(NSValue pointerObject in locationRepresentations)
		{
			MapLocationRepresentation locRep = (MapLocationRepresentation)pointerObject.pointerValue();
			// Each representation is disabled first and raised to visible below only when its
			// status is non-zero.
			locRep.requestState(MapLocationState.eMapLocationDisabled);
			
			MapLocationStatus status = mapStatus.getLocationStatus(locRep.getMapLocation().getID());

			if(status == 0)
			{
				//this case can occur if the player visted a dropped quest location that was undiscovered
				locRep.requestState(MapLocationState.eMapLocationDisabled);
			}
			else
			{
				locRep.requestState(MapLocationState.eMapLocationVisible);
			}
			
		}
		
		//Load Current Location
		int currentLocation = Adventure.it().getMapStatus().getCurrentLocationID();
		
		// Only links that start at the current location count; links that end there are not used.
		string query = NSString.stringWithFormat("SELECT * FROM linkLocationNetwork WHERE start_location_id=%i", new object[] { currentLocation});
		SQLResult result = new SQLResult(Database.it().queryDatabase(query));
		
		for (int index=0; index < result.getRowCount (); index++)
		{
			int location = result.intForColumn(index, "end_location_id");
			
			MapLocation mapLocation = MapLocationData.it().getMapLocation(location);
			
			//if is child dungeon, make and activate
			if(mapLocation != null && mapLocation.isDungeon() == true)
			{
				//respect the clear status of dungeons
				{
					// For example, a red dungeon with no quest (id below 1), or with a quest not
					// yet accepted or already completed, is skipped; an accepted, unfinished quest
					// gets a representation.
					if(mapLocation.getLocationType().isRedDungeon() == true)
					{
						int questID = GlobalMembersQuestHelper.getQuestForMapLocation(mapLocation.getID());
						if(questID < 1)
						{
							continue;
						}
						
						WQQuestStatus questStatus = GlobalMembersQuestHelper.getQuestStatus(questID);
						
						if(questStatus < WQQuestStatus.eWQQuestStatusAccepted)
						{
							continue;
						}
						
						if(questStatus == WQQuestStatus.eWQQuestStatusCompleted)
						{
							continue;
						}
					}
				}
				
				// Created fresh on each build; the cleanup at the top of onPush disposes it on the
				// next build.
				MapLocationRepresentation locationRepresentation = new MapLocationRepresentation(mapLocation);
				
				dungeonRepresenations.addObject(NSValue.valueWithPointer(locationRepresentation));
			}
			else
			{
				// Linear search by location id. The first match is made visible, which also shows
				// an undiscovered neighbour.
				foreach(NSValue pointerObject in locationRepresentations)
				{
					MapLocationRepresentation locRep = (MapLocationRepresentation)pointerObject.pointerValue();
					if(locRep.getMapLocation().getID() == location)
					{
						locRep.requestState(MapLocationState.eMapLocationVisible);
						break;
					}
				}
			}
			
		}
		
		// Dungeon representations are made visible only after the whole link list has been
		// processed.
		foreach(NSValue pointerObject in dungeonRepresenations)
		{
			MapLocationRepresentation dungeonRep = (MapLocationRepresentation)pointerObject.pointerValue();
			dungeonRep.requestState(MapLocationState.eMapLocationVisible);
		}
		
	}

	public override void  onPop()
	{
		base.onPop();
	}
	
	public override void  onSuspend()
	{
		base.onSuspend();
	}
	
	public override void  onResume()
	{
		base.onResume();
	}
	
	public override void  update(float timeStep)
	{
		base.update(timeStep);
		
		//do not disable anything now
		//...handled in onPush
		
		MapScreen.it().popState(this);
	}
}
