/*
 * An editing state that enables map camera control (dragging and the like) while it is on the
 * stack and disables it on pop. It shows the top overlay layer on every update and has no pop of
 * its own.
 */
using System;

public class MetaGameStateEffectEditor : IMetaGameState
{
	public MetaGameStateEffectEditor(NSMutableDictionary dict)
	{
	}
	
	//Start GetName Boilerplate
	
	//static
	private static IMetaGameStateRegistrar s_registrar = new IMetaGameStateRegistrar(getNameStatic(), new IMetaGameStateCreationFunction(create));
	
	public static IMetaGameState create(NSMutableDictionary dict)
	{
		return new MetaGameStateEffectEditor(dict);
	}
	
	public static string getNameStatic()
	{
		return "effect_editor";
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
		//Enable map camera (for dragging around, etc)
		MapScreen.it().getCameraControl().setEnableCamera(true);
	}
	
	public override void onPop()
	{
		base.onPop();
		//Disable map camera
		MapScreen.it().getCameraControl().setEnableCamera(false);
	}
	
	public override void update (float timeStep)
	{
		base.update(timeStep);
		
		// Requested on every update rather than once, so the layer comes back if it has been
		// hidden.
		OverlayManager.it().showComponent(OverlayComponentType.eOverlayTopLayer);
	}
}
