/*
 * Drives the sequence after leaving a dungeon. On push it notifies the party and refills an empty
 * one. Each later update pushes one step in a fixed order: center camera plus dungeon outro, then
 * dungeon exit, then the finished blue quest when flagged, and finally the state pops itself. Each
 * flag is cleared as its step is pushed, so the next update of this state moves on to the next
 * step.
 */
using System;
using UnityEngine;

public class MetaGameStateExitDungeonFlow : IMetaGameState
{
	private bool m_showDungeonOutro;
	private bool m_showDungeonExit;
	private bool m_showFinishedBlueQuest;
	
	public MetaGameStateExitDungeonFlow(NSMutableDictionary dict)
	{
		m_showDungeonOutro = true;
		m_showDungeonExit = true;
		BlueQuestStatus blueQuestStatus = Adventure.it().getMapStatus().getBlueQuestStatus();
		// Decided at construction, before dungeon_exit can move the current location to a
		// settlement. It is true only when the blue quest is in the discovered state and its
		// location is the current one.
		m_showFinishedBlueQuest = blueQuestStatus.getBlueQuestState() == BlueQuestState.eBlueQuestDiscovered && blueQuestStatus.getBlueQuestLocationID() == Adventure.it().getMapStatus().getCurrentLocationID();
	}
	
	//Start GetName Boilerplate
	
	//static
	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(getNameStatic(), new IMetaGameStateCreationFunction(create));
	
	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStateExitDungeonFlow(dict);
	}
	
	public static string getNameStatic()
	{
		return "exit_dungeon_flow";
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
		
		//Party notifications
		Adventure.it().getParty().onDungeonFinished();
		
		// After onDungeonFinished, an empty party gets a fresh warrior set.
		if(Adventure.it().getParty().getPartyCount() < 1)
		{
			Adventure.it().getParty().createNewWarriorSet();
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

		if(m_showDungeonOutro == true)
		{
			//Zoom the camera out
			IMetaGameState centerCamera = MetaGameStateFactory.it().createObject("center_camera");
			MapScreen.it().pushState(centerCamera);
			
			//outro
			IMetaGameState dungeonOutro = MetaGameStateFactory.it().createObject("dungeon_outro");
			// Pushed in the same update, right after the camera state.
			MapScreen.it().pushState(dungeonOutro);


			m_showDungeonOutro = false;
		}
		else if(m_showDungeonExit == true)
		{
			//dungeon exit... zooms into region and things
			IMetaGameState dungeonExit = MetaGameStateFactory.it().createObject("dungeon_exit");
			MapScreen.it().pushState(dungeonExit);
			
			m_showDungeonExit = false;
		}
		else if(m_showFinishedBlueQuest == true)
		{
			//back from the blue quest's dungeon: won or failed
			IMetaGameState finishedBlueQuest = MetaGameStateFactory.it().createObject("finished_blue_quest");
			MapScreen.it().pushState(finishedBlueQuest);
			
			m_showFinishedBlueQuest = false;
		}
		else
		{
			//ends the state
			MapScreen.it().popState(this);
		}

	}
}
