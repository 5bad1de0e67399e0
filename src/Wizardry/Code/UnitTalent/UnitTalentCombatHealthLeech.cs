/*
 * Heals the owner by a fraction of the wounds it deals in combat, with a heal of at least 1.
 * Combat code passes each CombatResult to respondToCombatResult; this talent acts only when the
 * owner is the source of a physical hit that caused wounds. The fraction comes from
 * "health_percent", which the SQL import fills from column p1. The talent is always marked as a
 * positive status effect, but it only joins the owner's status list when it has a non-empty
 * display name.
 */
using ExtensionMethods;
using UnityEngine;

public class UnitTalentCombatHealthLeech : UnitTalentCombatResultResponder
{
    //------------------------------------------------------------------------------------------
    float m_percentageHeal;
    
    //------------------------------------------------------------------------------------------
    //playables only
    //
    public UnitTalentCombatHealthLeech( NSMutableDictionary dict ) : base(dict)
    {
        // This is a fraction, not a percentage: 0.5 means half the wounds are healed.
        m_percentageHeal = dict.objectForKey( "health_percent" ).floatValue();
        setStatusEffectType( eStatusEffectType.eStatusEffectPositive );
    }
    
    static private IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar( UnitTalentCombatHealthLeech.getNameStatic(), new IUnitTalentCreationFunction( UnitTalentCombatHealthLeech.create ), new EditorExportFunction( UnitTalentCombatHealthLeech.getEditorExportDictionary ), new EditorImportFunction( UnitTalentCombatHealthLeech.convertSQLDictionaryToGameDictionary ) );
    
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dictionary = new NSMutableDictionary();
        dictionary.setObjectforKey( UnitTalentCombatHealthLeech.getNameStatic(), "name" );
        
        int index=0;
        
        NSMutableDictionary requiredDict = new NSMutableDictionary();
        NSMutableDictionary healthPercent = new NSMutableDictionary();
        healthPercent.setObjectforKey( "Health Applied", "name" );
        healthPercent.setObjectforKey( "(0-1) fraction of damage caused that is transfered to health", "tooltip" );
        healthPercent.setObjectforKey( NSNumber.numberWithInt( (int)UnitTalentEditorValueType.eUnitTalentEditorValueType_Float ), "type" );
        healthPercent.setObjectforKey( NSNumber.numberWithInt( index ), "pindex" );
        healthPercent.setObjectforKey( "", "sql" );
        requiredDict.setObjectforKey( healthPercent, NSNumber.numberWithInt( index ).stringValue() );
        index++;
        
        dictionary.setObjectforKey( requiredDict, "required" );
        
        // The talent has no optional parameters, so an empty dictionary is exported.
        NSMutableDictionary optionalDict = new NSMutableDictionary();
        
        dictionary.setObjectforKey( optionalDict, "optional" );
        return dictionary;
    }
    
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
        
        NSObject health_percent = sql.objectForKey( NSString.stringWithFormat( "p%i", index ) );
        // Only copied when column p1 exists; no default is given.
        if( health_percent != null )
            newDict.setObjectforKey( health_percent, "health_percent" );
        index++;
        
        return newDict;
    }

    /// <summary>
    /// Uses new to hide the base class's static create, so the registrar's delegate points at this
    /// class.
    /// </summary>
    public static new IUnitTalent create( NSMutableDictionary dict )
    {
        return new UnitTalentCombatHealthLeech( dict );
    }
    
    public static new string getNameStatic()
    {
        return "combat_health_leech";
    }

    public override string getNameIUnitTalent()
    {
        return UnitTalentCombatHealthLeech.getNameStatic();
    }

    public override bool respondsToIUnitTalent( string typeName )
    {
        if( typeName.Equals( UnitTalentCombatHealthLeech.getNameStatic() ) )
            return true;

        // Falls back to the parent class, so this talent also answers to "combat_respond".
        return base.respondsToIUnitTalent( typeName );
    }

    public override void Dispose()
    {
        base.Dispose();
    }
    
    public override void addToUnit( Unit owner )
    {
        base.addToUnit( owner );
        
        // Adding and removing use the same display-name test, so a talent added to the status list
        // is also taken off it.
        if(getDisplayName().Length > 0)
            owner.addStatusEffect( this );
    }
    
    public override void removeFromUnit()
    {
        if(getDisplayName().Length > 0)
            getOwner().removeStatusEffect( this );
        base.removeFromUnit();
    }
    
    public override void respondToCombatResult( CombatResult combat )
    {
        // All four checks must pass: a hit, non-zero wounds, the owner as the attacker and a
        // physical source.
        if( combat.getHit() && combat.getWounds() != 0 && combat.getSource() == getOwner() && combat.getSourcePhysical() != null )
        {
            //do the health leech
            int leechAmount = (int)( combat.getWounds() * m_percentageHeal );
            // The fraction is truncated, then raised to at least 1; for example 7 wounds * 0.3 =
            // 2.1 gives 2, and 2 wounds * 0.25 = 0.5 gives 0, which becomes 1.
            leechAmount = Mathf.Max( 1, leechAmount );
            
            //limit leech to 1 per round based on non-predictive logic
            UnitTalentGetHit getHit = getOwner().getGetHitTalent();
            // Healing is applied only when the owner's get-hit talent reports fewer than 1 unit
            // wound. The second argument, true, is passed through to applyHealing.
            if( getHit.getUnitWounds() < 1 )
                getHit.applyHealing( leechAmount, true );
        }            
    }
}
