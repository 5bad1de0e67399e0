/*
 * Runs the shrine screen, where the selected warrior can receive a one-time blessing for 75 gold.
 * onPush shows the price and enables the button only when the party can afford it. onActionPressed
 * marks the warrior as blessed and rolls a six-sided outcome that decides how many further rolls
 * are made. Each of those rolls may request a talent event for the Trollslayer, and every result
 * is reported through text events requested from the event manager.
 */
using ExtensionMethods;
	


public class SettlementTrollslayerShrine : SettlementLocationController
{
    private ELROREL.UILabel m_warriorName;//IBOutlet
    private ELROREL.UILabel m_warriorArchetype;//IBOutlet
    private WQImageView m_warriorPortrait;//IBOutlet
    private RGProgressView m_warriorProgressView;//IBOutlet
    private ELROREL.UILabel m_goldCost;//IBOutlet
    private ELROREL.UIButton m_actionButton;//IBOutlet



    /// <summary>
    /// A warrior who was already blessed only gets a message naming them, and nothing is charged.
    /// </summary>
    public virtual void onActionPressed(object sender)
    {
        WQWarriorType m_currentWarrior = SettlementScreen.it().getSelectedWarrior();
        Unit warrior = Adventure.it().getParty().getWarriorUnit(m_currentWarrior);
        if (warrior == null)
            return;
        UnitMetadata meta = warrior.getMetadata();
        if (meta == null)
            return;

        if (meta.hasReceivedBlessing() != 0)
        {
            EventManager.it().requestEventChain(GlobalMembersEventHelper.createShowTextLarge(Localisation.GetLocalisedString("SETTLEMENT_LOCATION_TROLLSLAYER_SHRINE"), NSString.stringWithFormat("% % %", Localisation.GetLocalisedString("TROLLSLAYER_SHRINE_01"), warrior.getName(), Localisation.GetLocalisedString("TROLLSLAYER_SHRINE_02")), Localisation.GetLocalisedString("LOC_OK"), 0));
            return;
        }

        EventManager.it().requestEventChain(GlobalMembersEventHelper.createSelectWarriorEvent(meta.getWarriorTypeID()));
        // The gold is taken and the blessing flag is set before any roll, so even a failed first
        // roll uses up the blessing.
        Adventure.it().getParty().getWallet().subtractGold(75);

        meta.setReceivedBlessing(true);

        int qualityTest = 0;
        // A roll of 0 (one in six) ends with a message and no further rolls, a roll of 1 gives one
        // attempt, and rolls 2 to 5 give two.
        int roll = RandomNumbers.NextNumber() % 6;
        if (roll == 0)
        {
            EventManager.it().requestEventChain(GlobalMembersEventHelper.createShowTextLarge(Localisation.GetLocalisedString("SETTLEMENT_LOCATION_TROLLSLAYER_SHRINE"), Localisation.GetLocalisedString("TROLLSLAYER_SHRINE_03"), Localisation.GetLocalisedString("LOC_OK"), 0));
        }
        else if (roll == 1)
        {
            EventManager.it().requestEventChain(GlobalMembersEventHelper.createShowTextLarge(Localisation.GetLocalisedString("SETTLEMENT_LOCATION_TROLLSLAYER_SHRINE"), Localisation.GetLocalisedString("TROLLSLAYER_SHRINE_04"), Localisation.GetLocalisedString("LOC_OK"), 0));
            qualityTest = 1;
        }
        else if (roll > 1)
        {
            EventManager.it().requestEventChain(GlobalMembersEventHelper.createShowTextLarge(Localisation.GetLocalisedString("SETTLEMENT_LOCATION_TROLLSLAYER_SHRINE"), Localisation.GetLocalisedString("TROLLSLAYER_SHRINE_05"), Localisation.GetLocalisedString("LOC_OK"), 0));
            qualityTest = 2;
        }

        if (qualityTest < 1)
            return;

        // The Trollslayer is selected before the talent events are requested.
        EventManager.it().requestEventChain(GlobalMembersEventHelper.createSelectWarriorEvent(WQWarriorType.eWQWarriorDwarfTrollslayer));

        int count;
        for (count = qualityTest; count > 0; --count)
        {

            // Each attempt rolls again: 0 or 1 shows a failure message, 2 or 3 picks talent 274 or
            // 275 with equal chance, and 4 or 5 gives talent 276. Each talent goes out as event
            // 100 with num_dungeons 1 and who_to_give_to 2.
            roll = RandomNumbers.NextNumber() % 6;

            if (roll > 1)
            {

                if (roll == 2 || roll == 3)
                {
                    int talentChoice = RandomNumbers.NextNumber() % 2;
                    int talentID = talentChoice != 0 ? 274 : 275;

                    NSMutableDictionary evt = EventManager.it().getEventDictionary(100);
                    evt.setObjectforKey((NSObject)talentID, "talent_id");
                    evt.setObjectforKey((NSObject)1, "num_dungeons");
                    evt.setObjectforKey((NSObject)2, "who_to_give_to");
                    EventManager.it().requestEventChain(evt);
                }
                else
                {
                    NSMutableDictionary evt = EventManager.it().getEventDictionary(100);
                    evt.setObjectforKey((NSObject)276, "talent_id");
                    evt.setObjectforKey((NSObject)1, "num_dungeons");
                    evt.setObjectforKey((NSObject)2, "who_to_give_to");
                    EventManager.it().requestEventChain(evt);
                }
            }
            else
            {
                EventManager.it().requestEventChain(GlobalMembersEventHelper.createShowTextLarge(Localisation.GetLocalisedString("SETTLEMENT_LOCATION_TROLLSLAYER_SHRINE"), Localisation.GetLocalisedString("TROLLSLAYER_SHRINE_06"), Localisation.GetLocalisedString("LOC_OK"), 0));
            }

        }

    }
    
    private void dealloc()
    {
        m_warriorName.release();
        m_warriorArchetype.release();
        m_warriorPortrait.release();
        m_warriorProgressView.release();
        m_actionButton.release();
        m_goldCost.release();


        base.dealloc();
    }

    public override object initSettlementLocation()
    {
        base.initSettlementLocation();

        if (this != null)
        {

        }
        return this;
    }

    public override WQSettlementLocation getSettlementLocationID()
    {
        return WQSettlementLocation.eWQSettlementLocationTrollslayerShrine;
    }
    /// <summary>
    /// The price and button state are set before the warrior lookup, so they are set even when no
    /// warrior is found; the name and progress are set before the metadata check.
    /// </summary>
    public override void onPush()
    {
        base.onPush();
        m_goldCost.text = (75).stringValue();

        bool success = Wallet.canAfford(75);
        m_actionButton.enabled = success;
        m_actionButton.alpha = success ? 1.0f : 0.5f;


        Unit warrior = Adventure.it().getParty().getWarriorUnit(SettlementScreen.it().getSelectedWarrior());
        if (warrior == null)
            return;
        m_warriorName.text = warrior.getName();
        m_warriorProgressView.setForUnit(warrior);

        UnitMetadata meta = warrior.getMetadata();
        if (meta == null)
            return;
        m_warriorArchetype.text = NSString.stringWithFormat("Level %i %", meta.getLevel() + 1, meta.getArchetype());
        m_warriorPortrait.setImageID(meta.getCharacterIconID());

    }
}
