/*
 * Runs the training-grounds screen, where the selected warrior pays gold to gain a level. refresh
 * works out the cost, taking off any training_cost_reduction talent, and enables the train button
 * only when the warrior is below the level cap, has enough XP and can pay. onTrainPressed charges
 * the gold, clears the previous results and calls processLevelUp. processLevelUp upgrades
 * abilities, rolls stat gains from the database into a cloned character sheet and queues each
 * change for display. gameUpdate then reveals the queued stat changes and new abilities one at a
 * time on a timer, driven by m_state.
 */
using System;
using UnityEngine;
using ExtensionMethods;

public class SettlementTrainingGrounds : SettlementLocationController
{
    private ELROREL.UILabel m_warriorName;//IBOutlet
    private ELROREL.UILabel m_warriorArchetype;//IBOutlet
    private WQImageView m_warriorPortrait;//IBOutlet
    private RGProgressView m_warriorProgressView;//IBOutlet
    private UIImageView m_goldIcon;//IBOutlet
    private ELROREL.UILabel m_goldRequiredLabel;//IBOutlet
    private ELROREL.UILabel m_levelUp;//IBOutlet
    private ELROREL.UIButton m_trainButton;//IBOutlet
    private ELROREL.UIButton m_giveXpButton;//IBOutlet

    //ability list
    private NSArray<TrainingStatRevealer> m_statRevealers;
    /// <summary>
    /// One display entry per stat change from the last level-up, each holding property_name,
    /// starting_value and finishing_value; entry i is shown on element i of m_statRevealers.
    /// </summary>
    private NSMutableArray<NSMutableDictionary> m_statModificationToShow;
    /// <summary>
    /// Index of the next entry in m_statModificationToShow to reveal; clearStatRevealers resets it
    /// to 0.
    /// </summary>
    private int m_currentlyShowing;


    private ELROREL.UIScrollView m_abilityViewer;//IBOutlet
    private ELROREL.UILabel m_noAbilityLabel;//IBOutlet

    /// <summary>
    /// Controllers created for revealed abilities, kept so that clearAbilityRevealers can remove
    /// their views again.
    /// </summary>
    private NSMutableArray<AbilityViewController> m_abilityViewControllers;
    /// <summary>
    /// Ability IDs gained in the last level-up, waiting for gameUpdate to reveal them.
    /// </summary>
    private NSMutableArray<int> m_abilitiesToShow;
    /// <summary>
    /// Number of entries of m_abilitiesToShow already revealed; it also sets the scroll position of
    /// the next one.
    /// </summary>
    private int m_currentlyShowingAbilities;



    /// <summary>
    /// Warrior type whose unit every method looks up in the party; onPush sets it from the
    /// settlement screen.
    /// </summary>
    private WQWarriorType m_currentWarrior;
    /// <summary>
    /// Gold price of the next level, recalculated by refresh and charged by onTrainPressed.
    /// </summary>
    private int m_goldRequired;
    
    //level up state
    private enum LevelUpState
    {
        eWaitingForLevelUp,
        eShowStatIncreases,
        eShowAbilityIncreases
    }

    /// <summary>
    /// Reveal phase: processLevelUp sets eShowStatIncreases, gameUpdate moves on to
    /// eShowAbilityIncreases when the stats are done, and goes back to eWaitingForLevelUp when the
    /// abilities are done.
    /// </summary>
    private LevelUpState m_state;

    /// <summary>
    /// Seconds to wait before gameUpdate reveals the next item. It acts only once this is below
    /// zero, so a value of 0 still costs one frame.
    /// </summary>
    private float m_delayTimer;



    /// <summary>
    /// Applies one level to the current warrior and queues what changed for gameUpdate to reveal;
    /// it expects the caller to have emptied both reveal lists first, as onTrainPressed does.
    /// </summary>
    public virtual void processLevelUp()
    {
        Unit warrior = Adventure.it().getParty().getWarriorUnit(m_currentWarrior);
        if (warrior == null)
            return;
        UnitMetadata meta = warrior.getMetadata();
        if (meta == null)
            return;

        int oldLevel = meta.getLevel();
        // newLevel is the stored level after this call; refresh displays a stored level n as n +
        // 1.
        int newLevel = oldLevel + 1;

        //magics
        if (m_currentWarrior == WQWarriorType.eWQWarriorArchMage && newLevel == 1)
        {
            // Reaching stored level 1 shows a one-off text event about the caster's power; the
            // Arch Mage uses different text keys from the two wizard types.
            NSMutableDictionary evt = GlobalMembersEventHelper.createShowTextLarge(Localisation.GetLocalisedString("JOURNAL_ENTRY_AM_POWER_NAME"), Localisation.GetLocalisedString("JOURNAL_AM_POWER_DESC"), Localisation.GetLocalisedString("LOC_OK"), 0);
            EventManager.it().requestEventChain(evt);
        }
        else if (m_currentWarrior == WQWarriorType.eWQWarriorGreyWizard || m_currentWarrior == WQWarriorType.eWQWarriorBrightWizard)
        {
            if (newLevel == 1)
            {
                NSMutableDictionary evt = GlobalMembersEventHelper.createShowTextLarge(Localisation.GetLocalisedString("JOURNAL_ENTRY_GW_POWER_NAME"), Localisation.GetLocalisedString("JOURNAL_GW_POWER_DESC"), Localisation.GetLocalisedString("LOC_OK"), 0);
                EventManager.it().requestEventChain(evt);
            }
        }

        // Runs before meta.levelUp, so upgradeSkills, which reads getLevel() + 1, looks up
        // newLevel.
        upgradeSkills();

        // Looks up which StatUp row the link table gives for this character at level newLevel + 1;
        // only row 0 of each result is read.
        string query = NSString.stringWithFormat("SELECT stat_up_id FROM linkCharacterStatUp WHERE character_id=%i AND level=%i", meta.getCSID(), newLevel + 1);
        SQLResult result = new SQLResult(Database.it().queryDatabase(query));

        int statUpID = result.intForColumn(0, "stat_up_id");
        query = NSString.stringWithFormat("SELECT * FROM StatUp WHERE id=%i", statUpID);
        SQLResult statUpResult = new SQLResult(Database.it().queryDatabase(query));

        // The new_skill column of the StatUp row flags whether this level grants an ability, and
        // any non-zero value counts as true.
        bool newAbility = !(statUpResult.intForColumn(0, "new_skill") == 0);

        // The no-ability label is shown only when this level grants nothing new.
        m_noAbilityLabel.alpha = newAbility ? 0.0f : 1.0f;

        if (newAbility == true)
        {
            //get the ability associated with this warrior type at this level.
            int abilityID = GlobalMembersAbilityHelper.GetWarriorNewAbility(warrior);

            //do we have an ability to show?
            if (abilityID > 0)
            {
                // Only a positive ID is granted and queued; for 0 or less nothing is shown, and
                // the label stays hidden because newAbility was true.
                meta.addAbility(abilityID, -1);
                m_abilitiesToShow.addObject(abilityID);

            }
        }

        // Rolls the dice for each stat column, installs the new character sheet and fills
        // m_statModificationToShow.
        processStatIncreases(statUpResult);

        meta.levelUp();

        // Starts the reveal sequence that gameUpdate runs.
        m_state = LevelUpState.eShowStatIncreases;

        AudioManager.it().playSFX("XP_LevelUp_1", eAudioChannel.eAudioChannelUI, false);

        int warriorType = (int)meta.getWarriorTypeID();
        int warriorLevel = meta.getLevel();
        int difficulty = (int)Adventure.it().getDifficulty();
        NSDictionary statDict = NSDictionary.dictionaryWithObjectsAndKeys(GlobalMembersMetaGameEnums.s_warriorTypeNames[warriorType], "warrior type", warriorLevel, "level", difficulty, "difficulty", null);
        
    }
    /// <summary>
    /// Handles the train button: it checks affordability and XP itself and returns without effect
    /// if either fails, then charges the gold and levels up.
    /// </summary>
    public virtual void onTrainPressed()
    {
        Unit warrior = Adventure.it().getParty().getWarriorUnit(m_currentWarrior);
        if (warrior == null)
            return;
        UnitMetadata meta = warrior.getMetadata();
        if (meta == null)
            return;


        if (!Wallet.canAfford(m_goldRequired))
            return;

        if (!meta.canLevelUp())
            return;

        m_noAbilityLabel.alpha = 0.0f;

        // Gold is taken before the level-up, using the amount refresh last computed, which is
        // already reduced by any talent.
        Adventure.it().getParty().getWallet().subtractGold(m_goldRequired);
        UnitTalentWithValue trainingReduction = (UnitTalentWithValue)warrior.getTalent("training_cost_reduction");
        if (trainingReduction != null)
        {
            // Tells the cost-reduction talent that its effect has been used.
            trainingReduction.onMechanicPerformed();
        }

        // Both reveal lists and their indices are reset before processLevelUp refills them, so
        // gameUpdate starts again from the first entry and old ability views are taken off the
        // screen.
        clearStatRevealers();
        clearAbilityRevealers();

        processLevelUp();

        // Recomputes the labels, the next cost and the button state for the new level.
        refresh();

    }
    /// <summary>
    /// Grants exactly the XP that getXPToNextLevel reports for the warrior, then refreshes; onPush
    /// hides this button.
    /// </summary>
    public virtual void onGiveXP()
    {
        Unit warrior = Adventure.it().getParty().getWarriorUnit(m_currentWarrior);
        if (warrior == null)
            return;
        UnitMetadata meta = warrior.getMetadata();
        if (meta == null)
            return;

        meta.addXP(GlobalMembersLevelHelper.getXPToNextLevel(meta));

        refresh();

    }

    /// <summary>
    /// Releases the outlets and lists. clearAbilityRevealers runs before m_abilityViewControllers
    /// is released, so the ability views leave the scroll view first.
    /// </summary>
    private void dealloc()
    {
        m_statRevealers.release();
        m_giveXpButton.release();
        m_trainButton.release();
        m_warriorName.release();
        m_warriorArchetype.release();
        m_warriorProgressView.release();
        m_warriorPortrait.release();
        m_goldIcon.release();
        m_goldRequiredLabel.release();
        m_levelUp.release();

        m_abilityViewer.release();

        m_statModificationToShow.release();

        clearAbilityRevealers();
        m_abilityViewControllers.release();
        m_abilitiesToShow.release();

        m_noAbilityLabel.release();

        base.dealloc();
    }

    /// <summary>
    /// Creates the reveal lists and zeroes the counters and the timer; m_state keeps its default
    /// value, eWaitingForLevelUp.
    /// </summary>
    public override object initSettlementLocation()
    {
        base.initSettlementLocation();

        if (this != null)
        {
            m_statModificationToShow = new NSMutableArray<NSMutableDictionary>();

            m_abilitiesToShow = new NSMutableArray<int>();
            m_abilityViewControllers = new NSMutableArray<AbilityViewController>();
            m_currentlyShowing = 0;
            m_currentlyShowingAbilities = 0;
            m_delayTimer = 0.0f;
        }
        return this;
    }

    public override void onPush()
    {
        base.onPush();

        m_giveXpButton.alpha = 0.0f;

        m_currentWarrior = SettlementScreen.it().getSelectedWarrior();
        // A large cost is set before refresh computes the real one; if refresh returns early
        // because the unit or its metadata is missing, this value stays.
        m_goldRequired = 9999999;
        m_noAbilityLabel.alpha = 0.0f;
        // Hides every stat revealer and empties the stat list, so the results of an earlier visit
        // are not shown.
        clearStatRevealers();
        refresh();

    }

    public override WQSettlementLocation getSettlementLocationID()
    {
        return WQSettlementLocation.eWQSettlementLocationTrainingGrounds;
    }
    /// <summary>
    /// Updates the labels for the current warrior, recalculates m_goldRequired and decides the
    /// state of the train button.
    /// </summary>
    private void refresh()
    {
        Unit warrior = Adventure.it().getParty().getWarriorUnit(m_currentWarrior);
        if (warrior == null)
            return;
        UnitMetadata meta = warrior.getMetadata();
        if (meta == null)
            return;


        m_warriorName.text = warrior.getName();
        // The header puts the localised level word, the stored level plus one and the archetype
        // into the format.
        m_warriorArchetype.text = NSString.stringWithFormat("% %i %", Localisation.GetLocalisedString("LOC_LEVEL"), meta.getLevel() + 1, meta.getArchetype());
        m_warriorProgressView.setForUnit(warrior);
        m_warriorPortrait.setImageID(meta.getCharacterIconID());

        // Example: a base cost of 100 with a talent value of 30 gives 70; with a value of 150 the
        // result is clamped to 0 and the label reads as free.
        m_goldRequired = GlobalMembersLevelHelper.getLevelUpCost(meta.getLevel());

        //check for cost reduction
        UnitTalentWithValue trainingReduction = (UnitTalentWithValue)warrior.getTalent("training_cost_reduction");
        if (trainingReduction != null)
        {
            m_goldRequired -= (int)trainingReduction.getValue();
            if (m_goldRequired < 0)
                m_goldRequired = 0;
        }

        if (m_goldRequired == 0)
            m_goldRequiredLabel.text = Localisation.GetLocalisedString("LOC_FREE_EXC");
        else
            m_goldRequiredLabel.text = m_goldRequired.stringValue();


        // The gold icon and label are shown by default and hidden again only in the max-level
        // branch.
        m_goldIcon.alpha = 1.0f;
        m_goldRequiredLabel.alpha = 1.0f;

        bool hasEnoughXP = meta.canLevelUp();
        // A stored level of 7 or more counts as the cap, which the header shows as level 8.
        bool isMaxLevel = meta.getLevel() >= 7;
        bool canAfford = Wallet.canAfford(m_goldRequired);
        // The branches are checked in order, so the cap message wins over the XP message and the
        // XP message wins over the gold one; the button is enabled only in the last branch.
        if (isMaxLevel)
        {
            //max/last level
            m_levelUp.text = Localisation.GetLocalisedString("WARRIOR_IS_AT_MAX_LEVEL");
            m_trainButton.enabled = false;
            m_trainButton.alpha = 0.5f;

            m_goldIcon.alpha = 0.0f;
            m_goldRequiredLabel.alpha = 0.0f;
        }
        else if (!hasEnoughXP)
        {
            // Example: a cap of 500 XP for the current level with 320 XP earned shows 180
            // required.
            int required = GlobalMembersLevelHelper.getMaxXPForLevel(meta.getLevel()) - meta.getXP();
            m_levelUp.text = NSString.stringWithFormat("% %i %", Localisation.GetLocalisedString("LOC_REQUIRES"), required, Localisation.GetLocalisedString("XP_TO_LEVEL_UP"));
            m_trainButton.enabled = false;
            m_trainButton.alpha = 0.5f;
        }
        else if (!canAfford)
        {
            m_levelUp.text = Localisation.GetLocalisedString("NEED_MORE_GOLD_TO_LEVEL_UP");
            m_trainButton.enabled = false;
            m_trainButton.alpha = 0.5f;
        }
        else
        {
            m_levelUp.text = Localisation.GetLocalisedString("LEVEL_UP");
            m_trainButton.enabled = true;
            m_trainButton.alpha = 1.0f;
        }

    }

    /// <summary>
    /// Builds a new character sheet from the warrior's unmodified properties and adds one dice roll
    /// per stat column of the StatUp row. It records each listed change for display and then
    /// installs the sheet on the warrior.
    /// </summary>
    private void processStatIncreases(SQLResult statUpResult)
    {
        Unit warrior = Adventure.it().getParty().getWarriorUnit(m_currentWarrior);
        if (warrior == null)
            return;
        UnitMetadata meta = warrior.getMetadata();
        if (meta == null)
            return;

        CharacterSheet clone = new CharacterSheet(warrior, null);

        // Copies the unmodified values of property indices 0 to 16, so the gains are added to base
        // values rather than to modified ones.
        for (int property = 0; property < 17; ++property)
        {
            clone.setProperty((eCharacterProperty)(property), warrior.getUnmodifiedProperty((eCharacterProperty)property));
        }

        // Every column of row 0 is tried; headers that getPropertyFromName does not know, such as
        // id, new_skill and power_store, give eCharacterPropertyLast and are skipped.
        for (int column = 0; column < statUpResult.getColumnCount(); ++column)
        {
            eCharacterProperty prop = getPropertyFromName(statUpResult.getColumnHeader(column));
            if (prop == eCharacterProperty.eCharacterPropertyLast)
                continue;
            // The cell holds a dice expression that DiceMaths rolls into a number.
            int gain = DiceMaths.it().getResultFromString(statUpResult.stringForColumnIndex(0, column), DiceRollMode.eDiceRollResult);

            //hack to fix bad wounds dice
            if (prop == eCharacterProperty.eMaxWounds && gain == 1)
            {
                // A wounds gain of exactly 1 is rolled once more, and the second result is kept
                // whatever it is.
                gain = DiceMaths.it().getResultFromString(statUpResult.stringForColumnIndex(0, column), DiceRollMode.eDiceRollResult);
            }

            // Zero gains are not listed, and neither are properties that getPropertyDisplayName
            // maps to null, such as damage dice, initiative, luck, willpower and wisdom, even
            // though they still change.
            if (gain != 0)
            {
                string statDisplayName = getPropertyDisplayName((int)prop);
                if (statDisplayName != null)
                {
                    NSMutableDictionary statDisplay = new NSMutableDictionary();

                    statDisplay.setObjectforKey(getPropertyDisplayName((int)prop), "property_name");
                    if (prop == eCharacterProperty.eUnpin || prop == eCharacterProperty.eBallisticSkill)
                    {
                        // These two stats are shown as 7 minus the stored value, so a rise in the
                        // stored value appears as a fall; for example, a stored 4 plus 1 is shown
                        // as 3 going to 2.
                        statDisplay.setObjectforKey((NSObject)(7 - clone.getProperty(prop)), "starting_value");
                        statDisplay.setObjectforKey((NSObject)(7 - (clone.getProperty(prop) + gain)), "finishing_value");
                    }
                    else
                    {
                        statDisplay.setObjectforKey((NSObject)clone.getProperty(prop), "starting_value");
                        statDisplay.setObjectforKey((NSObject)(clone.getProperty(prop) + gain), "finishing_value");
                    }

                    m_statModificationToShow.addObject(statDisplay);
                }
            }

            // The gain is added for every recognised column, including zero gains and unlisted
            // stats.
            clone.setProperty(prop, clone.getProperty(prop) + gain);

        }

        // Power store is rolled separately, and as with wounds a roll of 1 is rolled once more.
        int powerStore = DiceMaths.it().getResultFromString(statUpResult.stringForColumn(0, "power_store"), DiceRollMode.eDiceRollResult);
        if (powerStore > 0)
        {
            if (powerStore == 1)
            {
                powerStore = DiceMaths.it().getResultFromString(statUpResult.stringForColumn(0, "power_store"), DiceRollMode.eDiceRollResult);
            }
            // Takes effect only if the warrior has the powerstore talent, and it raises that
            // talent's max power directly rather than the sheet; for example, 3 plus a roll of 2
            // is listed as 3 to 5.
            UnitTalentPowerStore powerStoreTalent = (UnitTalentPowerStore)warrior.getTalent("powerstore");
            if (powerStoreTalent != null)
            {
                int originalPower = powerStoreTalent.getMaxPower();
                int finishPower = originalPower + powerStore;
                powerStoreTalent.setMaxPower(finishPower);

                NSMutableDictionary powerStoreDisplay = new NSMutableDictionary();
                string powerStoreDisplayName = powerStoreTalent.getBaseDisplayName();
                if (powerStoreDisplayName == null || powerStoreDisplayName.Length == 0)
                    powerStoreDisplayName = Localisation.GetLocalisedString("LOC_POWER_STORE");

                powerStoreDisplay.setObjectforKey(powerStoreDisplayName, "property_name");
                powerStoreDisplay.setObjectforKey((NSObject)originalPower, "starting_value");
                powerStoreDisplay.setObjectforKey((NSObject)finishPower, "finishing_value");

                m_statModificationToShow.addObject(powerStoreDisplay);

            }
        }

        // Replaces the warrior's sheet with the clone, which now holds every gain.
        warrior.setCharacterSheet(clone);

        //get hit restore
        //should only be used with stat increase.. so gotta do it somewhere
        UnitTalentGetHit getHit = warrior.getGetHitTalent();
        getHit.setWounds(999999);//fully heal :)
    }

    /// <summary>
    /// Applies each ability upgrade listed for this character at level getLevel() + 1: a row with a
    /// non-zero old ability replaces it, and a row with 0 adds the new ability. If no rows come
    /// back, nothing changes.
    /// </summary>
    private void upgradeSkills()
    {
        Unit warrior = Adventure.it().getParty().getWarriorUnit(m_currentWarrior);
        if (warrior == null)
            return;
        UnitMetadata meta = warrior.getMetadata();
        if (meta == null)
            return;


        string query = NSString.stringWithFormat("SELECT old_ability_id, new_ability_id FROM linkAbilityUpgrades WHERE csid=%i AND level=%i", meta.getCSID(), meta.getLevel() + 1);
        SQLResult tableResult = new SQLResult(Database.it().queryDatabase(query));


        for (int rows = 0; rows < tableResult.getRowCount(); ++rows)
        {
            int oldAbility = tableResult.intForColumnIndex(rows, 0);
            int newAbility = tableResult.intForColumnIndex(rows, 1);
            if (oldAbility != 0)
            {
                meta.replaceAbility(oldAbility, newAbility);
            }
            else
            {
                meta.addAbility(newAbility, -1);
            }

        }
    }

    

    /// <summary>
    /// Advances the reveal sequence by at most one item per call once the delay has run out, and
    /// otherwise only counts the delay down.
    /// </summary>
    public override void gameUpdate(float timeDelta)
    {
        if (m_delayTimer < 0)
        {
            switch (m_state)
            {
                case LevelUpState.eWaitingForLevelUp:

                    break;
                case LevelUpState.eShowStatIncreases:
                    // Stops when every queued change is shown, or when there are more changes than
                    // revealer views, in which case the rest are never shown.
                    if (m_statModificationToShow.count() == m_currentlyShowing)
                    {
                        m_state = LevelUpState.eShowAbilityIncreases;
                        // Changing phase returns at once, so the next phase starts on the
                        // following call with no added delay.
                        return;
                    }
                    if (m_currentlyShowing >= m_statRevealers.count())
                    {
                        m_state = LevelUpState.eShowAbilityIncreases;
                        return;
                    }

                    // Entry i is shown on revealer i, which is filled in and faded in over half a
                    // second; the next one then waits one second.
                    NSMutableDictionary attributeDictionary = m_statModificationToShow.objectAtIndex(m_currentlyShowing);
                    TrainingStatRevealer revealer = m_statRevealers.objectAtIndex(m_currentlyShowing);

                    revealer.setupForStatwithValue1andValue2((string)attributeDictionary.objectForKey("property_name"), attributeDictionary.objectForKey("starting_value").intValue(), attributeDictionary.objectForKey("finishing_value").intValue());

                    UIView.animateWithDurationanimations(0.5f, () =>
                    	{
                    		revealer.alpha = 1.0f;
                    	});

                    //delay;
                    m_delayTimer = 1.0f;
                    m_currentlyShowing++;

                    break;
                case LevelUpState.eShowAbilityIncreases:
                    if (m_abilitiesToShow.count() == m_currentlyShowingAbilities)
                    {
                        // Once all abilities are shown, the screen goes back to waiting until the
                        // next training.
                        m_state = LevelUpState.eWaitingForLevelUp;
                        return;
                    }

                    int abilityID = m_abilitiesToShow.objectAtIndex(m_currentlyShowingAbilities);

                    // Each ability gets a new controller whose view is added to the scroll view;
                    // the content size grows by one view width per ability, and the offset moves
                    // to the newest one.
                    AbilityViewController view = (AbilityViewController)new AbilityViewController().initController();
                    m_abilityViewer.addSubview(view.view);
                    view.view.backgroundColor = UIColor.clearColor;

                    m_abilityViewControllers.addObject(view);
                    view.setForAbility(abilityID);

                    view.view.transform = CGAffineTransform.MakeTranslation(0.0f, m_currentlyShowingAbilities * view.view.frame.size.width);

                    m_abilityViewer.contentSize = CGSize.Make((m_currentlyShowingAbilities + 1) * view.view.frame.size.width, 0);
                    m_abilityViewer.contentOffset = new Vector2(m_currentlyShowingAbilities * view.view.frame.size.width, 0);

                    // The whole scroll view fades from hidden to visible for each new ability, and
                    // the next one waits half a second.
                    m_abilityViewer.alpha = 0.0f;
                    UIView.animateWithDurationanimations(0.5f, () =>
                    	{
                    		m_abilityViewer.alpha = 1.0f;
                    	});

                    m_delayTimer = 0.5f;
                    m_currentlyShowingAbilities++;

                    break;
                default:
                    break;
            }
        }
        else
        {
            m_delayTimer -= timeDelta;
        }
    }



    /// <summary>
    /// Resets the stat reveal index and list and hides every revealer view.
    /// </summary>
    private void clearStatRevealers()
    {
        m_currentlyShowing = 0;
        m_statModificationToShow.removeAllObjects();

        for (int rev = 0; rev < m_statRevealers.count(); ++rev)
        {
            m_statRevealers.objectAtIndex(rev).setAlpha(0.0f);
        }
    }

    /// <summary>
    /// Resets the ability reveal count and list, takes each revealed ability view out of its
    /// superview and drops the controllers.
    /// </summary>
    private void clearAbilityRevealers()
    {
        m_currentlyShowingAbilities = 0;
        m_abilitiesToShow.removeAllObjects();
        for (int rev = 0; rev < m_abilityViewControllers.count(); ++rev)
        {
            AbilityViewController controller = m_abilityViewControllers.objectAtIndex(rev);
            controller.view.removeFromSuperview();
        }

        m_abilityViewControllers.removeAllObjects();

    }

    /// <summary>
    /// Maps a StatUp column header to a character property, for example wounds to eMaxWounds and
    /// attack to eAttacks; any other header gives eCharacterPropertyLast, which
    /// processStatIncreases treats as skip.
    /// </summary>
    private eCharacterProperty getPropertyFromName(string name)
    {


        if (name.Equals("movement"))
            return eCharacterProperty.eMovement;
        else if (name.Equals("weapon_skill"))
            return eCharacterProperty.eWeaponSkill;
        else if (name.Equals("ballistic_skill"))
            return eCharacterProperty.eBallisticSkill;
        else if (name.Equals("strength"))
            return eCharacterProperty.eStrength;
        else if (name.Equals("damage_dice"))
            return eCharacterProperty.eDamageDice;
        else if (name.Equals("toughness"))
            return eCharacterProperty.eToughness;
        else if (name.Equals("wounds"))
            return eCharacterProperty.eMaxWounds;
        else if (name.Equals("initiative"))
            return eCharacterProperty.eInitiative;
        else if (name.Equals("attack"))
            return eCharacterProperty.eAttacks;
        else if (name.Equals("attack_ranged"))
            return eCharacterProperty.eRangedAttacks;
        else if (name.Equals("luck"))
            return eCharacterProperty.eLuck;
        else if (name.Equals("willpower"))
            return eCharacterProperty.eWillpower;
        else if (name.Equals("pinning"))
            return eCharacterProperty.eUnpin;
        else if (name.Equals("wisdom"))
            return eCharacterProperty.eWisdom;
        else
            return eCharacterProperty.eCharacterPropertyLast;
    }

    /// <summary>
    /// Returns the localised label for the nine properties that are listed after a level-up and
    /// null for the rest, which processStatIncreases then leaves off the list.
    /// </summary>
    private string getPropertyDisplayName(int propertyID)
    {
        switch ((eCharacterProperty)propertyID)
        {
            case eCharacterProperty.eMovement:
                return Localisation.GetLocalisedString("STAT_MOVE");
            case eCharacterProperty.eWeaponSkill:
                return Localisation.GetLocalisedString("STAT_WS");
            case eCharacterProperty.eBallisticSkill:
                return Localisation.GetLocalisedString("STAT_BS");
            case eCharacterProperty.eStrength:
                return Localisation.GetLocalisedString("STAT_STRENGTH");
            case eCharacterProperty.eToughness:
                return Localisation.GetLocalisedString("STAT_TOUGHNESS");
            case eCharacterProperty.eMaxWounds:
                return Localisation.GetLocalisedString("STAT_WOUNDS");
            case eCharacterProperty.eAttacks:
                return Localisation.GetLocalisedString("STAT_MELEE_ATTACKS");
            case eCharacterProperty.eRangedAttacks:
                return Localisation.GetLocalisedString("STAT_RANGED_ATTACKS");
            case eCharacterProperty.eUnpin:
                return Localisation.GetLocalisedString("STAT_PINNING");
            default:
                break;
        }
        return null;
    }
}
