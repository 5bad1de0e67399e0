/*
 * Defines the idle unit state, which only answers to the name "idle", registers a factory with
 * IUnitStateRegistrar and is destroyed when popped; every callback keeps IUnitState's empty
 * default.
 */
using System;

public class UnitStateIdle : IUnitState
{
	// Unit State Registration
	private static IUnitStateRegistrar s_registrar = new IUnitStateRegistrar( getNameStatic(), create, null, null );

	public UnitStateIdle(NSMutableDictionary dict) : base(dict)
	{
	}

	public static IUnitState create(NSMutableDictionary dict)
	{
		return new UnitStateIdle(dict);
	}

	public static string getNameStatic()
	{
		return "idle";
	}
	public override string getNameIUnitState()
	{
		return getNameStatic();
	}
	public override bool respondsToIUnitState(string typeName)
	{
		if(typeName.Equals(getNameStatic()) == true)
		{
			return true;
		}
		return base.respondsToIUnitState(typeName);
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public override bool destroyOnPop()
	{
		return true;
	}
};
