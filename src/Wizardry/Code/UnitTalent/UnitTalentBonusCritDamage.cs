/*
 * Builds a damage bonus for critical hits from a dice-maths string and a whole-number multiplier,
 * and can show it on its owner as a positive status effect. The static registrar links the talent
 * name to its creation, editor-export and SQL-import functions. The export describes three
 * parameters in order: bonus damage, bonus multiplier and show status effect. The import copies
 * columns p1 to p3 into the keys the constructor reads, and fills in defaults for the last two.
 * Code elsewhere calls applyBonus with a damage value passed by ref, which updates it in place.
 */
using ExtensionMethods;

public class UnitTalentBonusCritDamage : IUnitTalent
{
    //------------------------------------------------------------------------------------------
    string m_bonusDamage;       //so that players can upgrade with more damage.
    /// <summary>
    /// Stays 1 unless the dictionary holds a positive "bonusmultiplier".
    /// </summary>
    int m_bonusMultiplier;   //foreseeing stronger critical hits that do 3x instead of 2x etc 
    /// <summary>
    /// When set, this flag gives the talent a positive status type and puts it in the owner's
    /// status list.
    /// </summary>
    bool m_showStatusEffect;    //either a positive or invisible status effect
    //------------------------------------------------------------------------------------------
    //playables only
    //
    public UnitTalentBonusCritDamage( NSMutableDictionary dict ) : base(dict)
    {
        // May be null if the import found no p1 column, because the import only sets this key when
        // the column exists.
        m_bonusDamage = (string)dict.objectForKey( "bonusdamage" );
        m_bonusMultiplier = 1;
        m_showStatusEffect = dict.objectForKey( "show_status_effect" ).boolValue();

        // A value of zero or below is ignored and the multiplier stays 1; for example 0 gives 1
        // and 3 gives 3.
        int multiplier = dict.objectForKey( "bonusmultiplier" ).intValue();
        if( multiplier > 0 )
            m_bonusMultiplier = multiplier;

        // The status type is only changed when the effect is shown; otherwise it keeps whatever
        // the base constructor set.
        if( m_showStatusEffect )
            setStatusEffectType( eStatusEffectType.eStatusEffectPositive );
    }

    /// <summary>
    /// Registers this class under "bonus_crit_damage" so that the registry can create, export and
    /// import it by name.
    /// </summary>
    static private IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar( UnitTalentBonusCritDamage.getNameStatic(), new IUnitTalentCreationFunction( UnitTalentBonusCritDamage.create ), new EditorExportFunction( UnitTalentBonusCritDamage.getEditorExportDictionary ), new EditorImportFunction( UnitTalentBonusCritDamage.convertSQLDictionaryToGameDictionary ) );
    public static NSDictionary getEditorExportDictionary()
    {
        /*    example dictionary
        {    name=bonus_crit_damage
            required =
            {
                0 =
                {name=Bonus damage
                tooltip=use dicemaths
                type=2
                pindex=0
                sql=}
            }
            optional =
            {
                0 =
                {name=Bonus Multiplier
                tooltip=a number 1 = no change
                type=0
                pindex=0
                sql=}
            }
        }*/
        NSMutableDictionary dictionary = new NSMutableDictionary();
        dictionary.setObjectforKey( UnitTalentBonusCritDamage.getNameStatic(), "name" );

        // The counter carries on from the required block into the optional one, so the pindex
        // values run 0 for bonus damage, 1 for multiplier and 2 for show status.
        int index=0;
        
        NSMutableDictionary requiredDict = new NSMutableDictionary();
        NSMutableDictionary dicemaths = new NSMutableDictionary();
        dicemaths.setObjectforKey( "Bonus damage", "name" );
        dicemaths.setObjectforKey( "use dicemaths", "tooltip" );
        dicemaths.setObjectforKey( NSNumber.numberWithInt( (int)UnitTalentEditorValueType.eUnitTalentEditorValueType_String ), "type" );
        dicemaths.setObjectforKey( NSNumber.numberWithInt( index ), "pindex" );
        dicemaths.setObjectforKey( "", "sql" );
        // Parameter entries are keyed by their index written as a string, for example "0".
        requiredDict.setObjectforKey( dicemaths, NSNumber.numberWithInt( index ).stringValue() );
        index++;

        dictionary.setObjectforKey( requiredDict, "required" );
        
        NSMutableDictionary optionalDict = new NSMutableDictionary();
        NSMutableDictionary bonusMultiplier = new NSMutableDictionary();
        bonusMultiplier.setObjectforKey( "Bonus Multiplier", "name" );
        bonusMultiplier.setObjectforKey( "a number 1 = no change", "tooltip" );
        bonusMultiplier.setObjectforKey( NSNumber.numberWithInt( (int)UnitTalentEditorValueType.eUnitTalentEditorValueType_Int ), "type" );
        bonusMultiplier.setObjectforKey( NSNumber.numberWithInt( index ), "pindex" );
        bonusMultiplier.setObjectforKey( "", "sql" );
        optionalDict.setObjectforKey( bonusMultiplier, NSNumber.numberWithInt( index ).stringValue() );
        index++;


        NSMutableDictionary showStatDict = new NSMutableDictionary();
        showStatDict.setObjectforKey( "Show Status Effect", "name" );
        showStatDict.setObjectforKey( "", "tooltip" );
        showStatDict.setObjectforKey( NSNumber.numberWithInt((int)UnitTalentEditorValueType.eUnitTalentEditorValueType_Int), "type" );
        showStatDict.setObjectforKey( NSNumber.numberWithInt( index ), "pindex" );
        showStatDict.setObjectforKey( "", "sql" );
        optionalDict.setObjectforKey( showStatDict, NSNumber.numberWithInt( index ).stringValue() );
        index++;

        dictionary.setObjectforKey( optionalDict, "optional" );
        return dictionary;
    }
    
    /// <summary>
    /// Column p1 holds the parameter with pindex 0, p2 holds pindex 1 and p3 holds pindex 2,
    /// because the index starts at 1 after the type column.
    /// </summary>
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary( string typeIdentifier, NSMutableDictionary sql )
    {
        NSMutableDictionary newDict = new NSMutableDictionary();
        
        object idObj = sql.objectForKey( "id" );
        if( idObj != null )
            newDict.setObjectforKey( idObj, "id" );
        
        object typeObj = sql.objectForKey( typeIdentifier );
        if( typeObj != null )
            newDict.setObjectforKey( typeObj, "type" );
        
        int index = 1;  //after the type
        
        NSObject bonusDamage = sql.objectForKey( NSString.stringWithFormat( "p%i", index ) );
        // No default is given here, so a missing p1 leaves "bonusdamage" out of the dictionary.
        if( bonusDamage != null )
            newDict.setObjectforKey( bonusDamage, "bonusdamage" );
        index++;

        NSObject bonusMultiplier = sql.objectForKey( NSString.stringWithFormat( "p%i", index ) );
        // A missing column or an empty string becomes 1.0, and the constructor reads that as the
        // integer 1, which means no change.
        if( bonusMultiplier == null || ( typeof(string).IsInstanceOfType(bonusMultiplier.GetObject()) && bonusMultiplier.GetObject().Equals(string.Empty) ) )
            bonusMultiplier = NSNumber.numberWithFloat( 1.0f );
        newDict.setObjectforKey( bonusMultiplier, "bonusmultiplier" );  
        
        index++;
        
        NSObject showStat = sql.objectForKey( NSString.stringWithFormat( "p%i", index ) );
        // A missing column or an empty string defaults to 0, so the status effect is hidden unless
        // the data asks for it.
        if( showStat == null || ( typeof(string).IsInstanceOfType(showStat.GetObject()) && showStat.GetObject().Equals(string.Empty) ) )
            showStat = NSNumber.numberWithFloat( 0.0f );
        newDict.setObjectforKey( showStat, "show_status_effect" );
        
        index++;
        
        return newDict;
    }
    

    public static IUnitTalent create( NSMutableDictionary dict )
    {
        return new UnitTalentBonusCritDamage( dict );
    }

    public static string getNameStatic()
    {
        return "bonus_crit_damage";
    }

    public override string getNameIUnitTalent()
    {
        return UnitTalentBonusCritDamage.getNameStatic();
    }

    public override bool respondsToIUnitTalent( string typeName )
    {
        // The talent answers to its own name first; any other name goes to the base IUnitTalent
        // helper.
        if( typeName.Equals( UnitTalentBonusCritDamage.getNameStatic() ) )
            return true;

        return base.IUnitTalentRespondsToIUnitTalent( typeName );
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    //------------------------------------------------------------------------------------------
    //public packaged
    //

    
    public override void addToUnit( Unit owner )
    {
        // The base call runs first, so the owner is attached before the status effect is added.
        base.addToUnit( owner );
        
        if( m_showStatusEffect )
            owner.addStatusEffect( this );
    }
    
    public override void removeFromUnit()
    {
        // This runs before base.removeFromUnit, and the null check skips the status removal when
        // no owner is set.
        if( m_showStatusEffect && getOwner() != null )
            getOwner().removeStatusEffect( this );
        
        base.removeFromUnit();
    }
    
    public void applyBonus( ref int baseDamage )
    {
        // Dice are rolled again on every call, so repeated crits can get different bonuses.
        int bonusMod = DiceMaths.it().getResultFromString( m_bonusDamage, DiceRollMode.eDiceRollResult );
        baseDamage += bonusMod;
        
        // The bonus is added before the multiplier is applied; for example base 10, roll 3 and
        // multiplier 2 give (10 + 3) * 2 = 26.
        baseDamage *= m_bonusMultiplier;
    }
}
