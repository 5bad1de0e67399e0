/**
Description
This state generates a new blue quest, offers it to the player and records the answer

*/


using System;

/// <summary>
/// Creates a new blue quest, runs an event chain that presents the offer, and then settles the
/// offer from what the chain left on the event blackboard. onPush generates the quest, clears the
/// player_select_gold entry and requests the chain. update waits until the event manager has no
/// current event. It then reads the entry, either declines or accepts with that gold amount, and
/// pops itself.
/// </summary>
public class MetaGameStateNewBlueQuest : IMetaGameState
{
	
	public MetaGameStateNewBlueQuest(NSMutableDictionary dict)
	{
	}

	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(
		getNameStatic(),
		new IMetaGameStateCreationFunction(create));

	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStateNewBlueQuest(dict);
	}

	public static string getNameStatic()
	{
		return "new_blue_quest";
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

		BlueQuestStatus blueQuestStatus = Adventure.it().getMapStatus().getBlueQuestStatus();
		blueQuestStatus.generateNewBlueQuest();
		// Clearing the key first keeps a value left by an earlier offer from being read as the
		// answer to this one.
		GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_eventGlobals).removeObjectForKey("player_select_gold");
		EventManager.it().requestEventChain(233);
	}

	public override void update(float timeStep)
	{
	    base.update(timeStep);

	    BlueQuestStatus blueQuestStatus = Adventure.it().getMapStatus().getBlueQuestStatus();
	    if (EventManager.it().getCurrentEvent() == null)
	    {
	        // A missing entry leaves gold at -1, so an absent or negative answer declines; 0 or
	        // more accepts, e.g. 150 calls offerAccepted(150).
	        int gold = -1;
	        DictionaryValueItem folder = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_eventGlobals).objectForKey("player_select_gold");
	        if (folder != null)
	        {
	            gold = folder.intValue();
	        }

	        if (gold < 0)
	        {
	            blueQuestStatus.offerDeclined();
	        }
	        else
	        {
	            blueQuestStatus.offerAccepted(gold);
	        }

	        MapScreen.it().popState(this);
	    }
	}
}
