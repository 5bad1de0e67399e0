/*
 * A stat-modifier talent with two optional string parameters, a hit modifier and a ranged hit
 * modifier. The SQL import stores these under the keys "14" and "15". Its only behaviour of its
 * own is in onOwnerDeath: when the owner dies while the player group exists and is not defeated,
 * it runs the base death handling and then requests the curse-crypt death event chain. Everything
 * else, including reading the modifiers, is left to the UnitTalentStatModifier base constructor.
 */
using ExtensionMethods;

public class UnitTalentCursedToof : UnitTalentStatModifier
{
    //------------------------------------------------------------------------------------------
    //playables only
    //
    public UnitTalentCursedToof( NSMutableDictionary dict ) : base(dict)  {   }
    
    static private IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar( UnitTalentCursedToof.getNameStatic(), new IUnitTalentCreationFunction( UnitTalentCursedToof.create ), new EditorExportFunction( UnitTalentCursedToof.getEditorExportDictionary ), new EditorImportFunction( UnitTalentCursedToof.convertSQLDictionaryToGameDictionary ) );
    public static NSDictionary getEditorExportDictionary()
    {
        /*    example dictionary
        {    name=cursed_toof
            required =
            {
            }
            optional =
            {
                0 =
                {name=Hit Modifier
                tooltip=
                type=2
                pindex=0
                sql=}
                1 =
                {name=Ranged hit Modifier
                tooltip=
                type=2
                pindex=1
                sql=}
            }
        }*/
        NSMutableDictionary dictionary = new NSMutableDictionary();
        dictionary.setObjectforKey( UnitTalentCursedToof.getNameStatic(), "name" );

        int index=0;
        // The required block is empty, so both parameters are optional, with pindex 0 and 1.
        NSMutableDictionary requiredDict = new NSMutableDictionary();
                
        dictionary.setObjectforKey( requiredDict, "required" );
                
        NSMutableDictionary optionalDict = new NSMutableDictionary();
        NSMutableDictionary hitModDict = new NSMutableDictionary();
        hitModDict.setObjectforKey( "Hit Modifier", "name" );
        hitModDict.setObjectforKey( "", "tooltip" );
        hitModDict.setObjectforKey( NSNumber.numberWithInt( (int)UnitTalentEditorValueType.eUnitTalentEditorValueType_String ), "type" );
        hitModDict.setObjectforKey( NSNumber.numberWithInt( index ), "pindex" );
        hitModDict.setObjectforKey( "", "sql" );
        optionalDict.setObjectforKey( hitModDict, NSNumber.numberWithInt( index ).stringValue() );
        index++;
        
        NSMutableDictionary rangedHitModDict = new NSMutableDictionary();
        rangedHitModDict.setObjectforKey( "Ranged hit Modifier", "name" );
        rangedHitModDict.setObjectforKey( "", "tooltip" );
        rangedHitModDict.setObjectforKey( NSNumber.numberWithInt( (int)UnitTalentEditorValueType.eUnitTalentEditorValueType_String ), "type" );
        rangedHitModDict.setObjectforKey( NSNumber.numberWithInt( index ), "pindex" );
        rangedHitModDict.setObjectforKey( "", "sql" );
        optionalDict.setObjectforKey( rangedHitModDict, NSNumber.numberWithInt( index ).stringValue() );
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
        
        NSObject toHit = sql.objectForKey( NSString.stringWithFormat( "p%i", index ) );
        // A missing or empty p1 becomes an empty-string object, so the key is always present after
        // import.
        if( toHit == null || ( typeof(string).IsInstanceOfType(toHit.GetObject()) && toHit.GetObject().Equals(string.Empty) ) )
            toHit = new NSObject( string.Empty );
        // Stored under the numeric key "14" rather than a named key; p2 goes to "15" below.
        newDict.setObjectforKey( toHit, "14" );  
        index++;
        
        NSObject aimToHit = sql.objectForKey( NSString.stringWithFormat( "p%i", index ) );
        if( aimToHit == null || ( typeof(string).IsInstanceOfType(aimToHit.GetObject()) && aimToHit.GetObject().Equals(string.Empty) ) )
            aimToHit = new NSObject( string.Empty );
        newDict.setObjectforKey( aimToHit, "15" );

        index++;

        return newDict;
    }
    

    public static new IUnitTalent create( NSMutableDictionary dict )
    {
        return new UnitTalentCursedToof( dict );
    }
    
    public static new string getNameStatic()
    {
        return "cursed_toof";
    }
    
    public override string getNameIUnitTalent()
    {
        return UnitTalentCursedToof.getNameStatic();
    }
    
    public override bool respondsToIUnitTalent( string typeName )
    {
        if( typeName.Equals( UnitTalentCursedToof.getNameStatic() ) )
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

    
    public override void onOwnerDeath()
    {
        UnitGroup playerGroup = Dungeon.it().getPlayerUnitGroup();
        // Returning early skips both the base death handling and the event request.
        if( playerGroup == null || playerGroup.isDefeated() )
            return;
        
        // Base death handling runs before the event chain is requested.
        base.onOwnerDeath();
        EventManager.it().requestEventChain( (int)EventManager.eEventChain.Event_Curse_Crypt_Die );
    }
}
