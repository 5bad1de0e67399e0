/*
 * When the dungeon leaves a named state, damages units in every group that has an AI controller.
 * Each unit gets its own dice roll, raised to at least 1, and can be limited to units that own a
 * spell pool. onDungeonStateChangedFrom queues a CATalentRoll, and performMechanic then loops over
 * all groups and their units and applies damage through CombatManager with the owner as the
 * attacker. If any unit was damaged, one combat text with the talent's display name appears at the
 * owner's position. The SQL import maps columns p1 to p3 to state, damage and castersonly.
 */
using ExtensionMethods;
using UnityEngine;

public class UnitTalentDamageOthersOnEvent : IUnitTalent
{
    //------------------------------------------------------------------------------------------
    string m_stateName;
    /// <summary>
    /// A dice-maths string, rolled separately for each target unit.
    /// </summary>
    string m_damage;         
    /// <summary>
    /// A caster is a unit that has a spell pool talent.
    /// </summary>
    bool m_castersOnly;
    
    //------------------------------------------------------------------------------------------
    //playables only
    //
    public UnitTalentDamageOthersOnEvent( NSMutableDictionary dict ) : base(dict)
    {
        m_stateName = (string)dict.objectForKey( "state" );
        m_damage = (string)dict.objectForKey( "damage" );
        m_castersOnly = dict.objectForKey( "castersonly" ).boolValue();
    }
    
    static private IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar( UnitTalentDamageOthersOnEvent.getNameStatic(), new IUnitTalentCreationFunction( UnitTalentDamageOthersOnEvent.create ), new EditorExportFunction( UnitTalentDamageOthersOnEvent.getEditorExportDictionary ), new EditorImportFunction( UnitTalentDamageOthersOnEvent.convertSQLDictionaryToGameDictionary ) );
    public static NSDictionary getEditorExportDictionary()
    {
        /*    example dictionary
        {    name=damage_others_on_event
            required =
            {
                0 =
                {name=Exit state trigger
                tooltip=example: playerturn
                type=2
                pindex=0
                sql=}
                1 =
                {name=damage
                tooltip=use dicemaths
                type=2
                pindex=1
                sql=}
                2 =
                {name=casters only
                tooltip=
                type=0
                pindex=2
                sql=}
            }
            optional =
            {
            }
        }*/
        NSMutableDictionary dictionary = new NSMutableDictionary();
        dictionary.setObjectforKey( UnitTalentDamageOthersOnEvent.getNameStatic(), "name" );
        
        int index=0;
        
        NSMutableDictionary requiredDict = new NSMutableDictionary();
        NSMutableDictionary effectState = new NSMutableDictionary();
        effectState.setObjectforKey( "Exit state trigger", "name" );
        effectState.setObjectforKey( "example: playerturn", "tooltip" );
        effectState.setObjectforKey( NSNumber.numberWithInt( (int)UnitTalentEditorValueType.eUnitTalentEditorValueType_String ), "type" );
        effectState.setObjectforKey( NSNumber.numberWithInt( index ), "pindex" );
        effectState.setObjectforKey( "", "sql" );
        requiredDict.setObjectforKey( effectState, NSNumber.numberWithInt( index ).stringValue() );
        index++;
        
        NSMutableDictionary dicemaths = new NSMutableDictionary();
        dicemaths.setObjectforKey( "Damage", "name" );
        dicemaths.setObjectforKey( "use dicemaths", "tooltip" );
        dicemaths.setObjectforKey( NSNumber.numberWithInt( (int)UnitTalentEditorValueType.eUnitTalentEditorValueType_String ), "type" );
        dicemaths.setObjectforKey( NSNumber.numberWithInt( index ), "pindex" );
        dicemaths.setObjectforKey( "", "sql" );
        requiredDict.setObjectforKey( dicemaths, NSNumber.numberWithInt( index ).stringValue() );
        index++;
        
        NSMutableDictionary castersOnly = new NSMutableDictionary();
        castersOnly.setObjectforKey( "Casters only", "name" );
        castersOnly.setObjectforKey( "", "tooltip" );
        castersOnly.setObjectforKey( NSNumber.numberWithInt( (int)UnitTalentEditorValueType.eUnitTalentEditorValueType_Int ), "type" );
        castersOnly.setObjectforKey( NSNumber.numberWithInt( index ), "pindex" );
        castersOnly.setObjectforKey( "", "sql" );
        // Casters-only is a required integer parameter with pindex 2.
        requiredDict.setObjectforKey( castersOnly, NSNumber.numberWithInt( index ).stringValue() );
        index++;
        
        dictionary.setObjectforKey( requiredDict, "required" );
        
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
        
        NSObject state = sql.objectForKey( NSString.stringWithFormat( "p%i", index ) );
        if( state != null )
            newDict.setObjectforKey( state, "state" );
        index++;
        
        NSObject damage = sql.objectForKey( NSString.stringWithFormat( "p%i", index ) );
        if( damage != null )
            newDict.setObjectforKey( damage, "damage" );
        index++;
        
        NSObject castersonly = sql.objectForKey( NSString.stringWithFormat( "p%i", index ) );
        // No default is given, so a missing p3 leaves "castersonly" out of the dictionary.
        if( castersonly != null )
            newDict.setObjectforKey( castersonly, "castersonly" );
        index++;
        
        return newDict;
    }
    
    
    public static new IUnitTalent create( NSMutableDictionary dict )
    {
        return new UnitTalentDamageOthersOnEvent( dict );
    }
    
    public static new string getNameStatic()
    {
        return "damage_others_on_event";
    }
    
    public override string getNameIUnitTalent()
    {
        return UnitTalentDamageOthersOnEvent.getNameStatic();
    }
    
    public override bool respondsToIUnitTalent( string typeName )
    {
        if( typeName.Equals( UnitTalentDamageOthersOnEvent.getNameStatic() ) )
            return true;
        
        // Any other name goes to the base IUnitTalent helper, not to a parent class chain.
        return base.IUnitTalentRespondsToIUnitTalent( typeName );
    }
    
    public override void Dispose()
    {
        base.Dispose();
    }
    
    
    //------------------------------------------------------------------------------------------
    //public packaged
    //
    
    public override void onDungeonStateChangedFrom( string stateName )
    {
        if( !stateName.Equals( m_stateName ) )
            return;
        //we call damage from the state machine step begin function
        CATalentRoll newRoll = new CATalentRoll( this );
        // Queued without enabling camera control.
        Choreographer.it().queueChoreographedAction( newRoll );
    }
    
    public override bool rollForMechanic()
    {
        // Always true; nothing here checks whether the owner is alive.
        return true;
    }

    public override void performMechanic()
    {
        bool didEffect = false;
        Dungeon dungeon = Dungeon.it();

        // The group count is read once before the loop starts.
        int numGroups = dungeon.getUnitGroupCount();
        for( int group = 0; group < numGroups; ++group )
        {
            UnitGroup unitGroup = dungeon.getUnitGroup( group );
            // Null groups and groups without an AI controller are skipped entirely.
            if( unitGroup == null || unitGroup.getAIController() == null )
                continue;

            int unitCount = unitGroup.getUnitCount();
            for( int u = 0; u < unitCount; ++u )
            {
                Unit unit = unitGroup.getUnit( u );

                //it is possible to have a mechanic set to casters only
                if( m_castersOnly && unit.getTalent( UnitTalentSpellPool.getNameStatic() ) == null )
                    continue;

                if( !unit.isAlive() || !unit.isPlaced() )
                    continue;

                int damage = DiceMaths.it().getResultFromStringForUnit( unit, m_damage, DiceRollMode.eDiceRollResult );
                // A roll of 0 or below becomes 1, so every unit that qualifies takes damage; for
                // example -2 gives 1.
                if( damage <= 0 )
                    damage = 1;

                // Damage is at least 1 at this point, so the cast to uint keeps its value.
                CombatManager.it().applyDamage( getOwner(), unit, (uint)damage );
                didEffect = true;
            }
        }

        // The text appears once per trigger, not once per unit, and only when at least one unit
        // was damaged.
        if( didEffect )
            CombatTextManager.it().triggerCombatText( getOwner().getPosition(), new Vector4(0,0,0,0), UIColor.whiteColor, 1.0f, getDisplayName() );
    }
}
