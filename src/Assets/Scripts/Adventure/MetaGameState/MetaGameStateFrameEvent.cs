/*
 * A camera-framing state built from a dictionary. On push it moves the map camera to frame two
 * points over a given time, and it pops itself once the camera stops animating. map_travel, for
 * one, passes both travel endpoints with 1.5 seconds and camera_override false.
 */
using System;
using UnityEngine;

public class MetaGameStateFrameEvent : IMetaGameState
{
	float m_seconds;
	Vector2 m_locationA = new Vector2();
	Vector2 m_locationB = new Vector2();
	bool m_overrideCamera;
	
	public MetaGameStateFrameEvent(NSMutableDictionary dict)
	{
		m_seconds = 0f;
		m_overrideCamera = true;
		
		// seconds, x1, y1, x2 and y2 are read without null checks, so each must be present; only
		// camera_override is optional, defaulting to true.
		DictionaryValueItem secondsValue = dict.objectForKey("seconds");

		DictionaryValueItem x1Value = dict.objectForKey("x1");
		DictionaryValueItem y1Value = dict.objectForKey("y1");

		DictionaryValueItem x2Value = dict.objectForKey("x2");
		DictionaryValueItem y2Value = dict.objectForKey("y2");
		
		DictionaryValueItem cameraOverrideValue = dict.objectForKey("camera_override");
		if(cameraOverrideValue != null)
		{
			m_overrideCamera = cameraOverrideValue.boolValue();
		}
		
		m_locationA = new Vector2(x1Value.floatValue(), y1Value.floatValue());
		m_locationB = new Vector2(x2Value.floatValue(), y2Value.floatValue());
		m_seconds = secondsValue.floatValue();
	}
	
	//Start GetName Boilerplate
	
	//static
	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(getNameStatic(), new IMetaGameStateCreationFunction(create));
	
	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStateFrameEvent(dict);
	}
	
	public static string getNameStatic()
	{
		return "frame_event";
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
		
		MapScreen.it().getCameraControl().frameLocations(m_locationA, m_locationB, m_seconds);
	}

	public override void  onPop()
	{
		base.onPop();
	}

	public override void  update(float timeStep)
	{
		base.update(timeStep);
		
		// Polled on each update; the first update after the animation ends pops the state.
		if(MapScreen.it().getCameraControl().isAnimating() == false)
		{
			MapScreen.it().popState(this);
		}
	}
}
