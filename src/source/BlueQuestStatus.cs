/*
 * Tracks the blue quest: the blue dungeon it targets, its difficulty, the gold the party put up as
 * security, and its state. generateNewBlueQuest picks the dungeon and difficulty and sets the
 * state to undiscovered. offerAccepted takes the gold from the party's wallet and marks the quest
 * discovered. Declining, completing or failing zeroes the security and sets out of time. getReward
 * scales the security by the difficulty's multiplier, and the four fields are written to and read
 * from a save dictionary under their field names.
 */
using System;
using ExtensionMethods;

public class BlueQuestStatus
{
    private BlueQuestState m_state;

    private int m_locationID;

    private int m_difficulty;

    private int m_security;

    public BlueQuestStatus()
    {
        m_state = BlueQuestState.eBlueQuestUndiscovered;
        m_locationID = 0;
        m_difficulty = 0;
        m_security = 0;
    }

    /// <summary>
    /// Reads back what _saveDictionary writes, under the same four keys; the state comes back as an
    /// int and is cast to BlueQuestState.
    /// </summary>
    public BlueQuestStatus(NSMutableDictionary dictionary)
    {
        int state = 0;
        GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<int>(dictionary, "m_state", 0), ref state);
        m_state = (BlueQuestState)state;
        GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<int>(dictionary, "m_locationID", 0), ref m_locationID);
        GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<int>(dictionary, "m_difficulty", 0), ref m_difficulty);
        GlobalMembersNSNumberHelper.NSNumberToValue((ValueType)GlobalMembersSaveLoad.ObjectForKey<int>(dictionary, "m_security", 0), ref m_security);
    }

    public virtual void Dispose()
    {
    }

    public virtual void _saveDictionary(NSMutableDictionary dictionary)
    {
        dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber((int)m_state), "m_state");
        dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_locationID), "m_locationID");
        dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_difficulty), "m_difficulty");
        dictionary.setObjectforKey(GlobalMembersNSNumberHelper.ValueToNSNumber(m_security), "m_security");
    }

    public BlueQuestState getBlueQuestState()
    {
        return m_state;
    }

    public int getBlueQuestLocationID()
    {
        return m_locationID;
    }

    // picks one of the blue dungeons of the map and how hard it is
    public void generateNewBlueQuest()
    {
        NSMutableArray blueDungeons = new NSMutableArray();
        foreach (DictionaryValueItem item in MapLocationData.it().getMapLocations().Values)
        {
            MapLocation location = (MapLocation)item.pointerValue();
            if (location.getLocationType().isBlueDungeon())
            {
                blueDungeons.addObject(location.getID());
            }
        }

        // With no blue dungeon on the map, the location stays 0.
        m_locationID = 0;
        if (blueDungeons.count() > 0)
        {
            // Example: with three blue dungeons and NextNumber giving 7, index 7 % 3 = 1 picks the
            // second one found.
            m_locationID = (int)blueDungeons.objectAtIndex(RandomNumbers.NextNumber() % blueDungeons.count());
        }

        // The difficulty indexes both s_securityMultiplier and s_difficultyDescription, so the
        // description table needs at least as many entries as the multiplier table.
        m_difficulty = RandomNumbers.NextNumber() % GlobalMembersBlueQuestStatus.s_securityMultiplier.Length;
        m_security = 0;
        m_state = BlueQuestState.eBlueQuestUndiscovered;

        AliasManager.it().setAlias("blue_quest_difficulty", Localisation.GetLocalisedString(GlobalMembersBlueQuestStatus.s_difficultyDescription[m_difficulty]));
    }

    // the gold put up is the party's pledge: it leaves the wallet, and comes back multiplied when the quest is won
    public void offerAccepted(int gold)
    {
        Adventure.it().getParty().getWallet().subtractGold(gold);
        m_security = gold;
        m_state = BlueQuestState.eBlueQuestDiscovered;
    }

    public void offerDeclined()
    {
        m_security = 0;
        m_state = BlueQuestState.eBlueQuestOutOfTime;
    }

    public int getReward()
    {
        // Example: 100 gold at a multiplier of 1.5 gives 150, and the int cast drops any fraction;
        // once the quest is completed, failed or declined the security is 0, so the reward is 0.
        return (int)(m_security * GlobalMembersBlueQuestStatus.s_securityMultiplier[m_difficulty]);
    }

    public void questCompleted()
    {
        m_security = 0;
        m_state = BlueQuestState.eBlueQuestOutOfTime;
    }

    public void questFailed()
    {
        m_security = 0;
        m_state = BlueQuestState.eBlueQuestOutOfTime;
    }
}
