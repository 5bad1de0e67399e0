using System;
using ExtensionMethods;

/// <summary>
/// Talent that changes a slave stat by a fixed step for every master change step by which the
/// owner's master stat differs from its unmodified value.
/// </summary>
public class UnitTalentStatDependence : IUnitTalent ///#index_start
{
    // ---------------------------------------------------------------------------------------------------------------------------------------
    // Register the talent.
    // ---------------------------------------------------------------------------------------------------------------------------------------
    
    // This variable registers the talent with the system, you must register a unique name.
    static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(UnitTalentStatDependence.getNameStatic(), 
                                                                        new IUnitTalentCreationFunction(UnitTalentStatDependence.create),
                                                                        new EditorExportFunction(UnitTalentStatDependence.getEditorExportDictionary),
                                                                        new EditorImportFunction(UnitTalentStatDependence.convertSQLDictionaryToGameDictionary));
    
    // This function returns the dictionary that is sent to the editor for exporting to the database. Contains details of everything that 
    // the talent requires to work.
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary allDict = new NSMutableDictionary();
        
        allDict.setObjectforKey(getNameStatic(), "name");
        
        // Add required items.
        int pi = 0;
        // All five fields are required. The constructor reads every one of them without a
        // fallback.
        NSMutableDictionary requiredDict = new NSMutableDictionary();
        
        // masterstat
        {
            NSMutableDictionary dict = new NSMutableDictionary();
            
            dict.setObjectforKey("Master Stat", "name");
            dict.setObjectforKey("", "tooltip");
            dict.setObjectforKey(NSNumber.numberWithInt(0), "type");
            dict.setObjectforKey(NSNumber.numberWithInt(pi), "pindex");
            dict.setObjectforKey("", "sql");

            requiredDict.setObjectforKey(dict, NSNumber.numberWithInt(pi).stringValue());
            ++pi;
        }
        
        // slavestat
        {
            NSMutableDictionary dict = new NSMutableDictionary();
            
            dict.setObjectforKey("Slave Stat", "name");
            dict.setObjectforKey("", "tooltip");
            dict.setObjectforKey(NSNumber.numberWithInt(0), "type");
            dict.setObjectforKey(NSNumber.numberWithInt(pi), "pindex");
            dict.setObjectforKey("", "sql");

            requiredDict.setObjectforKey(dict, NSNumber.numberWithInt(pi).stringValue());
            ++pi;
        }
        
        // Masterchange
        {
            NSMutableDictionary dict = new NSMutableDictionary();
            
            dict.setObjectforKey("Master change", "name");
            dict.setObjectforKey("For every x change to stat", "tooltip");
            dict.setObjectforKey(NSNumber.numberWithInt(0), "type");
            dict.setObjectforKey(NSNumber.numberWithInt(pi), "pindex");
            dict.setObjectforKey("", "sql");

            requiredDict.setObjectforKey(dict, NSNumber.numberWithInt(pi).stringValue());
            ++pi;
        }
        
        // Slave change
        {
            NSMutableDictionary dict = new NSMutableDictionary();
            
            dict.setObjectforKey("Slave change", "name");
            dict.setObjectforKey("slave stat changes by x amaount", "tooltip");
            dict.setObjectforKey(NSNumber.numberWithInt(0), "type");
            dict.setObjectforKey(NSNumber.numberWithInt(pi), "pindex");
            dict.setObjectforKey("", "sql");

            requiredDict.setObjectforKey(dict, NSNumber.numberWithInt(pi).stringValue());
            ++pi;
        }

        // Round up
        {
            NSMutableDictionary dict = new NSMutableDictionary();
            
            dict.setObjectforKey("Round up", "name");
            dict.setObjectforKey("round up or down", "tooltip");
            dict.setObjectforKey(NSNumber.numberWithInt(0), "type");
            dict.setObjectforKey(NSNumber.numberWithInt(pi), "pindex");
            dict.setObjectforKey("", "sql");

            requiredDict.setObjectforKey(dict, NSNumber.numberWithInt(pi).stringValue());
            ++pi;
        }
        
        allDict.setObjectforKey(requiredDict, "required");
        
        // Add optional items.
        NSMutableDictionary optionalDict = new NSMutableDictionary();
        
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
        
        // Keys are read in export order starting at p1: p1 master stat, p2 slave stat, p3 master
        // change, p4 slave change, p5 round up.
        int pi = 1;
        
        // masterstat
        {
            NSObject val = (NSObject)sql.objectForKey("p" + pi.ToString());
             
            // A missing value leaves its key out of the game dictionary. The constructor then
            // reads that key without checking for it.
            if(val != null)
                game.setObjectforKey(val, "master_stat");
            
            ++pi;
        }    
        
        // slavestat
        {
            NSObject val = (NSObject)sql.objectForKey("p" + pi.ToString());
             
            if(val != null)
                game.setObjectforKey(val, "slave_stat"); 
            
            ++pi;
        }        
        
        // masterchange
        {
            NSObject val = (NSObject)sql.objectForKey("p" + pi.ToString());
            
            if(val != null)
                game.setObjectforKey(val, "master_change");   
            
            ++pi;
        }        
        
        // slavechange
        {
            NSObject val = (NSObject)sql.objectForKey("p" + pi.ToString());
            
                
            if(val != null)
                game.setObjectforKey(val, "slave_change");   
            
            ++pi;
        }
        
        // roundup
        {
            NSObject val = (NSObject)sql.objectForKey("p" + pi.ToString());
            
            if(val != null)
                game.setObjectforKey(val, "round_up");   
            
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
        return new UnitTalentStatDependence(dict);
    }
    
    // ---------------------------------------------------------------------------------------------------------------------------------------
    // Constructor / Destructor.
    // ---------------------------------------------------------------------------------------------------------------------------------------

    // Constructor should configure it's variables.
    public UnitTalentStatDependence(NSMutableDictionary dict) : base(dict) 
    {
        // Stats are stored as integers and cast to eCharacterProperty, so the stored number must
        // be a value of that enum.
        this.m_masterStat = (eCharacterProperty)dict.objectForKey("master_stat").intValue();
        this.m_slaveStat = (eCharacterProperty)dict.objectForKey("slave_stat").intValue();
        this.m_masterChange = dict.objectForKey("master_change").intValue();
        this.m_slaveChange = dict.objectForKey("slave_change").intValue();
        this.m_roundUp = dict.objectForKey("round_up").boolValue();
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
        return "stat_dependence";
    }

    // Release the talent.
    public override void Dispose()
    {
        base.Dispose();
    }

    // This function is called on objects that inherit this talent type directly, or indirectly during loading and when upgrades are purchased.
    // The function is used to add events to the reciever so they can listen to game events etc.
    public override void addToUnit(Unit owner)
    {
        base.addToUnit(owner);

        owner.addStatusEffect(this);    
    }

    // This function is called on character's that are about to be destroyed and removed from the game. If you've bound to events in the addToCharacter function
    // you need to unbind them here to prevent leaks.
    public override void removeFromUnit()
    {
        // Undoes the status effect registration made in addToUnit, in the reverse order of that
        // method.
        this.getOwner().removeStatusEffect(this);
        
        base.removeFromUnit();
    }


    // ---------------------------------------------------------------------------
    // StatusEffect implementation.
    // ---------------------------------------------------------------------------

    
    // This function allows the talent to alter the value of a char property.
    // Return the delta value here. 
    // IE: getCharProperty(eCharProperty.Str, originalValue), this character has 
    // talent TalentStatDeltaPlusN - this would return +n. This function would then keep
    // being called but no more talents would alter the value of str. The total of all 
    // these modifiers then gets summed together at the end along with the unmodified property to 
    // give you the new value. 
    public override int getPropertyModifier(eCharacterProperty property)
    {
        // Only the slave stat is modified. Every other property gets 0 from this talent.
        if (property != m_slaveStat)
            return 0;

        int unmod = this.getOwner().getUnmodifiedProperty(this.m_masterStat);
        int mod = this.getOwner().getProperty(this.m_masterStat);

        // Delta is the total of all modifiers currently on the master stat, ignoring its base
        // value.
        int delta = mod - unmod;

        // The sign of master change selects which direction counts. A positive value reacts only
        // to raised master stats, a negative one only to lowered ones. A delta of 0 passes through
        // and yields 0.
        if ((m_masterChange > 0 && delta < 0) || (m_masterChange < 0 && delta > 0))
            return 0;

        int value = 0;

        // Example: delta 5 with master change 2 gives 2.5, which rounds up to 3 or down to 2.
        // Delta -5 with master change -2 gives the same 2.5.
        if (this.m_roundUp) {
            value = (int)UnityEngine.Mathf.CeilToInt((float)delta / (float)m_masterChange);
        } else {
            value = (int)UnityEngine.Mathf.FloorToInt((float)delta / (float)m_masterChange);
        }

        // Each whole master step adds slave change to the slave stat. With 3 steps and slave
        // change -1 the modifier is -3.
        return value * this.m_slaveChange;
    }


    eCharacterProperty m_masterStat;
    eCharacterProperty m_slaveStat;
    int m_masterChange;
    int m_slaveChange;
    bool m_roundUp;
} ///#index_end
