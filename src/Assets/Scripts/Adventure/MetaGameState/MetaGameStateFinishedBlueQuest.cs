/*
 * Settles the blue quest once its dungeon is left. On push it exposes the gold reward as an alias
 * and reads outro_event_id from the dungeon transition blackboard: zero counts as failure,
 * anything else as success with the gold paid. update pops the state once no event is current.
 */
using System;
using ExtensionMethods;

public class MetaGameStateFinishedBlueQuest : IMetaGameState
{
	public MetaGameStateFinishedBlueQuest(NSMutableDictionary dict)
	{
	}
	
	//Start GetName Boilerplate
	
	//static
	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(getNameStatic(), new IMetaGameStateCreationFunction(create));
	
	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStateFinishedBlueQuest(dict);
	}
	
	public static string getNameStatic()
	{
		return "finished_blue_quest";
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
		
		BlueQuestStatus blueQuestStatus = Adventure.it().getMapStatus().getBlueQuestStatus();
		
		
		//Gold reward
		int goldReward = blueQuestStatus.getReward();
		// Set before either chain is requested, so the alias exists in both outcomes.
		AliasManager.it().setAlias("blue_quest_reward", goldReward.stringValue());
		
		NSMutableDictionary transitionDict = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder);
		
		DictionaryValueItem outroEventID = transitionDict.objectForKey("outro_event_id");
		// For example, an outro id of 0 takes the failure branch and pays no gold; any non-zero id
		// adds goldReward to the wallet before the success chain.
		if(outroEventID.intValue() == 0)
		{
			EventManager.it().requestEventChain(236); //Quest Failed
			blueQuestStatus.questFailed();
		}
		else
		{
			//award the gold
			Adventure.it().getParty().getWallet().addGold(goldReward);
			EventManager.it().requestEventChain(237); //Quest Success
			
			blueQuestStatus.questCompleted();
		}
	}
	
	public override void  update(float timeStep)
	{
		base.update(timeStep);
		
		//wait for the event to conclude
		if(EventManager.it().getCurrentEvent() == null)
		{
			//after that, we conclude the entire state
			MapScreen.it().popState(this);
		}
	}
}
