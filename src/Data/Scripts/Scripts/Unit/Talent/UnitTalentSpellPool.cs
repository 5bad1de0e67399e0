using System;
using ExtensionMethods;

/// <summary>
/// Talent that rolls a power value each enemy turn and fills a cast list with that many spell
/// talents picked from a pool of up to 12 by a dice roll. Spells are then cast one at a time from
/// the end of the list.
/// </summary>
public class UnitTalentSpellPool : IUnitTalent ///#index_start
{
    // ---------------------------------------------------------------------------------------------------------------------------------------
    // Register the talent.
    // ---------------------------------------------------------------------------------------------------------------------------------------
    
    // This variable registers the talent with the system, you must register a unique name.
    static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(UnitTalentSpellPool.getNameStatic(), 
                                                                        new IUnitTalentCreationFunction(UnitTalentSpellPool.create),
                                                                       new EditorExportFunction(UnitTalentSpellPool.getEditorExportDictionary),
                                                                       new EditorImportFunction(UnitTalentSpellPool.convertSQLDictionaryToGameDictionary));
    
    // This function returns the dictionary that is sent to the editor for exporting to the database. Contains details of everything that 
    // the talent requires to work.
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary allDict = new NSMutableDictionary();
        
        allDict.setObjectforKey(getNameStatic(), "name");
        
        // Add required items.
        int pi = 0;
        NSMutableDictionary requiredDict = new NSMutableDictionary();
        
        // MaxCasts.
        {
            // Max casts is the only required field. The constructor reads it without a fallback.
            NSMutableDictionary dict = new NSMutableDictionary();
            dict.setObjectforKey("Max casts", "name");
            dict.setObjectforKey("", "tooltip");
            dict.setObjectforKey(NSNumber.numberWithInt(0), "type");
            dict.setObjectforKey(NSNumber.numberWithInt(pi), "pindex");
            dict.setObjectforKey("", "sql");

            requiredDict.setObjectforKey(dict, NSNumber.numberWithInt(pi).stringValue());
            ++pi;
        }
        
        allDict.setObjectforKey(requiredDict, "required");
        
        // Add optional items.
        NSMutableDictionary optionalDict = new NSMutableDictionary();
        
        // Spell ids, spell 1 comes last.
        for (int i = 0; i < (int)SpellPoolSize.eMaxSpellsInPool; ++i)
        {
            // Maps the loop index to a spell number so spell 1 is listed last. i = 0 gives spell
            // 2, i = 10 gives spell 12, i = 11 gives (12 % 12) + 1 = 1.
            int spell = (i + 1) % (int)SpellPoolSize.eMaxSpellsInPool + 1;
            NSMutableDictionary dict = new NSMutableDictionary();
            
            dict.setObjectforKey("Spell " + spell.ToString() + " id", "name");
            dict.setObjectforKey("", "tooltip");
            dict.setObjectforKey(NSNumber.numberWithInt(0), "type");
            dict.setObjectforKey(NSNumber.numberWithInt(pi), "pindex");
            dict.setObjectforKey("", "sql");

            optionalDict.setObjectforKey(dict, NSNumber.numberWithInt(pi).stringValue());
            ++pi;
        }
        
        // Selection roll.
        {
            NSMutableDictionary dict = new NSMutableDictionary();
            
            dict.setObjectforKey("Selection roll", "name");
            dict.setObjectforKey("default is 2D6", "tooltip");
            dict.setObjectforKey(NSNumber.numberWithInt(2), "type");
            dict.setObjectforKey(NSNumber.numberWithInt(pi), "pindex");
            dict.setObjectforKey("", "sql");

            optionalDict.setObjectforKey(dict, NSNumber.numberWithInt(pi).stringValue());
            ++pi;            
        }
        
        // Melee.
        {
            NSMutableDictionary dict = new NSMutableDictionary();
            
            dict.setObjectforKey("Enjoys a bit of melee?", "name");
            dict.setObjectforKey("", "tooltip");
            dict.setObjectforKey(NSNumber.numberWithInt(0), "type");
            dict.setObjectforKey(NSNumber.numberWithInt(pi), "pindex");
            dict.setObjectforKey("", "sql");

            optionalDict.setObjectforKey(dict, NSNumber.numberWithInt(pi).stringValue());
            ++pi;            
        }
        
        allDict.setObjectforKey(optionalDict, "optional");
        
        return allDict;
    }
    
    // This function converts a sql dictionary into a game dictionary, allowing the talent to be created from the editor database. 
    // This function will usually call the base IUnitTalent's convertSQLDictionaryToGameDictionary(NSMutableDictionary) function 
    // to add the common parameters, then add the talents specific additions afterwards.
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary game = new NSMutableDictionary();
        
        if(sql.objectForKey("id") != null)
            game.setObjectforKey(sql.objectForKey("id"), "id");              
        
        if(sql.objectForKey(typeIdentifier) != null)
            game.setObjectforKey(sql.objectForKey(typeIdentifier), "type");
        
        // Keys are read in the order the export lists them, starting at p1: p1 max casts, p2 to
        // p13 spells 2..12 then 1, p14 selection roll, p15 melee.
        int pi = 1;
        
        // MaxCasts
        {
            NSObject val = (NSObject)sql.objectForKey("p" + pi.ToString());

            // No default is written for max casts. The constructor calls intValue on "maxcasts"
            // unconditionally, so this value must be present.
            if(val != null)
                game.setObjectforKey(val, "maxcasts");
            
            ++pi;
        }
        
        // SpellIDs, spell 1 comes last.
        for (int i = 0; i < (int)SpellPoolSize.eMaxSpellsInPool; ++i)
        {
            // Same rotation as the export, so column p2 is stored as "s2" and column p13 as "s1".
            int spell = (i + 1) % (int)SpellPoolSize.eMaxSpellsInPool + 1;
            NSObject val = (NSObject)sql.objectForKey("p" + pi.ToString());
            
            // A missing or blank spell id becomes 0. At roll time that marks an empty slot, which
            // costs one point of power.
            if(val == null || (val.GetObject() is String && ((String)val.GetObject()).Equals("")))
                val = NSNumber.numberWithFloat(0.0f);
            
            game.setObjectforKey(val, "s" + spell.ToString());
            
            ++pi;
        }       
        
        // SpellRoll
        {
            NSObject val = (NSObject)sql.objectForKey("p" + pi.ToString());
            
            // A missing or blank selection roll falls back to "2D6", matching the tooltip in the
            // export.
            if(val == null || (val.GetObject() is String && ((String)val.GetObject()).Equals("")))
                val = new NSObject("2D6");
            
            game.setObjectforKey(val, "selection");
            
            ++pi;
        }

        // Melee
        {
            NSObject val = (NSObject)sql.objectForKey("p" + pi.ToString());
            
            if(val == null || (val.GetObject() is String && ((String)val.GetObject()).Equals("")))
                val = NSNumber.numberWithFloat(0.0f);
            
            game.setObjectforKey(val, "melee");
            
            ++pi;
        }
        
        return game;
    }
    
    
    // ---------------------------------------------------------------------------------------------------------------------------------------
    // Class implementation.
    // ---------------------------------------------------------------------------------------------------------------------------------------
    
    // this function creates an instance of the talent and returns it to the system
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentSpellPool(dict);
    }
    
    // ---------------------------------------------------------------------------------------------------------------------------------------
    // Constructor / Destructor.
    // ---------------------------------------------------------------------------------------------------------------------------------------

    // Constructor should configure it's variables.
    public UnitTalentSpellPool(NSMutableDictionary dict) : base(dict) 
    {
        m_maxCasts = dict.objectForKey("maxcasts").intValue();
        m_selectionRoll = (string)dict.objectForKey("selection");
        // -1 means power has not been rolled yet. rollForMechanic only fires in this state.
        m_power = -1;
        m_inhibitSpells = false;
        m_fightInMelee = dict.objectForKey("melee").boolValue();
        
        for(int i = 0; i < (int)SpellPoolSize.eMaxSpellsInPool; ++i)
        {
            // Keys s1..s12 fill indices 0..11, so spell 1 sits at index 0. A selection result r
            // picks m_spellIDs[r - 1], so "2D6" (results 2 to 12) only ever reaches spells 2 to
            // 12.
            m_spellIDs[i] = dict.objectForKey(NSString.stringWithFormat("s%i", i + 1)).intValue();
            m_castList[i] = null;
        }

        setStatusEffectType(eStatusEffectType.eStatusEffectMagic);
    }

    // The number of spells held in the pool.
    protected enum SpellPoolSize : int
    {
        /// <summary>
        /// Changing this changes how many spell keys are exported, imported and read, and shifts
        /// the spell 1 rotation.
        /// </summary>
        eMaxSpellsInPool = 12,
    }
    
    // ---------------------------------------------------------------------------------------------------------------------------------------
    // Talent implementation.
    // ---------------------------------------------------------------------------------------------------------------------------------------

    // This function allows the talent to flag which typenames it will anwser to 
    // return true if typename is the name of this talent, or an inherited name from a base talent.
    public override bool respondsToIUnitTalent(string typeName)
    {
        // Return false if not referring to a talent you inherit from!
        if (typeName.Equals(getNameStatic()))
            return true; // this is the current talent
        else
            return IUnitTalentRespondsToIUnitTalent(typeName);
    }
    
    // This function allows the talent to return it's name to external classes
    // return your name
    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }
    
    // This function allows the talent to return it's name to external classes
    // return your name
    public static string getNameStatic()
    {
        return "spell_pool";
    }

    // Release the talent.
    public override void Dispose()
    {
        base.Dispose();
    }

    // The dungeon state changed to stateName.
    public override void onDungeonStateChangedTo(string stateName)
    {
        // Power is cleared only when the enemy turn starts, so each enemy turn gets at most one
        // fresh roll.
        if (stateName != DungeonStateEnemyTurn.getNameStatic())
            return;
        
        // reset my power so it gets rolled again
        this.m_power = -1;
    }

    // This function is called on objects that inherit this talent type directly, or indirectly during loading and when upgrades are purchased.
    // The function is used to add events to the reciever so they can listen to game events etc.
    public override void addToUnit(Unit owner)
    {
        base.addToUnit(owner);

        // Registering as a status effect is what causes rollForMechanic and performMechanic to be
        // called.
        owner.addStatusEffect(this);    
    }

    // The talent can use this function to flag that it's initial functionality can be performed - the talent should return true if it wants to have
    // performMechanic() called. 
    public override bool canBeTriggered()
    {
        // Power 0 means nothing queued and -1 means not rolled. Either way there is no cast list
        // entry to check.
        if (this.m_power <= 0 || m_inhibitSpells)
            return false;

        // The next spell is the last queued one, at m_power - 1, which castSpell consumes first.
        IUnitTalent talent = (IUnitTalent)this.m_castList[this.m_power - 1];
        
        return talent.canBeTriggered();
    }

    // ---------------------------------------------------------------------------
    // StatusEffect implementation.
    // ---------------------------------------------------------------------------

    // This function tells the status manager if it's time to roll for your status.
    // Return true to trigger rollForStatusEffect().
    public override bool rollForMechanic()
    {
        // Rolls only while unrolled and while the owner is standing and alive. A downed unit keeps
        // -1 and rolls once it is standing again.
        return (m_power == -1 && getOwner().isStanding() && getOwner().isAlive());
    }

    // This function is responsible for triggering the status implementation.
    public override void performMechanic()
    {
        // A zero movement property forces power to 0 before the alter_power_roll talents are
        // added, so those talents can still raise it.
        m_power = Dungeon.it().rollDice(1, this.m_maxCasts);

        // power rolls can be altered by skills etc. 
        if (getOwner().getProperty(eCharacterProperty.eMovement) == 0)
            m_power = 0;

        UnitTalentList list = new UnitTalentList();
        
        getOwner().getTalentList("alter_power_roll", list);

        foreach (IUnitTalent talent in list)
        {
            // Every "alter_power_roll" talent is assumed to be a UnitTalentWithValue. Its value
            // may be negative.
            UnitTalentWithValue value = (UnitTalentWithValue)talent;

            m_power += (int)value.getValue();
        }

        // Clamping to 0 also keeps power off -1, so rollForMechanic does not roll again until the
        // next enemy turn.
        if (m_power < 0)
            m_power = 0;

        // i only advances on a successful pick, and every failed pick lowers m_power, so the loop
        // runs at most the rolled power times. For example, power 3 with one empty slot hit leaves
        // power 2 and two spells queued. The same spell can be queued more than once.
        for (int i = 0; i < m_power; )
        {
            // The selection roll is 1-based. It must give 1 to 12 to stay inside the 12-slot
            // array.
            int choice = DiceMaths.it().getResultFromString(m_selectionRoll, DiceRollMode.eDiceRollResult) - 1;

            int char_id = m_spellIDs[choice];

            if (char_id == 0)
                m_power--;
            else
            {
                IUnitTalent talent = this.getOwner().getTalentWithID(char_id);

                // A spell that cannot trigger right now is dropped rather than rerolled, costing a
                // point of power.
                if (talent != null && talent.canBeTriggered())
                {
                    m_castList[i] = talent;

                    ++i;
                }
                else
                    m_power--;
            }
        }
        
        // Shows the final power after empty or untriggerable picks have been removed.
        CombatTextManager.it().triggerCombatTextUp(this.getOwner().getTransform().GetColumn(3), 

                                                        1.0f, 

                                                        UIColor.blueColor, 1.25f, NSString.stringWithFormat ("%i %", 

                                                        this.m_power, 
                                                        Localisation.GetLocalisedString("LOC_POWER")));
   
    }
    
    // Get the maximum casts per roll.
    public int getMaxCasts()
    {
        return m_maxCasts;
    }
    
    // Cast a spell.
    public void castSpell()
    {
        // Requires m_power >= 1. With power 3, successive calls cast m_castList[2], then [1], then
        // [0].
        IUnitTalent talent = (IUnitTalent)this.m_castList[this.m_power - 1];
        
        talent.performMechanic();
        
        this.m_power--;
    }
    
    // Stop or allow spell casting.
    public void inhibitSpells(bool inhibit)
    {
        this.m_inhibitSpells = inhibit;
    }

    // Fight in melee?
    public bool getFightInMelee()
    {
        return m_fightInMelee;
    }
    
    // ---------------------------------------------------------------------------
    // Member variables.
    // ---------------------------------------------------------------------------
    protected string m_selectionRoll;                   // A roll used to decide a spell result from the spellIDs
    protected int m_maxCasts;                            // The maximum amount of casts per roll.
    protected int m_power;                            // the current power 
    /// <summary>
    /// Index 0 holds spell 1, loaded from key "s1".
    /// </summary>
    protected int[] m_spellIDs = new int[(int)SpellPoolSize.eMaxSpellsInPool];                     // Array of charIDs that this spell will cast, one will be selected each time it trigger's.
    protected bool m_inhibitSpells;                      // If this is set spells wont get cast.
    protected bool m_fightInMelee;                      // If this is set the unit will attack even if melee isnt ideal.
    /// <summary>
    /// Only the first m_power entries belong to the current roll. Entries beyond that keep spells
    /// from earlier rolls.
    /// </summary>
    protected IUnitTalent[] m_castList = new IUnitTalent[(int)SpellPoolSize.eMaxSpellsInPool];                    // Once the power's rolled these are the chars that will get cast.

} ///#index_end
