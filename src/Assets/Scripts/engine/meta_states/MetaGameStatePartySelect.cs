/**
Description
This state manages the party select screen and waits for the player to click on a battle or go back

*/


using System;
using ExtensionMethods;
using eMetaGameActionType = MetaGameAction;

/// <summary>
/// Keeps the party select overlay shown while this state is updated, and pops itself when a basic
/// action with the string party_selected arrives. update re-shows the overlay every frame and then
/// clears the pending action whatever it was, so any other action reaching this state is dropped
/// rather than left for later. onPop hides the display of the map travel spline.
/// </summary>
public class MetaGameStatePartySelect : IMetaGameState
{
	
	public MetaGameStatePartySelect(NSMutableDictionary dict)
	{
	}

	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(
		getNameStatic(),
		new IMetaGameStateCreationFunction(create));

	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStatePartySelect(dict);
	}

	public static string getNameStatic()
	{
		return "party_select";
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
	}

	public override void onPop()
	{
		base.onPop();

		MapTravelSpline mapSpline = MapScreen.it().getMapTravelSpline();
		mapSpline.setDisplay(false);
	}

	public override void update(float timeStep)
	{
	    base.update(timeStep);

		OverlayManager.it().showComponent(OverlayComponentType.eOverlayPartySelect);

		IMetaGameAction action = MetaGameActionManager.it().requestAction();
		if (action != null)
		{
			// Only basic-type actions are cast and checked; any other type falls through to the
			// clear below.
			if (action.getActionType() == eMetaGameActionType.eMetaGameActionBasic)
			{
				MetaGameActionBasic actionBasic = (MetaGameActionBasic)(action);
				if (actionBasic.getActionString().Equals("party_selected"))
				{
					MapScreen.it().popState(this);
				}
			}
		}

		MetaGameActionManager.it().clearAction();
	}
}
