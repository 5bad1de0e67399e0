/**
Description
This state displays a "battle soon" icon, waits and pops itself off the stack

*/


using System;
using UnityEngine;

/// <summary>
/// Shows an alert effect at the party's current point on the map travel spline for two seconds,
/// then pops itself off the map screen's state stack. onPush turns the spline's parametric location
/// into a translation at z 0 and triggers the effect there. update counts the timer down by each
/// frame's time step, and onPop stops the stored effect. The constructor ignores its dictionary, so
/// every instance waits the same time.
/// </summary>
public class MetaGameStateMapTravelZing : IMetaGameState
{
	private EffectInstance m_battleIcon;
	private float m_timeLimit;


	public MetaGameStateMapTravelZing(NSMutableDictionary dict)
	{
	    m_battleIcon = null;
	    m_timeLimit = 2f;
	}

	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(
		getNameStatic(),
		new IMetaGameStateCreationFunction(create));

	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStateMapTravelZing(dict);
	}

	public static string getNameStatic()
	{
		return "map_travel_zing";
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
		base.Dispose();
	}

	public override void onPush()
	{
		base.onPush();

		MapTravelSpline spline = MapScreen.it().getMapTravelSpline();
		Vector2 position = spline.getParametricLocation();
		Matrix4x4 positionMal = MathsUtils.Matrix4x4MakeTranslation(position.x, position.y, 0.0f);

		m_battleIcon = EffectManager.it().triggerEffect("event_alert", positionMal);
	}

	public override void onPop()
	{
		base.onPop();

		EffectManager.it().stopEffect(ref m_battleIcon);
	}

	public override void update(float timeStep)
	{
	    base.update(timeStep);

	    // The test is strictly below zero, so with 0.5 s steps the timer goes 2, 1.5, 1, 0.5, 0,
	    // -0.5 and the state pops on the fifth update, not the fourth.
	    m_timeLimit -= timeStep;

	    if (m_timeLimit < 0.0f)
	    {
	        MapScreen.it().popState(this);
	        return;
	    }
	}
}
