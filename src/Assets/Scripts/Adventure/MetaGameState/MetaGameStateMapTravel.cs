using System;

/// <summary>
/// Drives a multi-week trip. It frames both ends, then alternates one week of spline movement with
/// one travel event, until the weeks run out; each return from an event arms another move.
/// </summary>
public class MetaGameStateMapTravel : IMetaGameState
{
	private bool m_needToMove;
	
	public MetaGameStateMapTravel(NSMutableDictionary dict)
	{
		m_needToMove = true;
	}
	
	//Start GetName Boilerplate
	
	//static
	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(getNameStatic(), new IMetaGameStateCreationFunction(create));
	
	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStateMapTravel(dict);
	}
	
	public static string getNameStatic()
	{
		return "map_travel";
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
		
		MapStatus mapStatus = Adventure.it().getMapStatus();
		// Vendors, and the quests of a target settlement, are regenerated at departure, before the
		// trip plays.
		mapStatus.regenerateVendors();
		
		MapLocation currentLocation = mapStatus.getCurrentLocation();
		
		float currentPositionX = 0f;
		float currentPositionY = 0f;
		currentLocation.getPosition(ref currentPositionX, ref currentPositionY);
		
		MapLocation targetLocation = mapStatus.getTargetLocation();
		
		float destPositionX = 0f;
		float destPositionY = 0f;
		targetLocation.getPosition(ref destPositionX, ref destPositionY);
		
		
		//quests per travel
		if (targetLocation.getLocationType().isSettlement())
		{
			Adventure.it().getQuestGenerationStatus().generateNewQuestsAtLocation(targetLocation.getID());
		}
		
		MapTravelSpline spline = MapScreen.it().getMapTravelSpline();
		
		spline.setDisplay(true);
		spline.setupSpline(currentLocation.getID(), targetLocation.getID());
		// The spline starts at the current location, and each week moves it further toward the
		// target.
		spline.setToParametricStart();

		{
			//Start by Framing the map onto the two locations
			NSMutableDictionary frameEventDict = new NSMutableDictionary();
			frameEventDict.setObjectforKey("frame_event", "type");
			frameEventDict.setObjectforKey(currentPositionX, "x1");
			frameEventDict.setObjectforKey(currentPositionY, "y1");
			
			frameEventDict.setObjectforKey(destPositionX, "x2");
			frameEventDict.setObjectforKey(destPositionY, "y2");
			
			frameEventDict.setObjectforKey(1.5f, "seconds");
			// Travel is set up not to override the camera. This framing state is pushed on top
			// before the first week's move.
			frameEventDict.setObjectforKey(false, "camera_override");
			
			IMetaGameState frameEventState = MetaGameStateFactory.it().createObject(frameEventDict);
			
			MapScreen.it().pushState(frameEventState); //worlds state controller (pushed and popped)
		}
	}

	public override void  onPop()
	{
		base.onPop();
		MapScreen.it().displayYouAreHere(false);
	}
	
	public override void  onSuspend()
	{
		base.onSuspend();
	}
	
	public override void  onResume()
	{
		base.onResume();
		
		
		//May need to move multiple times
		m_needToMove = true;
	}
	
	public override void  update(float timeStep)
	{
		base.update(timeStep);

		MapStatus mapStatus = Adventure.it().getMapStatus();
		// Worked example: weeksToTravel 4 and weeksTravelled 4 give 0, which ends the trip. Each
		// map_travel_event adds one week when it pops.
		int weeksRemaining = mapStatus.getWeeksToTravel() - mapStatus.getWeeksTravelled();
		
		//if we have reached our destination, break out
		if(weeksRemaining < 1)
		{
			// Both counters are reset so the next trip starts from zero.
			mapStatus.setWeeksToTravel(0);
			mapStatus.setWeeksTravelled(0);
			
			MapScreen.it().popState(this);
			return;
		}
		
		bool isMapSplineAnimating = MapScreen.it().getMapTravelSpline().isAnimating();
		
		//if done animating, and not at the end of a trip, should move
		if(isMapSplineAnimating == false)
		{
			if(m_needToMove)
			{
				//cap off at the end
				float nextProgress = mapStatus.getNextWeekParametricTravelProgress();
				
				MapTravelSpline spline = MapScreen.it().getMapTravelSpline();
				// Moves to the next week's progress over 1 second.
				spline.parametricMove(nextProgress, 1f);
				
				m_needToMove = false;
			}
			else
			{
				//we are either at a location or our progress is moving forward
				//cause an event to occur
				IMetaGameState mapTravelEvent = MetaGameStateFactory.it().createObject("map_travel_event");
				// Reached only after the week's move has finished, so one event follows each move.
				MapScreen.it().pushState(mapTravelEvent);
			}
		}
	}
	
	
}
