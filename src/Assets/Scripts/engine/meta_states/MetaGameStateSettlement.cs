/**
Description
This state pushes the settlement scene, clicking plots will push settlement sublocations

*/


using System;
using eMetaGameActionType = MetaGameAction;

/// <summary>
/// Enters a settlement from the map. onPush saves the game, hides the map travel spline, pushes the
/// settlement_base state onto the settlement screen, starts the settlement music and records the
/// current location as the last settlement visited. update waits for a basic action with the string
/// end_settlement and then pops itself. onPop stops the music, and Dispose requests the map screen
/// music.
/// </summary>
public class MetaGameStateSettlement : IMetaGameState
{
	
	public MetaGameStateSettlement(NSMutableDictionary dict)
	{
	}

	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(
		getNameStatic(),
		new IMetaGameStateCreationFunction(create));

	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStateSettlement(dict);
	}

	public static string getNameStatic()
	{
		return "settlement";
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
		AudioManager.it().requestMusic("map_screen_01", 5.0f, 1.0f);
		base.Dispose();
	}

	public override void onPush()
	{
		base.onPush();

		SaveGameManager.it().saveGame();

		MapTravelSpline m_mapSpline = MapScreen.it().getMapTravelSpline();
		m_mapSpline.setDisplay(false);

		ISettlementState m_loadSubState = SettlementStateFactory.it().createObject("settlement_base");
		SettlementScreen.it().pushState(m_loadSubState);

		AudioManager.it().requestMusic("settlement_music", 0.5f, 0.5f);

		Adventure.it().getMapStatus().setLastSettlementVisited(Adventure.it().getMapStatus().getCurrentLocationID());
	}

	public override void onPop()
	{
		base.onPop();

		// The settlement music is stopped here on pop, while the map track is requested only
		// later, in Dispose.
		AudioManager.it().stopMusic(5.0f);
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

		// Only the end_settlement action is cleared. Any other action is left pending, since this
		// state neither consumes nor discards it.
		IMetaGameAction action = MetaGameActionManager.it().requestAction();
		if (action != null)
		{
			if (action.getActionType() == eMetaGameActionType.eMetaGameActionBasic)
			{
				MetaGameActionBasic actionBasic = (MetaGameActionBasic)(action);
				if (actionBasic.getActionString().Equals("end_settlement"))
				{
					MetaGameActionManager.it().clearAction();
					MapScreen.it().popState(this);
				}
			}
		}
	}
}
