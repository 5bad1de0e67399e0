/*
 * Registers the "idle" state with the factory. Beyond the base class hooks it does nothing and has
 * no pop of its own, so it stays until something else removes it.
 */
using System;

public class MetaGameStateIdle : IMetaGameState
{
	public MetaGameStateIdle(NSMutableDictionary dict)
	{
	}
	
	//Start GetName Boilerplate
	
	//static
	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(getNameStatic(), new IMetaGameStateCreationFunction(create));
	
	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStateIdle(dict);
	}
	
	public static string getNameStatic()
	{
		return "idle";
	}
	
	//local
	public override string getNameIMetaGameState()
	{
		return getNameStatic();
	}
	
	public override bool respondsToIMetaGameState(string typeName)
	{
		if (!typeName.Equals(getNameStatic()))
		{
			return base.respondsToIMetaGameState(typeName);
		}
		
		return true;
	}
	
	//End GetName Boilerplate
	
	public override void  Dispose()
	{
		base.Dispose();
	}
	
	public override void  onPush()
	{
		base.onPush();
		
	}
}
