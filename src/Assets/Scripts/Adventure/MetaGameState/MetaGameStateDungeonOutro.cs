/*
 * Saves the game on push. In update it starts the dungeon's outro event chain once and records
 * whether the last quest should be offered for replay, then pops once no event is current. While
 * an event runs, it keeps the header inventory button and, in portrait, the character view shown.
 */
using System;
using UnityEngine;

public class MetaGameStateDungeonOutro : IMetaGameState
{
	private bool m_didPlayOutroEvent;
	
	public MetaGameStateDungeonOutro(NSMutableDictionary dict)
	{
		m_didPlayOutroEvent = false;
	}
	
	//Start GetName Boilerplate
	
	//static
	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(getNameStatic(), new IMetaGameStateCreationFunction(create));
	
	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStateDungeonOutro(dict);
	}
	
	public static string getNameStatic()
	{
		return "dungeon_outro";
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
		
		SaveGameManager.it().saveGame ();
	}

	public override void  onResume()
	{
		base.onResume();
		
		
	}

	public override void  onPop()
	{
		base.onPop();
	}

	public override void  update(float timeStep)
	{
		base.update(timeStep);



		// While any event runs, these components are re-shown on every update.
		if(EventManager.it().getCurrentEvent() != null)
		{
			OverlayHeaderTab header = (OverlayHeaderTab)OverlayManager.it().getComponent(OverlayComponentType.eOverlayHeaderTab);
			if( header != null)
			{
				header.showInventoryButton();
			}

			//When watching the Event - Get back those components that may or may not get shut off
			if ( Adventure.it().getMetaGameController().getOrientation() == GameOrientation.eGameOrientationPortrait )
			{
				OverlayManager.it().showComponent(OverlayComponentType.eOverlayCharacterView);
			}
		}
		else if(m_didPlayOutroEvent == false)
		{
			// Set before the blackboard is read, so the outro is requested only once.
			m_didPlayOutroEvent = true;
			NSMutableDictionary transitionDict = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder);
			DictionaryValueItem eventID = transitionDict.objectForKey("outro_event_id");
			if(eventID != null)
			{
				EventManager.it().requestEventChain(eventID.intValue());
			}
			
			// Replay rules: if do_not_replay is present there is no replay; otherwise replay when
			// was_success is present and false; otherwise no replay. For example, was_success
			// false with no do_not_replay gives replay true.
			DictionaryValueItem skipReplay = transitionDict.objectForKey("do_not_replay");
			DictionaryValueItem success = transitionDict.objectForKey("was_success");
			
			
			if (skipReplay != null) MapScreen.it().setReplayLastQuest(false);
			else if(success != null) MapScreen.it().setReplayLastQuest(!success.boolValue ());
			else MapScreen.it().setReplayLastQuest(false);
			
		}
		else
		{
			// Reached only after the outro was requested and no event is current.
			MapScreen.it().popState(this);
		}
	}
}
