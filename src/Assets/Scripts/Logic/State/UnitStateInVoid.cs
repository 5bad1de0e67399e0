/*
 * A unit state registered under "in_void". When it is pushed, it permanently removes every
 * breakable stat-modifier talent from its owner and disposes each one. The state is destroyed when
 * it is popped.
 */
using System;

public class UnitStateInVoid : IUnitState
{
	public UnitStateInVoid( NSMutableDictionary dict ) : base( dict ){}
	/// <summary>
	/// Static registration maps the name "in_void" to create, so a state can be built from its name
	/// and a dictionary.
	/// </summary>
	private static IUnitStateRegistrar s_registrar = new IUnitStateRegistrar( getNameStatic(), new IUnitStateCreationFunction( create ) );

	public static IUnitState create( NSMutableDictionary dict )
	{
		return new UnitStateInVoid( dict );
	}
	
	public static string getNameStatic()
	{
		return "in_void";
	}
	

	public override string getNameIUnitState()
	{
		return UnitStateInVoid.getNameStatic();
	}

	public override bool respondsToIUnitState( string typeName )
	{
		return typeName.Equals( UnitStateInVoid.getNameStatic() ) || base.respondsToIUnitState( typeName );
	}

	public override void Dispose()
	{
		base.Dispose();
	}
	
	public override void onPush()
	{
		base.onPush();
		
		UnitTalentList lst = new UnitTalentList();
		
		// The list is filled with the owner's talents that match the breakable stat-modifier name,
		// so the loop below changes only this copy of the owner's talents.
		getOwner().getTalentList(UnitTalentStatModifierBreakable.getNameStatic(), lst);
		
		foreach(IUnitTalent talent in lst)
		{
			talent.removeFromUnitPermanent();
			talent.Dispose();
		}
	}
	
	public override bool destroyOnPop()
	 { 
		return true; 
	}
}
