/*
 * Configures and runs an on-hit ranged talent. The constructor reads its settings from a game
 * dictionary that convertSQLDictionaryToGameDictionary builds out of the p1–p10 columns, and
 * getEditorExportDictionary describes the same ten fields to the editor in the same order. At
 * combat time there are two entry points. Each needs a hit with at least one wound and makes its
 * own d6 roll against m_rollRequired. initialiseQuiverEffect can add race-specific dice damage to
 * the combat result's wounds. applyQuiverEffect plays effects, gives the target a temporary talent
 * and splashes a fraction of the wounds onto adjacent units, so extra race damage already added to
 * the same result is carried into the splash.
 */
using System;

public class UnitTalentQuiver : IUnitTalent
{
    /// <summary>
    /// Minimum d6 result, inclusive, for either entry point to fire; for example 4 fires on 4, 5 or
    /// 6.
    /// </summary>
    protected int m_rollRequired;

    /// <summary>
    /// ID of the talent handed to the target; 0 turns that step off.
    /// </summary>
    protected int m_talentID;
    /// <summary>
    /// Turn count passed, together with the enemy-turn state name, when the temporary talent is
    /// created.
    /// </summary>
    protected int m_numberOfTurns;
    
    /// <summary>
    /// Fraction of the hit's wounds dealt to each adjacent unit; 0, the conversion default, turns
    /// splash off.
    /// </summary>
    protected float m_splashDamage;
    /// <summary>
    /// Minimum d6 result each neighbour must reach for splash to land; the conversion default is 6,
    /// so by default only a 6 lands.
    /// </summary>
    protected int m_splashHitRollRequired;
    /// <summary>
    /// Race that the extra damage applies to; 0 or below disables it, and 0 is the conversion
    /// default.
    /// </summary>
    protected int m_raceID;

    protected string m_soundEffectName;
    protected string m_visualEffectName;

    /// <summary>
    /// Dice expression rolled by DiceMaths for the extra damage against m_raceID.
    /// </summary>
    protected string m_extraRaceDamage;

    /// <summary>
    /// When false, the talent is not given to a target that already has a talent with m_talentID;
    /// the conversion default of 1 makes it true.
    /// </summary>
    protected bool m_talentStacks;

    /// <summary>
    /// Applies no defaults of its own; it relies on convertSQLDictionaryToGameDictionary to have
    /// written the five optional keys.
    /// </summary>
    public UnitTalentQuiver(NSMutableDictionary dict)
        : base(dict)
    {
        m_rollRequired = dict.objectForKey("roll").intValue();

        m_talentID = dict.objectForKey("talent_id").intValue();
        m_numberOfTurns = dict.objectForKey("turns").intValue();

        m_soundEffectName = (string)dict.objectForKey("sound_effect");
        m_visualEffectName = (string)dict.objectForKey("visual_effect");

        m_splashDamage = dict.objectForKey("splashdamage").floatValue();
        m_splashHitRollRequired = dict.objectForKey("splashhit").intValue();

        m_extraRaceDamage = (string)dict.objectForKey("extra_damage");

        m_raceID = dict.objectForKey("raceid").intValue();

        m_talentStacks = (dict.objectForKey("stacks").intValue() != 0);
    }

    /// <summary>
    /// Registers the name "quiver" with its factory, editor description and row conversion through
    /// IUnitTalentRegistrar.
    /// </summary>
    static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

    /// <summary>
    /// Builds the editor description: a "required" and an "optional" dictionary of prompts keyed by
    /// the index strings "0" to "9". requiredIndex keeps counting across both, so the optional
    /// prompts start at "5". The prompt order matches the p1–p10 order read by
    /// convertSQLDictionaryToGameDictionary, so a new field must go in the same position in both.
    /// </summary>
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        dict.setObjectforKey(getNameStatic(), "name");

        int requiredIndex = 0;
        NSMutableDictionary requiredDict = new NSMutableDictionary();{
            NSMutableDictionary subdict = new NSMutableDictionary();
            subdict.setObjectforKey("Roll Required", "name");
            subdict.setObjectforKey("this roll on a d6 to trigger", "tooltip");
            subdict.setObjectforKey(NSNumber.numberWithInt((int)eUnitTalentPromptType.eUnitTalentPromptIntegerField), "type");
            subdict.setObjectforKey(NSNumber.numberWithInt(requiredIndex), "pindex");
            subdict.setObjectforKey(string.Empty, "sql");

            requiredDict.setObjectforKey(subdict, NSNumber.numberWithInt(requiredIndex).stringValue());
        }requiredIndex++;
        
        {
            NSMutableDictionary subdict = new NSMutableDictionary();
            subdict.setObjectforKey("Talent ID", "name");
            subdict.setObjectforKey("Talent to give to target", "tooltip");
            subdict.setObjectforKey(NSNumber.numberWithInt((int)eUnitTalentPromptType.eUnitTalentPromptIntegerField), "type");
            subdict.setObjectforKey(NSNumber.numberWithInt(requiredIndex), "pindex");
            subdict.setObjectforKey(string.Empty, "sql");

            requiredDict.setObjectforKey(subdict, NSNumber.numberWithInt(requiredIndex).stringValue());
        }requiredIndex++;
        {
            NSMutableDictionary subdict = new NSMutableDictionary();
            subdict.setObjectforKey("No of Turns", "name");
            subdict.setObjectforKey(string.Empty, "tooltip");
            subdict.setObjectforKey(NSNumber.numberWithInt((int)eUnitTalentPromptType.eUnitTalentPromptIntegerField), "type");
            subdict.setObjectforKey(NSNumber.numberWithInt(requiredIndex), "pindex");
            subdict.setObjectforKey(string.Empty, "sql");

            requiredDict.setObjectforKey(subdict, NSNumber.numberWithInt(requiredIndex).stringValue());
        }requiredIndex++;
        
        {
            NSMutableDictionary subdict = new NSMutableDictionary();
            subdict.setObjectforKey("Sound Effect", "name");
            subdict.setObjectforKey("sound effect to play", "tooltip");
            subdict.setObjectforKey(NSNumber.numberWithInt((int)eUnitTalentPromptType.eUnitTalentPromptComboBox), "type");
            subdict.setObjectforKey(NSNumber.numberWithInt(requiredIndex), "pindex");
            subdict.setObjectforKey(string.Empty, "sql");

            requiredDict.setObjectforKey(subdict, NSNumber.numberWithInt(requiredIndex).stringValue());
        }requiredIndex++;

        {
            NSMutableDictionary subdict = new NSMutableDictionary();
            subdict.setObjectforKey("Visual Effect", "name");
            subdict.setObjectforKey("visual effect to play", "tooltip");
            subdict.setObjectforKey(NSNumber.numberWithInt((int)eUnitTalentPromptType.eUnitTalentPromptComboBox), "type");
            subdict.setObjectforKey(NSNumber.numberWithInt(requiredIndex), "pindex");
            subdict.setObjectforKey(string.Empty, "sql");

            requiredDict.setObjectforKey(subdict, NSNumber.numberWithInt(requiredIndex).stringValue());
        }requiredIndex++;

        dict.setObjectforKey(requiredDict, "required");

        NSMutableDictionary optionalDict = new NSMutableDictionary();{
            NSMutableDictionary subdict = new NSMutableDictionary();
            subdict.setObjectforKey("Splash Damage", "name");
            subdict.setObjectforKey("Fraction of weapon damage", "tooltip");
            subdict.setObjectforKey(NSNumber.numberWithInt((int)eUnitTalentPromptType.eUnitTalentPromptFloatField), "type");
            subdict.setObjectforKey(NSNumber.numberWithInt(requiredIndex), "pindex");
            subdict.setObjectforKey(string.Empty, "sql");

            optionalDict.setObjectforKey(subdict, NSNumber.numberWithInt(requiredIndex).stringValue());
        }requiredIndex++;
        
        {
            NSMutableDictionary subdict = new NSMutableDictionary();
            subdict.setObjectforKey("Splash hitroll", "name");
            subdict.setObjectforKey("roll this or higher on 1D6 to apply", "tooltip");
            subdict.setObjectforKey(NSNumber.numberWithInt((int)eUnitTalentPromptType.eUnitTalentPromptIntegerField), "type");
            subdict.setObjectforKey(NSNumber.numberWithInt(requiredIndex), "pindex");
            subdict.setObjectforKey(string.Empty, "sql");

            optionalDict.setObjectforKey(subdict, NSNumber.numberWithInt(requiredIndex).stringValue());
        }requiredIndex++;

        {
            NSMutableDictionary subdict = new NSMutableDictionary();
            subdict.setObjectforKey("Extra Race Damage", "name");
            subdict.setObjectforKey("Dice Maths, extra damage to a race", "tooltip");
            subdict.setObjectforKey(NSNumber.numberWithInt((int)eUnitTalentPromptType.eUnitTalentPromptComboBox), "type");
            subdict.setObjectforKey(NSNumber.numberWithInt(requiredIndex), "pindex");
            subdict.setObjectforKey(string.Empty, "sql");

            optionalDict.setObjectforKey(subdict, NSNumber.numberWithInt(requiredIndex).stringValue());
        }requiredIndex++;

        {
            NSMutableDictionary subdict = new NSMutableDictionary();
            subdict.setObjectforKey("Race ID", "name");
            subdict.setObjectforKey("Do extra damage to this specific race", "tooltip");
            subdict.setObjectforKey(NSNumber.numberWithInt((int)eUnitTalentPromptType.eUnitTalentPromptIntegerField), "type");
            subdict.setObjectforKey(NSNumber.numberWithInt(requiredIndex), "pindex");
            subdict.setObjectforKey(string.Empty, "sql");

            optionalDict.setObjectforKey(subdict, NSNumber.numberWithInt(requiredIndex).stringValue());
        }requiredIndex++;

        {
            NSMutableDictionary subdict = new NSMutableDictionary();
            subdict.setObjectforKey("Stacks?", "name");
            subdict.setObjectforKey(string.Empty, "tooltip");
            subdict.setObjectforKey(NSNumber.numberWithInt((int)eUnitTalentPromptType.eUnitTalentPromptIntegerField), "type");
            subdict.setObjectforKey(NSNumber.numberWithInt(requiredIndex), "pindex");
            subdict.setObjectforKey(string.Empty, "sql");

            optionalDict.setObjectforKey(subdict, NSNumber.numberWithInt(requiredIndex).stringValue());
        }requiredIndex++;
        dict.setObjectforKey(optionalDict, "optional");

        return dict;
    }

    /// <summary>
    /// Maps a database row to the constructor's keys. id and the type column are copied when
    /// present, then p1 to p10 map by position. The first five are copied only when present; the
    /// last five are always written, with a default used when the value is null or an empty string.
    /// </summary>
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary returnDict = new NSMutableDictionary();
        {
            object id = sql.objectForKey("id");
            if (id != null)
            {
                returnDict.setObjectforKey(id, "id");
            }
        }

        {
            object type = sql.objectForKey(typeIdentifier);
            if (type != null)
            {
                returnDict.setObjectforKey(type, "type");
            }
        }

        int parameterIndex = 1;
        {
            NSObject roll = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", parameterIndex));
            if (roll != null)
            {
                returnDict.setObjectforKey(roll, "roll");
            }
        }
        parameterIndex++;

        {
            NSObject talent_id = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", parameterIndex));
            if (talent_id != null)
            {
                returnDict.setObjectforKey(talent_id, "talent_id");
            }
        }
        parameterIndex++;

        {
            NSObject turns = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", parameterIndex));
            if (turns != null)
            {
                returnDict.setObjectforKey(turns, "turns");
            }
        }
        parameterIndex++;

        {
            NSObject sound_effect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", parameterIndex));
            if (sound_effect != null)
            {
                returnDict.setObjectforKey(sound_effect, "sound_effect");
            }
        }
        parameterIndex++;

        {
            NSObject visual_effect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", parameterIndex));
            if (visual_effect != null)
            {
                returnDict.setObjectforKey(visual_effect, "visual_effect");
            }
        }
        parameterIndex++;

        {
            NSObject splashdamage = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", parameterIndex));

            // An empty string counts as missing, so a blank cell becomes 0 and splash stays off.
            if ((splashdamage == null) || (typeof(string).IsInstanceOfType(splashdamage.GetObject()) && splashdamage.GetObject().Equals(string.Empty)))
            {
                splashdamage = NSNumber.numberWithFloat(0);
            }
            returnDict.setObjectforKey(splashdamage, "splashdamage");
        }
        parameterIndex++;

        {
            NSObject splashroll = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", parameterIndex));
            if ((splashroll == null) || (typeof(string).IsInstanceOfType(splashroll.GetObject()) && splashroll.GetObject().Equals(string.Empty)))
            {
                // With the default of 6, only a roll of 6 lands splash.
                splashroll = NSNumber.numberWithFloat(6.0f);
            }
            returnDict.setObjectforKey(splashroll, "splashhit");
        }
        parameterIndex++;

        {
            NSObject extraDamage = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", parameterIndex));
            if ((extraDamage == null) || (typeof(string).IsInstanceOfType(extraDamage.GetObject()) && extraDamage.GetObject().Equals(string.Empty)))
            {
                // An empty dice string; with the default raceid of 0 it is never rolled.
                extraDamage = new NSObject(string.Empty);
            }
            returnDict.setObjectforKey(extraDamage, "extra_damage");
        }
        parameterIndex++;

        {
            NSObject raceid = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", parameterIndex));
            if ((raceid == null) || (typeof(string).IsInstanceOfType(raceid.GetObject()) && raceid.GetObject().Equals(string.Empty)))
            {
                // 0 disables race damage, because applyRaceDamage needs m_raceID above 0.
                raceid = NSNumber.numberWithFloat(0);
            }
            returnDict.setObjectforKey(raceid, "raceid");
        }
        parameterIndex++;

        {
            NSObject stacks = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", parameterIndex));
            if ((stacks == null) || (typeof(string).IsInstanceOfType(stacks.GetObject()) && stacks.GetObject().Equals(string.Empty)))
            {
                // The default of 1 makes the talent stack.
                stacks = NSNumber.numberWithFloat(1);
            }
            returnDict.setObjectforKey(stacks, "stacks");
        }
        parameterIndex++;

        return returnDict;
    }
    
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentQuiver(dict);
    }

    public static new string getNameStatic()
    {
        return "quiver";
    }

    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }
    /// <summary>
    /// Matches its own name first, then defers to the base class's check.
    /// </summary>
    public override bool respondsToIUnitTalent(string typeName)
    {
        if (typeName.Equals(getNameStatic()))
            return true;

        return IUnitTalentRespondsToIUnitTalent(typeName);
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    /// <summary>
    /// Damage-only step. On a hit with at least one wound, it makes its own d6 roll; at or above
    /// m_rollRequired, it adds race damage to the result. This roll is independent of the one in
    /// applyQuiverEffect, so either step can fire without the other.
    /// </summary>
    public void initialiseQuiverEffect(CombatResult combat)
    {
        if (combat.getHit() == false || combat.getWounds() == 0)
            return;

        int result = Dungeon.it().rollD6();
        if (result >= m_rollRequired)
        {
            applyRaceDamage(combat);
        }
    }

    /// <summary>
    /// Post-hit step with its own d6 roll. When the roll passes, effects play first, then the
    /// target gets the talent, then neighbours take splash.
    /// </summary>
    public void applyQuiverEffect(CombatResult combat)
    {
        if (combat.getHit() == false || combat.getWounds() == 0)
            return;

        int result = Dungeon.it().rollD6();
        if (result >= m_rollRequired)
        {
            triggerEffects(combat);
            applyTalent(combat);
            applySplashDamage(combat);
        }
    }

    /// <summary>
    /// Places the visual effect at the target's position by writing it into the translation column
    /// (3) of an identity matrix, while the sound plays at the owner's position. An empty name
    /// skips that effect.
    /// </summary>
    protected void triggerEffects(CombatResult combat)
    {
        if (m_visualEffectName.Length > 0)
        {
            UnityEngine.Matrix4x4 transform = UnityEngine.Matrix4x4.identity;
            transform.SetColumn(3, combat.getTarget().getOwner().getPosition());

            EffectManager.it().triggerTemporaryEffect(m_visualEffectName, transform);
        }

        if (m_soundEffectName.Length > 0)
        {
            AudioManager.it().playSFXAtPosition(m_soundEffectName, eAudioChannel.eAudioChannelCombat, getOwner().getPosition(), false);
        }
    }

    /// <summary>
    /// Gives the target's unit a temporary talent unless m_talentID is 0, or stacking is off and
    /// the target already holds that ID.
    /// </summary>
    protected void applyTalent(CombatResult combat)
    {
        if (m_talentID == 0)
            return;

        if (m_talentStacks == false)
        {
            IUnitTalent existingTalent = combat.getTarget().getOwner().getTalentWithID(m_talentID);
            if (existingTalent != null)
                return;
        }

        // The talent lasts m_numberOfTurns, counted with the enemy-turn state name.
        IUnitTalent createdTalent = GlobalMembersDungeonHelper.createAndAddTalentToUnitTemporary(combat.getTarget().getOwner(), m_talentID, DungeonStateEnemyTurn.getNameStatic(), m_numberOfTurns);

        // Damage-on-event talents also record the caster's warrior type from the owner's metadata;
        // if there is no metadata, it is left unset.
        if (createdTalent != null && createdTalent.getNameIUnitTalent() == UnitTalentDamageOnEvent.getNameStatic())
        {
            UnitTalentDamageOnEvent talentAsDamage = (UnitTalentDamageOnEvent)createdTalent;
            UnitMetadata metaData = this.getOwner().getMetadata();
            if (metaData != null)
            {
                talentAsDamage.setCasterWarriorType(metaData.getWarriorTypeID());
            }
        }
    }

    /// <summary>
    /// Each adjacent living unit that has a get-hit talent rolls its own d6. A roll below
    /// m_splashHitRollRequired shows the localised miss text. Otherwise the unit takes (int)(wounds
    /// × m_splashDamage), truncated: 3 wounds at 0.5 gives 1, and 1 wound at 0.5 gives 0, which is
    /// still registered and applied as an attack.
    /// </summary>
    protected void applySplashDamage(CombatResult combat)
    {
        if (m_splashDamage > 0)
        {
            UnitList neighbourUnitList = new UnitList();
            combat.getTarget().getOwner().getListOfAdjacentUnits(neighbourUnitList);

            foreach (Unit neighbourUnit in neighbourUnitList)
            {
                if (neighbourUnit.getGetHitTalent() == null)
                    continue;

                if (neighbourUnit.isAlive() == false)
                    continue;

                int splashRoll = Dungeon.it().rollD6();
                if (splashRoll < m_splashHitRollRequired)
                {
                    CombatTextManager.it().triggerCombatTextUp(neighbourUnit.getPosition(), 1.0f, UIColor.whiteColor, 1.0f, Localisation.GetLocalisedString("LOC_MISS"));
                    continue;
                }

                int splashDamage = (int)(combat.getWounds() * m_splashDamage);

                // Registered as a magic attack from this talent against the neighbour's get-hit
                // talent, then applied at once through the ref result.
                CombatResult splashResult = CombatManager.it().registerMagicAttack(this, neighbourUnit.getGetHitTalent(), splashDamage);
                CombatManager.it().applyAttack(ref splashResult);
            }
        }
    }

    /// <summary>
    /// Only when m_raceID is positive and equals the target's race, rolls m_extraRaceDamage for the
    /// target unit and adds the result straight to the combat's wounds. Later steps that read
    /// getWounds therefore see the raised value.
    /// </summary>
    protected void applyRaceDamage(CombatResult combat)
    {
        WQRace targetRace = combat.getTarget().getOwner().getRace();
        if ((m_raceID > 0) && (m_raceID == (int)targetRace))
        { 
            Unit unit = combat.getTarget().getOwner();
            if (unit != null)
            {
                int extradamage = DiceMaths.it().getResultFromStringForUnit(unit, m_extraRaceDamage, DiceRollMode.eDiceRollResult);

                combat.m_wounds += extradamage;
            }
        }
    }
}
