/*
 * Heals the owning unit by a dice expression, or damages it instead, each time the dungeon leaves
 * a configured state. Leaving that state queues a CATalentRoll for this talent with the
 * Choreographer; rollForMechanic decides whether the effect applies, and performMechanic evaluates
 * the expression and applies it. Adding the talent can also block movement and attacks through
 * stat modifiers. The status-effect type follows the show-status and do-damage flags. The SQL
 * converter fills defaults for the four flag columns, so the constructor and addToUnit find a
 * value for each of them.
 */
using System;
using ExtensionMethods;

public class UnitTalentHealOnEvent : UnitTalentStatModifier
{
    public UnitTalentHealOnEvent(NSMutableDictionary dict) : base(dict)
    {
        // "blockactions" is not kept in a field; addToUnit reads it straight from the talent
        // dictionary.
        m_stateName = (string)dict.objectForKey("state");
        m_healing = (string)dict.objectForKey("healing");
        m_showStatusEffect = dict.objectForKey("showstatus").boolValue();
        m_doDamage = dict.objectForKey("do_damage").boolValue();
        m_enableCameraPan = dict.objectForKey("enable_camera").boolValue();
    }

    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
    /// <summary>
    /// Describes six parameters: the exit state and the healing expression are required strings,
    /// and the four flags are optional 0/1 ints. pindex keeps counting across both groups, from 0
    /// to 5, in the same order in which the converter reads columns p1 to p6.
    /// </summary>
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dictionary = new NSMutableDictionary();
        dictionary.setObjectforKey(getNameStatic(), "name");
        int optionCount = 0;

        NSMutableDictionary required = new NSMutableDictionary();
        
        NSMutableDictionary triggerState = new NSMutableDictionary();
        triggerState.setObjectforKey("Exit state trigger", "name");
        triggerState.setObjectforKey("playerturn", "tooltip");
        triggerState.setObjectforKey(NSNumber.numberWithInt((int)WQParameterType.STRING), "type");
        triggerState.setObjectforKey(NSNumber.numberWithInt(optionCount), "pindex");
        triggerState.setObjectforKey("", "sql");
        required.setObjectforKey(triggerState, NSNumber.numberWithInt(optionCount).stringValue());
        ++optionCount;

        NSMutableDictionary healing = new NSMutableDictionary();
        healing.setObjectforKey("Healing", "name");
        healing.setObjectforKey("use dicemaths", "tooltip");
        healing.setObjectforKey(NSNumber.numberWithInt((int)WQParameterType.STRING), "type");
        healing.setObjectforKey(NSNumber.numberWithInt(optionCount), "pindex");
        healing.setObjectforKey("", "sql");
        required.setObjectforKey(healing, NSNumber.numberWithInt(optionCount).stringValue());
        ++optionCount;
         
        dictionary.setObjectforKey(required, "required");
        
        NSMutableDictionary optional = new NSMutableDictionary();

        NSMutableDictionary blockActions = new NSMutableDictionary();
        blockActions.setObjectforKey("Block core actions", "name");
        blockActions.setObjectforKey("0 or 1", "tooltip");
        blockActions.setObjectforKey(NSNumber.numberWithInt((int)WQParameterType.INT), "type");
        blockActions.setObjectforKey(NSNumber.numberWithInt(optionCount), "pindex");
        blockActions.setObjectforKey("", "sql");
        optional.setObjectforKey(blockActions, NSNumber.numberWithInt(optionCount).stringValue());
        ++optionCount;

        NSMutableDictionary showStatus = new NSMutableDictionary();
        showStatus.setObjectforKey("Show status effect", "name");
        showStatus.setObjectforKey("0 or 1", "tooltip");
        showStatus.setObjectforKey(NSNumber.numberWithInt((int)WQParameterType.INT), "type");
        showStatus.setObjectforKey(NSNumber.numberWithInt(optionCount), "pindex");
        showStatus.setObjectforKey("", "sql");
        optional.setObjectforKey(showStatus, NSNumber.numberWithInt(optionCount).stringValue());
        ++optionCount;

        NSMutableDictionary doDamage = new NSMutableDictionary();
        doDamage.setObjectforKey("Do Damage", "name");
        doDamage.setObjectforKey("0 or 1", "tooltip");
        doDamage.setObjectforKey(NSNumber.numberWithInt((int)WQParameterType.INT), "type");
        doDamage.setObjectforKey(NSNumber.numberWithInt(optionCount), "pindex");
        doDamage.setObjectforKey("", "sql");
        optional.setObjectforKey(doDamage, NSNumber.numberWithInt(optionCount).stringValue());
        ++optionCount;

        NSMutableDictionary enableCamera = new NSMutableDictionary();
        enableCamera.setObjectforKey("Enable Camera Pan", "name");
        enableCamera.setObjectforKey("0 or 1", "tooltip");
        enableCamera.setObjectforKey(NSNumber.numberWithInt((int)WQParameterType.INT), "type");
        enableCamera.setObjectforKey(NSNumber.numberWithInt(optionCount), "pindex");
        enableCamera.setObjectforKey("", "sql");
        optional.setObjectforKey(enableCamera, NSNumber.numberWithInt(optionCount).stringValue());
        ++optionCount;
        
        dictionary.setObjectforKey(optional, "optional");
        
        return dictionary;
    }
    /// <summary>
    /// Copies id and type. Column p1 becomes the state name and p2 the healing expression; neither
    /// has a default. Columns p3 to p6 become the flags and always get a value.
    /// </summary>
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary dict = new NSMutableDictionary();

        object objID = sql.objectForKey("id");
        if(objID != null)
        {
            dict.setObjectforKey(objID, "id");
        }

        object objType = sql.objectForKey(typeIdentifier);
        if(objType != null)
        {
            dict.setObjectforKey(objType, "type");
        }

        int oi = 1;
        
        NSObject objState = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", oi));
        if(objState != null)
        {
            dict.setObjectforKey(objState, "state");
        }
        ++oi;

        NSObject objHealing = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", oi));
        if(objHealing != null)
        {
            dict.setObjectforKey(objHealing, "healing");
        }
        ++oi;

        NSObject objBlockActions = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", oi)); //NULL becomes true for blockactions, allows legacy content to 'work'
        // An empty string is treated the same as a missing column, so blank cells get the default
        // as well; the same test is used for the three flags below.
        if((objBlockActions == null) || (objBlockActions.GetObject() is string && ((string)objBlockActions.GetObject()).Equals("")))
        {   objBlockActions = NSNumber.numberWithFloat(1.0f);
        }
        // Numeric defaults are stored as floats; the constructor and addToUnit read them back with
        // boolValue.
        dict.setObjectforKey(objBlockActions, "blockactions");
        ++oi;
        
        NSObject objShowStatus = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", oi)); //NULL becomes true for showstatus, allows legacy content to 'work'
        if((objShowStatus == null) || (objShowStatus.GetObject() is string && ((string)objShowStatus.GetObject()).Equals("")))
        {   objShowStatus = NSNumber.numberWithFloat(1.0f);
        }
        dict.setObjectforKey(objShowStatus, "showstatus");
        ++oi;
        
        NSObject objDoDamage = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", oi)); //NULL becomes false for dodamage, allows legacy content to 'work'
        if((objDoDamage == null) || (objDoDamage.GetObject() is string && ((string)objDoDamage.GetObject()).Equals("")))
        {   objDoDamage = NSNumber.numberWithFloat(0.0f);
        }
        dict.setObjectforKey(objDoDamage, "do_damage");
        ++oi;

        NSObject objEnableCamera = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", oi)); //NULL becomes false for enable_camera, allows legacy content to 'work'
        if((objEnableCamera == null) || (objEnableCamera.GetObject() is string && ((string)objEnableCamera.GetObject()).Equals("")))
        {   objEnableCamera = NSNumber.numberWithFloat(0.0f);
        }
        dict.setObjectforKey(objEnableCamera, "enable_camera");
        ++oi;

        return dict;
    }
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentHealOnEvent(dict);
    }
    public static string getNameStatic()
    {
        return "heal_on_event";
    }
    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }
    public override bool respondsToIUnitTalent(string typeName)
    {
        if(typeName.Equals(getNameStatic()))
            return true;
        
        return base.respondsToIUnitTalent(typeName);
    }
    public override void Dispose()
    {
        base.Dispose();
    }
    /// <summary>
    /// Compares against the state being left, not the one being entered. For example, with the
    /// state set to "playerturn", the roll is queued when the player turn ends.
    /// </summary>
    public override void onDungeonStateChangedFrom(string stateName)
    {
        if(!stateName.Equals(m_stateName))
        {   return;
        }

        CATalentRoll action = new CATalentRoll(this);
        // Camera panning for the queued action follows the enable_camera flag, which defaults to
        // off.
        action.setEnableCameraControl(m_enableCameraPan);
        Choreographer.it().queueChoreographedAction(action);
    }
    public override void addToUnit(Unit owner)
    {
        // The base class runs first, so getOwner and the stat modifiers below act on the new
        // owner.
        base.addToUnit(owner);

        if(getDictionary().objectForKey("blockactions").boolValue())
        {
            // Large negative modifiers on movement, ranged attacks and attacks suppress those
            // actions for as long as the talent is attached.
            setPropertyModifier(eCharacterProperty.eMovement, -1000);
            setPropertyModifier(eCharacterProperty.eRangedAttacks, -1000);
            setPropertyModifier(eCharacterProperty.eAttacks, -1000);

            // Modifiers change only the properties, so the counters for the turn already in
            // progress are zeroed here as well.
            getOwner().setStepsRemaining(0);
            getOwner().setAttacksRemaining(0);
            getOwner().setRangedAttacksRemaining(0);
        }
        
        updateStatusEffect();
    }

    /// <summary>
    /// The status effect is refreshed after the base removal has run.
    /// </summary>
    public override void removeFromUnit()
    {
        base.removeFromUnit();
        updateStatusEffect();
    }

    /// <summary>
    /// Fails for a dead or unplaced owner. Damage mode always proceeds. Healing proceeds only below
    /// maximum wounds: with 3 wounds and a maximum of 3, nothing happens; with 2 wounds and a
    /// maximum of 3, it proceeds.
    /// </summary>
    public override bool rollForMechanic()
    {
        if(!getOwner().isAlive() || !getOwner().isPlaced())
        {   return false;
        }

        return (m_doDamage || getOwner().getGetHitTalent().getWounds() < getOwner().getProperty(eCharacterProperty.eMaxWounds));
    }

    public override void performMechanic()
    {   
        // The expression is evaluated for the owner as a dice result and truncated to an int; that
        // same number is used as healing or as damage.
        int actualHealing = (int)DiceMaths.it().getResultFromStringForUnit(getOwner(), m_healing, DiceRollMode.eDiceRollResult);
        if(!m_doDamage)
        {   getOwner().getGetHitTalent().applyHealing(actualHealing, true);
        }
        else
        {   getOwner().getGetHitTalent().takeDamage(actualHealing);
        }

        base.performMechanic();
    }

    public string getHealingString()
    {   return m_healing;
    }
    
    /// <summary>
    /// Show-status with damage gives a negative effect, show-status alone gives a positive effect,
    /// and no show-status gives none; it is called from both addToUnit and removeFromUnit.
    /// </summary>
    void updateStatusEffect()
    {
        if(m_showStatusEffect && m_doDamage)
        {   setStatusEffectType(eStatusEffectType.eStatusEffectNegative);
        }
        else if(m_showStatusEffect)
        {   setStatusEffectType(eStatusEffectType.eStatusEffectPositive);
        }
        else
        {   setStatusEffectType(eStatusEffectType.eStatusEffectNone);
        }
    }
    
    private string m_stateName;
    private string m_healing;
    private bool m_showStatusEffect;
    private bool m_doDamage;
    private bool m_enableCameraPan;
}
