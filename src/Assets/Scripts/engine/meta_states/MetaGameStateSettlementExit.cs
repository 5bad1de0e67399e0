/**
Description
This state performs the clean up once the Player exits a Settlement

*/


using System;

/// <summary>
/// Runs the sequence that follows a settlement visit by pushing one child state at a time and
/// taking the next step each time it is resumed. onPush pushes the settlement state. Each later
/// onResume pushes the next of center_camera, map_build_routes and check_blue_quest, with one flag
/// apiece so each is pushed once. The fourth resume starts a fade out and sets m_waitingToLeave.
/// update pops this state only once that flag is set and no event is current.
/// </summary>
public class MetaGameStateSettlementExit : IMetaGameState
{
	private bool m_routesBuilt;
	private bool m_centerCamera;
	private bool m_checkBlueQuest;
	private bool m_waitingToLeave;
	public MetaGameStateSettlementExit(NSMutableDictionary dict)
	{
	    m_routesBuilt = false;
	    m_centerCamera = false;
	    m_checkBlueQuest = false;
	    m_waitingToLeave = false;
	}

	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(
		getNameStatic(),
		new IMetaGameStateCreationFunction(create));

	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStateSettlementExit(dict);
	}

	public static string getNameStatic()
	{
		return "settlement_exit";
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

		IMetaGameState settlement = MetaGameStateFactory.it().createObject("settlement");
		MapScreen.it().pushState(settlement);
	}

	public override void update(float timeStep)
	{
	    base.update(timeStep);

	    if (m_waitingToLeave && EventManager.it().getCurrentEvent() == null)
	    {
	        MapScreen.it().popState(this);
	    }
	}

	public override void onResume()
	{
	    base.onResume();

	    // The else-if chain fixes the order: the first resume centres the camera, the second
	    // builds routes, the third checks the blue quest, and every resume after that fades out.
	    if (!m_centerCamera)
	    {
	        IMetaGameState centerCamera = MetaGameStateFactory.it().createObject("center_camera");
	        MapScreen.it().pushState(centerCamera);
	        m_centerCamera = true;
	    }
	    else if (!m_routesBuilt)
	    {
	        IMetaGameState mapBuildRoutes = MetaGameStateFactory.it().createObject("map_build_routes");
	        MapScreen.it().pushState(mapBuildRoutes);
	        m_routesBuilt = true;
	    }
	    else if (!m_checkBlueQuest)
	    {
	        IMetaGameState checkBlueQuest = MetaGameStateFactory.it().createObject("check_blue_quest");
	        MapScreen.it().pushState(checkBlueQuest);
	        m_checkBlueQuest = true;
	    }
	    else
	    {
	        OverlayFadeToColour overlayFade = (OverlayFadeToColour)(
				OverlayManager.it().getComponent(OverlayComponentType.eOverlayFadeToColour));
	        overlayFade.fadeOut();
	        m_waitingToLeave = true;
	    }
	}
}
