/*
 * Settlement state that offers a quest at a settlement. The constructor reads settlement_id,
 * defaulting to 0. onPush scans the quests hosted there and, among those not completed whose
 * prerequisites are met, tracks the lowest tier. It requests that quest's give-quest chain only if
 * the quest that set the lowest tier is not yet accepted. update shows the inventory button and,
 * in portrait, the character view, then pops once no event is current.
 */
using System;

public class SettlementStateGiveQuest : ISettlementState
{
	private int m_locationID;

	private static ISettlementStateRegistrar s_registrar = new ISettlementStateRegistrar(SettlementStateGiveQuest.getNameStatic(), new ISettlementStateCreationFunction(SettlementStateGiveQuest.create), null, null);

	public SettlementStateGiveQuest(NSMutableDictionary dictionary)
	{
		this.m_locationID = 0;
		DictionaryValueItem dictionaryValueItem = dictionary.objectForKey("settlement_id");
		if (dictionaryValueItem != null)
		{
			this.m_locationID = dictionaryValueItem.intValue();
		}
	}

	public static ISettlementState create(NSMutableDictionary dictionary)
	{
		return new SettlementStateGiveQuest(dictionary);
	}

	public static string getNameStatic()
	{
		return "give_quest";
	}

	public override string getNameISettlementState()
	{
		return SettlementStateGiveQuest.getNameStatic();
	}

	public override bool respondsToISettlementState(string typeName)
	{
		return typeName.Equals(SettlementStateGiveQuest.getNameStatic()) || base.respondsToISettlementState(typeName);
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public override void onPush()
	{
		base.onPush();
		int giveQuestEventID = 0;
		// Starts at int.MaxValue so the first eligible quest always sets the minimum.
		int lowestTier = 2147483647;
		NSMutableArray questsHostedAtSettlement = GlobalMembersQuestHelper.getQuestsHostedAtSettlement(this.m_locationID);
		foreach (int questID in questsHostedAtSettlement)
		{
			WQQuestStatus questStatus = GlobalMembersQuestHelper.getQuestStatus(questID);
			if (questStatus < WQQuestStatus.eQuestCompleted)
			{
				if (GlobalMembersQuestHelper.doesPlayerHavePrerequisitesForQuest(questID))
				{
					int questTier = GlobalMembersQuestHelper.getQuestTier(questID);
					// Strict comparison, so among equal tiers the first quest found wins. The
					// event id changes only when the new lowest-tier quest is unaccepted. Example:
					// an unaccepted tier-2 quest sets its id; a later accepted tier-1 quest lowers
					// the tier to 1 but leaves that id unchanged.
					if (lowestTier > questTier)
					{
						lowestTier = questTier;
						if (questStatus < WQQuestStatus.eQuestAccepted)
						{
							giveQuestEventID = GlobalMembersQuestHelper.getGiveQuestEventID(questID);
						}
					}
				}
			}
		}
		// An id of 0 means no quest qualified. No chain is requested, and update pops this state
		// on its first call.
		if (giveQuestEventID == 0)
		{
			return;
		}
		EventManager.it().requestEventChain(giveQuestEventID);
	}

	public override void onPop()
	{
		base.onPop();
	}

	public override void update(float timeStep)
	{
		base.update(timeStep);
		OverlayHeaderTab overlayHeaderTab = (OverlayHeaderTab)OverlayManager.it().getComponent(OverlayComponentType.eOverlayHeaderTab);
		overlayHeaderTab.showInventoryButton();
		// The character view is shown only in portrait orientation.
		if (Adventure.it().getMetaGameController().getOrientation() == GameOrientation.eGameOrientationPortrait)
		{
			OverlayManager.it().showComponent(OverlayComponentType.eOverlayCharacterView);
		}
		overlayHeaderTab.hideBackButton();
		if (EventManager.it().getCurrentEvent() == null)
		{
			SettlementScreen.it().popState(this);
		}
	}

	public override bool destroyOnPop()
	{
		return true;
	}
}
