/*
 * Lets a unit take a hurt unit of its own group off the board, spending power, and bring it back
 * later healed by a dice-rolled amount. Settings come from a game dictionary that
 * convertSQLDictionaryToGameDictionary builds from columns p1 to p6. After onPush starts the
 * animation, the first animation event removes the target and the second pops the state. The
 * target and its respawn tile stay in fields until onDungeonStateChangedTo places the target
 * again: on a player-turn state, or on combat completion when the target is not the owner.
 * prepareForSave and postLoadFixup carry those two fields across a save, and onOwnerDeath kills a
 * target that is still away.
 */
using UnityEngine;

public class UnitSkillVoidmaster : IUnitSkillWithTarget
{
    /// <summary>
    /// The converter always writes both effect keys, filling in "" when a column is missing. Here
    /// "" becomes null, so the effect and its sound are skipped.
    /// </summary>
    public UnitSkillVoidmaster(NSMutableDictionary dict) : base(dict)
    {
        m_desiredRespawnTile = null;
        m_animation = (string)dict.objectForKey("animation");
        // healamount is kept as a dice expression string. It is rolled for the owner only when the
        // unit reappears.
        m_healAmount = (string)dict.objectForKey("healamount");
        m_disappearEffectName = (string)dict.objectForKey("disappeareffect");
        m_reappearEffectName = (string)dict.objectForKey("reappeareffect");
        m_voidUnit = null;
        m_powerCost = 0;
        m_triggered = false;
        // Targets units of the owner's own group; isValidTarget narrows that further.
        setTargettingType(eTargettingType.eTargettingSameGroup);

        if (m_disappearEffectName.Length == 0)
        {
            m_disappearEffectName = null;
        }
        if (m_reappearEffectName.Length == 0)
        {
            m_reappearEffectName = null;
        }
    }
    
    /// <summary>
    /// The tile the target stood on when it was taken. It is set and cleared together with
    /// m_voidUnit, and prepareForSave relies on that pairing.
    /// </summary>
    private DungeonTile m_desiredRespawnTile;

    private string m_animation;
    private string m_healAmount;
    private string m_disappearEffectName;
    private string m_reappearEffectName;

    /// <summary>
    /// The target currently off the board, or null. While it is set, canBeTriggered returns false
    /// and the owner's death kills this unit.
    /// </summary>
    private Unit m_voidUnit;

    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
	
    private int m_powerCost;
    private bool m_triggered;
	
    #region STRICTEDITORFUNCTIONSDONOTMODIFY
    /// <summary>
    /// The editor description. Animation, heal amount and the two target effects are required, with
    /// pindex 0 to 3. The disappear and reappear effects are optional but keep counting, at pindex
    /// 4 and 5. That sequence lines up with columns p1 to p6 in
    /// convertSQLDictionaryToGameDictionary.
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
            tempDict.setObjectforKey("Heal Amount", "name");
            tempDict.setObjectforKey("", "tooltip");
            tempDict.setObjectforKey(NSNumber.numberWithInt(0), "type");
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

        rootDict.setObjectforKey(requiredParams, "required");
        NSMutableDictionary optionalParams = new NSMutableDictionary();
        {
            NSMutableDictionary tempDict = new NSMutableDictionary();
            tempDict.setObjectforKey("Disappear effect", "name");
            tempDict.setObjectforKey("eg 'void_disappear'", "tooltip");
            tempDict.setObjectforKey(NSNumber.numberWithInt(2), "type");
            tempDict.setObjectforKey(NSNumber.numberWithInt(entry), "pindex");
            tempDict.setObjectforKey("", "sql");
            optionalParams.setObjectforKey(tempDict, NSNumber.numberWithInt(entry).stringValue());
            ++entry;
        }

        {
            NSMutableDictionary tempDict = new NSMutableDictionary();
            tempDict.setObjectforKey("Reappear effect", "name");
            tempDict.setObjectforKey("eg 'void_reappear'", "tooltip");
            tempDict.setObjectforKey(NSNumber.numberWithInt(2), "type");
            tempDict.setObjectforKey(NSNumber.numberWithInt(entry), "pindex");
            tempDict.setObjectforKey("", "sql");
            optionalParams.setObjectforKey(tempDict, NSNumber.numberWithInt(entry).stringValue());
            ++entry;
        }

        rootDict.setObjectforKey(optionalParams, "optional");
        return rootDict;
    }

    /// <summary>
    /// Maps a database row to the keys the constructor reads. id, type and p1 to p4 are copied only
    /// when present. The disappear effect (p5) and reappear effect (p6) are always written, as ""
    /// when the column is missing or holds an empty string.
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

        int count = 1;
        NSObject animation = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", count));
        if (animation != null)
        {
            dataOut.setObjectforKey(animation, "animation");
        }

        ++count;
        NSObject healAmount = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", count));
        if (healAmount != null)
        {
            dataOut.setObjectforKey(healAmount, "healamount");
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
        NSObject disappearEffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", count));
        if (disappearEffect == null || (disappearEffect.GetObject() is string && disappearEffect.GetObject().Equals("")))
            disappearEffect = new NSObject("");
        dataOut.setObjectforKey(disappearEffect, "disappeareffect");

        ++count;
        NSObject reappearEffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", count));
        if (reappearEffect == null || (reappearEffect.GetObject() is string && reappearEffect.GetObject().Equals("")))
            reappearEffect = new NSObject("");
        dataOut.setObjectforKey(reappearEffect, "reappeareffect");

        ++count;
        return dataOut;
    }

    /// <summary>
    /// The factory handed to the registrar.
    /// </summary>
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitSkillVoidmaster(dict);
    }

    public static string getNameStatic()
    {
        return "voidmaster";
    }
    #endregion

    #region IUNITSTATEIMPL
    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }

    /// <summary>
    /// Answers true for "voidmaster" and otherwise defers to IUnitTalentRespondsToIUnitTalent.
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

    /// <summary>
    /// Saves the vanished target as its index in the owner's group, plus the respawn tile's x and y
    /// position. When nothing is vanished, it removes those keys so that postLoadFixup's
    /// missing-key check finds nothing to restore.
    /// </summary>
    public override void prepareForSave()
    {
        base.prepareForSave();

        if (m_voidUnit == null)
        {
            getDictionary().removeObjectForKey("voiduniti");
            getDictionary().removeObjectForKey("spawntilex");
            getDictionary().removeObjectForKey("spawntiley");
        }
        else
        {
            // A linear search by reference; i ends at the target's position in the group.
            int i = 0;
            UnitGroup group = getOwner().getOwner();
            for (int unitCount = group.getUnitCount(); i < unitCount; ++i)
            {
                Unit unit = group.getUnit(i);
                if (unit == m_voidUnit)
                    break;
            }

            getDictionary().setObjectforKey(NSNumber.numberWithInt(i), "voiduniti");
            getDictionary().setObjectforKey(NSNumber.numberWithFloat(m_desiredRespawnTile.getPosition().x), "spawntilex");
            getDictionary().setObjectforKey(NSNumber.numberWithFloat(m_desiredRespawnTile.getPosition().y), "spawntiley");
        }
    }

    /// <summary>
    /// Reverses prepareForSave. With no voiduniti key there is nothing to restore. Otherwise the
    /// unit is looked up by index in the owner's group, so the group must be in the same order as
    /// when it was saved. The tile is found from the stored x and y as a world position with z 0
    /// and w 1.
    /// </summary>
    public override void postLoadFixup()
    {
        DictionaryValueItem unitIndex = getDictionary().objectForKey("voiduniti");
        if (unitIndex == null)
        {
            return;
        }

        UnitGroup group = getOwner().getOwner();

        int index = unitIndex.intValue();
        m_voidUnit = group.getUnit(index);

        float x = getDictionary().objectForKey("spawntilex").floatValue();
        float y = getDictionary().objectForKey("spawntiley").floatValue();
        Vector4 position = new Vector4(x,y,0.0f,1.0f);
        m_desiredRespawnTile = Dungeon.it().getTileFromWorldPosition(position);
    }

    /// <summary>
    /// A target still away when the owner dies is killed, because respawning in
    /// onDungeonStateChangedTo needs a living owner. Both fields are then cleared before the base
    /// handling runs.
    /// </summary>
    public override void onOwnerDeath()
    {
        if( m_voidUnit != null )
        {
            UnitTalentGetHit getHit = m_voidUnit.getGetHitTalent();
            if ( getHit != null )
                getHit.killUnit(null, false);
        }
        
        m_desiredRespawnTile = null;
        m_voidUnit = null;
        base.onOwnerDeath();
    }
    #endregion

    #region IUNITSKILLIMPL
    /// <summary>
    /// The skill always lands; there is no hit roll.
    /// </summary>
    public override float getPercentageChanceToHitTarget()
    {
            return 100.0f;
    }

    /// <summary>
    /// Runs twice per cast, like a toggle that onPush resets. The first event pays the power cost
    /// and takes the target off the board. The second pops this state and calls
    /// onMechanicPerformed.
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
			
            // Power is spent at the moment the target vanishes, using the cost the helper gives
            // for this owner and talent ID. An owner without a power store pays nothing.
            UnitTalentPowerStore powerTalent = (UnitTalentPowerStore)getOwner().getTalent(UnitTalentPowerStore.getNameStatic());
            if (powerTalent != null)
            {
                powerTalent.spendPower(GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID()));
            }
			
            StandST unitStand = ((StandST)getTarget().getStand());

            // Remembers where the target stood and keeps the target as the vanished unit; both are
            // read back when it reappears.
            m_desiredRespawnTile = unitStand.getTile();
			
            m_voidUnit = getTarget();
			
            if (m_disappearEffectName != null)
            {
                EffectManager.it().triggerTemporaryEffect(m_disappearEffectName, getTarget().getTransform());

                //Audio
                AudioManager.it().playSFXAtPosition(GlobalMembersMetaGameEnums.s_spell_teleport, eAudioChannel.eAudioChannelCombat, getTarget().getPosition(), false);
            }
			
            // Clears any pin on the target's move talent and stands it up before it leaves.
            IUnitSkillMove moveTalent = (IUnitSkillMove)getTarget().getTalent(IUnitSkillMove.getNameStatic());
            if(moveTalent != null)
            {
                moveTalent.setPinned(false);
            }
			
            if (!getTarget().isStanding())
                getTarget().standUp();
			
            // Every breakable stat modifier on the target is removed permanently and disposed
            // before the target leaves the board, so it comes back without them.
            UnitTalentList statList = new UnitTalentList();
            getTarget().getTalentList(UnitTalentStatModifierBreakable.getNameStatic(), statList);
            foreach (IUnitTalent t in statList)
            {
                t.removeFromUnitPermanent();
                if (t != null)
                    t.Dispose();
            }				
			
            getTarget().removeFromBoard();
        }
    }

    /// <summary>
    /// The skill needs enough power for this talent's cost, the base checks and no unit already
    /// away. The group is then scanned from the last unit down, returning true at the first placed
    /// unit whose wounds are below its maximum.
    /// </summary>
    public override bool canBeTriggered()
    {
        if(!GlobalMembersDungeonHelper.unitHasPower(getOwner(), GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID())) ||
        !base.canBeTriggered() || m_voidUnit != null )
        {
            return false;
        }
        
        UnitGroup group = getOwner().getOwner();
        for (int i = group.getUnitCount(); i-- > 0; )
        {
            Unit unit = group.getUnit(i);
            if (unit.isPlaced() && unit.getWounds() < unit.getProperty(eCharacterProperty.eMaxWounds))
                return true;
        }
		
        return false;
    }

    public override void startDisplayingOptions()
    {
        // Caches the same animation that onPush later requests.
        getOwner().cacheAnimation(m_animation);
        base.startDisplayingOptions();
    }

    public override void onPush()
    {
        // Starts the cast animation and resets m_triggered so the first event takes the vanish
        // path.
        base.onPush();
        getOwner().requestAnimation(m_animation, false);
        m_triggered = false;
    }

    /// <summary>
    /// On the power phase, a vanished unit's steps remaining are reset to its movement. On any
    /// other state, if the owner is alive, the unit comes back on the player-turn state, or on
    /// combat completion when it is not the owner.
    /// </summary>
    public override void onDungeonStateChangedTo(string stateName)
    {
        base.onDungeonStateChangedTo(stateName);
		
        if (m_voidUnit != null && stateName == DungeonStatePowerPhase.getNameStatic())
        {
            m_voidUnit.setStepsRemaining(m_voidUnit.getProperty(eCharacterProperty.eMovement));
        }
        else if (m_voidUnit != null && getOwner().isAlive())
        {
            if (stateName == DungeonStatePlayerTurn.getNameStatic() ||
                (m_voidUnit != getOwner() &&
                 stateName == DungeonStateCombatComplete.getNameStatic()))
            {
                if (m_desiredRespawnTile == null)
                    return;
				
                // An occupied tile is swapped for a random empty one in the same room. With no
                // empty tile, the check below fails and the unit stays away until the next
                // qualifying state.
                if (m_desiredRespawnTile.getUnit() != null)
                {
                    DungeonTile tile = m_desiredRespawnTile.getRoom().getRandomEmptyTile();
                    if (tile != null)
                    {
                        m_desiredRespawnTile = tile;
                    }
                }
				
                if (m_desiredRespawnTile.getUnit() == null)
                {
                    StandST unitStand = (StandST)m_voidUnit.getStand();

                    unitStand.placeOnBoard(m_desiredRespawnTile);
					
                    if (m_reappearEffectName != null)
                    {
                        EffectManager.it().triggerTemporaryEffect(m_reappearEffectName, m_voidUnit.getTransform());

                        //Audio
                        AudioManager.it().playSFXAtPosition(GlobalMembersMetaGameEnums.s_spell_teleport, eAudioChannel.eAudioChannelCombat, m_voidUnit.getPosition(), false);
                    }
					
                    // heal the unit and report in combat
                    int desiredHeal = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_healAmount, DiceRollMode.eDiceRollResult);
                    // The heal is capped at the missing amount. For example, a roll of 5 on a unit
                    // with 7 wounds and a maximum of 10 heals 3.
                    int maxWounds = m_voidUnit.getProperty(eCharacterProperty.eMaxWounds);
                    int missingWounds = maxWounds - m_voidUnit.getWounds();
                    if( desiredHeal > missingWounds )
                        desiredHeal = missingWounds;
                    // The capped amount is both applied and reported, so the combat report matches
                    // the healing done.
                    m_voidUnit.getGetHitTalent().applyHealing(desiredHeal, true);
                    CombatManager.it().reportHealing(getOwner(), m_voidUnit, desiredHeal);
								
                    // These are cleared only after a successful placement; otherwise the respawn
                    // is retried later.
                    m_desiredRespawnTile = null;
                    m_voidUnit = null;
                }
            }
        }
    }

    protected override bool isValidTarget(Unit target)
    {
        // there is only valid target if they are hurt and not the skill owner
        return (target.getWounds() < target.getProperty(eCharacterProperty.eMaxWounds) &&
                target != getOwner() && target.isPlaced() );
    }
    #endregion
}
