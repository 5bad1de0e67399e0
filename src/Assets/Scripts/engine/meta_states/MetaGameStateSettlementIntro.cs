/**
Description
This state collects the controllers to show before entering the settlement and pops itself off the stack

*/


using System;

/// <summary>
/// Pops itself off the map screen on its first update. Controllers passed to setControllerToShow
/// are appended to m_controllersToShow, a list that is otherwise only released in Dispose.
/// </summary>
public class MetaGameStateSettlementIntro : IMetaGameState
{
	private float m_timer;
	private bool m_isShowing;
	private NSMutableArray m_controllersToShow;

	public MetaGameStateSettlementIntro(NSMutableDictionary dict)
	{
	    m_timer = 0.0f;
	    m_isShowing = false;
	    m_controllersToShow = new NSMutableArray();
	}

	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(
		getNameStatic(),
		new IMetaGameStateCreationFunction(create));

	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStateSettlementIntro(dict);
	}

	public static string getNameStatic()
	{
		return "settlement_intro";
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
	    m_controllersToShow.release();
		base.Dispose();
	}

	public override void onPush()
	{
		base.onPush();
	}

	public override void onPop()
	{
		base.onPop();
	}

	public override void update(float timeStep)
	{
	    base.update(timeStep);

	    // No condition is checked, so the state stays on the stack for a single update.
	    MapScreen.it().popState(this);
	}

	public void setControllerToShow(UIViewController controller)
	{
	    // Calls must come before disposal, because Dispose releases the array this appends to.
	    m_controllersToShow.addObject(controller);
	}
}
