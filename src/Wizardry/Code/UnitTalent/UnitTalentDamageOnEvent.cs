/*
 * Deals dice-rolled damage to the talent's own owner each time the dungeon leaves a named state,
 * and can show itself as a negative status effect. onDungeonStateChangedFrom queues a CATalentRoll
 * on the Choreographer, and that roll is expected to call rollForMechanic and performMechanic.
 * performMechanic adds a flat modifier to the roll. If a caster warrior type is set and that party
 * member has a timed DOT talent, the damage goes through CombatManager as a magic attack credited
 * to that talent; otherwise it is applied directly. The modifier and caster type are not part of
 * the editor data; they arrive through setters and are saved by prepareForSave so they survive a
 * reload.
 */
using ExtensionMethods;

public class UnitTalentDamageOnEvent : UnitTalentStatModifier
{
    //------------------------------------------------------------------------------------------
    string m_stateName;
    /// <summary>
    /// A dice-maths string, rolled for the owner on every trigger.
    /// </summary>
    string m_damageString;      
    bool   m_showStatusEffect;
    int    m_numTurnsLeft;      //support for multi-turn damage effects in the future
    /// <summary>
    /// Added to every roll, and may be negative.
    /// </summary>
    int    m_damageModifier;    // +damageModifier / -damageModifier
    WQWarriorType m_casterWarriorType; // Warrior type for character that will be responsible for generating threat (0 if nobody)
    
    //------------------------------------------------------------------------------------------
    //playables only
    //
    public UnitTalentDamageOnEvent( NSMutableDictionary dict ) : base(dict)
    {
        m_stateName = (string)dict.objectForKey( "state" );
        m_damageString = (string)dict.objectForKey( "damage" );
        // The import defaults this to 1, so the status effect is shown unless the data turns it
        // off.
        m_showStatusEffect = dict.objectForKey( "showstatus" ).boolValue();
        // The import never writes this key or "casterWarriorType"; both are only present once
        // prepareForSave has stored them.
        m_damageModifier = dict.objectForKey( "damage_modifier" ).intValue();
        // The stored integer is cast straight back to the enum.
        m_casterWarriorType = (WQWarriorType)dict.objectForKey( "casterWarriorType" ).intValue();
    }
    
    static private IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar( UnitTalentDamageOnEvent.getNameStatic(), new IUnitTalentCreationFunction( UnitTalentDamageOnEvent.create ), new EditorExportFunction( UnitTalentDamageOnEvent.getEditorExportDictionary ), new EditorImportFunction( UnitTalentDamageOnEvent.convertSQLDictionaryToGameDictionary ) );
    public static NSDictionary getEditorExportDictionary()
    {
        /*    example dictionary
        {    name=damage_on_event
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
            }
            optional =
            {
                0 =
                {name=show status effect
                tooltip=0 or 1
                type=0
                pindex=2
                sql=}
            }
        }*/
        NSMutableDictionary dictionary = new NSMutableDictionary();
        dictionary.setObjectforKey( UnitTalentDamageOnEvent.getNameStatic(), "name" );
        
        // A single counter gives pindex 0 to the state trigger, 1 to damage and 2 to show status.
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
        
        dictionary.setObjectforKey( requiredDict, "required" );
        
        NSMutableDictionary optionalDict = new NSMutableDictionary();
        NSMutableDictionary showStat = new NSMutableDictionary();
        showStat.setObjectforKey( "Show status effect", "name" );
        showStat.setObjectforKey( "0 or 1", "tooltip" );
        showStat.setObjectforKey( NSNumber.numberWithInt( (int)UnitTalentEditorValueType.eUnitTalentEditorValueType_Int ), "type" );
        showStat.setObjectforKey( NSNumber.numberWithInt( index ), "pindex" );
        showStat.setObjectforKey( "", "sql" );
        optionalDict.setObjectforKey( showStat, NSNumber.numberWithInt( index ).stringValue() );
        index++;
        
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
        
        NSObject showStatus = sql.objectForKey( NSString.stringWithFormat( "p%i", index ) );
        // A missing or empty p3 becomes 1.0, which is the opposite of the hidden default in the
        // bonus-crit talent.
        if( showStatus == null || ( typeof(string).IsInstanceOfType(showStatus.GetObject()) && showStatus.GetObject().Equals(string.Empty) ) )
            showStatus = NSNumber.numberWithFloat( 1.0f );
        newDict.setObjectforKey( showStatus, "showstatus" );
        index++;
        
        return newDict;
    }
    

    public static new IUnitTalent create( NSMutableDictionary dict )
    {
        return new UnitTalentDamageOnEvent( dict );
    }
    
    public static new string getNameStatic()
    {
        return "damage_on_event";
    }
    
    public override string getNameIUnitTalent()
    {
        return UnitTalentDamageOnEvent.getNameStatic();
    }
    
    public override bool respondsToIUnitTalent( string typeName )
    {
        if( typeName.Equals( UnitTalentDamageOnEvent.getNameStatic() ) )
            return true;
        
        return base.respondsToIUnitTalent( typeName );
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
        // Uses an exact string match with Equals, so the state name must match in spelling and
        // case.
        if( !stateName.Equals( m_stateName ) )
            return;
        //we call damage from the state machine step begin function
        CATalentRoll newRoll = new CATalentRoll( this );
        // Camera control is turned on for this roll; the damage-others talent does not do this.
        newRoll.setEnableCameraControl( true );
        Choreographer.it().queueChoreographedAction( newRoll );
    }
    
    public override void addToUnit( Unit owner )
    {
        base.addToUnit( owner );
        // The status type is set again after the base add, and again after removal.
        updateStatusEffect();
    }
    
    public override void removeFromUnit()
    {
        base.removeFromUnit();
        updateStatusEffect();
    }
    
    public override void prepareForSave()
    {
        base.prepareForSave();
        // Written into the talent's own dictionary so that the constructor reads it back when the
        // talent is rebuilt.
        getDictionary().setObjectforKey( NSNumber.numberWithInt( m_damageModifier ), "damage_modifier" );
        getDictionary().setObjectforKey( NSNumber.numberWithInt( (int)m_casterWarriorType ), "casterWarriorType" );
    }

    public void setDamageModifer(int modifier)
    {
        m_damageModifier = modifier;
    }
    
    public void setCasterWarriorType(WQWarriorType warriorType)
    {
        m_casterWarriorType = warriorType;
    }
    
    public override bool rollForMechanic()
    {
        // Always fires for an owner that is alive and placed; otherwise the base class decides.
        if( getOwner().isAlive() && getOwner().isPlaced() )
            return true;
        
        return base.rollForMechanic ();
    }

    public override void performMechanic()
    {
        int damage = DiceMaths.it().getResultFromStringForUnit( getOwner(), m_damageString, DiceRollMode.eDiceRollResult );
        // The result is not clamped; for example a roll of 3 with modifier -4 gives -1.
        damage += m_damageModifier;

        bool threatGenerated = false;
        // The threat path is only tried when a caster type is set.
        if( m_casterWarriorType != WQWarriorType.WARRIOR_NONE )
        {
            // Check if the character of the caster warrior type is still alive
            Unit unit = Adventure.it().getParty().getWarriorUnit( m_casterWarriorType );
            // A null result, meaning that party member is not present, falls through to direct
            // damage.
            if( unit != null )
            {
                // WizardryQuest - special handling for "Zelda's Call": DOT effect triggers threat for
                // summoner if party member turned into zombie
                UnitTalentList dotTalents = new UnitTalentList( );
                // Fills the list with the party unit's talents that carry the timed DOT proxy
                // name.
                unit.getTalentList( UnitTalentTimedProxyDOT.getNameStatic( ), dotTalents );
                if( dotTalents.size( ) > 0 )
                {
                    // If there are several DOT talents, only the first one is credited with the
                    // attack.
                    IUnitTalent dotTalent = dotTalents.front( );
                    // Registers a magic attack from that DOT talent against the owner's get-hit
                    // talent, using the damage already rolled, then applies it through the ref
                    // CombatResult.
                    CombatResult combat = CombatManager.it( ).registerMagicAttack( dotTalent, getOwner( ).getGetHitTalent( ), damage );
                    CombatManager.it( ).applyAttack( ref combat );
                    threatGenerated = true;
                }
            }
        }
        
        if ( ! threatGenerated )
            getOwner().getGetHitTalent().takeDamage( damage, null, true );

        // Base mechanic handling runs after the damage, whichever path was taken.
        base.performMechanic();
    }


    public string getDamageString()
    {
        return m_damageString;
    }

    //------------------------------------------------------------------------------------------
    //private unpackaged functions
    //
    
    private void updateStatusEffect()
    {
        // Shown effects are marked negative; hidden ones get the none type.
        if( m_showStatusEffect )
            setStatusEffectType( eStatusEffectType.eStatusEffectNegative );
        else
            setStatusEffectType( eStatusEffectType.eStatusEffectNone );
    }
    
}
