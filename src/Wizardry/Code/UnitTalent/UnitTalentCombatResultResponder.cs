/// <summary>
/// Abstract base for talents that react to combat outcomes. It answers to the name
/// "combat_respond", and every subclass must implement respondToCombatResult.
/// </summary>
public abstract class UnitTalentCombatResultResponder : IUnitTalent
{
    public UnitTalentCombatResultResponder( NSMutableDictionary dict ) : base(dict)
    {
    }

    public static string getNameStatic()
    {
        return "combat_respond";
    }

    public override string getNameIUnitTalent()
    {
        return UnitTalentCombatResultResponder.getNameStatic();
    }

    public override bool respondsToIUnitTalent( string typeName )
    {
        if( typeName.Equals( UnitTalentCombatResultResponder.getNameStatic() ) )
            return true;

        return base.IUnitTalentRespondsToIUnitTalent( typeName );
    }

    public override void Dispose()
    {
        base.Dispose();
    }
    
    /// <summary>
    /// Each concrete subclass decides here what to do with a finished combat.
    /// </summary>
    public abstract void respondToCombatResult( CombatResult combat );

}
