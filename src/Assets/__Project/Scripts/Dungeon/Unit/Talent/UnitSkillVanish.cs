/*
 * Lets a unit vanish from the board for a while and come back to the tile it left, with an award
 * talent applied for a set number of turns. The skill is built from a game dictionary.
 * convertSQLDictionaryToGameDictionary fills it from columns p1 to p8, in the order that
 * getEditorExportDictionary describes. After onPush starts the cast animation, the first animation
 * event takes the unit off the board and applies the talent, and the second pops this state. The
 * vanished unit, its respawn tile and, in the shadow warrior mode, the saved per-stat targets stay
 * in fields until onDungeonStateChangedTo puts the unit back on a player-turn state change.
 */
using UnityEngine;
using ExtensionMethods;

public class UnitSkillVanish : IUnitSkillWithTarget
{
    /// <summary>
    /// Reads every setting from the game dictionary under the keys that
    /// convertSQLDictionaryToGameDictionary writes, plus recently_cast, which that converter does
    /// not write. shadow_warrior_special counts as on for any nonzero value.
    /// </summary>
    public UnitSkillVanish(NSMutableDictionary dict) : base(dict)
    {
        m_desiredRespawnTile = null;
        m_animation = (string)dict.objectForKey("animation");
        m_disappearEffectName = (string)dict.objectForKey("disappeareffect");
        m_reappearEffectName = (string)dict.objectForKey("reappeareffect");
        m_voidUnit = null;
        m_appliedTalent = null;
        m_triggered = false;
        m_talentAward = dict.objectForKey("talent_award").intValue();
        m_numberOfTurns = dict.objectForKey("no_turns").intValue();
        m_shadowWarriorVanishSpecialRules = !(dict.objectForKey("shadow_warrior_special").intValue() == 0);
        m_wasRecentlyCast = dict.objectForKey("recently_cast").boolValue();
        // The skill targets the caster itself, and isValidTarget accepts only the owner, so
        // getTarget() and getOwner() are the same unit in onAnimationEvent.
        setTargettingType(eTargettingType.eTargettingSelf);

        // An empty effect name becomes null. onAnimationEvent and onDungeonStateChangedTo test for
        // null to skip both the effect and its teleport sound.
        if (m_disappearEffectName.Length == 0)
        {
            m_disappearEffectName = null;
        }
        if (m_reappearEffectName.Length == 0)
        {
            m_reappearEffectName = null;
        }

        // Clears one slot per character stat. Only the movement, attacks and ranged attacks slots
        // are filled later, in the shadow warrior path.
        for (uint i = 0; i < (uint)eCharacterProperty.eMaxCharacterStat; ++i)
        {
            m_targetValues[i] = 0;
        }
    }
    
    /// <summary>
    /// The tile the unit stood on when it vanished. If that tile is occupied at respawn time, it
    /// may be swapped for a random empty tile in the same room. It is set and cleared together with
    /// m_voidUnit.
    /// </summary>
    private DungeonTile m_desiredRespawnTile;

    private string m_animation;
    private string m_disappearEffectName;
    private string m_reappearEffectName;

    /// <summary>
    /// The unit currently off the board because of this skill, or null. While it is set,
    /// canBeTriggered returns false and onDungeonStateChangedTo tries to respawn it.
    /// </summary>
    private Unit m_voidUnit;
    /// <summary>
    /// The talent created in the shadow warrior mode, whose movement and attack modifiers are
    /// raised when the unit reappears. It is null in the default mode and after those modifiers
    /// have been set.
    /// </summary>
    private UnitTalentStatModifier m_appliedTalent;

    /// <summary>
    /// A static initializer that passes the name "vanish" and the create, export and conversion
    /// functions to IUnitTalentRegistrar when the type is initialised.
    /// </summary>
    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
	
    /// <summary>
    /// False until the first animation event after onPush. It picks which half of onAnimationEvent
    /// runs.
    /// </summary>
    private bool m_triggered;

    /// <summary>
    /// Per-stat values to restore on reappearance in the shadow warrior mode, indexed by
    /// eCharacterProperty.
    /// </summary>
    private int[] m_targetValues = new int[(int)eCharacterProperty.eMaxCharacterStat];

    private int m_talentAward;
    private int m_numberOfTurns;

    private bool m_shadowWarriorVanishSpecialRules;

    /// <summary>
    /// Blocks canBeTriggered. It is set when the unit reappears and cleared on the next player-turn
    /// state change, so the skill cannot be cast again on the turn the unit comes back.
    /// </summary>
    private bool m_wasRecentlyCast;
	
    #region STRICTEDITORFUNCTIONSDONOTMODIFY
    /// <summary>
    /// Describes the skill's parameters for the editor. It builds a "required" table of eight
    /// entries keyed by their index as a string ("0" to "7"); each entry has a label, tooltip, type
    /// code and pindex. The "optional" table is left empty. The order lines up with
    /// convertSQLDictionaryToGameDictionary: pindex n is read back from column p(n+1).
    /// </summary>
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary rootDict = new NSMutableDictionary();

        rootDict.setObjectforKey(getNameStatic(), "name");
        int entry = (int)0;
        NSMutableDictionary requiredParams = new NSMutableDictionary();
        {
            NSMutableDictionary tempDict = new NSMutableDictionary();
            tempDict.setObjectforKey("Animation", "name");
            tempDict.setObjectforKey("", "tooltip");
            tempDict.setObjectforKey(NSNumber.numberWithInt(2), "type");
            tempDict.setObjectforKey(NSNumber.numberWithInt(entry), "pindex");
            tempDict.setObjectforKey("", "sql");
            requiredParams.setObjectforKey(tempDict, NSNumber.numberWithInt(entry).stringValue());
            ++entry;
        }

        {
            NSMutableDictionary tempDict = new NSMutableDictionary();
            tempDict.setObjectforKey("Target effect", "name");
            tempDict.setObjectforKey("eg 'target'", "tooltip");
            tempDict.setObjectforKey(NSNumber.numberWithInt(2), "type");
            tempDict.setObjectforKey(NSNumber.numberWithInt(entry), "pindex");
            tempDict.setObjectforKey("", "sql");
            requiredParams.setObjectforKey(tempDict, NSNumber.numberWithInt(entry).stringValue());
            ++entry;
        }

        {
            NSMutableDictionary tempDict = new NSMutableDictionary();
            tempDict.setObjectforKey("Selected target effect", "name");
            tempDict.setObjectforKey("eg 'targetbright'", "tooltip");
            tempDict.setObjectforKey(NSNumber.numberWithInt(2), "type");
            tempDict.setObjectforKey(NSNumber.numberWithInt(entry), "pindex");
            tempDict.setObjectforKey("", "sql");
            requiredParams.setObjectforKey(tempDict, NSNumber.numberWithInt(entry).stringValue());
            ++entry;
        }

        {
            // pindex 3 is read back from p4 as talent_award, the ID of the talent applied when the
            // unit vanishes.
            NSMutableDictionary tempDict = new NSMutableDictionary();
            tempDict.setObjectforKey("Talent Award", "name");
            tempDict.setObjectforKey("talent id to award", "tooltip");
            tempDict.setObjectforKey(NSNumber.numberWithInt(0), "type");
            tempDict.setObjectforKey(NSNumber.numberWithInt(entry), "pindex");
            tempDict.setObjectforKey("", "sql");
            requiredParams.setObjectforKey(tempDict, NSNumber.numberWithInt(entry).stringValue());
            ++entry;
        }

        {
            NSMutableDictionary tempDict = new NSMutableDictionary();
            tempDict.setObjectforKey("Disappear effect", "name");
            tempDict.setObjectforKey("eg 'void_disappear'", "tooltip");
            tempDict.setObjectforKey(NSNumber.numberWithInt(2), "type");
            tempDict.setObjectforKey(NSNumber.numberWithInt(entry), "pindex");
            tempDict.setObjectforKey("", "sql");
            requiredParams.setObjectforKey(tempDict, NSNumber.numberWithInt(entry).stringValue());
            ++entry;
        }

        {
            NSMutableDictionary tempDict = new NSMutableDictionary();
            tempDict.setObjectforKey("Reappear effect", "name");
            tempDict.setObjectforKey("eg 'void_reappear'", "tooltip");
            tempDict.setObjectforKey(NSNumber.numberWithInt(2), "type");
            tempDict.setObjectforKey(NSNumber.numberWithInt(entry), "pindex");
            tempDict.setObjectforKey("", "sql");
            requiredParams.setObjectforKey(tempDict, NSNumber.numberWithInt(entry).stringValue());
            ++entry;
        }

        {
            // pindex 6 is read from p7 as no_turns, the number of turns passed along when the
            // award talent is added.
            NSMutableDictionary tempDict = new NSMutableDictionary();
            tempDict.setObjectforKey("No of Turns", "name");
            tempDict.setObjectforKey("no of turns talent award lasts", "tooltip");
            tempDict.setObjectforKey(NSNumber.numberWithInt(0), "type");
            tempDict.setObjectforKey(NSNumber.numberWithInt(entry), "pindex");
            tempDict.setObjectforKey("", "sql");
            requiredParams.setObjectforKey(tempDict, NSNumber.numberWithInt(entry).stringValue());
            ++entry;
        }

        {
            // pindex 7 is read from p8. The constructor treats any nonzero value as turning the
            // shadow warrior rules on.
            NSMutableDictionary tempDict = new NSMutableDictionary();
            tempDict.setObjectforKey("Shadow Warrior Vanish", "name");
            tempDict.setObjectforKey("shadow warrior vanish special rules", "tooltip");
            tempDict.setObjectforKey(NSNumber.numberWithInt(0), "type");
            tempDict.setObjectforKey(NSNumber.numberWithInt(entry), "pindex");
            tempDict.setObjectforKey("", "sql");
            requiredParams.setObjectforKey(tempDict, NSNumber.numberWithInt(entry).stringValue());
            ++entry;
        }

        rootDict.setObjectforKey(requiredParams, "required");
        NSMutableDictionary optionalParams = new NSMutableDictionary();
        rootDict.setObjectforKey(optionalParams, "optional");
        return rootDict;
    }

    /// <summary>
    /// Maps a database row to the keys the constructor reads. id, and the column named by
    /// typeIdentifier, become id and type. Columns p1 to p8 then go in turn to animation,
    /// targeteffect, selectedtargeteffect, talent_award, disappeareffect, reappeareffect, no_turns
    /// and shadow_warrior_special. A missing column leaves its key out of the result.
    /// </summary>
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary dataOut = new NSMutableDictionary();
        object idNum = sql.objectForKey("id");
        if (idNum != null)
        {
            dataOut.setObjectforKey(idNum, "id");
        }

        object typeString = sql.objectForKey(typeIdentifier);
        if (typeString != null)
        {
            dataOut.setObjectforKey(typeString, "type");
        }

        // count steps through the column names. It starts at p1 and is raised by one before each
        // lookup.
        int count = 1;
        NSObject animation = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", count));
        if (animation != null)
        {
            dataOut.setObjectforKey(animation, "animation");
        }

        ++count;
        NSObject targetEffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", count));
        if (targetEffect != null)
        {
            dataOut.setObjectforKey(targetEffect, "targeteffect");
        }

        ++count;
        NSObject selectedTargetEffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", count));
        if (selectedTargetEffect != null)
        {
            dataOut.setObjectforKey(selectedTargetEffect, "selectedtargeteffect");
        }

        ++count;
        NSObject talentAward = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", count));
        if (talentAward != null)
        {
            dataOut.setObjectforKey(talentAward, "talent_award");
        }

        ++count;
        NSObject disappearEffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", count));
        if (disappearEffect != null)
        {
            dataOut.setObjectforKey(disappearEffect, "disappeareffect");
        }

        ++count;
        NSObject reappearEffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", count));
        if (reappearEffect != null)
        {
            dataOut.setObjectforKey(reappearEffect, "reappeareffect");
        }

        ++count;
        NSObject numTurnsEffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", count));
        if (numTurnsEffect != null)
        {
            dataOut.setObjectforKey(numTurnsEffect, "no_turns");
        }

        ++count;
        NSObject svSpecial = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", count));
        if (svSpecial != null)
        {
            dataOut.setObjectforKey(svSpecial, "shadow_warrior_special");
        }

        ++count;
        return dataOut;
    }

    /// <summary>
    /// The factory handed to the registrar. It builds the skill from a converted game dictionary.
    /// </summary>
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitSkillVanish(dict);
    }

    public static string getNameStatic()
    {
        return "vanish";
    }
    #endregion

    #region IUNITSTATEIMPL
    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }

    /// <summary>
    /// Answers true for "vanish" and otherwise defers to IUnitTalentRespondsToIUnitTalent.
    /// </summary>
    public override bool respondsToIUnitTalent(string typeName)
    {
        if (typeName.Equals(getNameStatic()))
        {
            return true;
        }
        else
        {
            return IUnitTalentRespondsToIUnitTalent(typeName);
        }
    }

    //called when the object needs to delete itself
    public override void Dispose()
    {
        base.Dispose();
    }
    #endregion

    #region IUNITSKILLIMPL
    /// <summary>
    /// The vanish always lands; there is no hit roll.
    /// </summary>
    public override float getPercentageChanceToHitTarget()
    {
        return 100.0f;
    }

    /// <summary>
    /// Runs twice per cast. The first event, with m_triggered false, takes the unit off the board,
    /// records where it stood and applies the award talent. The second event pops this state off
    /// the owner. onPush resets m_triggered, so each cast starts with the first half.
    /// onMechanicPerformed is called in both halves.
    /// </summary>
    public override void onAnimationEvent(AnimationEvent eventVar)
    {
        if (m_triggered)
        {
            getOwner().popState(this);
            onMechanicPerformed();
        }
        else
        {
            m_triggered = true;
            StandST unitStand = (StandST)getTarget().getStand();
            // The remembered respawn spot; onDungeonStateChangedTo tries this tile first.
            m_desiredRespawnTile = unitStand.getTile();
             
            m_voidUnit = getTarget();
			
            if (m_disappearEffectName != null)
            {
                EffectManager.it().triggerTemporaryEffect(m_disappearEffectName, getTarget().getTransform());

                //Audio
                AudioManager.it().playSFXAtPosition(GlobalMembersMetaGameEnums.s_spell_teleport, eAudioChannel.eAudioChannelCombat, getTarget().getPosition(), false);
            }
			
            // Clears any pin on the unit's move talent and stands the unit up before it leaves the
            // board.
            IUnitSkillMove moveTalent = (IUnitSkillMove)getTarget().getTalent(IUnitSkillMove.getNameStatic());
            if(moveTalent != null)
            {
                moveTalent.setPinned(false);
            }
			
            if (!getTarget().isStanding())
                getTarget().standUp();
			
            getTarget().removeFromBoard();

            // Shadow warrior mode builds the award talent here rather than through the helper.
            // That lets its movement, attacks and ranged attacks modifiers be turned into saved
            // targets.
            if(m_shadowWarriorVanishSpecialRules)
            {
                NSDictionary talentDict = TalentManager.it().getDictionaryForTalentWithID(m_talentAward);
                NSMutableDictionary targetDict = talentDict.copyMutableDeep();

                IUnitTalent talentCreated = UnitTalentFactory.it().createObject(targetDict);
                m_appliedTalent = (UnitTalentStatModifier)talentCreated;

                // Each target is what the owner has left of that stat times the talent's modifier
                // for it. For example, 3 steps remaining and a movement modifier of 2 store 6; 1
                // attack left and an attacks modifier of 2 store 2.
                m_targetValues[(int)eCharacterProperty.eMovement] = getOwner().getStepsRemaining()*((m_appliedTalent.getStringPropertyModifier(eCharacterProperty.eMovement)).intValue());
                m_targetValues[(int)eCharacterProperty.eAttacks] = getOwner().getAttacksRemaining() * ((m_appliedTalent.getStringPropertyModifier(eCharacterProperty.eAttacks)).intValue());
                m_targetValues[(int)eCharacterProperty.eRangedAttacks] = getOwner().getRangedAttacksRemaining() * ((m_appliedTalent.getStringPropertyModifier(eCharacterProperty.eRangedAttacks)).intValue());

                // The three modifiers are zeroed before the talent is added, so it changes none of
                // these stats while the unit is away. onDungeonStateChangedTo sets them from the
                // saved targets when the unit returns.
                m_appliedTalent.setPropertyModifier(eCharacterProperty.eMovement, 0);
                m_appliedTalent.setPropertyModifier(eCharacterProperty.eAttacks, 0);
                m_appliedTalent.setPropertyModifier(eCharacterProperty.eRangedAttacks, 0);

                m_appliedTalent.getDictionary().setObjectforKey(true, "noupdate");

                talentCreated.addToUnitTemporary(m_voidUnit, DungeonStatePlayerTurn.getNameStatic(), m_numberOfTurns);
            }
            else
            {
                // In the default mode the helper creates the talent with ID m_talentAward and adds
                // it temporarily with the same state name and turn count.
                GlobalMembersDungeonHelper.createAndAddTalentToUnitTemporary(m_voidUnit, m_talentAward, DungeonStatePlayerTurn.getNameStatic(), m_numberOfTurns);
            }

            onMechanicPerformed();
        }
    }

    /// <summary>
    /// The skill is usable only when all of these hold: no unit is vanished, the recently-cast
    /// block is off, and the dungeon reports idle but not idling. The owner must also be standing,
    /// its one-time use must not be spent, and any linked item must have a remaining-use count
    /// other than 0.
    /// </summary>
    public override bool canBeTriggered()
    {
        return (m_voidUnit == null &&
            !m_wasRecentlyCast &&
            Dungeon.it().isIdle() &&
            !Dungeon.it().isIdling() &&
            getOwner().isStanding() && !getHasBeenOneTimeUsed() &&
            (getItemInstance() == null || getItemInstance().getNumUsesRemaining() != 0)
        );
    }

    /// <summary>
    /// Caches the same animation that onPush later requests, before the base shows the options.
    /// </summary>
    public override void startDisplayingOptions()
    {
        getOwner().cacheAnimation(m_animation);
        base.startDisplayingOptions();
    }

    /// <summary>
    /// Starts the cast animation, whose events drive onAnimationEvent. It also resets m_triggered
    /// so the first event takes the vanish path.
    /// </summary>
    public override void onPush()
    {
        base.onPush();
        getOwner().requestAnimation(m_animation, false);
        m_triggered = false;
    }

    /// <summary>
    /// On the power phase, a vanished unit gets its steps remaining reset to its movement property.
    /// On the player-turn state, the recently-cast flag is cleared and a vanished unit is put back.
    /// Every other state returns right after the power-phase check.
    /// </summary>
    public override void onDungeonStateChangedTo(string stateName)
    {
        base.onDungeonStateChangedTo(stateName);
		
        if (m_voidUnit != null && stateName == DungeonStatePowerPhase.getNameStatic())
        {
            m_voidUnit.setStepsRemaining(m_voidUnit.getProperty(eCharacterProperty.eMovement));
        }
		
        if (stateName != DungeonStatePlayerTurn.getNameStatic())
            return;

        // This is cleared before the respawn below sets it again. So the block lasts until the
        // player-turn change after the one on which the unit reappears.
        if(m_wasRecentlyCast)
        {
            m_wasRecentlyCast = false;
        }
		
        if (m_voidUnit == null)
            return;
			
        // If another unit now stands on the old tile, a random empty tile in the same room is used
        // instead. If the room has none, the occupied tile is kept and the placement below is
        // skipped. The unit then stays vanished and retries on the next player turn.
        if (m_desiredRespawnTile != null)
            {
                if (m_desiredRespawnTile.getUnit() != null)
                {
                DungeonTile tile = m_desiredRespawnTile.getRoom().getRandomEmptyTile();
                    if (tile != null)
                    {
                        m_desiredRespawnTile = tile;
                    }
                }
            }
			
            if (m_desiredRespawnTile != null && m_desiredRespawnTile.getUnit() == null)
            {
                StandST unitStand = (StandST)m_voidUnit.getStand();

                unitStand.placeOnBoard(m_desiredRespawnTile);
				
                // Reappearing in a collapsed room kills the unit at once and then runs the
                // dungeon-defeat check.
                if(m_desiredRespawnTile.getRoom().getCollapsed())
                {
                    (m_voidUnit.getGetHitTalent()).killUnit(null, false);
                    GlobalMembersDungeonHelper.checkForDungeonDefeated();
                }
                else
                {
                    if (m_reappearEffectName != null)
                    {
                        EffectManager.it().triggerTemporaryEffect(m_reappearEffectName, m_voidUnit.getTransform());

                        //Audio
                        AudioManager.it().playSFXAtPosition(GlobalMembersMetaGameEnums.s_spell_teleport, eAudioChannel.eAudioChannelCombat, m_voidUnit.getPosition(), false);
                    }
					
                    // In shadow warrior mode, each modifier is raised just enough to reach its
                    // saved target, then the remaining count is set to that target. For example, a
                    // movement target of 6 with a movement property of 4 sets the modifier to 2
                    // and steps remaining to 6. With a property of 7, the modifier stays 0 and
                    // steps remaining is still set to 6.
                    if(m_appliedTalent != null)
                    {
                        Unit owner = m_appliedTalent.getOwner();
                        if(owner.getProperty(eCharacterProperty.eMovement) < m_targetValues[(int)eCharacterProperty.eMovement])
                        {
                            m_appliedTalent.setPropertyModifier(eCharacterProperty.eMovement, 
                                    m_targetValues[(int)eCharacterProperty.eMovement] - owner.getProperty(eCharacterProperty.eMovement));
                        }

                        owner.setStepsRemaining(m_targetValues[(int)eCharacterProperty.eMovement]);

                        if(owner.getProperty(eCharacterProperty.eAttacks) < m_targetValues[(int)eCharacterProperty.eAttacks])
                        {
                            m_appliedTalent.setPropertyModifier(eCharacterProperty.eAttacks, 
                                    m_targetValues[(int)eCharacterProperty.eAttacks] - owner.getProperty(eCharacterProperty.eAttacks));
                        }
                        owner.setAttacksRemaining(m_targetValues[(int)eCharacterProperty.eAttacks]);

                            if(owner.getProperty(eCharacterProperty.eRangedAttacks) < m_targetValues[(int)eCharacterProperty.eRangedAttacks])
                            {
                                m_appliedTalent.setPropertyModifier(eCharacterProperty.eRangedAttacks, 
                                        m_targetValues[(int)eCharacterProperty.eRangedAttacks] - owner.getProperty(eCharacterProperty.eRangedAttacks));
                            }
                        owner.setRangedAttacksRemaining(m_targetValues[(int)eCharacterProperty.eRangedAttacks]);
                        m_appliedTalent = null;
                    }
                }
			
                // This runs only when the unit was placed. It clears the vanish state and starts
                // the recently-cast block.
                m_desiredRespawnTile = null;
                m_voidUnit = null;
                m_wasRecentlyCast = true;
            }
        
    }
    
    /// <summary>
    /// Only the owner itself is a valid target, and only while it is alive and standing.
    /// </summary>
    protected override bool isValidTarget(Unit target)
    {
        return (target == getOwner() && target.isAlive() && target.isStanding());
    }
    #endregion
}
