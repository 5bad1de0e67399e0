/*
 * Shows the location-discovered overlay for one location for a set time. onPush tells the overlay
 * which location to show, and each update re-shows it and counts the time down until the state
 * pops.
 */
using System;
public class MetaGameStateLocationDiscovered : IMetaGameState
{
	float m_seconds;
	int m_locationID;
	
	public MetaGameStateLocationDiscovered(NSMutableDictionary dict)
	{
		m_seconds = 3f;
		m_locationID = -1;
		
		// location_id is required; seconds is optional and falls back to 3.
		DictionaryValueItem locationIDValue = dict.objectForKey("location_id");
		m_locationID = locationIDValue.intValue();
		
		DictionaryValueItem secondsValue = dict.objectForKey("seconds");
		if(secondsValue != null)
		{
			m_seconds = secondsValue.floatValue();
		}
	}
	
	//Start GetName Boilerplate
	
	//static
	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(getNameStatic(), new IMetaGameStateCreationFunction(create));
	
	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStateLocationDiscovered(dict);
	}
	
	public static string getNameStatic()
	{
		return "location_discovered";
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

		OverlayLocationDiscovered locationDiscovered = (OverlayLocationDiscovered)OverlayManager.it().getComponent(OverlayComponentType.eOverlayLocationDiscovered);
		locationDiscovered.setLocation(m_locationID);
	}

	public override void  onPop()
	{
		base.onPop();
	}

	public override void  update(float timeStep)
	{
		base.update(timeStep);
		
		OverlayManager.it().showComponent(OverlayComponentType.eOverlayLocationDiscovered);

		// For example, 3 seconds with a 0.5 timeStep reaches 0 on the sixth update, which pops the
		// state.
		m_seconds -= timeStep;

		if(m_seconds <= 0f)
		{
			MapScreen.it().popState(this);
		}
	}
}
