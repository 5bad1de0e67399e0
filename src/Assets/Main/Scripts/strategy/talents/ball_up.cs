/*
 * Defines a dodge variant that stops a unit from acting once it is added. If the unit has an
 * attack skill, it turns off the skill's deathleap reaction and sets the unit's remaining attacks,
 * ranged attacks and steps to zero. It passes the game dictionary unchanged to UnitTalentDodge and
 * declares its own static registration members with new, so the static registrar records "ball_up"
 * with this class's factory, editor description and SQL converter. The editor description lists
 * nine required properties, and their order fixes which SQL columns, p1 to p9, the converter maps
 * to each game key. Removing the talent requests the idle animation and turns the deathleap
 * reaction back on before the base removal.
 */
using System;

public class UnitTalentBallUp : UnitTalentDodge
{
    /// <summary>
    /// Reads nothing itself; the whole dictionary goes to the UnitTalentDodge constructor.
    /// </summary>
    public UnitTalentBallUp(NSMutableDictionary dict)
        : base(dict)
    {

    }

    /// <summary>
    /// Inside this class the unqualified calls bind to the statics declared below with new, so
    /// registration uses "ball_up" and this class's factory and converters.
    /// </summary>
    static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

    #region Type Registration

    /// <summary>
    /// Builds the editor description: nine required properties keyed "0" to "8" by their pindex,
    /// plus an empty optional dictionary.
    /// </summary>
    public static new NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary exportDict = new NSMutableDictionary();
        exportDict.setObjectforKey(getNameStatic(), "name");
        // Incremented after each block, so pindex and key run from 0 to 8 in the order written;
        // that order must match the column order in convertSQLDictionaryToGameDictionary.
        int propertyIndex = 0;
        NSMutableDictionary requiredPropertiesDict = new NSMutableDictionary();
        { // Define properties
            {
                NSMutableDictionary requiredPropertyDict = new NSMutableDictionary();
                requiredPropertyDict.setObjectforKey("Dodge roll", "name");
                requiredPropertyDict.setObjectforKey("Roll this on 1D6 to dodge", "tooltip");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt((int)NSObject.eNSObjectType.TYPE_NAME_ENUM_TYPE_CHARACTER_STAT), "type");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt(propertyIndex), "pindex");
                requiredPropertyDict.setObjectforKey(string.Empty, "sql");
                requiredPropertiesDict.setObjectforKey(requiredPropertyDict, NSNumber.numberWithInt(propertyIndex).stringValue());
                propertyIndex++;
            }
            {
                NSMutableDictionary requiredPropertyDict = new NSMutableDictionary();
                requiredPropertyDict.setObjectforKey("Per turn limit", "name");
                requiredPropertyDict.setObjectforKey("How many times this can trigger per turn", "tooltip");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt((int)NSObject.eNSObjectType.TYPE_NAME_INT), "type");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt(propertyIndex), "pindex");
                requiredPropertyDict.setObjectforKey(string.Empty, "sql");
                requiredPropertiesDict.setObjectforKey(requiredPropertyDict, NSNumber.numberWithInt(propertyIndex).stringValue());
                propertyIndex++;
            }
            {
                NSMutableDictionary requiredPropertyDict = new NSMutableDictionary();
                requiredPropertyDict.setObjectforKey("Damage dodged", "name");
                requiredPropertyDict.setObjectforKey("How much damage is dodged (blank for all)", "tooltip");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt((int)NSObject.eNSObjectType.TYPE_NAME_NUMBER), "type");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt(propertyIndex), "pindex");
                requiredPropertyDict.setObjectforKey(string.Empty, "sql");
                requiredPropertiesDict.setObjectforKey(requiredPropertyDict, NSNumber.numberWithInt(propertyIndex).stringValue());
                propertyIndex++;
            }
            {
                NSMutableDictionary requiredPropertyDict = new NSMutableDictionary();
                requiredPropertyDict.setObjectforKey("Hit by ranged", "name");
                requiredPropertyDict.setObjectforKey("", "tooltip");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt((int)NSObject.eNSObjectType.TYPE_NAME_BOOL), "type");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt(propertyIndex), "pindex");
                requiredPropertyDict.setObjectforKey(string.Empty, "sql");
                requiredPropertiesDict.setObjectforKey(requiredPropertyDict, NSNumber.numberWithInt(propertyIndex).stringValue());
                propertyIndex++;
            }
            {
                NSMutableDictionary requiredPropertyDict = new NSMutableDictionary();
                requiredPropertyDict.setObjectforKey("Hit by melee", "name");
                requiredPropertyDict.setObjectforKey("", "tooltip");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt((int)NSObject.eNSObjectType.TYPE_NAME_BOOL), "type");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt(propertyIndex), "pindex");
                requiredPropertyDict.setObjectforKey(string.Empty, "sql");
                requiredPropertiesDict.setObjectforKey(requiredPropertyDict, NSNumber.numberWithInt(propertyIndex).stringValue());
                propertyIndex++;
            }
            {
                NSMutableDictionary requiredPropertyDict = new NSMutableDictionary();
                requiredPropertyDict.setObjectforKey("Status type", "name");
                requiredPropertyDict.setObjectforKey("None, pos, neg, magic", "tooltip");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt((int)NSObject.eNSObjectType.TYPE_NAME_ENUM_TYPE_STATUS_STATE_TYPE), "type");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt(propertyIndex), "pindex");
                requiredPropertyDict.setObjectforKey(string.Empty, "sql");
                requiredPropertiesDict.setObjectforKey(requiredPropertyDict, NSNumber.numberWithInt(propertyIndex).stringValue());
                propertyIndex++;
            }
            {
                NSMutableDictionary requiredPropertyDict = new NSMutableDictionary();
                requiredPropertyDict.setObjectforKey("Sound Effect", "name");
                requiredPropertyDict.setObjectforKey("sound effect to play", "tooltip");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt((int)NSObject.eNSObjectType.TYPE_NAME_STRING), "type");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt(propertyIndex), "pindex");
                requiredPropertyDict.setObjectforKey(string.Empty, "sql");
                requiredPropertiesDict.setObjectforKey(requiredPropertyDict, NSNumber.numberWithInt(propertyIndex).stringValue());
                propertyIndex++;

            }
            {
                NSMutableDictionary requiredPropertyDict = new NSMutableDictionary();
                requiredPropertyDict.setObjectforKey("Hit by slayer", "name");
                requiredPropertyDict.setObjectforKey("", "tooltip");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt((int)NSObject.eNSObjectType.TYPE_NAME_BOOL), "type");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt(propertyIndex), "pindex");
                requiredPropertyDict.setObjectforKey(string.Empty, "sql");
                requiredPropertiesDict.setObjectforKey(requiredPropertyDict, NSNumber.numberWithInt(propertyIndex).stringValue());
                propertyIndex++;
            }
            {
                NSMutableDictionary requiredPropertyDict = new NSMutableDictionary();
                requiredPropertyDict.setObjectforKey("Visual Effect", "name");
                requiredPropertyDict.setObjectforKey("visual effect to play", "tooltip");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt((int)NSObject.eNSObjectType.TYPE_NAME_STRING), "type");
                requiredPropertyDict.setObjectforKey(NSNumber.numberWithInt(propertyIndex), "pindex");
                requiredPropertyDict.setObjectforKey(string.Empty, "sql");
                requiredPropertiesDict.setObjectforKey(requiredPropertyDict, NSNumber.numberWithInt(propertyIndex).stringValue());
                propertyIndex++;

            }

        }

        // Attached only after all nine property blocks are filled in.
        exportDict.setObjectforKey(requiredPropertiesDict, "required");

        // Present but empty, so every setting of this talent is listed as required.
        NSMutableDictionary optionalPropertiesDict = new NSMutableDictionary();
        exportDict.setObjectforKey(optionalPropertiesDict, "optional");

        return exportDict;
    }

    /// <summary>
    /// Copies id and type when present, then maps columns p1 to p9 in export order to game keys;
    /// any absent column leaves its key out.
    /// </summary>
    public static new NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        object oId = sql.objectForKey("id");
        if (oId != null)
        {
            dict.setObjectforKey(oId, "id");
        }
        object oType = sql.objectForKey(typeIdentifier);
        if (oType != null)
        {
            dict.setObjectforKey(oType, "type");
        }
        // The column index starts at 1 while pindex starts at 0, so pindex n is read from column
        // p(n+1). For example, "Sound Effect" has pindex 6 and is read from p7 into
        // "sound_effect".
        int idx = 1;
        {
            NSObject pDodgeroll = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", idx));
            if (pDodgeroll != null)
            {
                dict.setObjectforKey(pDodgeroll, "dodgeroll");
            }
            idx++;
        }
        {
            NSObject pPerturnlimit = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", idx));
            if (pPerturnlimit != null)
            {
                dict.setObjectforKey(pPerturnlimit, "perturnlimit");
            }
            idx++;
        }
        {
            NSObject pDamagedodged = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", idx));
            if (pDamagedodged != null)
            {
                dict.setObjectforKey(pDamagedodged, "damagedodged");
            }
            idx++;
        }
        {
            NSObject pHitbyranged = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", idx));
            if (pHitbyranged != null)
            {
                dict.setObjectforKey(pHitbyranged, "hitbyranged");
            }
            idx++;
        }
        {
            NSObject pHitbymelee = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", idx));
            if (pHitbymelee != null)
            {
                dict.setObjectforKey(pHitbymelee, "hitbymelee");
            }
            idx++;
        }
        {
            NSObject pStatustype = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", idx));
            if (pStatustype != null)
            {
                dict.setObjectforKey(pStatustype, "statustype");
            }
            idx++;
        }
        {
            NSObject pSoundeffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", idx));
            if (pSoundeffect != null)
            {
                // Only sound_effect and visual_effect are written with an underscore; the other
                // seven keys are written as single words.
                dict.setObjectforKey(pSoundeffect, "sound_effect");
            }
            idx++;
        }
        {
            NSObject pHitbyslayer = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", idx));
            if (pHitbyslayer != null)
            {
                dict.setObjectforKey(pHitbyslayer, "hitbyslayer");
            }
            idx++;
        }
        {
            NSObject pVisualeffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", idx));
            if (pVisualeffect != null)
            {
                dict.setObjectforKey(pVisualeffect, "visual_effect");
            }
            idx++;
        }

        return dict;
    }

    #endregion

    #region IConstructable
    /// <summary>
    /// Factory handed to the registrar; it builds a UnitTalentBallUp from a converted game
    /// dictionary.
    /// </summary>
    public new static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentBallUp(dict);
    }
    #endregion
    #region IUnitTalent Overrides
    /// <summary>
    /// Declared with new, so this class's own name is "ball_up" for registration and for
    /// getNameIUnitTalent.
    /// </summary>
    public new static string getNameStatic()
    {
        return "ball_up";
    }
    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }
    /// <summary>
    /// Answers true for "ball_up" and otherwise defers to UnitTalentDodge, so any name the base
    /// accepts also matches.
    /// </summary>
    public override bool respondsToIUnitTalent(string typeName)
    {
        if (typeName.Equals(getNameStatic()))
        {
            return true;
        }
        return base.respondsToIUnitTalent(typeName);
    }
    #region IEventFlow
    public override void Dispose()
    {
        base.Dispose();
    }
    #endregion
    /// <summary>
    /// getOwner() is read only after base.addToUnit(owner) has run. The lock-down applies only when
    /// the unit has an attack skill; without one, attacks, ranged attacks and steps are left as
    /// they were.
    /// </summary>
    public override void addToUnit(Unit owner)
    {
        base.addToUnit(owner);
        IUnitSkillAttack iUnitSkillAttack = getOwner().getAttackSkill();
        if (iUnitSkillAttack != null)
        {
            // Switched off here and switched back on in removeFromUnit.
            iUnitSkillAttack.setCanReactToDeathleap(false);
            // All three remaining-action counts go to zero; removeFromUnit puts back only the
            // deathleap flag and leaves these counts as they are.
            getOwner().setAttacksRemaining(0);
            getOwner().setRangedAttacksRemaining(0);
            getOwner().setStepsRemaining(0);
        }
    }

    public override void removeFromUnit()
    {
        // Runs before base.removeFromUnit, while getOwner() is still used for the animation and
        // the attack-skill lookup.
        getOwner().requestAnimation("idle", false, 1.0f);
        IUnitSkillAttack iUnitSkillAttack = getOwner().getAttackSkill();
        if (iUnitSkillAttack != null)
        {
            // Reverses what addToUnit switched off; with no attack skill, addToUnit changed
            // nothing here and nothing is restored.
            iUnitSkillAttack.setCanReactToDeathleap(true);
        }
        base.removeFromUnit();
    }

    #endregion
}
